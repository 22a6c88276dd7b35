/*
 * Serves as the reply of the friend request list, holding the requesting users as candidate infos.
 */
using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.FriendRequests
{
    /// <summary>
    /// レスポンス
    /// </summary>
    public sealed class GetResponse : ResponseBase
    {
        public FriendCandidateInfo[] friend_candidate_infos;
    }
}
