/*
 * Builds the POST that sends a friend request to to_user_id. The constructor takes nothing, so the
 * field stays 0 until the caller assigns it, and the reply is DefaultResponse.
 */
using App.Api.Base;
using System;

namespace App.Api.FriendRequests
{
    /// <summary>
    /// フレンド申請
    /// </summary>
    public sealed class PostParam : ParamBase
    {
        /// <summary>
        /// フレンド申請するユーザーのID
        /// </summary>
        public int to_user_id;

        public PostParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/friend_requests.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Post;
        }

        public override Type GetResponseType()
        {
            return typeof(DefaultResponse);
        }

    }
}
