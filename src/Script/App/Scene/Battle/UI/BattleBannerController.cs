/*
 * Plays banner fades under this singleton's transform. ShowHideBanner finds the descendant named
 * banner_ plus the enum name and plays its UIPlayTween forward to show or backward to hide;
 * CloseAllBanners plays every direct child backward. Both set TweenAlpha duration to 0.2 seconds
 * first, so every banner needs a TweenAlpha and a UIPlayTween.
 */
using UnityEngine;
using App.Common;
using App.Define;
using App.Util;

namespace App.Scene.Battle.UI
{
    /// <summary>
    /// バナーコントローラ
    /// </summary>
    public sealed class BattleBannerController : Singleton<BattleBannerController>
    {
        /// <summary>
        /// バナーを表示非表示
        /// </summary>
        public void ShowHideBanner(MessageBannerType messageBannerType, bool state)
        {
            Transform trBanner = transform.GetChildTransformRecursive(string.Format("banner_{0}", messageBannerType.ToString()),true);
            trBanner.GetComponent<TweenAlpha>().duration = 0.2f;
            trBanner.GetComponent<UIPlayTween>().Play(state);
        }
        public void CloseAllBanners()
        {
            for(int i = transform.childCount-1; i >= 0; i--) {
                var transformBanner = transform.GetChild(i);
                transformBanner.GetComponent<TweenAlpha>().duration = 0.2f;
                transformBanner.GetComponent<UIPlayTween>().Play(false);
            }
        }
    }
}
