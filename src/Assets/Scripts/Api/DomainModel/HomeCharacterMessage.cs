/*
 * A home-screen character message keyed by category, gender, personality and app time zone, with a
 * start and end time. Three of the keys are parsed into enums on each read.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ホームキャラクターメッセージドメインモデル
	/// </summary>
	[Serializable]
	public sealed class HomeCharacterMessage
	{
		public string category_key;
		public string gender_key;
		public string personality_key;
		public string message;
		public long start_time;
		public long end_time;
		public string app_time_zone_key;

		/// <summary>
		/// カテゴリキー
		/// </summary>
		public HomeCharacterMessageCategory HomeCharacterMessageCategory
		{
			get
			{
				// Each parse throws if the key is null or matches no member; personality_key has
				// no parsed form.
				return (HomeCharacterMessageCategory) Enum.Parse(typeof (HomeCharacterMessageCategory), category_key);
			}
		}

		/// <summary>
		/// 性別
		/// </summary>
		public GenderType GenderType
		{
			get { return (GenderType) Enum.Parse(typeof (GenderType), gender_key); }
		}

		/// <summary>
		/// アプリケーションタイムゾーン
		/// </summary>
		public AppTimeZone AppTimeZone
		{
			get { return (AppTimeZone) Enum.Parse(typeof (AppTimeZone), app_time_zone_key); }
		}
	}
}
