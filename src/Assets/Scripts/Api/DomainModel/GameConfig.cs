/*
 * Server game settings: stamina, box expansion, continue and stone costs, plus the keys of special
 * items. Item properties look those keys up in the static item list. The static members read this
 * config from the static-data cache and compare the storage requirement with the available space
 * that a utility reports.
 */
using System;
using System.Linq;
using App.Data.Cache;
using App.Util;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ゲーム設定ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class GameConfig
	{
		public int stamina_recovery_interval;
		public int stamina_recovery_num;
		public int stamina_recovery_free_stone_cost;
		public int stamina_recovery_charge_stone_cost;
		public int expand_character_box_free_stone_cost;
		public int expand_character_box_charge_stone_cost;
		public int expand_character_box_once_num;
		public int expand_friend_box_free_stone_cost;
		public int expand_friend_box_charge_stone_cost;
		public int expand_friend_box_once_num;
		public int max_rank;
		public int max_character_box;
		public int max_expand_friend_box;
		public int continue_free_stone_cost;
		public int continue_charge_stone_cost;
		public int max_free_stone;
		public int max_charge_stone;
		public string free_stone_item_key;
		public string charge_stone_item_key;
		public string medal_gold_item_key;
		public string medal_silver_item_key;
		public string medal_bronze_item_key;
		public string friend_point_item_key;
		public int max_gift_list;
		public string tutorial_stage_key;
		public string tutorial_support_code;
		public string tutorial_mission_key;
		public int required_storage_capacity_megabyte;

		/// <summary>
		/// フリーストーン
		/// </summary>
		public ItemInfo FreeStone
		{
			// Each item getter searches ItemInfo.All on every read and returns null if the key is
			// absent. It throws when static data is not loaded, because ItemInfo.All dereferences
			// it directly.
			get { return ItemInfo.All.FirstOrDefault(x => x.key == free_stone_item_key); }
		}

		/// <summary>
		/// チャージストーン
		/// </summary>
		public ItemInfo ChargeStone
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == charge_stone_item_key); }
		}

		/// <summary>
		/// 金メダル
		/// </summary>
		public ItemInfo GoldMedal
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == medal_gold_item_key); }
		}

		/// <summary>
		/// 銀メダル
		/// </summary>
		public ItemInfo SilverMedal
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == medal_silver_item_key); }
		}

		/// <summary>
		/// 銅メダル
		/// </summary>
		public ItemInfo BronzeMedal
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == medal_bronze_item_key); }
		}

		/// <summary>
		/// フレンドポイント
		/// </summary>
		public ItemInfo FriendPoint
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == friend_point_item_key); }
		}

		/// <summary>
		/// ゲーム設定
		/// </summary>
		public static GameConfig Cache
		{
			// Returns null rather than throwing before static data is loaded, so callers must
			// check for null.
			get { return MonsumCache.StaticData != null ? MonsumCache.StaticData.game_config : null; }
		}

		/// <summary>
		/// 必要ストレージ容量が足りているか
		/// </summary>
		public static bool IsRequiredStorageCapacity
		{
			// The comparison is strict: needing exactly the available amount counts as not enough.
			get { return RequiredStorageCapacity < MonsumUtil.AvailableStorageMB; }
		}

		/// <summary>
		/// 必要ストレージ容量
		/// </summary>
		public static int RequiredStorageCapacity
		{
			// Subtracts the data already stored from the configured requirement, so the result can
			// be zero or negative. Example: a requirement of 500 with 320 stored gives 180. Cache
			// is dereferenced without a check, so static data must be loaded first.
			get { return Cache.required_storage_capacity_megabyte - MonsumUtil.PersistentDataTotalMB; }
		}
	}
}
