/*
 * Builds and drives the medal exchange screen for one event. The parameterless Init caches child
 * widgets; Init with event info then fills the header, loads textures, and creates one
 * MedalExchangeRowView per exchangeable schedule under the table. Each row reports amount changes
 * through a callback that updates the selection list, the remaining target-item count, the
 * selection counter and the state of the clear and confirm buttons. Click handlers are subscribed
 * once per enable cycle, and confirming opens a popup that passes a snapshot of the selected rows
 * to the submit callback.
 */
using UniRx;
using System;
using UnityEngine;
using System.Linq;
using App.View.Common;
using App.Api.DomainModel;
using App.Data.Cache;
using System.Collections.Generic;
using App.Localize;
using App.Api.DomainModelDecorator;
using App.Manager;
using App.Data;
using App.Define.Resource;

namespace App.View.MedalExchange
{
    /// <summary>
    /// メダル交換の画面
    /// </summary>
    sealed class MedalExchangeEventSceneView : MonsumSceneViewBase
    {
        /// <summary>
        /// 各コンポーネントのパスの集合
        /// </summary>
        enum Controls
        {
            [StringValue("Background")]
            Background,
            [StringValue("EventTitle/EndTime/Label")]
            LabelEndTime,
            [StringValue("EventTitle/EventBanner")]
            EventBanner,
            [StringValue("EventTitle/EventTitleItemIcon")]
            EventTitleItemIcon,
            [StringValue("EventItemInfo/Icon")]
            IconEventItem,
            [StringValue("EventItemInfo/Current")]
            CurrentPossessionEventItem,
            [StringValue("EventItemInfo/Remaining")]
            RemainingPossessionEventItem,
            [StringValue("Container/ScrollView")]
            ScrollView,
            [StringValue("Container/ScrollView/Table")]
            Table,
            [StringValue("OperationPanel/SelectCounter")]
            SelectCounter,
            [StringValue("OperationPanel/BtnOpenWebView")]
            BtnOpenWebView,
            [StringValue("OperationPanel/BtnClear")]
            BtnClear,
            [StringValue("OperationPanel/BtnConfirm")]
            BtnConfirm,
        }


        /// <summary>
        /// Cache key for the ids of schedules already shown; it is used to prune, load and extend
        /// the stored ids in Init.
        /// </summary>
        private const string MedalShopLastBrowsedCacheKey = "EventMedalShopBrowseIds";

        /// <summary>
        /// 選択できる上限数
        /// </summary>
        private const int MaxSelection = 5;

        /// <summary>
        /// Backing field for RemainingAmount; write through the property so row buttons stay in
        /// sync.
        /// </summary>
        private int _remainingAmount;

        /// <summary>
        /// Rows built by the last Init, in schedule order; schedules skipped for a non-positive
        /// OnceMaxExchange have no entry.
        /// </summary>
        private List<MedalExchangeRowView> rowList;
        
        /// <summary>
        /// 選択されたrowの一覧
        /// </summary>
        private List<MedalExchangeRowView> selectRowList;

        private UIScrollView scroll;

        private UITable table;

        private UITexture itemIcon;

        private UILabel endTime;

        private UILabel currentPossession;

        private UILabel remainingPossession;

        /// <summary>
        /// 確定ボタンが押されたときのアクション
        /// </summary>
        private Action<MedalExchangeRowView[]> onClickBtnSubmit;

        /// <summary>
        /// イベント情報ボタンが押されたときのアクション
        /// </summary>
        private Action onClickBtnEventInfo;

        /// <summary>
        /// Set in Init; HeaderTitle and RemainingAmount dereference it, so they need Init to have
        /// run first.
        /// </summary>
        private MedalShopEventInfo eventInfo;

        /// <summary>
        /// Makes InitButton subscribe only once; without it every re-enable would add another
        /// subscription and run each action several times per click. OnDisable clears it.
        /// </summary>
        private bool isInitButton;

        /// <summary>
        /// View名
        /// </summary>
        public override string HeaderTitle
        {
            get
            {
                // Fills the localized title format with the target item's name.
                return string.Format(MonsumLocalization.Get(LocalizationKey.medal_exchange_event_title),eventInfo.TargetItemInfo.name);
            }
        }

        /// <summary>
        /// ターゲットのアイテムの残数
        /// </summary>
        private int RemainingAmount
        {
            get
            {
                return _remainingAmount;
            }
            set
            {
                _remainingAmount = value;
                // Only rows that cost the event's target item are checked; a row is blocked from
                // going further when its cost exceeds what is left, e.g. 30 left blocks a row
                // costing 50 but not one costing 30.
                rowList.Where(x => x.Model.target_item_key == eventInfo.target_item_key)
                    .ForEach(x =>
                    {
                        x.IsBtnNextDisable = x.Model.cost > value;
                    });
            }
        }

        /// <summary>
        /// イベントアイテムの消費コスト合計
        /// </summary>
        private int EventItemTotalCost
        {
            // Sums NeedTotalCost over every row, not only rows in selectRowList.
            get { return rowList.Sum(x=>x.NeedTotalCost);}
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            // Must run before the Init overload that takes event info, which writes to these
            // labels and to the table.
            scroll = GetChildComponent<UIScrollView>(Controls.ScrollView);
            table = GetChildComponent<UITable>(Controls.Table);

            itemIcon = GetChildComponent<UITexture>(Controls.IconEventItem);
            endTime = GetChildComponent<UILabel>(Controls.LabelEndTime);
            currentPossession = GetChildComponent<UILabel>(Controls.CurrentPossessionEventItem);
            remainingPossession = GetChildComponent<UILabel>(Controls.RemainingPossessionEventItem);
        }

        /// <summary>
        /// Disabling does nothing here; OnDisable resets the guard so the next enable subscribes
        /// the buttons again.
        /// </summary>
        public override void OnEnableChanged(bool enable)
        {
            if (!enable)
            {
                return;
            }

            InitButton();
        }

        /// <summary>
        /// Lays out the table and scroll once the screen has faded in.
        /// </summary>
        public override void AfterFadeIn()
        {
            ResetScrollPosition();
        }

        void OnDisable()
        {
            isInitButton = false;
        }

        public void Init(MedalShopEventInfo eventInfo,
            Action<App.Api.DomainModel.CharacterInfo> onClickCharacterIcon,
            Action<ItemInfo> onClickItemIcon,
            Action<MedalExchangeRowView[]> onClickBtnSubmit,
            Action onClickBtnEventInfo)
        {
            // New lists on every call, so rows and selections from an earlier call are dropped.
            rowList = new List<MedalExchangeRowView>();
            selectRowList = new List<MedalExchangeRowView>();
            this.eventInfo = eventInfo;
            this.onClickBtnSubmit = onClickBtnSubmit;
            this.onClickBtnEventInfo = onClickBtnEventInfo;

            // ヘッダーアイテム情報の設定
            endTime.text = eventInfo.time_limit_value;
            // Set once here and not refreshed by this class afterwards.
            currentPossession.text = eventInfo.TargetItemInfo.Decorate().AmountWithUnit;

            // Webページ表示ボタンの設定
            FindChildGO(Controls.BtnOpenWebView).SetActive(!string.IsNullOrEmpty(eventInfo.event_page_url));

            // Applies the background in the callback whenever the texture arrives.
            AssetBundleManager.GetItemAsync<Texture>(AssetBundleTypes.Other, "sp_event", eventInfo.background_texture_name, texture =>
            {
                GetChildComponent<UITexture>(Controls.Background).mainTexture = texture;
            });

            // The same target item texture goes to both the info icon and the title icon.
            eventInfo.LoadTargetItemTextureAsync(texture =>
            {
                itemIcon.mainTexture = texture;

                GetChildComponent<UITexture>(Controls.EventTitleItemIcon).mainTexture = texture;
            });

            GetChildComponent<UISprite>(Controls.EventBanner).spriteName = "event_exchanges";

            // Optional effect prefab, loaded from Resources and parented under this view.
            if (!string.IsNullOrEmpty(eventInfo.effect_name))
            {
                var resourcePath = PrefabDirectoryPath.EffectUI.StringValue() + eventInfo.effect_name;
                NGUITools.AddChild(gameObject, Resources.Load<GameObject>(resourcePath));
            }

            // 表示済みの交換ボタンの取得
            MonsumCache.CleanMedalShopLastBrowsedContentIds(eventInfo.medal_shop_schedules.Select(x=>x.id),MedalShopLastBrowsedCacheKey);
            // The call above first drops stored ids that are not among the current schedules, so
            // only current ids are loaded here.
            var browsedIds = MonsumCache.LoadCachedMedalShopLastBrowsedContentIds(MedalShopLastBrowsedCacheKey);

            // Rows left from an earlier Init mean a rebuild; the table is hidden while old
            // children are destroyed and new ones created, and shown again after a frame delay
            // below.
            var isNeedTimer = table.transform.childCount > 0;
            if (isNeedTimer)
            {
                table.gameObject.SetActive(false);
            }

            NGUITools.DestroyChildren(table.transform);

            eventInfo.medal_shop_schedules.ForEach(x =>
            {
                // Schedules with OnceMaxExchange of zero or less get no row.
                if (0 >= x.OnceMaxExchange)
                {
                    return;
                }

                // The order matters: the selection list and counter update first, then the
                // remaining amount, then the buttons, which depend on the rows' selection.
                var exchangeButtonView = MedalExchangeRowView.CreateInstance(table.gameObject, x, onClickCharacterIcon, onClickItemIcon, (v, amount) =>
                {
                    UpdateSelectRowList(v, amount);
                    SetRemainingItemInfo();
                    UpdateButtonStatus();
                }, eventInfo.EventColor,eventInfo.ArrowColor);

                // A row is new when its id is not among the stored ids; with no stored ids every
                // row is new.
                exchangeButtonView.IsNew = browsedIds.All(y => y != x.id);

                rowList.Add(exchangeButtonView);
            });

            // Runs after IsNew is set, so the flag reflects state before this visit; only active
            // rows are recorded.
            MonsumCache.AddMedalShopLastBrowsedContentIds(rowList.Where(x=>x.IsActive).Select(x => x.Model.id),MedalShopLastBrowsedCacheKey);

            if (isNeedTimer)
            {
                IDisposable timerFrame = null;
                // Fires once after three frames and disposes its own subscription; this path also
                // resets the scroll, since layout changed after the rebuild.
                timerFrame = Observable.TimerFrame(3).First().Subscribe(_ =>
                {
                    timerFrame.Dispose();
                    table.gameObject.SetActive(true);
                    SetRemainingItemInfo();
                    SetSelectCounter();
                    InitButton();
                    UpdateButtonStatus();
                    ResetScrollPosition();
                });
            }
            else
            {
                // First build: no delay, and the scroll is reset later in AfterFadeIn.
                SetRemainingItemInfo();
                SetSelectCounter();
                InitButton();
                UpdateButtonStatus();
            }
        }

        private void InitButton()
        {
            if (isInitButton)
            {
                return;
            }

            isInitButton = true;

            var btnOpenWebView = GetChildComponent<MonsumButton>(Controls.BtnOpenWebView);
            // The web button is wired only when Init showed it, which needs a non-empty event page
            // url.
            if (btnOpenWebView.gameObject.activeSelf)
            {
                BtnOnClick(btnOpenWebView, () =>
                {
                    onClickBtnEventInfo();
                });
            }

            var btnClear = GetChildComponent<MonsumButton>(Controls.BtnClear);
            BtnOnClick(btnClear, () =>
            {
                // Clears input on every row, not only selected ones.
                rowList.ForEach(x =>
                {
                    x.ResetInput();
                });
            });

            var btnConfirm = GetChildComponent<MonsumButton>(Controls.BtnConfirm);
            BtnOnClick(btnConfirm, () =>
            {
                // Snapshot taken at click time, so later edits to selectRowList do not change what
                // is submitted.
                var selectedRows = selectRowList.ToArray();
                Action nextAction = ()=> onClickBtnSubmit(selectedRows);
                // The submit callback runs only through nextAction, from the popup.
                MedalExchangeConfirmView.ShowPopup(MedalExchangePopupType.Confirm,selectedRows, null, nextAction, eventInfo);
            });
        }

        private void BtnOnClick(MonsumButton button, Action action)
        {
            // AddTo ties the subscription to this component, so it is disposed when the GameObject
            // is destroyed.
            button.OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d).Subscribe(_ =>
            {
                action();
            }).AddTo(this);
        }

        /// <summary>
        /// Scrollの位置を更新する
        /// </summary>
        private void ResetScrollPosition()
        {
            // Resize and reposition first so the scroll view resets against the new table bounds.
            table.ResizeHeight();
            table.Reposition();
            scroll.ResetPosition();
        }

        /// <summary>
        /// カウンターの表記を更新
        /// </summary>
        private void SetSelectCounter()
        {
            var selectCounterLabel = GetChildComponent<UILabel>(Controls.SelectCounter);
            // Shows selected count over the limit, e.g. "2/5".
            selectCounterLabel.text = string.Format("{0}/{1}", selectRowList.Count(), MaxSelection);
            rowList.ForEach(x =>
            {
                // At the limit only already-selected rows stay selectable; with 5 selected the
                // others are locked, and at 4 every row is selectable again.
                if (selectRowList.Count() >= MaxSelection)
                {
                    x.IsSelectionActive = x.IsSelected;
                }
                else
                {
                    x.IsSelectionActive = true;
                }
            });
        }

        private void SetRemainingItemInfo()
        {
            // Without target item info the remaining label keeps its old text and row buttons are
            // not updated.
            if (eventInfo.TargetItemInfo != null)
            {
                // e.g. holding 100 with a total cost of 70 gives 30, and the setter then re-checks
                // each row against 30.
                RemainingAmount = eventInfo.TargetItemInfo.Amount - EventItemTotalCost;
                remainingPossession.text = string.Format("{0}{1}", RemainingAmount.ToStringWithDelimiter(), eventInfo.TargetItemInfo.UnitName);
            }
        }

        /// <summary>
        /// 選択済み配列を更新する
        /// </summary>
        private void UpdateSelectRowList(MedalExchangeRowView view, int amount)
        {
            // Zero removes the row (a no-op if absent); any other amount adds it once, so the list
            // holds no duplicates.
            if (amount == 0)
            {
                selectRowList.Remove(view);
            }
            else
            {
                if (!selectRowList.Contains(view))
                {
                    selectRowList.Add(view);
                }
            }

            SetSelectCounter();
        }

        /// <summary>
        /// ボタンのステータスを更新する
        /// </summary>
        private void UpdateButtonStatus()
        {
            // Both buttons are enabled exactly when at least one row is selected, and grayed out
            // otherwise.
            var isEnable = rowList.Any(x => x.IsSelected);
            var btnClear = GetChildComponent<UIButton>(Controls.BtnClear);
            btnClear.isEnabled = isEnable;
            btnClear.SetGrayOut(!btnClear.isEnabled);

            var btnConfirm = GetChildComponent<UIButton>(Controls.BtnConfirm);
            btnConfirm.isEnabled = isEnable;
            btnConfirm.SetGrayOut(!btnClear.isEnabled);
        }
    }
}
