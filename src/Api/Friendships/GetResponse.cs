using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Friendships
{
    /// <summary>
    /// The two notification counts carry the same field names as those in HomeResponse.
    /// </summary>
    public sealed class GetResponse : ResponseBase
    {
        /// <summary>
        /// フレンド情報リスト
        /// </summary>
        public FriendShipInfo[] friendship_infos;

        /// <summary>
        /// フレンド申請者数
        /// </summary>
        public int friend_request_oshirase_num;

        /// <summary>
        /// フレンド承認数
        /// </summary>
        public int friend_approve_oshirase_num;
    }
}
