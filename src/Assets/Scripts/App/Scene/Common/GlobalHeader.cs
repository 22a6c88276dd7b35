/*
 * Displays the player's header: name, rank, experience bar, stamina with a live recovery
 * countdown, stone balances, a news badge, a beginner icon and a scrolling information ticker.
 * SetData stores its arguments and fills every label from them, and Refresh replays the stored
 * values. The stamina countdown reschedules itself each time it finishes. The ticker works the
 * same way: each finished scroll stops and restarts it, which moves it to the next message. The
 * news-related count setters mirror each value into the shared NewsPopupView and then recompute
 * the badge. Button subscriptions are made in OnEnable and tied to this component's lifetime.
 */
using System;
using System.Linq;
using UnityEngine;
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Manager;
using App.Util;
using App.View.Common;
using App.View.Window;
using UniRx;

namespace App.Scene.Common
{
    internal sealed class GlobalHeader : MonoBehaviour
    {
        /// <summary>
        /// Each member carries the child path, relative to this object, of the widget it names.
        /// </summary>
        private enum Controls
        {
            [StringValue("BtnPanel/BtnChargeStone")]
            BtnChargeStone,
            [StringValue("BtnPanel/BtnNews")]
            BtnNews,
            [StringValue("BtnPanel/BtnNews/_Badge")]
            BtnNewsBadge,
            [StringValue("StaminaHealTime")]
            StaminaHealTimeContainer,
            [StringValue("StaminaHealTime/Label")]
            StaminaHealTimeLabel,
            [StringValue("Stamina")]
            StaminaContainer,
            [StringValue("Stamina/LabelCurrent")]
            StaminaLabelCurrent,
            [StringValue("Stamina/LabelMax")]
            StaminaLabelMax,
            [StringValue("ExpRemain")]
            ExpRemain,
            [StringValue("ExpRemain/Label")]
            ExpRemainLabel,
            [StringValue("Exp")]
            ExpContainer,
            [StringValue("PlayerName/Label")]
            PlayerNameLabel,
            [StringValue("Rank/Label")]
            RankLabel,
            [StringValue("ChargeStone/Label")]
            ChargeStoneLabel,
            [StringValue("FreeStone/Label")]
            FreeStoneLabel,
            [StringValue("Information")]
            InformationScrollView,
            [StringValue("Information/Label")]
            InformationLabel,
            [StringValue("Title")]
            TitleContainer,
            [StringValue("Title/Label")]
            TitleLabel,
            [StringValue("IconBeginner")]
            IconBeginner,
        };

        private long _oshiraseLastUpdateTimes;
        private int _giftNum;
        private int _missionRewardReceivableCount;
        private int _friendRequestOshiraseNum;
        private int _friendApproveOshiraseNum;
        /// <summary>
        /// Single timer reused for stamina recovery; StartStaminaCountDown stops it before starting
        /// again so only one countdown runs at a time.
        /// </summary>
        private CountDownTimer countDownTimer = new CountDownTimer();
        /// <summary>
        /// Non-null while a ticker cycle is scheduled or running; StartScrollInformation refuses to
        /// start a second cycle while it is set.
        /// </summary>
        private IDisposable scrollInformation;
        /// <summary>
        /// Messages currently cycling in the ticker, compared against the freshly filtered list on
        /// every restart to decide whether to reset the index.
        /// </summary>
        private HomeInformationMessage[] informationMessages = new HomeInformationMessage[0];
        private int displayIndex;
        /// <summary>
        /// Becomes true only once a ticker message has been shown, so OnEnable does not start a
        /// second cycle after the first one is under way.
        /// </summary>
        private bool isStarted;
        /// <summary>
        /// Captured once in OnEnable while still zero; every scroll starts from this position and
        /// returns to it.
        /// </summary>
        private Vector3 infoLabelStartPosition = Vector3.zero;
        /// <summary>
        /// Beginner-icon click subscription, replaced each time InitBeginnerBoostButton runs.
        /// </summary>
        private IDisposable beginnerButton;
        /// <summary>
        /// Arguments of the last accepted SetData call, kept so Refresh can redraw without new
        /// data.
        /// </summary>
        private DateTime lastCacheTime;
        private HeaderInfo headerInfo;
        private GameConfig gameConfig;

        /// <summary>
        /// An empty or null title hides the whole title container instead of showing a blank label.
        /// </summary>
        internal string HeaderTitle
        {
            set
            {
                this.FindChildGO(Controls.TitleContainer).SetActive(!string.IsNullOrEmpty(value));
                this.GetChildComponent<UILabel>(Controls.TitleLabel).text = value;
            }
        }

        internal int ChargeStone
        {
            set { this.GetChildComponent<UILabel>(Controls.ChargeStoneLabel).text = value.ToString("#,0"); }
        }

        internal int FreeStone
        {
            set { this.GetChildComponent<UILabel>(Controls.FreeStoneLabel).text = value.ToString("#,0"); }
        }

        /// <summary>
        /// This setter and the gift and mission setters below push the value into NewsPopupView and
        /// then recompute the badge from all counters.
        /// </summary>
        internal long OshiraseLastUpdateTimes
        {
            private get { return this._oshiraseLastUpdateTimes; }
            set
            {
                this._oshiraseLastUpdateTimes = value;
                NewsPopupView.Instance.OshiraseLastUpdateTime = value;
                this.ReloadNewsBadgeVisibility();
            }
        }

        internal int GiftNum
        {
            private get { return this._giftNum; }
            set
            {
                this._giftNum = value;
                NewsPopupView.Instance.GiftNum = value;
                this.ReloadNewsBadgeVisibility();
            }
        }

        internal int MissionRewardRecievableCount
        {
            private get { return this._missionRewardReceivableCount; }
            set
            {
                this._missionRewardReceivableCount = value;
                NewsPopupView.Instance.MissionRewardRecievableCount = value;
                this.ReloadNewsBadgeVisibility();
            }
        }

        /// <summary>
        /// The friend counters are not pushed here; ReloadNewsBadgeVisibility hands both of them to
        /// the popup together.
        /// </summary>
        internal int FriendRequestOshiraseNum
        {
            get { return this._friendRequestOshiraseNum; }
            set
            {
                this._friendRequestOshiraseNum = value;
                this.ReloadNewsBadgeVisibility();
            }
        }

        internal int FriendApproveOshiraseNum
        {
            get { return this._friendApproveOshiraseNum; }
            set
            {
                this._friendApproveOshiraseNum = value;
                this.ReloadNewsBadgeVisibility();
            }
        }

        internal Action OnClickChargeStone { get; set; }

        internal Action OnClickGift { get; set; }

        internal Action OnClickMission { get; set; }

        internal Action OnClickFriend { get; set; }

        internal Action<string> NewsWebViewCall { get; set; }

        internal Action OnClickIconBeginner { get; set; }

        /// <summary>
        /// True grays the button out and blocks taps; NewsButtonEnabled below uses the opposite
        /// sense.
        /// </summary>
        internal bool IsDisableBtnChargeStone
        {
            set
            {
                var btn = this.GetChildComponent<MonsumButton>(Controls.BtnChargeStone);
                btn.SetGrayOut(value);
                btn.InteractionEnabled = !value;
            }
        }

        internal bool NewsButtonEnabled
        {
            set
            {
                var btn = this.GetChildComponent<MonsumButton>(Controls.BtnNews);
                btn.SetGrayOut(!value);
                btn.InteractionEnabled = value;
            }
        }

        private bool NewsBadgeVisibility
        {
            set { this.FindChildGO(Controls.BtnNewsBadge).SetActive(value); }
        }

        /// <summary>
        /// The click subscription is rebuilt after the visibility change, because
        /// InitBeginnerBoostButton binds the icon only while it is active.
        /// </summary>
        internal bool IsBeginnerBoost
        {
            set
            {
                this.FindChildGO(Controls.IconBeginner).SetActive(value);
                InitBeginnerBoostButton();
            }
        }

        /// <summary>
        /// Stores the arguments for Refresh, then redraws name, rank, experience, stamina and
        /// stones from them.
        /// </summary>
        internal void SetData(DateTime lastCacheTime, HeaderInfo headerInfo, GameConfig gameConfig)
        {
            // A null headerInfo leaves both the display and the stored values unchanged, so a
            // Refresh before any valid SetData does nothing.
            if (headerInfo == null)
            {
                return;
            }
            this.lastCacheTime = lastCacheTime;
            this.headerInfo = headerInfo;
            this.gameConfig = gameConfig;

            this.GetChildComponent<UILabel>(Controls.PlayerNameLabel).text = headerInfo.nickname;
            this.GetChildComponent<UILabel>(Controls.RankLabel).text = headerInfo.rank.ToString();

            var exp = this.GetChildComponent<UISlider>(Controls.ExpContainer);
            // At the configured maximum rank, the remaining-experience label is hidden and the bar
            // is drawn full.
            if (headerInfo.rank == MonsumCache.StaticData.game_config.max_rank)
            {
                this.FindChildGO(Controls.ExpRemain).SetActive(false);
                exp.value = 1f;
            }
            else
            {
                this.FindChildGO(Controls.ExpRemain).SetActive(true);
                this.GetChildComponent<UILabel>(Controls.ExpRemainLabel).text =
                    (headerInfo.exp_end - headerInfo.exp_current).ToString("#,0");
                // Progress within the current rank: with exp_begin 100, exp_end 300 and
                // exp_current 150, the bar is 50/200 = 0.25 and the label reads 150 remaining.
                exp.value = (float) (headerInfo.exp_current - headerInfo.exp_begin) /
                            (float) (headerInfo.exp_end - headerInfo.exp_begin);
            }
            // Also restarts the countdown timer, so every SetData or Refresh recomputes stamina
            // from lastCacheTime.
            this.StartStaminaCountDown(lastCacheTime, headerInfo, gameConfig);
            this.FreeStone = gameConfig.FreeStone.Amount;
            this.ChargeStone = gameConfig.ChargeStone.Amount;
        }

        internal void Refresh()
        {
            this.SetData(this.lastCacheTime, this.headerInfo, this.gameConfig);
        }

        /// <summary>
        /// Shows one ticker message, waits two seconds, scrolls it left at a constant speed, and on
        /// completion restarts itself to show the next message.
        /// </summary>
        private void StartScrollInformation()
        {
            // Skips starting while a cycle is already scheduled or while the static or dynamic
            // cache is not loaded.
            if (this.scrollInformation != null || MonsumCache.StaticData == null || MonsumCache.DynamicData == null)
            {
                return;
            }
            
            var userRank = MonsumCache.DynamicData.header_info.rank;
            var now = DateTimeUtil.UnixNow;
            // Keeps messages whose rank range includes the player's rank and whose time window
            // contains now; a message with both times zero is always shown.
            var currentData = MonsumCache.StaticData.home_information_messages.Where(x =>
                x.min_user_rank <= userRank && userRank <= x.max_user_rank)
                .Where(x => x.start_time <= now && now <= x.end_time || (x.start_time == 0 && x.end_time == 0))
                .ToArray();

            // With nothing to show, the ticker stops and isStarted stays false, so a later
            // OnEnable tries again.
            if (currentData.IsEmpty())
            {
                return;
            }
            // Symmetric difference between the new list and the one on display; it is empty only
            // when both lists hold the same messages under Except's comparison.
            var newData =
                (currentData.Except(this.informationMessages)).Concat(this.informationMessages.Except(currentData))
                    .ToArray();
            // A changed list, or the first run, restarts from the first message; otherwise the
            // index advances and wraps, e.g. with 3 messages index 2 goes back to 0.
            if (newData.Count() > 0 || this.informationMessages.IsEmpty())
            {
                this.displayIndex = 0;
                this.informationMessages = currentData;
            }
            else
            {
                this.displayIndex = this.displayIndex >= (this.informationMessages.Count() - 1)
                    ? 0
                    : this.displayIndex + 1;
            }
            var infoLabel = this.GetChildComponent<UILabel>(Controls.InformationLabel);
            infoLabel.text = this.informationMessages[this.displayIndex].message;
            // Resets the label to its start position in case a previous tween left it elsewhere.
            infoLabel.transform.localPosition = this.infoLabelStartPosition;

            this.isStarted = true;
            this.scrollInformation = Observable.Return(Unit.Default).Delay(TimeSpan.FromSeconds(2))
                .Subscribe(_ =>
                {
                    var scrollTween = infoLabel.GetOrAddComponent<TweenPosition>();
                    scrollTween.from = this.infoLabelStartPosition;
                    // The end position puts the label's right edge at x = 0: with start x 300 and
                    // width 500, the label moves from 300 to -200.
                    scrollTween.to = new Vector3(-(infoLabel.width - this.infoLabelStartPosition.x),
                        this.infoLabelStartPosition.y);
                    // Keeps the speed at 80 units per second; the 500-unit example above takes
                    // 6.25 seconds.
                    scrollTween.duration = (scrollTween.from.x - scrollTween.to.x)/80;
                    iTweenWrapper.Play(scrollTween, false, () =>
                    {
                        // Reversing with zero duration snaps the label back to its start position
                        // before the next cycle.
                        scrollTween.duration = 0;
                        scrollTween.PlayReverse();
                        // Stopping clears scrollInformation first, otherwise the restart below
                        // would hit the already-running guard and return.
                        this.StopScrollInformation();
                        this.StartScrollInformation();
                    });
                })
                .AddTo(this);
        }

        /// <summary>
        /// The first four callbacks each hide the popup before running the gift, web-view, mission
        /// or friend action; the last passes the popup to onComplete when given.
        /// </summary>
        internal void ShowNewsPopup(Action<NewsPopupView> onComplete = null)
        {
            NewsPopupView.Instance.ShowPopup(
                () => NewsPopupView.Instance.HidePopup(() => this.OnClickGift()),
                () => NewsPopupView.Instance.HidePopup(() => this.ShowNewsWebView()),
                () => NewsPopupView.Instance.HidePopup(() => this.OnClickMission()),
                () => NewsPopupView.Instance.HidePopup(() => this.OnClickFriend()),
                () =>
                {
                    if (onComplete != null)
                    {
                        onComplete(NewsPopupView.Instance);
                    }
                });
        }

        internal void HideNewsPopup(Action onComplete)
        {
            NewsPopupView.Instance.HidePopup(onComplete);
        }

        /// <summary>
        /// Uses the server's current_stamina rather than the recalculated value and needs a prior
        /// SetData, because it reads the stored headerInfo.
        /// </summary>
        internal void ShowMaxStaminaEffectIfNeed()
        {
            if (this.headerInfo.current_stamina < this.headerInfo.max_stamina)
            {
                return;
            }
            // Despite the variable name, the effect targets the current-stamina label, not the
            // whole stamina container.
            var staminaContainer = this.FindChildGO(Controls.StaminaLabelCurrent);
            iTween.PunchScale(staminaContainer, new Vector3(1.2f, 1.2f, 1.2f), 3f);
            iTween.ShakePosition(staminaContainer, new Vector3(0.005f, 0.005f, 0.005f), 3);
        }

        /// <summary>
        /// Calculates the stamina recovered since lastCacheTime, draws the bar and labels, and,
        /// while below maximum, counts down to the next recovery.
        /// </summary>
        private void StartStaminaCountDown(DateTime lastCacheTime, HeaderInfo headerInfo, GameConfig gameConfig)
        {
            // Prevents an earlier countdown from firing and starting a second chain.
            this.countDownTimer.StopCountDown();
            var now = DateTimeUtil.UnixNow;
            var healEndTime = DateTimeUtil.GetUnixTime(lastCacheTime) + headerInfo.recovery_time_left_stamina;
            var stamina = headerInfo.current_stamina;
            // Applies each recovery already due: with 60 s left at cache time, now 400 s later,
            // interval 300 and 1 per step, stamina 5 of 10 becomes 7, and the next heal is due 660
            // s after cache time.
            while (stamina < headerInfo.max_stamina && now >= healEndTime)
            {
                healEndTime += gameConfig.stamina_recovery_interval;
                stamina += gameConfig.stamina_recovery_num;
            }
            var staminaBar = this.GetChildComponent<UISlider>(Controls.StaminaContainer);
            staminaBar.value = (float) stamina/headerInfo.max_stamina;
            var maxFormat = "{000}";
            var format = "{000}";
            // The loop never pushes stamina past the maximum unless a step overshoots it; a value
            // already above maximum is shown with NGUI yellow color markup.
            if (stamina > headerInfo.max_stamina)
            {
                format = "[ffff00]{000}[-]";
            }
            this.GetChildComponent<UILabel>(Controls.StaminaLabelCurrent).text = string.Format(format, stamina);
            this.GetChildComponent<UILabel>(Controls.StaminaLabelMax).text = "/" + string.Format(maxFormat, headerInfo.max_stamina);
            var healTimeContainer = this.FindChildGO(Controls.StaminaHealTimeContainer);
            healTimeContainer.SetActive((stamina < headerInfo.max_stamina));
            // Writes the recalculated value back into the shared dynamic cache so other readers
            // see the same stamina.
            MonsumCache.DynamicData.header_info.CalculatedStamina = stamina;
            if (stamina >= headerInfo.max_stamina)
            {
                return;
            }
            var labelStaminaHealTime = this.GetChildComponent<UILabel>(Controls.StaminaHealTimeLabel);
            // Shows minutes and seconds until the next heal; on completion the method runs again
            // with the original cache time, so the loop applies the recovery just reached.
            countDownTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(healEndTime), ticks =>
            {
                labelStaminaHealTime.text = string.Format("{0:00}:{1:00}", ticks.Minutes, ticks.Seconds);
            }, () =>
            {
                this.StartStaminaCountDown(lastCacheTime, headerInfo, gameConfig);
            });
        }

        /// <summary>
        /// Cancels a pending delayed start and stops any tween that is scrolling the label.
        /// </summary>
        private void StopScrollInformation()
        {
            if (this.scrollInformation != null)
            {
                this.scrollInformation.Dispose();
                this.scrollInformation = null;
            }
            iTweenWrapper.Stop(this.FindChildGO(Controls.InformationLabel));
        }

        internal void ShowNewsWebView(Action onClose = null)
        {
            PopupManager.Instance.ShowNewsWebView(
                message => { this.NewsWebViewCall(message); }, onClose);
            // Redraws the header immediately after opening the web view, using the stored data.
            this.Refresh();
        }

        private void ReloadNewsBadgeVisibility()
        {
            NewsPopupView.Instance.SetFriendOshiraseNum(this.FriendRequestOshiraseNum, this.FriendApproveOshiraseNum);
            // The badge is shown when any gift, mission or friend count is positive, or when news
            // was updated after the player last opened it.
            this.NewsBadgeVisibility = GiftNum + MissionRewardRecievableCount + FriendRequestOshiraseNum + FriendApproveOshiraseNum > 0 || this.OshiraseLastUpdateTimes > MonsumCache.OshiraseLastOpenTime;
        }

        /// <summary>
        /// Runs on every enable, so the button subscriptions are created again each time the header
        /// is shown.
        /// </summary>
        private void OnEnable()
        {
            // Zero means the start position has not been captured yet; taking it only once keeps a
            // mid-scroll position from being stored.
            if (this.infoLabelStartPosition == Vector3.zero)
            {
                this.infoLabelStartPosition = this.FindChildGO(Controls.InformationLabel).transform.localPosition; 
            }

            this.GetChildComponent<UIButton>(Controls.BtnChargeStone)
                .OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1)
                .Subscribe(_ => this.OnClickChargeStone())
                .AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnNews)
                .OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1)
                .Subscribe(_ => this.ShowNewsPopup())
                .AddTo(this);
            
            
            // Starts the ticker only if no message has been shown yet; once a cycle is running, it
            // keeps rescheduling itself.
            if (!this.isStarted)
            {
                this.StartScrollInformation();
            }
            InitBeginnerBoostButton();
        }

        private void InitBeginnerBoostButton()
        {
            // Disposes the old subscription so repeated calls do not stack handlers on the icon.
            if (this.beginnerButton != null)
            {
                this.beginnerButton.Dispose();
            }
            var btn = this.GetChildComponent<MonsumButton>(Controls.IconBeginner);
            // Binds the click only when the icon is active; an inactive icon gets no subscription
            // until this runs again.
            if (btn.gameObject.activeSelf)
            {
                this.beginnerButton = btn.OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1)
                    .Subscribe(_ => this.OnClickIconBeginner()).AddTo(this);
            }
        }
    }
}
