/*
 * Renders one row of a friend-related list and turns its button taps into callbacks for the owning
 * screen. A row is filled from either a FriendShipInfo or a FriendCandidateInfo, and assigning one
 * clears the other, so the row reflects the last source set. DisplayType decides whether the
 * favorite icon shows and which sprite the action button uses. At click time it also decides which
 * confirmation popup, if any, comes before OnClickAction. Click subscriptions are made in OnEnable
 * and end on disable, so the callback properties must be assigned before the row can be tapped.
 */
#region

using System;
using App.Api.DomainModel;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Character.Common;
using App.View.Window;
using UniRx;
using UnityEngine;

#endregion

namespace App.View.Friend
{
    internal sealed class FriendListRowView : MonoBehaviour
    {
        /// <summary>
        /// Resources path of the row prefab: the view-friend prefab directory string followed by
        /// the class name, so the prefab asset must carry the same name as this type.
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewFriend.StringValue() + typeof(FriendListRowView).Name;

        private static GameObject _prefab;

        /// <summary>
        /// Loads the prefab on first access and keeps it in the static field, so every row created
        /// afterwards shares the one loaded asset; if the load returns null it is tried again on
        /// the next access.
        /// </summary>
        private static GameObject Prefab
        {
            get
            {
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }

                return _prefab;
            }
        }

        private FriendShipInfo _friendshipInfo;

        internal FriendShipInfo FriendshipInfo
        {
            private get { return _friendshipInfo; }
            // Filling the row from a friendship clears the candidate field, so only one source is
            // current. The character icon is rebuilt from scratch each time, so assigning the same
            // value again fully redraws the row.
            set
            {
                _friendshipInfo = value;
                _friendCandidateInfo = null;
                this.GetChildComponent<UILabel>(Controls.LastLoginLabel).text = value.last_accessed_at.GetLastAccessedAtStr();
                var character = this.FindChildGO(Controls.Character);
                NGUITools.DestroyChildren(character.transform);
                // The old icon was destroyed just above, so one CharacterIconView stays under the
                // Character node after each assignment.
                var iconView = CharacterIconView.CreateInstance(this.FindChildGO(Controls.Character), false);
                iconView.SupportCharacterInfo = value.support_character;
                // Scales the icon so its widget width matches the Character slot. For example, a
                // 100-wide slot and a 160-wide icon give 0.625 on x and y, with z left at 1. The
                // float cast keeps the division from truncating to 0.
                var scale = (float)character.GetComponent<UIWidget>().width / iconView.GetComponent<UIWidget>().width;
                iconView.transform.localScale = new Vector3(scale, scale, 1f);
                this.GetChildComponent<UILabel>(Controls.RankLabel).text = value.rank.ToString();
                // The favorite sprite follows favorite_flag; whether the icon is visible at all is
                // decided by DisplayType.
                this.GetChildComponent<UISprite>(Controls.FavoriteIcon).spriteName = value.favorite_flag ? "fav_ico_a" : "fav_ico_d";
                this.GetChildComponent<UILabel>(Controls.UserNameLabel).text = value.name;
                this.GetChildComponent<UILabel>(Controls.CommentLabel).text = value.comment;
                this.GetChildComponent<UILabel>(Controls.IDLabel).text = "ID：" + value.search_number.ToStringWithDelimiter();
                // The equipment label is blanked for both kinds of source.
                this.GetChildComponent<UILabel>(Controls.EquipmentLabel).text = string.Empty;
            }
        }

        private FriendCandidateInfo _friendCandidateInfo;

        internal FriendCandidateInfo FriendCandidateInfo
        {
            private get { return _friendCandidateInfo; }
            set
            {
                // Mirrors the FriendshipInfo setter without the favorite sprite, and clears
                // _friendshipInfo so later clicks read only the candidate.
                _friendCandidateInfo = value;
                _friendshipInfo = null;
                this.GetChildComponent<UILabel>(Controls.LastLoginLabel).text = value.last_accessed_at.GetLastAccessedAtStr();
                var character = this.FindChildGO(Controls.Character);
                NGUITools.DestroyChildren(character.transform);
                var iconView = CharacterIconView.CreateInstance(this.FindChildGO(Controls.Character), false);
                iconView.SupportCharacterInfo = value.support_character;
                var scale = (float)character.GetComponent<UIWidget>().width / iconView.GetComponent<UIWidget>().width;
                iconView.transform.localScale = new Vector3(scale, scale, 1f);
                this.GetChildComponent<UILabel>(Controls.RankLabel).text = value.rank.ToString();
                this.GetChildComponent<UILabel>(Controls.UserNameLabel).text = value.name;
                this.GetChildComponent<UILabel>(Controls.CommentLabel).text = value.comment;
                this.GetChildComponent<UILabel>(Controls.IDLabel).text = "ID：" + value.search_number.ToStringWithDelimiter();
                this.GetChildComponent<UILabel>(Controls.EquipmentLabel).text = string.Empty;
            }
        }

        private DisplayTypes _displayType;

        internal DisplayTypes DisplayType
        {
            private get { return _displayType; }
            // Only Friend rows show the favorite icon. All three types swap the action button's
            // background sprite, so one button serves delete, approve and apply. Any other value
            // is stored but leaves the visuals unchanged.
            set
            {
                _displayType = value;
                switch (value)
                {
                    case DisplayTypes.Friend:
                        this.FindChildGO(Controls.FavoriteIcon).SetActive(true);
                        this.GetChildComponent<UISprite>(Controls.BtnActionBackground).spriteName = "btn_friend_delete";
                        break;
                    case DisplayTypes.Request:
                        this.FindChildGO(Controls.FavoriteIcon).SetActive(false);
                        this.GetChildComponent<UISprite>(Controls.BtnActionBackground).spriteName = "btn_friend_approval";
                        break;
                    case DisplayTypes.SearchResult:
                        this.FindChildGO(Controls.FavoriteIcon).SetActive(false);
                        this.GetChildComponent<UISprite>(Controls.BtnActionBackground).spriteName = "btn_friend_apply";
                        break;
                }
            }
        }

        /// <summary>
        /// These callbacks are raised by the click subscriptions in OnEnable and are invoked
        /// without null checks, so the owner sets them right after CreateInstance.
        /// </summary>
        internal System.Action OnClickCharacter { get; set; }

        internal Action<bool, Action> OnClickFavorite { get; set; }

        /// <summary>
        /// Receives true for approve, false for reject, and null for delete or apply, matching the
        /// branches of the action click handler.
        /// </summary>
        internal Action<bool?> OnClickAction { get; set; }

        /// <summary>
        /// Instantiates the cached prefab under parent via NGUITools.AddChild, renames the clone to
        /// the class name, and returns the component on its root.
        /// </summary>
        internal static FriendListRowView CreateInstance(GameObject parent)
        {
            var instance = NGUITools.AddChild(parent, Prefab);
            instance.name = typeof(FriendListRowView).Name;
            return instance.GetComponent<FriendListRowView>();
        }

        /// <summary>
        /// Each subscription ends on disable through TakeUntilDisable and is tied to the object's
        /// lifetime by AddTo. Re-enabling the row therefore subscribes afresh without stacking
        /// duplicate handlers.
        /// </summary>
        private void OnEnable()
        {
            this.GetChildComponent<UIButton>(Controls.Character)
                .OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(_ => { OnClickCharacter(); }).AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnFavorite)
                .OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    // Hands the owner the current favorite state and a completion callback; the
                    // flag is flipped only when the owner invokes completion. This reads
                    // FriendshipInfo, which is set for Friend rows.
                    OnClickFavorite(FriendshipInfo.favorite_flag, () =>
                    {
                        FriendshipInfo.favorite_flag = !FriendshipInfo.favorite_flag;
                        // Reassigning the property to itself reruns the setter, redrawing the
                        // favorite sprite from the flipped flag.
                        FriendshipInfo = FriendshipInfo;
                    });
                }).AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnAction)
                .OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    // The button sound plays for every branch, including SearchResult, which shows
                    // no popup.
                    SoundManager.Instance.PlaySe(SEType.S0002Button);
                    switch (DisplayType)
                    {
                        case DisplayTypes.Friend:
                            // Friend: confirms the deletion. OnClickAction(null) runs only in the
                            // Close callback, so the popup is gone before the owner reacts; cancel
                            // just closes the popup.
                            PopupManager.Instance.ShowConfirm(
                                MonsumLocalization.Get(LocalizationKey.popup_title_confirm),
                                MonsumLocalization.GetWithFormat(LocalizationKey.friend_delete_confrim_message,
                                    FriendshipInfo.name),
                                new PopupButtonInfo
                                {
                                    ButtonBgType = PopupButtonBgType.BtnPositive,
                                    TitleKey = LocalizationKey.btn_ok,
                                    OnClick = () =>
                                    {
                                        PopupManager.Instance.Close(() => { OnClickAction(null); });
                                    },
                                },
                                new PopupButtonInfo
                                {
                                    ButtonBgType = PopupButtonBgType.BtnNegative,
                                    TitleKey = LocalizationKey.btn_cancel,
                                    OnClick = () => PopupManager.Instance.Close()
                                });
                            break;
                        case DisplayTypes.Request:
                            // Request: a select popup offers reject (false) and approve (true),
                            // plus a separate close button that only closes; the name shown comes
                            // from FriendCandidateInfo.
                            PopupManager.Instance.ShowSelect(MonsumLocalization.Get(LocalizationKey.popup_title_confirm),
                                MonsumLocalization.GetWithFormat(LocalizationKey.friend_request_confirm_message,
                                    FriendCandidateInfo.name), new PopupButtonInfo[]
                                    {
                                        new PopupButtonInfo
                                        {
                                            ButtonBgType = PopupButtonBgType.BtnNegative,
                                            TitleKey = LocalizationKey.friend_reqeust_confrim_reject,
                                            OnClick = () =>
                                            {
                                                PopupManager.Instance.Close(() => { OnClickAction(false); });
                                            }
                                        },
                                        new PopupButtonInfo
                                        {
                                            ButtonBgType = PopupButtonBgType.BtnPositive,
                                            TitleKey = LocalizationKey.friend_request_confirm_approve,
                                            OnClick = () =>
                                            {
                                                PopupManager.Instance.Close(() => { OnClickAction(true); });
                                            }
                                        }
                                    },
                                new PopupButtonInfo
                                {
                                    ButtonBgType = PopupButtonBgType.BtnClose,
                                    TitleKey = LocalizationKey.btn_close,
                                    OnClick = () => PopupManager.Instance.Close()
                                }, false, true);
                            break;
                        case DisplayTypes.SearchResult:
                            // SearchResult: there is no confirmation, and the owner is called
                            // straight away with null.
                            OnClickAction(null);
                            break;
                    }
                }).AddTo(this);
        }

        /// <summary>
        /// Child paths relative to the row root, read through their StringValue attributes by
        /// FindChildGO and GetChildComponent; renaming a node in the prefab breaks the matching
        /// lookup.
        /// </summary>
        private enum Controls
        {
            [StringValue("LastLogin/Label")]
            LastLoginLabel,
            [StringValue("Character")]
            Character,
            [StringValue("Rank/Label")]
            RankLabel,
            [StringValue("BtnFavorite")]
            BtnFavorite,
            [StringValue("BtnFavorite/Icon")]
            FavoriteIcon,
            [StringValue("BtnAction")]
            BtnAction,
            [StringValue("BtnAction/Background")]
            BtnActionBackground,
            [StringValue("UserName")]
            UserNameLabel,
            [StringValue("Comment")]
            CommentLabel,
            [StringValue("ID")]
            IDLabel,
            [StringValue("Equipment")]
            EquipmentLabel
        }

        internal enum DisplayTypes
        {
            Friend,
            SearchResult,
            Request
        }
    }
}
