/*
 * Shows a confirmation popup before a discounted single gacha play, stating the discounted charge
 * stone cost and how many charge stones the player holds. ShowPopup instantiates the prefab, fills
 * it through SetData and hands it to PopupManager with a cancel button and an OK button that runs
 * the given callback.
 */
using App.Api.DomainModel;
using App.Localize;
using App.Define;
using System;
using UnityEngine;
using App.View.Window;

namespace App.View.Gacha {
    internal sealed class GachaDiscountOnlyOnceConfirmPopupView : MonoBehaviour {
        internal static void ShowPopup(GachaBaseInfo gachaBaseInfo, int hasChargeStone, Action onClickOk) {
            // The prefab is loaded from Resources on every call, not cached.
            var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
            go.name = typeof(GachaDiscountOnlyOnceConfirmPopupView).Name;

            var instance = go.GetComponent<GachaDiscountOnlyOnceConfirmPopupView>();
            instance.SetData(gachaBaseInfo, hasChargeStone);

            var manager = Manager.PopupManager.Instance;
            // Cancel closes the popup itself; the OK handler only calls onClickOk.
            var popupBtns = new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnNegative, TitleKey = LocalizationKey.btn_cancel, OnClick = () => { Manager.PopupManager.Instance.Close(null); } };
            var okBtn = new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnPositive, TitleKey = LocalizationKey.btn_ok, OnClick = () => { onClickOk(); } };
            manager.ShowContents(LocalizationKey.gacha_confirm_title, popupBtns, okBtn, false, true, go, null);
        }

        private void SetData(GachaBaseInfo gachaBaseInfo, int hasChargeStone) {
            // The price comes from the single-play cost info's discount. The second label reads as
            // the possession text, then the held amount, then the item unit.
            this.GetChildComponent<UILabel>(Controls.Message).text = MonsumLocalization.GetWithFormat(LocalizationKey.gacha_confirm_play_charge_stone, gachaBaseInfo.gacha_info.once_gacha_cost_info.discount_charge_stone_num);
            this.GetChildComponent<UILabel>(Controls.LabelChargeStoneAmount).text = string.Format("{0}: {1}{2}", MonsumLocalization.Get(LocalizationKey.possession), hasChargeStone, MonsumLocalization.Get(LocalizationKey.default_item_unit));
        }

        private enum Controls {
            [StringValue("Message")] Message,
            [StringValue("CurrentChargeStoneAmount/Label")] LabelChargeStoneAmount
        }

        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewGacha.StringValue() + typeof(GachaDiscountOnlyOnceConfirmPopupView).Name;
    }
}
