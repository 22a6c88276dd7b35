/*
 * Shows the friend menu: four buttons that forward taps to the screen's callbacks, and two count
 * badges on the list and request-list buttons. Each time the view is enabled, it first asks the
 * owner to reload the badge counts and then subscribes the buttons. Those subscriptions end when
 * the view is disabled. The counts arrive through two write-only properties, which hide the badge
 * when the count is zero or less.
 */
using System;
using App.Localize;
using App.View.Common;
using UniRx;

namespace App.View.Friend
{
    public sealed class FriendMenuSceneView : MonsumSceneViewBase
    {
        #region Properties

        override public string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.friend); } }

        public Action OnClickFriendList { get; set; }
        public Action OnClickFriendSearch { get; set; }
        public Action OnClickFriendRequestList { get; set; }
        public Action OnClickFriendInvite { get; set; }

        /// <summary>
        /// Optional hook run at the start of every enable; it is the only callback in this view
        /// checked for null.
        /// </summary>
        public Action ReloadBadge { get; set; }

        /// <summary>
        /// Shows the request-list badge only for a positive count, e.g. 3 shows "3" while 0 hides
        /// it; the label text is updated even when the badge is hidden.
        /// </summary>
        public int FriendRequestOshiraseNum
        {
            set
            {
                this.FindChildGO(Controls.BatchFriendRequestList).SetActive(value > 0);
                this.GetChildComponent<UILabel>(Controls.LabelFriendRequestListBatch).text = value.ToString();
            }
        }

        /// <summary>
        /// Same rule for the badge on the friend list button.
        /// </summary>
        public int FriendApproveOshiraseNum
        {
            set
            {
                this.FindChildGO(Controls.BatchFriendList).SetActive(value > 0);
                this.GetChildComponent<UILabel>(Controls.LabelFriendListBatch).text = value.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Subscriptions are made on every enable and dropped on disable via TakeUntilDisable, so
        /// repeated enable cycles leave one handler per button. Disabling does nothing else here.
        /// </summary>
        public override void OnEnableChanged(bool enable)
        {
            if (enable)
            {
                if (ReloadBadge != null) ReloadBadge.Invoke();
                // The four click callbacks are invoked unchecked, so each must be assigned before
                // its button is tapped.
                this.GetChildComponent<UIButton>(Controls.BtnFriendList)
                    .OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        OnClickFriendList();
                    }).AddTo(this);

                this.GetChildComponent<UIButton>(Controls.BtnFriendSearch)
                    .OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        OnClickFriendSearch();
                    }).AddTo(this);

                this.GetChildComponent<UIButton>(Controls.BtnFriendRequestList)
                    .OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        OnClickFriendRequestList();
                    }).AddTo(this);

                this.GetChildComponent<UIButton>(Controls.BtnFriendInvite)
                    .OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        OnClickFriendInvite();
                    }).AddTo(this);
            }
        }

        #region Child Controls

        /// <summary>
        /// Badge entries point at the _Badge child under each button and its Label.
        /// </summary>
        enum Controls
        {
            [StringValue("BtnFriendList")] BtnFriendList,
            [StringValue("BtnFriendList/_Badge")] BatchFriendList,
            [StringValue("BtnFriendList/_Badge/Label")] LabelFriendListBatch,
            [StringValue("BtnFriendSearch")] BtnFriendSearch,
            [StringValue("BtnFriendRequestList")] BtnFriendRequestList,
            [StringValue("BtnFriendRequestList/_Badge/")] BatchFriendRequestList,
            [StringValue("BtnFriendRequestList/_Badge/Label")] LabelFriendRequestListBatch,
            [StringValue("BtnFriendInvite")] BtnFriendInvite,
        }

        #endregion
    }
}
