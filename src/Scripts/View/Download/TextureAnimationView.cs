/*
 * Cycles a background through twelve textures while downloading. CreateInstance loads the prefab
 * and textures 001 to 012 from the DownloadTexture directory. Play chains one coroutine per
 * texture: fade in over 1.5 seconds, hold 4, fade out over 1.5, so one cycle takes 12 × 7 = 84
 * seconds. The last texture's coroutine emits a value instead of completing, which makes Play
 * dispose the chain and start over; Stop ends it.
 */
using System;
using System.Linq;
using System.Collections;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Util;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Download
{
    using Path = App.Define.Resource.DirectoryPath;

	/// <summary>
    /// ダウンロードシーンのアニメ取得背景用.
	/// </summary>
    internal sealed class TextureAnimationView : MonoBehaviour
    {
        #region UI control
        
		private enum Controls
		{
            [StringValue("Texture")]
			Texture,
		}

		#endregion

		#region public

        public static TextureAnimationView CreateInstance(GameObject parent)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);

            var view = NGUITools.AddChild(parent, prefab);
            view.name = typeof(TextureAnimationView).Name;

            var result = view.GetComponent<TextureAnimationView>();

			result.uiTexture = view.GetChildComponent<UITexture>(Controls.Texture);
            // x runs from 1 to 12 and "{0:D3}" pads it to three digits, so 1 gives "001" and 12
            // gives "012".
            result.textures = Enumerable.Range(1, MaxPage)
                .Select(x => UnityEngine.Resources.Load<Texture2D>(Path.DownloadTexture.StringValue() + String.Format("{0:D3}", x))) 
                .ToArray();
            return result;
        }
        
        internal void Play()
        {
            // Concat runs the coroutines one after another and moves on as each completes. The
            // restarting emit comes only after seconds of yields, by which time animStream is
            // assigned.
            animStream = textures
                .Select(x => Observable.FromCoroutine<Unit>(y => AsyncSwitchTexture(y, x)))
                .Concat()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    animStream.Dispose();
                    Play();
                }).AddTo(this);
        }

        /// <summary>
        /// Requires an earlier Play, since animStream is set only there.
        /// </summary>
        internal void Stop()
        {
            animStream.Dispose();
            uiTexture.gameObject.Stop();
        }

        #endregion

		#region private 

        private const int MaxPage = 12;
		
        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewDownload.StringValue() + typeof(TextureAnimationView).Name;
        private static readonly float WaitSec = 4.0f;
        private static readonly float FadeSec = 1.5f;
        
        private UITexture uiTexture;
        private Texture2D[] textures;
		
        private IDisposable animStream;

        IEnumerator AsyncSwitchTexture(IObserver<Unit> observer, Texture2D texture)
        {
            // テクスチャを切り替え
            uiTexture.alpha = 0f;
            uiTexture.mainTexture = texture;
            // フェードイン
            float from = 0, to = 1, duration = FadeSec;            
            yield return new TweenAlphaCoroutines(uiTexture, from, to, duration);
            // ウエイト
			yield return new WaitForSeconds(WaitSec);
            // フェードアウト
            from = 1; to = 0;
            yield return new TweenAlphaCoroutines(uiTexture, from, to, FadeSec);

			// 終了処理
            if (texture == textures.Last())
            {
                observer.OnNext(Unit.Default);
            }
            else
            {
                observer.OnCompleted();
            }
        }
        #endregion
    }
}
