/*
 * Builds the PUT that collects the reward of a single mission, identified by the key the
 * constructor stores. The reply is the same RewardsResponse used for bulk collection.
 */
using System;
using App.Api.Base;

namespace App.Api.Missions
{
	public sealed class RewardsPutParam : ParamBase
	{
        /// <summary>
        /// キー
        /// </summary>
        public string mission_key;

        public RewardsPutParam(string key)
        {
			mission_key = key;
        }

        public override string GetUrl()
        {
            return "/api/v1/missions/reward_one.json";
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
