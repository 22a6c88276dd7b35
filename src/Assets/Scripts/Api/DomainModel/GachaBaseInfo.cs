/*
 * Common entry for one gacha. It holds raw strings from the server, nested gacha and friend-gacha
 * details, and flags derived from the key and type; IsEventEnd is set by callers.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ガチャ基本情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class GachaBaseInfo
	{
		private const string BeginnerPackKey = "beginner";
		public const string FriendGachaKey = "friend";
		public string gacha_key;
		public string gacha_type;
		public string name;
		public string display_end_time;
		public long time_left;
		public bool show_time_left_flag;
		public GachaInfo gacha_info;
		public FriendGachaInfo friend_gacha_info;

		/// <summary>
		/// ガチャタイプ
		/// </summary>
		public GachaType GachaType
		{
			// Parses gacha_type on each read, and throws if the string names no GachaType member.
			get { return (GachaType) Enum.Parse(typeof (GachaType), gacha_type); }
		}

		/// <summary>
		/// イベント終了フラグ
		/// </summary>
		internal bool IsEventEnd { get; set; }

		/// <summary>
		/// ビギナーセットガチャフラグ
		/// </summary>
		internal bool IsBeginnerPack
		{
			// Exact, case-sensitive match against the beginner key.
			get { return gacha_key == BeginnerPackKey; }
		}
	}
}
