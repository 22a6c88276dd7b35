/*
 * Names a home background asset together with its start and end times.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ホーム背景画像ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class HomeBackgroundInfo
	{
		public long start_time;
		public long end_time;
		public string asset_name;
	}
}
