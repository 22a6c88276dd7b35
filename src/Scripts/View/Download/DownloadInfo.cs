/*
 * Tracks download progress as Count against MaxCount and, for asset bundles, works out what to
 * fetch and what to delete. It compares the cached bundle list with the latest one. Bundles whose
 * name is gone are marked for deletion, and new bundles or bundles whose version changed are
 * marked for download. With no cache, the whole latest list is downloaded. The other constructor
 * sizes progress by the user's character count.
 */
using System.Collections.Generic;
using System.Linq;
using App.Api.DynamicDatas;
using App.Common;
using App.Data;
using App.Data.Cache;

namespace App.View.Download
{
	internal sealed class DownloadInfo
	{
		private int _count;

		internal class DownloadDataInfo
		{
			internal AssetBundleTypes AssetBundleType { get; set; }

			internal string Name { get; set; }
		}

		private AssetBundleData _needDownloadAssetBundleData = new AssetBundleData();
		private AssetBundleData _deleteAssetBundleData = new AssetBundleData();

		internal DownloadInfo(AssetBundleData latestAssetBundleData)
		{
			var beforeData = MonsumCache.AssetBundleData;

			// No cached list: everything is downloaded, and the delete list stays empty.
			if (beforeData == null)
			{
				NeedDownloadAssetBundleData = latestAssetBundleData;

				MaxCount = NeedDownloadAssetBundleData.Data.Sum(x => x.Value.Count());

				return;
			}
			
			// delete data
			var deleteData = new Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>>();
			beforeData.Data.ForEach(x =>
			{
				if (!latestAssetBundleData.Data.ContainsKey(x.Key))
				{
					deleteData.Add(x.Key, x.Value);
					return;
				}

				var latestItems = latestAssetBundleData.Data[x.Key];
				// Items match by name only, so a changed version does not cause deletion; before
				// {a v1, b v1} and latest {a v2} deletes b only. Types with nothing to delete
				// still get an empty list.
				deleteData.Add(x.Key,
					x.Value
						.Where(y => !latestItems.Any(z => z.Name == y.Name))
						.ToList());
			});
			DeleteAssetBundleData = new AssetBundleData(deleteData);
			
			// need download data
			var downloadData = new Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>>();
			latestAssetBundleData.Data.ForEach(x =>
			{
				if (!beforeData.Data.ContainsKey(x.Key))
				{
					downloadData.Add(x.Key, x.Value);
					return;
				}

				var beforeItems = beforeData.Data[x.Key];
				// Items are kept unless the same name and version existed before; in the example
				// above, a v2 is downloaded.
				downloadData.Add(x.Key,
					x.Value
						.Where(y => !beforeItems.Any(z => z.Name == y.Name && z.Version == y.Version))
						.ToList());
			});
			NeedDownloadAssetBundleData = new AssetBundleData(downloadData);
			
			MaxCount = NeedDownloadAssetBundleData.Data.Sum(x => x.Value.Count());
		}

		internal DownloadInfo(DynamicDataResponse dynamicData)
		{
			Count    = 0;
			MaxCount = dynamicData.user_character_infos.Length;
		}

		internal int Count
		{
			get
			{
				// Capped, so a count of 12 against 10 reports 10 and progress never passes 100%.
				return System.Math.Min(_count, MaxCount);
			}
			set
			{
				_count = value;
			}
		}

		internal int MaxCount { get; private set; }

		internal string CounterInfo
		{
			get
			{
				return string.Format("({0}/{1})", Count, MaxCount);
			}
		}

		internal float GaugeSliderValue
		{
			get
			{
				// When MaxCount is 0, 0/0 in float gives NaN.
				return (float)Count / MaxCount;
			}
		}

		internal bool IsFinish
		{
			get
			{
				// True immediately when MaxCount is 0.
				return Count == MaxCount;
			}
		}

		internal bool NeedDownload
		{
			get
			{
				// The per-type lists may be empty, so this checks for at least one item, not just
				// one type.
				return NeedDownloadAssetBundleData.Data.Any(x => x.Value.Any());
			}
		}

		internal AssetBundleData NeedDownloadAssetBundleData
		{
			get { return _needDownloadAssetBundleData; }
			set { _needDownloadAssetBundleData = value; }
		}

		internal AssetBundleData DeleteAssetBundleData
		{
			get { return _deleteAssetBundleData; }
			private set { _deleteAssetBundleData = value; }
		}
	}
}
