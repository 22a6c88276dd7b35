/*
 * Builds the POST that plays the friend-point gacha a given number of times. Only the count is
 * stored, with no gacha key, and the reply type is PlayResponse.
 */
using App.Api.Base;
using System;

namespace App.Api.Gacha
{
	/// <summary>
	/// ガチャを回す(ガチャにイベントで使用で着る通貨をプレイした数分だけ使う)
	/// </summary>
	public sealed class PlayFriendPointPostParam : ParamBase
	{
		/// <summary>
		/// 回す数
		/// </summary>
		public int lottery_count;

		public PlayFriendPointPostParam(int lotteryCount)
		{
			this.lottery_count = lotteryCount;
		}

		public override string GetUrl()
		{
			return "/api/v1/gacha/play/friend_point.json";
		}

		public override HttpMethod GetMethod()
		{
			return HttpMethod.Post;
		}

		public override Type GetResponseType()
		{
			return typeof(PlayResponse);
		}
	}
}
