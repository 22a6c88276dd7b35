/*
 * Downloads asset bundles, loads game data, then waits for a tap before handing off through
 * OnClickScreen. AfterFadeIn starts a background texture animation and StartDownload.
 * StartDownload builds a DownloadInfo from LatestAssetBundleData, which must be set before
 * fade-in, deletes listed bundles and starts five request chains per bundle type. Each chain in
 * DownloadAssetBundle takes the next item of its type, saves it, records it in MonsumCache and
 * continues until successes plus failures reach MaxCount. OnEndDownload then offers to retry only
 * the failed items, or writes the new resource version and runs StartGameDataLoad.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using App.Api.EnumModel;
using App.Common;
using App.Data;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.Manager;
using App.Scene.Common;
using App.Util;
using App.View.Common;
using App.View.Window;
using UniRx;
using UnityEngine;

namespace App.View.Download
{
	/// <summary>
    /// アセットバンドルダウンロード用UI. 
	/// </summary>
	internal sealed class DownloadSceneView : MonsumSceneViewBase
	{
		#region UI control

		private enum Controls
		{
            [StringValue("Container")]
            Container,

            [StringValue("Container/DownloadStatusPanel")]
            DownloadStatusPanel,

            [StringValue("Container/DownloadStatusPanel/Container/TapScreen")]
            TapScreen,

            [StringValue("Container/DownloadStatusPanel/Container/TapScreen/TapArea")]
            TapArea,

            [StringValue("Container/DownloadStatusPanel/Container/DownloadStatus")]
            DownloadStatus,

            [StringValue("Container/DownloadStatusPanel/Container/DownloadStatus/LoadingLabel")]
            LoadingLabel,

            [StringValue("Container/DownloadStatusPanel/Container/DownloadStatus/CounterLabel")]
            DownloadCounterLabel,

            [StringValue("Container/DownloadStatusPanel/Container/DownloadStatus/Attention")]
            AttentionLabel,
		}

		#endregion

		#region event

		public Action OnClickScreen { get; set; }

        public Action OnFailDownload { get; set; }
		
		#endregion

        
		#region view life-cycle

        public override bool ShowHeader
		{
			get { return false; }
		}

		public override bool ShowFooter
		{
			get { return false; }
		}

		public AssetBundleData LatestAssetBundleData { private get; set; }

		private DownloadInfo downloadInfo;

		private TextureAnimationView textureAnimation;
		
		public override void OnEnableChanged(bool enable)
		{
			// Runs every frame while enabled. downloadInfo stays null until StartDownload, so the
			// label and gauge are left alone before then.
			if (enable)
			{
                GetChildComponent<UILabel>(Controls.LoadingLabel).text = MonsumLocalization.Get(LocalizationKey.loading_message_downloading);
				var infoLabel = GetChildComponent<UILabel>(Controls.DownloadCounterLabel);
				var downloadGauge = GetChildComponent<UISlider>(Controls.DownloadStatus);
				// ダウンロード進捗状況を監視
				Observable.EveryUpdate().TakeUntilDisable(this).Subscribe(_ =>
				{
					if (downloadInfo != null)
					{
						infoLabel.text = downloadInfo.CounterInfo;
						downloadGauge.value = downloadInfo.GaugeSliderValue;
					}
				}).AddTo(this);
			}
		}

		public override void AfterFadeIn()
		{
			textureAnimation = TextureAnimationView.CreateInstance(FindChildGO(Controls.Container));
			textureAnimation.Play();
			StartDownload();
		}

		#endregion
		
		#region private 

        /// <summary>
        /// Per type, holds the items whose request failed in the current pass. Each pass adds an
        /// empty list per type, and a non-zero total triggers the retry popup.
        /// </summary>
        private readonly Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>> failedDatas
			= new Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>>();

        private string prefixPlatform = "/Android/";

		/// <summary>
		/// Guards the read-modify-write of MonsumCache.AssetBundleData in the success handler.
		/// </summary>
		private object lockObj = new object();

		/// <summary>
		/// ダウンロード開始. 
		/// </summary>
		private void StartDownload()
		{
			downloadInfo = new DownloadInfo(LatestAssetBundleData);
			// On a retry pass the work list is replaced with only the failed items and deletion is
			// skipped. failedDatas is cleared so the loop below can add each type again, since
			// Dictionary.Add throws on a key already present.
			if (failedDatas.Sum(x => x.Value.Count) > 0)
			{
				downloadInfo.NeedDownloadAssetBundleData.Data.Clear();
				failedDatas.ForEach(x =>
				{
					downloadInfo.NeedDownloadAssetBundleData.Data.Add(x.Key, x.Value);	
				});

				downloadInfo.DeleteAssetBundleData.Data.Clear();
				failedDatas.Clear();
			}
			else
			{
				downloadInfo.DeleteAssetBundleData.Data.ForEach(x =>
				{
					// リソースを削除
					x.Value.ForEach(y => AssetBundleManager.DeleteItem(x.Key, y.Name));	
				});
				downloadInfo.DeleteAssetBundleData.Data.Clear();
			}

			// With nothing to fetch, the pass finishes at once. failedDatas is empty here, so this
			// leads straight to the version write and game data load.
			if (downloadInfo.MaxCount == 0)
			{
				OnEndDownload();
				return;
			}


			FindChildGO(Controls.DownloadStatus).SetActive(true);
			// Each call starts a chain that pulls from the per-type list it shares with the other
			// chains. A chain ends when that list is empty, so for a type with two items, three
			// chains end at once.
			downloadInfo.NeedDownloadAssetBundleData.Data.ForEach(x =>
			{
				failedDatas.Add(x.Key, new List<AssetBundleItemInfo>());
				// ダウンロードは一度に5件ずつ実施する
				DownloadAssetBundle(x.Key);
				DownloadAssetBundle(x.Key);
				DownloadAssetBundle(x.Key);
				DownloadAssetBundle(x.Key);
				DownloadAssetBundle(x.Key);
			});
		}
		
		/// <summary>
		/// 指定したファイルをダウンロード & ローカルパスへ保存. 
		/// </summary>
        private void DownloadAssetBundle(AssetBundleTypes type)
		{
			// The first item is removed before it is requested, so the other chains of this type
			// do not fetch it too.
			List<AssetBundleItemInfo> downloadList = downloadInfo.NeedDownloadAssetBundleData.Data[type];
			if (downloadList.Count() == 0)
			{
				return;
			}

			AssetBundleItemInfo item = downloadList.First();
			downloadList.RemoveAt(0);
			// The URL joins AssetBundleUrlPrefix, prefixPlatform, the type's StringValue, a slash
			// and the item name.
			string url = AppDefine.AssetBundleUrlPrefix + prefixPlatform + type.StringValue() + "/" + item.Name;

			// A request that runs past 60 seconds fails with a timeout and lands in the failure
			// handler below.
			IObservable<WWW> www = ObservableWWW.GetWWW(url).Timeout(TimeSpan.FromSeconds(60));
			IDisposable sub = null;
			
			// Download
			sub = www.Subscribe(
				// 成功
				(www_) =>
				{
					if (sub != null) sub.Dispose();

					AssetBundleManager.SaveItem(type, item.Name, www_.bytes);
					downloadInfo.Count++;

					lock (lockObj)
					{
						// キャッシュページをローカルへ保存
						AssetBundleData cache = MonsumCache.AssetBundleData;
						if (cache == null)
						{
							cache = new AssetBundleData();
						}
						
						if (!cache.Data.ContainsKey(type))
						{
							cache.Data.Add(type, new List<AssetBundleItemInfo>());
						}
						cache.Data[type].Add(item);

						MonsumCache.AssetBundleData = cache;
					}
					
					// 取得終了した場合は次のページをダウンロード
					if (failedDatas.Sum(x => x.Value.Count) + downloadInfo.Count == downloadInfo.MaxCount)
					{
						OnEndDownload();
					}
					else
					{
						DownloadAssetBundle(type);
					}
				}, 
				// 失敗
				(Exception error) =>
				{
					if (sub != null) sub.Dispose();
					// The item goes into this pass's failures instead of the cache, so a retry
					// requests it again.
					failedDatas[type].Add(item);

					// 取得終了した場合は次のページをダウンロード
					if (failedDatas.Sum(x => x.Value.Count) + downloadInfo.Count == downloadInfo.MaxCount)
					{
						OnEndDownload();
					}
					else
					{
						DownloadAssetBundle(type);
					}
				});
		}
		
		/// <summary>
		/// 現在のダウンロード処理を終了し, 次の処理へ進む.
		/// </summary>
		private void OnEndDownload()
		{
			// Any failure shows a confirm popup. Cancel closes it and then runs OnFailDownload;
			// retry closes it and starts a new pass with only the failed items.
			if (failedDatas.Sum(x => x.Value.Count) > 0)
			{
                PopupManager.Instance.ShowConfirm(
					LocalizationKey.confirm_message_retry_download,
					LocalizationKey.retry_infomation,
					new PopupButtonInfo
					{
						TitleKey = LocalizationKey.btn_cancel,
						OnClick = () =>
						{
                            PopupManager.Instance.Close(OnFailDownload);
						}
					},
					new PopupButtonInfo
					{
						TitleKey = LocalizationKey.btn_retry,
						OnClick = () =>
						{
							PopupManager.Instance.Close(() =>
							{
								StartDownload();
							});
						}
					}, false, true
				);
				return;
			}

			FindChildGO(Controls.DownloadStatus).SetActive(false);

			// ダウンロードに成功した場合はリソースバージョンを上書き
			AssetBundleData cache = MonsumCache.AssetBundleData ?? new AssetBundleData();
			cache.ResourceVersionCode = LatestAssetBundleData.ResourceVersionCode;
			MonsumCache.AssetBundleData = cache;
			MonsumCache.ResourceVersionCode = LatestAssetBundleData.ResourceVersionCode;
			StartGameDataLoad();
		}
		
		/// <summary>
		/// 静的リソース(マスタデータ)の取得開始. 
		/// </summary>
		private void StartGameDataLoad()
		{
			var dlStatus = FindChildGO(Controls.DownloadStatus);
            // The count callback passed below writes into this new DownloadInfo, so the per-frame
            // loop in OnEnableChanged now shows game-data progress.
            downloadInfo = new DownloadInfo(MonsumCache.DynamicData);
            GetChildComponent<UILabel>(Controls.LoadingLabel).text = MonsumLocalization.Get(LocalizationKey.loading_message_game_data);
			FindChildGO(Controls.AttentionLabel).SetActive(false);
			FindChildGO(Controls.DownloadCounterLabel).SetActive(false);
			dlStatus.SetActive(true);

			ViewCacheController.Instance.InitCharacterScrollView(true, () =>
			{
				// ダウンロード終了
				if (dlStatus != null)
				{
					dlStatus.SetActive(false);
				}
				FindChildGO(Controls.TapScreen).SetActive(true);
				GetChildComponent<BoxCollider2D>(Controls.Container).enabled = true;

				// 画面をタップ時, 次のページへ遷移
				GetChildComponent<UIWidget>(Controls.Container).OnClickAsObservable(0.05)
					.FirstOrDefault()
					.Subscribe(_ =>
					{
						// Only the first tap is handled: it stops the background animation, plays
						// the button sound and hands off through OnClickScreen. OnClickScreen is
						// called without a null check, so it must be assigned beforehand.
						textureAnimation.Stop();
                        Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button);
						OnClickScreen();
					})
					.AddTo(this);
			}, count => downloadInfo.Count = count);

			ViewCacheController.Instance.LoadStaticItemTexture();
		}
		#endregion
	}
}
