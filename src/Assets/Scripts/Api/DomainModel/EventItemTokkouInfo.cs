/*
 * Data record for one event item with its amount and tokkou info. ItemInfo resolves item_key
 * against the cached static item list on every read and returns null when no item has that key.
 */
using System;
using System.Linq;
using App.Data.Cache;

namespace App.Api.DomainModel
{
	/// <summary>
	/// アイテムドメインモデル
	/// </summary>
	[Serializable]
	public sealed class EventItemTokkouInfo
	{
		public string item_key;
		public EventItemAmountInfo[] amount_infos;
		public TokkouInfo[] tokkou_infos;
		public float leverage;
		public int amount_base;
		public int amount_plus;

        /// <summary>
        /// アイテム情報
        /// </summary>
        public ItemInfo ItemInfo
        {
            get { return MonsumCache.StaticData.item_infos.FirstOrDefault(x => x.key == item_key); }
        }

	}
}
