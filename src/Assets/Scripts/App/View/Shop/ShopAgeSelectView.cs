/*
 * Shows a shop popup that asks the player to pick an age bracket, each labelled with its own
 * localized spending-limit text, and reports the choice through a callback. The static ShowPopup
 * creates the prefab, stores the callback, fills the three limit labels and subscribes the
 * buttons, and only then hands the object to PopupManager. Picking a bracket first closes the
 * newest popup and calls the callback when that close finishes. The close button runs onClose
 * instead.
 */
using System;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Window;
using UniRx;
using UnityEngine;

namespace App.View.Shop
{
    /// <summary>
    /// 年齢選択
    /// </summary>
    internal sealed class ShopAgeSelectView : MonoBehaviour
    {
        private static readonly string PrefabPath =
            PrefabDirectoryPath.ViewShop.StringValue() + typeof(ShopAgeSelectView).Name;

        /// <summary>
        /// Each string is the child path of a button or label inside the prefab, looked up through
        /// GetChildComponent.
        /// </summary>
        private enum Controls
        {
            [StringValue("BtnChildAge")]
            BtnChildAge,
            [StringValue("ChildAgeLabel")]
            ChildAgeLabel,
            [StringValue("BtnYoungAge")]
            BtnYoungAge,
            [StringValue("YoungAgeLabel")]
            YoungAgeLabel,
            [StringValue("BtnAdultAge")]
            BtnAdultAge,
            [StringValue("AdultAgeLabel")]
            AdultAgeLabel,
        }

        /// <summary>
        /// The static ShowPopup sets this before InitButton subscribes. It is called with the
        /// chosen bracket once the popup has closed.
        /// </summary>
        private Action<AgeType> onClickAgeButton;

        /// <summary>
        /// 年齢範囲ラベル.
        /// </summary>
        internal static string GetAgeRangeLabel(AgeType ageType)
        {
            // Every value other than Child or Young falls to the adult label, not only Adult.
            switch (ageType)
            {
                case AgeType.Child:
                    return MonsumLocalization.Get(LocalizationKey.shop_popup_button_age_select_child);
                case AgeType.Young:
                    return MonsumLocalization.Get(LocalizationKey.shop_popup_button_age_select_young);
                default:
                    return MonsumLocalization.Get(LocalizationKey.shop_popup_button_age_select_adult);
            }
        }


        /// <summary>
        /// 年齢制限ラベル.
        /// </summary>
        private static string GetAgeLimitLabel(AgeType ageType)
        {
            // Child and Young put their fixed amounts, 6000 and 24000, through
            // ToStringWithDelimiter into the same format key. Every other value gets the no-limit
            // text, which has no number.
            switch (ageType)
            {
                case AgeType.Child:
                    return MonsumLocalization.GetWithFormat(LocalizationKey.shop_popup_label_age_select_limit, 6000.ToStringWithDelimiter());
                case AgeType.Young:
                    return MonsumLocalization.GetWithFormat(LocalizationKey.shop_popup_label_age_select_limit, 24000.ToStringWithDelimiter());
                default:
                    return MonsumLocalization.Get(LocalizationKey.shop_popup_label_age_select_no_limit);
            }
        }

        /// <summary>
        /// 年齢選択ポップアップの表示.
        /// </summary>
        internal static void ShowPopup(Action<AgeType> onClickAgeButton, Action onClose)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            GameObject go = Instantiate(prefab);
            go.name = typeof(ShopAgeSelectView).Name;
            var comp = go.GetComponent<ShopAgeSelectView>();
            comp.onClickAgeButton = onClickAgeButton;
            // The labels are filled from GetAgeLimitLabel, so each button shows its limit text and
            // not the range text that GetAgeRangeLabel returns.
            comp.GetChildComponent<UILabel>(Controls.ChildAgeLabel).text = GetAgeLimitLabel(AgeType.Child);
            comp.GetChildComponent<UILabel>(Controls.YoungAgeLabel).text = GetAgeLimitLabel(AgeType.Young);
            comp.GetChildComponent<UILabel>(Controls.AdultAgeLabel).text = GetAgeLimitLabel(AgeType.Adult);
            // The buttons are subscribed before the popup is shown, so they respond as soon as it
            // appears.
            comp.InitButton();
            comp.ShowPopup(onClose);
        }

        /// <summary>
        /// ポップアップ表示.
        /// </summary>
        private void ShowPopup(Action onClose)
        {
            // The close button asks PopupManager to close and passes onClose. The same onClose
            // also goes to ShowContents as its last argument.
            PopupButtonInfo popupButtonInfo = new PopupButtonInfo()
            {
                ButtonBgType = PopupButtonBgType.BtnClose,
                TitleKey = LocalizationKey.btn_close,
                OnClick = () => PopupManager.Instance.Close(onClose)
            };

            PopupManager.Instance.ShowContents(
                LocalizationKey.shop_popup_title_shop, popupButtonInfo, true, this.gameObject, 0, null, onClose);
        }


        /// <summary>
        /// 年齢選択ボタン初期化.
        /// </summary>
        private void InitButton()
        {
            // 子供年齢
            this.GetChildComponent<UIButton>(Controls.BtnChildAge).OnClickAsObservableWithJustOnceCommonChain(this, 0.05).Subscribe(x =>
            {
                // Each button uses the JustOnce chain. The callback runs in the completion of a
                // LIFO close, so the age popup is already off the stack when the caller reacts to
                // the choice.
                PopupManager.Instance.Close(false, PopupManager.CloseType.LIFO, () => this.onClickAgeButton(AgeType.Child));
            }).AddTo(this);
            // 少年年齢
            this.GetChildComponent<UIButton>(Controls.BtnYoungAge).OnClickAsObservableWithJustOnceCommonChain(this, 0.05).Subscribe(x =>
            {
                PopupManager.Instance.Close(false, PopupManager.CloseType.LIFO, () => this.onClickAgeButton(AgeType.Young));
            }).AddTo(this);
            // 成人
            this.GetChildComponent<UIButton>(Controls.BtnAdultAge).OnClickAsObservableWithJustOnceCommonChain(this, 0.05).Subscribe(x =>
            {
                PopupManager.Instance.Close(false, PopupManager.CloseType.LIFO, () => this.onClickAgeButton(AgeType.Adult));
            }).AddTo(this);
        }
    }
}
