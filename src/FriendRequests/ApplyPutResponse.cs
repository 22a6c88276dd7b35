/*
 * Serves as the reply to accepting a friend request, holding the single friendship info returned
 * for it.
 */
using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.FriendRequests
{
    public sealed class ApplyPutResponse : ResponseBase
    {
        /// <summary>
        /// フレンド情報
        /// </summary>
        public FriendShipInfo friendship_info;
    }
}
