/*
 * Describes the DELETE request that ends a friendship with the user whose id the constructor
 * stores. It shares its path with this namespace's GetParam, and only the verb tells the two
 * apart.
 */
using App.Api.Base;
using System;

namespace App.Api.Friendships
{
    /// <summary>
    /// フレンドを解除する
    /// </summary>
    public sealed class DeleteParam : ParamBase
    {
        public int friend_user_id;

        public DeleteParam(int friendId)
        {
            this.friend_user_id = friendId;
        }

        public override string GetUrl()
        {
            return "/api/v1/friendships.json";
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
