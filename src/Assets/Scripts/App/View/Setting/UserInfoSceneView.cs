/*
 * Shows the player's profile: nickname, comment, leader character icon and user ID, with buttons
 * to edit the name or comment and to copy the ID. The screen's owner pushes data in through the
 * write-only HeaderInfo and User setters, which write straight into labels. User also keeps the
 * numeric search_number for the copy button. Init builds the leader icon from the current deck and
 * falls back to the deck at position 0 when the first slot is -1. Each enable, OnEnableChanged
 * subscribes the buttons. The two edit buttons fire their callback once per enable, and the copy
 * button keeps firing until the view is disabled. The callbacks are invoked directly, so they need
 * to be assigned before the buttons are clicked.
 */
using System;
using System.Linq;
using UnityEngine;
using App.Api.DomainModel;
using App.Define;
using App.Localize;
using App.View.Common;
using App.View.Character.Common;
using App.Data.Cache;
using UniRx;

namespace App.View.Setting
{
    #region Prefab Component
    internal sealed class UserInfoSceneView : MonsumSceneViewBase
    {
        #region static field

        /// <summary>
        /// The icon is shrunk to 80% in x and y. Its z scale is set to zero.
        /// </summary>
        static readonly Vector3 IconScale = new Vector3(0.8f, 0.8f, 0f);
        #endregion

        #region property

        public override string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.user_info_title); } }

        // callback
        public Action OnClickBtnUpdateUserName { get; set; }
        public Action OnClickBtnUpdateComment { get; set; }
        /// <summary>
        /// Receives the user ID as a plain decimal string, not the delimited form shown in the
        /// label.
        /// </summary>
        public Action<string> OnClickBtnClipUserID { get; set; }

        // field
        public HeaderInfo HeaderInfo
        {
            set
            {
                gameObject.GetChildComponent<UILabel>(Controls.UserNameLabel).text = value.nickname;
                gameObject.GetChildComponent<UILabel>(Controls.CommentLabel).text = value.comment;
            }
        }

        public User User
        {
            set
            {
                gameObject.GetChildComponent<UILabel>(Controls.UserIDLabel).text = value.search_number.ToStringWithDelimiter();
                // The raw number is kept because the label holds a delimited display form, while
                // the copy button needs the plain value.
                userID = value.search_number;
            }
        }

        #endregion
        #region field

        /// <summary>
        /// Stays 0 until User is set, so an early copy click passes "0".
        /// </summary>
        private int userID;

        #endregion


        enum Controls
        {
            [StringValue("Container/Profile/UserName")]
            UserNameLabel,

            [StringValue("Container/Profile/Comment/Label")]
            CommentLabel,

            [StringValue("Container/Profile/ChracterIcon")]
            CharacterIcon,

            [StringValue("Container/Profile/BtnUpdateUserName")]
            BtnUpdateUserName,

            [StringValue("Container/Profile/BtnUpdateComment")]
            BtnUpdateComment,

            [StringValue("Container/UserID/Field/Label")]
            UserIDLabel,

            [StringValue("Container/UserID/BtnCopy")]
            BtnCopy,
        }

        #region implements abstract method
        /// <summary>
        /// Init this instance.
        /// </summary>
        public override void Init()
        {
            var iconObject = gameObject.FindChildGO(Controls.CharacterIcon);
            var icon = CharacterIconView.CreateInstance(iconObject, false);

            // An empty ID list yields the element type's default, not -1, so the fallback below
            // runs only when the first slot actually holds -1.
            var leaderId = MonsumCache.CurrentDeck.user_character_info_ids.FirstOrDefault();
            if (leaderId == -1)
            {
                // First throws InvalidOperationException if no deck has position 0 or that deck's
                // ID list is empty.
                var deck = MonsumCache.DynamicData.deck_infos.First(x => x.position == 0);
                leaderId = deck.user_character_info_ids.First();
            }

            // Also throws if the leader ID matches no UserCharacterInfo entry.
            var info = UserCharacterInfo.All.First(x => x.id == leaderId);

            icon.transform.localScale = IconScale;
            icon.UserCharacterInfo = info;
        }

        /// <summary>
        /// Raises the enable changed event.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public override void OnEnableChanged(bool enable)
        {
            if (!enable)
            {
                return;
            }

            gameObject.GetChildComponent<MonsumButton>(Controls.BtnUpdateUserName)
                .OnClickAsObservable()
                .FirstOrDefault()
                .TakeUntilDisable(this)
                .Subscribe(x => OnClickBtnUpdateUserName())
                .AddTo(this);

            gameObject.GetChildComponent<MonsumButton>(Controls.BtnUpdateComment)
                .OnClickAsObservable()
                .FirstOrDefault()
                .TakeUntilDisable(this)
                .Subscribe(x => OnClickBtnUpdateComment())
                .AddTo(this);

            // Unlike the two edit buttons, RepeatUntilDisable re-arms the copy button after each
            // click, so the ID can be copied repeatedly.
            gameObject.GetChildComponent<MonsumButton>(Controls.BtnCopy)
                .OnClickAsObservable()
                .FirstOrDefault()
                .RepeatUntilDisable(this)
                .TakeUntilDisable(this)
                .Subscribe(x => OnClickBtnClipUserID(userID.ToString()))
                .AddTo(this);
        }

        #endregion
    }
    #endregion
}
