/*
 * Clears the favorite mark on one friend with a PUT. It is the counterpart of AddFavoriteParam,
 * with the same field shape but its own path.
 */
using App.Api.Base;
using System;

namespace App.Api.Friendships
{
    public sealed class RemoveFavoriteParam : ParamBase
    {
        /// <summary>
        /// Id of the friend to unmark.
        /// </summary>
        public int friend_user_id;

        public RemoveFavoriteParam(int friendId)
        {
            this.friend_user_id = friendId;
        }

        public override string GetUrl()
        {
            return "/api/v1/friendships/remove_favorite.json";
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
