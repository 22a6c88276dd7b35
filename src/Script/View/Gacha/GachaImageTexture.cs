/*
 * Swaps a gacha image with a cross-fade. The texture fades out over half a second, the new image
 * is taken from the image cache at the texture's current size, then it fades back in and the
 * caller's callback runs. Component references are fetched in OnEnable, so the setters and
 * ChangeImage need the object to have been enabled first.
 */
using App.Common;
using App.Data.Cache;
using System;
using UnityEngine;

namespace App.View.Gacha {
    public sealed class GachaImageTexture : MonoBehaviour {
        /// <summary>
        /// The cached image is requested at the UITexture's current width and height.
        /// </summary>
        internal string ImageUrl { set { uiTexture.mainTexture = MonsumCache.GetCacheImage(CacheImageType.GachaImage, value, uiTexture.width, uiTexture.height); } }
        internal UIScrollView targetScrollView { set { uiDrag.scrollView = value; } }
        private UITexture uiTexture;
        private UIDragScrollView uiDrag;

        void OnEnable() {
            uiTexture = GetComponent<UITexture>();
            uiDrag = GetComponent<UIDragScrollView>();
        }

        internal void ChangeImage(string imageUrl, Action onComplete) {
            Action<object> oncomplete = (_) => {
                // Unity's overloaded comparison makes this false once the object is destroyed, so
                // a tween that finishes afterward does nothing.
                if (this != null) {
                    ImageUrl = imageUrl;
                    FadeOut(onComplete);
                }
            };
            iTweenWrapper.iTweenValueTo(gameObject, 1.0f, 0.0f, 0.5f, obj => { uiTexture.alpha = (float)obj; }, null, oncomplete, iTween.LoopType.none, iTween.EaseType.linear, "");
        }

        /// <summary>
        /// Tweens alpha from 0 up to 1 over half a second, then runs onComplete.
        /// </summary>
        private void FadeOut(Action onComplete) {
            var oncomplete = new Action<object>((_) => {
                onComplete();
            });
            iTweenWrapper.iTweenValueTo(gameObject, 0.0f, 1.0f, 0.5f, obj => { if (this != null) uiTexture.alpha = (float)obj; }, null, oncomplete, iTween.LoopType.none, iTween.EaseType.linear, "");
        }
    }
}
