/*
 * Builds and opens a popup that lets the player expand the friend box with either free stones or
 * charge stones. The static ShowPopup instantiates the prefab, copies costs and limits from
 * MonsumCache and the stones from GameConfig.Cache into the component, wires the buttons in
 * InitButton, then shows it through PopupManager. A stone button click closes this popup and opens
 * a confirm popup, or a shop popup when charge stones fall short. Confirming compares the
 * expansion count stored at creation with the configured maximum and either warns or hands the
 * stone to the submit callback.
 */
using UnityEngine;
using System;
using System.Linq;
using UniRx;
using App.Api.DomainModel;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Common;
using App.Api.DomainModelDecorator;
using App.Data.Cache;
using App.View.Window;
using App.Scene.Common;

namespace App.View.Shop
{
    sealed class ExpandFriendBoxView : MonoBehaviour
    {
        /// <summary>
        /// The prefab asset must carry this class name inside the shop view directory for
        /// Resources.Load to find it.
        /// </summary>
        static readonly string PrefabPath = PrefabDirectoryPath.ViewShop.StringValue () + typeof(ExpandFriendBoxView).Name;

        /// <summary>
        /// Each StringValue is a path under the popup root and must match the prefab hierarchy for
        /// GetChildComponent to resolve it.
        /// </summary>
        enum Controls
        {
            [StringValue("BoxLimit")]
            BoxLimitLabel,
            [StringValue("BtnFreeStone")]
            BtnFreeStone,
            [StringValue("BtnFreeStone/Stone/Icon")]
            BtnFreeStoneIcon,
            [StringValue("BtnFreeStone/Label")]
            BtnFreeStoneLabel,
            [StringValue("BtnFreeStone/Stone/Cost")]
            BtnFreeStoneCostLabel,
            [StringValue("FreeStone")]
            FreeStonePossessionLabel,
            [StringValue("BtnChargeStone")]
            BtnChargeStone,
            [StringValue("BtnChargeStone/Stone/Icon")]
            BtnChargeStoneIcon,
            [StringValue("BtnChargeStone/Label")]
            BtnChargeStoneLabel,
            [StringValue("BtnChargeStone/Stone/Cost")]
            BtnChargeStoneCostLabel,
            [StringValue("ChargeStone")]
            ChargeStonePossessionLabel,
        }

        ItemInfo _chargeStone;
        ItemInfo _freeStone;
        UIButton btnFreeStone;
        UIButton btnChargeStone;
        Action<ItemInfo> onClickBtnSubmit;
        Action onClickBtnLeadToShop;

        /// <summary>
        /// maxExpandFriendBox comes from static config and maxCurrentExpandFriendBox from dynamic
        /// data; the confirm button compares the two, while the costs feed labels and messages.
        /// </summary>
        int freeStoneCost;
        int chargeStoneCost;
        int onceNum;
        int maxExpandFriendBox;
        int maxCurrentExpandFriendBox;

        /// <summary>
        /// The setter also writes the possession label, so it needs the instantiated prefab.
        /// </summary>
        ItemInfo ChargeStone {
            get{ return _chargeStone; }
            set { 
                _chargeStone = value; 
                this.GetChildComponent<UILabel>(Controls.ChargeStonePossessionLabel).text =
                    ChargeStone.Decorate ().AmountWithPossessionLabel;
            }
        }

        ItemInfo FreeStone {
            get{ return _freeStone; }
            set { 
                _freeStone = value; 
                this.GetChildComponent<UILabel>(Controls.FreeStonePossessionLabel).text = FreeStone.Decorate ().AmountWithPossessionLabel;
            }
        }

        /// <summary>
        /// Setter only: the friend limit is written to the label and never stored, so it plays no
        /// part in the cap check.
        /// </summary>
        int MaxFriend {
            set { 
                this.GetChildComponent<UILabel>(Controls.BoxLimitLabel).text =
                    string.Format ("{0} {1}", MonsumLocalization.Get (LocalizationKey.max_friend), value);
            }
        }

        /// <summary>
        /// All fields must be set before InitButton, which reads the stones and costs to fill
        /// labels and decide whether the free stone button is active.
        /// </summary>
        public static void ShowPopup (Action<ItemInfo> onClickBtnSubmit, Action onClickBtnLeadToShop)
        {
            var prefab = Resources.Load<GameObject> (PrefabPath);
            var obj = UnityEngine.Object.Instantiate (prefab) as GameObject;
            obj.name = typeof(ExpandFriendBoxView).Name;


            // Icon textures are set on the raw GameObject before the component is fetched.
            obj.GetChildComponent<UITexture>(Controls.BtnFreeStoneIcon).mainTexture = ViewCacheController.Instance.FreeStoneTexture;
            obj.GetChildComponent<UITexture>(Controls.BtnChargeStoneIcon).mainTexture = ViewCacheController.Instance.ChargeStoneTexture;


            var component = obj.GetComponent<ExpandFriendBoxView> ();
            component.ChargeStone = GameConfig.Cache.ChargeStone;
            component.FreeStone = GameConfig.Cache.FreeStone;
            component.chargeStoneCost = MonsumCache.StaticData.game_config.expand_friend_box_charge_stone_cost;
            component.freeStoneCost = MonsumCache.StaticData.game_config.expand_friend_box_free_stone_cost;
            component.onceNum = MonsumCache.StaticData.game_config.expand_friend_box_once_num;
            component.maxExpandFriendBox = MonsumCache.StaticData.game_config.max_expand_friend_box;
            component.MaxFriend = MonsumCache.DynamicData.max_friend;
            component.maxCurrentExpandFriendBox = MonsumCache.DynamicData.max_expand_friend_box;
            component.onClickBtnSubmit = onClickBtnSubmit;
            component.onClickBtnLeadToShop = onClickBtnLeadToShop;
            component.InitButton ();
            component.ShowPopup ();
        }

        /// <summary>
        /// The footer close button only closes the popup; neither callback runs.
        /// </summary>
        void ShowPopup ()
        {
            PopupManager.Instance.ShowContents (
                LocalizationKey.popup_expand_friend_box_title,
                new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnClose,TitleKey = LocalizationKey.btn_close, OnClick = () => { PopupManager.Instance.Close(); } },
                true, gameObject
            );
            
        }

        /// <summary>
        /// Button labels use one format with the stone name as {0}; cost labels append the unit
        /// text to the cost, e.g. 10 followed by the unit.
        /// </summary>
        void InitButton ()
        {
            btnFreeStone = this.GetChildComponent<UIButton> (Controls.BtnFreeStone);
            btnChargeStone = this.GetChildComponent<UIButton> (Controls.BtnChargeStone);

            this.GetChildComponent<UILabel> (Controls.BtnFreeStoneLabel).text =
                string.Format (MonsumLocalization.Get (LocalizationKey.popup_expand_character_box_btn_cost_type_select), FreeStone.name);
            this.GetChildComponent<UILabel> (Controls.BtnChargeStoneLabel).text =
                string.Format (MonsumLocalization.Get (LocalizationKey.popup_expand_character_box_btn_cost_type_select), ChargeStone.name);

            this.GetChildComponent<UILabel>(Controls.BtnFreeStoneCostLabel).text = string.Format("{0}{1}", freeStoneCost, MonsumLocalization.Get(LocalizationKey.default_item_unit));
            this.GetChildComponent<UILabel>(Controls.BtnChargeStoneCostLabel).text = string.Format("{0}{1}", chargeStoneCost, MonsumLocalization.Get(LocalizationKey.default_item_unit));

            // The cost here comes from GameConfig.Cache; holding 9 free stones against a cost of
            // 10 grays out and disables the button with no handler attached, while 10 keeps it
            // active.
            if (FreeStone.Amount < GameConfig.Cache.expand_friend_box_free_stone_cost) {
                var btn = this.GetChildComponent<MonsumButton> (Controls.BtnFreeStone);
                btn.InteractionEnabled = false;
                btn.SetGrayOut (true); 
            } else {
                // FirstOrDefault handles just one click, and AddTo disposes the subscription with
                // this component; the confirm popup is opened from the Close callback.
                btnFreeStone.OnClickAsObservable (0.05f)
                    .FirstOrDefault ()
                    .Subscribe (x => { 
                        PopupManager.Instance.Close(() => { ShowSubmitConfirmPopup (GameConfig.Cache.FreeStone);});
                    } )
                    .AddTo (this);
            }

            // This button is never disabled; the charge stone balance is checked after the click
            // and decides between the shop popup and the confirm popup.
            btnChargeStone.OnClickAsObservable (0.05f)
                .FirstOrDefault ()
                .Subscribe (x => { 
                    PopupManager.Instance.Close(() => {
                        if (ChargeStone.Amount < GameConfig.Cache.expand_friend_box_charge_stone_cost) {
                            ShowLeadToShopPopup ();
                        } else {
                            ShowSubmitConfirmPopup (GameConfig.Cache.ChargeStone);
                        }
                    });
                } )
                .AddTo (this);
        }

        void ShowWarningDialog() {
            DialogManager.Instance.Show (MonsumLocalization.Get (LocalizationKey.dialog_expand_friend_box_warning));
        }

        void ShowSubmitConfirmPopup (ItemInfo itemInfo)
        {
            PopupManager.Instance.ShowConfirm (
                GetConfirmPopupTitle (),
                GetConfirmPopupMessage (itemInfo),
                new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnPositive, TitleKey = LocalizationKey.popup_expand_character_box_btn_submit,
                    OnClick = () => { 
                        PopupManager.Instance.Close(); 
                        // Both counts are the values read at creation; e.g. 5 expansions against a
                        // maximum of 5 shows the warning and skips onClickBtnSubmit, while 4
                        // submits the chosen stone.
                        if (maxCurrentExpandFriendBox >= maxExpandFriendBox) {
                            ShowWarningDialog();
                        } else {
                            onClickBtnSubmit.Invoke (itemInfo);
                        }
                    }
                 },
                new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_cancel, OnClick = () => { PopupManager.Instance.Close(); } }
            );
        }

        /// <summary>
        /// The shop button invokes onClickBtnLeadToShop from the Close callback; cancel only
        /// closes.
        /// </summary>
        void ShowLeadToShopPopup() {
            PopupManager.Instance.ShowConfirm (
                GetLeadToShopPopupTitle (),
                GetLeadToShopPopupMessage (),
                new PopupButtonInfo { TitleKey = LocalizationKey.popup_btn_lead_to_shop, OnClick = () => { PopupManager.Instance.Close(() => {onClickBtnLeadToShop.Invoke(); }); } },
                new PopupButtonInfo { TitleKey = LocalizationKey.btn_cancel, OnClick = () => { PopupManager.Instance.Close(); } }
            );
        }

        string GetConfirmPopupTitle ()
        {
            return MonsumLocalization.Get (LocalizationKey.popup_expand_friend_box_title);
        }

        string GetConfirmPopupMessage (ItemInfo itemInfo)
        {
            var format = MonsumLocalization.Get (LocalizationKey.popup_expand_friend_box_confirm);
            // Only the exact object held by GameConfig.Cache.ChargeStone selects the charge stone
            // name and cost; any other reference falls to the free stone values, with onceNum as
            // {2}.
            if (ReferenceEquals (itemInfo, GameConfig.Cache.ChargeStone)) {
                return string.Format (format, ChargeStone.name, chargeStoneCost, onceNum);
            } else {
                return string.Format (format, FreeStone.name, freeStoneCost, onceNum);
            }
        }

        string GetLeadToShopPopupTitle()
        {
            return MonsumLocalization.Get (LocalizationKey.popup_missing_charge_stone_title);
        }


        /// <summary>
        /// The arguments are {0} the friend box title, {1} the charge stone cost and {2} the
        /// current possession label.
        /// </summary>
        string GetLeadToShopPopupMessage ()
        {
            return string.Format(
                MonsumLocalization.Get(LocalizationKey.popup_message_lead_to_shop),
                MonsumLocalization.Get (LocalizationKey.popup_expand_friend_box_title),
                chargeStoneCost,
                ChargeStone.Decorate().AmountWithPossessionLabel);
        }
    }
}
