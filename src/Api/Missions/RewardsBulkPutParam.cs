/*
 * Builds the PUT that collects mission rewards in bulk for one mission type. It expects the same
 * RewardsResponse as the single-mission RewardsPutParam.
 */
using App.Api.Base;
using System;

namespace App.Api.Missions
{
	/// <summary>
	/// ミッション報酬一括受け取り
	/// </summary>
	public sealed class RewardsBulkPutParam : ParamBase
	{
		/// <summary>
		/// 受け取るミッションタイプ
		/// daily: デイリー
		/// weekly: ウィークリー
		/// regularly: 常設
		/// achievement: 実績
		/// </summary>
		public string mission_type;

        /// <summary>
        /// Stores the type string without checks; only the four values listed on the field are
        /// documented.
        /// </summary>
        public RewardsBulkPutParam(string missionType)
        {
			this.mission_type = missionType;
        }

        public override string GetUrl()
        {
            return "/api/v1/missions/reward_bulk.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Put;
        }

        public override Type GetResponseType()
        {
            return typeof(RewardsResponse);
        }
	}
}
