/*
 * Base class for skill buttons. Holding a press for 0.5 s opens the skill description dialog
 * through BattleUIMenusManager, and releasing or lifting all fingers closes it. A click from the
 * active player is forwarded either as a Photon RPC to every client in a room or as a direct call
 * on battleUIController offline. Subclasses supply CanUseSkill, Selected and GetDescription.
 */
using UnityEngine;
using System;
using App.Common;

namespace App.Scene.Battle.UI.Button
{
    public class SkillButton : MonoBehaviour
    {
		private float timePress = 0f;
		private bool countPressTime = false;

		protected bool selected = false;

		[SerializeField]
		protected App.Scene.Battle.UI.Footer.SkillsController skillsController;

		private bool showDescription = false;
		/// <summary>
		/// Calls the dialog only on a real change (hidden to shown or shown to hidden), so Update
		/// can assign false every frame without re-sending hide requests.
		/// </summary>
		private bool ShowDescription
		{
			get
			{
				return showDescription;
			}
			set
			{
				if( !showDescription && value != false )
				{
					Singleton<MasterController>.Instance.battleUIController.battleUIMenusManager.ShowDescriptionDialog(true, GetDescription());
				}
				else if(showDescription && !value)
				{
					Singleton<MasterController>.Instance.battleUIController.battleUIMenusManager.ShowDescriptionDialog(false, "");
				}
				showDescription = value;
			}
		}

		void Awake()
		{
			showDescription = false;
		}

		void Update()
		{
			// 指を離した際の処理
			if(Input.touchCount == 0)
			{
				ShowDescription = false;
			}
			else if(Input.touchCount >= 2) return;

			// 押し続ける時間のカウント
			if(countPressTime)
			{
				timePress += Time.deltaTime;
				// After 0.5 s of holding, the dialog opens once and counting stops until the next
				// press.
				if(timePress >= 0.5f)
				{
					ShowDescription = true;
					countPressTime = false;
				}
			}
		}

		private void OnPress(bool isPressed)
		{
			if(Input.touchCount >= 2) return;

			if(isPressed)
			{
				// 押し続ける時間のカウントの有効化
				countPressTime = true;
			}
			else if(!isPressed)
			{
				// 説明文表示メニューを非表示
				if(timePress >= 0.5f)
				{
					ShowDescription = false;
				}

				// スキル説明文ダイアログ、文章のリセット
				ResetDescriptionData();
			}
		}

        /// <summary>
        /// Sends the button's current Selected value, before any change, to the receiver. In a room
        /// the RPC goes to PhotonTargets.All, so the local client also handles it through the RPC
        /// rather than a direct call.
        /// </summary>
        public void	OnClick()
        {
            SkillButton button = this;

			// 行動中のプレイヤーじゃない
			if(!Singleton<MasterController>.Instance.unitsController.GetActivePlayer().IsMine
            && !Singleton<MasterController>.Instance.IsDebugModeToPhoton)
			{
				return;
			}
			if(Input.touchCount >= 2) return;
			if(!CanUseSkill) return;
			
			// The checks compare exact runtime types, so a further subclass of these buttons would
			// send nothing.
			if(this.GetType().Equals(typeof(SpecialSkillButton)))
			{
                if(PhotonNetwork.inRoom)
                {
    				Singleton<MasterController>.Instance.Photon.photonView.RPC("SpecialSkillButtonSelected", PhotonTargets.All, Selected);
                }
                else
                {
                    Singleton<MasterController>.Instance.battleUIController.SpecialSkillButtonSelected(Selected);
                }

			}
			else if(this.GetType().Equals(typeof(BattleSkillButton)))
			{
                var battleSkillButton = (BattleSkillButton)button;
                if(PhotonNetwork.inRoom)
                {
    				Singleton<MasterController>.Instance.Photon.photonView.RPC("BattleSkillButtonSelected", PhotonTargets.All, Selected, battleSkillButton.Id);  
                }
                else
                {
                    Singleton<MasterController>.Instance.battleUIController.BattleSkillButtonSelected(Selected, battleSkillButton.Id);  
                }			
			}
        }

		protected void ResetDescriptionData()
		{
			timePress = 0f;
			countPressTime = false;
		}

		/// <summary>
		/// In the base class this auto-property defaults to false, so a plain SkillButton never
		/// sends a click.
		/// </summary>
		protected virtual bool CanUseSkill{ get; set; }
		public virtual bool Selected{ get; set; }
		protected virtual string GetDescription()
		{
			return string.Empty;
		}
    }
}
