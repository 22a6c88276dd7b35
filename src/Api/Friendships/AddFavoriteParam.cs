/*
 * Describes a PUT request that marks one friend as a favorite. It mirrors RemoveFavoriteParam,
 * which uses its own path with the same verb.
 */
using App.Api.Base;
using System;

namespace App.Api.Friendships
{
    public sealed class AddFavoriteParam : ParamBase
    {
        /// <summary>
        /// Id of the friend to flag, set once by the constructor.
        /// </summary>
        public int friend_user_id;

        public AddFavoriteParam(int friendId)
        {
            this.friend_user_id = friendId;
        }

        public override string GetUrl()
        {
            return "/api/v1/friendships/add_favorite.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Put;
        }

        public override Type GetResponseType()
        {
            return typeof(DefaultResponse);
        }
    }
}
