/*
 * Requests the friend list with a parameterless GET. The reply is read as this namespace's
 * GetResponse, which also carries the counts of pending friend requests and approvals.
 */
using App.Api.Base;
using System;

namespace App.Api.Friendships
{ 
    /// <summary>
    /// フレンド情報取得
    /// </summary>
    public sealed class GetParam : ParamBase
    {
        public GetParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/friendships.json";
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
