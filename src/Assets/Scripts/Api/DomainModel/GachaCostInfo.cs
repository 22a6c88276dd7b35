/*
 * Cost of one draw option: its lottery count, its stone prices and the discount counters that
 * GachaInfo compares.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ガチャコスト情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class GachaCostInfo
	{
		public int lottery_count;
		public string description;
		public int require_free_stone_num;
		public int require_charge_stone_num;
		public int discount_max_count;
		public int discount_play_count;
		public int discount_charge_stone_num;
	}
}
