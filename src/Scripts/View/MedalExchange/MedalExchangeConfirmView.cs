/*
 * Builds and shows the medal exchange popup, either as a confirmation with No and Yes buttons or
 * as a result with one OK button. The static ShowPopup instantiates the prefab, stretches it for
 * the number of rows and adds one confirmation row per exchange row. It then fills either the
 * medal cost panel or the event item cost panel, sets the title and message, and stores the popup
 * type and callbacks on the instance before handing the object to PopupManager. GetButtonInfos
 * reads those stored fields, and Yes runs onClickBtnSubmit only after the popup has closed.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Util;
using App.View.Window;
using UnityEngine;

namespace App.View.MedalExchange
{
    /// <summary>
    /// メダル交換タブ - メダル交換確認View.
    /// </summary>
    internal sealed class MedalExchangeConfirmView : MonoBehaviour
    {
        /// <summary>
        /// コントロールの一覧定義.
        /// </summary>
        private enum Controls
        {
            [StringValue("RowContainer")]
            RowContainer,

            [StringValue("InfoContainer")]
            InfoContainer,

            [StringValue("RowContainer/Grid")]
            Grid,

            [StringValue("InfoContainer/ConsumeInfoLabel/Label")]
            ConsumeInfoLabel,

            [StringValue("InfoContainer/ConsumeMedalInfoView")]
            ConsumeMedalInfo,

            [StringValue("InfoContainer/ConsumeEventItemInfo")]
            ConsumeEventItemInfo,

            [StringValue("InfoContainer/ConsumeEventItemInfo/Icon")]
            IconConsumeEventItemInfo,

            [StringValue("InfoContainer/ConsumeEventItemInfo/Amount")]
            AmountConsumeEventItemInfo,

            [StringValue("InfoContainer/Message")]
            Message,

            [StringValue("InfoContainer/AlertMessage")]
            AlertMessage,
        }

        /// <summary>
        /// Prefab パス
        /// </summary>
        private static readonly string PrefabPath =
            PrefabDirectoryPath.ViewMedalExchange.StringValue() + typeof(MedalExchangeConfirmView).Name;

        /// <summary>
        /// These fields are set by the static ShowPopup before the instance ShowPopup runs.
        /// popupType selects the buttons, onOpen becomes the open-complete callback, and
        /// onClickBtnSubmit is run by Yes.
        /// </summary>
        private MedalExchangePopupType popupType;
        private Action onOpen;
        private Action onClickBtnSubmit;

        /// <summary>
        /// メダル交換確認ポップアップ表示
        /// </summary>
        /// <param name="popupType">Popup type.</param>
        /// <param name="rowViews">Row views.</param>
        /// <param name="onOpen">オープン時のイベント</param>
        /// <param name="onClickBtnSubmit">yesボタン押下時のイベント.</param>
        /// <param name="eventInfo">Event info.</param>
        public static void ShowPopup(
            MedalExchangePopupType popupType,
            MedalExchangeRowView[] rowViews,
            Action onOpen = null,
            Action onClickBtnSubmit = null,
            MedalShopEventInfo eventInfo = null
        )
        {
            var viewGO = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
            viewGO.name = typeof(MedalExchangeConfirmView).Name;
            // add is Prev(1) of the row count times 103. The root widget grows by add, and the row
            // and info containers move up and down by add / 2, so half the growth goes to each
            // side. With add 206 each shifts by 103; integer division drops any remainder, so add
            // 103 shifts each by 51.
            var add = (rowViews.Length.Prev(1) * 103);
            var viewGOWidget = viewGO.GetComponent<UIWidget>();
            viewGOWidget.height += add;
            var rowContainerWidget = viewGO.GetChildComponent<UIWidget>(Controls.RowContainer);
            rowContainerWidget.transform.localPosition += new Vector3(0, (add / 2));
            var infoContainerWidget = viewGO.GetChildComponent<UIWidget>(Controls.InfoContainer);
            infoContainerWidget.transform.localPosition -= new Vector3(0, (add / 2));
            var view = viewGO.GetComponent<MedalExchangeConfirmView>();
            var grid = view.GetChildComponent<UIGrid>(Controls.Grid);
            // Adds one confirmation row per exchange row, using its giftship info and chosen
            // amount.
            rowViews.ForEach(x =>
            {
                MedalExchangeConfirmRowView.CreateInstance(grid.gameObject, x.Model.giftship_info, x.ExchangeAmount);
            });

            // Reposition runs after all rows are added so that the grid lays out every row.
            grid.Reposition();

            var consumeMedalInfo = viewGO.GetChildComponent<ConsumeMedalInfoView>(Controls.ConsumeMedalInfo);
            var consumeEventItemInfo = viewGO.FindChildGO(Controls.ConsumeEventItemInfo);
            var messageLabel = viewGO.GetChildComponent<UILabel>(Controls.ConsumeInfoLabel);
            // Both cost panels start hidden, and one of them is shown depending on whether
            // eventInfo is null.
            consumeMedalInfo.gameObject.SetActive(false);
            consumeEventItemInfo.gameObject.SetActive(false);
            if (eventInfo == null)
            {
                messageLabel.text = MonsumLocalization.Get(LocalizationKey.medal_exchange_consume_medal);
                consumeMedalInfo.gameObject.SetActive(true);
                consumeMedalInfo.Set(rowViews, eventInfo);
            }
            else
            {
                messageLabel.text = string.Format(
                    MonsumLocalization.Get(LocalizationKey.medal_exchange_event_consume_item),
                    eventInfo.TargetItemInfo.name);
                consumeEventItemInfo.gameObject.SetActive(true);
                // The event item icon is set when its texture load finishes, while the amount
                // label is filled right away.
                eventInfo.LoadTargetItemTextureAsync((Texture texture) =>
                {
                    viewGO.GetChildComponent<UITexture>(Controls.IconConsumeEventItemInfo).mainTexture = texture;
                });
                // The event cost is the sum of NeedTotalCost over all rows, followed by the item's
                // unit name, with no digit grouping.
                viewGO.GetChildComponent<UILabel>(Controls.AmountConsumeEventItemInfo).text =
                    string.Format("{0}{1}", rowViews.Sum(x => x.NeedTotalCost), eventInfo.TargetItemInfo.UnitName);
            }


            view.popupType = popupType;
            view.onClickBtnSubmit = onClickBtnSubmit;
            var message = viewGO.GetChildComponent<UILabel>(Controls.Message);
            // The result title is the default; only the Confirm type replaces it, with an
            // event-specific title naming the target item when eventInfo is given.
            var title = MonsumLocalization.Get(LocalizationKey.medal_exchange_popup_result_title);
            if (popupType == MedalExchangePopupType.Confirm)
            {
                message.text = MonsumLocalization.Get(LocalizationKey.medal_exchange_popup_confirm_message);
                if (eventInfo == null)
                {
                    title = MonsumLocalization.Get(LocalizationKey.medal_exchange_popup_comfirm_title);
                }
                else
                {
                    title = string.Format(
                        MonsumLocalization.Get(LocalizationKey.medal_exchange_event_popup_comfirm_title),
                        eventInfo.TargetItemInfo.name
                    );
                }
            }
            else
            {
                message.text = MonsumLocalization.Get(LocalizationKey.medal_exchange_popup_result_message);
                // Popups that are not Confirm also hide the alert message.
                viewGO.FindChildGO(Controls.AlertMessage).SetActive(false);
            }

            // onOpen must be stored before the instance ShowPopup runs, because that method reads
            // it.
            view.onOpen = onOpen;
            view.ShowPopup(title);
        }

        /// <summary>
        /// ポップアップ表示
        /// </summary>
        private void ShowPopup(string title)
        {
            // The prepared view object is passed as the popup contents, and the button set is
            // built now from popupType.
            PopupManager.Instance.ShowContents(title, GetButtonInfos(), null, contents: gameObject, onOpenComplete: this.onOpen);
        }

        /// <summary>
        /// ボタン情報を取得.
        /// </summary>
        /// <returns>ボタン情報.</returns>
        private PopupButtonInfo[] GetButtonInfos()
        {
            if (this.popupType == MedalExchangePopupType.Confirm)
            {
                return new PopupButtonInfo[]
                {
                    new PopupButtonInfo()
                    {
                        ButtonBgType = PopupButtonBgType.BtnNegative,
                        TitleKey = LocalizationKey.btn_no,
                        OnClick = () => PopupManager.Instance.Close(null),
                    },
                    new PopupButtonInfo()
                    {
                        ButtonBgType = PopupButtonBgType.BtnPositive,
                        TitleKey = LocalizationKey.btn_yes,
                        OnClick = () => PopupManager.Instance.Close(() =>
                            {
                                // This runs inside the Close callback, so the submit action fires
                                // after the popup closes; a null onClickBtnSubmit is skipped.
                                if (this.onClickBtnSubmit != null)
                                    this.onClickBtnSubmit.Invoke();
                            })
                    }
                };
            }

            // Any popup type other than Confirm gets a single OK button that only closes the
            // popup.
            return new[]
            {
                new PopupButtonInfo()
                {
                    ButtonBgType = PopupButtonBgType.BtnPositive,
                    TitleKey = LocalizationKey.btn_ok,
                    OnClick = () => PopupManager.Instance.Close(null),
                }
            };
        }
    }
}
