/*
 * Shows the single result of a friend search. The row is a friend row when the found user is
 * already in the supplied friend list, and an apply row otherwise. The row's taps go to
 * screen-level callbacks. Deleting the friend from here turns the row into an apply row in place.
 */
using System;
using App.Api.DomainModel;
using App.Localize;
using App.View.Common;
using System.Linq;
using UniRx;
using UnityEngine;

namespace App.View.Friend
{
    sealed class FriendSearchResultSceneView : MonsumSceneViewBase
    {
        #region Properties
        
        override public string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.friend_search_result_title); } }
        
        public Action<SupportCharacterInfo> OnClickCharacter { get; set; }
        public Action<int, bool, Action> OnClickFavorite { get; set; }
        public Action<int, Action> OnClickDelete { get; set; }
        public Action<FriendCandidateInfo> OnClickRequest { get; set; }
        
        #endregion
        
        public void SetData(FriendShipInfo[] friendList, FriendCandidateInfo searchResult)
        {
            var containerGO = this.FindChildGO(Controls.Container);
            NGUITools.DestroyChildren(containerGO.transform);
            var view = FriendListRowView.CreateInstance(containerGO);
            
            // Matches by search_number; a null result means the user is not in the friend list.
            var friendShipInfo = friendList.FirstOrDefault(x => x.search_number == searchResult.search_number);
            if (friendShipInfo == null)
            {
                view.FriendCandidateInfo = searchResult;
                view.DisplayType = FriendListRowView.DisplayTypes.SearchResult;
            }
            else
            {
                view.FriendshipInfo = friendShipInfo;
                view.DisplayType = FriendListRowView.DisplayTypes.Friend;
            }
            // Character taps use the search result's support character, whichever mode the row is
            // in.
            view.OnClickCharacter = () => { OnClickCharacter(searchResult.support_character); };
            view.OnClickFavorite = (favorite, completion) =>
            {
                OnClickFavorite(friendShipInfo.friend_user_id, favorite, completion);
            };
            // The closures share the local friendShipInfo, so setting it to null in the delete
            // completion makes the next tap send a request instead of another delete.
            view.OnClickAction = (v) =>
            {
                if (friendShipInfo == null)
                {
                    OnClickRequest(searchResult);
                }
                else
                {
                    OnClickDelete(friendShipInfo.friend_user_id, () =>
                    {
                        friendShipInfo = null;
                        // The row is refilled from the search result and switched to SearchResult,
                        // which hides the favorite icon and shows the apply sprite.
                        view.FriendCandidateInfo = searchResult;
                        view.DisplayType = FriendListRowView.DisplayTypes.SearchResult;
                    });
                }
            };
        }

        #region Child Controls

        enum Controls
        {
            [StringValue("Container")] Container
        }

        #endregion
    }
}
