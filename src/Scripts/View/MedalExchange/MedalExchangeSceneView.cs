/*
 * Shows a medal shop as a scrollable table of exchange rows, filtered by a shop tab (normal or
 * limited) and a content tab (character, material, ticket, other), and lets the user pick up to
 * five rows to exchange for gold, silver or bronze medals. SetInit builds one row per schedule and
 * wires each row's amount change into the selection list, the remaining-medal figures and the
 * clear and confirm buttons. Setting the content tab re-applies the shop tab. Applying the shop
 * tab toggles row visibility and writes the shown row ids to the browse cache, which later decides
 * the New badges. Confirm snapshots the selection and hands it to the submit callback once the
 * confirmation popup calls back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Localize;
using App.View.Common;
using UniRx;

namespace App.View.MedalExchange
{
    internal sealed class MedalExchangeSceneView : MonsumSceneViewBase
    {
        /// <summary>
        /// Child object paths under this view; the members are passed to GetChildComponent and
        /// FindChildGO to find the controls.
        /// </summary>
        private enum Controls
        {
            [StringValue("MedalInfoView")] MedalInfo,
            [StringValue("BtnNormal")] BtnNormal,
            [StringValue("BtnNormal/New")] BtnNormalNew,
            [StringValue("BtnLimited")] BtnLimited,
            [StringValue("BtnLimited/New")] BtnLimitedNew,
            [StringValue("FramePanel/FrameNormal")] FrameNormal,
            [StringValue("FramePanel/FrameLimited")] FrameLimited,
            [StringValue("OperationPanel/FilterGrid/BtnFilterCharacter")] BtnFilterCharacter,
            [StringValue("OperationPanel/FilterGrid/BtnFilterMaterial")] BtnFilterMaterial,
            [StringValue("OperationPanel/FilterGrid/BtnFilterTicket")] BtnFilterTicket,
            [StringValue("OperationPanel/FilterGrid/BtnFilterOther")] BtnFilterOther,
            [StringValue("OperationPanel/BtnClear")] BtnClear,
            [StringValue("OperationPanel/BtnConfirm")] BtnConfirm,
            [StringValue("OperationPanel/SelectCounter")] SelectCounter,
            [StringValue("Container/Scroll")] Scroll,
            [StringValue("Container/Scroll/Table")] Table,
            [StringValue("Container/SpaceRow")] SpaceRow,
        }

        /// <summary>
        /// Cap on selected rows; SetSelectCounter shows it as the counter's denominator and locks
        /// unselected rows once this many are selected.
        /// </summary>
        private const int MaxSelection = 5;

        private MedalInfoView medalInfoView;
        /// <summary>
        /// Every row built by SetInit, visible or filtered out. Both lists are created only in
        /// SetInit, so the tab setters and cost sums assume it has run.
        /// </summary>
        private List<MedalExchangeRowView> rowList;
        /// <summary>
        /// Rows with a non-zero amount, in the order they were first picked; changed only through
        /// UpdateSelectRowList.
        /// </summary>
        private List<MedalExchangeRowView> selectRowList;
        private UIScrollView scroll;
        private UITable table;
        private UnityEngine.GameObject frameNormal;
        private UnityEngine.GameObject frameLimited;
        private MonsumButton btnNormal;
        private MonsumButton btnLimited;
        private MonsumButton btnFilterCharacter;
        private MonsumButton btnFilterMaterial;
        private MonsumButton btnFilterTicket;
        private MonsumButton btnFilterOther;

        public override string HeaderTitle
        {
            get { return MonsumLocalization.Get(LocalizationKey.medal_exchange_title); }
        }

        private MedalShopTabType _currentTabType;

        /// <summary>
        /// The setter grays both shop-tab buttons and hides both frames, then lights the one for
        /// the value; a value outside the two cases leaves all of them grayed. It then shows only
        /// rows matching both this tab and CurrentContentTabType, redoes the layout, and records
        /// the visible row ids as browsed, so those rows are not New on the next SetInit.
        /// </summary>
        private MedalShopTabType CurrentTabType
        {
            get { return _currentTabType; }
            set
            {
                _currentTabType = value;

                btnNormal.SetGrayOut(true);
                btnLimited.SetGrayOut(true);
                frameNormal.SetActive(false);
                frameLimited.SetActive(false);

                switch (value)
                {
                    case MedalShopTabType.limited:
                        btnLimited.SetGrayOut(false);
                        frameLimited.SetActive(true);
                        break;
                    case MedalShopTabType.normal:
                        btnNormal.SetGrayOut(false);
                        frameNormal.SetActive(true);
                        break;
                }

                // Both conditions must hold; for example, a limited ticket row stays hidden while
                // the tab is limited and the content tab is character.
                rowList.ForEach(x => x.IsActive = x.Model.MedalShopTabType == value && x.Model.MedalShopContentTabType == CurrentContentTabType);
                ResetScrollPosition();

                MonsumCache.AddMedalShopLastBrowsedContentIds(rowList.Where(x => x.IsActive).Select(x => x.Model.id), "MedalShopBrowseIds");
            }
        }

        private MedalShopContentTabType _currentContentTabType;

        /// <summary>
        /// The setter lights only the chosen filter button, then reassigns CurrentTabType so the
        /// row filter, layout and browse cache are recomputed with the new content tab.
        /// </summary>
        private MedalShopContentTabType CurrentContentTabType
        {
            get { return _currentContentTabType; }
            set
            {
                _currentContentTabType = value;

                btnFilterCharacter.SetGrayOut(true);
                btnFilterMaterial.SetGrayOut(true);
                btnFilterTicket.SetGrayOut(true);
                btnFilterOther.SetGrayOut(true);


                switch (value)
                {
                    case MedalShopContentTabType.character:
                        btnFilterCharacter.SetGrayOut(false);
                        break;
                    case MedalShopContentTabType.material:
                        btnFilterMaterial.SetGrayOut(false);
                        break;
                    case MedalShopContentTabType.ticket:
                        btnFilterTicket.SetGrayOut(false);
                        break;
                    case MedalShopContentTabType.other:
                        btnFilterOther.SetGrayOut(false);
                        break;
                }

                // Self-assignment re-runs the CurrentTabType setter; without it the rows would
                // keep the previous content filter.
                CurrentTabType = CurrentTabType;
            }
        }

        private int _remainingGoldMedalAmount;

        /// <summary>
        /// Setting the remaining gold disables the next button of every gold-cost row whose cost
        /// exceeds it. For example, a remaining 30 disables a row costing 50 but not one costing
        /// 30. The silver and bronze properties below do the same for their own medal keys.
        /// </summary>
        private int RemainingGoldMedalAmount
        {
            get { return _remainingGoldMedalAmount; }
            set
            {
                _remainingGoldMedalAmount = value;
                rowList.Where(x => x.Model.target_item_key == GameConfig.Cache.medal_gold_item_key).ForEach(x => x.IsBtnNextDisable = x.Model.cost > value);
            }
        }


        private int _remainingSilverMedalAmount;

        private int RemainingSilverMedalAmount
        {
            get { return _remainingSilverMedalAmount; }
            set
            {
                _remainingSilverMedalAmount = value;
                rowList.Where(x => x.Model.target_item_key == GameConfig.Cache.medal_silver_item_key).ForEach(x => x.IsBtnNextDisable = x.Model.cost > value);
            }
        }

        private int _remainingBronzeMedalAmount;

        private int RemainingBronzeMedalAmount
        {
            get { return _remainingBronzeMedalAmount; }
            set
            {
                _remainingBronzeMedalAmount = value;
                rowList.Where(x => x.Model.target_item_key == GameConfig.Cache.medal_bronze_item_key).ForEach(x => x.IsBtnNextDisable = x.Model.cost > value);
            }
        }

        /// <summary>
        /// Sums over all rows, not only visible or selected ones, so amounts chosen under another
        /// tab still count against the medals owned.
        /// </summary>
        private int GoldMedalTotalCost
        {
            get { return rowList.Sum(x => x.NeedTotalGoldMedal); }
        }

        private int SilverMedalTotalCost
        {
            get { return rowList.Sum(x => x.NeedTotalSilverMedal); }
        }

        private int BronzeMedalTotalCost
        {
            get { return rowList.Sum(x => x.NeedTotalBronzeMedal); }
        }

        /// <summary>
        /// Caches the child controls; this must run before InitButton binds them or before the tab
        /// setters use them.
        /// </summary>
        public override void OnPreload()
        {
            medalInfoView = this.GetChildComponent<MedalInfoView>(Controls.MedalInfo);
            scroll = this.GetChildComponent<UIScrollView>(Controls.Scroll);
            table = this.GetChildComponent<UITable>(Controls.Table);
            btnNormal = this.GetChildComponent<MonsumButton>(Controls.BtnNormal);
            btnLimited = this.GetChildComponent<MonsumButton>(Controls.BtnLimited);
            btnFilterCharacter = this.GetChildComponent<MonsumButton>(Controls.BtnFilterCharacter);
            btnFilterMaterial = this.GetChildComponent<MonsumButton>(Controls.BtnFilterMaterial);
            btnFilterTicket = this.GetChildComponent<MonsumButton>(Controls.BtnFilterTicket);
            btnFilterOther = this.GetChildComponent<MonsumButton>(Controls.BtnFilterOther);
            frameNormal = this.FindChildGO(Controls.FrameNormal);
            frameLimited = this.FindChildGO(Controls.FrameLimited);
        }

        public override void OnEnableChanged(bool enable)
        {
            // Only enabling binds handlers; InitButton itself returns early if it has already
            // bound them or if OnPreload has not cached the buttons yet.
            if (!enable) { return; }
            InitButton();
        }

        private void OnDisable()
        {
            // Clearing the flag lets the next InitButton call bind the handlers again.
            isInitButton = false;
        }

        private Action<MedalExchangeRowView[]> onClickBtnSubmit;

        /// <summary>
        /// Rebuilds the rows from the schedules, skipping any whose OnceMaxExchange is not
        /// positive. Each row's amount callback updates the selection, then the remaining medals,
        /// then the buttons; the later steps read the totals and selection that the earlier ones
        /// leave. Browsed ids are first pruned to the current schedules, and a row is New when its
        /// id is not among them.
        /// </summary>
        public void SetInit(MedalShopSchedule[] medalShopSchedules, Action<CharacterInfo> onClickCharacterIcon, Action<ItemInfo> onClickItemIcon, Action<MedalExchangeRowView[]> onClickBtnSubmit)
        {
            rowList = new List<MedalExchangeRowView>();
            selectRowList = new List<MedalExchangeRowView>();
            this.onClickBtnSubmit = onClickBtnSubmit;
            MonsumCache.CleanMedalShopLastBrowsedContentIds(medalShopSchedules.Select(x => x.id), "MedalShopBrowseIds");
            var browsedIds = MonsumCache.LoadCachedMedalShopLastBrowsedContentIds("MedalShopBrowseIds");

            // A non-empty table means this is a rebuild. The table is hidden while the old rows
            // are destroyed, and the new rows are shown and laid out three Update frames later
            // instead of in this frame.
            var needFilterAnimation = 0 < table.transform.childCount;
            
            if (needFilterAnimation)
            {
                table.gameObject.SetActive(false);
            }

            table.transform.DestroyChildren();

            medalShopSchedules.ForEach(x =>
            {
                if (0 < x.OnceMaxExchange)
                {
                    var view = MedalExchangeRowView.CreateInstance(table.gameObject, x, onClickCharacterIcon, onClickItemIcon,
                    (v, amount) =>
                    {
                        UpdateSelectRowList(v, amount);

                        SetRemainingMedalInfo();
                        
                        UpdateButtonStatus();
                    }, UnityEngine.Color.white, UnityEngine.Color.white);
                    // For example, with browsed ids {3, 7}, schedule 7 is not New and schedule 9
                    // is.
                    view.IsNew = browsedIds.All(y => y != x.id);
                    rowList.Add(view);
                }
            });

            // A tab's New badge shows when any of its rows active at this point is New.
            this.FindChildGO(Controls.BtnNormalNew).SetActive(rowList.Where(x=>x.IsActive && x.Model.MedalShopTabType == MedalShopTabType.normal).Any(x=>x.IsNew));   
            this.FindChildGO(Controls.BtnLimitedNew).SetActive(rowList.Where(x=>x.IsActive && x.Model.MedalShopTabType == MedalShopTabType.limited).Any(x=>x.IsNew));   

            // The deferred branch runs the same finishing steps as the code below it, then
            // returns.
            if (needFilterAnimation)
            {
                IDisposable timerFrame = null;
                timerFrame = Observable.TimerFrame(3, FrameCountType.Update)
                                       .First()
                                       .Subscribe(_ =>
                {
                    timerFrame.Dispose();
                    
                    table.gameObject.SetActive(true);
                    CurrentContentTabType = MedalShopContentTabType.character;

                    table.gameObject.SetActive(true);
                    SetRemainingMedalInfo();
                    
                    SetSelectCounter();
                    InitButton();
                    UpdateButtonStatus();
                });
                return;
            }

            // Always resets the content filter to character, while the shop tab keeps its previous
            // value. Setting it filters the rows before the medal totals, counter and buttons are
            // refreshed.
            CurrentContentTabType = MedalShopContentTabType.character;

            table.gameObject.SetActive(true);
            SetRemainingMedalInfo();
            
            SetSelectCounter();
            InitButton();
            UpdateButtonStatus();
        }

        /// <summary>
        /// "#,0" groups thousands and drops decimals, so 12345 becomes "12,345" (separator per
        /// current culture), followed by the localized medal unit.
        /// </summary>
        public static string GetMedalAmountWithUnit(int amount)
        {
            return string.Format("{0:#,0}{1}", amount, MonsumLocalization.Get(LocalizationKey.medal_unit));
        }

        private bool isInitButton;

        private void InitButton()
        {
            // btnNormal is null until OnPreload has run, so an early enable binds nothing and a
            // later call does the binding.
            if (isInitButton || btnNormal == null)
            {
                return;
            }
            isInitButton = true;

            BtnOnClick(btnNormal, () =>
            {
                CurrentTabType = MedalShopTabType.normal;
            });

            BtnOnClick(btnLimited, () =>
            {
                CurrentTabType = MedalShopTabType.limited;
            });

            BtnOnClick(btnFilterCharacter, () =>
            {
                CurrentContentTabType = MedalShopContentTabType.character;
            });

            BtnOnClick(btnFilterMaterial, () =>
            {
                CurrentContentTabType = MedalShopContentTabType.material;
            });

            BtnOnClick(btnFilterTicket, () =>
            {
                CurrentContentTabType = MedalShopContentTabType.ticket;
            });

            BtnOnClick(btnFilterOther, () =>
            {
                CurrentContentTabType = MedalShopContentTabType.other;
            });

            BtnOnClick(this.GetChildComponent<MonsumButton>(Controls.BtnClear), () =>
            {
                rowList.ForEach(x => x.ResetInput());
            });

            // Confirm copies the selection to an array so the submitted rows match what the popup
            // showed even if the selection changes later. The submit callback runs only when the
            // popup invokes onBack.
            BtnOnClick(this.GetChildComponent<MonsumButton>(Controls.BtnConfirm), () =>
            {
                var selectedRows = selectRowList.ToArray();

                Action onBack = () => { onClickBtnSubmit(selectedRows); };
                MedalExchangeConfirmView.ShowPopup(MedalExchangePopupType.Confirm, selectedRows, null, onBack);
            });
        }

        private void BtnOnClick(MonsumButton button, Action action)
        {
            // AddTo(this) ties each subscription to this component's lifetime.
            button.OnClickAsObservableWithRepeatCommonChain(this)
                  .Subscribe(_ =>
            {
                action();
            })
                  .AddTo(this);
        }

        private void ResetScrollPosition()
        {
            table.ResizeHeight();
            table.Reposition();
            scroll.ResetPosition();
        }

        /// <summary>
        /// Shows "count/5". Once five rows are selected, only the selected rows keep selection
        /// enabled. With 5 picked, a sixth row cannot be chosen until one is cleared; with 4
        /// picked, every row stays selectable.
        /// </summary>
        private void SetSelectCounter()
        {
            this.GetChildComponent<UILabel>(Controls.SelectCounter).text = string.Format("{0}/{1}", selectRowList.Count(), MaxSelection);
            rowList.ForEach(x =>
            {
                x.IsSelectionActive = MaxSelection <= selectRowList.Count() ? x.IsSelected : true;
            });
        }

        private void SetRemainingMedalInfo()
        {
            // Remaining equals owned minus the need of every row; for example, 100 gold owned with
            // rows needing 40 and 30 leaves 30. MedalInfoView then recomputes its labels from the
            // same rows.
            RemainingGoldMedalAmount = GameConfig.Cache.GoldMedal.Amount - GoldMedalTotalCost;
            RemainingSilverMedalAmount = GameConfig.Cache.SilverMedal.Amount - SilverMedalTotalCost;
            RemainingBronzeMedalAmount = GameConfig.Cache.BronzeMedal.Amount - BronzeMedalTotalCost;
            medalInfoView.Set(rowList.ToArray());
        }

        private void UpdateSelectRowList(MedalExchangeRowView view, int amount)
        {
            // An amount of 0 deselects the row. A non-zero amount adds the row only once, so
            // changing 2 to 3 keeps a single entry at its first-pick position.
            if (amount == 0)
            {
                selectRowList.Remove(view);
            }
            else if (!selectRowList.Contains(view))
            {
                selectRowList.Add(view);
            }

            SetSelectCounter();
        }

        private void UpdateButtonStatus()
        {
            // Clear and confirm are enabled together, based on each row's IsSelected rather than
            // on selectRowList.
            var enable = rowList.Any(x => x.IsSelected);

            UIButton btn_clear = this.GetChildComponent<UIButton>(Controls.BtnClear);
            btn_clear.isEnabled = enable;
            btn_clear.SetGrayOut(!btn_clear.isEnabled);

            UIButton btn_confirm = this.GetChildComponent<UIButton>(Controls.BtnConfirm);
            btn_confirm.isEnabled = enable;
            btn_confirm.SetGrayOut(!btn_clear.isEnabled);
        }
    }
}
