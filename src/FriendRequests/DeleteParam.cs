/*
 * Builds the DELETE that rejects a friend request from the user whose id the constructor stores.
 * It shares its path with GetParam and PostParam here, and the verb alone picks the action.
 */
using App.Api.Base;
using System;

namespace App.Api.FriendRequests
{
    /// <summary>
    /// フレンド申請を拒否する
    /// </summary>
    public sealed class DeleteParam : ParamBase
    {
        public int from_user_id;

        public DeleteParam(int from_user_id)
        {
            this.from_user_id = from_user_id;
        }

        public override string GetUrl()
        {
            return "/api/v1/friend_requests.json";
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
