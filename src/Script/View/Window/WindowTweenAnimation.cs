/*
 * Supplies the scale tween that PopupView plays forward to open and in reverse to close. The same
 * TweenScale on the container is reused, or added once, and reset to zero-to-one over 0.2 seconds.
 * It is left disabled so it does not start by itself.
 */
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
	}
}
