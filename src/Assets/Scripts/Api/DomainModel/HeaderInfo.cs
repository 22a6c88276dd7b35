/*
 * Header status from the server: stamina, nickname, comment, rank and experience bounds, plus a
 * stamina value computed by callers.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ヘッダー情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class HeaderInfo
	{
		public int current_stamina;
		public int max_stamina;
		public long recovery_time_left_stamina;
		public string nickname;
		public string comment;
		public int rank;
		public int exp_current;
		public int exp_begin;
		public int exp_end;

		#region Property

		/// <summary>
		/// 現在のスタミナ
		/// </summary>
		public int CalculatedStamina { get; set; }

		/// <summary>
		/// スタミナを満タンしているか
		/// </summary>
		public bool IsStaminaMax
		{
			// Compares max_stamina with CalculatedStamina, not current_stamina. CalculatedStamina
			// stays 0 until set, so the flag is false while max_stamina is positive.
			get { return max_stamina <= CalculatedStamina; }
		}

		#endregion
	}
}
