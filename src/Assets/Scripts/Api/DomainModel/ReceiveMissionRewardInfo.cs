using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ミッション報酬受け取りAPI情報.
	/// </summary>
	[Serializable]
	public sealed class ReceiveMissionRewardInfo
	{
		/// <summary>
		/// Pairs the mission key with the reward granted for it.
		/// </summary>
		public ReceiveMissionRewardInfo ()
		{
		}
		/// <summary>
		/// ミッションKey
		/// </summary>
		public string mission_key;
		/// <summary>
		/// 受け取った報酬
		/// </summary>
		public GiftshipInfo giftship_info;
	}
}
