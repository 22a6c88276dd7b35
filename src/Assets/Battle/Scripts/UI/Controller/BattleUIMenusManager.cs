/*
 * Holds the battle menu objects wired in the inspector and switches them on and off. Init must run
 * before the stamp menu is used. The skill description dialog fades with a tween and decides from
 * its sprite alpha and active flag whether anything needs doing. The enemy-attack menu is mirrored
 * to the left for touches on the right half. ShowStartQuest is a coroutine that sequences the
 * quest start banner.
 */
using UnityEngine;
using System.Collections;
using App.Scene.Battle.UI.Menu;
using App.Scene.Battle.Unit;
using App.Manager;
using App.Define;
using App.Define.Resource;
using App.View;
using App.Common;
using App.Api.EnumModel;
using App.View.Common;
using App.Define.Battle;

namespace App.Scene.Battle.UI
{
	public class BattleUIMenusManager : MonoBehaviour 
	{
		[SerializeField]
		private GameObject character_status_menu;

		[SerializeField]
		private GameObject skill_descrition_menu;

		[SerializeField]
		private GameObject enemy_attacks_menu;

		[SerializeField]
		private GameObject sp_animation;

		[SerializeField]
		private GameObject win_ui;

		[SerializeField]
		private GameObject start_quest;

		[SerializeField]
		private GameObject stamp_menu;

		/**
		 * 敵情報メニュー表示位置保持用
		 **/
		private Vector3 _enemyMenuPos;
		/// <summary>
		/// Caches the menu's layout position before ShowEnemyAttacksMenu moves it. Because the zero
		/// vector means "not cached", a menu actually placed at the origin is re-read on every
		/// call.
		/// </summary>
		private Vector3 EnemyMenuPos
		{
			get
			{
				if(_enemyMenuPos == new Vector3())
				{
					_enemyMenuPos = enemy_attacks_menu.transform.localPosition;
				}
				return _enemyMenuPos;
			}
		}

		/**
		 * スタンプメニューの初期化
		 * Init the stamp menu
		 */
		public void Init() 
		{
			stamp_menu.GetComponent<StampMenu>().InitData(Singleton<MasterController>.Instance.Photon, Singleton<MasterController>.Instance.battleUIController.stampWindowOpenButton);
		}

		public void ShowCharacterStatusMenu(bool state, UnitPlayer unitPlayer = null) 
		{
			character_status_menu.SetActive(state);
			if(unitPlayer != null)
			{
				character_status_menu.GetComponent<CharacterStatusMenu>().Init(unitPlayer);
			}
		}

		/**
		 * スキル説明文メニュー表示
		 */
		public void ShowDescriptionDialog(bool state, string text)
		{
			// Read before anything changes, to tell whether the dialog is already in the requested
			// state.
			var alpha = skill_descrition_menu.GetComponent<UISprite>().alpha;
			
			// 表示状態判定
			if((!state && alpha == 0.0f && !skill_descrition_menu.activeSelf) || (state && alpha == 1.0f && skill_descrition_menu.activeSelf))
			{
				return;
			}
			
			// 文章
			var label = skill_descrition_menu.GetComponentInChildren<MonsumGameFontLabel>();
			// The label is cleared first, so an empty text leaves it blank.
			label.text = string.Empty;
			if(text != string.Empty)
			{
				label.text = text;
			}
			
			// フェードアニメーション設定
			if(!state && alpha == 0.0f && skill_descrition_menu.activeSelf)
			{
				//　非表示
				skill_descrition_menu.SetActive(false);
			}
			else
			{
				// フェードイン表示
				var playTween = skill_descrition_menu.GetComponent<UIPlayTween>();
				playTween.Play(state);
			}
		}

		/**
		 * 敵情報メニュー表示
		 * <note>
		 * スキル名をタッチした際の座標情報を受け取り、画面半分以上にタッチした場合は左表示にする
		 * </note>
		 */
		public void ShowEnemyAttacksMenu(bool state, BattleAttackEnemyList battleAttackEnemyList, Vector3 touchPos = new Vector3()) 
		{
			enemy_attacks_menu.SetActive(state);
			if(battleAttackEnemyList != null)
			{
				enemy_attacks_menu.GetComponent<EnemyAttacksMenu>().Init(battleAttackEnemyList);
			}

			// タッチ表示
			if(state && touchPos.x > 0f)
			{
				enemy_attacks_menu.transform.localPosition = new Vector3(-EnemyMenuPos.x, EnemyMenuPos.y, EnemyMenuPos.z);
			}
			else
			{
				enemy_attacks_menu.transform.localPosition = EnemyMenuPos;
			}
		}

		public void ShowSpAnimation(bool state, string character_id, string sp_name)
		{
			if(state)
			{
				// Showing only calls Init on the animation component; hiding deactivates the
				// object.
				sp_animation.GetComponent<SpecialSkillAnimation>().Init(character_id, sp_name);
			}
			else
			{
				sp_animation.SetActive(false);
			}
		}

		public void ShowWinUI(bool state = true)
		{
			win_ui.SetActive(state);
		}

		public IEnumerator ShowStartQuest()
		{
			// The screen is blackened and the loading view cleared before the banner appears.
			Singleton<MasterController>.Instance.mapManager.BlackTextureAlpha = 1f;
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;

			start_quest.GetComponent<StartQuestMenu>().InitData();
			start_quest.SetActive(true);

			if (PhotonNetwork.inRoom)
			{
				// Online, waits for every player to reach "NextAction"; offline, waits a fixed 1
				// s.
				yield return Singleton<MasterController>.Instance.Photon.Controller.WaitForSynchronization("NextAction");
			}
			else
			{
				yield return new WaitForSeconds(1f);
			}

			Transform walkSound = Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1004Walk);
			Singleton<SoundManager>.Instance.PlayJingle(JingleType.J1000Start);
			// The walk sound's clip length sets both the fade delay and the wait. With a 1.2 s
			// clip, the fade runs from 1.2 s to 1.7 s, the black overlay clears at 1.2 s, and the
			// banner is deactivated at 1.7 s.
			float timeSound = walkSound.GetComponent<AudioSource>().clip.length;
			start_quest.GetComponent<TweenAlpha>().duration = 0.5f;
			start_quest.GetComponent<TweenAlpha>().delay = timeSound;
			start_quest.GetComponent<TweenAlpha>().from = 1f;
			start_quest.GetComponent<TweenAlpha>().to = 0f;
			start_quest.GetComponent<TweenAlpha>().enabled = true;
			yield return new WaitForSeconds(timeSound);

			Singleton<MasterController>.Instance.mapManager.BlackTextureAlpha = 0f;
			yield return new WaitForSeconds(0.5f);
			start_quest.SetActive(false);
		}

		public void CloseStampMenu()
		{
			stamp_menu.GetComponent<StampMenu>().Close();
		}
	}

}
