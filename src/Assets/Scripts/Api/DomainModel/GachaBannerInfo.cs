/*
 * Pairs a gacha key with the image URL of its banner.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ガチャバナー情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class GachaBannerInfo
	{
		public string gacha_key;
		public string image_url;
	}
}
