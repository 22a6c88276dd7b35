/*
 * Requests support user candidates with a parameterless GET. The reply, SupportUsersResponse,
 * holds them as an array of support user infos.
 */
using System;
using App.Api.Base;

namespace App.Api.Quest
{
	/// <summary>
	/// 最新フレンドのサポート情報をランダムで取得する
	/// </summary>
    public sealed class SupportUsersGetParam : ParamBase
    {
        public SupportUsersGetParam()
        {
        }

        public override string GetUrl() {
            return "/api/v1/quest/support_users.json";
        }

        public override HttpMethod GetMethod() {
            return HttpMethod.Get;
        }

        public override Type GetResponseType() {
            return typeof(SupportUsersResponse);
        }
    }
}
