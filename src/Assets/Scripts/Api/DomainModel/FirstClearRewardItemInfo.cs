/*
 * Describes a stage first-clear reward. The box colour, status and type arrive as strings
 * alongside a gift, and each matching property parses its string into an enum on every read.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ステージ初回クリア報酬情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class FirstClearRewardItemInfo
	{
		public string box_color;
		public string status;
		public string type;
		public GiftshipInfo giftship_info;

		/// <summary>
		/// ボックスの色
		/// </summary>
		public RewardBoxColor RewardBoxColor
		{
			// Enum.Parse is case-sensitive here. It throws if the string is null or names no
			// member of the enum, and the two properties below behave the same way.
			get { return (RewardBoxColor) Enum.Parse(typeof (RewardBoxColor), box_color); }
		}

		/// <summary>
		/// ドロップアイテムの状態
		/// </summary>
		public OnceDropItemStatus OnceDropItemStatus
		{
			get { return (OnceDropItemStatus) Enum.Parse(typeof (OnceDropItemStatus), status); }
		}

		/// <summary>
		/// 初回クリア報酬の種別
		/// </summary>
		public FirstClearType FirstClearType
		{
			get { return (FirstClearType) Enum.Parse(typeof (FirstClearType), type); }
		}
	}
}
