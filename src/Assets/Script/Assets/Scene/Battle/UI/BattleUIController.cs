/*
 * Runs the battle screen's UI. InitData looks up the child widgets and sets up the health bars and
 * player frames. When a saved battle is resumed, it also restores enemy and player skill state,
 * treasure counts and the boss-turn state. After that, the other methods drive the boss and break
 * bars, the continue, retire and game-over popups, the camera rotation queue and skill-button
 * selection. The continue and game-over paths keep a Photon host and its guests in step: the host
 * sends the choice to the others, and a guest waits on isSelectedContinue until BattleContinue
 * sets it.
 */
using UnityEngine;
using UniRx;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Scene.Battle.Combat;
using App.Common;
using App.Define;
using App.Define.Battle;
using App.Define.Resource;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.Unit;
using App.Scene.Battle.UI;
using App.Api.DomainModel;
using App.Data.Cache;
using App.View.Battle;
using App.View.Window;
using App.Manager;
using App.Scene.Battle.UI.Button;
using App.Scene.Battle.UI.Footer;
using App.Localize;
using App.Scene.Battle.Effect;

	public class BattleUIController : MonoBehaviour
	{
	    /// <summary>
	    /// Found by name on the first Announce call and then reused. Most other private fields stay
	    /// null until InitData runs, so InitData must come before calls that use them.
	    /// </summary>
	    private GameObject announceLabelGO;
	    public PlayerBar barPlayer { get; set; }
	    public BossBar bossBar { get; set; }
	    public BreakBar breakBar { get; set; }
	    private GameObject bossGroup;
	    private GameObject cameraRotationButton;
	    private TweenAlpha headerBossAnimiation;
        private GameObject cameraButtons;
	    private PlayerGridController playerGrid;

	    public TreasureUIController treasureController { get; set; }
	    public SpeedTurnController speedTurnController { get; set; }
	    public SkillsController skillsController { get; set; }
        public HitLabelController hitLabelController { get; set; }
        public AbilityLabelController abilityLabelController { get; set; }
        public EnemySkillLabelController enemySkillLabelController { get; set; }
	    public MessageAnimation messageAnimation { get; set; }
		public GameObject turnBossGroup { get; set; }
		public BattleUIMenusManager battleUIMenusManager { get; set; }

	    private Transform topButtons;
		
	    /// <summary>
	    /// Each lazy property below searches the children only while its cache is null. If the
	    /// component is not found, it returns null and searches again on the next access.
	    /// </summary>
	    private PullTouchUIController _pullTouchUIController = null;
	    public PullTouchUIController PullTouchUIController
	    {
	        get
	        {
	            if (_pullTouchUIController == null)
	            {
	                // Passing true includes inactive children, so the controller is found even
	                // when its object starts hidden.
	                _pullTouchUIController = transform.GetComponentInChildren<PullTouchUIController>(true);
	            }
	            return _pullTouchUIController;
	        }
	    }

	    private FooterTopController _footerTopController = null;
	    public FooterTopController FooterTopController
	    {
	        get
	        {
	            if (_footerTopController == null)
	            {
	                // There is no includeInactive argument here, so this finds the footer only
	                // while it is active.
	                _footerTopController = GetComponentInChildren<FooterTopController>();
	            }

	            return _footerTopController;
	        }
	    }

	    private CameraButtonController _cameraButtonController = null;
	    public CameraButtonController CameraButtonController
	    {
	        get
	        {
	            if (_cameraButtonController == null)
	            {
	                _cameraButtonController = GetComponentInChildren<CameraButtonController>();
	            }
	            return _cameraButtonController;
	        }
	    }

	    private MultiTurnMessageController _multiTurnMessageController = null;
	    public MultiTurnMessageController MultiTurnMessageController
	    {
	        get
	        {
	            if (_multiTurnMessageController == null)
	            {
	                _multiTurnMessageController = GetComponentInChildren<MultiTurnMessageController>(true);
	            }
	            return _multiTurnMessageController;
	        }
	    }

        private MultiTurnCountController _multiTurnCountController = null;
        public MultiTurnCountController MultiTurnCountController
        {
            get
            {
                if (_multiTurnCountController == null)
                {
                    _multiTurnCountController = GetComponentInChildren<MultiTurnCountController>(true);
                }
                return _multiTurnCountController;
            }
        }

        // ボタン(回転操作)
        private CameraMoveButton2[] _cameraMoveButtons = null;
        public CameraMoveButton2[] CameraMoveButtons
        {
            get
            {
                if (_cameraMoveButtons == null)
                {
                    // Unity returns an empty array rather than null when nothing matches, and that
                    // empty array is cached. Buttons added later are therefore never picked up.
                    _cameraMoveButtons = CameraButtonController.GetComponentsInChildren<CameraMoveButton2>();
                }
                return _cameraMoveButtons;
            }
        }
		
		public BattleUIForegroundController battleUIForeGroundController { get; set; }

	    /// <summary>
        /// 削り演出オブジェクト
        /// </summary>
        public GameObject breakEffect { get; set; }

	    public StampWindowOpenButton stampWindowOpenButton { get; set; }

	    /// <summary>
	    /// UI初期化
	    /// </summary>
	    public void InitData()
		{
				   // Child objects are located by name or by component type. The (true) arguments
				   // to GetComponentInChildren let these lookups reach objects that start
				   // inactive.
				   bossGroup = transform.GetChildTransformRecursive("BossPanel", true).gameObject;
			   cameraRotationButton = transform.GetChildTransformRecursive("camera_rotation", true).gameObject;
		    barPlayer = transform.GetComponentInChildren<PlayerBar>(true);
		    bossBar = transform.GetComponentInChildren<BossBar>(true);
		    breakBar = transform.GetComponentInChildren<BreakBar>(true);
				   headerBossAnimiation = transform.GetChildTransformRecursive("boss", true).GetComponent<TweenAlpha>();
				   cameraButtons = transform.GetChildTransformRecursive("camera_buttons", true).gameObject;
				   playerGrid = transform.GetComponentInChildren<PlayerGridController>(true);
		   
		    treasureController = transform.GetComponentInChildren<TreasureUIController>(true);
		    speedTurnController = transform.GetComponentInChildren<SpeedTurnController>(true);
		    skillsController = transform.GetComponentInChildren<SkillsController>(true);
            hitLabelController = transform.GetComponentInChildren<HitLabelController>(true);
			abilityLabelController = transform.GetComponentInChildren<AbilityLabelController>(true);
			messageAnimation = transform.GetComponentInChildren<MessageAnimation>(true);
            battleUIMenusManager = transform.GetComponentInChildren<BattleUIMenusManager>(true);
            enemySkillLabelController = transform.GetComponentInChildren<EnemySkillLabelController>(true);
            stampWindowOpenButton = transform.GetComponentInChildren<StampWindowOpenButton>(true);

            // The enemy skill labels are set up right after they are looked up, before the rest of
            // the setup.
            enemySkillLabelController.InitData();
		    topButtons = transform.FindChild("header/top");
			breakEffect = transform.FindChild("break").gameObject;
		    // The foreground controller is taken from the shared UI root, not from this object's
		    // children.
		    battleUIForeGroundController = MasterController.Instance.UiRootGO.GetComponentInChildren<BattleUIForegroundController>(true);

			// The boss panel starts hidden. ShowBossBar activates it but never deactivates it
			// again.
			bossGroup.SetActive(false);
						
			treasureController.InitData();

            stampWindowOpenButton.Init(false);
            battleUIMenusManager.Init();
            // A fresh battle reads team HP from the live units and uses it as the maximum too. A
            // resumed battle instead restores current and maximum HP separately from the saved
            // runtime, refreshes the enemy HP displays and rewrites the three treasure counters.
            if (!MasterController.Instance.isReturnBattle)
            {
                BattlePlayerInfo.Hit_Points_Team = MasterController.Instance.unitsController.GetCurrentHealthTeam();
                BattlePlayerInfo.max_hit_points_team = BattlePlayerInfo.Hit_Points_Team;
            }
            else
            {
                BattlePlayerInfo.Hit_Points_Team = MasterController.Instance.saveLoadStageRuntime.stageInfoRuntime.playerHitPoints;
                BattlePlayerInfo.max_hit_points_team = MasterController.Instance.saveLoadStageRuntime.stageInfoRuntime.playerMaxHitPoints;
                MasterController.Instance.unitsController.enemies.ForEach(x => x.battleUnitInfo.UpdateHitPointsUI());
                treasureController.gold_label.text = MasterController.Instance.saveLoadStageRuntime.stageInfoRuntime.numTreasuresGold.ToString();
                treasureController.silver_label.text = MasterController.Instance.saveLoadStageRuntime.stageInfoRuntime.numTreasuresSilver.ToString();
                treasureController.bronce_label.text = MasterController.Instance.saveLoadStageRuntime.stageInfoRuntime.numTreasuresBronze.ToString();
            }
            // The player bar receives the maximum first and the current value second, e.g. a
            // resumed 800 of 1200 shows as partly drained.
            var battleUiLife = new BattleUIValues(BattlePlayerInfo.Hit_Points_Team, BattlePlayerInfo.max_hit_points_team, false);
            barPlayer.InitData(battleUiLife.maxLifePlayer, battleUiLife.currentLifePlayer, true);
            playerGrid.InitFrames(MasterController.Instance.unitsController.players);
            // Saved skills are reapplied only on resume. A positive boss_battle_turn switches
            // speed-turn mode on and marks the speed-clear display as already shown.
            if (MasterController.Instance.isReturnBattle)
            {
                BattleReturnUpdateUI();
                if (MasterController.Instance.battleData.detailData.boss_battle_turn > 0)
                {
                    speedTurnController.SetSeedTurn(true, false);
                    battleUIForeGroundController.SpeedClearController.IsAlreadyShowed = true;
                }
            }
            else
            {
                // On a fresh battle, boss_battle_turn is counted up when a boss is on the current
                // map. This is the value the resume branch later tests for being above zero.
                if (MasterController.Instance.unitsController.BossInCurrentMap())
                {
                    MasterController.Instance.battleData.detailData.boss_battle_turn++;   
                }
            }
		   
		    // The footer skills and pull-touch input are set up last. The rotation button starts
		    // unselected.
		    FooterTopController.SkillsController.InitSkills();
		    PullTouchUIController.InitData();
		    ShowRotationUI(false);
		}
		   
		/// <summary>
		/// Set boss hit %	
		/// </summary>
	    public void SetValueBarBoss(float value, bool animation = true)
	    {
	        bossBar.SetValueBar(value, animation);
	    }

	    /// <summary>
	    /// Show bar boss
	    /// </summary>
	    public bool bossBarVisible{get;set;}
	    /// <summary>
	    /// With false, the panel is left active and only the header tween plays in reverse.
	    /// bossBarVisible records the requested state either way.
	    /// </summary>
	    public void ShowBossBar(bool value = true)
	    {
			if(value == true)
			{
				bossGroup.SetActive(value);
			}
				bossBarVisible = value;
				headerBossAnimiation.duration = 0.5f;
				headerBossAnimiation.Play(value);
	    }
		  
		/// <summary>
		/// Show break bar
		/// </summary>
	    public void ShowBreakBar(bool value)
	    {
	        breakBar.gameObject.SetActive(value);
	    }

        /// <summary>
        /// バトル復帰時のデータに合わせたUI表示に変更する
        /// </summary>
        void BattleReturnUpdateUI()
        {
            // The active player's hate display is refreshed before the skills are replayed.
            MasterController.Instance.unitsController.GetActivePlayer().battleUnitInfo.hateChecker.UpdateHateUI();
            // index runs alongside ForEach, so runtime.enemiesSkills[index] is the same entry as
            // x. Each saved entry must match an enemy by battleId, because First throws
            // InvalidOperationException when nothing matches.
            int index = 0;
            StageInfoRunTime runtime = MasterController.Instance.saveLoadStageRuntime.stageInfoRuntime;

            runtime.enemiesSkills.ForEach(x =>
            {
                var targetEnemy = MasterController.Instance.unitsController.enemies.First(w => w.battleId == runtime.enemiesSkills[index].battleId);
                var battleEnemyInfo = targetEnemy.battleUnitInfo;
                // Each saved skill key is looked up in static data, applied to the unit itself,
                // and then given its saved remaining turns. UpdateTurnLast comes after
                // ApplyBattleSkill so the saved count applies to the skill just added.
                x.activeBattleSKills.ForEach(y =>
                {
                    var info = MonsumCache.StaticData.battle_skill_infos.First(z => z.key == y.key);
                    var info2 = new CombatBattleSkillInfo(info, false);
                    battleEnemyInfo.ApplyBattleSkill(info2, battleEnemyInfo);
                    battleEnemyInfo.activeBattleSkillList.UpdateTurnLast(y.turns);
                });
                index++;
            });
            
            // index is reset because the player list is walked with the same parallel-counter
            // pattern.
            index = 0;
            runtime.playersSkills.ForEach(x =>
            {
                var battlePlayerInfo = MasterController.Instance.unitsController.players.First(w => w.battleId == runtime.playersSkills[index].battleId).battleUnitInfo;
                x.activeBattleSKills.ForEach(y =>
                {
                    var info = MonsumCache.StaticData.battle_skill_infos.First(z => z.key == y.key);
                    var info2 = new CombatBattleSkillInfo(info, false);
                    battlePlayerInfo.ApplyBattleSkill(info2, battlePlayerInfo);
                    battlePlayerInfo.activeBattleSkillList.UpdateTurnLast(y.turns);
                });
                // Players also get back their special-skill countdown. SpecialSkillButtonSelected
                // treats a WaitTurn of 0 as ready.
                battlePlayerInfo.specialSkillChecker.WaitTurn = x.specialSkillChecker.turns;
                index++;
            });
            
        }
			  
		/// <summary>
		/// Set player life value
		/// </summary>
		public void SetValueBarPlayer(float value)
		{
			// Updates that arrive before the battle data has finished loading are dropped rather
			// than animated.
			if (MasterController.Instance.dataInitComplete == true)
			{	
				barPlayer.SetValueBarPlayer(value, true);
			}
		}
		public PlayerFrameController GetActivePlayer()
		{
			return playerGrid.GetActivePlayer();
		}
		public PlayerFrameController GetPlayer(int id)
		{
			return playerGrid.GetPlayer(id);
		}
		   /// <summary>
	    /// Sets the active player.
	    /// </summary>
	    public void SetActivePlayer(int id){
        // Out-of-range ids are pulled into the four slots, e.g. 5 becomes 3 and -1 becomes 0. The
        // footer skills are then refreshed for the new player.
        id = Mathf.Clamp(id, 0, 3);

	        playerGrid.SetActivePlayer(id);

			FooterTopController.SkillsController.UpdateSkills();
	    }

	    /// <summary>
	    /// Walks the hierarchy depth-first, children before the object itself, and sets every
	    /// TweenAlpha found to a 0.2 second fade from 0 to 1 without playing it.
	    /// </summary>
	    void SetAlphaTween(GameObject target)
	    {

	        for (var i = 0; i < target.transform.childCount; i++)
	        {
	            SetAlphaTween(target.transform.GetChild(i).gameObject);
	        }

	        if (target.GetComponent<TweenAlpha>() != null)
	        {
	            target.GetComponent<TweenAlpha>().duration = 0.2f;
	            target.GetComponent<TweenAlpha>().from = 0;
	            target.GetComponent<TweenAlpha>().to = 1;
	        }
	    }

		public void ContinueGame()
		{
            // Only the host sends the continue decision to the other clients. A guest reaching
            // here through BattleContinue sends nothing further.
            if (PhotonNetwork.isMasterClient)
            {
                MasterController.Instance.Photon.photonView.RPC("BattleContinue", PhotonTargets.Others, true);
            }
            // The continue count is raised before play resumes. The turn flow restarts as a
            // coroutine owned by this component, with the unit controller given 0.0f for its
            // active player.
            MasterController.Instance.battleData.detailData.continueTimes++;
            MasterController.Instance.unitsController.SetActivePlayer(0.0f);
			StartCoroutine(MasterController.Instance.turnsController.Continue());
		}
		private void ContinueTutorial()
		{
            // The tutorial path skips the network message and the continue counter, and simply
            // closes the popup and resumes.
            PopupManager.Instance.Close();
            StartCoroutine(MasterController.Instance.turnsController.Continue());
		}
		/// <summary>
		/// Hides camera and skill buttons when user is pulling/choosing skill.
		/// </summary>
		public void HideUIPull(bool value = true)
		{
		    // Hiding (value true) turns skill effects off and plays the camera-button tween
		    // forward. Passing false reverses both.
		    FooterTopController.SkillsController.ShowEffects(!value);
		    cameraButtons.GetComponent<UIPlayTween>().Play(value);
		}

		/// <summary>
		/// Shows the rotation UI.
		/// </summary>
		public void ShowRotationUI(bool state)
		{
			cameraRotationButton.GetComponent<HeaderButton>().Selected = state;
		}

		/// <summary>
		/// Shows the tutorial.
		/// </summary>
		public void ShowTutorial()
		{
			// The tutorial prefab is loaded from Resources, added under this object with
			// NGUITools, and renamed to the shared tutorial constant.
			var tutorialGO = Resources.Load(PrefabDirectoryPath.Tutorial.StringValue()) as GameObject;
			var newObject = NGUITools.AddChild(gameObject, tutorialGO);
			newObject.name = BattleConstants.TUTORIAL;
		}
		
		/// <summary>
		/// Go to main menu.
		/// </summary>
		public void GoToMainMenu()
		{
            PopupManager.Instance.Close();
			GetComponent<BattleSceneView>().OnClickBackScene();
		}
		
		IEnumerator GameOver()
		{
			// The host tells the guests that no continue was chosen, so a guest's waiting popup
			// closes and it runs its own game over.
			if (PhotonNetwork.isMasterClient)
			{
                MasterController.Instance.Photon.photonView.RPC("BattleContinue", PhotonTargets.Others, false);
            }
            // The cached stage runtime data is cleared before the turn controller ends the game.
            // The 2 second wait gives the game-over state time to show before the scene is left.
            MonsumCache.StageInfoRunTimeData = null;
            PopupManager.Instance.Close();
            MasterController.Instance.turnsController.GameOver();
			yield return new WaitForSeconds(2f);
			GetComponent<BattleSceneView>().OnClickBackScene();
		}

		/// <summary>
		/// Shows the exit menu.
		/// </summary>
		public void ShowExitMenu()
		{
		    // Yes closes the popup and leaves the scene through BattleSceneView. No only closes
		    // the popup.
		    var retirePopUP = Instantiate(Resources.Load<GameObject>(PrefabDirectoryPath.ViewBattle.StringValue() + "RetirePopUp"));
			retirePopUP.name = retirePopUP.name;
			PopupManager.Instance.ShowContents(LocalizationKey.ui_battle_description_retire, 
			              new PopupButtonInfo{ ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_yes, OnClick = () => { GoToMainMenu(); }},
			              new PopupButtonInfo{ ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_no, OnClick = () =>
                        {
                            PopupManager.Instance.Close();
                        }},
			              true, true, retirePopUP);
		}
		
		/// <summary>
		/// Shows the continue.
		/// </summary>
		public void ShowContinue()
		{
            // In a room, a guest gets no choice. It shows a waiting popup until the host decides,
            // and the host's decision then reaches it through BattleContinue.
            if (PhotonNetwork.isNonMasterClientInRoom)
            {
                StartCoroutine(ShowContinueWaitHost());
                return;
            }

		    var continuePopUp = Instantiate(Resources.Load<GameObject>(PrefabDirectoryPath.ViewBattle.StringValue() + "ContinuePopUP"));
			continuePopUp.name = continuePopUp.name;
			PopupManager.Instance.ShowContents(LocalizationKey.ui_battle_description_continue,
						   new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_yes, OnClick = () => {
							   PopupManager.Instance.Close();
							   if (MasterController.Instance.IsBattleScene())
							   {
								   GetComponent<BattleSceneView>().ShowStonesPopUp();
							   }
							   else if (MasterController.Instance.IsStageCreatorScene())
							   {
								   ContinueGame();
							   }
						   } },
						   new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_no, OnClick = () => { Observable.FromCoroutine(GameOver, false).Subscribe(); } },
						   true, true, continuePopUp);
		}

		/// <summary>
		/// Shows the continue tutorial.
		/// </summary>
		public void ShowContinueTutorial()
		{
		    var continueTutorialPopUp = Instantiate(Resources.Load<GameObject>(PrefabDirectoryPath.ViewBattle.StringValue() + "ContinueTutorialPopUp"));
			continueTutorialPopUp.name = continueTutorialPopUp.name;
			// The tutorial popup has only a Yes button, so the player cannot decline.
			PopupManager.Instance.ShowContents(LocalizationKey.ui_battle_tutorial_continue, new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_yes, OnClick = () => { ContinueTutorial(); } },
						   true, continueTutorialPopUp);
		}

		/// <summary>
		/// Shows the win effect.
		/// </summary>
		public void ShowWinEffect()
		{
			// These objects are found by global name, and GameObject.Find returns only active
			// objects. The UI camera depth is raised to 1 before the battle UI groups are hidden.
			var unitsUI = GameObject.Find("units_UI");
			var header = GameObject.Find("header");
			var footer = GameObject.Find("footer");
			MasterController.Instance.UICamera.depth = 1;

			unitsUI.SetActive(false);
			header.SetActive(false);
			footer.SetActive(false);
		}

		public void ShowTopButtons(bool value)
		{
			topButtons.gameObject.SetActive(value);
		}

		/// <summary>
		/// プレイヤーターンメッセージを表示し、待機時間を返す
		/// </summary>
		public float PlayPlayerTurn()
		{
			var isMessageAnimation = true;
			// The multi-turn message is tried only in a Photon room or in Photon debug mode. If
			// Show reports that it displayed, the standard animation is skipped and a fixed 1.5
			// second wait is returned.
			if (MultiTurnMessageController != null && (PhotonNetwork.inRoom || MasterController.Instance.IsDebugModeToPhoton))
			{
				isMessageAnimation = !MultiTurnMessageController.Show(MasterController.Instance.unitsController.players,
																	  MasterController.Instance.
																		  battleData.detailData.total_turn);
			}
			if (isMessageAnimation)
			{
				// Otherwise the wait time comes from the standard player-turn animation.
				return messageAnimation.PlayPlayerTurn();
			}
		    return 1.5f;
		}
			  
		/// <summary>
		/// 操作を受け付けないようにする
		/// </summary>
	    public void CancelOperation()
	    {
			// All skill selections are cleared and shot input is blocked. ResumeOperation lifts
			// both flags but does not restore the cleared selections.
			skillsController.DeselectAll();
			PullTouchUIController.CancelShot = true;
			PullTouchUIController.IsCantOperationTime = true;
		}
		public void ResumeOperation()
		{
			PullTouchUIController.CancelShot = false;
			PullTouchUIController.IsCantOperationTime = false;
		}

		/// <summary>
		/// Announce messages (Used for items and equipment it will show the consequences)
		/// </summary>
        public IEnumerator Announce(string message, float announceTime, float waitTime = 0)
		{
			// The optional delay comes first. The label tween is then reset and replayed with
			// announceTime as its duration.
			yield return new WaitForSeconds(waitTime);

			if (announceLabelGO == null)
			{
				announceLabelGO = GameObject.Find("announce_label");
			}

			announceLabelGO.GetComponent<UILabel>().text = message;
			var tweenPos = announceLabelGO.GetComponent<TweenPosition>();
			tweenPos.ResetToBeginning();
			tweenPos.duration = announceTime;
			tweenPos.Play(true);

            // The coroutine waits for the same length as the tween, so a caller yielding on
            // Announce resumes only after the message finishes.
            yield return new WaitForSeconds(announceTime);
		}

	    /// <summary>
        /// カメラボタン/スキルボタンを表示するか
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowCameraAndSkillButtons(bool isShow = true)
        {
            // ラスボス死亡後はやらない
            if (MasterController.Instance.unitsController.IsLastDeadBoss) return;

            // The footer skill buttons and the camera buttons are always shown or hidden together.
            FooterTopController.Show(isShow);
            CameraButtonController.Show(isShow);
        }

        /// <summary>
        /// 全味方ユニットキャラボタン/バトルメニューを閉じる
        /// </summary>
        public void CloseBattleMenu()
        {
            // The player frames are disabled and the character status menu is closed as one step.
            playerGrid.PlayerFramesDisebled();
            battleUIMenusManager.ShowCharacterStatusMenu(false);
        }

	    /// <summary>
	    /// Lazily created FIFO of camera button indexes. The first element is the rotation that is
	    /// running or about to run.
	    /// </summary>
	    private List<int> _cameraButtonIndexes = null;

	    /// <summary>
	    /// カメラ回転ボタンの待ち行列
	    /// </summary>
	    public List<int> CameraButtonIndexes
	    {
	        get
	        {
	            if (_cameraButtonIndexes == null)
	            {
	                _cameraButtonIndexes = new List<int>();
	            }
	            return _cameraButtonIndexes;
	        }
	    }

        /// <summary>
        /// The first call becomes the only runner. Later calls just enqueue and exit because the
        /// count is then above 1. The runner waits 1 second, runs each head rotation to completion
        /// and dequeues it afterwards. For example, two quick presses give [0,1]: the second press
        /// exits, and the runner rotates button 0 and then button 1.
        /// </summary>
        private IEnumerator RotateCameraInOrder(int index)
        {
            CameraButtonIndexes.Add(index);
            if (CameraButtonIndexes.Count > 1)
            {
                yield break;
            }
            yield return new WaitForSeconds(1f);
            while (CameraButtonIndexes.Count > 0)
            {
                // The buttons are reached through MasterController's battleUIController, not
                // through this instance directly.
                yield return StartCoroutine(MasterController.Instance.battleUIController.CameraMoveButtons[CameraButtonIndexes[0]].CameraMoveButtonRotate());
                yield return new WaitForEndOfFrame();
                CameraButtonIndexes.RemoveAt(0);
            }


        }
        public void AddRotateCamera(int buttonType)
        {
            // Any positive buttonType maps to button index 0. Zero and negative values map to
            // index 1.
            var index =buttonType>0?0:1;
            StartCoroutine(RotateCameraInOrder(index));
        }

		public IEnumerator ShowContinueWaitHost()
		{
			// Only the popup's own button-less content is shown, so the guest cannot dismiss it
			// while waiting.
			var continueWaitHostPopUp = Instantiate(Resources.Load<GameObject>(PrefabDirectoryPath.ViewBattle.StringValue() + "ContinueWaitHostPopUP"));
			continueWaitHostPopUp.name = continueWaitHostPopUp.name;
			PopupManager.Instance.ShowContents(LocalizationKey.ui_battle_button_continue_guest,
			                                   false, true, continueWaitHostPopUp);
			// The flag is polled every half second. BattleContinue sets it on the host's decision.
			while (!isSelectedContinue)
			{
				yield return new WaitForSeconds(0.5f);
			}
			PopupManager.Instance.CloseAll();
			// The flag is cleared after the popups close, so a later continue prompt waits again.
			isSelectedContinue = false;
		}

		/// <summary>
		/// Shared between BattleContinue, which sets it, and ShowContinueWaitHost, which polls and
		/// resets it.
		/// </summary>
		private bool isSelectedContinue = false;

		/// <summary>
		/// スペシャルスキルボタンタッチ処理への委譲
		/// </summary>
		/// <param name="selected"></param>
		public void SpecialSkillButtonSelected(bool selected)
		{
			// Deselecting clears every skill first. The button's Selected flag is then set to the
			// inverse of the argument.
			if (selected == false)
			{
				skillsController.DeselectAll();
			}

			skillsController.SpecialSkillButton.Selected = !selected;

			var player = MasterController.Instance.unitsController.GetActivePlayer();
			// The sling mask and layers change only when the special skill is ready (WaitTurn 0).
			// Passing false shows the mask and moves the player and its guide to the PlayerEffects
			// layer. Passing true hides the mask and returns them to the Player layer.
			if (player.battleUnitInfo.specialSkillChecker.WaitTurn == 0)
			{
				MasterController.Instance.battleBackUIController.ShowSlingMask(!selected);

				if (selected == false)
				{
					player.SetLayer(Layers.PlayerEffects.StringValue());
					player.graphicController.GuideController.SetLayerGuideMidle(Layers.PlayerEffects.StringValue());
				}
				else
				{
					player.SetLayer(Layers.Player.StringValue());
					player.graphicController.GuideController.SetLayerGuideMidle(Layers.Player.StringValue());
				}
			}
		}

		/// <summary>
		/// バトルスキルボタンタッチ処理への委譲
		/// </summary>
		public void BattleSkillButtonSelected(bool selected, int buttonId)
		{
			if (selected == false)
			{
				skillsController.DeselectAll();
			}

			// buttonId indexes the array directly, so it must be a valid button position.
			skillsController.BattleSkillButtons[buttonId].Selected = !selected;
		}

		public void BattleContinue(bool isContinue)
		{
			// The flag is set first so a guest's ShowContinueWaitHost closes its popup. Continue
			// or game over then runs locally on this client.
			isSelectedContinue = true;
			if (isContinue)
			{
				ContinueGame();
			}
			else
			{
				StartCoroutine(GameOver());
			}
		}

	    public void ShowStamp(int id,string stampName)
	    {
	        // GetPlayer's result is used without a null check, so id must map to an existing
	        // frame.
	        var targetPlayer = playerGrid.GetPlayer(id);
            targetPlayer.ShowStamp(stampName);
        }
	}
