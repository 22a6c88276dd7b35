/*
 * Builds and shows a popup that restores stamina by spending either free stones or charge stones.
 * The static ShowPopup instantiates the prefab, fills the stone, cost and stamina fields, stores
 * the caller's two callbacks, wires the buttons, then hands the view to PopupManager. Clicking a
 * stone button closes this popup and opens a confirm popup. If charge stones run short, a
 * lead-to-shop popup opens instead. Confirming calls the submit callback with the chosen stone,
 * unless stamina is already full, in which case a warning dialog is shown.
 */
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Data.Cache;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Scene.Common;
using App.View.Common;
using App.View.Window;
using System;
using UnityEngine;
using UniRx;

namespace App.View.Shop
{
	internal sealed class StaminaRecoveryView : MonoBehaviour
    {
        /// <summary>
        /// Resources path of the prefab: the shop view directory plus this class's name, so the
        /// prefab must be named after the class.
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewShop.StringValue() + typeof(StaminaRecoveryView).Name;
        private ItemInfo _chargeStone;
        private ItemInfo _freeStone;
        private HeaderInfo _headerInfo;
        private UIButton btnFreeStone;
        private UIButton btnChargeStone;
        private Action<ItemInfo> onClickBtnSubmit;
        private Action onClickBtnLeadToShop;
        private int FreeStoneCost;
        private int ChargeStoneCost;

        /// <summary>
        /// Setting this also refreshes the possession label, so the label always matches the stored
        /// stone.
        /// </summary>
        private ItemInfo ChargeStone
        {
            get { return _chargeStone; }
            set
            {
                _chargeStone = value;
                this.GetChildComponent<UILabel>(Controls.ChargeStonePossessionLabel).text = value.Decorate().AmountWithPossessionLabel;
            }
        }

        private ItemInfo FreeStone
        {
            get { return _freeStone; }
            set
            {
                _freeStone = value;
                this.GetChildComponent<UILabel>(Controls.FreeStonePossessionLabel).text = value.Decorate().AmountWithPossessionLabel;
            }
        }

        /// <summary>
        /// Holds the header snapshot taken when the popup opens; IsStaminaMax is read from it
        /// later, at confirm time.
        /// </summary>
        private HeaderInfo HeaderInfo
        {
            get { return _headerInfo; }
            set
            {
                _headerInfo = value;
                this.GetChildComponent<UILabel>(Controls.StaminaLabel).text = $"{MonsumLocalization.Get(LocalizationKey.current_stamina)}: {value.CalculatedStamina}";
            }
        }


        /// <summary>
        /// The stones and costs must be assigned before InitButton, because InitButton reads their
        /// names, amounts and costs to fill the button labels and decide whether the free-stone
        /// button is usable. When shop is false, a not-enough-stamina message and an info title are
        /// shown instead of the recovery description and title.
        /// </summary>
        public static void ShowPopup(Action<ItemInfo> onClickBtnSubmit, Action onClickBtnLeadToShop, bool shop = true)
        {
            var instance = Instantiate(Resources.Load<GameObject>(PrefabPath));
            instance.name = typeof(StaminaRecoveryView).Name;

            instance.GetChildComponent<UITexture>(Controls.BtnFreeStoneIcon).mainTexture = ViewCacheController.Instance.FreeStoneTexture;
            instance.GetChildComponent<UITexture>(Controls.BtnChargeStoneIcon).mainTexture = ViewCacheController.Instance.ChargeStoneTexture;

            var view = instance.GetComponent<StaminaRecoveryView>();
            view.ChargeStone = GameConfig.Cache.ChargeStone;
            view.ChargeStoneCost = GameConfig.Cache.stamina_recovery_charge_stone_cost;
            view.FreeStone = GameConfig.Cache.FreeStone;
            view.FreeStoneCost = GameConfig.Cache.stamina_recovery_free_stone_cost;
            view.HeaderInfo = MonsumCache.DynamicData.header_info;
            view.GetChildComponent<UILabel>(Controls.DescriptionLabel).text = shop ? MonsumLocalization.Get(LocalizationKey.popup_stamina_recovery_description) : MonsumLocalization.Get(LocalizationKey.popup_message_not_enough_stamina);
            view.onClickBtnSubmit = onClickBtnSubmit;
            view.onClickBtnLeadToShop = onClickBtnLeadToShop;

            view.InitButton();
            view.ShowPopup(shop);
        }


        /// <summary>
        /// The title depends on shop, and the only footer button closes the popup; this view's own
        /// game object is passed in as the popup's content.
        /// </summary>
        private void ShowPopup(bool shop)
        {
            PopupManager.Instance.ShowContents(
                !shop ? LocalizationKey.popup_title_info : LocalizationKey.popup_stamina_recovery_title,
                new PopupButtonInfo {ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_close, OnClick = () => PopupManager.Instance.Close()},
                true,
                this.gameObject,
                0
            );
        }

        /// <summary>
        /// Both stone buttons are set up here; the free-stone affordability check runs once, at
        /// setup, while the charge-stone check runs on each click.
        /// </summary>
        private void InitButton()
        {
            btnFreeStone = this.GetChildComponent<UIButton>(Controls.BtnFreeStone);
            btnChargeStone = this.GetChildComponent<UIButton>(Controls.BtnChargeStone);

            this.GetChildComponent<UILabel>(Controls.BtnFreeStoneLabel).text = string.Format(MonsumLocalization.Get(LocalizationKey.popup_stamina_recovery_btn_cost_type_select), FreeStone.name);
            this.GetChildComponent<UILabel>(Controls.BtnChargeStoneLabel).text = string.Format(MonsumLocalization.Get(LocalizationKey.popup_stamina_recovery_btn_cost_type_select), ChargeStone.name);
            this.GetChildComponent<UILabel>(Controls.BtnFreeStoneCostLabel).text = $"{FreeStoneCost}{MonsumLocalization.Get(LocalizationKey.default_item_unit)}";
            this.GetChildComponent<UILabel>(Controls.BtnChargeStoneCostLabel).text = $"{ChargeStoneCost}{MonsumLocalization.Get(LocalizationKey.default_item_unit)}";

            // With too few free stones the button is disabled and grayed out and no click handler
            // is attached. For example, holding 3 against a cost of 5 disables it.
            if (FreeStone.Amount < GameConfig.Cache.stamina_recovery_free_stone_cost)
            {
                var button = this.GetChildComponent<MonsumButton>(Controls.BtnFreeStone);
                button.InteractionEnabled = false;
                button.SetGrayOut(true);
            }
            else
            {
                // FirstOrDefault passes only the first click and then completes, so one open popup
                // triggers at most one confirm. The confirm opens only after this popup has
                // finished closing.
                btnFreeStone.OnClickAsObservable(0.05)
                    .FirstOrDefault()
                    .Subscribe(x => { PopupManager.Instance.Close(() => ShowSubmitConfirmPopup(GameConfig.Cache.FreeStone)); })
                    .AddTo(this);
            }

            // The charge-stone button stays enabled even when unaffordable. Its check uses the
            // amount stored when the popup opened and routes the player to the shop popup instead
            // of the confirm.
            btnChargeStone.OnClickAsObservable(0.05)
                .FirstOrDefault()
                .Subscribe(x =>
                {
                    PopupManager.Instance.Close(() =>
                    {
                        if (ChargeStone.Amount < GameConfig.Cache.stamina_recovery_charge_stone_cost)
                        {
                            ShowLeadToShopPopup();
                        }
                        else
                        {
                            ShowSubmitConfirmPopup(GameConfig.Cache.ChargeStone);
                        }
                    });
                })
                .AddTo(this);
        }

        private void ShowWarningDialog()
        {
            DialogManager.Instance.Show(MonsumLocalization.Get(LocalizationKey.dialog_stamina_recovery_warning));
        }

        /// <summary>
        /// The submit button closes the confirm first and then either warns that stamina is already
        /// full or calls the caller's callback with the chosen stone. Cancel only closes.
        /// </summary>
        private void ShowSubmitConfirmPopup(ItemInfo itemInfo)
        {
            PopupManager.Instance.ShowConfirm(
                GetConfirmPopupTitle(),
                GetConfirmPopupMessage(itemInfo),
                new PopupButtonInfo
                {
                    ButtonBgType = PopupButtonBgType.BtnPositive,
                    TitleKey = LocalizationKey.popup_stamina_recovery_btn_submit,
                    OnClick = () =>
                    {
                        PopupManager.Instance.Close();
                        if (HeaderInfo.IsStaminaMax)
                        {
                            ShowWarningDialog();
                        }
                        else
                        {
                            onClickBtnSubmit(itemInfo);
                        }
                    }
                },
                new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_cancel, OnClick = () => PopupManager.Instance.Close() },
                false
            );
        }

        /// <summary>
        /// The shop callback runs only after the popup has finished closing, so the caller can open
        /// its own screen cleanly.
        /// </summary>
        private void ShowLeadToShopPopup()
        {
            PopupManager.Instance.ShowConfirm(
                GetLeadToShopPopupTitle(),
                GetLeadToShopPopupMessage(),
                new PopupButtonInfo
                {
                    TitleKey = LocalizationKey.popup_btn_lead_to_shop,
                    OnClick = () => PopupManager.Instance.Close(() => onClickBtnLeadToShop())
                },
                new PopupButtonInfo { TitleKey = LocalizationKey.btn_cancel, OnClick = () => PopupManager.Instance.Close() },
                false
            );
        }

        private string GetConfirmPopupTitle()
        {
            return MonsumLocalization.Get(LocalizationKey.popup_stamina_recovery_title);
        }

        /// <summary>
        /// The choice is made by reference against the cached charge stone; any other item, the
        /// free stone included, gets the free stone's name and cost. The localized text takes {0}
        /// as the stone name and {1} as the cost.
        /// </summary>
        private string GetConfirmPopupMessage(ItemInfo itemInfo)
        {
            var message = MonsumLocalization.Get(LocalizationKey.popup_stamina_recovery_confirm);
            return itemInfo == GameConfig.Cache.ChargeStone
                ? string.Format(message, ChargeStone.name, ChargeStoneCost)
                : string.Format(message, FreeStone.name, FreeStoneCost);
        }

        private string GetLeadToShopPopupTitle()
        {
            return MonsumLocalization.Get(LocalizationKey.popup_missing_charge_stone_title);
        }

        /// <summary>
        /// Fills the localized message with the recovery title, the charge-stone cost and the
        /// current possession label, in that order.
        /// </summary>
        private string GetLeadToShopPopupMessage()
        {
            return string.Format(
                MonsumLocalization.Get(LocalizationKey.popup_message_lead_to_shop),
                MonsumLocalization.Get(LocalizationKey.popup_stamina_recovery_title),
                ChargeStoneCost,
                ChargeStone.Decorate().AmountWithPossessionLabel
            );
        }

        /// <summary>
        /// Child paths relative to the view root, resolved through GetChildComponent; the icon and
        /// cost labels sit under each button's Stone child.
        /// </summary>
        private enum Controls
        {
            [StringValue("Description")] DescriptionLabel,
            [StringValue("Stamina")] StaminaLabel,

            [StringValue("BtnFreeStone")] BtnFreeStone,
            [StringValue("BtnFreeStone/Stone/Icon")] BtnFreeStoneIcon,
            [StringValue("BtnFreeStone/Label")] BtnFreeStoneLabel,
            [StringValue("BtnFreeStone/Stone/Cost")] BtnFreeStoneCostLabel,
            [StringValue("FreeStone")] FreeStonePossessionLabel,

            [StringValue("BtnChargeStone")] BtnChargeStone,
            [StringValue("BtnChargeStone/Stone/Icon")] BtnChargeStoneIcon,
            [StringValue("BtnChargeStone/Label")] BtnChargeStoneLabel,
            [StringValue("BtnChargeStone/Stone/Cost")] BtnChargeStoneCostLabel,
            [StringValue("ChargeStone")] ChargeStonePossessionLabel,
        }
    }
}
