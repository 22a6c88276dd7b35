/*
 * Shows one login-bonus stamp. CreateInstance builds it under a parent and sets its initial
 * stamped look. The stamp is then pressed either at once through SkipPushAnimation or with
 * animation through AsyncPushAnimation. The animated press runs a scale tween and an alpha tween
 * as two coroutines merged into one stream, and the first to report back triggers the instant
 * press. The instant press sets IsStamped, spawns two UI effects and plays a sound. The flags
 * isAnimationStarted and isAnimate are shared by these paths, so the press happens once and
 * waiters know when it has ended.
 */
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Manager;
using App.Util;
using UniRx;
using UnityEngine;

namespace App.View.LoginBonus
{
    /// <summary>
    /// ログインボーナス - スタンプ View.
    /// </summary>
    internal sealed class LoginBonusStampView : MonoBehaviour
    {
        /// <summary>
        /// Prefab パス.
        /// </summary>
        private static readonly string PrefabPath =
            PrefabDirectoryPath.ViewLoginBonus.StringValue() + typeof(LoginBonusStampView).Name;

        /// <summary>
        /// Effect Prefab パス.
        /// </summary>
        private static readonly string EffectPrefabPath = PrefabDirectoryPath.EffectUI.StringValue() + "TouchDown";

        /// <summary>
        /// SubEffect Prefab パス.
        /// </summary>
        private static readonly string SubEffectPrefabPath = PrefabDirectoryPath.EffectUI.StringValue() + "TouchMove";

        /// <summary>
        /// アニメーション時間.
        /// </summary>
        private const float Duration = 0.3f;

        /// <summary>
        /// 開始時点のアルファ.
        /// </summary>
        private const float FromAlpha = 0f;

        /// <summary>
        /// 終了時点のアルファ.
        /// </summary>
        private const float ToAlpha = 1f;

        /// <summary>
        /// 開始時のスケール.
        /// </summary>
        private static readonly Vector3 FromScale = new Vector3(3f, 3f, 0f);

        /// <summary>
        /// 終了時のスケール.
        /// </summary>
        private static readonly Vector3 ToScale = Vector3.one;

        /// <summary>
        /// エフェクトの削除時間.
        /// </summary>
        private const float EffectDestroySec = 1f;

        /// <summary>
        /// サブエフェクトの削除時間.
        /// </summary>
        private const float SubEffectDestroySec = 0.3f;

        /// <summary>
        /// _ isStamped の内部実装.
        /// </summary>
        private bool _isStamped;

        /// <summary>
        /// スタンプの押印状態.
        /// </summary>
        internal bool IsStamped
        {
            get
            {
                return _isStamped;
            }

            set
            {
                _isStamped = value;
                // Alpha becomes 1 when stamped and FromAlpha (0) otherwise, so sprite must already
                // be assigned before this setter runs.
                sprite.alpha = value ? 1 : FromAlpha;
            }
        }

        /// <summary>
        /// エフェクトのプレハブ.
        /// </summary>
        private GameObject effectPrefab;

        /// <summary>
        /// サブエフェクトのプレハブ
        /// </summary>
        private GameObject subEffectPrefab;

        /// <summary>
        /// 画像の参照内部実装.
        /// </summary>
        private UISprite sprite;

        /// <summary>
        /// アニメーションが開始されているかどうか.
        /// </summary>
        private bool isAnimationStarted;

        /// <summary>
        /// アニメーション中かどうか.
        /// </summary>
        private bool isAnimate;

        /// <summary>
        /// スケールアニメーション中かどうか.
        /// </summary>
        private bool isScaleAnimate;

        /// <summary>
        /// アルファアニメーション中かどうか.
        /// </summary>
        private bool isAlphaAnimate;

        internal bool IsStampAnimation { get; set; }

        /// <summary>
        /// View のインスタンスを生成します.
        /// </summary>
        /// <returns>View のインスタンス.</returns>
        /// <param name="parent">このオブジェクトの親.</param>
        /// <param name="IsStamped">スタンプの押印状態</param>
        internal static LoginBonusStampView CreateInstance(GameObject parent, bool IsStamped = false)
        {
            // The path is the directory plus the class name, so the prefab asset must carry the
            // class name.
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var obj = NGUITools.AddChild(parent, prefab);
            obj.name = typeof(LoginBonusStampView).Name;

            var objUIWidget = obj.GetComponent<UIWidget>();
            // Anchoring all four sides to the parent with zero offsets makes the stamp cover the
            // parent's rectangle, and ResetAndUpdateAnchors applies this at once.
            objUIWidget.SetAnchor(parent, 0, 0, 0, 0);
            objUIWidget.ResetAndUpdateAnchors();

            var view = obj.GetComponent<LoginBonusStampView>();
            view.effectPrefab = Resources.Load<GameObject>(EffectPrefabPath);
            view.subEffectPrefab = Resources.Load<GameObject>(SubEffectPrefabPath);
            // sprite is assigned before IsStamped below, because the IsStamped setter writes
            // sprite.alpha.
            view.sprite = obj.GetChildComponent<UISprite>(Controls.Sprite);
            view.IsStamped = IsStamped;
            return view;
        }

        /// <summary>
        /// スタンプをアニメーションなしで押します。
        /// エフェクトなど、全く動作を行いません.
        /// </summary>
        internal void SkipPushAnimation(int seChannel)
        {
            // Presses at once, including effects and sound. Clearing isAnimate afterwards makes
            // any pending tween callback in PushStamp return early, so the press is not repeated
            // when the tweens end.
            this.PushStamp(seChannel, false);
            this.isAnimate = false;
        }

        /// <summary>
        /// スタンプをアニメーション付きで押します.
        /// </summary>
        /// <returns>The async push animation.</returns>
        internal System.Collections.IEnumerator AsyncPushAnimation(UniRx.IObserver<UniRx.Unit> observer, int seChannel = 0)
        {
            // The animated press starts only if no animated press has begun on this view; later
            // calls just wait on isAnimate. The yield gives one frame before the wait loop.
            if (!this.isAnimationStarted)
            {
                this.PushStamp(seChannel);
                yield return null;
            }
            while (this.isAnimate) yield return null;
            // Completion is signalled with OnCompleted alone, with no OnNext value, once isAnimate
            // is false.
            observer.OnCompleted();
        }

        /// <summary>
        /// スタンプを押します.
        /// </summary>
        private void PushStamp(int seChannel, bool animate = true)
        {
            if (animate)
            {
                this.isAnimate = true;
                this.isAnimationStarted = true;
                // Merge emits once per finished tween. Both tweens use Duration 0.3 s, so the
                // first emission comes after about 0.3 s and the handler then presses without
                // animation. The isAnimate guard turns the second emission into a no-op, and it
                // drops both emissions if SkipPushAnimation already ran. AddTo ties the
                // subscription to this component's lifetime.
                UniRx.Observable.Merge (
                    UniRx.Observable.FromCoroutine<UniRx.Unit> (AsyncScaleAnimation),
                    UniRx.Observable.FromCoroutine<UniRx.Unit> (AsyncAlphaAnimation)
                ).Subscribe (_ =>
                {
                    if (!this.isAnimate)
                        return;

                    this.PushStamp(seChannel, false);
                    this.isAnimate = false;
                }).AddTo (this);
            }
            else
            {
                // This is the instant press. Alpha goes to 1 through IsStamped. Both effects are
                // spawned at the stamp's local origin, passed EffectDestroySec 1 and
                // SubEffectDestroySec 0.3, and the login-bonus sound plays on the given channel.
                this.IsStamped = true;
                MonsumUtil.ShowUiEffect(effectPrefab, Vector3.zero, EffectDestroySec, transform, true);
                MonsumUtil.ShowUiEffect(subEffectPrefab, Vector3.zero, SubEffectDestroySec, transform, true);
                SoundManager.Instance.PlaySe(SEType.S8000Loginbonus, seChannel);
            }
        }

        /// <summary>
        /// Tweens localScale linearly from (3,3,0) to (1,1,1) over 0.3 s, so the stamp shrinks into
        /// place while z goes from 0 to 1. The coroutine waits until the callback that clears
        /// isScaleAnimate runs, then emits one Unit.
        /// </summary>
        private System.Collections.IEnumerator AsyncScaleAnimation (UniRx.IObserver<UniRx.Unit> observer)
        {
            this.isScaleAnimate = true;
            iTweenWrapper.iTweenValueTo (gameObject,
                FromScale,
                ToScale,
                Duration,
                (object x) =>
                {
                    transform.localScale = (Vector3)x;
                },
                value =>
                {
                    this.isScaleAnimate = true;
                },
                value =>
                {
                    this.isScaleAnimate = false;
                }, iTween.LoopType.none,
                    iTween.EaseType.linear
            );
            while(this.isScaleAnimate) yield return null;
            observer.OnNext (UniRx.Unit.Default);
        }

        /// <summary>
        /// Works like the scale coroutine but tweens the child sprite's alpha from 0 to 1 over 0.3
        /// s. The sprite is looked up again into a local that shadows the field.
        /// </summary>
        private System.Collections.IEnumerator AsyncAlphaAnimation(UniRx.IObserver<UniRx.Unit> observer)
        {
            var sprite = this.GetChildComponent<UISprite>(Controls.Sprite);

            this.isAlphaAnimate = true;
            iTweenWrapper.iTweenValueTo (sprite.gameObject,
                FromAlpha,
                ToAlpha,
                Duration,
                x => sprite.alpha = (float)x,
                (object value) =>
                {
                    this.isAlphaAnimate = true;
                },
                value =>
                {
                    this.isAlphaAnimate = false;
                }, iTween.LoopType.none,
                iTween.EaseType.linear
            );
            while(this.isAlphaAnimate) yield return null;
            observer.OnNext (UniRx.Unit.Default);
        }

        /// <summary>
        /// コントロールの一覧定義.
        /// </summary>
        private enum Controls
        {
            [StringValue("Sprite")]
            Sprite,
        }
    }
}
