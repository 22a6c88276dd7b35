/*
 * Lists pending friend requests and lets the user approve, reject, or reject all of them. Setting
 * FriendCandidateInfos stores the array, enables or grays out the reject-all button depending on
 * whether it is empty, and rebuilds one Request row per entry. When a single request is handled,
 * the array is shrunk and assigned again, so the whole table is rebuilt from the remaining
 * entries. Reject-all hands the owner the request count and, on completion, clears the table and
 * disables the button.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Localize;
using App.View.Common;
using UniRx;

namespace App.View.Friend
{
    public sealed class FriendRequestListSceneView : MonsumSceneViewBase
    {
        private FriendCandidateInfo[] _friendCandidateInfos;

        #region Properties

        override public string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.friend_request_list_title); } }

        public FriendCandidateInfo[] FriendCandidateInfos
        {
            private get { return _friendCandidateInfos; }
            set
            {
                _friendCandidateInfos = value;
                var btnAllReject = this.GetChildComponent<MonsumButton>(Controls.BtnAllReject);
                // An empty array disables the reject-all button and grays it out; any entry
                // re-enables it.
                btnAllReject.InteractionEnabled = value.Count() > 0;
                btnAllReject.SetGrayOut(value.Count() <= 0);
                var tableGO = this.FindChildGO(Controls.Table);
                NGUITools.DestroyChildren(tableGO.transform);
                value.ForEachWithIndex((x, i) =>
                {
                    var row = FriendListRowView.CreateInstance(tableGO);
                    row.FriendCandidateInfo = x;
                    row.DisplayType = FriendListRowView.DisplayTypes.Request;
                    row.OnClickCharacter = () => { OnClickCharacter(x.support_character); };
                    // v is the row's popup choice, true for approve and false for reject; the
                    // Request branch of the row passes true or false, so v.Value does not see null
                    // here.
                    row.OnClickAction = (v) =>
                    {
                        // After the owner confirms, the handled entry is removed by its index i
                        // and the array is reassigned, rebuilding every row with fresh indexes.
                        // With three requests, handling index 1 leaves two rows indexed 0 and 1.
                        OnClickApproveOrReject(x, v.Value, () =>
                        {
                            Destroy(row.gameObject);
                            var friendList = _friendCandidateInfos.ToList();
                            friendList.RemoveAt(i);
                            FriendCandidateInfos = friendList.ToArray();
                        });
                    };
                });
                // Layout and scroll position are reset right after the rebuild.
                tableGO.GetComponent<UITable>().Reposition();
                this.GetChildComponent<UIScrollView>(Controls.Scroll).ResetPosition();
            }
        }

        public Action<SupportCharacterInfo> OnClickCharacter { get; set; }
        public Action<FriendCandidateInfo, bool, Action> OnClickApproveOrReject { get; set; }
        public Action<int, Action> OnClickAllReject { get; set; }

        #endregion

        #region Input

        public override void AfterFadeIn()
        {
            this.GetChildComponent<UIWidget>(Controls.Table).ClearAnchors();
        }

        #endregion

        public override void OnEnableChanged(bool enable)
        {
            if (enable)
            {
                this.GetChildComponent<UIButton>(Controls.BtnAllReject)
                    .OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        // Passes the current request count, the Length of the stored array, to the
                        // owner; the completion empties the table and disables and grays out the
                        // button.
                        OnClickAllReject(FriendCandidateInfos.Length, () =>
                        {
                            var tableGO = this.FindChildGO(Controls.Table);
                            NGUITools.DestroyChildren(tableGO.transform);
                            tableGO.GetComponent<UITable>().Reposition();
                            var btnAllReject = this.GetChildComponent<MonsumButton>(Controls.BtnAllReject);
                            btnAllReject.InteractionEnabled = false;
                            btnAllReject.SetGrayOut(true);
                        });
                    }).AddTo(this);
            }
        }

        #region Child Controls

        enum Controls
        {
            [StringValue("BtnAllReject")] BtnAllReject,
            [StringValue("Friend/Scroll")] Scroll,
            [StringValue("Friend/Scroll/Table")] Table
        }

        #endregion
    }
}
