/*
 * Scene view for inviting friends. Init hides three of the four invite buttons, leaving only
 * BtnInviteLine usable. Each time the view is enabled it subscribes to that button, and a click
 * sends the localized invite message through LineUtil.SendMessage. The subscription ends when the
 * view is disabled, so enabling it again creates a fresh one.
 */
using System;
using UniRx;
using UnityEngine;

namespace App.View.Friend
{
    using App.Localize;
    using App.Manager;
    using App.Util;
    using App.View.Common;
    
    /// <summary>
    /// フレンド招待シーンのView.
    /// </summary>
    public sealed class FriendInviteSceneView : MonsumSceneViewBase
    {
        #region UI control

        private enum Controls
        {
            [StringValueAttribute("Container/Grid/BtnInviteLine")]
            BtnInviteLine,

            [StringValueAttribute("Container/Grid/BtnInviteFacebook")]
            BtnInviteFacebook,

            [StringValueAttribute("Container/Grid/BtnInviteSMS")]
            BtnInviteSMS,

            [StringValueAttribute("Container/Grid/BtnInviteEmail")]
            BtnInviteEmail
        }
        
        #endregion
        
        #region public
        
        public override string HeaderTitle
        {
            get
            {
                return MonsumLocalization.Get(LocalizationKey.friend_invite_title);
            }
        }

        #endregion

        #region MonsumSceneViewBase

        public override void Init()
        {
            FindChildGO(Controls.BtnInviteFacebook).SetActive(false);
            FindChildGO(Controls.BtnInviteSMS).SetActive(false);
            FindChildGO(Controls.BtnInviteEmail).SetActive(false);
        }

        public override void OnEnableChanged(bool enable)
        {
            // Disabling needs no work here, since TakeUntilDisable already ends the earlier
            // subscription.
            if (!enable)
            {
                return;
            }

            // FirstOrDefault completes after one click and RepeatUntilDisable subscribes again, so
            // clicks are handled one at a time until the component is disabled.
            GetChildComponent<MonsumButton>(Controls.BtnInviteLine)
                .OnClickAsObservable(0.05)
                .FirstOrDefault()
                .RepeatUntilDisable(this)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    LineUtil.SendMessage(InviteMessage);
                })
                .AddTo(this);
        }
        
        #endregion

        #region private method

        /// <summary>
        /// 招待メッセージ. 
        /// </summary>
        private string InviteMessage
        {
            get
            {
                // Puts a fixed string into the {0} placeholder of the localized
                // friend_invite_message template. If the template has no placeholder, the string
                // does not appear.
                return string.Format(
                    MonsumLocalization.Get(LocalizationKey.friend_invite_message),
                    "http://game.example"
                );
            }
        }
        #endregion
    }
}
