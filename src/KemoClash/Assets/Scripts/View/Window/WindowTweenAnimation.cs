using System;
using App.Common;
using UnityEngine;

namespace App.View.Window
{
	/// <summary>
	/// ウィンドウの開閉アニメーション.
	/// </summary>
	internal static class WindowTweenAnimation
	{
		private const float Duration = 0.2f;

		/// <summary>
		/// ウィンドウの拡大縮小のTweenを用意する(再生はしない)
		/// </summary>
		internal static TweenScale GetTweenScale(GameObject window)
		{
			var tween = window.GetComponent<TweenScale>();
			if (tween == null) { tween = window.AddComponent<TweenScale>(); }
			tween.from = Vector3.zero;
			tween.to = Vector3.one;
			tween.duration = Duration;
			tween.method = UITweener.Method.EaseOut;
			tween.enabled = false;
			return tween;
		}

		/// <summary>
		/// 開く(reverse=false)・閉じる(reverse=true)アニメーションを再生し、終わったらonCompleteを呼ぶ
		/// </summary>
		internal static void Play(this UITweener tween, bool reverse, Action onComplete)
		{
			iTweenWrapper.Play(tween, reverse, onComplete);
		}
	}
}
