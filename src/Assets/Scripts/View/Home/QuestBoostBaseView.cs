/*
 * Home screen anchor that owns every quest boost balloon and decides which one is visible.
 * Assigning MyPageInfo creates one balloon per active boost, sorted by boost type, and appends a
 * guerrilla balloon when a guerrilla is in session. Each balloon gets an end timer that removes it
 * and restarts the display. When there is more than one balloon, a UniRx interval rotates them
 * every 7 seconds using the wrapping ChangeTextIndex. Shortly before the guerrilla ends, a notice
 * timer switches to a priority mode in which only the guerrilla balloon shows.
 */
namespace App.View.Home
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Api.DomainModel;
    using Api.EnumModel;
    using App.Common;
    using Define;
    using UniRx;
    using Util;

    internal sealed class QuestBoostBaseView : MonoBehaviour
    {
        /// <summary>
        /// Starts at -1 until MyPageInfo assignment sets it to 0, and is afterwards written only
        /// through the wrapping ChangeTextIndex setter.
        /// </summary>
        private int _changeTextnIndex = -1;
        private MyPage _myPageInfo;

        // ブーストクエストの表示用リスト
        private List<QuestBoostBalloonView> DisplayTextList = new List<QuestBoostBalloonView>();

        // 妖精（元チーム討伐）ブーストクエスト
        private QuestBoostBalloonView FairyBalloon;

        // 表示テキスト変更タイマー用
        private List<CountDownTimer> textCountDownTimerList = new List<CountDownTimer>();

        // 妖精（元チーム討伐）終了5分前か / ブーストクエスト表示切り替え中では擬似的に終了したことにする用
        private bool isGuerrillaEndBefore5M = false;

        // 妖精（元チーム討伐）開始時に告知をスタートする擬似的な開始時間用タイマー
        private CountDownTimer countDownGuerrillaNoticeStartTimer;

        // バルーン表示切り替え用
        private IDisposable changeTextShow;

        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewHome.StringValue() + typeof(QuestBoostBaseView).Name;

        /// <summary>
        /// Local position of the whole balloon group under its parent.
        /// </summary>
        private static readonly Vector3 balloonPosition = new Vector3(-40f, 75f, 0f);

        // ブーストテキスト変更タイマー
        private static readonly TimeSpan BoostTextChangeTimeSpan = TimeSpan.FromSeconds(7);

        private static GameObject _prefab = null;
        /// <summary>
        /// The prefab is loaded on first use and cached statically, and it is reloaded while the
        /// cached reference is null.
        /// </summary>
        private static GameObject Prefab
        {
            get
            {
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }

                return _prefab;
            }
        }

        internal MyPage MyPageInfo
        {
            get
            {
                return _myPageInfo;
            }
            // Called from CreateInstance. It builds the balloons, their end timers, the guerrilla
            // notice timer and the starting index, in that order.
            private set
            {
                _myPageInfo = value;

                // タイマーの停止
                this.textCountDownTimerList.ForEach(x => x.StopCountDown());
                this.textCountDownTimerList.Clear();

                // view生成
                value.active_quest_boost_infos.ForEach(x =>
                    {
                        var balloonView = QuestBoostBalloonView.CreateInstance(this.gameObject, x.QuestBoostType);
                        balloonView.QuestBoostInfo = x;
                        // Each balloon starts hidden, and its visibility is driven later by
                        // ShowBalloon and the rotation.
                        balloonView.gameObject.SetActive(false);
                        this.DisplayTextList.Add(balloonView);
                    });
                // Sorting uses the enum order of QuestBoostType, so the rotation starts from the
                // same type whatever order the boosts arrived in.
                this.DisplayTextList = this.DisplayTextList.OrderBy(x => x.QuestBoostInfo.QuestBoostType).ToList();

                // The guerrilla balloon is added after sorting, so it is the last entry.
                if (value.GuerrillaInSession)
                {
                    var fairy = new QuestBoostInfo();
                    fairy.boost_type = QuestBoostType.fairyGuerrilla.ToString();
                    fairy.time_left = value.guerrilla_quest_time_left;
                    this.FairyBalloon = QuestBoostBalloonView.CreateInstance(this.gameObject, QuestBoostType.fairyGuerrilla);
                    // DataGetTime is set before QuestBoostInfo because the balloon's setter
                    // computes its countdown end from it.
                    this.FairyBalloon.DataGetTime = value.DataGetTime;
                    this.FairyBalloon.QuestBoostInfo = fairy;
                    this.FairyBalloon.gameObject.SetActive(false);
                    this.DisplayTextList.Add(this.FairyBalloon);

                    this.countDownGuerrillaNoticeStartTimer = new CountDownTimer();

                    // The notice fires 360 units before the guerrilla end. For example,
                    // DataGetTime 1000 and time_left 900 give an end of 1900 and a notice at 1540.
                    long t = value.DataGetTime + value.guerrilla_quest_time_left - 360;
                    if ((value.DataGetTime + value.guerrilla_quest_time_left) - t < 360)
                    {
                        t = 0;
                    }
                    this.countDownGuerrillaNoticeStartTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(t), (TimeSpan ticks) => { }, () =>
                        {
                            // At the notice, the balloon at ChangeTextIndex is hidden and the
                            // guerrilla balloon shown. After its scale-in, the warning is applied,
                            // priority mode is entered and OnEnable re-runs ShowBalloon, which
                            // stops the rotation.
                            this.DisplayTextList[ChangeTextIndex].gameObject.SetActive(false);
                            this.FairyBalloon.gameObject.SetActive(true);
                            this.FairyBalloon.Show(() =>
                                {
                                    this.FairyBalloon.DisplayRemainTime();
                                    this.isGuerrillaEndBefore5M = true;
                                    this.OnEnable();
                                });
                        });
                }

                this.textCountDownTimerList.Clear();
                this.DisplayTextList.ForEach(x =>
                    {
                        var timer = new CountDownTimer();
                        this.textCountDownTimerList.Add(timer);
                        // Every balloon gets an end timer at DataGetTime plus time_left. For
                        // non-guerrilla balloons, this is the only place DataGetTime is applied.
                        long date = value.DataGetTime + x.QuestBoostInfo.time_left;

                        timer.StartCountDown(
                            this,
                            DateTimeUtil.CreateDateTime(date),
                            (TimeSpan ticks) =>
                                {
                                },
                            () =>
                                {
                                    // On expiry, the timer and the balloon leave their lists, and
                                    // expiry of the guerrilla balloon also ends priority mode. The
                                    // index then resets and OnEnable restarts the display with the
                                    // balloons that remain.
                                    timer.StopCountDown();
                                    this.textCountDownTimerList.Remove(timer);
                                    // ブーストクエストが終了したら変更する
                                    if (x.QuestBoostInfo.QuestBoostType == QuestBoostType.fairyGuerrilla)
                                    {
                                        isGuerrillaEndBefore5M = false;
                                    }
                                    x.gameObject.SetActive(false);
                                    this.DisplayTextList.Remove(x);
                                    NGUITools.Destroy(x);
                                    ChangeTextIndex = 0;
                                    this.OnEnable();
                                }
                            );
                    });

                // A single balloon is activated immediately; with more than one, activation is
                // left to ShowBalloon.
                ChangeTextIndex = 0;
                if (this.DisplayTextList.Count == 1)
                {
                    this.DisplayTextList[ChangeTextIndex].gameObject.SetActive(true);
                }
            }
        }

        private int ChangeTextIndex
        {
            get
            {
                return _changeTextnIndex;
            }
            // Out-of-range values wrap around. With 3 balloons, 3 becomes 0 and -1 becomes 2, so
            // incrementing past the last entry returns to the first.
            set
            {
                if (value < 0)
                {
                    _changeTextnIndex = this.DisplayTextList.Count() - 1;
                }
                else if (value >= this.DisplayTextList.Count())
                {
                    _changeTextnIndex = 0;
                }
                else
                {
                    _changeTextnIndex = value;
                }
            }
        }

        /// <summary>
        /// Order matters: the position is set first, then MyPageInfo builds the balloons and
        /// timers, then ShowBalloon makes the first one visible.
        /// </summary>
        internal static QuestBoostBaseView CreateInstance(GameObject parent, MyPage myPageInfo)
        {
            GameObject balloonGo = NGUITools.AddChild(parent, Prefab);
            balloonGo.name = typeof(QuestBoostBaseView).Name;
            var balloonView = balloonGo.GetComponent<QuestBoostBaseView>();
            balloonView.transform.localPosition = QuestBoostBaseView.balloonPosition;
            balloonView.MyPageInfo = myPageInfo;
            balloonView.ShowBalloon();

            return balloonView;
        }

        private void OnEnable()
        {
            // Enables that happen before CreateInstance assigns MyPageInfo do nothing, and later
            // re-enables restart the display.
            if (MyPageInfo != null)
            {
                this.ShowBalloon();
            }
        }

        private void OnDisable()
        {
            // Stops the rotation and hides every balloon, so a later enable starts again from the
            // first.
            this.StopChangeTextShow();
            this.DisplayTextList.ForEach(x => x.Hide());
        }

        private void StopChangeTextShow()
        {
            if (this.changeTextShow != null)
            {
                this.changeTextShow.Dispose();
            }
        }

        private void ShowBalloon()
        {
            // In priority mode, the guerrilla balloon replaces both the normal first-balloon
            // display and the rotation.
            if (!this.isGuerrillaEndBefore5M)
            {
                this.ShowFirstBalloon();
                if (this.DisplayTextList.Count() > 1)
                {
                    this.RunBalloonSwitchAnimation();
                }
            }
            else
            {
                this.ShowPriorityFairyBalloon();
            }
        }

        /// <summary>
        /// 表示バルーンの切り替えアニメーション起動
        /// </summary>
        private void RunBalloonSwitchAnimation()
        {
            this.StopChangeTextShow();
            // Any previous interval is disposed first. TakeUntilDisable ends this one when the
            // component is disabled, and AddTo disposes it along with the object.
            this.changeTextShow = Observable.Interval(BoostTextChangeTimeSpan).TakeUntilDisable(this).Subscribe(_ =>
            {
                if (!this.isGuerrillaEndBefore5M)
                {
                    if (this.DisplayTextList.Count() > 1)
                    {
                        // For example, with 3 balloons at index 2, balloon 2 hides, the index
                        // wraps to 0 and balloon 0 scales in.
                        this.DisplayTextList[ChangeTextIndex].Hide();
                        ChangeTextIndex++;
                        this.DisplayTextList[ChangeTextIndex].Show(() =>
                            {
                                this.DisplayTextList[ChangeTextIndex].ShowChild();
                            });
                    }
                    else
                    {
                        // With one or no balloon left, this falls back to the first balloon. The
                        // isLoop path re-enters ShowBalloon, which restarts this interval only
                        // when more than one balloon is listed.
                        this.ShowFirstBalloon(true);
                    }
                }
                else
                {
                    ShowPriorityFairyBalloon();
                }
            }).AddTo(this);
        }

        private void ShowFirstBalloon(bool isLoop = false)
        {
            // 表示するブーストクエストがなかったら表示しない
            if (this.DisplayTextList.IsEmpty())
            {
                return;
            }

            // Always restarts from index 0, the first entry in type order.
            ChangeTextIndex = 0;
            this.DisplayTextList[ChangeTextIndex].Show(() =>
                {
                    this.DisplayTextList[ChangeTextIndex].ShowChild();
                });
            if (isLoop)
            {
                // ShowBalloon checks priority mode and the balloon count again before deciding
                // what to show.
                this.ShowBalloon();
            }
        }

        private void ShowPriorityFairyBalloon()
        {
            // Requires FairyBalloon. It exists whenever priority mode is on, because the flag is
            // set only by that balloon's notice timer.
            this.StopChangeTextShow();
            this.FairyBalloon.Show(() =>
                {
                    this.FairyBalloon.ShowChild();
                });
            this.FairyBalloon.DisplayRemainTime();
        }
        }
}
