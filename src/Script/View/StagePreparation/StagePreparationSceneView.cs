/*
 * Drives the stage preparation screen: quest and stage details with their sub-missions,
 * description, boost and remaining-time countdowns and stamina cost, a horizontally scrolling
 * carousel of deck views, and either a single-play preparation button or a multiplayer panel.
 * SetData fills the stage side from quest and stage state plus the time the data was fetched.
 * SetDeckInfo rebuilds the deck views, wires the drag callbacks and snaps to the starting deck.
 * Each snap goes through AdjustScroll, whose tween ends by setting DisplayDeckIndex, and that
 * setter updates the pager, the cached current deck id and the total HP label. OnEnableChanged
 * binds the buttons to the public Action properties, which the owner assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.Manager;
using App.Util;
using App.View.Common;
using App.View.Control;
using App.View.Home;
using UniRx;
using UnityEngine;

namespace App.View.StagePreparation
{
	public sealed class StagePreparationSceneView : MonsumSceneViewBase
	{
        /// <summary>
        /// Distance in clip-offset units that a drag must exceed to move one deck even when it ends
        /// over the deck it started on.
        /// </summary>
        private const float DragThrethold = 50f;
        /// <summary>
        /// Duration in seconds of the snap tween; a non-animated snap passes 0 instead.
        /// </summary>
        private const float AdjustScrollTime = 0.2f;

		/// <summary>
		/// Its support character is handed to each deck view built in SetDeckInfo; setting it
		/// through the property also refreshes the total HP label.
		/// </summary>
		private SupportUserInfo _selectedSupportUser;

		private PagerGrid _pagerGrid;
        private QuestStateInfo questState;
        private StageStateInfo stageState;
        private bool isDescriptionDisable;
        /// <summary>
        /// -1 means no deck has been shown yet. ChangeTotalHp shows 0 in that state, and the first
        /// real index always passes the setter's equality check.
        /// </summary>
        private int _displayDeckIndex = -1;
        /// <summary>
        /// Base timestamp to which the quest's time-left values are added; AfterFadeIn compares
        /// that sum with DateTimeUtil.UnixNow, so it uses the same unit.
        /// </summary>
        private long dataGetTime;
        /// <summary>
        /// Raised just before the initial programmatic snap so that the swipe sound is skipped
        /// once; the DisplayDeckIndex setter clears it again.
        /// </summary>
        private bool isAutoScroll;

        private CountDownTimer boostCountDownTimer = new CountDownTimer();
        private CountDownTimer remainTimeCountDownTimer = new CountDownTimer();

        private List<StagePreparationDeckView> deckViewList = new List<StagePreparationDeckView>();
        /// <summary>
        /// The panel, its base clip region and its local position are captured in SetDeckInfo, and
        /// AdjustScroll restores or offsets against them on every tween step.
        /// </summary>
        private UIPanel scrollViewPanel;
        private Vector4 baseClipRegion;
        private Vector3 localPosition;

        /// <summary>
        /// Each StringValue is the child path, relative to this view, that FindChild and
        /// GetChildComponent resolve.
        /// </summary>
        private enum Controls
        {
            [StringValue("Header/LabelTotalHp")]
            TotalHpLabel,
            [StringValue("Header/BtnEdit")]
            BtnEdit,
            [StringValue("Header/LabelBoost")]
            LabelBoost,
            [StringValue("Header/LabelRemainTime")]
            LabelRemainTime,

            [StringValue("Deck")] Deck,
            [StringValue("Deck/ScrollView")]
            DeckScrollView,
            [StringValue("Deck/ScrollView/Container")]
            DeckContainer,

            [StringValue("Deck/Control")]
            DeckControl,
            [StringValue("Deck/Control/BtnLeft")]
            DeckBtnLeft,
            [StringValue("Deck/Control/BtnRight")]
            DeckBtnRight,
            [StringValue("Deck/Control/PagerContainer/Grid")]
            DeckPagerGrid,

            [StringValue("StageInfo/Container/Tab")]
            Tab,
            [StringValue("StageInfo/Container/Tab/BtnA")]
            BtnTabA,
            [StringValue("StageInfo/Container/Tab/BtnB")]
            BtnTabB,

            [StringValue("StageInfo/Container/SubMission")]
            SubMission,

            [StringValue("StageInfo/Container/SubMission/1/Star")]
            SubMission1Star,
            [StringValue("StageInfo/Container/SubMission/1/Label")]
            SubMission1Label,
            [StringValue("StageInfo/Container/SubMission/2/Star")]
            SubMission2Star,
            [StringValue("StageInfo/Container/SubMission/2/Label")]
            SubMission2Label,
            [StringValue("StageInfo/Container/SubMission/3/Star")]
            SubMission3Star,
            [StringValue("StageInfo/Container/SubMission/3/Label")]
            SubMission3Label,

            [StringValue("StageInfo/Container/Description")]
            Description,

            [StringValue("Panel/BtnPreparation")]
            BtnPreparation,
            [StringValue("Panel/BtnPreparation/LabelStamina")]
            LabelStamina,
            [StringValue("Panel/Multi")]
            MultiPanel,
            [StringValue("Panel/Multi/BgSecretCodeDisable")]
            BackgroundSecretCodeDisable,
            [StringValue("Panel/Multi/BgSecretCodeEnable")]
            BackgroundSecretCodeEnable,
            [StringValue("Panel/Multi/SecretCodeTitle")]
            SecretCodeTitle,
            [StringValue("Panel/Multi/InputField")]
            MultiSecretCodeInputField,
            [StringValue("Panel/Multi/InputField/Label")]
            LabelMultiSecretCodeInputField,
            [StringValue("Panel/Multi/BtnSwitch")]
            BtnSwitch,
            [StringValue("Panel/Multi/BtnSecretCode")]
            BtnSecretCode,
            [StringValue("Panel/Multi/BtnSecretCode/LabelStamina")]
            LabelStaminaBtnSecretCode,
            [StringValue("Panel/Multi/BtnLine")]
            BtnLine,
            [StringValue("Panel/Multi/BtnLine/LabelStamina")]
            LabelStaminaBtnLine,
        }

		public override string HeaderTitle
		{
			get
			{
				return MonsumLocalization.Get(LocalizationKey.party_select_title);
			}
		}
		
		/// <summary>
		/// Sorts the decks by position and assigns them to the existing views by index without
		/// recreating them, so SetDeckInfo must already have built at least that many views.
		/// </summary>
		public DeckInfo[] DeckInfos
		{
			set
			{
				value.OrderBy(x => x.position).ForEachWithIndex((x, i) =>
                {
                    deckViewList[i].DeckInfo = x;
				});
			}
		}

        /// <summary>
        /// Reads the view at DisplayDeckIndex, so it is only meaningful once a snap has finished
        /// and set that index.
        /// </summary>
        public DeckInfo DisplayDeckInfo
        {
            get
            {
                return deckViewList[DisplayDeckIndex].DeckInfo;
            }

        }
		public SupportUserInfo SelectedSupportUser
		{
			get
			{
				return _selectedSupportUser;
			}
			set
			{
                _selectedSupportUser = value;
                ChangeTotalHp();
			}
		}

		public Transform BtnPreparation
		{
            get
            {
                return this.FindChild(Controls.BtnPreparation);
            }
		}

        public Action<int> OnPartyCharacterIconClick { get; set; }
        public Action<UserCharacterInfo> OnPartyCharacterIconLongPress { get; set; }

        public Action OnSupportCharacterIconClick { get; set; }
        public Action OnSelectSupportClick { get; set; }
        public Action OnClickPreparation { get; set; }

        public Action OnQuestTimeEnd { get; set; }
        public Action OnClickMulti { get; set; }

        /// <summary>
        /// Looks up the pager grid component once and caches it for later page changes.
        /// </summary>
        private PagerGrid PagerGrid
        {
            get
            {
                if (_pagerGrid == null)
                {
                    _pagerGrid = this.GetChildComponent<PagerGrid>(Controls.DeckPagerGrid);
                }
                return _pagerGrid;
            }
        }

        /// <summary>
        /// True shows the sub-missions and disables the tab A button, since that tab is already
        /// selected; false shows the description and disables tab B. When the description is empty,
        /// the c sprite and a disabled tab B are applied after the normal toggles and override
        /// them.
        /// </summary>
        private bool IsTabASelected
        {
            set
            {
                this.GetChildComponent<UISprite>(Controls.Tab).spriteName = value ? "tab_stage_information_a" : "tab_stage_information_b";
                this.GetChildComponent<MonsumButton>(Controls.BtnTabA).InteractionEnabled = !value;
                this.FindChildGO(Controls.SubMission).SetActive(value);
                this.GetChildComponent<MonsumButton>(Controls.BtnTabB).InteractionEnabled = value;
                this.FindChildGO(Controls.Description).SetActive(!value);
                if (isDescriptionDisable)
                {
                    this.GetChildComponent<UISprite>(Controls.Tab).spriteName = "tab_stage_information_c";
                    this.GetChildComponent<MonsumButton>(Controls.BtnTabB).InteractionEnabled = false;
                }
            }
        }

        /// <summary>
        /// Ignores an unchanged index. Otherwise it moves the pager, stores the deck id in
        /// MonsumCache.CurrentDeckId and plays the swipe sound unless the change came from the
        /// initial auto scroll. The backing field is written before ChangeTotalHp runs because that
        /// method reads it.
        /// </summary>
        private int DisplayDeckIndex
        {
            get
            {
                return _displayDeckIndex;
            }
            set
            {
                if (value == _displayDeckIndex) return;

                _displayDeckIndex = value;
                PagerGrid.PageIndex = _displayDeckIndex;
                MonsumCache.CurrentDeckId = deckViewList[_displayDeckIndex].DeckInfo.id;

                if (!isAutoScroll)
                    Singleton<SoundManager>.Instance.PlaySe(SEType.S0000Swipe);
                isAutoScroll = false;
                ChangeTotalHp();
            }
        }

        /// <summary>
        /// Adds half the view width to the clip offset to find the centre of the visible area, then
        /// divides by one deck's width. Example: offset 650, view width 600 and item width 600 give
        /// (650 + 300) / 600 = 1. For a negative offset the same is done on the mirrored value and
        /// the result is negated, so -650 gives -1, which AdjustScroll later wraps.
        /// </summary>
        private int CurrentDeckIndex
        {
            get
            {
                var itemWidth = deckViewList[0].GetComponent<UIWidget>().width;
                if (scrollViewPanel.clipOffset.x >= 0)
                {
                    var posInGridCoord = scrollViewPanel.clipOffset.x + scrollViewPanel.GetViewSize().x / 2;
                    return (int)(posInGridCoord / itemWidth) % 5;
                }
                else
                {
                    var posInGridCoord = -scrollViewPanel.clipOffset.x + scrollViewPanel.GetViewSize().x / 2;
                    return -((int)(posInGridCoord / itemWidth) % 5);
                }
            }
        }

        /// <summary>
        /// Writes the flag to MultiPlayController and mirrors it in the UI. On means the enabled
        /// background, a white title, the switch and the input field turned on, and the line button
        /// disabled and grayed out. Off means the disabled background and a title tinted 4C4C4C.
        /// </summary>
        private bool IsRestriction
        {
            set
            {
                MultiPlayController.Instance.IsRestriction = value;
                this.FindChildGO(Controls.BackgroundSecretCodeEnable).SetActive(value);
                this.FindChildGO(Controls.BackgroundSecretCodeDisable).SetActive(!value);
                this.FindChildGO(Controls.SecretCodeTitle).SetColorTint(value ? Color.white : ColorUtil.HexToColor("4C4C4C"));
                this.GetChildComponent<MultiPlaySwitchButtonView>(Controls.BtnSwitch).On = value;
                this.GetChildComponent<MultiPlaySecretCodeInputFieldView>(Controls.MultiSecretCodeInputField).On = value;
                var btnLine = this.GetChildComponent<MonsumButton>(Controls.BtnLine);
                btnLine.InteractionEnabled = !value;
                btnLine.SetGrayOut(value);
            }
        }

        /// <summary>
        /// Keeps the states and the fetch time because AfterFadeIn and the line button read them
        /// later.
        /// </summary>
        public void SetData(QuestStateInfo questState, StageStateInfo stageState, long dataGetTime)
        {
            this.questState = questState;
            this.stageState = stageState;
            this.dataGetTime = dataGetTime;

            this.GetChildComponent<UILabel>(Controls.Description).text = questState.description;
            // Maps sub-missions to three fixed slots; every index from 2 upward goes to the third
            // slot.
            stageState.submissions.ForEachWithIndex((x, i) =>
            {
                UISprite star;
                UILabel label;
                if (i == 0)
                {
                    star = this.GetChildComponent<UISprite>(Controls.SubMission1Star);
                    label = this.GetChildComponent<UILabel>(Controls.SubMission1Label);
                }
                else if (i == 1)
                {
                    star = this.GetChildComponent<UISprite>(Controls.SubMission2Star);
                    label = this.GetChildComponent<UILabel>(Controls.SubMission2Label);
                }
                else
                {
                    star = this.GetChildComponent<UISprite>(Controls.SubMission3Star);
                    label = this.GetChildComponent<UILabel>(Controls.SubMission3Label);
                }
                star.spriteName = x.acheive_flag ? "millionstar_on" : "millionstar_off";
                label.text = x.name;
            });

            // Computed before IsTabASelected is set, because that setter reads it.
            isDescriptionDisable = string.IsNullOrEmpty(questState.description);
            IsTabASelected = true;

            var labelBoost = this.GetChildComponent<UILabel>(Controls.LabelBoost);
            // A zero boost time hides the label. Otherwise a countdown runs to fetch time plus
            // boost time left, and each tick shows the boost descriptions joined by " / " followed
            // by the remaining time.
            if (questState.quest_boost_time_left == 0)
            {
                labelBoost.gameObject.SetActive(false);
            }
            else
            {
                var timelimit = dataGetTime + questState.quest_boost_time_left;
                boostCountDownTimer.StartCountDown(
                    this, DateTimeUtil.CreateDateTime(timelimit),
                    ticks => labelBoost.text = string.Join(" / ", questState.quest_boost_infos.Select(x => x.QuestBoostType.GetDisplayString(x.increase_ratio)).ToArray()) + " " + MonsumLocalization.GetCountDownStr(ticks),
                    () =>
                    {
                        // When the boost ends, the label is emptied, its bottom anchor is zeroed
                        // and re-applied, and the stamina label is rewritten with the stage's
                        // plain cost in place of the quest's calculated cost string.
                        labelBoost.text = string.Empty;
                        labelBoost.bottomAnchor.absolute = 0;
                        labelBoost.ResetAndUpdateAnchors();
                        this.GetChildComponent<UILabel>(Controls.LabelStamina).text = MonsumLocalization.Get(LocalizationKey.use_stamina) + "      " + stageState.cost.ToString();
                    }
                );
            }

            var labelRemainTime = this.GetChildComponent<UILabel>(Controls.LabelRemainTime);
            // Always-published quests hide the remaining time. Otherwise the countdown only
            // updates the label and does nothing on expiry; an expired quest is caught in
            // AfterFadeIn.
            if (questState.always_publishing_flag)
            {
                labelRemainTime.gameObject.SetActive(false);
            }
            else
            {
                var timelimit = dataGetTime + questState.time_left;
                remainTimeCountDownTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(timelimit), ticks => labelRemainTime.text = MonsumLocalization.Get(LocalizationKey.quest_remain_time_prefix) + MonsumLocalization.GetCountDownStr(ticks), () => { });
            }

            var btnPreparation = this.FindChildGO(Controls.BtnPreparation);
            var multiPanel = this.FindChildGO(Controls.MultiPanel);

            // The same cost text goes on the single-play button or on both multiplayer buttons,
            // depending on the mode.
            var labelText = MonsumLocalization.Get(LocalizationKey.use_stamina) + "      " + questState.GetCalculatedCostString(stageState.cost);

            if (MultiPlayController.Instance.IsMultiBattle)
            {
                btnPreparation.SetActive(false);
                multiPanel.SetActive(true);
                this.GetChildComponent<UILabel>(Controls.LabelStaminaBtnSecretCode).text = labelText;
                this.GetChildComponent<UILabel>(Controls.LabelStaminaBtnLine).text = labelText;

                // Re-applies the controller's current restriction flag so that the panel visuals
                // match it.
                IsRestriction = MultiPlayController.Instance.IsRestriction;
            }
            else
            {
                btnPreparation.SetActive(true);
                multiPanel.SetActive(false);
                this.GetChildComponent<UILabel>(Controls.LabelStamina).text = labelText;
            }

            // The secret code is loaded and shown in the input label in both modes, even when the
            // multiplayer panel is hidden.
            MultiPlayController.Instance.LoadSecretCode();
            this.GetChildComponent<UILabel>(Controls.LabelMultiSecretCodeInputField).text = MultiPlayController.Instance.SecretCode;
        }

        /// <summary>
        /// Rebuilds the carousel from scratch. The pager page count is set first, then existing
        /// deck views are destroyed and the list is cleared, so views from an earlier call and
        /// their callbacks are dropped.
        /// </summary>
        public void SetDeckInfo(DeckInfo[] deckInfos, UserCharacterInfo[] userCharaterInfos, int? deckId)
        {
            this.GetChildComponent<PagerGrid>(Controls.DeckPagerGrid).PageCount = deckInfos.Count();
            this.GetChildComponent<UIGrid>(Controls.DeckPagerGrid).Reposition();

            var deckContainer = this.FindChildGO(Controls.DeckContainer);
            NGUITools.DestroyChildren(deckContainer.transform);

            deckViewList.Clear();

            // Uses the currently selected support user's character if one is set, otherwise null.
            SupportCharacterInfo supportCharacter = null;
            if (SelectedSupportUser != null)
            {
                supportCharacter = SelectedSupportUser.support_character;
            }

            deckInfos.OrderBy(x => x.position).ForEachWithIndex((x, i) =>
            {
                // Views are created in position order, and each is named with its index string,
                // which UIWrapContent.SortAlphabetically orders on below.
                var view = StagePreparationDeckView.CreateInstance(deckContainer, x, userCharaterInfos, supportCharacter);
                view.name = i.ToString();
                view.DeckNumber = i + 1;
                // Support characters are disabled in multiplayer battles.
                view.IsSupportCharacterDisabled = MultiPlayController.Instance.IsMultiBattle;
                
                // Each view's events forward to this view's Action properties; the party icon
                // click adds the id of the deck the view belongs to.
                view.OnPartyCharacterIconClick = () => OnPartyCharacterIconClick(x.id);
                view.OnPartyCharacterIconLongPress = (chara) => OnPartyCharacterIconLongPress(chara);
                view.OnSupportCharacterIconClick = () => OnSupportCharacterIconClick();
                view.OnSelectSupportClick = () => OnSelectSupportClick();
                deckViewList.Add(view);
            });

            var uiWrapContents = deckContainer.GetComponent<UIWrapContent>();
            uiWrapContents.SortAlphabetically();

            // The captured clip region and position are the reference that every AdjustScroll step
            // restores or offsets against.
            scrollViewPanel = this.GetChildComponent<UIPanel>(Controls.DeckScrollView);
            baseClipRegion = scrollViewPanel.baseClipRegion;
            localPosition = scrollViewPanel.transform.localPosition;

            var scrollView = scrollViewPanel.GetComponent<UIScrollView>();
            var dragStartOffsetX = 0f;
            var dragStartDeckIndex = 0;
            // These locals are shared by the two drag callbacks: the start callback records the
            // offset and the deck under the centre.
            scrollView.onDragStarted = () =>
                {
                    dragStartOffsetX = scrollViewPanel.clipOffset.x;
                    dragStartDeckIndex = CurrentDeckIndex;
                };
            // If the drag ends on the same deck but moved more than the threshold, it steps one
            // deck in the direction of the movement. Example: start offset 100 and end offset 160
            // give a move of 60 > 50, so the index goes up by 1. The result is then snapped and
            // wrapped.
            scrollView.onDragFinished = () =>
                {
                    var dragFinishDeckIndex = CurrentDeckIndex;
                    var dragMove = scrollViewPanel.clipOffset.x - dragStartOffsetX;
                    if (dragStartDeckIndex == dragFinishDeckIndex && Math.Abs(dragMove) > DragThrethold)
                    {
                        if ((dragMove) >= 0)
                        {
                            dragFinishDeckIndex++;
                        }
                        else
                        {
                            dragFinishDeckIndex--;
                        }
                    }
                    AdjustScroll(dragFinishDeckIndex);
                };

            // Suppresses the swipe sound for the snap below. The starting deck is the one matching
            // deckId, or the cached current deck when deckId is null, searched in position order.
            isAutoScroll = true;
            var deckIndex = deckInfos.OrderBy(x => x.position).ToArray().IndexWhere(x => x.id == (deckId ?? MonsumCache.CurrentDeck.id));
            // Passing false makes the tween duration 0, so the carousel jumps straight to the
            // deck.
            AdjustScroll(deckIndex, false);
        }

        /// <summary>
        /// Wraps out-of-range indices: with 5 decks, -1 becomes 4 and 5 becomes 0. The target
        /// offset is the chosen view's local x, so a snap centres that view.
        /// </summary>
        private void AdjustScroll(int index, bool animation = true)
        {
            if (index < 0)
            {
                index = deckViewList.Count() + index;
            }
            else if (index >= deckViewList.Count())
            {
                index = 0;
            }
            var targetScrollOffset = deckViewList[index].transform.localPosition.x;
            iTweenWrapper.iTweenValueTo(scrollViewPanel.gameObject,
                            scrollViewPanel.clipOffset.x,
                            targetScrollOffset, animation ? AdjustScrollTime : 0,
                            (object v) =>
                            {
                                // On each step the new offset is applied, the base clip region is
                                // restored, and the panel is moved opposite to the offset.
                                // Example: base x 0 and offset 600 put the panel at x -600.
                                scrollViewPanel.clipOffset = new Vector2((float)v, scrollViewPanel.clipOffset.y);
                                scrollViewPanel.baseClipRegion = baseClipRegion;
                                scrollViewPanel.transform.localPosition = new Vector3(-(scrollViewPanel.clipOffset.x - localPosition.x), localPosition.y);
                            },
							(object o) => TouchEnabled = false,
                            (object o) =>
                            {
                                // Touch is disabled while the tween runs and re-enabled when it
                                // finishes. The finish is also where DisplayDeckIndex changes, so
                                // the pager, cache and HP update after the scroll settles.
                                TouchEnabled = true;
                                DisplayDeckIndex = index;
                            });
        }

        /// <summary>
        /// Stops both the boost countdown and the remaining-time countdown.
        /// </summary>
        public void StopCountDown ()
        {
            boostCountDownTimer.StopCountDown();
            remainTimeCountDownTimer.StopCountDown();
        }

        /// <summary>
        /// Buttons are subscribed on every enable. TakeUntilDisable ends most of the subscriptions
        /// when the view is disabled, and AddTo ties them to this object.
        /// </summary>
        public override void OnEnableChanged(bool enable)
        {
            if (enable)
            {
                this.GetChildComponent<UIButton>(Controls.BtnEdit).OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        // Edit opens the party edit for the deck currently displayed.
                        OnPartyCharacterIconClick(deckViewList[DisplayDeckIndex].DeckInfo.id);
                    })
                    .AddTo(this);

                // The arrows step relative to the displayed deck, and AdjustScroll wraps past
                // either end.
                this.GetChildComponent<UIButton>(Controls.DeckBtnLeft).OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        AdjustScroll(DisplayDeckIndex - 1);
                    })
                    .AddTo(this);
                this.GetChildComponent<UIButton>(Controls.DeckBtnRight).OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        AdjustScroll(DisplayDeckIndex + 1);
                    })
                    .AddTo(this);


                // The tab buttons use OnClickAsObservableWithRepeatCommonChain with argument 1
                // rather than TakeUntilDisable.
                this.GetChildComponent<UIButton>(Controls.BtnTabA).OnClickAsObservableWithRepeatCommonChain(this, 1).Subscribe(_ => IsTabASelected = true).AddTo(this);
                this.GetChildComponent<UIButton>(Controls.BtnTabB).OnClickAsObservableWithRepeatCommonChain(this, 1).Subscribe(_ => IsTabASelected = false).AddTo(this);

                // Which buttons get bound depends on the IsMultiBattle flag at the time of
                // enabling, matching the panel that SetData showed.
                if (MultiPlayController.Instance.IsMultiBattle)
                {
                    this.GetChildComponent<UIButton>(Controls.BtnSwitch).OnClickAsObservable()
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                        {
                            // Toggles the restriction through the setter so that the controller
                            // and the visuals change together.
                            IsRestriction = !MultiPlayController.Instance.IsRestriction;
                        })
                        .AddTo(this);

                    this.GetChildComponent<UIWidget>(Controls.MultiSecretCodeInputField).OnClickAsObservableWithRepeatCommonChain(this, 1).Subscribe(_ =>
                    {
                        // Opens the code entry popup with the current code. Its callback copies
                        // the controller's code back into the label.
                        MultiPlayInputSecretCodeView.CreateInstance(gameObject, () =>
                        {
                            this.GetChildComponent<UILabel>(Controls.LabelMultiSecretCodeInputField).text = MultiPlayController.Instance.SecretCode;
                        }, null, true, MultiPlayController.Instance.SecretCode);
                    }).AddTo(this);
                   

                    this.GetChildComponent<UIButton>(Controls.BtnSecretCode).OnClickAsObservable()
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                        {
                            // Resets UrlSchemeManager before raising OnClickMulti.
                            Singleton<UrlSchemeManager>.Instance.Reset();
                            OnClickMulti();
                        })
                        .AddTo(this);

                    this.GetChildComponent<UIButton>(Controls.BtnLine).OnClickAsObservable()
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                        {
                            // After confirmation, calls OpenLine with the quest name and the stage
                            // name and key kept by SetData.
                            MultiPlayController.Instance.ShowOpenLineConfirmPopup(() =>
                            {
                                MultiPlayController.Instance.OpenLine(questState.name, stageState.name, stageState.key);
                            });
                        })
                        .AddTo(this);
                }
                else
                {
                    this.GetChildComponent<UIButton>(Controls.BtnPreparation).OnClickAsObservable()
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                        {
                            OnClickPreparation();
                        })
                        .AddTo(this);
                }
            }
        }

        /// <summary>
        /// If the quest end time, fetch time plus time left, has already passed when the fade-in
        /// finishes, it stops both countdowns and raises OnQuestTimeEnd. SetData must have run
        /// first, since questState is read here.
        /// </summary>
        public override void AfterFadeIn()
        {
            var timelimit = dataGetTime + questState.time_left;
            if (DateTimeUtil.UnixNow > timelimit)
            {
                StopCountDown();
                OnQuestTimeEnd();
            }
        }

        /// <summary>
        /// Shows the displayed deck's total HP, or 0 while no deck has been displayed yet.
        /// </summary>
        void ChangeTotalHp()
        {
            var totalHitPoint = DisplayDeckIndex != -1 ?
                deckViewList[DisplayDeckIndex].TotalHitPoint : 0;
            this.GetChildComponent<UILabel>(Controls.TotalHpLabel).text = totalHitPoint.ToString();
        }
	}
}
