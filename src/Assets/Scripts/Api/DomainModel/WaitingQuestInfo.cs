using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// Name and start time of a quest that is waiting to open.
	/// </summary>
	[Serializable]
	public sealed class WaitingQuestInfo
	{
		public WaitingQuestInfo ()
		{
		}

		/// <summary>
		/// クエスト名
		/// </summary>
		public string name;
		/// <summary>
		/// 時刻
		/// </summary>
		public long begin_time;
	}
}
