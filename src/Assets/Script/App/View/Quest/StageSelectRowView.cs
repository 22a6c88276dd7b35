/*
 * Shows one stage row inside a quest. It displays the stage's status sprite, name, stamina cost
 * and up to three mission stars, and opens a sub-mission popup from its mission button. Rows are
 * instantiated from a prefab that is loaded once and cached in a static field. The cost label
 * depends on both QuestState and StageState, so it is written by whichever of the StageState
 * setter and SetData runs second. SetData also starts a countdown to the end of the quest's boost;
 * when it finishes, the boosted cost text is replaced with the default cost.
 */
using System;
using UnityEngine;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.View.Common;
using App.View.Window;
using App.Manager;
using UniRx;

using App.Define.Resource;

namespace App.View.Quest
{
    public sealed class StageSelectRowView
        : MonoBehaviour
    {
        #region プレハブデータ
        private enum Controls
        {
            [StringValue("Stage/Status")]
            SpriteStatus,
            [StringValue("Stage/LabelStamina")]
            LabelStamina,
            [StringValue("Stage/LabelName")]
            LabelName,
            [StringValue("Mission")]
            BtnMission,
            [StringValue("Mission/1")]
            MissionStar1,
            [StringValue("Mission/2")]
            MissionStar2,
            [StringValue("Mission/3")]
            MissionStar3,
        }

        /// <summary>
        /// The resource path is the quest view prefab directory followed by the class name.
        /// </summary>
        private static readonly string PrefabPath =
            PrefabDirectoryPath.ViewQuest.StringValue() + typeof(StageSelectRowView).Name;

        private static GameObject _prefab = null;

        /// <summary>
        /// The prefab is loaded on first access and reused by every later CreateInstance call.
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
        #endregion

        #region インスタンス
        internal static StageSelectRowView CreateInstance(GameObject parent)
        {
            var go = NGUITools.AddChild(parent, Prefab);
            go.name = typeof(StageSelectRowView).Name;
            // The returned value depends on the prefab carrying a StageSelectRowView component.
            return go.GetComponent<StageSelectRowView>();
        }
        #endregion

        #region プロパティ
        public QuestStateInfo QuestState { get; private set; }

        private StageStateInfo _stageState;
        public StageStateInfo StageState
        {
            get { return _stageState; }
            set
            {
                _stageState = value;

                var btnStatus = this.GetChildComponent<UISprite>(Controls.SpriteStatus);
                // The status sprite is made visible before the switch; only not_cleared hides it
                // again.
                btnStatus.gameObject.SetActive(true);

                switch (value.StageStatus)
                {
                    case StageStatus.new_stage:
                        btnStatus.spriteName = "status_new";
                        break;

                    case StageStatus.cleared:
                        btnStatus.spriteName = "status_clear";
                        break;

                    case StageStatus.completed:
                        btnStatus.spriteName = "status_complete";
                        break;

                    case StageStatus.not_cleared:
                        btnStatus.gameObject.SetActive(false);
                        break;
                }

                // The cost needs QuestState, which SetData sets. If SetData has not run yet,
                // SetData fills in the cost itself once StageState is present.
                if (QuestState != null)
                {
                    var labelCost = this.GetChildComponent<UILabel>(Controls.LabelStamina);
                    labelCost.text = QuestState.GetCalculatedCostStringWithLabel(value.cost);
                }

                var labelName = this.GetChildComponent<UILabel>(Controls.LabelName);
                labelName.text = value.name;

                // Indexes 0 and 1 go to the first two stars, and every later index goes to the
                // third star. For example, with four submissions the fourth one decides the third
                // star's sprite.
                value.submissions.ForEachWithIndex((x, i) =>
                    {
                        UISprite submission;
                        if (i == 0)
                        {
                            submission = this.GetChildComponent<UISprite>(Controls.MissionStar1);
                        }
                        else if (i == 1)
                        {
                            submission = this.GetChildComponent<UISprite>(Controls.MissionStar2);
                        }
                        else
                        {
                            submission = this.GetChildComponent<UISprite>(Controls.MissionStar3);
                        }

                        submission.spriteName = (!x.acheive_flag) ? ("millionstar_off") : ("millionstar_on");
                    });
            }
        }

        internal Action OnClick { get; set; }

        internal Action OnStageEnd { get; set; }

        #endregion

        #region unity / events
        void OnEnable()
        {
            this.GetComponent<UIButton>()
                .OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                    {
                        SoundManager.Instance.PlaySe(App.Define.SEType.S0002Button);
                        OnClick();
                    })
                .AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnMission)
                .OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(a =>
                    {
                        // The value emitted by the mission button is compared with 1, so only that
                        // value opens the popup. The popup's OK handler calls ResetClickCount
                        // before closing, which lets the next press open it again.
                        if (a != 1)
                        {
                            return;
                        }
                        SoundManager.Instance.PlaySe(App.Define.SEType.S0002Button);
                        var views = SubMissionPopupView.CreateInstance();
                        views.SubmissionInfos = this.StageState.submissions;

                        PopupManager.Instance.ShowContents(
                            App.Localize.LocalizationKey.popup_top,
                            new PopupButtonInfo()
                            {
                                TitleKey = App.Localize.LocalizationKey.btn_ok,
                                OnClick = () =>
                                {
                                    this.GetChildComponent<UIButton>(Controls.BtnMission).ResetClickCount();
                                    PopupManager.Instance.Close();
                                }
                            },
                            true,
                            views.gameObject
                            );
                    })
                .AddTo(this);
        }
        #endregion

        #region public
        internal void SetData(QuestStateInfo questState, Int64 dataGetTime)
        {
            // QuestState is assigned first because both the cost text and the finish callback of
            // the countdown read it.
            this.QuestState = questState;

            if(StageState != null)
            {
                var labelCost = this.GetChildComponent<UILabel>(Controls.LabelStamina);
                labelCost.text = QuestState.GetCalculatedCostStringWithLabel(StageState.cost);
            }

            // boost-time-leftの差分で残り時間セット
            Int64 leftTime = dataGetTime + questState.quest_boost_time_left;
            

            // カウントダウン開始
            boostCountDownTimer.StartCountDown(
                this,
                App.Util.DateTimeUtil.CreateDateTime(leftTime),
                ticks => { },
                () => {
                    var labelCost = this.GetChildComponent<UILabel>(Controls.LabelStamina);
                    // When the boost runs out, the label switches from the calculated cost to the
                    // default cost for the same stage.
                    labelCost.text = QuestState.GetDefaultCostStringWithLabel(StageState.cost);
                });
        }

        #endregion

        #region private

        /// <summary>
        /// Each row owns its own timer, and StartCountDown is given this row as its owner.
        /// </summary>
        private CountDownTimer boostCountDownTimer = new CountDownTimer();

        #endregion
    }

}
