/*
 * Runs the friend feature: it fetches the friendship list before the scene opens on the friend
 * menu, then wires callbacks into each scene view as it wakes, turning taps into API requests,
 * pushes of other views and popups. The fetched friendListResponse is the shared state. Delete and
 * approve handlers edit its friendship_infos array, the list and search-result views read it, and
 * the badge counts on it are kept in step with GlobalMenuController. If the fetch fails, the field
 * is never set and the scene loads the main scene instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Api.Base;
using SceneView = App.View.Common.MonsumSceneViewBase;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.View.Character.Detail;
using App.View.Common;
using App.View.Friend;
using App.View.Window;
using App.View;
using App.Manager;
using App.Scene.Common;

namespace App.Scene.Friend
{
    sealed class FriendScene : MonsumSceneBase
    {
        /// <summary>
        /// Views loaded ahead of use; the friend menu, which the scene opens on, comes from
        /// GetFirstSceneViewType instead.
        /// </summary>
        protected override SceneViewTypes[] PreloadSceneViews
        {
            get
            {
                return new SceneViewTypes[]
                {
					SceneViewTypes.FriendSearchSceneView,
					SceneViewTypes.FriendSearchResultSceneView,
					SceneViewTypes.FriendInviteSceneView,
                };
            }
        }

        protected override SceneTypes GetSceneType()
        {
            return SceneTypes.FriendScene;
        }

        protected override SceneViewTypes GetFirstSceneViewType()
        {
            return SceneViewTypes.FriendMenuSceneView;
        }

        /// <summary>
        /// Cached result of the friendship fetch in PrepareAsync; later handlers replace its
        /// friendship_infos array and reset its badge counts in place rather than fetching again.
        /// </summary>
        private App.Api.Friendships.GetResponse friendListResponse;
        /// <summary>
        /// Fetches the friendship list and signals completion; the scene views configured later all
        /// read the response stored here.
        /// </summary>
        protected override void PrepareAsync(Action completion)
        {
            this.StartApiRequestAsync(new App.Api.Friendships.GetParam(), (isSuccess, response) =>
            {
                if (isSuccess)
                {
	                // Stored before completion() so any view set up after preparation finds the
	                // list already cached.
	                this.friendListResponse = (App.Api.Friendships.GetResponse)response;
                    completion();
                }
                else
                {
                    //NOTE: 取得できなかったらホーム画面へ
                    completion();
                    // completion() is still called first so preparation finishes, and the field
                    // stays unset while the scene switches to the main scene.
                    LoadSceneAsync(
                        SceneTypes.MainScene,
                        LoadingView.LoadingTypes.Scene,
                        false,
                        null,
                        null);
                }
            }, null, true, false, true);
        }

        /// <summary>
        /// Called once per scene view as it wakes; it builds three handlers shared by several
        /// views, then configures the view according to its concrete type.
        /// </summary>
        protected override void OnAwakeSceneView(SceneView sceneView)
        {
            // Opens the character detail view for a tapped support character, passing the
            // character info into SetInit before the view is shown.
            Action<App.Api.DomainModel.SupportCharacterInfo> toFriendCharacterDetail = (supportCharacter) =>
            {
                Action<SceneView> onAdvance = (pushed) =>
                {
                    var detailSceneView = (CharacterDetailSceneView)pushed;
                    detailSceneView.SetInit(CharacterDetailSceneViewType.SupportCharacter, null, supportCharacter.CharacterInfo, supportCharacter);
                };
                this.PushSceneView(
                    SceneViewTypes.CharacterDetailSceneView,
                    true,
                    true,
                    onAdvance);
            };

            //Favorite・・
            Action<int, bool, Action> onClickFavorite = (friendId, favorite, completion) =>
            {
                // The favorite flag is the current state, so true removes the favorite and false
                // adds it; completion runs whether or not the request succeeded.
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
                // The cast to ParamBase gives both branches of the conditional a common type.
                this.StartApiRequestAsync(favorite ? (App.Api.Base.ParamBase)new App.Api.Friendships.RemoveFavoriteParam(friendId) : new App.Api.Friendships.AddFavoriteParam(friendId), (isSuccess, response) =>
                {
                    LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
                    completion();
                }, null, true, false, true);
            };

            //Delete・・
            Action<int, Action> onClickDelete = (friendId, completion) =>
            {
                // Deletes a friend; on failure only the loading indicator is cleared and
                // completion is never called.
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
                this.StartApiRequestAsync(new App.Api.Friendships.DeleteParam(friendId), (isSuccess, response) =>
                {
                    LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
                    if (isSuccess)
                    {
                        var buttonInfo = new PopupButtonInfo();
                        buttonInfo.ButtonBgType = PopupButtonBgType.BtnClose;
                        buttonInfo.TitleKey = LocalizationKey.btn_ok;
                        // The cached list is edited only when the user taps OK, and completion
                        // runs after the popup has closed.
                        buttonInfo.OnClick = delegate
                        {
                            var friendShipInfos = this.friendListResponse.friendship_infos.ToList();
                            // First throws InvalidOperationException if no entry has this
                            // friend_user_id, so the friend must still be in the cached array.
                            friendShipInfos.Remove(this.friendListResponse.friendship_infos.First(x => x.friend_user_id == friendId));
                            // Written back as a new array so later views, such as a reopened
                            // friend list, no longer show the deleted friend.
                            this.friendListResponse.friendship_infos = friendShipInfos.ToArray();
                            PopupManager.Instance.Close(() =>
                            {
                                completion();
                            });
                        };
                        PopupManager.Instance.Show(LocalizationKey.friend_delete, LocalizationKey.friend_delete_message, buttonInfo, false, true, 0, true);
                    }
                }, null, true, false, true);
            };

            //FriendList・・
            if (sceneView is FriendMenuSceneView)
            {
                var friendMenu = (FriendMenuSceneView)sceneView;
                friendMenu.OnClickFriendList = () =>
                {
                    this.PushSceneView(
                        SceneViewTypes.FriendListSceneView,
                        true,
                        true);
                };
                friendMenu.OnClickFriendSearch = () =>
                {
                    this.PushSceneView(
                        SceneViewTypes.FriendSearchSceneView,
                        true,
                        true);
                };
                friendMenu.OnClickFriendRequestList = () =>
                {
                    // Fades out first, then fetches pending requests; the view is pushed with both
                    // fade flags off because this handler manages the fades itself.
                    var action = new Action(() =>
                    {
                        App.View.LoadingView.Instance.LoadingType = App.View.LoadingView.LoadingTypes.Scene;
                        this.StartApiRequestAsync(new App.Api.FriendRequests.GetParam(), (isSuccess, response) =>
                        {
                            App.View.LoadingView.Instance.LoadingType = App.View.LoadingView.LoadingTypes.None;
                            if (isSuccess)
                            {
                                var res = (App.Api.FriendRequests.GetResponse)response;
                                // Opening the request list clears the request badge both in the
                                // cached response and in the global menu.
                                friendListResponse.friend_request_oshirase_num = 0;
                                GlobalMenuController.Instance.FriendRequestOshiraseNum = 0;
                                this.PushSceneView(
                                    SceneViewTypes.FriendRequestListSceneView,
                                    false,
                                    false,
                                    (pushed) =>
                                    {
                                        var detailSceneView = (FriendRequestListSceneView)pushed;
                                        detailSceneView.FriendCandidateInfos = res.friend_candidate_infos;
                                    },
                                    (pushed) =>
                                    {
                                        // Snaps to fully faded out, then fades in, so the new view
                                        // appears through the same fade as the one started before
                                        // the request.
                                        this.FadeOut(0f);
                                        this.FadeIn();
                                    });
                            }
                            else
                            {
                                // On failure no view is pushed, so the fade started earlier is
                                // reversed here.
                                this.FadeIn();
                            }
                        }, null, true, false, true);
                    });
                    this.FadeOut(onComplete: action);
                };
                friendMenu.OnClickFriendInvite = () =>
                {
                    this.PushSceneView(
                        SceneViewTypes.FriendInviteSceneView,
                        true,
                        true);
                };

                // Copies both badge counts from the cached response into the menu and the global
                // menu, so they show the latest zeroed or fetched values.
                friendMenu.ReloadBadge = () =>
                {
                    friendMenu.FriendRequestOshiraseNum = friendListResponse.friend_request_oshirase_num;
                    friendMenu.FriendApproveOshiraseNum = friendListResponse.friend_approve_oshirase_num;
                    GlobalMenuController.Instance.FriendRequestOshiraseNum = friendListResponse.friend_request_oshirase_num;
                    GlobalMenuController.Instance.FriendApproveOshiraseNum = friendListResponse.friend_approve_oshirase_num;
                };
                // Run once at setup so the badges are right before any tap.
                friendMenu.ReloadBadge();
            }
            else if (sceneView is FriendListSceneView)
            {
                // Opening the friend list counts as seeing approvals, so the approve badge is
                // zeroed in the cache and the global menu.
                friendListResponse.friend_approve_oshirase_num = 0;
                GlobalMenuController.Instance.FriendApproveOshiraseNum = 0;

                var friendList = (FriendListSceneView)sceneView;
                friendList.FriendshipInfos = friendListResponse.friendship_infos;
                // Shows the limit against the current count, e.g. max_friend 50 with 12 cached
                // friendships gives 50 and 12.
                friendList.SetFriendNum(MonsumCache.DynamicData.max_friend, friendListResponse.friendship_infos.Count());
                friendList.OnClickCharacter = toFriendCharacterDetail;
                friendList.OnClickFavorite = onClickFavorite;
                friendList.OnClickDelete = onClickDelete;
            }
            else if (sceneView is FriendSearchSceneView)
            {
                var friendSearch = (FriendSearchSceneView)sceneView;
                friendSearch.OnClickSearch = (userSearchNumber) =>
                {
                    // Looks up a user by search number; the loading indicator is cleared before
                    // the delayed handling below.
                    LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
                    this.StartApiRequestAsync(new App.Api.UserSearch.GetParam(userSearchNumber), (isSuccess, response) =>
                    {
                        LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
                        // 少し後でシーン遷移することで、エミュでキーボードが残り続ける問題の対応
                        this.RunAfterDelay(() =>
                        {
                            // Both outcomes run 0.1 seconds later, inside the delayed callback.
                            if (isSuccess)
                            {
                                var searchResponse = (App.Api.UserSearch.GetResponse)response;
                                var action = new Action<SceneView>((pushed) =>
                                {
                                    var view = (FriendSearchResultSceneView)pushed;
                                    // The result view receives the current friendships together
                                    // with the found candidate.
                                    view.SetData(friendListResponse.friendship_infos, searchResponse.friend_candidate_info);
                                });

                                this.PushSceneView(
                                    SceneViewTypes.FriendSearchResultSceneView,
                                    needFadeOut: true,
                                    needFadeIn: true,
                                    beforeFadeIn: action);
                            }
                            else
                            {
                                // Failure is reported as an invalid search number rather than a
                                // general error.
                                DialogManager.Instance.ShowOK(LocalizationKey.friend_search_message_invalid_search_number);
                            }
                        }, delaySec: 0.1f);
                    }, null, true, false, false);
                };
            }
            else if (sceneView is FriendSearchResultSceneView)
            {
                var friendSearch = (FriendSearchResultSceneView)sceneView;
                // The result view shares the same detail, favorite and delete handlers as the
                // friend list.
                friendSearch.OnClickCharacter = toFriendCharacterDetail;
                friendSearch.OnClickFavorite = onClickFavorite;
                friendSearch.OnClickDelete = onClickDelete;
                friendSearch.OnClickRequest = (friendCandidateInfo) =>
                {
                    // After the request confirmation finishes, the result view is popped, going
                    // back to the search view.
                    this.ShowConfirmFriendRequest(friendCandidateInfo.name, friendCandidateInfo.from_user_id, () =>
                    {
                        this.PopSceneView(
                            needFadeOut: true,
                            needFadeIn: true);
                    });
                };
            }
            else if (sceneView is FriendRequestListSceneView)
            {
                var friendList = (FriendRequestListSceneView)sceneView;
                friendList.OnClickCharacter = toFriendCharacterDetail;
                friendList.OnClickApproveOrReject = (friendCandidateInfo, approve, completion) =>
                {
                    // Approve sends ApplyPut and reject sends Delete, both keyed by the
                    // requester's from_user_id; the cast gives the conditional a common type.
                    var param = approve ? (App.Api.Base.ParamBase)new App.Api.FriendRequests.ApplyPutParam(friendCandidateInfo.from_user_id) : new App.Api.FriendRequests.DeleteParam(friendCandidateInfo.from_user_id);
                    App.View.LoadingView.Instance.LoadingType = App.View.LoadingView.LoadingTypes.Short;
                    this.StartApiRequestAsync(param, (isSuccess, response) =>
                    {
                        App.View.LoadingView.Instance.LoadingType = App.View.LoadingView.LoadingTypes.None;
                        if (isSuccess)
                        {
                            // Only approval adds a friendship; the new friendship_info from the
                            // response is appended to the cached array so the friend list shows
                            // it.
                            if (approve)
                            {
                                var applyPutResponse = (App.Api.FriendRequests.ApplyPutResponse)response;
                                var friendShipInfos = this.friendListResponse.friendship_infos.ToList();
                                friendShipInfos.Add(applyPutResponse.friendship_info);
                                this.friendListResponse.friendship_infos = friendShipInfos.ToArray();
                            }
                            var buttonInfo = new PopupButtonInfo();
                            buttonInfo.ButtonBgType = PopupButtonBgType.BtnPositive;
                            buttonInfo.TitleKey = LocalizationKey.btn_ok;
                            buttonInfo.OnClick = () =>
                            {
                                PopupManager.Instance.Close(() =>
                                {
                                    completion();
                                });
                            };
                            // Title and message both follow the approve flag, and completion runs
                            // only after the popup closes.
                            PopupManager.Instance.Show(approve ? LocalizationKey.friend_approve_complete : LocalizationKey.friend_reject_complete,
                                                       approve ? LocalizationKey.friend_approve_complete_message : LocalizationKey.friend_reject_complete_message,
                                                       buttonInfo, false, true, 0, true);
                            // One request was handled, so the global badge drops by one, e.g. 3
                            // becomes 2; on failure it is left unchanged.
                            GlobalMenuController.Instance.FriendRequestOshiraseNum -= 1;
                        }

                    }, null, true, false, true);
                };
                // Rejects all pending requests after confirmation; count comes from the view and
                // is used in both messages and the badge update.
                friendList.OnClickAllReject = (count, completion) =>
                {
                    var confirmTitle = MonsumLocalization.Get(LocalizationKey.friend_request_all_reject_confirm_title);
                    var confirmMessage = MonsumLocalization.GetWithFormat(LocalizationKey.friend_request_all_reject_confirm_message, count);
                    var okButton = new PopupButtonInfo();
                    okButton.ButtonBgType = PopupButtonBgType.BtnPositive;
                    okButton.TitleKey = LocalizationKey.btn_ok;
                    okButton.OnClick = delegate
                    {
                        // The bulk delete starts only after the confirmation popup has closed, so
                        // the two popups are never open at once.
                        PopupManager.Instance.Close(() =>
                        {
                            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
                            this.StartApiRequestAsync(new App.Api.FriendRequests.BulkDeleteParam(), (isSuccess, response) =>
                            {
                                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
                                if (isSuccess)
                                {
                                    var completeTitle = MonsumLocalization.Get(LocalizationKey.friend_request_all_reject_complete_title);
                                    var completeMessage = MonsumLocalization.GetWithFormat(LocalizationKey.friend_request_all_reject_complete_message, count);
                                    var closeButton = new PopupButtonInfo();
                                    closeButton.ButtonBgType = PopupButtonBgType.BtnClose;
                                    closeButton.TitleKey = LocalizationKey.btn_close;
                                    closeButton.OnClick = delegate
                                    {
                                        PopupManager.Instance.Close(() =>
                                        {
                                            completion();
                                        });
                                    };
                                    PopupManager.Instance.Show(completeTitle, completeMessage, closeButton, false, true, 0, true);
                                    // Subtracts the rejected count from the global badge, e.g. 5
                                    // pending and count 5 gives 0.
                                    GlobalMenuController.Instance.FriendRequestOshiraseNum -= count;
                                }
                            }, null, true, false, true);
                        });
                    };
                    var cancelButton = new PopupButtonInfo();
                    cancelButton.ButtonBgType = PopupButtonBgType.BtnNegative;
                    cancelButton.TitleKey = LocalizationKey.btn_cancel;
                    cancelButton.OnClick = () =>
                    {
                        // Cancel only closes the popup and never calls completion.
                        PopupManager.Instance.Close();
                    };
                    PopupManager.Instance.ShowConfirm(confirmTitle, confirmMessage, okButton, cancelButton, false, true, 0, true);
                };
            }
            else if (sceneView is CharacterDetailSceneView)
            {
                // Detail view setup is delegated to the shared helper for every detail view pushed
                // in this scene.
                this.InitCharacterDetailSceneView((CharacterDetailSceneView)sceneView);
            }
        }
    }
}
