/*
 * Plays the login-bonus text animation once and lets a coroutine wait for it to end.
 * CreateInstance wires the animator's finish event so that it clears isAnimate. On its first call
 * AsyncAnimation starts the "loginbonus" state, then waits frame by frame until that event fires
 * and emits one Unit.
 */
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Util;
using UniRx;
using UnityEngine;

namespace App.View.LoginBonus
{
    /// <summary>
    /// ログインボーナス - テキストアニメーション View.
    /// </summary>
    internal sealed class LoginBonusTextAnimationView : MonoBehaviour
    {
        /// <summary>
        /// アニメーション名
        /// </summary>
        private const string AnimationName = "loginbonus";

        /// <summary>
        /// Prefab パス.
        /// </summary>
        private static readonly string PrefabPath =
            PrefabDirectoryPath.ViewLoginBonus.StringValue() + typeof(LoginBonusTextAnimationView).Name;

        /// <summary>
        /// Animator の参照内部実装.
        /// </summary>
        private Animator animator;

        /// <summary>
        /// アニメーションが開始されているかどうか.
        /// </summary>
        private bool isAnimationStarted;

        /// <summary>
        /// アニメーション再生中かどうか.
        /// </summary>
        private bool isAnimate;

        /// <summary>
        /// View のインスタンスを生成します.
        /// </summary>
        /// <returns>View のインスタンス.</returns>
        /// <param name="parent">このオブジェクトの親.</param>
        public static LoginBonusTextAnimationView CreateInstance(GameObject parent)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var obj = NGUITools.AddChild(parent, prefab);
            obj.name = typeof(LoginBonusTextAnimationView).Name;

            var view = obj.GetComponent<LoginBonusTextAnimationView>();
            view.animator = obj.GetComponent<Animator>();
            // Without this handler isAnimate would stay true, and AsyncAnimation would never emit.
            obj.GetComponent<AnimatorFinishEventTrigger>().OnFinishAnimation += _ => { view.isAnimate = false; };
            return view;
        }

        /// <summary>
        /// アニメーションを再生し、終了まで待ちます.
        /// </summary>
        /// <returns>The async animation.</returns>
        internal System.Collections.IEnumerator AsyncAnimation(UniRx.IObserver<UniRx.Unit> observer)
        {
            // Later calls skip PlayAnimation and only wait; once the finish event has fired they
            // emit at once.
            if (!this.isAnimationStarted)
            {
                this.PlayAnimation();
                yield return null;
            }

            while (this.isAnimate) yield return null;
            // Only OnNext is sent here; OnCompleted is not called.
            observer.OnNext (UniRx.Unit.Default);
        }

        /// <summary>
        /// アニメーションを開始します.
        /// </summary>
        private void PlayAnimation()
        {
            // Both flags are set before Play so that the waiting loop in AsyncAnimation sees
            // isAnimate as true.
            this.isAnimationStarted = true;
            this.isAnimate = true;
            this.animator.Play(AnimationName);
        }
    }
}
