/*
 * Owned count of one item. All exposes the dynamic-data cache's list, which ItemInfo.Amount
 * searches by key.
 */
using System;
using System.Linq;
using App.Data.Cache;

namespace App.Api.DomainModel
{
	/// <summary>
	/// アイテム個数情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class ItemAmountInfo
	{
		public string item_key;
		public int amount;

		/// <summary>
		/// アイテム情報
		/// </summary>
		public ItemInfo ItemInfo
		{
			// Null when the key is not in the static item list.
			get { return ItemInfo.All.FirstOrDefault(x => x.key == item_key); }
		}

		/// <summary>
		/// 全要素
		/// </summary>
		public static ItemAmountInfo[] All
		{
			get { return MonsumCache.DynamicData.item_amount_infos; }
		}
	}
}
