/*
 * Shows one dropped treasure box on the battle result screen and plays its opening. A caller
 * creates it with CreateInstance and fills it with one of two SetData overloads, which take either
 * a plain drop flag or a once-only drop status. The caller then runs AsyncOperationAnimate as a
 * coroutine and may call SkipAnimation to jump to the opened state. An animated Open waits 0.2 s,
 * plays a sound and particle and swaps the sprites. After another 0.2 s it reveals the gift icon
 * and clears isAnimate, which the coroutine polls. NeedAnimate uses isOnce, status and isDrop to
 * decide whether the box opens at all.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Character.Common;
using App.View.Giftship;

namespace App.View.BattleResult
{
    /// <summary>
    /// バトル結果画面に表示されるドロップした宝箱
    /// </summary>
    internal sealed class TreasureBoxView : MonoBehaviour
    {
        /// <summary>
        /// Names of the child objects: the closed sprite, the open sprite, the "achieved" marker
        /// and the particle effect.
        /// </summary>
        enum Controls
        {
            [StringValue("Close")]
            Close,

            [StringValue("Open")]
            Open,

            [StringValue("Achieved")]
            Achieved,

            [StringValue("eff_get_item")]
            eff_get_item
        }

        /// <summary>
        /// Sprite names are built by appending the RewardBoxColor's ToString name to these
        /// prefixes, giving one closed and one open sprite per color.
        /// </summary>
        const string CloseBoxSpriteNamePrefix = "box_close_";
        const string OpenBoxSpriteNamePrefix = "box_open_";
        static readonly string PrefabPath = PrefabDirectoryPath.ViewBattleResult.StringValue()
                                            + typeof(TreasureBoxView).Name;
        /// <summary>
        /// Loaded on first access to Prefab and then shared by every later instance.
        /// </summary>
        static GameObject _prefab = null;
        static GameObject Prefab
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

        RewardBoxColor color { set {
                this.GetChildComponent<UISprite>(Controls.Close).spriteName = CloseBoxSpriteNamePrefix + value;
                this.GetChildComponent<UISprite>(Controls.Open).spriteName = OpenBoxSpriteNamePrefix + value;
            }
        }

        /// <summary>
        /// Created on the first Info assignment and reused afterwards; it stays hidden until the
        /// box has opened.
        /// </summary>
        GiftshipIconView iconView = null;

        GiftshipInfo Info
        {
            set
            {
                if (iconView == null)
                {
                    iconView = GiftshipIconView.CreateInstance(this.gameObject);
                    iconView.gameObject.SetActive(false);
                }
                iconView.GiftshipInfo = value;
            }
        }

        /// <summary>
        /// For once-only drops, only the achieve status animates; for normal drops, only a dropped
        /// box animates.
        /// </summary>
        bool NeedAnimate
        {
            get
            {
                if (isOnce)
                {
                    switch (status)
                    {
                        case OnceDropItemStatus.achieve: return true;
                        case OnceDropItemStatus.not_achieve:
                        case OnceDropItemStatus.achieved: return false;
                        default: return false;
                    }
                }
                if (!isDrop) return false;
                return true;
            }
        }

        internal static TreasureBoxView CreateInstance(GameObject parent)
        {
            var instanceGO = NGUITools.AddChild(parent, Prefab);
            var instance = instanceGO.GetComponent<TreasureBoxView>();
            return instance;
        }

        internal void SetData(RewardBoxColor color, GiftshipInfo info, bool isDrop)
        {
            // isOnce must be set here so that NeedAnimate reads isDrop rather than a status left
            // over from an earlier call.
            isOnce = false;
            this.color = color;
            this.Info = info;
            this.isDrop = isDrop;
            this.gameObject.FindChildGO(Controls.Achieved).SetActive(false);
            Close();
            // A box that was not dropped stays closed and is greyed out.
            if (!isDrop)
            {
                this.SetGrayOut(true);
            }
        }
        /// <summary>
        /// Once-only drop version: not_achieve shows a closed grey box, achieve shows a closed box
        /// ready to open, and achieved shows an opened grey box with the marker left in colour.
        /// </summary>
        internal void SetData(RewardBoxColor color, GiftshipInfo info, OnceDropItemStatus status)
        {
            isOnce = true;
            this.color = color;
            this.Info = info;
            this.status = status;
            var achievedGO = this.gameObject.FindChildGO(Controls.Achieved);
            achievedGO.SetActive(false);
            switch (status)
            {
                case OnceDropItemStatus.not_achieve:
                    Close();
                    this.SetGrayOut(true);
                    break;
                case OnceDropItemStatus.achieve:
                    Close();
                    break;
                case OnceDropItemStatus.achieved:
                    Open(false);
                    this.SetGrayOut(true);
                    achievedGO.SetActive(true);
                    achievedGO.SetGrayOut(false);
                    break;
                // Any status outside the three handled cases throws.
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Does nothing for boxes that would not animate, so their closed or grey state is kept.
        /// </summary>
        internal void SkipAnimation()
        {
            if (!NeedAnimate)
            {
                return;
            }
            this.gameObject.SetActive(false);
            this.gameObject.SetActive(true);
            Open(false);
            iconView.gameObject.SetActive(true);
            // Clearing isAnimate makes a still-pending first timer return early and ends the wait
            // loop in AsyncOperationAnimate.
            isAnimate = false;
            var particle = this.GetChildComponent<ParticleSystem>(Controls.eff_get_item);
            // Stops the particle in case the timer has already started it.
            particle.Stop();
        }

        bool isAnimate = false;
        bool isAnimationStarted = false;
        bool isOnce = false;
        bool isDrop = false;
        OnceDropItemStatus status;
        /// <summary>
        /// On its first run it starts the opening if needed and yields one frame. It then waits
        /// each frame until isAnimate is false and reports to the observer.
        /// </summary>
        internal IEnumerator AsyncOperationAnimate(IObserver<Unit> observer, bool isLast)
        {
            if (!isAnimationStarted)
            {
                if (NeedAnimate) Open();
                yield return null;
            }

            while (isAnimate)
            {
                yield return null;
            }

            // The box flagged as last reports with OnNext; every other box completes its observer
            // instead.
            if (isLast) observer.OnNext(Unit.Default);
            else observer.OnCompleted();
        }

        void Open(bool animate = true)
        {
            if (animate)
            {
                isAnimate = true;
                isAnimationStarted = true;
                // AddTo ties both timer subscriptions to this component, so they are disposed
                // together with it.
                Observable.Timer(TimeSpan.FromSeconds(0.2)).Subscribe(_ =>
                {
                    // If SkipAnimation ran during the first delay, the sound, the particle and the
                    // second timer are skipped.
                    if (!isAnimate)
                    {
                        return;
                    }
                    SoundManager.Instance.PlaySe(SEType.S2001ResultBoxOpen, 0);
                    var particle = this.GetChildComponent<ParticleSystem>(Controls.eff_get_item);
                    particle.Play();
                    Open(false);
                    Observable.Timer(TimeSpan.FromSeconds(0.2)).Subscribe(__ =>
                    {
                        iconView.gameObject.SetActive(true);
                        isAnimate = false;
                    }).AddTo(this);
                }).AddTo(this);
            }
            else
            {
                // The non-animated path only swaps which sprite object is active.
                this.gameObject.FindChildGO(Controls.Open).SetActive(true);
                this.gameObject.FindChildGO(Controls.Close).SetActive(false);
            }
        }

        void Close()
        {
            this.gameObject.FindChildGO(Controls.Open).SetActive(false);
            this.gameObject.FindChildGO(Controls.Close).SetActive(true);
        }
    }
}
