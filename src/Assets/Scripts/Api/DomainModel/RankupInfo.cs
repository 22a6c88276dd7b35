using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ランクアップ情報情報.
	/// </summary>
	[Serializable]
	public sealed class RankupInfo
	{
		/// <summary>
		/// Each before_ field pairs with the field of the same name without the prefix, so the
		/// screen can show both the old and the new value.
		/// </summary>
		public RankupInfo ()
		{

		}
		/// <summary>
		/// 受け取りまでのスタミナ時間
		/// </summary>
		public long recovery_time_left_stamina;
		/// <summary>
		/// ランクアップ前のフレンド上限数
		/// </summary>
		public int before_max_friend;
		/// <summary>
		/// ランクアップ後のフレンド上限数
		/// </summary>
		public int max_friend;
		/// <summary>
		/// ランクアップ前のスタミナ
		/// </summary>
		public int before_current_stamina;
		/// <summary>
		/// ランクアップ後のスタミナ
		/// </summary>
		public int current_stamina;
		/// <summary>
		/// ランクアップ前のスタミナ最大値
		/// </summary>
		public int before_max_stamina;
		/// <summary>
		/// ランクアップ後のスタミナ最大値
		/// </summary>
		public int max_stamina;
		/// <summary>
		/// ランクアップ前のランク
		/// </summary>
		public int before_rank;
		/// <summary>
		/// ランクアップ後のランク
		/// </summary>
		public int rank;
		/// <summary>
		/// ランクアップ前のランク経験値
		/// </summary>
		public int before_exp_current;
		/// <summary>
		/// ランクアップ後のランク経験値
		/// </summary>
		public int exp_current;
		/// <summary>
		/// 今回取得したランク経験値
		/// </summary>
		public int exp_begin;
		/// <summary>
		/// ランク経験値の上限値
		/// </summary>
		public int exp_end;
		/// <summary>
		/// ランクアップ報酬
		/// </summary>
		public GiftshipInfo giftship_info;
	}
}
