/*
 * Builds the battle continue popup from a prefab, shows the player's free and charge stone
 * holdings with the continue cost of each, and wires the two pay buttons. The static ShowPopup
 * instantiates the prefab and fills the stones, costs and callbacks. It then calls InitButton and
 * the instance ShowPopup, which hands the object to PopupManager as popup contents. That order
 * matters because InitButton reads the stones and costs set just before it. Picking an affordable
 * stone closes this popup and opens a confirm popup, whose positive button passes the stone and a
 * retry action to the caller's submit callback. A short charge stone leads to the shop callback
 * instead, and a short free stone greys its button out.
 */
using System;
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Common;
using App.Localize;
using UniRx;

namespace App.View.Battle
{
    /// <summary>
    /// コンティニュー選択ポップアップクラス
    /// </summary>
    internal sealed class ContinuePopupView : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// チャージストーンオブジェクト
        /// </summary>
        private ItemInfo _chargeStone;

        /// <summary>
        /// ストーンオブジェクト
        /// </summary>
        private ItemInfo _freeStone;

        /// <summary>
        /// フリーストーンボタンオブジェクト
        /// </summary>
        private UIButton btnFreeStone;

        /// <summary>
        /// チャージストーンボタンオブジェクト
        /// </summary>
        private UIButton btnChargeStone;

        /// <summary>
        /// チャージストーンオブジェクトプロパティ
        /// </summary>
        private ItemInfo ChargeStone
        {
            get
            {
                return _chargeStone;
            }

            set
            {
                // The possession label is written only at assignment, so it shows the amount held
                // by the stone at the moment it was assigned.
                _chargeStone     = value;
                // This assumes the ChargeStonePossessionLabel child exists when the property is
                // set, which ShowPopup does right after instantiating the prefab.
                this.GetChildComponent<UILabel>((Controls.ChargeStonePossessionLabel)).text = value.Decorate().AmountWithPossessionLabel;
            }
        }

        /// <summary>
        /// ストーンオブジェクトプロパティ
        /// </summary>
        private ItemInfo FreeStone
        {
            get
            {
                return _freeStone;
            }

            set
            {
                _freeStone     = value;
                this.GetChildComponent<UILabel>((Controls.FreeStonePossessionLabel)).text = value.Decorate().AmountWithPossessionLabel;
            }
        }

        /// <summary>
        /// 確認ポップアップで「実行」をタップされたときに呼び出される。
        /// </summary>
        private Action<ItemInfo, Action> onClickBtnSubmit;

        /// <summary>
        /// ショップへの誘導ポップアップで「回復アイテムを購入」をタップされたときに呼び出される。
        /// </summary>
        private Action onClickBtnLeadToShop;

        /// <summary>
        /// The prefab must be named after this class and carry this component on its root, because
        /// ShowPopup reads the component with GetComponent right after loading it from this path.
        /// </summary>
        static readonly string PrefabPath = App.Define.Resource.PrefabDirectoryPath.ViewBattle.StringValue() + typeof(ContinuePopupView).Name;

        /// <summary>
        /// UI Controlsのenum
        /// </summary>
        private enum Controls
        {
            /// <summary>
            /// Each StringValue is the child path under this popup's root that GetChildComponent
            /// resolves, so renaming objects in the prefab means updating these strings.
            /// </summary>
            [StringValue("BtnFreeStone")]
            BtnFreeStone,

            [StringValue("BtnFreeStone/Label")]
            BtnFreeStoneLabel,

            [StringValue("BtnFreeStone/Stone/Icon")]
            BtnFreeStoneCostIcon,

            [StringValue("BtnFreeStone/Stone/Cost")]
            BtnFreeStoneCostLabel,

            [StringValue("FreeStone")]
            FreeStonePossessionLabel,

            [StringValue("BtnChargeStone")]
            BtnChargeStone,

            [StringValue("BtnChargeStone/Label")]
            BtnChargeStoneLabel,

            [StringValue("BtnChargeStone/Stone/Icon")]
            BtnChargeStoneCostIcon,

            [StringValue("BtnChargeStone/Stone/Cost")]
            BtnChargeStoneCostLabel,

            [StringValue("ChargeStone")]
            ChargeStonePossessionLabel
        }

        /// <summary>
        /// コンティニュー選択ポップアップ表示メソッド
        /// </summary>
        /// <param name="onClickBtnSubmit">
        /// 確認ポップアップで「実行」をタップされたときに呼び出される。
        /// </param>
        /// <param name="onClickBtnLeadToShop">
        /// ショップへの誘導ポップアップで「回復アイテムを購入」をタップされたときに呼び出される。
        /// </param>
        public static void ShowPopup(Action<ItemInfo, Action> onClickBtnSubmit, Action onClickBtnLeadToShop)
        {
            // Resources.Load supplies the prefab asset and Instantiate clones it; each call to
            // ShowPopup creates a new popup instance.
            var gameObject = UnityEngine.Object.Instantiate(
                UnityEngine.Resources.Load<UnityEngine.GameObject>(PrefabPath)
            );
            // The name is reset to the plain class name, which drops the "(Clone)" suffix that
            // Instantiate adds.
            gameObject.name = typeof(ContinuePopupView).Name;
            var continuePopupView = gameObject.GetComponent<ContinuePopupView>();
            // Stones and costs are filled before InitButton, because that method formats the
            // button labels from FreeStone.name, ChargeStone.name and both cost fields.
            continuePopupView.ChargeStone = App.Api.DomainModel.GameConfig.Cache.ChargeStone;
            continuePopupView.ChargeStoneCost = App.Api.DomainModel.GameConfig.Cache.continue_charge_stone_cost;
            continuePopupView.FreeStone = App.Api.DomainModel.GameConfig.Cache.FreeStone;
            continuePopupView.FreeStoneCost = App.Api.DomainModel.GameConfig.Cache.continue_free_stone_cost;
            // The callbacks are stored on the instance and used later from button handlers, after
            // this static method has returned.
            continuePopupView.onClickBtnSubmit = onClickBtnSubmit;
            continuePopupView.onClickBtnLeadToShop = onClickBtnLeadToShop;
            // InitButton runs before the popup is shown, so the buttons are labelled and
            // subscribed by the time PopupManager displays the contents.
            continuePopupView.InitButton();
            continuePopupView.ShowPopup();
        }

        /// <summary>
        /// コンティニューに必要なストーン数
        /// </summary>
        private int FreeStoneCost;
        /// <summary>
        /// This holds the charge stone cost and is filled from continue_charge_stone_cost; it is
        /// used for the button label and the confirm message.
        /// </summary>
        private int ChargeStoneCost;

        /// <summary>
        /// コンティニュー選択ポップアップ表示メソッド
        /// </summary>
        private void ShowPopup()
        {
            // The popup's own close button closes the top popup (LIFO) and, once the close
            // completes, returns to the battle UI's continue screen.
            App.Manager.PopupManager.Instance.ShowContents(
                LocalizationKey.popup_battle_continue_title,
                new App.View.Window.PopupButtonInfo()
                {
                    ButtonBgType = global::App.View.Window.PopupButtonBgType.BtnClose,
                    TitleKey     = LocalizationKey.btn_close,
                    OnClick      = () =>
                    {
                        App.Manager.PopupManager.Instance.Close(
                            closeType: global::App.Manager.PopupManager.CloseType.LIFO,
                            onCloseComplete: () => MasterController.Instance.battleUIController.ShowContinue());
                    },
                },
                contents: gameObject
            );
        }

        /// <summary>
        /// ボタン初期化
        /// </summary>
        private void InitButton()
        {
            // The button references are cached because their click streams are subscribed further
            // down in this method.
            btnFreeStone = this.GetChildComponent<UIButton>(Controls.BtnFreeStone);
            btnChargeStone = this.GetChildComponent<UIButton>(Controls.BtnChargeStone);

            // Both buttons share one localized format, with the stone name as its argument.
            this.GetChildComponent<UILabel>(Controls.BtnFreeStoneLabel).text = string.Format(App.Localize.MonsumLocalization.Get(LocalizationKey.popup_battle_continue_btn_cost_type_select), FreeStone.name);
            this.GetChildComponent<UILabel>(Controls.BtnChargeStoneLabel).text = string.Format(App.Localize.MonsumLocalization.Get(LocalizationKey.popup_battle_continue_btn_cost_type_select), ChargeStone.name);
            // The cost label is the number followed by the localized unit text; a cost of 5 gives
            // "5" followed by that unit.
            this.GetChildComponent<UILabel>(Controls.BtnFreeStoneCostLabel).text = string.Format("{0}{1}", FreeStoneCost, App.Localize.MonsumLocalization.Get(LocalizationKey.default_item_unit));
            this.GetChildComponent<UILabel>(Controls.BtnChargeStoneCostLabel).text = string.Format("{0}{1}", ChargeStoneCost, App.Localize.MonsumLocalization.Get(LocalizationKey.default_item_unit));
            this.GetChildComponent<UITexture>(Controls.BtnFreeStoneCostIcon).mainTexture = App.Scene.Common.ViewCacheController.Instance.FreeStoneTexture;
            this.GetChildComponent<UITexture>(Controls.BtnChargeStoneCostIcon).mainTexture = App.Scene.Common.ViewCacheController.Instance.ChargeStoneTexture;

            // The comparison is strictly less-than against the cached config cost, which is the
            // same value stored in FreeStoneCost. With Amount 3 and cost 5 the button is disabled,
            // while Amount 5 and cost 5 leaves it usable.
            if (FreeStone.Amount < App.Api.DomainModel.GameConfig.Cache.continue_free_stone_cost)
            {
                // コンティニューのフリーストーンが足りない時
                var btn = this.GetChildComponent<global::App.View.Common.MonsumButton>(Controls.BtnFreeStone);
                // ボタンを押せなくしてグレーアウトする
                btn.InteractionEnabled = false;
                // No click is subscribed on this branch, so the greyed button does nothing when
                // tapped.
                btn.SetGrayOut(true);
            }
            else
            {
                // コンティニューのフリーストーンが足りている場合
                btnFreeStone.OnClickAsObservableWithJustOnceCommonChain(this)
                    .Subscribe(_ =>
                    {
                        // The selection popup is closed first, and the confirm popup is created
                        // only in onCloseComplete. The cached FreeStone instance is passed because
                        // GetConfirmPopupMessage tells the stones apart by comparing against the
                        // cache.
                        global::App.Manager.PopupManager.Instance.Close(closeType: global::App.Manager.PopupManager.CloseType.LIFO, onCloseComplete: () =>
                        {
                            // ここで確認ポップアップを生成する
                            ShowSubmitConfirmPopup(App.Api.DomainModel.GameConfig.Cache.FreeStone);
                        });
                    })
                    .AddTo(this);
            }

            // When charge stones are short, the button stays tappable but leads to the shop;
            // FirstOrDefault lets only the first tap through.
            if (ChargeStone.Amount < App.Api.DomainModel.GameConfig.Cache.continue_charge_stone_cost)
            {
                // コンティニューのチャージストーンが足りない時
                btnChargeStone.OnClickAsObservable().FirstOrDefault()
                    .Subscribe(_ =>
                    {
                        // The shop-lead callback is handed to Close rather than being called
                        // directly here.
                        global::App.Manager.PopupManager.Instance.Close(onClickBtnLeadToShop);
                    })
                    .AddTo(this);
            }
            else
            {
                // コンティニューのチャージストーンが足りている場合
                btnChargeStone.OnClickAsObservableWithJustOnceCommonChain(this)
                    .Subscribe(_ =>
                    {
                        // This mirrors the free stone branch, passing the cached ChargeStone so
                        // the confirm message picks the charge stone name and cost.
                        global::App.Manager.PopupManager.Instance.Close(closeType: global::App.Manager.PopupManager.CloseType.LIFO, onCloseComplete: () =>
                        {
                            // ここで確認ポップアップを生成する
                            ShowSubmitConfirmPopup(App.Api.DomainModel.GameConfig.Cache.ChargeStone);
                        });
                    })
                    .AddTo(this);
            }
        }

        /// <summary>
        /// コンティニュー確認ポップアップ表示メソッド
        /// </summary>
        private void ShowSubmitConfirmPopup(ItemInfo itemInfo)
        {
            // The title and message are built on each call, so a retry through onClickBtnSubmit's
            // second argument rebuilds the same confirm for the same stone.
            global::App.Manager.PopupManager.Instance.ShowConfirm(
                title: GetConfirmPopupTitle(),
                message: GetConfirmPopupMessage(itemInfo),
                positiveButton: new global::App.View.Window.PopupButtonInfo()
                {
                    // The confirm popup is closed before onClickBtnSubmit runs. The retry action
                    // given to the caller reopens this confirm with the same itemInfo, and it is
                    // up to the caller whether and when to invoke it.
                    ButtonBgType = global::App.View.Window.PopupButtonBgType.BtnPositive,
                    TitleKey     = LocalizationKey.ui_battle_popup_title_continue,
                    OnClick      = () => global::App.Manager.PopupManager.Instance.Close(() => onClickBtnSubmit(itemInfo, () => ShowSubmitConfirmPopup(itemInfo)))  // 実行ボタンを押したら親に処理を渡す。失敗したら、もう一度確認ポップアップを出す
                },
                negativeButton: new global::App.View.Window.PopupButtonInfo()
                {
                    // Cancel does not reopen the stone selection popup; it returns to the battle
                    // UI's continue screen, just as the selection popup's close button does.
                    ButtonBgType = global::App.View.Window.PopupButtonBgType.BtnClose,
                    TitleKey     = LocalizationKey.btn_cancel,
                    OnClick      = () => global::App.Manager.PopupManager.Instance.Close(closeType: global::App.Manager.PopupManager.CloseType.LIFO, onCloseComplete: MasterController.Instance.battleUIController.ShowContinue)
                }
                );
        }

        /// <summary>
        /// コンティニュー確認ポップアップタイトルメッセージ取得メソッド
        /// </summary>
        private string GetConfirmPopupTitle()
        {
            return App.Localize.MonsumLocalization.Get(LocalizationKey.popup_continue_title);
        }

        /// <summary>
        /// コンティニュー確認メッセージ取得メソッド
        /// </summary>
        /// <param name="itemInfo">アイテムインフォ</param>
        private string GetConfirmPopupMessage(ItemInfo itemInfo)
        {
            // The localized message takes the stone name as {0} and the cost as {1}.
            var message = App.Localize.MonsumLocalization.Get(LocalizationKey.popup_battle_continue_confirm);
            // The check uses == against the cached ChargeStone. Callers pass either that instance
            // or the cached FreeStone, so any other value falls through to the free stone text.
            if (itemInfo == App.Api.DomainModel.GameConfig.Cache.ChargeStone)
            {
                return string.Format(message, ChargeStone.name, ChargeStoneCost);
            }

            return string.Format(message, FreeStone.name, FreeStoneCost);
        }
    }
}
