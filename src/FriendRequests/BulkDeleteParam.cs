/*
 * Cancels friend requests with a parameterless DELETE on the bulk friend request path. It carries
 * no user id and expects only DefaultResponse.
 */
using App.Api.Base;
using System;

namespace App.Api.FriendRequests
{
    /// <summary>
    /// フレンド申請をキャンセルする
    /// </summary>
    public sealed class BulkDeleteParam : ParamBase
    {
        public BulkDeleteParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/friend_requests/bulk.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Delete;
        }

        public override Type GetResponseType()
        {
            return typeof(DefaultResponse);
        }
    }
}
