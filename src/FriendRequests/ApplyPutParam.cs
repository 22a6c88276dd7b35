/*
 * Builds the PUT that accepts a friend request from the user whose id the constructor stores. The
 * reply, ApplyPutResponse, returns the resulting friendship info, while rejecting a request goes
 * through DeleteParam on the plain friend request path.
 */
using App.Api.Base;
using System;

namespace App.Api.FriendRequests
{
    /// <summary>
    /// フレンド申請を承認する
    /// </summary>
    public sealed class ApplyPutParam : ParamBase
    {
        /// <summary>
        /// フレンド申請を許可するユーザーのID
        /// </summary>
        public int from_user_id;

        public ApplyPutParam(int from_user_id)
        {
            this.from_user_id = from_user_id;
        }

        public override string GetUrl()
        {
            return "/api/v1/friend_requests/apply.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Put;
        }

        public override Type GetResponseType()
        {
            return typeof(ApplyPutResponse);
        }
    }
}
