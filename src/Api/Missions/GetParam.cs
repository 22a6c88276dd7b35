/*
 * Requests the user's mission list with a parameterless GET. The reply is the Missions namespace's
 * GetResponse, an array of user mission infos.
 */
using App.Api.Base;
using System;

namespace App.Api.Missions
{
	/// <summary>
	/// ミッション情報取得
	/// </summary>
	public sealed class GetParam : ParamBase
	{
        public GetParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/missions/user_mission_infos.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Get;
        }

        public override Type GetResponseType()
        {
            return typeof(GetResponse);
        }
	}
}
