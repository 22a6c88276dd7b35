/*
 * A balloon that shows one quest boost. It is either a fairy guerrilla event with a live
 * remaining-time countdown, or an exp, reward or stamina boost with matching icon and text
 * sprites. CreateInstance builds it from a shared, lazily loaded prefab, and assigning
 * QuestBoostInfo chooses which of the two child groups is active. For the guerrilla type,
 * DataGetTime must be set before QuestBoostInfo, because the countdown end is computed from it.
 * Show scales the balloon up from zero before calling back, and Hide just deactivates it.
 */
namespace App.View.Home
{
    using System;
    using Api.DomainModel;
    using Api.EnumModel;
    using App.Common;
    using Define;
    using Localize;
    using UnityEngine;
    using Util;

    internal sealed class QuestBoostBalloonView : MonoBehaviour
    {
        private QuestBoostInfo _questBoostInfo;

        // タイマー計算のためデータを取得した時点での時刻を残しておく
        public long DataGetTime;

       // タイマー用
        private CountDownTimer countDownTimer;

        private enum Controls
        {
            [StringValue("FairyGuerrilla")]                    FairyGuerrilla,
            [StringValue("FairyGuerrilla/SpriteIcon")]         SpriteIconFairyGuerrilla,
            [StringValue("FairyGuerrilla/SpriteText")]         SpriteTextFairyGuerrilla,
            [StringValue("FairyGuerrilla/LabelRemainTime")]    LabelRemainTimeFairyGuerrilla,
            [StringValue("Boost")]                             Boost,
            [StringValue("Boost/SpriteIconBoost")]             SpriteIconBoost,
            [StringValue("Boost/SpriteTextBoost")]             SpriteTextBoost,
        }

        /// <summary>
        /// The resource path is the home view prefab directory followed by the class name.
        /// </summary>
        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewHome.StringValue() + typeof(QuestBoostBalloonView).Name;

        private static GameObject _prefab = null;
        /// <summary>
        /// The prefab is loaded from Resources on first use and cached in a static field shared by
        /// all balloons. It is reloaded whenever the cached reference is null.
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

        internal QuestBoostInfo QuestBoostInfo
        {
            get
            {
                return _questBoostInfo;
            }
            set
            {
                // Assigning a value rebuilds the display: both child groups are hidden first, then
                // only the group matching the boost type is turned on.
                _questBoostInfo = value;

                var fairyGO = this.FindChildGO(Controls.FairyGuerrilla);
                var boostGO = this.FindChildGO(Controls.Boost);
                fairyGO.SetActive(false);
                boostGO.SetActive(false);

                // The guerrilla sprites are the defaults, and the non-guerrilla branch replaces
                // them according to the type.
                var icon = Icons.FairyGuerrilla;
                var spriteText = SpriteTexts.FairyGuerrilla;

                if (value.QuestBoostType == QuestBoostType.fairyGuerrilla)
                {
                    this.GetChildComponent<UISprite>(Controls.SpriteIconFairyGuerrilla).spriteName = icon.StringValue();
                    this.GetChildComponent<UISprite>(Controls.SpriteTextFairyGuerrilla).spriteName = spriteText.StringValue();

                    fairyGO.SetActive(true);
                    // A countdown starts only when time is left. With zero or less, the group is
                    // shown with no timer text.
                    if (value.time_left > 0)
                    {
                        // The end is DataGetTime plus time_left, so both must use the unit
                        // CreateDateTime expects. For example, DataGetTime 1000 with time_left 600
                        // ends at 1600.
                        var date = DataGetTime + value.time_left;
                        this.countDownTimer = new CountDownTimer();
                        // Each tick writes the formatted remaining time into the label. On expiry,
                        // the guerrilla group is hidden.
                        this.countDownTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(date), (TimeSpan ticks) =>
                            {
                                this.GetChildComponent<UILabel>(Controls.LabelRemainTimeFairyGuerrilla).text = MonsumLocalization.GetCountDownStr(ticks);
                            },
                            () =>
                            {
                                this.FindChildGO(Controls.FairyGuerrilla).SetActive(false);
                            });

                        // A second timer ends 300 units before the main one, at 1300 in the
                        // example above. Its tick does nothing, and when it finishes it turns the
                        // time label red and activates the scale tween object as a warning.
                        var rtTimer = new CountDownTimer();
                        date = DataGetTime + value.time_left - 300;
                        rtTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(date), (TimeSpan ticks) => { }, () =>
                            {
                                this.GetChildComponent<UILabel>(Controls.LabelRemainTimeFairyGuerrilla).color = Color.red;
                                var scale = fairyGO.GetComponentInChildren<TweenScale>();
                                scale.gameObject.SetActive(true);
                            });
                    }
                }
                else
                {
                    // Any other type throws ArgumentOutOfRangeException, which leaves both groups
                    // hidden.
                    switch (value.QuestBoostType)
                    {
                        case QuestBoostType.exp:
                            icon = Icons.Exp;
                            spriteText = SpriteTexts.Exp;
                            break;
                        case QuestBoostType.reward:
                            icon = Icons.Reward;
                            spriteText = SpriteTexts.Reward;
                            break;
                        case QuestBoostType.stamina:
                            icon = Icons.Stamina;
                            spriteText = SpriteTexts.Stamina;
                            break;
                         default:
                            throw new ArgumentOutOfRangeException();
                    }
                    this.GetChildComponent<UISprite>(Controls.SpriteIconBoost).spriteName = icon.StringValue();
                    this.GetChildComponent<UISprite>(Controls.SpriteTextBoost).spriteName = spriteText.StringValue();

                    boostGO.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Sprite names for the boost icons, read through StringValue.
        /// </summary>
        private enum Icons
        {
            [StringValue("mypage_icon_questbuff_stamina")]        Stamina,
            [StringValue("mypage_icon_questbuff_reward")]         Reward,
            [StringValue("mypage_icon_questbuff_exp")]            Exp,
            [StringValue("mypage_icon_questbuff_guerrilla")]      FairyGuerrilla,
        }

        /// <summary>
        /// Sprite names for the boost caption images, paired one-to-one with Icons.
        /// </summary>
        private enum SpriteTexts
        {
            [StringValue("mypage_questbuff_text_stamina")]        Stamina,
            [StringValue("mypage_questbuff_text_reward")]         Reward,
            [StringValue("mypage_questbuff_text_exp")]            Exp,
            [StringValue("mypage_questbuff_text_guerrilla")]      FairyGuerrilla,
        }

        /// <summary>
        /// Adds a prefab instance under parent and returns its component. Callers must then assign
        /// QuestBoostInfo, which fills in the balloon.
        /// </summary>
        internal static QuestBoostBalloonView CreateInstance(GameObject parent, QuestBoostType questBoostType)
        {
            GameObject balloonGo = NGUITools.AddChild(parent, Prefab);
            balloonGo.name = typeof(QuestBoostBalloonView).Name;
            var balloonView = balloonGo.GetComponent<QuestBoostBalloonView>();
            return balloonView;
        }

        /// <summary>
        /// Re-activates the child group for the current type. QuestBoostInfo must already be set,
        /// since its type is read here.
        /// </summary>
        public void ShowChild()
        {
            if (QuestBoostInfo.QuestBoostType == QuestBoostType.fairyGuerrilla)
            {
                this.FindChildGO(Controls.FairyGuerrilla).SetActive(true);
            }
            else
            {
                this.FindChildGO(Controls.Boost).SetActive(true);
            }
        }

        /// <summary>
        /// Applies the same red-label warning as the 300-unit timer and also plays the scale tween
        /// forward. The base view calls this once the guerrilla balloon takes priority.
        /// </summary>
        public void DisplayRemainTime()
        {
            var fairyGO = this.FindChildGO(Controls.FairyGuerrilla);
            this.GetChildComponent<UILabel>(Controls.LabelRemainTimeFairyGuerrilla).color = Color.red;
            var scale = fairyGO.GetComponentInChildren<TweenScale>();
            scale.gameObject.SetActive(true);
            scale.PlayForward();
        }

        /// <summary>
        /// Activates the object and tweens localScale linearly from zero to one over 0.1 seconds.
        /// On completion it forces the scale to exactly one, refreshes the object and invokes
        /// onComplete, so onComplete must not be null.
        /// </summary>
        public void Show(Action onComplete)
        {
            gameObject.SetActive(true);
            Action<object> onUpdate = (object x) =>
                {
                    transform.localScale = Vector3.one;
                    gameObject.RefreshSelf();
                    onComplete.Invoke();
                };
            iTweenWrapper.iTweenValueTo(
                gameObject,
                new Vector3(0f, 0f, 0f),
                new Vector3(1f, 1f, 1f),
                0.1f,
                (object x) =>
                    {
                        transform.localScale = (Vector3)x;
                    },
                loopType: iTween.LoopType.none,
                easeType: iTween.EaseType.linear,
                onComplete:onUpdate);
        }

        /// <summary>
        /// Deactivates immediately, with no outgoing tween.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
