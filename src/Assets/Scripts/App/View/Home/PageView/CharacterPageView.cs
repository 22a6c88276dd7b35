/*
 * Shows a synthesis-boost balloon on the character page's top panel, driven by either beginner
 * boost info or a boost event with a countdown. SetData must run before the component is enabled,
 * because OnEnable reads the balloon, label and info objects it stores. OnEnable decides whether
 * the balloon is visible, replays a short scale-in animation, starts the countdown only when the
 * event alone is active, and subscribes to the page fade-out stream. OnDisable undoes all of this:
 * it hides the balloon, stops the timer, disposes the subscription and clears the countdown flag,
 * so the next enable starts from scratch.
 */
using System;
using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using MonsumConsts = App.Consts.Constants;
using App.Data.Cache;
using App.Localize;
using App.Common;
using App.Define;

namespace App.View.Home.PageView
{
    /// <summary>
    /// キャラページView
    /// </summary>
    internal sealed class CharacterPageView : PageViewBase
    {
        /// <summary>
        /// コントロール
        /// </summary>
        private enum Controls
        {
            /// <summary>
            /// 上部UIパネル
            /// </summary>
            [StringValue("UITopPanel")]
            UITopPanel,

            /// <summary>
            /// 合成強化吹き出し
            /// </summary>
            [StringValue("UITopPanel/SynthesisBoostBalloon")]
            SynthesisBoostBalloon,

            /// <summary>
            /// 合成強化吹き出しメッセージ
            /// </summary>
            [StringValue("UITopPanel/SynthesisBoostBalloon/Message")]
            LabelSynthesisBoostBalloonMessage,

            /// <summary>
            /// 合成強化吹き出し残り時間
            /// </summary>
            [StringValue("UITopPanel/SynthesisBoostBalloon/RemainTime")]
            LabelSynthesisBoostBalloonRemainTime,
        }

        /// <summary>
        /// 吹き出しをアニメーション表示する時間
        /// </summary>
        private const float BalloonAnimationSec = 0.1f;

        /// <summary>
        /// 合成強化大会吹き出しUI
        /// </summary>
        private GameObject balloonGO;
        /// <summary>
        /// 合成強化大会残り時間ラベル
        /// </summary>
        private UILabel remainTimeLabel;
        /// <summary>
        /// 初心者合成強化情報(404も含める)
        /// </summary>
        private BeginnerBoostInfo beginnerBoostInfo;
        /// <summary>
        /// 合成強化イベント情報(404も含める)
        /// </summary>
        private ExpLeverageEventInfo eventInfo;
        /// <summary>
        /// カウントダウン中かどうか
        /// </summary>
        private bool isStartCountdown;
        /// <summary>
        /// タイマー
        /// </summary>
        private CountDownTimer countDownTimer;

        /// <summary>
        /// ページのフェードアウトを通知するオブザーバー
        /// </summary>
        private IObservable<bool> fadeOutObserver;
        /// <summary>
        /// フェードアウト監視用
        /// </summary>
        private IDisposable fadeOutWatcher;

        /// <summary>
        /// Moves the whole top panel hierarchy onto the UITop layer so the balloon draws in top
        /// mode, then caches the balloon, the remaining-time label and the three inputs for
        /// OnEnable.
        /// </summary>
        internal void SetData(
            BeginnerBoostInfo beginnerBoostInfo,
            ExpLeverageEventInfo eventInfo,
            IObservable<bool> fadeOutObserver)
        {
            //UITopパネルを上げる（吹き出しはTopモードとする）
            this.FindChildGO(Controls.UITopPanel).SetLayerRecursive(LayerMask.NameToLayer(Layers.UITop.StringValue()));

            //吹き出しと各種ラベルを取得
            balloonGO = this.FindChildGO(Controls.SynthesisBoostBalloon);
            // Kept hidden until OnEnable has checked the boost state, so no stale balloon flashes
            // on screen.
            balloonGO.SetActive(false);
            this.remainTimeLabel = this.GetChildComponent<UILabel>(Controls.LabelSynthesisBoostBalloonRemainTime);

            this.beginnerBoostInfo = beginnerBoostInfo;
            this.eventInfo = eventInfo;
            this.fadeOutObserver = fadeOutObserver;
        }

        private void OnEnable()
        {
            //最優先さ初心者合成強化
            if (this.beginnerBoostInfo.IsBeginnerBoostActive)
            {
                // The beginner boost branch puts a max-rank message in the label instead of a
                // time, and it never starts the countdown, because the countdown condition below
                // requires the beginner boost to be inactive.
                this.remainTimeLabel.text = MonsumLocalization.GetWithFormat(LocalizationKey.synthesis_exp_up_beginner_boost_remain_rank, this.beginnerBoostInfo.max_rank);
                // 初心者合成強化があるときはイベントだけ出ることはない
                this.balloonGO.SetActive(MonsumCache.IsTutorialCompleted);
            }
            else if (this.eventInfo.IsActive)
            {
                // In either active branch the balloon appears only once the tutorial is complete;
                // otherwise it stays hidden even while a boost is running.
                this.balloonGO.SetActive(MonsumCache.IsTutorialCompleted);
            }
            else
            {
                this.balloonGO.SetActive(false);
            }

            // Read after the branches above, so the animation plays only when one of them actually
            // turned the balloon on.
            bool isSynthesisBoostBalloonActive = this.balloonGO.activeSelf;
            if (isSynthesisBoostBalloonActive)
            {
                // フェードインアニメーションを再生しなおす
                // よく分からないけど、2回言っておけば1回は効いた。
                System.Action<object> onCompleteHolder = delegate(object x)
                {
                    // Forces the final scale to exactly one and refreshes the widget, so the
                    // balloon ends at full size even if the last tween step stopped short of one.
                    balloonGO.transform.localScale = Vector3.one;
                    balloonGO.RefreshSelf();
                };
                // Tweens the scale linearly from zero to one over BalloonAnimationSec (0.1 s),
                // writing each interpolated Vector3 straight into localScale.
                iTweenWrapper.iTweenValueTo(balloonGO, Vector3.zero, Vector3.one, BalloonAnimationSec, delegate(object x)
                {
                    balloonGO.transform.localScale = (Vector3)x;
                }, null, onCompleteHolder, iTween.LoopType.none, iTween.EaseType.linear);
            }

            //初心者合成強化がなく、合成強化大会がアクティブな場合
            if (!this.isStartCountdown && !this.beginnerBoostInfo.IsBeginnerBoostActive && this.eventInfo.IsActive)
            {
                // Set before the timer starts, so a second OnEnable without an OnDisable between
                // them cannot start a second countdown.
                this.isStartCountdown = true;
                // The timer instance is created once and reused on later enables.
                if (countDownTimer == null)
                {
                    countDownTimer = new CountDownTimer();
                }
                // Counts down to the event end time; each tick rewrites the label as prefix plus
                // remaining time, and when the countdown finishes the balloon is hidden.
                countDownTimer.StartCountDown(
                    this,
                    eventInfo.EndTime,
                    delegate(TimeSpan ticks)
                    {
                        this.remainTimeLabel.text = MonsumLocalization.Get(LocalizationKey.synthesis_exp_up_remain_time_prefix) + MonsumLocalization.GetCountDownStr(ticks);
                    },
                    delegate()
                    {
                        this.balloonGO.SetActive(false);
                    });
            }

            //フェードアウトの監視
            if (this.fadeOutWatcher == null)
            {
                // Subscribes only while the field is null, reacts only to true values, and ends
                // when the component is disabled. The first true disposes the subscription and
                // hides the balloon, so later fade signals are ignored.
                this.fadeOutWatcher = this.fadeOutObserver
                    .TakeUntilDisable(this)
                    .Where(x => x == true)
                    .Subscribe(_ =>
                    {
                        //UIを非表示にして、以後の監視は無効にする
                        fadeOutWatcher.Dispose();
                        balloonGO.SetActive(false);
                    })
                    .AddTo(this);
            }
        }

        //フェードアウト等でオブジェクトが隠れたり、削除されたときUIを元に戻すこと
        private void OnDisable()
        {
            // The balloon is hidden on every disable, so OnEnable always makes the visibility
            // decision fresh.
            this.balloonGO.SetActive(false);
            //ページが変わる際のタイマー無効化
            if (countDownTimer != null)
            {
                // Stops the tick and finish callbacks so they cannot touch the label or balloon
                // while the page is away.
                countDownTimer.StopCountDown();
            }

            if (this.fadeOutWatcher != null)
            {
                // Disposing and nulling the field lets the next OnEnable subscribe again.
                fadeOutWatcher.Dispose();
                this.fadeOutWatcher = null;
            }

            // Cleared so the next OnEnable can start the countdown again.
            this.isStartCountdown = false;
        }
    }
}
