/*
 * Display details for a gacha, with separate cost info for single and continuous draws. The
 * sprite-name properties pick a daily sprite first, then a counter-based discount sprite, and
 * otherwise return nothing.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ガチャ情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class GachaInfo
	{
		public string[] image_urls;
		public GachaCostInfo once_gacha_cost_info;
		public bool once_discount_daily_flag;
		public string once_hit_surely_sprite_name;
		public GachaCostInfo continuous_gacha_cost_info;
		public bool continuous_discount_daily_flag;
		public string continuous_hit_surely_sprite_name;
		public bool only_once_flag;
		public string detail_webview_url;

		/// <summary>
		/// 単発割引中フラグ
		/// </summary>
		private bool IsOnceDiscount
		{
			get
			{
				// A max count of 0 means there is no limited discount, so the play counter is
				// ignored.
				if (once_gacha_cost_info.discount_max_count == 0)
				{
					return false;
				}
				// Example: a max of 1 with 0 plays gives true; after 1 play it gives false.
				return once_gacha_cost_info.discount_play_count < once_gacha_cost_info.discount_max_count;
			}
		}

		/// <summary>
		/// 10連割引中フラグ
		/// </summary>
		private bool IsContinuousDiscount
		{
			get
			{
				if (continuous_gacha_cost_info.discount_max_count == 0)
				{
					return false;
				}
				return continuous_gacha_cost_info.discount_play_count < continuous_gacha_cost_info.discount_max_count;
			}
		}

		/// <summary>
		/// AD単発シート名
		/// </summary>
		internal string AdOnceSpriteName
		{
			get
			{
				// The daily flag takes priority over the counter discount. With neither, the empty
				// string means no sprite.
				if (once_discount_daily_flag)
				{
					return "daily_gacha_stone_1";
				}
				if (IsOnceDiscount)
				{
					return "firsttime_gacha_stone_1";
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// AD10連シート名
		/// </summary>
		internal string AdContinuousSpriteName
		{
			get
			{
				// Same order as the single-draw sprite: daily flag first, then counter discount,
				// otherwise empty.
				if (continuous_discount_daily_flag)
				{
					return "daily_gacha_stone_20";
				}
				if (IsContinuousDiscount)
				{
					return "firsttime_gacha_stone_20";
				}
				return string.Empty;
			}
		}
	}
}
