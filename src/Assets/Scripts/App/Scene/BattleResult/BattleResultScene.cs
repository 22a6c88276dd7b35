/*
 * Runs the post-battle result flow. When the stage was not cleared, it skips posting and loads the
 * main scene. Otherwise, preparation posts the battle result to the server and keeps the response
 * in battleResult. It then refreshes the cached items and characters and reports completion. The
 * post parameter stays in MonsumCache until a request succeeds, and it is used whenever the scene
 * arrives without an argument. Each scene view pushed afterwards is wired from the stored
 * response. The chain runs from the first result view, through the multiplay rewards view when
 * there is one, to the second view, then to the support user list or straight to the main scene;
 * character icons push a support-character detail view.
 */
using System;
using App.Api.Base;
using App.Api.DomainModel;
using App.Api.Stages;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.Manager;
using App.Scene.Argument;
using App.Scene.Common;
using App.View.BattleResult;
using App.View.Character.Detail;
using App.View.Common;
using static App.View.LoadingView;
using App.View.Window;
using App.View.Control;

namespace App.Scene.BattleResult
{
    /// <summary>
    /// バトルリザルト関連のシーンです
    /// </summary>
    internal sealed class BattleResultScene : MonsumSceneBase
    {
        private BattleResultSceneArgument ResultArgument
        {
            // Hard cast of the base Argument; it may be null, which PrepareAsync checks before
            // use.
            get { return (BattleResultSceneArgument)Argument; }
        }

        /// <summary>
        /// Assigned only when the result request succeeds; every view handler below reads it
        /// without a null check.
        /// </summary>
        private ResultResponse battleResult;

        protected override SceneTypes GetSceneType()
        {
            return SceneTypes.BattleResultScene;
        }

        protected override SceneViewTypes GetFirstSceneViewType()
        {
            return SceneViewTypes.BattleResult1SceneView;
        }

        protected override void PrepareAsync(Action completion)
        {
            // An argument whose StageClearFlag is false means nothing is posted. The scene loads
            // MyPage with every popup suppressed, and completion is never called on this path.
            if (ResultArgument != null && !ResultArgument.StageClearFlag)
            {

                //クエスト周回ダイアログからタイトルへ戻った時、タイトルからマイページも行かずにまた同じクエストへ行った時に閲覧できるように
                LoadSceneAsync(SceneTypes.MainScene, LoadingTypes.Scene, false, new MainSceneArgument() { joinMultiPlayRoom = false, SelectedPage = FooterMenuPages.MyPage, ShowContinousBonusPopup = false, ShowEventPagePopup = false, ShowOshirasePopup = false });

                return;
            }

            // Without an argument, the parameter left in the cache by an earlier unfinished post
            // is sent again.
            var postParam = (this.ResultArgument != null) ? ResultArgument.PostParam : MonsumCache.PendingBattleResultPostParam;

            // A pending parameter that is already cached is kept, not overwritten by the new one.
            if (MonsumCache.PendingBattleResultPostParam == null)
            {
                MonsumCache.PendingBattleResultPostParam = ResultArgument.PostParam;
            }

            this.StartApiRequestAsync(postParam, (isSuccess, response) => {
            
            if (isSuccess)
                {
                // Cleared only on success, so a failed post leaves the parameter cached for the
                // fallback above.
                MonsumCache.PendingBattleResultPostParam = null;
                MultiPlayController.Instance.Reset();

                this.battleResult = (ResultResponse)response;

                    // 所持アイテムのキャッシュを更新
                    RefreshDynamicData(this.battleResult.item_amount_infos, this.battleResult.user_character_infos);

                    // キャラクター情報更新(強制的にAPIから情報を取得しキャッシュを最新にする)
                    ViewCacheController.Instance.InitCharacterScrollView(false, () =>
                    {
                        // 準備終了
                        completion();
                    });
                }
                else
                {
                    // On failure, completion is not called. After the user confirms, the popup
                    // closes first, then the stack pops back to the title scene with its opening
                    // skipped.
                    PopupManager.Instance.Show(LocalizationKey.dialog_api_error_title, LocalizationKey.dialog_api_error_message, new PopupButtonInfo
                    {
                        TitleKey = LocalizationKey.btn_ok,
                        OnClick = () =>
                        {
                            PopupManager.Instance.Close(() =>
                            {
                                PopToScene(SceneTypes.TitleScene, true, LoadingTypes.Scene, new TitleSceneArgument { SkipOpening = true });
                            });
                        }
                    });
                }
            });
        }

        protected override void OnAwake()
        {
            MonsumCache.CacheSupportUsers = null;
            MonsumCache.StagePreparationResponse = null;
        }

        protected override void OnAwakeSceneView(MonsumSceneViewBase sceneView)
        {
            // Curried so that each icon click captures its own support character and returns the
            // setup callback that PushSceneView applies to the new detail view.
            Func<SupportCharacterInfo, Action<MonsumSceneViewBase>> setDataToCharacterDetailView = (supportCharacter) => (v) =>
            {
                var characterDetailSceneView = (CharacterDetailSceneView)v;
                characterDetailSceneView.SetInit(CharacterDetailSceneViewType.SupportCharacter, null, supportCharacter.CharacterInfo, supportCharacter);
            };

            if (sceneView is BattleResult1SceneView)
            {
                var battleResult1SceneView = (BattleResult1SceneView)sceneView;
                battleResult1SceneView.OnClickNext = () =>
                {
                    // A multiplay reward inserts the multiplay rewards view before the second
                    // result view; that view's Next then pushes the second view.
                    if (this.battleResult.IsMultiPlayReward)
                    {
                        PushSceneView(SceneViewTypes.BattleResultMultiPlaySceneView);
                    }
                    else
                    {
                        PushSceneView(SceneViewTypes.BattleResult2SceneView);
                    }
                };

                // Receives the three reward lists: drops, submission rewards and first-clear
                // rewards.
                battleResult1SceneView.SetData(this.battleResult.drop_reward_item_infos, this.battleResult.submission_reward_item_infos, this.battleResult.first_clear_reward_item_infos);
            }
            else if (sceneView is BattleResult2SceneView)
            {

                var battleResult2SceneView = (BattleResult2SceneView)sceneView;

                battleResult2SceneView.StageName = this.battleResult.stage_name;
                battleResult2SceneView.RewardExp = this.battleResult.reward_exp;
                battleResult2SceneView.RankupInfos = this.battleResult.rankup_infos;
                battleResult2SceneView.DropRewardItemInfos = this.battleResult.drop_reward_item_infos;

                battleResult2SceneView.OnRankUp = () =>
                {
                    // The header is refreshed on rank-up so it reflects the new rank.
                    GlobalMenuController.Instance.RefreshHeader();
                };

                battleResult2SceneView.OnClickNext = () =>
                {
                    // The support user list appears only when the response has support users;
                    // otherwise the main scene loads with no argument.
                    if (!this.battleResult.support_user_infos.IsEmpty())
                    {
                        PushSceneView(SceneViewTypes.SupportUserListSceneView);
                    }
                    else
                    {
                        LoadSceneAsync(SceneTypes.MainScene, LoadingTypes.Scene, false);
                    }
                };
                battleResult2SceneView.EventItemInfo = this.battleResult.event_item_tokkou_info;
                battleResult2SceneView.EventPointInfo = this.battleResult.event_battle_point_tokkou_info;
            }
            else if (sceneView is SupportUserListSceneView)
            {
                var supportUserListSceneView = (SupportUserListSceneView)sceneView;

                supportUserListSceneView.SupportUserInfos = this.battleResult.support_user_infos;
                // Passes the cached maximum friend count together with the current count from the
                // response.
                supportUserListSceneView.SetFriendNum(MonsumCache.DynamicData.max_friend, this.battleResult.friend_num);

                supportUserListSceneView.OnClickCharacterIcon = (supportCharacter) =>
                {
                    this.PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, setDataToCharacterDetailView(supportCharacter));
                };

                supportUserListSceneView.OnClickRequest = (supportUserInfo) =>
                {
                    // The row is marked as requested only from the confirmation callback, that is
                    // after the user confirms the friend request.
                    this.ShowConfirmFriendRequest(supportUserInfo.name, supportUserInfo.user_id, () =>
                    {
                        supportUserListSceneView.SetRequested(supportUserInfo);
                    });
                };

                supportUserListSceneView.OnOkClick = () =>
                {
                    // Unlike the not-cleared path above, no page is set here; only the three
                    // popups are suppressed.
                    LoadSceneAsync(SceneTypes.MainScene, LoadingTypes.Scene, false, new MainSceneArgument() { ShowContinousBonusPopup = false, ShowEventPagePopup = false, ShowOshirasePopup = false });
                }; 
            }
            else if (sceneView is CharacterDetailSceneView)
            {
                var characterDetailSceneView = (CharacterDetailSceneView)sceneView;
               this.InitCharacterDetailSceneView(characterDetailSceneView);
            }

            else if (sceneView is BattleResultMultiPlaySceneView)
            {
                var battleResultMultiPlaySceneView = (BattleResultMultiPlaySceneView)sceneView;

                battleResultMultiPlaySceneView.OnClickCharacterIcon = (supportCharacter) =>
                {
                    this.PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, setDataToCharacterDetailView(supportCharacter));

                };
                battleResultMultiPlaySceneView.MultiPlayRewards = battleResult.multi_play_reward_infos;

                battleResultMultiPlaySceneView.OnClickNext = () =>
                {
                     this.PushSceneView(SceneViewTypes.BattleResult2SceneView);
                };
               
            }
        }
    }
}
