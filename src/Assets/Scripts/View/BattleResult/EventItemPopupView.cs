/*
 * Builds and shows a battle-result popup for an event item or for event points, all from one
 * EventItemTokkouInfo. ShowPopup creates the prefab and caches its child widgets. The
 * EventItemTokkou setter then writes the item, leverage and total labels and passes the bonus
 * characters to TokkouInfos, and AmountInfos adds one row per amount entry to the table.
 * UpdateAnchors resizes the body and chains the sections according to the row count, whether the
 * item is a medal, and whether the character section is still active. _ShowPopup then hands the
 * object to PopupManager, which repositions the table and grid once the popup has opened.
 */
using System;
using System.ComponentModel;

using UnityEngine;

using App.Api.DomainModel;
using App.Define.Resource;
using App.Localize;
using App.View.Window;
using App.Manager;

namespace App.View.BattleResult
{
    internal sealed class EventItemPopupView : MonoBehaviour
    {
        #region Constants
        /// <summary>
        /// Resources path of the prefab: the directory string attached to
        /// PrefabDirectoryPath.ViewBattleResult followed by this class's name, so the prefab must
        /// be named after the class.
        /// </summary>
        private static readonly string PrefabPath = ALBELOREnumEx.StringValue(PrefabDirectoryPath.ViewBattleResult) + typeof(EventItemPopupView).Name;
        #endregion

        #region Fields
        /// <summary>
        /// Backing field for Item; IsEventItem and every amount row read it, so it must be set
        /// before either is used.
        /// </summary>
        private ItemInfo _item = null;

        /// <summary>
        /// Table that receives the amount rows and grid that receives the bonus character rows;
        /// ShowPopup looks both up before any data setter runs, because those setters add children
        /// to them.
        /// </summary>
        private UITable uiTable = null;
        private UIGrid uiGrid = null;

        /// <summary>
        /// Section containers assigned in ShowPopup; UpdateAnchors chains them vertically and
        /// subtracts the heights of the ones it hides.
        /// </summary>
        private UIWidget containerItem = null;
        private UIWidget containerDropDetail = null;
        private UIWidget containerCharacters = null;
        private UIWidget containerLeverage = null;
        private UIWidget containerTotal = null;

        /// <summary>
        /// Callback passed to PopupManager.Close when OK is pressed.
        /// </summary>
        private Action onClose = null;
        #endregion

        #region Properties
        /// <summary>
        /// Write-only entry point for the popup data. For the total label, amount_base 10 with
        /// amount_plus 5 shows "10 → 15" followed by the unit, with the first value in black and
        /// the second in red through NGUI color tags. With amount_plus 0 or less, only the base
        /// amount is shown. Leverage shows the raw value followed by the localized unit.
        /// </summary>
        private EventItemTokkouInfo EventItemTokkou
        {
            set
            {
                // Item is assigned first because its setter picks the medal-dependent titles.
                // TokkouInfos may hide the character and leverage sections, and UpdateAnchors
                // later reads that through activeSelf.
                Item = value.ItemInfo ;
                TokkouInfos = value.tokkou_infos;

                this.GetChildComponent<UILabel>(Controls.LabelLeverage).text = string.Format("{0}{1}", value.leverage, MonsumLocalization.Get(LocalizationKey.leverage_unit));

                var uiLabelTotal = this.GetChildComponent<UILabel>(Controls.LabelAmount);
                if (value.amount_plus > 0)
                {
                    uiLabelTotal.text = string.Format("[000000]{0}{2}      →      [ff0000]{1}{2}[-][-]",
                        value.amount_base, value.amount_base + value.amount_plus, value.ItemInfo.UnitName);
                }
                else
                {
                    uiLabelTotal.text = string.Format("[000000]{0}{1}[-]", value.amount_base, value.ItemInfo.UnitName);
                }
            }
        }

        private ItemInfo Item
        {
            get
            {
                return _item;
            }
            // Besides storing the value, fills the icon, the name and both section titles; the
            // icon texture is applied whenever LoadTextureAsync invokes its callback.
            set
            {
                _item = value;

                value.LoadTextureAsync((x) =>
                {
                    this.GetChildComponent<UITexture>(Controls.TextureItem).mainTexture = x;
                });

                this.GetChildComponent<UILabel>(Controls.LabelItemName).text = value.name;

                // These titles depend on IsEventItem, which reads _item, so they are right only
                // because _item was stored above.
                this.GetChildComponent<UILabel>(Controls.LabelDropDetailTitle).text = MonsumLocalization.Get(DropDetailTitleKey);
                this.GetChildComponent<UILabel>(Controls.LabelTotalTitle).text = MonsumLocalization.Get(TotalTitleKey);
            }
        }

        private EventItemAmountInfo[] AmountInfos
        {
            set
            {
                // A null array adds no rows, so UpdateAnchors counts zero children and adds no
                // height.
                if (value == null) { return; }

                value.ForEach((x) =>
                {
                    // Each row becomes a child of the table, and UpdateAnchors counts those
                    // children to size the popup, so the rows must exist before it runs.
                    EventItemAmountRowView.CreateInstance(uiTable.gameObject, Item, x);
                });
            }
        }

        private TokkouInfo[] TokkouInfos
        {
            set
            {
                // With no bonus characters, both the character and leverage sections are hidden;
                // UpdateAnchors sees the inactive character container and removes both heights
                // from the body.
                if (value.IsEmpty())
                {
                    containerCharacters.gameObject.SetActive(false);
                    containerLeverage.gameObject.SetActive(false);
                    return;
                }

                value.ForEach((x) =>
                {
                    TokkouCharacterRowView.CreateInstance(uiGrid.gameObject, x);
                });
            }
        }

        /// <summary>
        /// True only for the medal category; each title key below and the layout branch in
        /// UpdateAnchors switch between item wording and point wording on this flag.
        /// </summary>
        private bool IsEventItem
        {
            get
            {
                return Item.ItemCategory == Api.EnumModel.ItemCategory.medal;
            }
        }

        private LocalizationKey PopupTitleKey
        {
            get
            {
                return IsEventItem ? LocalizationKey.popup_title_event_item_result : LocalizationKey.popup_title_event_point_result;
            }
        }

        private LocalizationKey DropDetailTitleKey
        {
            get
            {
                return IsEventItem ? LocalizationKey.battle_result_event_info_title_get_amount : LocalizationKey.battle_result_event_info_title_get_point;
            }
        }

        private LocalizationKey TotalTitleKey
        {
            get
            {
                return IsEventItem ? LocalizationKey.battle_result_event_info_title_total_amount : LocalizationKey.battle_result_event_info_title_total_point;
            }
        }
        #endregion

        #region Public method
        /// <summary>
        /// Call order matters. The containers, table and grid must be cached before the data
        /// setters touch them, the amount rows must be added before UpdateAnchors counts them, and
        /// the anchors are settled before the popup goes to PopupManager.
        /// </summary>
        public static void ShowPopup(EventItemTokkouInfo eventItemTokkouInfo, Action onClose)
        {
            var go = Instantiate(Resources.Load<GameObject>(PrefabPath));
            go.name = typeof(EventItemPopupView).Name;
            var instance = go.GetComponent<EventItemPopupView>();

            instance.containerItem = go.GetChildComponent<UIWidget>(Controls.ContainerItem);
            instance.containerDropDetail = go.GetChildComponent<UIWidget>(Controls.ContainerDropDetail);
            instance.containerCharacters = go.GetChildComponent<UIWidget>(Controls.ContainerCharacters);
            instance.containerLeverage = go.GetChildComponent<UIWidget>(Controls.ContainerLeverage);
            instance.containerTotal = go.GetChildComponent<UIWidget>(Controls.ContainerTotal);

            instance.uiTable = go.GetChildComponent<UITable>(Controls.TableDropDetail);
            instance.uiGrid = go.GetChildComponent<UIGrid>(Controls.GridCharacter);

            instance.EventItemTokkou = eventItemTokkouInfo;
            instance.AmountInfos = eventItemTokkouInfo.amount_infos;

            instance.onClose = onClose;
            instance.UpdateAnchors();

            instance._ShowPopup();
        }
        #endregion

        #region Private method
        /// <summary>
        /// Child object paths under the popup root, each given by the member's StringValue
        /// attribute.
        /// </summary>
        private enum Controls
        {
            [StringValue("ContainerItem")]
            ContainerItem,

            [StringValue("ContainerItem/Icon")]
            TextureItem,

            [StringValue("ContainerItem/LabelName")]
            LabelItemName,

            [StringValue("ContainerDropDetail")]
            ContainerDropDetail,

            [StringValue("ContainerDropDetail/Title/Label")]
            LabelDropDetailTitle,

            [StringValue("ContainerDropDetail/Container/Table")]
            TableDropDetail,

            [StringValue("ContainerCharacters")]
            ContainerCharacters,

            [StringValue("ContainerCharacters/Grid")]
            GridCharacter,

            [StringValue("ContainerLeverage")]
            ContainerLeverage,

            [StringValue("ContainerLeverage/Label")]
            LabelLeverage,

            [StringValue("ContainerTotal")]
            ContainerTotal,

            [StringValue("ContainerTotal/Title/Label")]
            LabelTotalTitle,

            [StringValue("ContainerTotal/LabelAmount")]
            LabelAmount,
        }

        /// <summary>
        /// Grows the body for extra table rows and anchors the sections from top to bottom. For
        /// example, 5 children in a 2-column table give CeilToInt(2.5) = 3 rows. With one row or
        /// none, tableHeight stays 0, so only rows beyond the first enlarge the body.
        /// </summary>
        private void UpdateAnchors()
        {
            var uiWidget = GetComponent<UIWidget>();
            var maxRow = Mathf.CeilToInt(uiTable.transform.childCount / (float)uiTable.columns);
            // Any amount row supplies the row height; it is read only when more than one row
            // exists, so an empty table never touches it.
            var item = uiTable.GetComponentInChildren<EventItemAmountRowView>();
            var tableHeight = 0;

            // テーブルの高さの増加サイズ
            if (1 < maxRow)
            {
                tableHeight = (int)(item.WidgetHeight * maxRow.Prev(1) + (uiTable.padding.y * maxRow.Next(1)));
            }

            // 本体の高さをテーブルの増加サイズだけ増やす
            uiWidget.height += tableHeight;

            if (IsEventItem)
            {
                // アイテム獲得内訳のアンカーは、獲得アイテムからセットする
                SetAnchor(containerDropDetail, containerItem.gameObject, tableHeight);
            }
            else
            {
                // ポイント獲得内訳のアンカーは、アイテム表示を隠して本体の上部からセットする
                containerItem.gameObject.SetActive(false);
                // Hiding the item container frees its height, and the drop detail section is
                // instead anchored with relative value 1, that is, to the top of the body itself.
                uiWidget.height -= containerItem.height;
                SetAnchor(containerDropDetail, this.gameObject, tableHeight, 1f);
            }

            // This active state was set by the TokkouInfos setter during ShowPopup.
            if (containerCharacters.gameObject.activeSelf)
            {
                // キャラごとの倍率変化アイコン表示分のアンカー
                SetAnchor(containerCharacters, containerDropDetail.gameObject);
                SetAnchor(containerLeverage, containerCharacters.gameObject);
            }
            else
            {
                // 倍率アイコンの表示部分を削除する
                uiWidget.height -= containerCharacters.height;
                uiWidget.height -= containerLeverage.height;

                // キャラごとの倍率変化アイコン非表示分のアンカー
                SetAnchor(containerTotal, containerDropDetail.gameObject);
            }

            // 使ったWidgetのアンカーを最後に一斉に更新
            containerItem.ResetAndUpdateAnchors();
            // All five widgets are refreshed, hidden ones included, so each one picks up the
            // targets and offsets set above.
            containerDropDetail.ResetAndUpdateAnchors();
            containerCharacters.ResetAndUpdateAnchors();
            containerLeverage.ResetAndUpdateAnchors();
            containerTotal.ResetAndUpdateAnchors();
        }

        /// <summary>
        /// アンカーをセットする
        /// </summary>
        /// <param name="uiWidget">セットするWidgetGO</param>
        /// <param name="targetGO">アンカーの基準となるGO</param>
        /// <param name="plusHeight">Widgetの下端を下げるサイズ</param>
        /// <param name="nguiAnchor">0か1、基準となるGOの下部を基準にするか、上部を基準にするかを決める</param>
        private void SetAnchor(UIWidget uiWidget, GameObject targetGO, int plusHeight = 0, float nguiAnchor = 0f)
        {
            uiWidget.SetAnchor(targetGO);

            // Zero horizontal offsets make the widget span exactly the width of its target.
            uiWidget.leftAnchor.absolute = 0;
            uiWidget.rightAnchor.absolute = 0;

            // テーブルの増加分だけ下端を下げておく
            uiWidget.bottomAnchor.Set(nguiAnchor, uiWidget.bottomAnchor.absolute - plusHeight);
            // The top edge keeps its current offset but uses the same relative point as the
            // bottom: with 0 both edges hang from the target's bottom, with 1 from its top.
            uiWidget.topAnchor.Set(nguiAnchor, uiWidget.topAnchor.absolute);
        }

        private void _ShowPopup()
        {
            // The title follows IsEventItem. The table and grid are repositioned in
            // onOpenComplete, after the popup has opened, and OK closes the popup with onClose as
            // the close callback.
            PopupManager.Instance.ShowContents(
                title: PopupTitleKey,
                button: new PopupButtonInfo()
                {
                    ButtonBgType = PopupButtonBgType.BtnPositive,
                    TitleKey = LocalizationKey.btn_ok,
                    OnClick = () =>
                    {
                        PopupManager.Instance.Close(onClose);
                    },
                },
                contents: this.gameObject,
                onOpenComplete: () =>
                {
                    uiTable.Reposition();
                    uiGrid.Reposition();
                }
            );
        }
        #endregion
    }
}
