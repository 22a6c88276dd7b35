/*
 * Draws one row of the mission list. SetData fills the reward icon, amount, name, progress, status
 * badge, receive button and a remaining-time countdown from a UserMissionInfo. Three Action
 * properties let the owning list react to the row being opened, to the receive button and to the
 * countdown reaching zero. Rows are created under a parent through CreateInstance, and the prefab
 * is loaded once into a static field. OnEnable subscribes to both buttons until the object is
 * disabled, and OnClickRecieve and OnRemainTimeEnd are called directly, so they must be assigned
 * before a click or an expiry can happen.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using App.Manager;
using App.Define;
using App.Define.Resource;
using App.Api;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Util;
using App.Common;
using App.Localize;



namespace App.View.Mission {
    internal sealed class MissionRowView : MonoBehaviour {

        /// <summary>
        /// Each row has its own timer, which keeps the limit-date label updated until the mission
        /// expires.
        /// </summary>
        private CountDownTimer countDownTimer = new CountDownTimer();

        private enum Controls {
            [StringValue ("Background")] Background,
            [StringValue ("Reward/Icon/Texture")] IconTexture,
            [StringValue ("Reward/Icon/RoleSprite")] RoleSprite,
            [StringValue ("Reward/Amount")] RewardAmount,
            [StringValue ("Description")] Description,
            [StringValue ("BtnRecieve")] BtnRecieve,
            [StringValue ("AchievementNumber")] AchievementNumber,
            [StringValue ("LimitDate")] LimitDate,
            [StringValue ("Status")] Status
        }

        private static readonly string PrefabPath = PrefabDirectoryPath.ViewMission.StringValue () + typeof (MissionRowView).Name;
        private static readonly string AchivementText = "達成度";
        private static GameObject _prefab = null;
        /// <summary>
        /// Loads the prefab on first use and keeps it in a static field shared by every row, so
        /// later rows reuse it.
        /// </summary>
        private static GameObject Prefab {
            get {
                if (_prefab == null) {
                    _prefab = Resources.Load<GameObject> (PrefabPath);
                }
                return _prefab;
            }
        }

        internal Action OnClickRecieve { get; set; }

        internal Action OnMissionOpen { get; set; }

        internal Action OnRemainTimeEnd { get; set; }

        internal static MissionRowView CreateInstance (GameObject parent) {
            var obj = NGUITools.AddChild (parent, Prefab);
            obj.name = typeof (MissionRowView).Name;
            return obj.GetComponent<MissionRowView> ();
        }

        internal void SetData (UserMissionInfo userMissionInfo, DateTime dataGetTime) {
            // The icon is set inside the load callback, so it can appear after SetData has already
            // returned.
            userMissionInfo.reward.LoadTexture (t => {
                this.GetChildComponent<UITexture> (Controls.IconTexture).mainTexture = t;
            });

            // Only character-card rewards get a role frame. Content is cast to CharacterInfo in
            // that case, and for other rewards the sprite keeps its prefab state.
            if (userMissionInfo.reward.GiftObjectType == GiftObjectType.acard) {
                var characterInfo = (App.Api.DomainModel.CharacterInfo) userMissionInfo.reward.Content;
                this.GetChildComponent<UISprite> (Controls.RoleSprite).spriteName = characterInfo.RoleFrameSpriteName;
                this.FindChildGO (Controls.RoleSprite).SetActive (true);
            }
            this.GetChildComponent<UILabel> (Controls.RewardAmount).text = "x" + userMissionInfo.reward.amount.ToString ();

            GameObject btnRecieve = this.FindChildGO (Controls.BtnRecieve);
            // The button and the progress label start hidden. The branches below show the button
            // for missions that are achieved but not yet expired, and also while the tutorial is
            // not finished.
            btnRecieve.SetActive (false);

            UILabel achievementNumber = this.GetChildComponent<UILabel> (Controls.AchievementNumber);
            if (achievementNumber != null) {
                achievementNumber.gameObject.SetActive (false);
            }

            // The name is split at parentheses. For example, "Win battles(3/10)" gives "Win
            // battles", "3/10" and an empty string: the first part becomes the label and the
            // second part becomes the progress text.
            string[] nameElement = userMissionInfo.name.Split ('(', ')');
            if (nameElement.Count () > 0) {
                this.GetChildComponent<UILabel> (Controls.Description).text = nameElement [0];
            } else {
                this.GetChildComponent<UILabel> (Controls.Description).text = userMissionInfo.name;
            }
            UILabel limitDateLabel = this.GetChildComponent<UILabel> (Controls.LimitDate);
            // A mission with zero time left, or one that is both achieved and collected, shows no
            // date, no progress and no button, unless the tutorial check below shows the button.
            if (userMissionInfo.time_left == 0 || (userMissionInfo.achieve_flag && userMissionInfo.collected_flag)) {
                limitDateLabel.text = string.Empty;
            } else {
                if (!userMissionInfo.achieve_flag) {
                    // Progress is shown in green (51, 255, 131) only for unachieved missions whose
                    // name contains a parenthesized part.
                    if (nameElement.Length > 1 && nameElement [1] != null && achievementNumber != null) {
                        achievementNumber.text = AchivementText + " " + nameElement [1];
                        achievementNumber.color = new Color (51.0f / 255.0f, 1.0f, 131.0f / 255.0f);
                        achievementNumber.gameObject.SetActive (true);
                    }    
                } else {
                    // 未受賞時は受賞可能なのでボタンを表示させる
                    btnRecieve.SetActive (true);
                }
                // Always-published missions have no date text, but the button or progress set
                // above still applies.
                if (userMissionInfo.IsAlwaysPublishing) {
                    limitDateLabel.text = string.Empty;
                } else {
                    // Achieved missions show a completion-date prefix, and all others show an
                    // expiring prefix.
                    var prefix = MonsumLocalization.Get (userMissionInfo.achieve_flag ? LocalizationKey.completion_date : LocalizationKey.expiring_into);
                    // The expiry is the fetch time in Unix seconds plus time_left. For example,
                    // fetched at 1,000,000 with time_left 3600 gives an expiry of 1,003,600.
                    var missionExpirationTime = dataGetTime.GetUnixTime () + userMissionInfo.time_left;
                    this.countDownTimer.StartCountDown (this, missionExpirationTime.CreateDateTime (), tick => {
                        limitDateLabel.text = prefix + MonsumLocalization.GetCountDownStr (tick);
                    }, () => {
                        // When the countdown ends, the owner is notified. The scene view uses this
                        // to destroy the row.
                        OnRemainTimeEnd ();
                    });
                }

            }
            // Until the tutorial is completed, the receive button is shown whatever the mission
            // state is.
            if(!Data.Cache.MonsumCache.IsTutorialCompleted) {
                btnRecieve.SetActive (true);
            }
            UISprite status = this.GetChildComponent<UISprite> (Controls.Status);
            // The badge gives priority to "achieved" over "new". If neither applies, the sprite
            // name is cleared.
            if (userMissionInfo.achieve_flag) {
                status.spriteName = "r_clear";
            } else if (userMissionInfo.new_flag) {
                status.spriteName = "r_new";
            } else {
                status.spriteName = string.Empty;
            }
        }

        private void OnEnable () {
            // Clicking the row plays the button sound and opens the mission, but only when an
            // OnMissionOpen handler is set.
            this.GetComponent<UIButton> ().OnClickAsObservable (delaySec: 0.05)
                .TakeUntilDisable (this)
                .Subscribe (_ => {
                    if (OnMissionOpen != null) {
                        Singleton<SoundManager>.Instance.PlaySe (SEType.S0002Button);
                        OnMissionOpen ();
                    }
                }).AddTo (this);

            this.GetChildComponent<UIButton> (Controls.BtnRecieve).OnClickAsObservable (delaySec: 0.05)
                .TakeUntilDisable (this)
                .Subscribe (_ => {
                    OnClickRecieve ();
                }).AddTo (this);

        }

    }
}
