/*
 * Shows the first battle result screen as treasure boxes for clear rewards (achieve, turn,
 * friend), stage mission rewards and first-clear rewards, hiding slots that have no data. SetData
 * must run before AfterFadeIn, because it fills animateBoxList, which AfterFadeIn plays in list
 * order as one sequence. A tap during that sequence cancels it and jumps every box to its end
 * state, and a tap after the sequence ends calls OnClickNext.
 */
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Define;
using App.Localize;
using App.Manager;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.BattleResult
{
    // バトルリザルト_①シーンクラス
    public sealed class BattleResult1SceneView : MonsumSceneViewBase
    {
        /// <summary>
        /// Each box path is a child of the container path listed just before it; InitBox toggles
        /// the container and builds the box view on the child.
        /// </summary>
        private enum Controls
        {
            [StringValue("Container/ClearReward/Clear")]
            ClearRewardClear,

            [StringValue("Container/ClearReward/Clear/Box")]
            ClearRewardClearBox,

            [StringValue("Container/ClearReward/Speed")]
            ClearRewardSpeed,

            [StringValue("Container/ClearReward/Speed/Box")]
            ClearRewardSpeedBox,

            [StringValue("Container/ClearReward/Friend")]
            ClearRewardFriend,

            [StringValue("Container/ClearReward/Friend/Box")]
            ClearRewardFriendBox,

            [StringValue("Container/StageMissionRewardTitle")]
            StageMissionRewardTitle,

            [StringValue("Container/StageMissionReward")]
            StageMissionReward,

            [StringValue("Container/FirstClearRewardTitle")]
            FirstClearRewardTitle,

            [StringValue("Container/FirstClearReward")]
            FirstClearReward,

            [StringValue("Container/StageMissionReward/1")]
            StageMissionReward1,

            [StringValue("Container/StageMissionReward/1/Box")]
            StageMissionReward1Box,

            [StringValue("Container/StageMissionReward/1/Label")]
            StageMissionReward1Label,

            [StringValue("Container/StageMissionReward/2")]
            StageMissionReward2,

            [StringValue("Container/StageMissionReward/2/Box")]
            StageMissionReward2Box,

            [StringValue("Container/StageMissionReward/2/Label")]
            StageMissionReward2Label,

            [StringValue("Container/StageMissionReward/3")]
            StageMissionReward3,

            [StringValue("Container/StageMissionReward/3/Box")]
            StageMissionReward3Box,

            [StringValue("Container/StageMissionReward/3/Label")]
            StageMissionReward3Label,

            [StringValue("Container/StageMissionReward/Complete")]
            StageMissionRewardComplete,

            [StringValue("Container/StageMissionReward/Complete/Box")]
            StageMissionRewardCompleteBox,

            [StringValue("Container/FirstClearReward/Stage")]
            FirstClearRewardStage,

            [StringValue("Container/FirstClearReward/Stage/Box")]
            FirstClearRewardStageBox,

            [StringValue("Container/FirstClearReward/Quest")]
            FirstClearRewardQuest,

            [StringValue("Container/FirstClearReward/Quest/Box")]
            FirstClearRewardQuestBox
        }

        /// <summary>
        /// The boxes are added in SetData order, which is also the order they open in. InitBox
        /// returns null for a missing reward, and that result is passed through AddIfNotNull.
        /// </summary>
        private List<TreasureBoxView> animateBoxList = new List<TreasureBoxView>();

        /// <summary>
        /// This keeps the subscription for the opening sequence so that a skip tap can dispose it.
        /// </summary>
        private System.IDisposable openAnimation;

        /// <summary>
        /// The flag is set by the sequence's onNext or by a skip tap; once it is true, the next tap
        /// moves on to the next scene.
        /// </summary>
        private bool isEndAnimate;

        public override bool ShowHeader
        {
            get { return false; }
        }

        public override bool ShowFooter
        {
            get { return false; }
        }

        public override bool NeedRelayout {
            get { return true; }
        }

        /// <summary>
        /// OnClickNext is invoked without a null check, so it must be assigned before a tap can
        /// arrive after the animation ends.
        /// </summary>
        public System.Action OnClickNext { get; set; }

        /// <summary>
        /// dropRewardItemInfos must not be null, since FirstOrDefault is called on it directly. The
        /// other two arrays may each be null, which hides their whole section.
        /// </summary>
        public void SetData(DropRewardItemInfo[] dropRewardItemInfos, SubmissionRewardItemInfo[] submissionRewardItemInfos, FirstClearRewardItemInfo[] firstClearRewardItemInfos)
        {
            // 獲得ボックスの初期化
            animateBoxList.AddIfNotNull(InitBox(Controls.ClearRewardClear, Controls.ClearRewardClearBox, dropRewardItemInfos.FirstOrDefault(x => x.DropRewardType == DropRewardType.achieve)));
            // FirstOrDefault takes the first reward of the matching type, and no match yields
            // null, which hides that slot.
            animateBoxList.AddIfNotNull(InitBox(Controls.ClearRewardSpeed, Controls.ClearRewardSpeedBox, dropRewardItemInfos.FirstOrDefault(x => x.DropRewardType == DropRewardType.turn)));
            animateBoxList.AddIfNotNull(InitBox(Controls.ClearRewardFriend, Controls.ClearRewardFriendBox, dropRewardItemInfos.FirstOrDefault(x => x.DropRewardType == DropRewardType.friend)));
            if (submissionRewardItemInfos == null)
            {
                // 紋章報酬がない
                this.FindChildGO(Controls.StageMissionRewardTitle).SetActive(false);
                this.FindChildGO(Controls.StageMissionReward).SetActive(false);
            }
            else
            {
                // 紋章報酬がある
                animateBoxList.AddIfNotNull(InitBox(Controls.StageMissionReward1, Controls.StageMissionReward1Box, submissionRewardItemInfos[0]));
                // Elements 0 to 2 must be non-null even though InitBox accepts null, because their
                // submission names are read directly here.
                this.GetChildComponent<UILabel>(Controls.StageMissionReward1Label).text = submissionRewardItemInfos[0].submission.name;

                animateBoxList.AddIfNotNull(InitBox(Controls.StageMissionReward2, Controls.StageMissionReward2Box, submissionRewardItemInfos[1]));
                this.GetChildComponent<UILabel>(Controls.StageMissionReward2Label).text = submissionRewardItemInfos[1].submission.name;

                animateBoxList.AddIfNotNull(InitBox(Controls.StageMissionReward3, Controls.StageMissionReward3Box, submissionRewardItemInfos[2]));
                // The array must hold at least four entries, and index 3 is the reward for
                // completing every stage mission.
                this.GetChildComponent<UILabel>(Controls.StageMissionReward3Label).text = submissionRewardItemInfos[2].submission.name;

                // クエストクリア報酬
                animateBoxList.AddIfNotNull(InitBox(Controls.StageMissionRewardComplete, Controls.StageMissionRewardCompleteBox, submissionRewardItemInfos[3]));
            }

            if (firstClearRewardItemInfos == null)
            {
                // 初回報酬がない
                this.FindChildGO(Controls.FirstClearRewardTitle).SetActive(false);
                this.FindChildGO(Controls.FirstClearReward).SetActive(false);
            }
            else
            {
                // 初回報酬がある
                animateBoxList.AddIfNotNull(InitBox(Controls.FirstClearRewardStage, Controls.FirstClearRewardStageBox, firstClearRewardItemInfos.FirstOrDefault(x => x.FirstClearType == FirstClearType.stage)));
                // The stage and quest first-clear slots are chosen by FirstClearType, so their
                // order in the array does not matter.
                animateBoxList.AddIfNotNull(InitBox(Controls.FirstClearRewardQuest, Controls.FirstClearRewardQuestBox, firstClearRewardItemInfos.FirstOrDefault(x => x.FirstClearType == FirstClearType.quest)));
            }
        }

        /// <summary>ボックスの初期化</summary>
        private TreasureBoxView InitBox(Controls container, Controls box, DropRewardItemInfo dropRewardItemInfo)
        {
            // The container is active only when reward data exists, so missing rewards leave no
            // empty box on screen.
            this.FindChildGO(container).SetActive(!(dropRewardItemInfo == null));

            if (dropRewardItemInfo == null)
            {
                return null;
            }

            var ret = TreasureBoxView.CreateInstance(this.FindChildGO(box));
            // The third argument for clear rewards is drop_flag, while the mission and first-clear
            // overloads pass OnceDropItemStatus.
            ret.SetData(dropRewardItemInfo.RewardBoxColor, dropRewardItemInfo.giftship_info, dropRewardItemInfo.drop_flag);

            return ret;
        }

        /// <summary>ボックスの初期化</summary>
        private TreasureBoxView InitBox(Controls container, Controls box, SubmissionRewardItemInfo submissionRewardItemInfo)
        {
            this.FindChildGO(container).SetActive(!(submissionRewardItemInfo == null));

            if (submissionRewardItemInfo == null)
            {
                return null;
            }

            var ret = TreasureBoxView.CreateInstance(this.FindChildGO(box));
            ret.SetData(submissionRewardItemInfo.RewardBoxColor, submissionRewardItemInfo.giftship_info, submissionRewardItemInfo.OnceDropItemStatus);

            return ret;
        }

        /// <summary>ボックスの初期化</summary>
        private TreasureBoxView InitBox(Controls container, Controls box, FirstClearRewardItemInfo firstClearRewardItemInfo)
        {
            this.FindChildGO(container).SetActive(!(firstClearRewardItemInfo == null));

            if (firstClearRewardItemInfo == null)
            {
                return null;
            }

            var ret = TreasureBoxView.CreateInstance(this.FindChildGO(box));
            ret.SetData(firstClearRewardItemInfo.RewardBoxColor, firstClearRewardItemInfo.giftship_info, firstClearRewardItemInfo.OnceDropItemStatus);

            return ret;
        }

        /// <summary>
        /// TakeUntilDisable ends the subscription when the view is disabled, so enabling the view
        /// again does not stack tap handlers.
        /// </summary>
        public override void OnEnableChanged(bool enable)
        {
            if (enable)
            {
                this.GetComponent<UIWidget>().OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        // The sound plays on every tap. A tap that comes before AfterFadeIn has
                        // set openAnimation matches neither branch and only plays the sound.
                        SoundManager.Instance.PlaySe(SEType.S0002Button);
                        if (isEndAnimate)
                        {
                            // アニメが終わっていたら次のシーンに移動
                            OnClickNext();
                        }
                        else if (openAnimation != null)
                        {
                            // 開く演出が終わっていなかったら即時開封
                            openAnimation.Dispose();
                            // Skipping happens after disposal, so a box coroutine still running
                            // cannot overwrite the finished state.
                            animateBoxList.ForEach(x => x.SkipAnimation());
                            isEndAnimate = true;
                        }
                    })
                    .AddTo(this);
            }
        }

        /// <summary>
        /// The Select is lazy, so no coroutine starts until Concat subscribes. Each box learns
        /// whether it is the last one by comparing itself with animateBoxList.Last(). With an empty
        /// list nothing is emitted, so the first tap disposes, skips nothing and sets isEndAnimate.
        /// </summary>
        public override void AfterFadeIn()
        {
            // ボックスが開く演出
            var observables = animateBoxList.Select(x => Observable.FromCoroutine<Unit>(y => x.AsyncOperationAnimate(y, animateBoxList.Last() == x)));
            // Concat starts each box's coroutine only after the previous one completes, so the
            // boxes open one after another, and disabling the view stops the sequence.
            openAnimation = Observable.Concat(observables)
                                      .TakeUntilDisable(this)
                                      .Subscribe(_ => isEndAnimate = true)
                                      .AddTo(this);
        }
    }
}
