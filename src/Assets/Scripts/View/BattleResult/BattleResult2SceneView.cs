/*
 * Shows a single-player battle result: stage name, earned exp, a rank gauge animated through each
 * RankupInfo entry in turn, and then treasure boxes that open one after another. The caller sets
 * the public properties before the fade. BeforeFadeIn paints the first entry's pre-battle values,
 * and AfterFadeIn starts the exp animation. Each finished entry writes its post-battle values into
 * MonsumCache.DynamicData and fires OnRankUp; on a rank change it also shows a rank-up popup
 * before moving on. Taps skip whichever phase is running, and once everything has finished a tap
 * shows the event item and event point popups before calling OnClickNext.
 */
namespace App.View.BattleResult
{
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
    using App.View.Common;
    using App.View.Window;
    using UniRx;
    using UnityEngine;

    public sealed class BattleResult2SceneView : MonsumSceneViewBase
    {
        // ========================================
        //		Constant
        // ========================================
        private enum Controls
        {
            [StringValue("Container/StageName/Label")]
            StageNameLabel,
            [StringValue("Container/RankupInfo/Exp/Label")]
            ExpLabel,
            [StringValue("Container/RankupInfo/Rank")]
            RankLabel,
            [StringValue("Container/RankupInfo/Gauge")]
            ExpGauge,
            [StringValue("Container/RankupInfo/NextTitle")]
            NextExpTitleLabel,
            [StringValue("Container/RankupInfo/Next")]
            NextExpLabel,
            [StringValue("Container/Reward")]
            RewardContainer,
            [StringValue("Container/Reward/Scroll")]
            RewardScroll,
            [StringValue("Container/Reward/Scroll/Table")]
            RewardTable,
        }

        // ========================================
        //		Private Property
        // ========================================
        private List<TreasureBoxView> animateBoxList = new List<TreasureBoxView>();
        /// <summary>
        /// Index in RankupInfos of the entry being shown or animated. It is advanced only when an
        /// entry's exp animation completes, and once it reaches the array length the exp phase is
        /// over.
        /// </summary>
        private int rankupInfoIndex;
        /// <summary>
        /// True only while a gauge tween runs, so that a tap knows it can stop the tween and jump
        /// to the entry's end.
        /// </summary>
        private bool isExpAnimate;
        /// <summary>
        /// Set once nothing is left to animate; after that a tap moves on to the event popups
        /// instead of skipping.
        /// </summary>
        private bool isEndAnimate;

        /// <summary>
        /// Subscription to the chained box animations. A non-null value means the box phase has
        /// begun and can be skipped by disposing it.
        /// </summary>
        private IDisposable openAnimation;

        public override bool ShowHeader
        {
            get { return false; }
        }

        public override bool ShowFooter
        {
            get { return false; }
        }

        public override bool NeedRelayout
        {
            get { return true; }
        }

        public int RewardExp
        {
            set { this.GetChildComponent<UILabel>(Controls.ExpLabel).text = value.ToString(); }
        }

        public string StageName
        {
            set { this.GetChildComponent<UILabel>(Controls.StageNameLabel).text = value; }
        }

        /// <summary>
        /// Read in order through rankupInfoIndex. It must hold at least one entry before
        /// BeforeFadeIn, which reads element 0.
        /// </summary>
        public RankupInfo[] RankupInfos { private get; set; }

        public DropRewardItemInfo[] DropRewardItemInfos
        {
            set
            {
                var tableGO = this.FindChildGO(Controls.RewardTable);
                tableGO.transform.DestroyChildren();

                // Only entries of type drop get a box. Each box is named by its index after
                // filtering, padded to three digits ("000", "001", ...), so the alphabetic sort
                // set below keeps the boxes in this order.
                value.Where(x => x.DropRewardType == DropRewardType.drop)
                    .ForEachWithIndex((x, i) =>
                    {
                        var box = TreasureBoxView.CreateInstance(tableGO);
                        box.name = i.ToString("000");
                        box.SetData(x.RewardBoxColor, x.giftship_info, true);
                        // Boxes are kept for RunOpenAnimation and for skipping.
                        animateBoxList.Add(box);
                    });

                var table = tableGO.GetComponent<UITable>();
                table.sorting = UITable.Sorting.Alphabetic;
                table.Reposition();

                // Resets the scroll after the table has been repositioned, so the view starts at
                // the first box.
                this.GetChildComponent<UIScrollView>(Controls.RewardScroll).ResetPosition();
            }
        }

        public EventItemTokkouInfo EventItemInfo { private get; set; }

        public EventItemTokkouInfo EventPointInfo { private get; set; }

        public Action OnClickNext { private get; set; }

        public Action OnRankUp { get; set; }

        // ========================================
        //		Event Method
        // ========================================
        public override void OnEnableChanged(bool enable)
        {
            // TakeUntilDisable ends both subscriptions when the view is disabled, so each enable
            // attaches one fresh pair of handlers rather than stacking them.
            if (enable)
            {
                base.GetComponent<UIWidget>().OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ => OnTap())
                    .AddTo(this);

                // The reward container also takes clicks, so a tap over the boxes still advances
                // or skips.
                this.GetChildComponent<UIWidget>(Controls.RewardContainer)
                    .OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ => OnTap())
                    .AddTo(this);
            }
        }

        private void OnTap()
        {
            SoundManager.Instance.PlaySe(SEType.S0002Button);

            // The checks run in this order: finished, then gauge running, then boxes opening.
            // During a rank-up's 0.3 second wait and its popups none of them holds, so a tap there
            // only plays the sound.
            if (this.isEndAnimate)
            {
                ShowEventItemInfo();
            }
            else if (this.isExpAnimate)
            {
                // Stops the running tween, then finishes the current entry directly instead of
                // waiting for the tween to end.
                iTweenWrapper.Stop(gameObject);
                var info = RankupInfos[rankupInfoIndex];
                OnCompleteExpAnimation(info);
            }
            else if (this.openAnimation != null)
            {
                this.openAnimation.Dispose();
                // Every box is told to skip, because disposing the chain only stops the sequence.
                this.animateBoxList.ForEach(x => x.SkipAnimation());
                this.isEndAnimate = true;
            }
        }

        public override void BeforeFadeIn()
        {
            SetCurrentInfo();
        }

        public override void AfterFadeIn()
        {
            this.GetChildComponent<UIWidget>(Controls.RewardTable).ClearAnchors();

            RunExpAnimation();
        }

        // ========================================
        //		Private Method
        // ========================================
        private void SetCurrentInfo()
        {
            // Shows the current entry's before_rank and before_exp_current, the values from before
            // the battle.
            var info = RankupInfos[rankupInfoIndex];

            this.GetChildComponent<UILabel>(Controls.RankLabel).text = MonsumLocalization.Get(LocalizationKey.user_rank) + info.before_rank.ToString();
            SetExp(info, info.before_exp_current);
        }

        private void RunExpAnimation()
        {
            // Past the last entry the exp phase is over. With no boxes the screen is finished at
            // once; otherwise the boxes start opening.
            if (RankupInfos.Count() <= rankupInfoIndex)
            {
                if (this.animateBoxList.Count() == 0)
                {
                    this.isEndAnimate = true;
                }
                else
                {
                    RunOpenAnimation();
                }
                return;
            }

            // Repaints the rank label and gauge from this entry's before values so the tween
            // starts from them.
            SetCurrentInfo();

            var info = RankupInfos[rankupInfoIndex];
            // An entry whose exp did not change ends the exp phase here, without advancing
            // rankupInfoIndex or looking at later entries.
            if (info.before_exp_current == info.exp_current)
            {
                if (this.animateBoxList.Count() == 0)
                {
                    this.isEndAnimate = true;
                }
                else
                {
                    RunOpenAnimation();
                }
                return;
            }
            iTweenWrapper.Stop(gameObject);
            isExpAnimate = true;

            // The duration is twice the gauge distance covered: a gauge moving from 0.25 to 0.75
            // gives 1.0, and a full bar gives 2.0.
            var time = (CalcSliderValue(info, info.exp_current) - CalcSliderValue(info, info.before_exp_current)) * 2;

            SoundManager.Instance.PlaySe(SEType.S2000ExpUp);

            Action<object> onCompleted = v => OnCompleteExpAnimation(info);
            // Tweens the raw exp value linearly from before_exp_current to exp_current; each step
            // redraws the gauge and the remaining exp through SetExp.
            iTweenWrapper.iTweenValueTo(gameObject, info.before_exp_current, info.exp_current, time, v => SetExp(info, (float)v), onComplete: onCompleted, easeType: iTween.EaseType.linear);
        }

        /// <summary>
        /// Completes one entry, called either from the tween callback or from a tap, and then
        /// continues the chain.
        /// </summary>
        private void OnCompleteExpAnimation(RankupInfo rankupInfo)
        {
            isExpAnimate = false;
            // Snaps the display to the final value, which matters when a tap cut the tween short.
            SetExp(rankupInfo, rankupInfo.exp_current);
            rankupInfoIndex++;

            // Copies this entry's post-battle stamina, friend limit, rank and exp bounds into the
            // cached dynamic data and stamps LastCacheTime. OnRankUp then lets the owner react to
            // the new values; this runs for every entry, whether or not the rank changed.
            var info = MonsumCache.DynamicData;
            info.header_info.recovery_time_left_stamina = rankupInfo.recovery_time_left_stamina;
            info.max_friend = rankupInfo.max_friend;
            info.header_info.current_stamina = rankupInfo.current_stamina;
            info.header_info.max_stamina = rankupInfo.max_stamina;
            info.header_info.rank = rankupInfo.rank;
            info.header_info.exp_current = rankupInfo.exp_current;
            info.header_info.exp_begin = rankupInfo.exp_begin;
            info.header_info.exp_end = rankupInfo.exp_end;
            info.LastCacheTime = DateTime.Now;

            OnRankUp();

            // If the rank is unchanged, the next entry starts at once. Otherwise the code waits
            // 0.3 seconds, plays the rank-up jingle and shows the rank-up popup. Reaching the
            // configured max rank adds a notice popup, and the chain resumes only after that popup
            // is closed.
            if (rankupInfo.before_rank == rankupInfo.rank)
            {
                RunExpAnimation();
            }
            else
            {
                IDisposable wait = null;
                // First() makes the timer emit once, and AddTo also ties the subscription to the
                // view's lifetime.
                wait = Observable.Timer(TimeSpan.FromSeconds(0.3))
                    .First()
                    .Subscribe(_ =>
                    {
                        wait.Dispose();
                        SoundManager.Instance.PlayJingle(JingleType.J2000ResultRankup);
                        RankupPopupView.ShowPopup(rankupInfo, () =>
                        {
                            if (rankupInfo.rank == MonsumCache.StaticData.game_config.max_rank)
                            {
                                PopupManager.Instance.Show(
                                    LocalizationKey.info,
                                    LocalizationKey.note_rank_max,
                                    new PopupButtonInfo
                                    {
                                        ButtonBgType = PopupButtonBgType.BtnClose,
                                        TitleKey = LocalizationKey.btn_ok,
                                        OnClick = () => PopupManager.Instance.Close(() => RunExpAnimation())
                                    }
                                );
                            }
                            else
                            {
                                RunExpAnimation();
                            }
                        });
                    })
                    .AddTo(this);
            }
        }

        /// <summary>
        /// At max rank the next-exp title and value are hidden and the gauge is shown full.
        /// Otherwise the remaining exp and the gauge fill are computed from exp against the entry's
        /// exp_begin and exp_end.
        /// </summary>
        private void SetExp(RankupInfo info, float exp)
        {
            var nextLabel = this.GetChildComponent<UILabel>(Controls.NextExpLabel);
            var slider = this.GetChildComponent<UISlider>(Controls.ExpGauge);

            // 次ランクアップまでの経験値
            if (MonsumCache.StaticData.game_config.max_rank == info.rank)
            {
                this.FindChildGO(Controls.NextExpTitleLabel).SetActive(false);
                nextLabel.gameObject.SetActive(false);
                slider.value = 1;
            }
            else
            {
                this.FindChildGO(Controls.NextExpTitleLabel).SetActive(true);
                nextLabel.gameObject.SetActive(true);
                nextLabel.text = CalcNextExp(info, exp).ToString();

                // 経験値ゲージ
                slider.value = CalcSliderValue(info, exp);
            }
        }

        /// <summary>
        /// Gives the fraction of the current rank's span: with exp_begin 100, exp_end 300 and exp
        /// 150 the result is (150 - 100) / (300 - 100) = 0.25.
        /// </summary>
        private float CalcSliderValue(RankupInfo info, float exp)
        {
            return ((float)exp - (float)info.exp_begin) / ((float)info.exp_end - (float)info.exp_begin);
        }

        /// <summary>
        /// Gives the exp still needed, truncated to an int: with exp_end 300 and exp 150.6 the
        /// result is 149.
        /// </summary>
        private int CalcNextExp(RankupInfo info, float exp)
        {
            return (int)(info.exp_end - exp);
        }

        private void RunOpenAnimation()
        {
            // Builds one coroutine observable per box, in list order; the second argument is true
            // only for the last box.
            var operations = this.animateBoxList.Select(x => Observable.FromCoroutine<Unit>(y => x.AsyncOperationAnimate(y, animateBoxList.Last() == x)));

            // Concat runs the box coroutines one after another, and isEndAnimate is set when the
            // chain emits a value.
            this.openAnimation = operations
                .Concat()
                .TakeUntilDisable(this)
                .Subscribe(_ => this.isEndAnimate = true)
                .AddTo(this);
        }

        private void ShowEventItemInfo()
        {
            // The item popup is skipped when its info is null or has an empty item_key. When it is
            // shown, closing it leads on to the point popup.
            if (EventItemInfo == null || string.IsNullOrEmpty(EventItemInfo.item_key))
            {
                ShowEventPointInfo();
            }
            else
            {
                EventItemPopupView.ShowPopup(EventItemInfo, () =>
                {
                    ShowEventPointInfo();
                });
            }
        }

        private void ShowEventPointInfo()
        {
            // Uses the same null or empty item_key test. Either path ends in OnClickNext, directly
            // or when the popup closes.
            if (EventPointInfo == null || string.IsNullOrEmpty(EventPointInfo.item_key))
            {
                OnClickNext();
            }
            else
            {
                EventItemPopupView.ShowPopup(EventPointInfo, OnClickNext);
            }
        }
    }
}
