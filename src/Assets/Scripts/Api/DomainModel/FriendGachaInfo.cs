/*
 * Friend-point gacha settings whose draw counts are derived from the current friend-point balance
 * in the cached game config.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// フレンドガチャ情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class FriendGachaInfo
	{
		public string description;
		public int need_friend_point;
		public string boost_message;
		public long boost_time_left;

		/// <summary>
		/// ガチャ可能数
		/// </summary>
		public int CanGachaCount
		{
			// The balance is divided as a double and floored, so partial draws are dropped.
			// Example: 250 points with need_friend_point 100 gives floor(2.5) = 2.
			get { return (int) Math.Floor(GameConfig.Cache.FriendPoint.Amount / (double) need_friend_point); }
		}

		/// <summary>
		/// ガチャ可能最大数
		/// </summary>
		public int CanGachaMaxCount
		{
			// Example: a count of 2 stays 2, and a count of 37 becomes 10.
			get { return Math.Min(CanGachaCount, 10); }
		}

		/// <summary>
		/// 表示用ガチャ可能数
		/// </summary>
		public string DisplayCanGachaCount
		{
			// Counts above 99 are shown as the fixed text 99+.
			get { return CanGachaCount <= 99 ? CanGachaCount.ToString() : "99+"; }
		}
	}
}
