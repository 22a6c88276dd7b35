/*
 * Spawns a looping sparkle animation as a child of a given object. CreateInstance picks one of two
 * prefab variants from the parent's name, instantiates it and caches its sprite animation.
 * RunAnimation then restarts that animation every three seconds until the object is disabled. With
 * autoStartAnimation false, the caller must call RunAnimation itself.
 */
using App.Define;
using System;
using UniRx;
using UnityEngine;

namespace App.View.Character.Common
{
    /// <summary>
    /// キラキラエフェクトビュー
    /// </summary>
    sealed class TwinkleEffectView : MonoBehaviour
    {
        private static readonly string BasePrefabPath = Define.Resource.PrefabDirectoryPath.ViewCharacterCommon.StringValue();
        private UISpriteAnimation uiSpriteAnim;
        #region Initializer
        /// <summary>
        /// Game Objectからインスタンス取得
        /// </summary>
        public static TwinkleEffectView CreateInstance(GameObject parent, bool autoStartAnimation = true)
        {
            string prefabPath;
            // Only a parent named exactly "CharacterIconView" gets the 120 variant; every other
            // parent gets 100.
            if (parent.name == typeof(CharacterIconView).Name) {
                prefabPath = BasePrefabPath + "TwinkleEffectView120";
            } else {
                prefabPath = BasePrefabPath + "TwinkleEffectView100";
            }
            var res = Resources.Load<GameObject>(prefabPath);
            var go = NGUITools.AddChild(parent, res);
            go.name = typeof(TwinkleEffectView).Name;

            var viewReference = go.GetComponent<TwinkleEffectView>();
            viewReference.uiSpriteAnim = go.GetComponent<UISpriteAnimation>();
            // uiSpriteAnim is assigned first because RunAnimation dereferences it on every tick.
            if (autoStartAnimation) viewReference.RunAnimation();

            return viewReference;
        }
        #endregion

        /// <summary>
        /// アニメーションを開始する
        /// </summary>
        internal void RunAnimation()
        {
            // 3秒間隔でループ
            Observable.Interval(TimeSpan.FromSeconds(3))
                .TakeUntilDisable(this)
                .Subscribe(_ => {
                    // アニメーションを最初の状態にして再生する
                    uiSpriteAnim.ResetToBeginning();
                    // After the reset, Play is called only if the animation is stopped. The
                    // interval first fires three seconds after RunAnimation and ends through
                    // TakeUntilDisable, so re-enabling does not restart it; AddTo disposes it with
                    // the object.
                    if (!uiSpriteAnim.isPlaying) uiSpriteAnim.Play();
                })
                .AddTo(this);
        }
    }
}
