/*
 * Fills the friend list screen with one row per friendship and routes each row's taps to
 * screen-level callbacks keyed by friend_user_id. Deleting a friend removes its row, re-lays out
 * the table and lowers the friend count. The count comes from values stored by SetFriendNum, so
 * SetFriendNum should have been called first.
 */
using System;
using App.Api.DomainModel;
using App.Localize;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Friend
{
    sealed class FriendListSceneView : MonsumSceneViewBase
    {
        #region Properties

        override public string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.friend_list_title); } }

        public FriendShipInfo[] FriendshipInfos
        {
            set
            {
                // Assigning the array discards every existing row and rebuilds the table from the
                // new one.
                var tableGO = this.FindChildGO(Controls.Table);
                NGUITools.DestroyChildren(tableGO.transform);
                value.ForEach(x =>
                {
                    var row = FriendListRowView.CreateInstance(tableGO);
                    row.FriendshipInfo = x;
                    row.DisplayType = FriendListRowView.DisplayTypes.Friend;
                    row.OnClickCharacter = () => { OnClickCharacter(x.support_character); };
                    row.OnClickFavorite = (favorite, completion) =>
                    {
                        OnClickFavorite(x.friend_user_id, favorite, completion);
                    };
                    row.OnClickAction = (v) =>
                    {
                        // The owner calls the completion to confirm the delete; only then is the
                        // row destroyed and the count lowered, e.g. 12/50 becomes 11/50.
                        OnClickDelete(x.friend_user_id, () =>
                        {
                            NGUITools.Destroy(row.gameObject);
                            // Layout waits 0.1 seconds so the destroyed row is gone before UITable
                            // repositions the remaining rows.
                            this.RunAfterDelay(() => { tableGO.GetComponent<UITable>().Reposition(); }, 0.1f);
                            SetFriendNum(maxFriendNum, currentFriendNum - 1);
                        });
                    };
                });
                this.RunAfterDelay(() => { tableGO.GetComponent<UITable>().Reposition(); }, 0.1f);
            }
        }

        public Action<SupportCharacterInfo> OnClickCharacter { get; set; }
        public Action<int, bool, Action> OnClickFavorite { get; set; }
        public Action<int, Action> OnClickDelete { get; set; }

        #endregion

        /// <summary>
        /// Stores both counts for the delete path and shows them as current/max, e.g. max 50 and
        /// current 12 give "12/50".
        /// </summary>
        public void SetFriendNum(int max, int current)
        {
            maxFriendNum = max;
            currentFriendNum = current;
            this.GetChildComponent<UILabel>(Controls.LabelFriendNum).text = string.Format("{0}/{1}", current, max);
        }

        #region Child Controls

        enum Controls
        {
            [StringValue("Header/LabelSortType")] LabelSortType,
            [StringValue("Header/BtnSort")] BtnSort,
            [StringValue("Friend/Scroll")] Scroll,
            [StringValue("Friend/Scroll/Table")] Table,
            [StringValue("LabelFriendNum")] LabelFriendNum
        }

        #endregion
        int maxFriendNum;
        int currentFriendNum;
        public override void AfterFadeIn()
        {
            // Once the fade-in has finished, the table's anchors are cleared, so they no longer
            // drive its position.
            this.GetChildComponent<UIWidget>(Controls.Table).ClearAnchors();
        }
    }
}
