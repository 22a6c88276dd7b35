/*
 * Builds the stage list for one quest and keeps two countdown labels running. SetData stores the
 * quest state and the time the data was fetched, picks tab sprites by quest type, rebuilds one row
 * per stage and starts the boost and remaining-time timers. A row click first goes through the
 * OnClickRow callback, and only a true answer opens the multi/solo menu, whose solo choice reports
 * the stage through OnStageSelected. OnEnableChanged restarts the remaining-time countdown on show
 * and stops it on hide, and StartRemainTimeCountDown does nothing until SetData has supplied a
 * quest state.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Data.Cache;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Util;
using App.View.Common;
using App.View.Control;
using App.View.Home;
using App.View.Window;
using UniRx;
using UnityEngine;

namespace App.View.Quest {
    /// <summary>
    /// ステージ選択画面 ビュー
    /// </summary>
    public sealed class StageSelectSceneView : MonsumSceneViewBase {
        private GameObject multiMenuGO;
        /// <summary>
        /// Set by SetData; HeaderTitle reads its name, and StartRemainTimeCountDown returns early
        /// while it is still null.
        /// </summary>
        private QuestStateInfo questState;
        private CountDownTimer boostCountDownTimer = new CountDownTimer();
        /// <summary>
        /// StartRemainTimeCountDown stops this timer before each restart, so only one countdown
        /// writes the remaining-time label.
        /// </summary>
        private CountDownTimer remainTimeCountDownTimer = new CountDownTimer();
        /// <summary>
        /// Base time for both timers: each end time is this value plus a time-left offset, e.g.
        /// 1000 + 300 gives an end of 1300, which DateTimeUtil.CreateDateTime turns into a
        /// DateTime.
        /// </summary>
        private long dataGetTime;

        /// <summary>
        /// Controls
        /// </summary>
        private enum Controls {
            /// <summary>
            /// Each StringValue is the child path under this view that GetChildComponent and
            /// FindChildGO resolve for that member.
            /// </summary>
            [StringValue("LabelBoost")]
            LabelBoost,
            [StringValue("LabelRemainTime")]
            LabelRemainTime,
            [StringValue("Container/Up")]
            SpriteUp,
            [StringValue("Container/Back")]
            SpriteBack,
            [StringValue("Container/Scroll")]
            Scroll,
            [StringValue("Container/Scroll/Table")]
            Table,
        }

        /// <summary>
        /// ヘッダータイトル
        /// </summary>
        public override string HeaderTitle {
            get {
                // Reads questState, so this is only valid after SetData has run.
                return this.questState.name;
            }
        }

        /// <summary>
        /// ステージフィルター対応OnClickRow
        /// </summary>
        public Action<StageStateInfo, Action<bool>> OnClickRow { get; set; }
        /// <summary>
        /// ステージ選択完了
        /// </summary>
        public Action<StageStateInfo> OnStageSelected { get; set; }

        // クエストの残時間タイマー終了
        public Action<bool> OnQuestTimeEnd { get; set; }

        /// <summary>
        /// マルチプレイボタン押下イベント
        /// </summary>
        public Action OnClickMultiPlayEntry { get; set; }

        /// <summary>
        /// Called as (show, solo button transform, flag) to show or hide a shadow, and only for one
        /// specific stage key; the flag is true only from the multi close action.
        /// </summary>
        public Action<bool, Transform, bool> OnShowMultiPlaySelectMenuView { get; set; }

        /// <summary>
        /// データ設定
        /// </summary>
        public void SetData(QuestStateInfo questState, StageStateInfo[] stageStateInfos, long dataGetTime) {
            this.questState = questState;
            this.dataGetTime = dataGetTime;

            var labelBoost = this.GetChildComponent<UILabel>(Controls.LabelBoost);

            // A boost time of zero means no boost: the label is cleared and no boost countdown is
            // started.
            if (this.questState.quest_boost_time_left == 0) {
                labelBoost.text = string.Empty;
            } else {
                var endTime = this.dataGetTime + this.questState.quest_boost_time_left;
                this.boostCountDownTimer.StartCountDown(
                    this,
                    DateTimeUtil.CreateDateTime(endTime),
                    ticks => {
                        // Each tick lists every boost's display string joined with " / ", then a
                        // space and the countdown text, so two boosts read as "first / second"
                        // plus the countdown.
                        labelBoost.text = string.Join(
                            " / ",
                            questState.quest_boost_infos.Select(x => x.QuestBoostType.GetDisplayString(x.increase_ratio)).ToArray()
                        ) + " " + MonsumLocalization.GetCountDownStr(ticks);
                    },
                    () => {
                        // When the boost ends only the label is cleared; the stage list is not
                        // rebuilt here.
                        labelBoost.text = string.Empty;
                    });
            }

            // Only normal and event quests change the tab sprites; any other type keeps the
            // sprites already set.
            switch (this.questState.QuestType) {
                case QuestType.normal_quest:
                    this.GetChildComponent<UISprite>(Controls.SpriteUp).spriteName = "tub_que_nomal_up";
                    this.GetChildComponent<UISprite>(Controls.SpriteBack).spriteName = "tub_que_nomal_back";
                    break;
                case QuestType.event_quest:
                    this.GetChildComponent<UISprite>(Controls.SpriteUp).spriteName = "tub_que_ev_up";
                    this.GetChildComponent<UISprite>(Controls.SpriteBack).spriteName = "tub_que_ev_back lay";
                    break;
            }

            var tableGO = this.FindChildGO(Controls.Table);
            // Old rows are destroyed first, so repeated SetData calls, including the one from
            // OnStageEnd, rebuild the list instead of appending to it.
            tableGO.transform.DestroyChildren();

            // Rows are created highest position first, and each row is named after its position.
            stageStateInfos.OrderByDescending(x => x.position).ForEach(x => {
                var rowView = StageSelectRowView.CreateInstance(tableGO);
                rowView.name = x.position.ToString();
                rowView.StageState = x;
                rowView.SetData(this.questState, this.dataGetTime);
                // The click is handed to OnClickRow, which answers through the check callback; a
                // false answer leaves the screen without opening any menu.
                rowView.OnClick = () => {
                    this.OnClickRow(x, check => {
                        if (!check) {
                            return;
                        }

                        // チップ解除
                        App.View.Control.MultiPlayController.Instance.Reset();

                        // Declared before the two close actions so they can capture it; they read
                        // it only when they are invoked.
                        MultiPlaySelectMenuView view = null;

                        // マルチボタンタップ
                        var multiMenuCloseAction = new Action(() => {
                            // Shadow非表示
                            if (this.OnShowMultiPlaySelectMenuView != null && x.key == "quest_normal_10001_1") {
                                this.OnShowMultiPlaySelectMenuView(false, view.BtnSolo, true);
                            }
                        });

                        // ソロボタンタップ
                        var soloMenuCloseAction = new Action(() => {
                            // Shadow非表示
                            if (this.OnShowMultiPlaySelectMenuView != null && x.key == "quest_normal_10001_1") {
                                this.OnShowMultiPlaySelectMenuView(false, view.BtnSolo, false);
                            }

                            // 挑戦
                            this.OnStageSelected(x);
                        });

                        view = MultiPlaySelectMenuView.Show(
                            this.transform.parent.gameObject,
                            true,
                            multiMenuCloseAction,
                            soloMenuCloseAction,
                            null,
                            null);

                        // Shadow表示
                        if (this.OnShowMultiPlaySelectMenuView != null && x.key == "quest_normal_10001_1") {
                            this.OnShowMultiPlaySelectMenuView(true, view.BtnSolo, false);
                        }
                    });
                };

                // If a stage ends while this screen is open, the whole list is rebuilt from the
                // same array and dataGetTime captured by this SetData call.
                rowView.OnStageEnd = () => {
                    // ステージ滞在中にEND
                    this.SetData(this.questState, stageStateInfos, this.dataGetTime);
                };
            });

            // 並び順更新
            tableGO.GetComponent<UITable>().Reposition();

            // アンカー再割り当て
            this.GetChildComponent<UIScrollView>(Controls.Scroll).ResetPosition();

            // Restarting here stops any remaining-time countdown left from an earlier call.
            this.StartRemainTimeCountDown();
        }

        /// <summary>
        /// 表示状態に応じた処理
        /// </summary>
        public override void OnEnableChanged(bool enable) {
            if (enable) {
                //Scroll の Widget に Play All の Animation が刺さっているため、原点がずれることがあるため何フレームかずらして直している
                Observable.EveryAfterUpdate().First().TakeUntilDisable(this).Subscribe(_ => {
                    this.GetChildComponent<UIWidget>(Controls.Table).ClearAnchors();
                }).AddTo(this);

                // The table is re-laid out on every show, while the anchor clear above waits one
                // frame.
                this.GetChildComponent<UITable>(Controls.Table).Reposition();

                // Together with the stop below, this keeps the countdown running only while the
                // screen is visible; before SetData it does nothing.
                this.StartRemainTimeCountDown();
            } else {
                remainTimeCountDownTimer.StopCountDown();
            }
        }

        private void StartRemainTimeCountDown() {
            if (this.questState == null) {
                return;
            }

            this.remainTimeCountDownTimer.StopCountDown();

            var labelRemainTime = this.GetChildComponent<UILabel>(Controls.LabelRemainTime);

            // Quests flagged as always published show no remaining time.
            if (this.questState.always_publishing_flag) {
                labelRemainTime.text = string.Empty;

                // いつでもでは下のバーとの間にスペースを入れない
                labelRemainTime.bottomAnchor.absolute = 0;
                // Anchors are reset so the new bottom offset takes effect.
                labelRemainTime.ResetAndUpdateAnchors();
            } else {
                // Same derivation as the boost timer, e.g. dataGetTime 1000 and time_left 600 give
                // an end of 1600.
                var endTime = this.dataGetTime + this.questState.time_left;

                remainTimeCountDownTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(endTime), ticks => {
                    labelRemainTime.text = MonsumLocalization.Get(LocalizationKey.quest_remain_time_prefix) + MonsumLocalization.GetCountDownStr(ticks);
                }, () => {
                    // When time runs out an error popup is shown, and OnQuestTimeEnd(true) is
                    // raised only after OK is pressed and the popup has finished closing.
                    PopupManager.Instance.Show(
                        LocalizationKey.common_error_title,
                        LocalizationKey.quest_remain_time_error,
                        new PopupButtonInfo {
                            TitleKey = LocalizationKey.btn_ok,
                            OnClick = () => {
                                PopupManager.Instance.Close(() => {
                                    this.OnQuestTimeEnd(true);
                                });
                            }
                        });
                });
            }
        }

        /// <summary>
        /// ボタンのview_noを指定して取得
        /// </summary>
        public StageSelectRowView GetRowViewByKey(string key) {
            // Searches the child rows on each call and returns null when no row's stage key
            // matches.
            return this.GetComponentsInChildren<StageSelectRowView>().FirstOrDefault(x => x.StageState.key == key);
        }
    }
}
