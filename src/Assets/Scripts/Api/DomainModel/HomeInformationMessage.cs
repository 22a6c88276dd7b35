/*
 * A home notice with a display period and the user rank range it targets.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ホームお知らせメッセージドメインモデル
	/// </summary>
	[Serializable]
	public sealed class HomeInformationMessage
	{
		public long start_time;
		public long end_time;
		public int min_user_rank;
		public int max_user_rank;
		public string message;
	}
}
