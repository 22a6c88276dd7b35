/*
 * Static item master data: key, name and category. It has a CSV constructor, a key lookup over the
 * cached list, the owned count taken from ItemAmountInfo, localized unit names by category, and
 * texture loading through the asset bundle manager.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Data;
using App.Data.Cache;
using App.Localize;
using App.Manager;
using UnityEngine;

namespace App.Api.DomainModel
{
	/// <summary>
	/// アイテムドメインモデル
	/// </summary>
	[Serializable]
	public sealed class ItemInfo
	{
		/// <summary>
		/// A texture name is this prefix, an underscore and the item key.
		/// </summary>
		private const string TextureNamePrefix = "item";
		public string key;
		public string name;
		public string category_key;
		public string description;

		#region Constructor

		public ItemInfo()
		{
		}

		public ItemInfo(string[] csv)
		{
			// Reads columns 0 to 2 only, so description stays null for items built from CSV.
			key = csv[0];
			name = csv[1];
			category_key = csv[2];
		}

		#endregion

		#region Property

		/// <summary>
		/// アイテムカテゴリ
		/// </summary>
		public ItemCategory ItemCategory
		{
			// Parsed on each read; throws if category_key names no ItemCategory member, which also
			// makes UnitName throw.
			get { return (ItemCategory) Enum.Parse(typeof (ItemCategory), category_key); }
		}

		/// <summary>
		/// 全要素
		/// </summary>
		public static ItemInfo[] All
		{
			get { return MonsumCache.StaticData.item_infos; }
		}

		/// <summary>
		/// アイテム所持個数
		/// </summary>
		public int Amount
		{
			get
			{
				// No entry means none owned, so 0 is returned instead of throwing.
				var itemAmountInfo = ItemAmountInfo.All.FirstOrDefault(x => x.item_key == key);
				if (itemAmountInfo == null)
				{
					return 0;
				}
				return itemAmountInfo.amount;
			}
		}

		/// <summary>
		/// アイテム単位文字列
		/// </summary>
		internal string UnitName
		{
			get { return GetUnitName(ItemCategory); }
		}

		#endregion

		#region Method

		/// <summary>
		/// テクスチャの非同期読み込み
		/// </summary>
		/// <param name="completion">完了時に呼び出されるコールバック</param>
		public void LoadTextureAsync(Action<Texture> completion)
		{
			// Passes category_key and the composed name to the asset bundle manager. Example: the
			// key potion gives item_potion.
			AssetBundleManager.GetItemAsync<Texture>(AssetBundleTypes.Item, category_key,
				string.Format("{0}_{1}", TextureNamePrefix, key), completion);
		}

		/// <summary>
		/// アイテム取得
		/// </summary>
		public static ItemInfo GetItem(string itemKey)
		{
			// Returns null when no item has the key.
			return All.FirstOrDefault(x => x.key == itemKey);
		}

		/// <summary>
		/// アイテム単位文字列
		/// </summary>
		internal static string GetUnitName(ItemCategory itemCategory)
		{
			// Medals and friend points have their own unit strings; every other category falls
			// back to the default unit.
			switch (itemCategory)
			{
				case ItemCategory.medal:
					return MonsumLocalization.Get(LocalizationKey.medal_unit);
				case ItemCategory.friend_point:
					return MonsumLocalization.Get(LocalizationKey.friend_point_unit);
				default:
					return MonsumLocalization.Get(LocalizationKey.default_item_unit);
			}
		}

		#endregion
	}
}
