/*
 * Shows a modal popup with the player's charge and free stone balances. ShowPopup instantiates the
 * prefab, fills both sections from GameConfig.Cache, then passes the instance to PopupManager. The
 * ChargeStone and FreeStone setters must run before _ShowPopup, because that hands the
 * already-filled object over for display. Each setter starts an asynchronous texture load that
 * assigns the icon whenever it completes, and writes a localized label containing the item's
 * Amount. The popup's single OK button closes it through PopupManager.
 */
using System;
using UnityEngine;
using App.Localize;
using App.Manager;
using App.Data.Cache;
using App.Define;
using App.View.Window;
using App.Api.DomainModel;

namespace App.View.Setting
{
    #region Prefab Component

    internal sealed class StoneDetailPopupView : MonoBehaviour
    {
        #region property

        /// <summary>
        /// The prefab must be named exactly after this class and sit in the ViewSetting prefab
        /// directory, because the path is the directory string followed by the type name.
        /// </summary>
        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewSetting.StringValue() + typeof(StoneDetailPopupView).Name;
        /// <summary>
        /// Write-only. The texture appears only when the asynchronous load calls back, but the
        /// label text is set immediately.
        /// </summary>
        private ItemInfo ChargeStone
        {
            set
            {
                value.LoadTextureAsync(t => gameObject.GetChildComponent<UITexture>(Controls.ChargeStoneTexture).mainTexture = t);

                UILabel label = gameObject.GetChildComponent<UILabel>(Controls.ChargeStoneLabel);				
                label.text = string.Format(MonsumLocalization.Get(LocalizationKey.other_stone_detail_popup_charge_stone_message), value.Amount);
            }
        }
        private ItemInfo FreeStone
        {
            set
            {
                value.LoadTextureAsync(t => gameObject.GetChildComponent<UITexture>(Controls.FreeStoneTexture).mainTexture = t);
				
                UILabel label = gameObject.GetChildComponent<UILabel>(Controls.FreeStoneLabel);                
                label.text = string.Format(MonsumLocalization.Get(LocalizationKey.other_stone_detail_popup_free_stone_message), value.Amount);                
            }
        }

        #endregion

        #region methods

        public static void ShowPopup()
        {
            var obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
            // Replaces the "(Clone)" suffix Unity adds on Instantiate, so the object carries the
            // plain class name.
            obj.name = typeof(StoneDetailPopupView).Name;
            var view = obj.GetComponent<StoneDetailPopupView>();

            view.ChargeStone = GameConfig.Cache.ChargeStone;
            view.FreeStone = GameConfig.Cache.FreeStone;

            view._ShowPopup();
        }

        private void _ShowPopup()
        {
            // The only button is a positive-style OK that closes the popup. This view's own
            // gameObject is passed last as the popup's contents.
            PopupManager.Instance.ShowContents(					
                LocalizationKey.other_stone_detail_title,					
				new [] 
				{
					new PopupButtonInfo
					{
						ButtonBgType = PopupButtonBgType.BtnPositive,
						TitleKey = LocalizationKey.btn_ok,
						OnClick = () => PopupManager.Instance.Close()
					}
				},
				null,
				false,
				true,
				gameObject);
		}

		#endregion

        /// <summary>
        /// Child paths relative to the popup prefab root. The charge and free sections have the
        /// same Texture/Label layout.
        /// </summary>
        enum Controls
        {
            [StringValue("ChargeStone/Texture")]
            ChargeStoneTexture,

            [StringValue("ChargeStone/Label")]
            ChargeStoneLabel,

            [StringValue("FreeStone/Texture")]
            FreeStoneTexture,

			[StringValue("FreeStone/Label")]
			FreeStoneLabel,
		}
    }

    #endregion
}
