/*
 * Lists the users who sent friend requests, using a parameterless GET on the friend request path.
 * The reply, GetResponse, holds them as friend candidate infos.
 */
using App.Api.Base;
using System;

namespace App.Api.FriendRequests
{
    /// <summary>
    /// フレンド被申請者一覧取得
    /// </summary>
    public sealed class GetParam : ParamBase
    {
        public GetParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/friend_requests.json";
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
