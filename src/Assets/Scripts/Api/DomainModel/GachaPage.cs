/*
 * Data for the gacha screen. DisplayBannerList keeps only the banners whose gacha still has time
 * left, measured from DataGetTime.
 */
using System;
using System.Linq;
using App.Util;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ガチャ画面情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class GachaPage
	{
		public GachaBannerInfo[] gacha_banner_infos;
		public GachaBaseInfo[] gacha_base_infos;

		/// <summary>
		/// データ取得時刻
		/// </summary>
		public long DataGetTime { get; set; }

		/// <summary>
		/// ガチャバナーリスト
		/// </summary>
		public GachaBannerInfo[] DisplayBannerList
		{
			get
			{
				return
					gacha_banner_infos.Where(x =>
						{
							// First throws if a banner key matches no base info, and DataGetTime
							// must be set before this is read.
							var gachaInfo = gacha_base_infos.First(y => y.gacha_key == x.gacha_key);
							// The end time is DataGetTime plus time_left, converted by
							// DateTimeUtil, minus the current UTC time. A banner is kept only
							// while that difference is positive.
							var timeSpan =
								DateTimeUtil.CreateDateTime(DataGetTime + gachaInfo.time_left) -
								DateTime.Now.ToUniversalTime();
							return timeSpan.TotalSeconds > 0;
						})
						.ToArray();
			}
		}
	}
}
