/*
 * Runs the battle turn cycle. Each frame during the player phase, Update waits until the active
 * player's movement, shots, enemy readiness and combo skills have settled, or until a forced-next
 * flag is set. It then calls NextTurn, which starts the coroutine chain NextUnitTurn,
 * NextUnitTurnSecond and ContinueNextTurn: status effects are applied, enemies attack, skill and
 * stage-object counters tick down, and the next player becomes active. The shared gamePhase field
 * drives everything: Win, Lose and End stop Update and cut the chain short at its checkpoints. In
 * a Photon room, the hand-offs go through SyncBattleData, which sends the next action name plus
 * the active owner's compressed battle state, instead of calling the next step directly. InitData
 * must run first, because it sets the controller references and the initTurnComplete gate.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using App.Manager;
using App.Define.Battle;
using App.Api.EnumModel;
using App.Common;
using App.Scene.Battle.Combat;
using App.Scene.Battle.Unit;
using App.Scene.Battle.Stage;
using App.Scene.Battle.UI;
using App.Scene.Battle.Unit;
using App.Scene.Battle.UI.Tutorial;
using App.Define;
using App.View.Control;
using Ionic.Zlib;

namespace App.Scene.Battle.Controller
{
    /// <summary>
    /// Owns the turn state machine for one battle; it reads units and map state through the
    /// MasterController singleton and changes them as the turn advances.
    /// </summary>
    public sealed class TurnController : MonoBehaviour
    {
        /// <summary>
        /// Parent of enemy attack objects; AreAttacksEnemyFinished treats any active child as an
        /// enemy attack still in progress.
        /// </summary>
        [SerializeField]
        private Transform attackEnemyGroup;
        /// <summary>
        /// Parent of player attack objects; AreAttacksPlayerFinished treats any active child as a
        /// player shot still in flight.
        /// </summary>
        [SerializeField]
        private Transform attackPlayerGroup;
        
        /// <summary>
        /// Cached in InitData; most methods dereference it, so they must not run before InitData.
        /// </summary>
        private MasterController masterController;
        
        /// <summary>
        /// Cached from masterController in InitData; StartCountTurnTime checks it for null to
        /// detect that InitData has not run yet.
        /// </summary>
        private UnitsController unitsController;
        
        /// <summary>
        /// Current battle phase, set by InitData, CheckAttackEnemy (Enemy), ContinueNextTurn and
        /// Continue (Player), LoseActions, Win and GameOver; Win, Lose and End are terminal for
        /// isInButtle.
        /// </summary>
        public GamePhase gamePhase;
        
        /// <summary>
        /// Keeps Update idle until InitData has finished, since the readiness checks need the
        /// cached controllers.
        /// </summary>
        private bool initTurnComplete = false;
        
        /// <summary>
        /// Set at the end of ContinueNextTurn and consumed once by Update, so runtime stage info is
        /// saved a single time per new player turn rather than every frame.
        /// </summary>
        private bool hasTurnCompleted = false;
        
        /// <summary>
        /// Raised by ForcedNextTurn after its timeout; it lets Update end the turn without the
        /// readiness checks, and NextTurn clears it.
        /// </summary>
        private bool isForcedNextTurn = false;
        
        /// <summary>
        /// True while the active player is paralysed (see CheckSpecialStatesPlayer); it keeps the
        /// touch blocker on at the end of ContinueNextTurn.
        /// </summary>
        public bool hasSpecialState
        {
            get;
            set;
        }
        
        #region constants
        
        // Inicializado en 10.0f.
        private const float FORCED_NEXT_WAIT_TIME = 10.0f;
        
        #endregion
        
        /// <summary>
        /// Update evaluates the end-of-turn conditions only while this is true; it is cleared when
        /// the turn is handed off, and ForcedNextTurn and StartCountTurnTime abort or skip based on
        /// it.
        /// </summary>
        public bool StartActionPlayer
        {
            get;
            set;
        }
        
        /// <summary>
        /// Reset to false at the start of every NextTurn.
        /// </summary>
        public bool IsCompleteTurnToActivePlayer
        {
            get;
            set;
        }
        
        /// <summary>
        /// True for any phase except Win, Lose and End, so both the Player and Enemy phases count
        /// as in battle.
        /// </summary>
        public bool isInButtle
        {
            get
            {
                return !(this.gamePhase == GamePhase.Win || this.gamePhase == GamePhase.Lose || this.gamePhase == GamePhase.End);
            }
        }
        
        /// <summary>
        /// Lose is deliberately absent, so a lost battle still reports that it can continue, while
        /// Win or End cannot.
        /// </summary>
        public bool isCantContinue
        {
            get
            {
                return this.gamePhase == GamePhase.Win || this.gamePhase == GamePhase.End;
            }
        }
        
        /// <summary>
        /// Comprueba cuando ha finalizado el turno del player. En ese caso pasa al turno de los enemigos.
        /// </summary>
        void Update()
        {
            // Both gates are needed: before InitData the controllers are null, and after Win, Lose
            // or End no further turn may start.
            if (!initTurnComplete || !isInButtle)
            {
                return;
            }
            if (gamePhase == GamePhase.Player)
            {
                // Saves once per completed turn in the battle scene; clearing the flag first stops
                // the save repeating on following frames.
                if (Singleton<MasterController>.Instance.IsBattleScene() && hasTurnCompleted)
                {
                    hasTurnCompleted = false;
                    Singleton<MasterController>.Instance.saveLoadStageRuntime.SaveStageInfoRunTime();
                }
                
                // Nothing is checked until the player has actually launched an action this turn.
                if (!StartActionPlayer)
                {
                    return;
                }
                
                // && binds tighter than ||, so the four checks must all pass together, or
                // isForcedNextTurn alone ends the turn; for example, a forced turn proceeds even
                // while an enemy is still not ready.
                if (ArePlayersFinishedMovement() && AreAttacksPlayerFinished() && AreEnemiesReady() && AreComboSkillsFinished() || isForcedNextTurn)
                {
                    // Both flags are cleared before handing off, so the next frame does not pass
                    // this check again and start a second NextTurn.
                    masterController.unitsController.GetActivePlayer().IsReady = false;
                    StartActionPlayer = false;
                    //ArePlayersFinishedMovement()の時点で移動は終わっているので、行動終了できるようにする。
                    
                    if (PhotonNetwork.inRoom && PhotonNetwork.otherPlayers.Length > 0)
                    {
                        // With other players present, NextTurn is run through the network sync
                        // instead of locally; a room with no other players takes the direct path.
                        SyncBattleData(nameof(NextTurn));
                    }
                    else
                    {
                        NextTurn();
                    }
                    
                }
            }
        }
        
        /// <summary>
        /// Inits the turn controller's data.
        /// </summary>
        public void InitData()
        {
            // Cleared here so that a resumed or fresh battle never begins with an action already
            // considered started.
            StartActionPlayer = false;
            masterController = Singleton<MasterController>.Instance;
            unitsController = masterController.unitsController;
            
            // When returning to a battle that had already ended, the end-state sequence is
            // replayed instead of starting a new player phase.
            if (Singleton<MasterController>.Instance.isReturnBattle && gamePhase == GamePhase.Lose)
            {
                StartCoroutine(LoseActions());
            }
            else if (Singleton<MasterController>.Instance.isReturnBattle && gamePhase == GamePhase.Win)
            {
                WinActions();
            }
            else
            {
                // A fresh or resumed battle always starts in the player phase.
                gamePhase = GamePhase.Player;
                if (Singleton<MasterController>.Instance.IsTutorialStage)
                {
                    // Tutorial stages aim enemies at the hate target; other stages turn each enemy
                    // toward its nearest player.
                    StartCoroutine(Singleton<MasterController>.Instance.unitsController.LookToHateTarget());
                }
                else
                {
					StartCoroutine(EnemiesLookNearesetPlayer());
                }
                
                // The active player and turn banner are set up here only on map id 1 or when
                // returning to a battle.
                if (Singleton<MasterController>.Instance.mapManager.CurrentMapId == 1 || Singleton<MasterController>.Instance.isReturnBattle)
                {
                    unitsController.SetActivePlayer(2.0f);
                    
                    if (PhotonNetwork.inRoom)
                    {
                        // In a room, InitData's name goes to the network controller instead of
                        // playing the player-turn banner locally.
                        masterController.Photon.Controller.SetNextActionSync(nameof(InitData));
                    }
                    else
                    {
                        masterController.battleUIController.PlayPlayerTurn();
                    }
                }
            }
            
            // Also set on the Lose and Win paths; Update still stays idle there because isInButtle
            // is false.
            initTurnComplete = true;
        }
        
        /// <summary>
        /// Compueba que todos los players se han movido
        /// </summary>
        bool ArePlayersFinishedMovement()
        {
            // With an empty players list this returns true.
            for (int i = 0; i < unitsController.players.Count; i++)
            {
                if (!unitsController.players[i].movementUnit.isMovementEnded)
                {
                    return false;
                }
            }
            return true;
        }
        
        bool AreAttacksEnemyFinished()
        {
            // Returns false while any enemy attack object is still active; an empty group counts
            // as finished.
            for (int i = 0; i < attackEnemyGroup.childCount; i++)
            {
                if (attackEnemyGroup.transform.GetChild(i).gameObject.activeSelf)
                {
                    return false;
                }
            }
            return true;
        }
        
        public bool AreEnemiesReady()
        {
            // All enemies must report isReady; an empty enemy list counts as ready.
            for (int i = 0; i < unitsController.enemies.Count; i++)
            {
                if (!unitsController.enemies[i].isReady)
                {
                    return false;
                }
            }
            return true;
        }
        
        bool AreAttacksPlayerFinished()
        {
            //The player is not ready
            if (!masterController.unitsController.GetActivePlayer().IsReady)
            {
                return false;
            }
            for (int i = 0; i < attackPlayerGroup.childCount; i++)
            {
                if (attackPlayerGroup.transform.GetChild(i).gameObject.activeSelf)
                {
                    return false;
                }
            }
            return true;
        }
        
        bool AreComboSkillsFinished()
        {
            for (int i = 0; i < unitsController.players.Count; i++)
            {
                // Only players that have a combo skill can hold the turn back, and only until that
                // combo reports finished.
                if (unitsController.players[i].battleUnitInfo.HasComboSkill() &&
                    !unitsController.players[i].battleUnitInfo.comboSkillChecker.ComboSkillFinished)
                {
                    return false;
                }
            }
            return true;
        }
        
        bool JudgeNextMap()
        {
            // Returns true when it took over the flow: either the next map is shown because no
            // enemies remain on a non-final map, or Win is reached because the final map's last
            // boss is dead; otherwise it returns false.
            if (unitsController.GetNumEnemies() == 0 && !masterController.mapManager.IsLastMap)
            {
                DeleteDamageLabel();
                // Restores normal speed before the map transition.
                Time.timeScale = 1;
                StartCoroutine(masterController.mapManager.ShowNextMap());
                
                //Stutdown the movement of the players, if the map if the final boss hasn't killed.
                masterController.unitsController.players.ForEach(o =>
                {
                    // Clearing every pending path stops players from carrying movement into the
                    // next map.
                    if (o.movementUnit.pathMovement != null)
                    {
                        o.movementUnit.pathMovement.ClearPath();
                    }
                });
            }
            else
            {
                if (masterController.mapManager.IsLastMap && unitsController.IsLastDeadBoss)
                {
                    
                    if (PhotonNetwork.inRoom)
                    {
                        // In a room, Win goes through the network action sync so all clients reach
                        // it together.
                        masterController.Photon.Controller.SetNextActionSync(nameof(Win));
                    }
                    else
                    {
                        Win();
                    }
                    
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        
        IEnumerator WaitEnemiesShotFinish()
        {
            // Polls every 0.5 s; it also exits when the phase leaves Enemy (for example after
            // Lose), so it cannot hang after a defeat.
            while (AreAttacksEnemyFinished() == false && this.gamePhase == GamePhase.Enemy)
            {
                yield return new WaitForSeconds(0.5f);
            }
            // Runs after the shots settle, so the enemy attack counters shown in the UI match the
            // values left after this turn.
            UpdateEnemiesTurnCountAfterAttack();
        }
        
        void StopEnemiesHPBarAnimation()
        {
            // Only alive enemies with a visible HP bar that is still animating are stopped.
            for (int i = 0; i < unitsController.enemies.Count; i++)
            {
                UnitEnemy enemy = unitsController.enemies[i];
                if (!enemy.battleUnitInfo.IsDead)
                {
                    if (enemy.graphicController.uiController.HpBarVisible)
                    {
                        if (enemy.graphicController.uiController.HpBarAnimating)
                        {
                            enemy.graphicController.uiController.StopBarAnimation();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Waits only on the final map once the last boss is dead, so the boss death animation
        /// finishes before the turn continues.
        /// </summary>
        IEnumerator WaitLastBossDeadAnimationFinish()
        {
            if (masterController.mapManager.IsLastMap && unitsController.IsLastDeadBoss)
            {
                UnitEnemy boss = unitsController.enemies.First(x => x.enemyDynamicInfo.EnemyType == EnemyType.boss);
                // Polls every 0.5 s until the boss reports isReady.
                while (!boss.isReady)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }
        
        /// <summary>
        /// Next player's turn turn.
        /// </summary>
        public void NextTurn(bool isTimeOver = false)
        {
            // Resets the pull input and the turn flags first, so nothing from the finished turn
            // carries into the next one.
            masterController.battleUIController.PullTouchUIController.ResetReleaseComplete();
            IsCompleteTurnToActivePlayer = false;
            isForcedNextTurn = false;

            // Records the damage peak before the active player turns over.
            SetMaxDamageToEnemy();

            masterController.unitsController.GetActivePlayer().Inactive();
            masterController.unitsController.GetActivePlayer().OnCharacterTurnOver();
            StopAnimationAllPlayers();
            
            // When JudgeNextMap has started a map change or a Win, the unit-turn chain is skipped.
            if (!JudgeNextMap())
            {
                StartCoroutine(NextUnitTurn(false, isTimeOver));
            }
        }
        
        public IEnumerator NextUnitTurn(bool ignoreTurnEmemy = false, bool isTimeOver = false)
        {
            // Cancels any pending input, then recenters the camera before the turn sequence
            // begins.
            masterController.battleUIController.PullTouchUIController.IsPlayCancelSE = false;
            Singleton<MasterController>.Instance.battleUIController.CancelOperation();
            Singleton<MasterController>.Instance.cameraController.SetCameraPosition();
            
            // Espera a que clientes y server estén sincronizados
            if (Singleton<MasterController>.Instance.IsBattleScene()) { yield return StartCoroutine(masterController.Photon.Controller.WaitForSynchronization(nameof(NextUnitTurn))); }
            
            // Checked after synchronisation because a Win may have been reached while waiting.
            if (gamePhase == GamePhase.Win)
            {
                yield break;
            }
            
            DeleteDamageLabel();
            
            // The short pause lets damage labels fade before player animations reset.
            yield return new WaitForSeconds(0.5f);
            StopAnimationAllPlayers();
            
            // Player poison, recovery and hate effects resolve before the enemies act.
            yield return StartCoroutine(ApplyBattleSkillTurnPlayer());
            
            //Establemos el flag a false de todos los enemigos. La intención es saber cuales estarán volando cuando sea el evento "OnTriggerEnter" de la bala
            masterController.unitsController.AllEnemies.ForEach(x =>
            {
                x.ResetToPlayerTurnEnd();
            });
            
            // Team HP can drop to zero from the player-side effects just applied, so defeat is
            // checked before enemies act.
            if (BattlePlayerInfo.isDead() && gamePhase != GamePhase.Lose)
            {
                yield return StartCoroutine(Lose());
            }
            
            // The phase can already be Lose from elsewhere, so this cut-off is needed in addition
            // to the check above.
            if (gamePhase == GamePhase.Lose)
            {
                yield break;
            }
            
            // Los enemigos miran al enemigo con más odio
            yield return StartCoroutine(Singleton<MasterController>.Instance.unitsController.LookToHateTarget());

            //We need to ignore the enemies turn in the continue case
            if (!ignoreTurnEmemy)
            {
                // Enemy attacks run one by one; the Enemy phase is entered only if at least one
                // enemy has an attack ready.
                yield return CheckAttackEnemy();
                // Decrease enemies attack counter before ending enemies turn, because birds are still flying
                DecreaseEnemiesAttackCounter();
                
                // Waits for enemy projectiles to clear, then refreshes the attack-counter UI.
                yield return WaitEnemiesShotFinish();
                
                // Freezes any HP bar still animating so the bars show their final values before
                // the next phase.
                StopEnemiesHPBarAnimation();
                
                yield return new WaitForSeconds(0.5f);
            }

            DeleteDamageLabel();
            
            // Unlike Update, this checks only inRoom and not the other-player count.
            if (PhotonNetwork.inRoom)
            {
                SyncBattleData(nameof(NextUnitTurnSecond));
            }
            else
            {
                yield return StartCoroutine(NextUnitTurnSecond(isTimeOver));
            }
        }
        
        /// <summary>
        /// Second half of the turn, run after the enemy phase; defeat is checked again because
        /// enemy attacks may have emptied team HP.
        /// </summary>
        public IEnumerator NextUnitTurnSecond(bool isTimeOver = false)
        {
            if (BattlePlayerInfo.isDead() && gamePhase != GamePhase.Lose)
            {
                yield return StartCoroutine(Lose());
            }
            
            if (gamePhase == GamePhase.Lose)
            {
                yield break;
            }
            
            // Enemy poison and recovery effects resolve here, with a 2 s pause when any of them
            // applied.
            yield return StartCoroutine(ApplyBattleSkillTurnEnemy());

            // Lets a final-map boss death animation finish before the damage is reset and the next
            // turn starts.
            yield return StartCoroutine(WaitLastBossDeadAnimationFinish());
            
            DeleteDamageLabel();
            
            // Next Turn
            yield return new WaitForSeconds(0.5f);
            // Clears each enemy's record of which objects damaged it during this round.
            ResetDamageEnemies();
            
            // In a room, the step is handed to SyncBattleData instead of starting ContinueNextTurn
            // directly.
            if (PhotonNetwork.inRoom)
            {
                SyncBattleData(nameof(SyncBattleData));
            }
            else
            {
                yield return StartCoroutine(ContinueNextTurn(isTimeOver));
            }
        }
        
        public IEnumerator ContinueNextTurn(bool isTimeOver = false)
        {
            // On a non-final map, a true result means the map change has started, so the player
            // turn must not begin; on the final map, a Win set by JudgeNextMap is caught by the
            // phase check below.
            if (JudgeNextMap() && !masterController.mapManager.IsLastMap)
            {
                yield break;
            }

            if (BattlePlayerInfo.isDead() && gamePhase != GamePhase.Lose)
            {
                yield return StartCoroutine(Lose());
            }

            if (gamePhase == GamePhase.Lose || gamePhase == GamePhase.Win)
            {
                yield break;
            }
            
            // The phase returns to Player before the counters tick, so later checks see an active
            // battle.
            gamePhase = GamePhase.Player;
            
            // Skill durations tick down once per full round, before the next player is chosen.
            DecreaseBattleSkillTurnCount();
            // A turn that ended by time-out does not advance the special-skill wait.
            if (!isTimeOver)
            {
                DecreaseSpecialSkillTurnCount();
            }
            DeleteTempBattleSkills();
            RestartComboSkills();
            CheckPickObjectGenerator();
            
            // DecreaseTurnStageObject returns the trigger-object animation time, 0 or 1.5 s; when
            // it is non-zero the turn waits that long plus 0.2 s.
            float stageObjectAnimationTime = 0;
            stageObjectAnimationTime = DecreaseTurnStageObject();
            if (stageObjectAnimationTime > 0)
            {
                yield return new WaitForSeconds(stageObjectAnimationTime + 0.2f);
            }
            
            masterController.unitsController.players.ForEach(x =>
            {
                // Movement data is reset for every player before the next one becomes active.
                x.InitMovementData();
            });
            
            // Must come before CheckSpecialStatesPlayer, which checks the newly active player.
            unitsController.SetActiveNextPlayer();

            // If the new player is paralysed, this starts a fresh NextUnitTurn and sets
            // hasSpecialState, while the rest of this method still runs to the end.
            yield return StartCoroutine(CheckSpecialStatesPlayer());
            
            DecreaseModeChangeTurnCount();
            ActivateOneUsePerTurn();
            
            // Every completed round counts toward total_turn; boss_battle_turn also advances when
            // a boss is on the current map.
            masterController.battleData.detailData.total_turn++;
            if (masterController.unitsController.BossInCurrentMap(false))
            {
                masterController.battleData.detailData.boss_battle_turn++;
                masterController.battleUIController.speedTurnController.SetSeedTurn(false, true);
            }
            
            // Hate values decay once per round for every player.
            masterController.unitsController.players.ForEach(x =>
            {
                x.battleUnitInfo.hateChecker.HateTurnReduction();
            });
            
            // Update hate UI
            masterController.unitsController.players[0].battleUnitInfo.hateChecker.UpdateHateUI();

            // Tells the tutorial flow that a full turn has passed.
            if (Singleton<MasterController>.Instance.IsTutorialStage)
            {
                Singleton<TutorialController>.Instance.turnPassed = true;
            }
            
            DeleteDamageLabel();
            
            // Clears each player's stored damage type from the round just ended.
            masterController.unitsController.players.ForEach(x =>
            {
                x.battleUnitInfo.battleSkillChecker.DeleteDamageType();
            });

            // Tells Update to save runtime stage info on its next player-phase frame.
            hasTurnCompleted = true;
            // Input is held back until the player-turn banner has finished playing.
            float playTime = masterController.battleUIController.PlayPlayerTurn();
            yield return new WaitForSeconds(playTime);
            
            // Touch stays blocked after a defeat or while the player is paralysed.
            if (gamePhase != GamePhase.Lose && !hasSpecialState)
            {
                Singleton<BlockTouchController>.Instance.SetActive(false);
            }
            Singleton<MasterController>.Instance.battleUIController.FooterTopController.Show(true);
            Singleton<MasterController>.Instance.battleUIController.CameraButtonController.Show(true);
            Singleton<MasterController>.Instance.battleUIController.ResumeOperation();
        }

        /// <summary>
        /// Per-turn countdown. Each step computes the remaining whole seconds, and the count UI
        /// appears only once the remaining time reaches the little-time threshold; for example,
        /// with a limit of 30 and 3.4 s elapsed, time = 30 - FloorToInt(3.4) = 27.
        /// </summary>
        public IEnumerator StartCountTurnTime()
        {
            if (unitsController == null)
            {
                // Returns without counting if InitData has not cached the units controller yet.
                yield break;
            }

            // The active player is captured so that a turn change during the countdown can be
            // detected afterwards.
            UnitPlayer currentPlayer = unitsController.GetActivePlayer();
            float startTime = Time.time;
            int time = 0;
            
            while (startTime + BattleConstants.TURN_LIMIT_TIME > Time.time)
            {
                time = BattleConstants.TURN_LIMIT_TIME - Mathf.FloorToInt(Time.time - startTime);

                if (time <= BattleConstants.TURN_LIMIT_LITTLE_TIME)
                {
                    masterController.battleUIController.MultiTurnCountController.Show(time);
                }
                
                // Waits about one frame between updates.
                yield return new WaitForSeconds(Time.deltaTime);
            }

            // Forces the display to 0, holds it for one second, then hides it.
            masterController.battleUIController.MultiTurnCountController.Show(0);

            yield return new WaitForSeconds(1);
            
            masterController.battleUIController.MultiTurnCountController.Hide();
            
            // The time-out is dropped if the player has already launched an action, the active
            // player has changed, or the pull input was already released.
            if (StartActionPlayer)
            {
                yield break;
            }

            if (currentPlayer != unitsController.GetActivePlayer())
            {
                yield break;
            }
            
            if (masterController.battleUIController.PullTouchUIController.IsAlreadyReleased)
            {
                yield break;
            }
            
            // Only the client that owns the player triggers the time-out, and it relays
            // TimeOutTurn to the others by RPC, so the time-out happens once.
            if (currentPlayer.IsMine)
            {
                masterController.TimeOutTurn();
                if (PhotonNetwork.inRoom)
                {
                    masterController.Photon.photonView.RPC("TimeOutTurn", PhotonTargets.Others);
                }
            }
        }

        private void DecreaseEnemiesAttackCounter()
        {
            // Each enemy's attack countdown drops by one and its resurrect-turn flag is cleared.
            unitsController.enemies.ForEach(x =>
            {
                x.DecreaseTurn();
                x.IsResurrectTurn = false;
            });
        }

        private IEnumerator CheckAttackEnemy()
        {
            // Shares the controller's enemies list, so changes to that list during the waits are
            // visible to this loop.
            List<UnitEnemy> listEnemies = unitsController.enemies;

            // The enemy-turn banner and the Enemy phase are triggered only when some enemy has a
            // ready attack; otherwise the phase stays Player.
            if (listEnemies.Any(x => x.battleUnitInfo.battleAttackEnemyList != null && x.GetAttacksReady().Length > 0))
            {
                Singleton<MasterController>.Instance.battleUIController.messageAnimation.PlayEnemyTurn();
               
                yield return new WaitForSeconds(1.0f);
                gamePhase = GamePhase.Enemy;
            }
            
            // Stops launching further attacks as soon as the team is dead.
            for (int i = 0; i < listEnemies.Count && !BattlePlayerInfo.isDead(); i++)
            {
                if (listEnemies[i].battleUnitInfo.battleAttackEnemyList == null)
                {
                    continue;
                }
                
                BattleAttackEnemy[] listAttacks = listEnemies[i].GetAttacksReady();
                if (listAttacks.Length > 0)
                {
                    for (int j = 0; j < listAttacks.Length; j++)
                    {
                        listEnemies[i].Attack(listAttacks[j]);
                        // Each attack is spaced 0.6 s from the next, so several attacks from one
                        // enemy play in sequence.
                        yield return new WaitForSeconds(0.6f);
                    }
                }
            }
            
            yield return null;
        }
        
        private void UpdateEnemiesTurnCountAfterAttack()
        {
            // Enemies without an attack list are skipped; the others have their current attack
            // entry pushed to their UI.
            var enemies = unitsController.enemies;
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].battleUnitInfo.battleAttackEnemyList == null)
                {
                    continue;
                }
                BattleAttackEnemy battleAttackEnemy = enemies[i].battleUnitInfo.battleAttackEnemyList.GetCurrentCount();
                enemies[i].graphicController.uiController.SetAttackEnemyInfo(battleAttackEnemy);
            }
        }

        private IEnumerator ApplyBattleSkillTurnPlayer()
        {
            // Applies hate to every player unconditionally; the wait below happens only if poison
            // or recovery took effect for someone.
            bool effectSpecialApplied = false;
            for (int i = 0; i < unitsController.players.Count; i++)
            {
                unitsController.players[i].battleUnitInfo.ApplyHateBS();
                
                // The non-short-circuit | makes recovery apply even when poison already returned
                // true.
                bool isPlayerEffectSpecialApplied = unitsController.players[i].battleUnitInfo.ApplyPoisonBS() | unitsController.players[i].battleUnitInfo.ApplyRecoveryBS();
                if (isPlayerEffectSpecialApplied)
                {
                    effectSpecialApplied = true;
                }
            }
            
            if (effectSpecialApplied)
            {
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                yield return null;
            }
        }
        
        private IEnumerator ApplyBattleSkillTurnEnemy()
        {
            // Uses the same | pattern as the player version, so both effects always apply for each
            // enemy.
            bool effectSpecialApplied = false;
            
            unitsController.enemies.ForEach(x =>
            {
                bool isEnemyEffectSpecialApplied = x.battleUnitInfo.ApplyPoisonBS() | x.battleUnitInfo.ApplyRecoveryBS();
                if (isEnemyEffectSpecialApplied)
                {
                    effectSpecialApplied = true;
                }
            });
            
            if (effectSpecialApplied)
            {
                yield return new WaitForSeconds(2.0f);
            }
            
            yield return null;
        }

        private void ActivateOneUsePerTurn()
        {
            // Re-arms every ArrowMovement under the map's props node for the new turn.
            var currentMap = masterController.mapManager.CurrentMapRoot;
            var mapPropsTransform = currentMap.GetChildTransformRecursive(BattleConstants.MAP);
            var arrowMovements = mapPropsTransform.GetComponentsInChildren<ArrowMovement>();
            arrowMovements.ForEach(x => x.ActiveArrow = true);
        }
        
        private void CheckPickObjectGenerator()
        {
            // Each PickUpGenerator under the map's props node decides whether to spawn a pick-up
            // object this turn.
            var currentMap = masterController.mapManager.CurrentMapRoot;
            var mapPropsTransform = currentMap.GetChildTransformRecursive(BattleConstants.MAP);
            var pickGenerators = mapPropsTransform.GetComponentsInChildren<PickUpGenerator>();
            pickGenerators.ForEach(x => x.CheckGeneratePickObject());
        }

        private void DecreaseBattleSkillTurnCount()
        {
            // Every active skill on players and enemies loses one turn and is removed when it
            // reaches exactly 0; for example, remainTurns 1 becomes 0 and is removed, while 3
            // becomes 2 and stays.
            masterController.unitsController.players.ForEach(x =>
            {
                x.battleUnitInfo.activeBattleSkillList.activeBattleSkillList.ForEach(y =>
                {
                    y.remainTurns = y.remainTurns - 1;
                    if (y.remainTurns == 0)
                    {
                        x.battleUnitInfo.activeBattleSkillList.Remove(y.battleSkillInfo.BattleSkillType, x.battleUnitInfo);
                    }
                });
            });
            
            masterController.unitsController.enemies.ForEach(x =>
            {
                x.battleUnitInfo.activeBattleSkillList.activeBattleSkillList.ForEach(y =>
                {
                    y.remainTurns = y.remainTurns - 1;
                    if (y.remainTurns == 0)
                    {
                        x.battleUnitInfo.activeBattleSkillList.Remove(y.battleSkillInfo.BattleSkillType, x.battleUnitInfo);
                    }
                });
            });
        }

        /// <summary>
        /// Ticks each enemy's mode counter, then refreshes the shared break bar only while it is
        /// visible.
        /// </summary>
        private void DecreaseModeChangeTurnCount()
        {
            masterController.unitsController.enemies.ForEach(x =>
            {
                EnemyModeInfo enemyModeInfo = x.battleUnitInfo.battleEnemyInfo.EnemyModeInfo;
                enemyModeInfo.DecreaseTurnCount();
                
                // Refresh bar
                BreakBar breakBar = masterController.battleUIController.breakBar;
                if (breakBar.gameObject.activeSelf)
                {
                    if (enemyModeInfo.HasBreak)
                    {
                        breakBar.SetValueBar();
                    }
                    
                    // Once the break limit is exceeded the bar is reset.
                    if (breakBar.Break.IsLimitOver)
                    {
                        breakBar.Reset();
                    }
                }
                
                // Any limit-over active mode is cleared for the next round.
                if (enemyModeInfo.HasLimitOverActiveMode)
                {
                    enemyModeInfo.ClearLimitOverActiveMode();
                }
            });
        }

        private void DeleteTempBattleSkills()
        {
            masterController.unitsController.players.ForEach(x =>
            {
                // Iterating backwards keeps the indexes valid, so RemoveAt does not skip the item
                // that shifts into the removed slot.
                for (int i = x.battleUnitInfo.battleSkills.Count - 1; i >= 0; i--)
                {
                    if (x.battleUnitInfo.battleSkills[i].CanBeDeleted())
                    {
                        x.battleUnitInfo.battleSkills.RemoveAt(i);
                    }
                }
            });
            
            masterController.unitsController.enemies.ForEach(x =>
            {
                for (int i = x.battleUnitInfo.battleSkills.Count - 1; i >= 0; i--)
                {
                    if (x.battleUnitInfo.battleSkills[i].CanBeDeleted())
                    {
                        x.battleUnitInfo.battleSkills.RemoveAt(i);
                    }
                }
            });
        }

        /// <summary>
        /// Only players with a special skill are affected: the wait turn drops and the wall and
        /// enemy collision counters start from zero for the new turn.
        /// </summary>
        private void DecreaseSpecialSkillTurnCount()
        {
            masterController.unitsController.players.ForEach(x =>
            {
                if (x.battleUnitInfo.HasSpecialSkill())
                {
                    x.battleUnitInfo.specialSkillChecker.DecreaseWaitTurn();
                    x.battleUnitInfo.specialSkillChecker.NumCollisionsWall = 0;
                    x.battleUnitInfo.specialSkillChecker.NumCollisionsEnemy = 0;
                }
            });
        }
        
        /// <summary>
        /// A paralysed active player gets no turn: after the camera move plus 0.5 s, the player
        /// shakes, the active effect is removed, and a new NextUnitTurn begins.
        /// </summary>
        private IEnumerator CheckSpecialStatesPlayer()
        {
            if (unitsController.GetActivePlayer().battleUnitInfo.activeBattleSkillList.HasParalisys())
            {
                hasSpecialState = true;
                yield return new WaitForSeconds(masterController.cameraController.movTimeAnimation + 0.5f);
                iTween.ShakePosition(unitsController.GetActivePlayer().gameObject, new Vector3(0.1f, 0.0f, 0.0f), 0.5f);
                Singleton<MasterController>.Instance.unitsController.GetActivePlayer().graphicController.DespawnActiveEffect();

                StartCoroutine(NextUnitTurn());
            }
            else
            {
                hasSpecialState = false;
                yield return null;
            }
        }
        
        private IEnumerator EnemiesLookNearesetPlayer()
        {
            masterController.unitsController.enemies.ForEach(x =>
                                                             {
                                                                 // Sorting by descending distance and taking Last
                                                                 // yields the smallest distance; for example,
                                                                 // distances 7 and 3 sort as 7, 3, and Last gives 3,
                                                                 // the nearest player.
                                                                 var playerNearest =
                    masterController.unitsController.players.OrderByDescending(y =>
                        Vector3.Distance(x.transform.position, y.transform.position)).Last();
                
                x.LookTo(playerNearest.transform, 0.5f);
            });
            
            // Gives the 0.5 s look rotation time to finish.
            yield return new WaitForSeconds(0.5f);
        }
        
        /// <summary>
        /// Makes the defeat sequence run at most once even if several steps detect a dead team.
        /// </summary>
        public IEnumerator Lose()
        {
            if (gamePhase == GamePhase.Lose)
            {
                yield break;
            }
            
            yield return StartCoroutine(LoseActions());
        }
        
        private IEnumerator LoseActions()
        {
            // The phase is set first so WaitEnemiesShotFinish and the turn chain checkpoints stop
            // right away.
            gamePhase = GamePhase.Lose;
            
            Singleton<BlockTouchController>.Instance.SetActive(true);
            
            PopupManager.Instance.CloseAll();
            
            unitsController.players.ForEach(x =>
            {
                x.unitAnimatorController.Play(MotionName.Lose);
            });
            
            Singleton<SoundManager>.Instance.PlayJingle(JingleType.J1002Lose);
            if (Singleton<MasterController>.Instance.IsBattleScene())
            {
                Singleton<MasterController>.Instance.saveLoadStageRuntime.SaveStageInfoRunTime();
            }
            
            yield return new WaitForSeconds(2);
            
            // ShowFreeContinue switches to the tutorial continue screen instead of the normal one.
            if (!Singleton<MasterController>.Instance.ShowFreeContinue)
            {
                Singleton<MasterController>.Instance.battleUIController.ShowContinue();
            }
            else
            {
                Singleton<MasterController>.Instance.battleUIController.ShowContinueTutorial();
            }
            
            // Active enemy attack effects are returned to the effects pool so none stay on screen
            // behind the continue UI.
            for (int i = 0; i < Singleton<MasterController>.Instance.attacksEnemy.childCount; i++)
            {
                var child = Singleton<MasterController>.Instance.attacksEnemy.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    Singleton<EffectManager>.Instance.Despawn(Singleton<MasterController>.Instance.attacksEnemy.GetChild(i), "pool_effects");
                }
            }
        }
        
        /// <summary>
        /// Sets End, which makes both isInButtle false and isCantContinue true.
        /// </summary>
        public void GameOver()
        {
            Singleton<SoundManager>.Instance.StopBgm();
            Singleton<MasterController>.Instance.battleUIController.messageAnimation.PlayGameOver();
            Singleton<SoundManager>.Instance.PlayJingle(JingleType.J1004Gameover);
            
            gamePhase = GamePhase.End;
        }
        
        public void Win()
        {
            gamePhase = GamePhase.Win;
            WinActions();
        }
        
        /// <summary>
        /// Also reached directly from InitData when returning to a won battle, so it does not set
        /// gamePhase itself.
        /// </summary>
        private void WinActions()
        {
            Time.timeScale = 1;
            
            masterController.battleUIController.battleUIForeGroundController.ShowSpeedClear(false);
            masterController.battleUIController.battleUIForeGroundController.ShowLastMapText(false);
            masterController.battleUIController.battleUIMenusManager.CloseStampMenu();
            
            // The all-treasures flag requires at least one static treasure and every one broken;
            // for example, 3 of 3 sets it, while a map with 0 treasures never does.
            if (masterController.mapManager.NumStaticTreasures > 0 && masterController.battleData.detailData.break_static_treasure_box_count == masterController.mapManager.NumStaticTreasures)
            {
                masterController.battleData.stageResult.CollectAllTreasureBoxFlag = true;
            }
            
            // KillAllFlag is true only when no living enemies remain.
            masterController.battleData.stageResult.KillAllFlag = (unitsController.enemies.Count == 0);
            masterController.battleData.stageResult.FinishingBlowFlag = masterController.battleData.detailData.usedBattleSkillThisTurn;
            
            // Solo battles record an empty list; multiplayer battles record the Uid of each joined
            // player.
            masterController.battleData.stageResult.LastConnectedUids = !MultiPlayController.Instance.IsMultiBattle ? new string[] { } : masterController.Photon.Controller.JoinPlayerInfos.Select(x => x.Uid).ToArray();
            
            if (Singleton<MasterController>.Instance.IsTutorialStage)
            {
                // The tutorial object is found by name and destroyed only if it exists.
                GameObject tutorialController = GameObject.Find(BattleConstants.TUTORIAL);
                if (tutorialController != null)
                {
                    Destroy(tutorialController);
                }
            }
            
            if (Singleton<MasterController>.Instance.IsBattleScene())
            {
                Singleton<MasterController>.Instance.saveLoadStageRuntime.SaveStageInfoRunTime();
            }
            
            // Passing true to ShowNextMap is the same call Win makes from JudgeNextMap on the
            // final map.
            StartCoroutine(Singleton<MasterController>.Instance.mapManager.ShowNextMap(true));
        }
        
        /// <summary>
        /// Revival flow. The cure effect is spawned near each player's feet: y - body_size * 0.5 +
        /// 0.1, so y 1.0 with body_size 2.0 gives 1.0 - 1.0 + 0.1 = 0.1.
        /// </summary>
        public IEnumerator Continue()
        {
            masterController.unitsController.players.ForEach(x =>
            {
                Vector3 posResurrection;
                posResurrection = new Vector3(x.transform.position.x, x.transform.position.y - x.userCharacterInfo.CharacterInfo.body_size * 0.5f + 0.1f, x.transform.position.z);
                Singleton<EffectManager>.Instance.Spawn("continue_cure", posResurrection, 1.0f, AttributeType.none, "pool_effects");
                x.unitAnimatorController.Play(MotionName.SantdUp);
            });

            // Status effects are cleared before HP is restored.
            ClearStatusAfterContinue();
            
            yield return new WaitForSeconds(1.0f);
            
            // Team HP is refilled to its maximum.
            BattlePlayerInfo.Hit_Points_Team = BattlePlayerInfo.max_hit_points_team;
            
            yield return new WaitForSeconds(0.5f);
            
            gamePhase = GamePhase.Player;
            // true skips the enemy phase, so the revived team does not get attacked before it
            // moves.
            StartCoroutine(NextUnitTurn(true));
        }

        private void RestartComboSkills()
        {
            // Players without a combo checker are skipped; the others get their triggered flag
            // cleared for the new turn.
            unitsController.players.ForEach(x =>
            {
                if (x.battleUnitInfo.comboSkillChecker != null)
                {
                    x.battleUnitInfo.comboSkillChecker.comboSkillTriggered = false;
                }
            });
        }

        public void DeleteDamageLabel()
        {
            // Every damage label under unitUI plays its destroy animation, and the hit label
            // hides.
            var damageLabels = masterController.unitUI.GetComponentsInChildren<DamageLabelController>();
            foreach (var damage in damageLabels)
            {
                damage.PlayDestroyAnimation();
            }
            
            masterController.battleUIController.hitLabelController.PlayHideAnimation();
        }
        
        /// <summary>
        /// Warps with a duration drop one turn only while currentTurn is above 0 and turn off at 0;
        /// barriers and magic barriers with a duration drop one turn and turn off when currentTurn
        /// hits exactly 0. The result is 1.5 s if any TriggerObject exists, otherwise 0.
        /// </summary>
        private float DecreaseTurnStageObject()
        {
            float moveTime = 0;

            var currentMap = masterController.mapManager.CurrentMapRoot;
            var mapPropsTransform = currentMap.GetChildTransformRecursive(BattleConstants.MAP);
            var listWarps = mapPropsTransform.GetComponentsInChildren<Warp>();
            listWarps.Where(x => x.turnDuration > 0).ForEach(y =>
            {
                if (y.currentTurn > 0)
                {
                    y.currentTurn = y.currentTurn - 1;
                    if (y.currentTurn == 0)
                    {
                        y.EnableWarp = false;
                    }
                }
            });
            
            var listBarriers = mapPropsTransform.GetComponentsInChildren<Barrier>();
            listBarriers.Where(x => x.turnDuration > 0).ForEach(y =>
            {
                y.currentTurn = y.currentTurn - 1;
                if (y.currentTurn == 0)
                {
                    y.EnableBarrier = false;
                }
            });
            
            var listMagicBarriers = mapPropsTransform.GetComponentsInChildren<MagicBarrier>();
            listMagicBarriers.Where(x => x.turnDuration > 0).ForEach(y =>
            {
                y.currentTurn = y.currentTurn - 1;
                if (y.currentTurn == 0)
                {
                    y.EnableBarrier = false;
                }
            });
            
            var listTriggerObjects = mapPropsTransform.GetComponentsInChildren<TriggerObject>();
            listTriggerObjects.ForEach(x =>
            {
                x.DecreaseTurn();
                if (moveTime < 1.5f)
                {
                    moveTime = 1.5f;
                }
            });
            
            return moveTime;
        }
        
        /// <summary>
        /// Takes the highest accumulated damage over living and dead enemies and only ever raises
        /// the record; for example, alive max 1200, dead max 3000 and record 2500 give 3000.
        /// </summary>
        private void SetMaxDamageToEnemy()
        {
            int maxDamageAliveEnemy = 0;
            int maxDamageDeadEnemy = 0;
            
            if (unitsController.enemies.Count > 0)
            {
                maxDamageAliveEnemy = unitsController.enemies.Max(x => x.battleUnitInfo.damageInfo.accumulatedDamage);
            }
            
            if (unitsController.deathEnemies.Count > 0)
            {
                maxDamageDeadEnemy = unitsController.deathEnemies.Max(x => x.battleUnitInfo.damageInfo.accumulatedDamage);
            }
            
            int maxDamage = Mathf.Max(maxDamageAliveEnemy, maxDamageDeadEnemy);
            
            if (maxDamage > masterController.battleData.detailData.max_damage)
            {
                masterController.battleData.detailData.max_damage = maxDamage;
            }
        }

        /// <summary>
        /// Skips straight to the next map without the enemy phase, after recording max damage and
        /// turning the active player over.
        /// </summary>
        public void ShowNextMapShortCut()
        {
            StartActionPlayer = false;
            Time.timeScale = 1;
            
            SetMaxDamageToEnemy();
            masterController.unitsController.GetActivePlayer().OnCharacterTurnOver();
            StartCoroutine(Singleton<MasterController>.Instance.mapManager.ShowNextMap());
        }
        
        /// <summary>
        /// After a continue, poison, paralysis, both seals and any debuff are removed, skill use
        /// counts are reset, and the special-skill wait is set to 0.
        /// </summary>
        private void ClearStatusAfterContinue()
        {
            masterController.unitsController.players.ForEach(x =>
            {
                x.battleUnitInfo.activeBattleSkillList.activeBattleSkillList.ForEach(y =>
                {
                    if (y.battleSkillInfo.BattleSkillType == BattleSkillType.poison || 
                        y.battleSkillInfo.BattleSkillType == BattleSkillType.paralysis || 
                        y.battleSkillInfo.BattleSkillType == BattleSkillType.skill_sealed || 
                        y.battleSkillInfo.BattleSkillType == BattleSkillType.ability_sealed || 
                        y.battleSkillInfo.IsDebuff)
                    {
                        x.battleUnitInfo.activeBattleSkillList.Remove(y.battleSkillInfo.BattleSkillType, x.battleUnitInfo);
                    }
                });
                
                x.battleUnitInfo.battleSkills.ForEach(y =>
                {
                    y.usedTimes = 0;
                });
                
                x.battleUnitInfo.specialSkillChecker.WaitTurn = 0;
            });
        }
        
        /// <summary>
        /// Every player goes back to the Wait motion.
        /// </summary>
        private void StopAnimationAllPlayers()
        {
            Singleton<MasterController>.Instance.unitsController.players.ForEach(x =>
            {
                x.unitAnimatorController.Play(MotionName.Wait);
            });
        }
        
        private void ResetDamageEnemies()
        {
            Singleton<MasterController>.Instance.unitsController.enemies.ForEach(x =>
            {
                // Clears each enemy's per-round damage source record.
                x.battleUnitInfo.objectsDealDamage.ResetDamage();
            });
        }
        
        /// <summary>
        /// Time-out for a launched action: it counts 0.5 s steps up to FORCED_NEXT_WAIT_TIME, but a
        /// step counts only when no boss exists or the boss is ready, so 10 s means 20 counted
        /// steps. It aborts as soon as StartActionPlayer is cleared.
        /// </summary>
        public IEnumerator ForcedNextTurn()
        {
            float time = 0.0f;
            
            while (time < FORCED_NEXT_WAIT_TIME)
            {
                float addTime = 0.5f;
                yield return new WaitForSeconds(addTime);
                
                if (!StartActionPlayer)
                {
                    yield break;
                }
                
                if (unitsController.GetBoss() != null && !unitsController.GetBoss().isReady)
                {
                    addTime = 0;
                }
                
                time += addTime;
            }
            
            // Player is not ready
            while (!AreAttacksPlayerFinished())
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            isForcedNextTurn = true;
        }
        
        // Sincroniza los datos del combate, de esta manera todos los clientes y los server tendran la misma información
        public void SyncBattleData(string actionType)
        {
            // Only the client owning the active player builds the payload; the others pass null to
            // the network sync.
            byte[] compressedStageInfo = null;
            
            // Salvamos la información del combate del player activo, y se la enviamos a los demás.
            if (unitsController.GetActivePlayer().IsMine)
            {
                masterController.saveLoadStageMultiplayer.SaveBattleInfo();
                // The multiplayer stage info is serialized to JSON and then gzip-compressed into
                // bytes.
                compressedStageInfo = GZipStream.CompressString(JsonUtility.ToJson(masterController.saveLoadStageMultiplayer.stageInfoMultiplayer));
                
                // Only the hand-off from a finished player turn also tells the other clients, by
                // RPC, that the active turn is complete.
                if (actionType == nameof(NextTurn))
                {
                    masterController.Photon.photonView.RPC("CompleteActiveTurn", PhotonTargets.Others);
                }
            }
            
            masterController.Photon.Controller.SetNextActionSync(actionType, compressedStageInfo);
        }
    }
}
