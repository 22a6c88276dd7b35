/*
 * Extension methods that start or stop tweens. Play delegates to iTweenWrapper. Stop halts iTween
 * on the object and then disables its NGUI tweeners.
 */
using System;
using App.Common;
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// Tweenの再生・停止の拡張メソッド.
    /// </summary>
    public static class TweenEx
    {
        /// <summary>
        /// 順方向(reverse=false)・逆方向(reverse=true)に再生し、終わったらonCompleteを呼ぶ
        /// </summary>
        public static void Play(this UITweener tween, bool reverse, Action onComplete)
        {
            iTweenWrapper.Play(tween, reverse, onComplete);
        }

        /// <summary>
        /// オブジェクトで動いているTweenを止める
        /// </summary>
        public static void Stop(this GameObject go)
        {
            iTweenWrapper.Stop(go);
            // Only tweeners on this object itself are disabled, not those on its children.
            foreach (var tween in go.GetComponents<UITweener>())
            {
                tween.enabled = false;
            }
        }
    }
}
