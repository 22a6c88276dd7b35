/*
 * Drives the main hub scene. PrepareAsync fetches the home response and copies its counters and
 * flags into GlobalMenuController and MonsumCache. It then caches the banner images and the home
 * background, and finally either offers to resume a pending battle result or calls completion so
 * the first scene view appears. GetFirstSceneViewType picks the login bonus view while xlogin_logs
 * has entries, and OnAwakeSceneView wires each view as it is created. The fade hooks choose
 * between a popup chain (continuous bonus, news, event page, quest hint) and the scripted
 * tutorial, which HandleTutorialViewOnComplete advances step by step through
 * MonsumCache.TutorialCurrentStep. The homeInfo, homeSceneView and Argument fields are shared by
 * all these callbacks, so homeInfo must be loaded before any view is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Api.Quest;
using App.Common;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Define;
using App.Util;
using App.View.Character.Common;
using App.View.Character.Detail;
using App.View.Character.EditDeck;
using App.View.Home;
using App.View.Common;
using App.View.Window;
using App.View;
using static App.View.LoadingView;
using App.View.Mission;
using App.Api.Home;
using App.Api.Base;
using App.Localize;
using App.View.Gacha;
using App.View.Tutorial;
using App.View.Setting;
using App.Api.MedalShop;
using App.Api.Fireball;
using App.Api.Missions;
using App.View.Quest;
using App.Scene.Common;
using App.Manager;
using App.Api.Gacha;
using App.Scene.Argument;
using App.View.Character.Box;
using App.View.Control;
using App.View.Character.Sell;
using App.View.Character.JobChange;
using App.View.Character.Synthesis;
using App.View.Item;
using App.View.LoginBonus;
using App.View.MedalExchange;
using App.View.Shop;
using App.Api.Profiles;
using App.Api.Profiles.Vars;

namespace App.Scene.Main
{
    /// <summary>
    /// Scene behind the home screen and the sub-views pushed over it. The preload list, Argument
    /// (always cast to MainSceneArgument) and homeInfo together decide which view opens first and
    /// which popups or tutorial steps run after each fade-in.
    /// </summary>
    sealed class MainScene : MonsumSceneBase
    {
        #region Controls

        /// <summary>
        /// Hierarchy paths given to FindChild so the tutorial can locate the controls it
        /// highlights. Each path is relative to the object FindChild is called on (global menu,
        /// news popup, mission view, home view, pushed view), so renaming a node in the matching
        /// prefab breaks that tutorial step.
        /// </summary>
        const string btnHeaderNewsPath = "Container/GlobalHeader/BtnPanel/BtnNews";
        /// <summary>
        /// Relative to the news popup view handed to the ShowNewsPopup callback, not to the global
        /// menu.
        /// </summary>
        const string btnNewsMissionPath = "Container/Grid/BtnMission";
        /// <summary>
        /// Relative to the MissionSceneView; it names the first row of the reward table that the
        /// mission tutorial points at.
        /// </summary>
        const string missionRewardRowViewPath = "Normal/Scroll/Table/0";
        const string btnBackPath = "Container/GlobalFooter/BtnBack";
        const string btnFooterGachaPath = "Container/GlobalFooter/BtnGacha";
        const string btnFriendGachaPath = "Container/Gacha/Menu/BtnFriend";
        const string btnFooterCharacterPath = "Container/GlobalFooter/BtnCharacter";
        /// <summary>
        /// Relative to the friend gacha popup passed to the onOpenComplete callback of
        /// ShowFriendGachaPopup.
        /// </summary>
        const string btnExecuteFriendGachaOncePath = "BtnContinuous";
        const string btnHomeBtnSynthesisPath = "Container/Character/Menu/Grid/BtnSynthesis";
        // ReSharper disable once InconsistentNaming
        const string characterSelectScrollTablePath = "CharacterSelectScrollView/Scroll/Table";
        /// <summary>
        /// Base character key for the synthesis tutorial. Every lookup also requires InDeck, and
        /// each lookup uses First, which throws if the scroll table holds no such icon.
        /// </summary>
        const string synthesisBaseCharacterKey = "z0004_01_v01";
        /// <summary>
        /// Material keys, consumed in order. Because the tutorial picks one icon per entry and
        /// excludes icons it has already picked, a key listed twice needs two matching characters
        /// in the table.
        /// </summary>
        static readonly string[] synthesisMaterialCharacterKeys = {"z0004_01_v01", "c0135_02_v01", "c0135_02_v01"};
        const string btnSynthesisAddMaterialPath = "Container/BtnAddMaterial";
        const string btnSyntesisMaterialSelectOkPath = "Container/OperationPanel/BtnOK";
        const string btnStartSynthesisPath = "Container/BtnSubmit";
        const string btnSynthesisResultOk = "Container/BtnSkip";
        const string btnHomeBtnJobChangePath = "Container/Character/Menu/Grid/BtnJobChange";
        /// <summary>
        /// Base character key for the job change tutorial, matched together with InDeck against the
        /// cached character scroll table.
        /// </summary>
        const string jobChangeBaseCharacterKey = "z0004_01_v01";
        /// <summary>
        /// Relative to the job select view; its children carry JobSelectionView components that are
        /// searched by job key.
        /// </summary>
        const string btnJobScrollTablePath = "Container/Scroll/ScrollView/Table";
        /// <summary>
        /// Job key of the JobSelectionView row that the tutorial selects; the First lookups throw
        /// if no row carries it.
        /// </summary>
        const string selectJobKey = "ax_warrior";
        const string btnJobChangeExecutePath = "Container/BtnSubmit";
        /// <summary>
        /// Path from the scene root, used with GetChildComponent so the job select view can still
        /// be found after the confirm view has been pushed over it.
        /// </summary>
        const string jobChangeJobSelectSceneViewPath = "UI Root/Container/JobChangeJobSelectSceneView";

        #endregion

        /// <summary>
        /// Scene view types this scene hands to the base class for preloading. HomeSceneView,
        /// CharacterBoxSceneView and the detail views are not in this list.
        /// </summary>
        protected override SceneViewTypes[] PreloadSceneViews
        {
            get
            {
                return new[]
                {
                    SceneViewTypes.SynthesisConfirmSceneView,
                    SceneViewTypes.SynthesisSelectSceneView,
                    SceneViewTypes.JobChangeBaseSelectSceneView,
                    SceneViewTypes.JobChangeJobSelectSceneView,
                    SceneViewTypes.JobChangeConfirmSceneView,
                    SceneViewTypes.JobChangeAnimationSceneView,
                    SceneViewTypes.CharacterSellSelectSceneView,
                    SceneViewTypes.ItemListSceneView,
                    SceneViewTypes.GachaAnimationSceneView,
                    SceneViewTypes.GachaResultSceneView,
                    SceneViewTypes.LoginBonusSceneView,
                    SceneViewTypes.MedalExchangeSceneView,
                };
            }
        }

        /// <summary>
        /// True until the first home fade-in. BeforeFadeInSceneView skips the explicit SetPage on
        /// that first pass and clears the flag.
        /// </summary>
        bool isFirstFadeIn = true;
        /// <summary>
        /// Home API response stored by PrepareAsync. View setup, the gacha lookups and the popup
        /// chain all read it, and its xlogin_logs array is consumed as login bonus entries are
        /// shown.
        /// </summary>
        private HomeResponse homeInfo;
        /// <summary>
        /// Set once tutorial guidance has started in this scene instance, so later home fade-ins do
        /// not lock buttons again or restart a step. Cleared at ShowEndPopup.
        /// </summary>
        private bool isInTutorial;
        /// <summary>
        /// Created lazily on the first home fade-in that needs the tutorial, then reused; its
        /// GameObject is destroyed at the final step.
        /// </summary>
        private UITutorialView tutorialView;

        /// <summary>
        /// Home view captured in InitHomeSceneView. Fade, page and tutorial code dereference it, so
        /// those paths only work once the home view has awakened.
        /// </summary>
        private HomeSceneView homeSceneView;

        /// <summary>
        /// Drops repeated taps on the event medal shop button while its view is being pushed or its
        /// end dialog is open. Both of those callbacks reset it.
        /// </summary>
        bool isEventShopButtonClicked = false;

        protected override SceneTypes GetSceneType()
        {
            return SceneTypes.MainScene;
        }

        /// <summary>
        /// Opens the login bonus view first when the home response has at least one login log; a
        /// null or empty array means go straight home. Needs homeInfo, so it can only run after
        /// PrepareAsync has succeeded.
        /// </summary>
        protected override SceneViewTypes GetFirstSceneViewType()
        {
            return homeInfo.xlogin_logs == null || homeInfo.xlogin_logs.IsEmpty()
                ? SceneViewTypes.HomeSceneView
                : SceneViewTypes.LoginBonusSceneView;
        }

        /// <summary>
        /// Loads everything the scene needs before its first view: the home API call, cache
        /// updates, image caching, then the pending battle check. completion is called only on the
        /// paths that stay in this scene. An API failure, or choosing to resume the battle result,
        /// leaves the scene instead.
        /// </summary>
        protected override void PrepareAsync(Action completion)
        {
            StartApiRequestAsync(new HomeGetParam(), (isSuccess, response) =>
            {
                if (isSuccess)
                {
                    // The assignments below copy parts of the response into shared singletons, so
                    // header badges and cached state reflect this response before any view reads
                    // them.
                    homeInfo = (HomeResponse)response;

                    var gm = GlobalMenuController.Instance;
                    gm.OshiraseLastUpdateTimes = homeInfo.oshirase_last_update_times;
                    gm.GiftNum = homeInfo.gift_num;
                    gm.MissionRewardRecievableCount = homeInfo.MissionRewardRecievableCount;
                    gm.FriendRequestOshiraseNum = homeInfo.friend_request_oshirase_num;
                    gm.FriendApproveOshiraseNum = homeInfo.friend_approve_oshirase_num;
                    // Only the active flag is copied to the menu; the whole beginner boost info is
                    // cached further down.
                    gm.IsBeginnerBoost = homeInfo.beginner_boost_info.IsBeginnerBoostActive;

                    MonsumCache.UserLetters = homeInfo.mypage.user_letters;
                    MonsumCache.WaitingQuestInfos = homeInfo.waiting_quest_infos;
                    MonsumCache.MedalShopEventInfos = homeInfo.mypage.medal_shop_event_infos;
                    // Tutorial completion and first stage clear come from the server on every
                    // load. The fade hooks and quest hint checks compare against these two cached
                    // flags.
                    MonsumCache.IsTutorialCompleted = homeInfo.tutorial_complete_flag;
                    MonsumCache.IsFirstStageClear = homeInfo.first_stage_clear_flag;
                    MonsumCache.DynamicData.header_info = homeInfo.header_info;
                    // Called only after header_info has been replaced with the fresh header.
                    MonsumCache.DynamicData.UpdateStaminaCache();

                    MonsumCache.BeginnerBoost = homeInfo.beginner_boost_info;
                    // Keeps the request time next to the two time-left values, so later readers
                    // know the moment from which those durations were measured.
                    MonsumCache.ExpLeverageEventInfo = new ExpLeverageEventInfo
                    {
                        DataGetTime = homeInfo.RequestUnixTime,
                        ExpLeverageEventBeginTimeLeft = homeInfo.mypage.exp_leverage_event_begin_time_left,
                        ExpLeverageEventEndTimeLeft = homeInfo.mypage.exp_leverage_event_end_time_left,
                    };

                    // The header is refreshed only after every counter above has been assigned.
                    gm.RefreshHeader();

                    LocalNotificationManager.Instance.SetQuestEventNotification();

                    // A scene entered without an argument defaults to the My Page tab. Later code
                    // casts Argument and reads its flags without a null check, so a value must
                    // exist from here on.
                    if (Argument == null)
                    {
                        Argument = new MainSceneArgument
                            {
                                SelectedPage = FooterMenuPages.MyPage
                            };
                    }
                    var arg = (MainSceneArgument)Argument;

                    // The footer selection is restored from the argument, for example when a
                    // reload passes a specific page.
                    GlobalMenuController.Instance.SelectedPage = arg.SelectedPage;

                    // An argument that already asks for the news popup is left as it is. Otherwise
                    // the popup is requested only when the last time the player opened the news is
                    // earlier than the server's last update time.
                    if (!arg.ShowOshirasePopup)
                    {
                        // お知らせが新しい時
                        arg.ShowOshirasePopup = MonsumCache.OshiraseLastOpenTime < homeInfo.oshirase_last_update_times;
                    }

                    // Banner images are cached first, then the home background is loaded, and only
                    // then is the pending battle checked. As a result, completion fires only after
                    // both loads.
                    AsyncDownloadImages(() =>
                    {
                        TextureMemoryManager.Instance.LoadHomeBackgroundTexture(() =>
                        {
                            // A battle result counts as pending only when a post param is cached
                            // and BattleStartTime minus the current time is at most
                            // AppDefine.PendingBattleExpireTime. In every other case the else
                            // branch clears the param.
                            if (MonsumCache.PendingBattleResultPostParam != null &&
                                MonsumCache.BattleStartTime - DateTime.Now <= AppDefine.PendingBattleExpireTime)
                            {
                                // Once the tutorial is complete, the player chooses. OK closes the
                                // popup and loads BattleResultScene. Cancel closes it and
                                // continues loading this scene, leaving the param cached.
                                if (MonsumCache.IsTutorialCompleted)
                                {
                                    PopupManager.Instance.ShowConfirm(
                                        LocalizationKey.battle_result_summary_not_received_popup_message,
                                        LocalizationKey.battle_result_summary_not_received_popup_description,
                                        new PopupButtonInfo()
                                        {
                                            TitleKey = LocalizationKey.btn_ok,
                                            OnClick =
                                                () => PopupManager.Instance.Close(() => LoadSceneAsync(SceneTypes.BattleResultScene,
                                                    LoadingTypes.Scene)),
                                        }, new PopupButtonInfo()
                                        {
                                            TitleKey = LocalizationKey.btn_cancel,
                                            OnClick = () => PopupManager.Instance.Close(completion),
                                        });
                                }
                                else
                                {
                                    // During the tutorial no popup appears. If the tutorial battle
                                    // is already done the scene simply continues; otherwise
                                    // BattleResultScene is loaded directly and completion is never
                                    // called.
                                    if (MonsumCache.IsTutorialBattleCompleted)
                                    {
                                        completion();
                                    }
                                    else
                                    {
                                        LoadSceneAsync(SceneTypes.BattleResultScene, LoadingTypes.Scene);
                                    }
                                }
                            }
                            else
                            {
                                // Clears a param that is absent or outside the expiry window, so
                                // it is not offered again on a later load.
                                MonsumCache.PendingBattleResultPostParam = null;
                                completion();
                            }
                        });
                    });
                }
                else
                {
                    // A failed home call is not retried here. The popup's only button closes every
                    // popup and returns to TitleScene with the opening skipped, and completion is
                    // never invoked.
                    PopupManager.Instance.Show(LocalizationKey.dialog_message_accessible_api_error,
                        LocalizationKey.dialog_message_accessible_api_error_description, new PopupButtonInfo()
                        {
                            TitleKey = LocalizationKey.btn_ok,
                            OnClick = () =>
                            {
                                PopupManager.Instance.CloseAll(() =>
                                {
                                    // Reuses the current loading type of the loading view for the
                                    // transition back to the title.
                                    PopToScene(SceneTypes.TitleScene, true, LoadingView.Instance.LoadingType, new TitleSceneArgument
                                    {
                                        SkipOpening = true
                                    });
                                });
                            }
                        });
                }
            }, null, true, true, true);
        }

        /// <summary>
        /// Caches the event banners and then the gacha banners, one batch after the other;
        /// completion runs only after the second batch finishes.
        /// </summary>
        private void AsyncDownloadImages(Action completion)
        {
            // Select is lazy, so image_url is read when StartCacheImagesAsync enumerates the
            // sequence, not at this line.
            var imageUrls = homeInfo.mypage.banner_infos.Select(x => x.image_url);
            StartCacheImagesAsync(imageUrls, CacheImageType.EventBanner, () =>
            {
                imageUrls = homeInfo.gachapage.gacha_banner_infos.Select(x => x.image_url);
                StartCacheImagesAsync(imageUrls, CacheImageType.GachaBanner, () => { completion(); });
            });
        }

        /// <summary>
        /// Called for each scene view as it awakes and wires callbacks that depend on cached data.
        /// StageInfoRunTimeData is cleared for every view, including the types that no branch below
        /// handles.
        /// </summary>
        protected override void OnAwakeSceneView(MonsumSceneViewBase sceneView)
        {
            MonsumCache.StageInfoRunTimeData = null;
            if (sceneView is HomeSceneView)
            {
                // Passes the response loaded in PrepareAsync; InitHomeSceneView also stores the
                // view in the homeSceneView field that later hooks use.
                InitHomeSceneView((HomeSceneView)sceneView, homeInfo);
            }
            else if (sceneView is EditDeckSceneView)
            {
                (this).InitEditDeckSceneView((EditDeckSceneView)sceneView, null);
            }
            else if (sceneView is CharacterDetailSceneView)
            {
                (this).InitCharacterDetailSceneView((CharacterDetailSceneView)sceneView);
            }
            else if (sceneView is CharacterSellSelectSceneView)
            {
                InitCharacterSellSceneView((CharacterSellSelectSceneView)sceneView);
            }
            else if (sceneView is LoginBonusSceneView)
            {
                var view = (LoginBonusSceneView)sceneView;
                // The login bonus view is chosen first only when xlogin_logs is non-empty, which
                // First needs in order not to throw.
                view.XloginLog = homeInfo.xlogin_logs.First();
                view.OnClickScreen = () =>
                {
                    // Drops the entry just shown. For example, three logs become two here, and
                    // InitLoopLoginBonus then shows those two starting at index 0.
                    homeInfo.xlogin_logs = homeInfo.xlogin_logs.Skip(1).ToArray();

                    if (homeInfo.xlogin_logs.IsEmpty())
                    {
                        // That was the last entry, so the scene returns to the home view.
                        PopToSceneView(SceneViewTypes.HomeSceneView, true);
                    }
                    else
                    {
                        InitLoopLoginBonus();
                    }
                };
            }
        }

        /// <summary>
        /// Shows the log at index by replacing the current login bonus view, then calls itself with
        /// the next index on each tap until ElementAtOrDefault returns null past the end. Example:
        /// with two remaining logs, indexes 0 and 1 are shown. The tap on index 1 raises index to
        /// 2, which is out of range, so xlogin_logs is cleared and home is popped to.
        /// </summary>
        private void InitLoopLoginBonus(int index = 0)
        {
            // ReplaceSceneView hands the new view to this action. index is captured, so the tap
            // handler's increment is the value passed to the next call.
            Action<MonsumSceneViewBase> action = vv =>
            {
                var view = (LoginBonusSceneView)vv;
                view.XloginLog = homeInfo.xlogin_logs.ElementAt(index);
                view.OnClickScreen = () =>
                {
                    index++;
                    if (homeInfo.xlogin_logs.ElementAtOrDefault(index) == null)
                    {
                        // Null, like an empty array, makes GetFirstSceneViewType choose the home
                        // view on a later check.
                        homeInfo.xlogin_logs = null;
                        PopToSceneView(SceneViewTypes.HomeSceneView, true);
                    }
                    else
                    {
                        InitLoopLoginBonus(index);
                    }
                };
            };
            // Replacing, rather than pushing, keeps one login bonus view on the stack however many
            // logs there are.
            ReplaceSceneView(SceneViewTypes.LoginBonusSceneView, true, action);
        }

        /// <summary>
        /// Runs before each fade-in. For the home view it resyncs the pager from the global menu,
        /// then either unlocks the menus or locks them and resumes the tutorial from the cached
        /// step.
        /// </summary>
        protected override void BeforeFadeInSceneView()
        {
            if (ActiveSceneView is HomeSceneView)
            {
                // Sometimes this method is called before AfterFadeOutSceneView.
                if (isFirstFadeIn)
                {
                    isFirstFadeIn = false;
                }
                else
                {
                    // 決定ボタン押下時にページング処理を呼ぶとおかしくなるため明示的に呼ぶ
                    var arg = (MainSceneArgument)Argument ?? new MainSceneArgument();
                    // When Argument is null, a fresh argument is created here only to carry the
                    // page for this call and is not stored on the scene.
                    arg.SelectedPage = GlobalMenuController.Instance.SelectedPage;
                    // Both flags are false, so the page is set without the swipe sound and without
                    // animation while the view is still hidden.
                    homeSceneView.SetPage(arg.SelectedPage, false, false);
                }

                // The menus are unlocked once the tutorial is complete or its cached step has
                // reached ShowEndPopup. This relies on TutorialSteps values being ordered by
                // progress.
                if (MonsumCache.IsTutorialCompleted || MonsumCache.TutorialCurrentStep >= TutorialSteps.ShowEndPopup)
                {
                    GlobalMenuController.Instance.HeaderNewsButtonEnabled = true;
                    GlobalMenuController.Instance.FooterBackButtonEnabled = true;
                    homeSceneView.CharacterButtonsEnabled = true;
                }
                else
                {
                    // Reusing the instance keeps one tutorial overlay across fade-ins, while
                    // OnComplete is reassigned on every pass.
                    if (tutorialView == null)
                    {
                        tutorialView = UITutorialView.CreateInstance(this.FindChildGO(Controls.Container));
                    }

                    tutorialView.OnComplete = HandleTutorialViewOnComplete;

                    // Buttons are locked and a start step is chosen only on the first tutorial
                    // fade-in of this scene instance. Later fade-ins leave the running guidance
                    // alone.
                    if (!isInTutorial)
                    {
                        // チュートリアル中はヘッダニュースボタン押下不可
                        GlobalMenuController.Instance.HeaderNewsButtonEnabled = false;
                        // The footer back button is also locked during the tutorial, so the player
                        // cannot leave the view the tutorial expects.
                        GlobalMenuController.Instance.FooterBackButtonEnabled = false;
                        // チュートリアル中はストーン購入ボタン押下不可
                        GlobalMenuController.Instance.IsDisableBtnChargeStone = true;
                        // チュートリアル中はキャラ画像を無視する
                        homeSceneView.CharacterButtonsEnabled = false;
                        
                        isInTutorial = true;
                        // Picks the resume point from the cached step by ordered comparisons. For
                        // example, a cached step at or past TapReceiveTutorialMissionReward but
                        // before TapExecuteFriendGachaOnce restarts at the gacha description
                        // popup.
                        if (MonsumCache.TutorialCurrentStep == TutorialSteps.ShowMissionDescPopup)
                        {
                            tutorialView.StartShowMissionDescPopup();
                        }
                        else if (MonsumCache.TutorialCurrentStep < TutorialSteps.TapReceiveTutorialMissionReward)
                        {
                            // ミッションから復帰した場合
                            tutorialView.StartTapHeaderNews(GlobalMenuController.Instance.FindChild(btnHeaderNewsPath));
                        }
                        else if (MonsumCache.TutorialCurrentStep < TutorialSteps.TapExecuteFriendGachaOnce)
                        {
                            // ガチャから復帰した場合
                            tutorialView.StartShowGachaDescPopup();
                        }
                        else if (MonsumCache.TutorialCurrentStep < TutorialSteps.TapBtnStartSyntesis)
                        {
                            // 合成から復帰した場合
                            tutorialView.StartShowSynthesisDescPopup();
                        }
                        else
                        {
                            // 転職から復帰した場合
                            tutorialView.StartShowJobChangeDescPopup();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After a fade-in on the home view: during the tutorial, or with no argument, only the
        /// quest hint check runs. Otherwise a daily reset forces a reload, and if there was none
        /// the popup chain starts. On other views it points the quest hint at a fixed quest or
        /// stage row until the first stage is cleared.
        /// </summary>
        protected override void AfterFadeInSceneView()
        {
            if (ActiveSceneView is HomeSceneView)
            {
                // With no argument or an unfinished tutorial, the popup chain and the daily reset
                // check are skipped entirely.
                if (Argument == null || !MonsumCache.IsTutorialCompleted)
                {
                    CheckQuestTutorial();
                    return;
                }

                if (!string.IsNullOrEmpty(homeInfo.continous_login_bonus_url))
                {
                    // The daily reset is taken as 04:00 of DateTimeUtil.Today. Example: data
                    // fetched at 03:50 with the time now 04:05 gives DataGetTime < reset <= now,
                    // so the scene reloads; data fetched at 04:01 does not trigger a reload.
                    var resetTime = DateTimeUtil.GetUnixTime(DateTimeUtil.Today.AddHours(4));
                    if (homeInfo.mypage.DataGetTime < resetTime && DateTimeUtil.UnixNow >= resetTime)
                    {
                        // Reloading MainScene runs PrepareAsync again, so the home response is
                        // fetched anew after the reset, and the argument asks for all three
                        // popups.
                        LoadSceneAsync(SceneTypes.MainScene, LoadingTypes.Scene, false, new MainSceneArgument
                        {
                            ShowOshirasePopup = true,
                            ShowContinousBonusPopup = true,
                            ShowEventPagePopup = true,
                        });

                        return;
                    }
                }

                // Reached only when the tutorial is complete and no daily reload was needed.
                CheckPopup();
            }
            else
            {
                // The quest hint arrow appears on these list views only between tutorial
                // completion and the first stage clear.
                if (!MonsumCache.IsFirstStageClear && MonsumCache.IsTutorialCompleted)
                {
                    if (ActiveSceneView is QuestSelectSceneView)
                    {
                        var select = ((QuestSelectSceneView)ActiveSceneView);
                        // Nothing is shown if the list has no row with this key.
                        var target = select.GetRowViewByKey("quest_normal_10001");
                        if (target != null)
                        {
                            QuestTutorialView.ShowIcon(target.transform.position,
                                new Vector3(0, 0), FingerDimensions.BottomRight);
                        }
                    }
                    else if (ActiveSceneView is StageSelectSceneView)
                    {
                        var select = ((StageSelectSceneView)ActiveSceneView);
                        var target = select.GetRowViewByKey("quest_normal_10001_1");
                        if (target != null)
                        {
                            QuestTutorialView.ShowIcon(target.transform.position,
                                new Vector3(0, 0), FingerDimensions.BottomRight);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the startup popups as a chain: continuous login bonus, then news, then event page,
        /// then the quest hint. Each Show flag is cleared once used, so a later fade-in in the same
        /// scene does not open that popup again.
        /// </summary>
        private void CheckPopup()
        {
            //Lineからの招待で来た場合はポップアップを表示しない
            if (UrlSchemeManager.Instance.IsLineInvite)
            {
                return;
            }

            // Both callers leave a non-null argument here: AfterFadeInSceneView returns early when
            // it is null, and the tutorial end step assigns one first.
            var arg = (MainSceneArgument)Argument;
            if (!string.IsNullOrEmpty(homeInfo.continous_login_bonus_url) && arg.ShowContinousBonusPopup)
            {
                PopupManager.Instance.ShowContinousLoginBonusWebView(homeInfo.continous_login_bonus_url, null, () =>
                {
                    // Runs when the bonus web view closes. The news popup and the rest of the
                    // chain follow only when the news flag is still set.
                    if (arg.ShowOshirasePopup)
                    {
                        GlobalMenuController.Instance.ShowNewsWebView(() =>
                        {
                            CheckEventPagePopup(CheckQuestTutorial);
                        });
                        arg.ShowOshirasePopup = false;
                    }
                });
                // The bonus flag is cleared as soon as the web view is requested, while the news
                // flag is cleared after the news view is requested inside the close callback.
                arg.ShowContinousBonusPopup = false;
            }
            else if (arg.ShowOshirasePopup)
            {
                // No bonus to show, so the chain starts at the news popup and continues with the
                // event page and the quest hint once the news view closes.
                GlobalMenuController.Instance.ShowNewsWebView(() =>
                {
                    CheckEventPagePopup(CheckQuestTutorial);
                });
                arg.ShowOshirasePopup = false;
            }
            else
            {
                // Neither the bonus nor the news is due, so the chain jumps straight to the event
                // page check.
                CheckEventPagePopup(CheckQuestTutorial);
            }
        }

        /// <summary>
        /// Opens the event page of the medal shop event with the smallest time_left, and only when
        /// the daily action check for "EventPageOpen" passes. Every path hands onClose on, either
        /// calling it directly or passing it to the web view, so the chain that follows always gets
        /// a continuation.
        /// </summary>
        private void CheckEventPagePopup(Action onClose)
        {
            var arg = (MainSceneArgument)Argument;
            if (!arg.ShowEventPagePopup)
            {
                onClose();
                return;
            }

            var infos = MonsumCache.MedalShopEventInfos;
            // OrderBy followed by FirstOrDefault picks the event ending soonest; with no events,
            // target is null.
            var target = infos.OrderBy(x => x.time_left).FirstOrDefault();

            // A paused event page is skipped in the same way as a missing event.
            if (target == null || target.IsEventPagePause)
            {
                onClose();
            }
            else
            {
                if (MonsumCache.GetCanDailyAction("EventPageOpen"))
                {
                    // The daily action is reset before the page opens, and the show flag is
                    // cleared right after, so this scene does not open the page again.
                    MonsumCache.ResetCanDailyAction("EventPageOpen");
                    this.ShowEventPageWebView(target.event_page_url, onClose, true);
                    arg.ShowEventPagePopup = false;
                }
                else
                {
                    onClose();
                }
            }
        }

        /// <summary>
        /// Shows the quest hint on My Page only in the window after the tutorial and before the
        /// first stage clear. The arrow placement itself lives in OnMenuVisibilityChanged.
        /// </summary>
        private void CheckQuestTutorial()
        {
            // チュートリアル中はこの処理を行わない
            if (MonsumCache.IsFirstStageClear || !MonsumCache.IsTutorialCompleted)
            {
                return;
            }

            // マイページからはじまっていた場合は表示する
            if (GlobalMenuController.Instance.SelectedPage == FooterMenuPages.MyPage)
            {
                // Invokes the home view's visibility callback directly, as though My Page had just
                // been shown.
                homeSceneView.OnMenuVisibilityChanged(FooterMenuPages.MyPage, true);
            }
        }

        /// <summary>
        /// While the first stage is uncleared, hides the quest hint before any view fades out, so
        /// the arrow does not stay over the next view.
        /// </summary>
        protected override void BeforeFadeOutSceneView()
        {
            if (!MonsumCache.IsFirstStageClear)
            {
                QuestTutorialView.HideIcon();
            }
        }

        /// <summary>
        /// Footer tab handler. It stores the page in Argument, creating one if needed, and switches
        /// the home pager, animating only when home is already visible. From any other view it pops
        /// back to home.
        /// </summary>
        protected override void OnPageSelected(FooterMenuPages page)
        {
            if (Argument == null)
            {
                Argument = new MainSceneArgument();
            }
            ((MainSceneArgument)Argument).SelectedPage = page;

            homeSceneView.SetPage(page, false, ActiveSceneView is HomeSceneView);

            if (!(ActiveSceneView is HomeSceneView))
            {
                PopToSceneView(SceneViewTypes.HomeSceneView, true);
            }
        }

        /// <summary>
        /// Advances the tutorial; each case is the step the tutorial view has just finished. Most
        /// cases store that step in MonsumCache.TutorialCurrentStep at once and start the next step
        /// on a control found by path, so BeforeFadeInSceneView can resume from it. Steps that wait
        /// on a view transition or API call store it inside the callback instead, so a failed
        /// request leaves the previous step cached.
        /// </summary>
        private void HandleTutorialViewOnComplete(TutorialSteps step, object param)
        {
            var globalMenu = GlobalMenuController.Instance;
            // Character buttons stay disabled after every step; only ShowEndPopup turns them back
            // on.
            homeSceneView.CharacterButtonsEnabled = false;
            switch (step)
            {
                case TutorialSteps.ShowMissionDescPopup:
                    MonsumCache.TutorialCurrentStep = step;
                    tutorialView.StartTapHeaderNews(globalMenu.FindChild(btnHeaderNewsPath));
                    break;
                case TutorialSteps.TapHeaderNews:
                    MonsumCache.TutorialCurrentStep = step;
                    // The next step needs the popup's mission button, so it starts from the
                    // popup's open callback rather than straight away.
                    globalMenu.ShowNewsPopup(newsPopView =>
                    {
                        tutorialView.StartTapNewsPopupMission(newsPopView.FindChild(btnNewsMissionPath),
                            homeInfo.MissionRewardRecievableCount);
                    });
                    break;
                case TutorialSteps.TapNewsPopupMission:
                    MonsumCache.TutorialCurrentStep = step;
                    // The news popup is hidden before the mission view is shown, and the mission
                    // view opens from the hide callback.
                    globalMenu.HideNewsPopup(() =>
                    {
                        ShowMissionSceneView(sceneView =>
                        {
                            var missionSceneView = (MissionSceneView)sceneView;
                            // Waits 0.3 seconds after the mission view opens before pointing at
                            // its first reward row and passing the view's mission infos.
                            ALBELORUnityEx.RunAfterDelay(this, () =>
                            {
                                tutorialView.StartTapReceiveTutorialMissionReward(
                                missionSceneView.FindChild(missionRewardRowViewPath), missionSceneView.UserMissionInfos);
                            }, 0.3f);
                        });
                    });
                    break;
                case TutorialSteps.TapReceiveTutorialMissionReward:
                    // param is cast to string for RewardsPutParam. This case stores no step
                    // itself, and the back button is highlighted only from the reward call's
                    // callback.
                    ReceiveMissionReward(new RewardsPutParam((string)param),
                        GetComponentInChildren<MissionSceneView>(), () =>
                        {
                            tutorialView.StartBackFromMission(globalMenu.FindChild(btnBackPath));
                        });
                    break;
                case TutorialSteps.BackFromMission:
                    // PopSceneView leaves the mission view; this action runs once the home view is
                    // back.
                    Action<MonsumSceneViewBase> action = v =>
                    {
                        // ここでキャッシュしとかないと下でCheckQuestTutorialで引っかかる
                        MonsumCache.TutorialCurrentStep = step;
                        tutorialView.StartShowGachaDescPopup();
                    };
                    PopSceneView(true, true, null, action);
                    break;
                case TutorialSteps.ShowGachaDescPopup:
                    MonsumCache.TutorialCurrentStep = step;
                    // Points at the gacha button in the global footer.
                    tutorialView.StartTapFooterGacha(globalMenu.FindChild(btnFooterGachaPath));
                    break;
                case TutorialSteps.TapFooterGacha:
                    MonsumCache.TutorialCurrentStep = step;
                    // The global menu page changes before the pager animates. The friend gacha
                    // button is located 0.03 seconds after the page animation ends.
                    globalMenu.SelectedPage = FooterMenuPages.Gacha;
                    homeSceneView.SetPage(FooterMenuPages.Gacha, needSwipeSe: false, animation: true, completion: () =>
                    {
                        ALBELORUnityEx.RunAfterDelay(this, () =>
                        {
                            tutorialView.StartTapFriendGacha(homeSceneView.
                                FindChild(btnFriendGachaPath), homeInfo.gachapage.gacha_base_infos.First(
                                    x => x.gacha_key == "friend").friend_gacha_info);
                        }, 0.03f);
                    });
                    break;
                case TutorialSteps.TapFriendGacha:
                    MonsumCache.TutorialCurrentStep = step;
                    // Opens the real friend gacha popup and highlights its execute button through
                    // onOpenComplete.
                    ShowFriendGachaPopup(
                        homeInfo.gachapage.gacha_base_infos.First(x => x.gacha_key == "friend"),
                        popup => { tutorialView.StartTapExecuteFriendGachaOnce(popup.FindChild(btnExecuteFriendGachaOncePath)); });
                    break;
                // The tutorial sends its own request with a count of 3 instead of going through
                // the popup's execute callback. The step is cached only on success, so after a
                // failure TapFriendGacha stays cached and the loading type is reset.
                case TutorialSteps.TapExecuteFriendGachaOnce:
                    PopupManager.Instance.Close(() =>
                    {
                        LoadingView.Instance.LoadingType = LoadingTypes.Short;
                        StartApiRequestAsync(new PlayFriendPointPostParam(3), (isSuccess, response) =>
                        {
                            var res = (PlayResponse) response;
                            if (isSuccess)
                            {
                                MonsumCache.TutorialCurrentStep = step;
                                MonsumCache.DynamicData.user_character_infos = res.user_character_infos;
                                MonsumCache.DynamicData.item_amount_infos = res.item_amount_infos;
                                // The character scroll cache is rebuilt from the new character
                                // list before the animation; the later synthesis steps search that
                                // cached table for their icons.
                                ViewCacheController.Instance.InitCharacterScrollView(false, () =>
                                {
                                    LoadingView.Instance.LoadingType = LoadingTypes.None;
                                    // Fades out first, then plays the gacha animation, and after
                                    // it pops back to home to start the synthesis description.
                                    FadeOut(onComplete: () =>
                                    {
                                        ShowGachaAnimationView(
                                            homeInfo.gachapage.gacha_base_infos.First(
                                                x => x.gacha_key == "friend"),
                                            res.gacha_result_infos, true, () =>
                                            {
                                                PopToSceneView(SceneViewTypes.HomeSceneView, true, view =>
                                                {
                                                    tutorialView.StartShowSynthesisDescPopup();
                                                });
                                            });
                                    });
                                });
                            }
                            else
                            {
                                LoadingView.Instance.LoadingType = LoadingTypes.None;
                            }
                        });
                    });

                    // Runs right after the close is requested, before the API result arrives, so
                    // the footer is already on My Page when home returns.
                    globalMenu.SelectedPage = FooterMenuPages.MyPage;
                    break;
                case TutorialSteps.ShowSynthesisDescPopup:
                    MonsumCache.TutorialCurrentStep = step;
                    // Points at the character button in the global footer.
                    tutorialView.StartTapFooterCharacter(globalMenu.FindChild(btnFooterCharacterPath));
                    break;
                case TutorialSteps.TapFooterCharacter:
                    MonsumCache.TutorialCurrentStep = step;
                    globalMenu.SelectedPage = FooterMenuPages.Character;
                    // Same pattern as the gacha tab: set the global page, animate the pager, then
                    // highlight the synthesis button 0.03 seconds later.
                    homeSceneView.SetPage(FooterMenuPages.Character, needSwipeSe: false, animation: true, completion: () =>
                    {
                        ALBELORUnityEx.RunAfterDelay(this, () =>
                        {
                            tutorialView.StartTapHomeSyntesis(homeSceneView.FindChild(btnHomeBtnSynthesisPath));
                        }, 0.03f);
                    });
                    break;
                case TutorialSteps.TapHomeSynthesis:
                    MonsumCache.TutorialCurrentStep = step;
                    // The init action prepares the pushed box view for base selection. The
                    // open-complete action waits 0.1 seconds, then highlights the first in-deck
                    // icon with synthesisBaseCharacterKey in the cached table.
                    Action<MonsumSceneViewBase> characterBoxSceneViewInitAction = (pushedSceneView) =>
                    {
                        this.InitSynthesisBaseSelectCharacterBoxSceneView((CharacterBoxSceneView)pushedSceneView);
                    };
                    Action<MonsumSceneViewBase> characterBoxSceneViewOpenCompleteAction = (pushedSceneView) =>
                    {
                        var table = ViewCacheController.Instance.FindChild(characterSelectScrollTablePath);
                        ALBELORUnityEx.RunAfterDelay(this, () =>
                        {
                            // First throws if the cached table has no in-deck icon with that key.
                            tutorialView.StartSelectSynthesisBaseCharacter(table.GetChilds().Select(x =>
                                x.GetComponent<CharacterListIconView>()).First(x =>
                                x.UserCharacterInfo.character_key == synthesisBaseCharacterKey &&
                                x.UserCharacterInfo.InDeck));
                        }, 0.1f);
                    };
                    PushSceneView(SceneViewTypes.CharacterBoxSceneView, true, true,
                        characterBoxSceneViewInitAction, characterBoxSceneViewOpenCompleteAction);
                    break;
                case TutorialSteps.SelectSynthesisBaseCharacter:
                    MonsumCache.TutorialCurrentStep = step;
                    // The base info is searched for again in the cached table instead of being
                    // carried over from the previous step.
                    Action<MonsumSceneViewBase> synthesisConfirmSceneViewInitAction = v =>
                    {
                        var table = ViewCacheController.Instance.FindChild(characterSelectScrollTablePath);
                        var baseInfo = table.GetChilds().Select(x => x.GetComponent<CharacterListIconView>()).First(x =>
                            x.UserCharacterInfo.character_key == synthesisBaseCharacterKey &&
                            x.UserCharacterInfo.InDeck).UserCharacterInfo;
                        ((SynthesisConfirmSceneView)v).SetInitData(baseInfo, x => { }, x => { }, x => { },
                            (x, y) => { });
                    };
                    Action<MonsumSceneViewBase> synthesisConfirmSceneViewOpenCompleteAction = v =>
                    {
                        // Highlights the add-material button on the confirm view once it has
                        // opened.
                        tutorialView.StartTapAddSynthesisMaterial(v.FindChild(btnSynthesisAddMaterialPath));
                    };
                    PushSceneView(SceneViewTypes.SynthesisConfirmSceneView, true, true,
                        synthesisConfirmSceneViewInitAction, synthesisConfirmSceneViewOpenCompleteAction);
                    break;
                case TutorialSteps.TapAddSynthesisMaterial:
                    MonsumCache.TutorialCurrentStep = step;
                    // The select view starts with no materials and a tap toggles a selection. Its
                    // OK callback pops back to the confirm view, fills the confirm view's
                    // materials with out-of-deck icons whose keys match
                    // synthesisMaterialCharacterKeys, and then starts the skill preview popup.
                    Action<MonsumSceneViewBase> synthesisSelectSceneViewInitAction = v =>
                    {
                        var table = ViewCacheController.Instance.FindChild(characterSelectScrollTablePath);
                        var baseInfo = table.GetChilds().Select(x => x.GetComponent<CharacterListIconView>()).First(x =>
                            x.UserCharacterInfo.character_key == synthesisBaseCharacterKey &&
                            x.UserCharacterInfo.InDeck).UserCharacterInfo;
                        ((SynthesisSelectSceneView)v).SetInitData(baseInfo, new UserCharacterInfo[0], x =>
                            {
                                ((SynthesisSelectSceneView)v).ToggleSelect(x);
                            }, x => { }, x =>
                            {
                                PopSceneView(true, true,
                                    v2 =>
                                    {
                                        var allIcons2 = table.GetChilds().Select(y => y.GetComponent<CharacterListIconView>()).ToArray();
                                        var materials2 = synthesisMaterialCharacterKeys.Select(y => allIcons2.First(z => z.UserCharacterInfo.character_key == y && !z.UserCharacterInfo.InDeck)).ToArray();
                                        ((SynthesisConfirmSceneView)v2).MaterialUserCharacterInfos = materials2.Select(y => y.UserCharacterInfo).ToArray();
                                    },
                                    v2 =>
                                    {
                                        tutorialView.StartShowOpenSkillBeforePopup();
                                    });
                            });
                    };
                    // Picks one icon per material key in order, skipping icons already picked and
                    // any icon marked as the base. Example: for keys A, B, B it takes the first A,
                    // the first B, then the next B after it; with only one B in the table, First
                    // throws.
                    Action<MonsumSceneViewBase> synthesisSelectSceneViewOpenCompleteAction = v =>
                    {
                        var table = ViewCacheController.Instance.FindChild(characterSelectScrollTablePath);
                        var allIcons = table.GetChilds().Select(x => x.GetComponent<CharacterListIconView>()).ToArray();
                        var icons = new List<CharacterListIconView>();
                        synthesisMaterialCharacterKeys.ForEach(x => icons.Add(allIcons.Where(y => !icons.Contains(y)).First(y => y.UserCharacterInfo.character_key == x && !y.IsBaseSelect)));
                        tutorialView.StartSelectSynthesisMaterialCharacter(icons.ToArray());
                    };
                    PushSceneView(SceneViewTypes.SynthesisSelectSceneView, true, true,
                        synthesisSelectSceneViewInitAction, synthesisSelectSceneViewOpenCompleteAction);
                    break;
                case TutorialSteps.SelectSynthesisMaterialCharacter:
                    MonsumCache.TutorialCurrentStep = step;
                    // The OK button is looked up on the live SynthesisSelectSceneView found among
                    // this scene's children.
                    tutorialView.StartTapBtnSyntesisMaterialSelectOk(
                        GetComponentInChildren<SynthesisSelectSceneView>().FindChild(btnSyntesisMaterialSelectOkPath));
                    break;
                case TutorialSteps.TapBtnSyntesisMaterialSelectOk:
                    MonsumCache.TutorialCurrentStep = step;
                    // Triggers the select view's OK action from code, passing null.
                    GetComponentInChildren<SynthesisSelectSceneView>().OnClickBtnOkAction(null);
                    break;
                case TutorialSteps.ShowOpenSkillBeforePopup:
                    MonsumCache.TutorialCurrentStep = step;
                    // Highlights the start button on the confirm view that is under the scene.
                    tutorialView.StartTapBtnStartSyntesis(
                        GetComponentInChildren<SynthesisConfirmSceneView>().FindChild(btnStartSynthesisPath));
                    break;
                // Rebuilds the base and the materials from the cached table, matching materials by
                // not InDeck, and sends them in one combine request.
                case TutorialSteps.TapBtnStartSyntesis:
                    // ReSharper disable once InconsistentNaming
                    var table1 = ViewCacheController.Instance.FindChild(characterSelectScrollTablePath);
                    var baseInfo1 = table1.GetChilds().Select(x => x.GetComponent<CharacterListIconView>()).First(x =>
                        x.UserCharacterInfo.character_key == synthesisBaseCharacterKey &&
                        x.UserCharacterInfo.InDeck).UserCharacterInfo;
                    CharacterListIconView[] allIcons1 = table1.GetChilds().Select(x => x.GetComponent<CharacterListIconView>()).ToArray();
                    List<CharacterListIconView> icons1 = new List<CharacterListIconView>();
                    synthesisMaterialCharacterKeys.ForEach(x => icons1.Add(allIcons1.Where(y => !icons1.Contains(y)).First(y => y.UserCharacterInfo.character_key == x && !y.UserCharacterInfo.InDeck)));
                    LoadingView.Instance.LoadingType = LoadingTypes.Short;
                    StartApiRequestAsync(new CombinePutParam { based_acardship_id = baseInfo1.id, selected_ids = icons1.Select(x => x.UserCharacterInfo.id).ToArray() }, (isSuccess, response) =>
                    {
                        if (isSuccess)
                        {
                            var res = (CombineResponse)response;
                            // The step is cached only after the combine request succeeds.
                            MonsumCache.TutorialCurrentStep = step;
                            // Only the character list is replaced from the combine response, and
                            // the scroll cache is rebuilt from it before the result view is
                            // pushed.
                            MonsumCache.DynamicData.user_character_infos = res.user_character_infos;
                            ViewCacheController.Instance.InitCharacterScrollView(false, () =>
                            {
                                LoadingView.Instance.LoadingType = LoadingTypes.None;
                                PushSceneView(SceneViewTypes.SynthesisResultSceneView, true, true, v2 =>
                                {
                                    var resultSceneView = (SynthesisResultSceneView)v2;
                                    this.InitSynthesisResultSceneView(resultSceneView, res, baseInfo1);
                                    // The after-skill popup waits for the potential animation to
                                    // end, and the animation itself is started from the
                                    // open-complete callback.
                                    resultSceneView.OnEndPotentialAnimation = () =>
                                    {
                                        tutorialView.ShowOpenSkillAfterPopup();
                                    };
                                }, (v2) =>
                                {
                                    ((SynthesisResultSceneView) v2).StartAnimation();
                                });
                            });
                        }
                    }, showErrorDialogOnFailure: false, useCache: false, showLoadingView: true);
                    break;
                case TutorialSteps.ShowOpenSkillAfterPopup:
                    MonsumCache.TutorialCurrentStep = step;
                    // Highlights the skip button on the result view that is under the scene.
                    tutorialView.StartTapBtnSynthesisResultOk(
                        GetComponentInChildren<SynthesisResultSceneView>().FindChild(btnSynthesisResultOk));
                    break;
                case TutorialSteps.TapBtnSynthesisResultOk:
                    MonsumCache.TutorialCurrentStep = step;
                    // The pop back to home is requested first; the page is then set to My Page
                    // before home fades in.
                    TapBtnSynthesisResultOk();
                    globalMenu.SelectedPage = FooterMenuPages.MyPage;
                    break;
                case TutorialSteps.ShowJobChangeDescPopup:
                    MonsumCache.TutorialCurrentStep = step;
                    tutorialView.StartTapFooterCharacterFprJobChange(globalMenu.FindChild(btnFooterCharacterPath));
                    break;
                case TutorialSteps.TapFooterCharacterForJobChange:
                    // The page is set before the step is cached and before the pager animates in
                    // the helper.
                    globalMenu.SelectedPage = FooterMenuPages.Character;
                    MonsumCache.TutorialCurrentStep = step;
                    TapFooterCharacterForJobChange();
                    break;
                case TutorialSteps.TapHomeJobChange:
                    MonsumCache.TutorialCurrentStep = step;
                    TapHomeJobChange();
                    break;
                case TutorialSteps.SelectJobChangeBaseCharacter:
                    // Nothing starts here. The base select view's callback, wired in
                    // TapHomeJobChange, pushes the job select view and moves the tutorial on.
                    MonsumCache.TutorialCurrentStep = step;
                    break;
                case TutorialSteps.TapJobSelect:
                    MonsumCache.TutorialCurrentStep = step;
                    TapJobSelect();
                    break;
                case TutorialSteps.TapJobChangeExecute:
                    MonsumCache.TutorialCurrentStep = step;
                    TapJobChangeExecute();
                    break;
                // Final step. It unlocks every control locked at tutorial start, marks the
                // tutorial complete, shows the character and event shop, destroys the overlay, and
                // runs the popup chain with every popup requested.
                case TutorialSteps.ShowEndPopup:
                    MonsumCache.TutorialCurrentStep = step;
                    isInTutorial = false;
                    globalMenu.HeaderNewsButtonEnabled = true;
                    globalMenu.FooterBackButtonEnabled = true;
                    homeSceneView.CharacterButtonsEnabled = true;
                    globalMenu.IsDisableBtnChargeStone = false;

                    MonsumCache.IsTutorialCompleted = true;
                    homeSceneView.CharacterVisibility = true;
                    homeSceneView.EventShopVisibility = true;
                    NGUITools.Destroy(tutorialView.gameObject);

                    // A new argument is assigned before CheckPopup because that method reads these
                    // Show flags.
                    this.Argument = new MainSceneArgument
                    {
                        SelectedPage = FooterMenuPages.MyPage,
                        ShowOshirasePopup = true,
                        ShowContinousBonusPopup = true,
                        ShowEventPagePopup = true,
                    };
                    CheckPopup();
                    break;
            }
        }

        /// <summary>
        /// Returns to home and starts the job change description once the home view is back.
        /// </summary>
        private void TapBtnSynthesisResultOk()
        {
            PopToSceneView(SceneViewTypes.HomeSceneView, true, pushed =>
            {
                tutorialView.StartShowJobChangeDescPopup();
            });
        }

        /// <summary>
        /// Swipes to the character page, then highlights the job change button under the home view
        /// 0.03 seconds after the animation ends.
        /// </summary>
        private void TapFooterCharacterForJobChange()
        {
            homeSceneView.SetPage(FooterMenuPages.Character, needSwipeSe: false, animation: true, completion: () =>
            {
                ALBELORUnityEx.RunAfterDelay(this, () =>
                {
                    tutorialView.StartTapHomeJobChange(homeSceneView.FindChild(btnHomeBtnJobChangePath));
                }, 0.03f);
            });
        }

        /// <summary>
        /// Pushes the base select view. Its selection callback pushes the job select view for the
        /// chosen character, and that view's open-complete highlights BtnSelect on the selectJobKey
        /// row. The base view's own open-complete highlights the first in-deck icon with
        /// jobChangeBaseCharacterKey after 0.1 seconds.
        /// </summary>
        private void TapHomeJobChange()
        {
            Action<MonsumSceneViewBase> characterBoxSceneViewInitAction1 = (pushedSceneView) =>
            {
                var view = (JobChangeBaseSelectSceneView) pushedSceneView;
                view.SetInitData(x =>
                {
                    Action<MonsumSceneViewBase> jobChangeJobSelectSceneViewInitAction = pushedSceneView2 =>
                    {
                        var v = (JobChangeJobSelectSceneView) pushedSceneView2;
                        // Only the base character is set on the job select view; its button
                        // callbacks are not wired in this tutorial path.
                        v.BaseUserCharacterInfo = x;
                    };
                    Action<MonsumSceneViewBase> jobChangeJobSelectSceneViewOpenCompleteAction = p =>
                    {
                        var table = ((JobChangeJobSelectSceneView) p).FindChild(btnJobScrollTablePath);
                        var selectionView = table.GetChilds().Select(y => y.GetComponent<JobSelectionView>())
                            .First(y => y.TargetCharacterInfo.job_key == selectJobKey);

                        tutorialView.StartTapJobSelect(selectionView.FindChild("BtnSelect"));
                    };
                    PushSceneView(SceneViewTypes.JobChangeJobSelectSceneView, true, true,
                        jobChangeJobSelectSceneViewInitAction, jobChangeJobSelectSceneViewOpenCompleteAction);
                }, x => { });
            };
            Action<MonsumSceneViewBase> characterBoxSceneViewOpenCompleteAction1 = p =>
            {
                var table = ViewCacheController.Instance.FindChild(characterSelectScrollTablePath);
                ALBELORUnityEx.RunAfterDelay(this, () =>
                {
                    tutorialView.StartSelectJobChangeBaseCharacter(table.GetChilds().Select(x =>
                        x.GetComponent<CharacterListIconView>()).First(x =>
                        x.UserCharacterInfo.character_key == jobChangeBaseCharacterKey &&
                        x.UserCharacterInfo.InDeck));
                }, 0.1f);
            };
            // The same view type is used in normal play through InitJobChangeBaseSelectSceneView,
            // but here it gets tutorial callbacks instead.
            PushSceneView(SceneViewTypes.JobChangeBaseSelectSceneView, true, true,
                characterBoxSceneViewInitAction1, characterBoxSceneViewOpenCompleteAction1);
        }

        /// <summary>
        /// Pushes the confirm view. Its init finds the base character in the cached table and the
        /// chosen job row in the job select view that is still loaded. It then reuses
        /// InitJobChangeConfirmSceneView, which also wires the confirm view's submit handler.
        /// </summary>
        private void TapJobSelect()
        {
            Action<MonsumSceneViewBase> jobChangeConfirmSceneViewInitAction = p =>
            {
                var table1 = ViewCacheController.Instance.FindChild(characterSelectScrollTablePath);
                var selectJobSceneView = this.GetChildComponent<JobChangeJobSelectSceneView>(jobChangeJobSelectSceneViewPath);
                var table2 = selectJobSceneView.FindChild(btnJobScrollTablePath);
                var selectionView = table2.GetChilds().Select(y => y.GetComponent<JobSelectionView>())
                    .First(y => y.TargetCharacterInfo.job_key == selectJobKey);

                var confirmSceneView = (JobChangeConfirmSceneView) p;
                InitJobChangeConfirmSceneView(confirmSceneView,
                    table1.GetChilds().Select(x => x.GetComponent<CharacterListIconView>()).First(x =>
                        x.UserCharacterInfo.character_key == jobChangeBaseCharacterKey &&
                        x.UserCharacterInfo.InDeck).UserCharacterInfo, selectionView.TargetCharacterInfo);
            };
            Action<MonsumSceneViewBase> jobChangeConfirmSceneViewOpenCompleteAction = pushed =>
            {
                // Highlights the execute button on the confirm view once it has opened.
                tutorialView.StartTapJobChangeExecute(pushed.FindChild(btnJobChangeExecutePath));
            };
            PushSceneView(SceneViewTypes.JobChangeConfirmSceneView, true, true, jobChangeConfirmSceneViewInitAction,
                jobChangeConfirmSceneViewOpenCompleteAction);
        }

        /// <summary>
        /// Sends the job change request for the tutorial's fixed base and job directly, without
        /// going through the confirm view's submit handler. On success it plays the animation,
        /// shows the result dialog once, and returns home to the end popup.
        /// </summary>
        private void TapJobChangeExecute()
        {
            // ReSharper disable once InconsistentNaming
            var table = ViewCacheController.Instance.FindChild(characterSelectScrollTablePath);
            var baseInfo = table.GetChilds().Select(x => x.GetComponent<CharacterListIconView>()).First(x =>
                x.UserCharacterInfo.character_key == jobChangeBaseCharacterKey &&
                x.UserCharacterInfo.InDeck).UserCharacterInfo;
            var selectJobSceneView = this.GetChildComponent<JobChangeJobSelectSceneView>(jobChangeJobSelectSceneViewPath);
            var table2 = selectJobSceneView.FindChild(btnJobScrollTablePath);
            var selectionView = table2.GetChilds().Select(y => y.GetComponent<JobSelectionView>())
                .First(y => y.TargetCharacterInfo.job_key == selectJobKey);

            LoadingView.Instance.LoadingType = LoadingTypes.Short;
            StartApiRequestAsync(new JobChangePutParam
            {
                based_acardship_id = baseInfo.id,
                next_character_key = selectionView.TargetCharacterInfo.key,
            }, (isSuccess, response) =>
            {
                if (isSuccess)
                {
                    var res = (JobChangeResponse)response;
                    // Cache updates come from the response itself, followed by a rebuild of the
                    // scroll cache.
                    res.UpdateDynamicData();

                    ViewCacheController.Instance.InitCharacterScrollView(false, () =>
                    {
                        LoadingView.Instance.LoadingType = LoadingTypes.None;
                        Action<MonsumSceneViewBase> action = (v) =>
                        {
                        };
                        // The animation view is re-pushed. Its init action is empty, and all setup
                        // happens once it has opened.
                        RePushSceneView(SceneViewTypes.JobChangeAnimationSceneView, true, action,
                            v =>
                            {
                                var view = (JobChangeAnimationSceneView) v;
                                // completed makes OnComplete act once only, so the dialog and the
                                // navigation do not repeat if completion is reported again.
                                bool completed = false;
                                view.OnComplete = () =>
                                {
                                    if (completed) return;
                                    completed = true;
                                    string message = String.Format(
                                        MonsumLocalization.Get(LocalizationKey.job_change_dialog_result_message),
                                        selectionView.TargetCharacterInfo.JobInfo.name);
                                    DialogManager.Instance.ShowOK(message, () =>
                                    {
                                        // The page is set to My Page before popping, so the home
                                        // view fades in on that tab and the end popup starts
                                        // there.
                                        GlobalMenuController.Instance.SelectedPage = FooterMenuPages.MyPage;
                                        PopToSceneView(SceneViewTypes.HomeSceneView, true, pushed =>
                                        {
                                            tutorialView.ShowEndPopup();
                                        });
                                    }, true);
                                };
                                view.Play(baseInfo, selectionView.TargetCharacterInfo);
                            });
                    });
                }
                else
                {
                    // On failure only the loading type is reset; the tutorial step stays cached as
                    // TapJobChangeExecute.
                    LoadingView.Instance.LoadingType = LoadingTypes.None;
                }
            }, showErrorDialogOnFailure: false, useCache: false, showLoadingView: true);
        }

        /// <summary>
        /// Wires the sell view: tapping an icon toggles it, the detail callback pushes a character
        /// detail, and submit sells the selected list. If the sell fails, the character list is
        /// fetched again and the view re-pushed; only if that fetch also fails does the
        /// return-to-title error appear.
        /// </summary>
        private void InitCharacterSellSceneView(CharacterSellSelectSceneView sceneView)
        {
            sceneView.SetInitData(x =>
            {
                sceneView.ToggleSelect(x);
            }, x =>
            {
                Action<MonsumSceneViewBase> completion = pushedSceneView =>
                {
                    var view = (CharacterDetailSceneView)pushedSceneView;
                    view.SetInit(CharacterDetailSceneViewType.Box, x, x.CharacterInfo);
                };
                PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, completion);
            }, x =>
            {
                // Loading stays at Short until the re-pushed view reports OnCharacterReload, where
                // it is cleared and the result dialog shows the sold count.
                LoadingView.Instance.LoadingType = LoadingTypes.Short;
                DiscardSellDeleteParam param =
                    new DiscardSellDeleteParam()
                    {
                        selected_ids = x.Select(y => y.id).ToArray(),
                    };
                StartApiRequestAsync(param, (isSuccess, response) =>
                {
                    if (isSuccess)
                    {
                        var res = (DiscardSellResponse)response;
                        // The sold list x is passed to UpdateDynamicData together with the
                        // response, before the scroll cache is rebuilt.
                        res.UpdateDynamicData(x);
                        ViewCacheController.Instance.InitCharacterScrollView(false, () =>
                        {
                            Action<MonsumSceneViewBase> completion =
                            pushedSceneView =>
                            {
                                var view = (CharacterSellSelectSceneView)pushedSceneView;
                                view.OnCharacterReload = () =>
                                    {
                                        LoadingView.Instance.LoadingType = LoadingTypes.None;
                                        // x.Count() supplies the number shown in the completion
                                        // message. For example, selling 5 characters formats the
                                        // message with 5.
                                        DialogManager.Instance.Show(MonsumLocalization.GetWithFormat(
                                            LocalizationKey.character_sell_complete_dialog_message,
                                            x.Count()), null, false, SEType.S3000Sell);

                                    };
                            };
                            RePushSceneView(SceneViewTypes.CharacterSellSelectSceneView, true, completion);
                        });
                    }
                    else
                    {
                        // On a failed sell the list is fetched again, so the re-pushed view
                        // matches the server, and no completion dialog is shown.
                        StartApiRequestAsync(new UserCharacterInfosGetParam(), (isSuccess2, response2) =>
                        {
                            if (isSuccess2)
                            {
                                var res = (UesrCharacterInfosResponse)response2;
                                res.UpdateDynamicData();
                                ViewCacheController.Instance.InitCharacterScrollView(false, () =>
                                {
                                    LoadingView.Instance.LoadingType = LoadingTypes.None;
                                    Action<MonsumSceneViewBase> action = pushedSceneView =>
                                    {
                                        var view = (CharacterSellSelectSceneView)pushedSceneView;
                                        view.OnCharacterReload = () =>
                                        {
                                            LoadingView.Instance.LoadingType = LoadingTypes.None;
                                        };
                                    };
                                    RePushSceneView(SceneViewTypes.CharacterSellSelectSceneView, true, action);
                                });
                            }
                            else
                            {
                                LoadingView.Instance.LoadingType = LoadingTypes.None;
                                // Reached only when both the sell and the refetch have failed.
                                ShowReturnTitleApiErrorPopupView();
                            }
                        }, showErrorDialogOnFailure: true, useCache: false, showLoadingView: true);
                    }
                }, showErrorDialogOnFailure: false, useCache: false, showLoadingView: true);
            });
        }

        /// <summary>
        /// Job change entry for normal play. Choosing a base pushes the job select view for that
        /// character; the second callback opens the character detail.
        /// </summary>
        private void InitJobChangeBaseSelectSceneView(JobChangeBaseSelectSceneView sceneView)
        {
            sceneView.SetInitData(x =>
            {
                Action<MonsumSceneViewBase> completion = (pushedSceneView) =>
                {
                    InitJobChangeJobSelectSceneView((JobChangeJobSelectSceneView)pushedSceneView, x);
                };
                PushSceneView(SceneViewTypes.JobChangeJobSelectSceneView, true, true, completion);
            }, x =>
            {
                Action<MonsumSceneViewBase> completion = pushedSceneView =>
                {
                    var view = (CharacterDetailSceneView)pushedSceneView;
                    view.SetInit(CharacterDetailSceneViewType.Box, x, x.CharacterInfo);
                };
                PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, completion);
            });
        }

        /// <summary>
        /// Both callbacks capture the base character, so every confirm or detail view pushed from
        /// here is tied to it.
        /// </summary>
        private void InitJobChangeJobSelectSceneView(JobChangeJobSelectSceneView sceneView,
            UserCharacterInfo jobChangeBaseUserCharacterInfo)
        {
            sceneView.OnClickBtnSelectAction = (x) =>
            {
                Action<MonsumSceneViewBase> completion =
                (pushedSceneView) =>
                    {
                        InitJobChangeConfirmSceneView((JobChangeConfirmSceneView)pushedSceneView, jobChangeBaseUserCharacterInfo, x);
                    };
                PushSceneView(SceneViewTypes.JobChangeConfirmSceneView, true, true, completion);
            };
            sceneView.OnClickCharacterIconAction = (characterInfo) =>
            {
                Action<MonsumSceneViewBase> completion = pushedSceneView =>
                {
                    var view = (CharacterDetailSceneView)pushedSceneView;
                    view.SetInit(CharacterDetailSceneViewType.JobChange, jobChangeBaseUserCharacterInfo, characterInfo);
                };
                PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, completion);
            };

            sceneView.BaseUserCharacterInfo = jobChangeBaseUserCharacterInfo;
        }

        /// <summary>
        /// Reset followed by SetData prepares the reused view for a new pair. Submit sends the job
        /// change, rebuilds the scroll cache and re-pushes the animation view, which starts playing
        /// once opened. On failure the loading type is reset and the confirm view stays.
        /// </summary>
        private void InitJobChangeConfirmSceneView(JobChangeConfirmSceneView sceneView,
            UserCharacterInfo jobChangeBaseUserCharacterInfo, CharacterInfo jobChangeTargetCharacterInfo)
        {
            sceneView.Reset();
            sceneView.SetData(jobChangeBaseUserCharacterInfo, jobChangeTargetCharacterInfo);
            sceneView.OnClickBaseUserCharacterIcon = () =>
            {
                Action<MonsumSceneViewBase> completion = (pushedSceneView) =>
                {
                    var view = (CharacterDetailSceneView)pushedSceneView;
                    // The base detail is shown in Box mode, while the target detail below uses
                    // JobChange mode with the base as its context.
                    view.SetInit(CharacterDetailSceneViewType.Box, jobChangeBaseUserCharacterInfo, jobChangeBaseUserCharacterInfo.CharacterInfo);
                };
                PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, completion);
            };
            sceneView.OnClickTargetCharacterIcon = () =>
            {
                Action<MonsumSceneViewBase> completion = (pushedSceneView) =>
                {
                    var view = (CharacterDetailSceneView)pushedSceneView;
                    view.SetInit(CharacterDetailSceneViewType.JobChange, jobChangeBaseUserCharacterInfo, jobChangeTargetCharacterInfo);
                };
                PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, completion);
            };
            sceneView.OnClickBtnSubmit = () =>
            {
                LoadingView.Instance.LoadingType = LoadingTypes.Short;
                JobChangePutParam param =
                new JobChangePutParam()
                {
                    based_acardship_id = jobChangeBaseUserCharacterInfo.id,
                    next_character_key = jobChangeTargetCharacterInfo.key,
                };
                StartApiRequestAsync(param, (isSuccess, response) =>
                {
                    if (isSuccess)
                    {
                        var res = (JobChangeResponse)response;
                        res.UpdateDynamicData();
                        ViewCacheController.Instance.InitCharacterScrollView(false, () =>
                        {
                            LoadingView.Instance.LoadingType = LoadingTypes.None;
                            Action<MonsumSceneViewBase> completion =
                            (v) =>
                            {
                                // The updated character infos from the response are passed along
                                // with the base and the target.
                                InitJobChangeAnimationSceneView((JobChangeAnimationSceneView)v, res.user_character_infos,
                                    jobChangeBaseUserCharacterInfo, jobChangeTargetCharacterInfo);
                            };
                            RePushSceneView(SceneViewTypes.JobChangeAnimationSceneView, true, completion, v =>
                            {
                                var view = (JobChangeAnimationSceneView)v;
                                view.Play(jobChangeBaseUserCharacterInfo, jobChangeTargetCharacterInfo);
                            });
                        });
                    }
                    else
                    {
                        LoadingView.Instance.LoadingType = LoadingTypes.None;
                    }
                }, showErrorDialogOnFailure: false, useCache: false, showLoadingView: true);
            };
        }

        /// <summary>
        /// After the animation it re-pushes a character detail marked as a job change result. That
        /// view's back action replaces it with a freshly wired base select view instead of popping
        /// back through the job change views, and a result dialog appears once the detail has
        /// opened.
        /// </summary>
        private void InitJobChangeAnimationSceneView(JobChangeAnimationSceneView sceneView, UserCharacterInfo[] userCharacterInfos,
            UserCharacterInfo jobChangeBaseUserCharacterInfo, CharacterInfo jobChangeTargetCharacterInfo)
        {
            sceneView.OnComplete = () =>
            {
                Action<MonsumSceneViewBase> completion = (v) =>
                {
                    var view = (CharacterDetailSceneView)v;
                    view.SpecifiedBackAction = () =>
                    {
                        Action<MonsumSceneViewBase> action = vv =>
                        {
                            InitJobChangeBaseSelectSceneView((JobChangeBaseSelectSceneView)vv);
                        };
                        ReplaceSceneView(SceneViewTypes.JobChangeBaseSelectSceneView, true, action);
                    };
                    view.SetInit(CharacterDetailSceneViewType.JobChange, jobChangeBaseUserCharacterInfo, jobChangeTargetCharacterInfo);
                    view.IsJobChangeResult = true;
                };
                RePushSceneView(SceneViewTypes.CharacterDetailSceneView, true, completion, v =>
                {
                    string message =
                        String.Format(
                            MonsumLocalization.Get(LocalizationKey.job_change_dialog_result_message),
                            jobChangeTargetCharacterInfo.JobInfo.name);
                    // The job name from the target's JobInfo fills the localized result message.
                    DialogManager.Instance.ShowOK(message, null, true);
                });
            };
        }

        /// <summary>
        /// For an ended event, the end popup is shown and MainScene is reloaded with all popups
        /// off. Live gachas open according to GachaType. An unknown type throws, and so does a
        /// banner key with no matching gacha, because of First.
        /// </summary>
        private void OnGachaBannerClick(GachaBannerInfo gachaBannerInfo, bool isEventEnd = false)
        {
            if (isEventEnd)
            {
                Action onCloseAction = () =>
                {
                    LoadSceneAsync(SceneTypes.MainScene, LoadingTypes.Scene,
                        false, new MainSceneArgument()
                        {
                            ShowContinousBonusPopup = false,
                            ShowEventPagePopup = false,
                            ShowOshirasePopup = false,
                        });
                };

                ShowGachaEndPopup(null, onCloseAction);
            }
            else
            {
                var gacha =
                homeInfo.gachapage.gacha_base_infos.First(x => x.gacha_key == gachaBannerInfo.gacha_key);

                switch (gacha.GachaType)
                {
                    case GachaType.premium_gacha: // プレミアムガチャ
                    case GachaType.event_gacha:
                        // Premium and event gachas open the same gacha view with the chosen gacha.
                        PushGachaSceneView(gacha, false);
                        break;

                    case GachaType.friend_gacha: // フレンドガチャ
                        ShowFriendGachaPopup(gacha);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Shows the friend gacha popup, whose execute callback receives once. The count is 1 or
        /// friend_gacha_info.CanGachaMaxCount; for example, with a maximum of 10, a continuous pull
        /// sends 10. CheckMaxCharacter gates the request, and on success the character and item
        /// caches are replaced and the scroll cache rebuilt before the fade and the animation.
        /// </summary>
        private void ShowFriendGachaPopup(GachaBaseInfo gachaBaseInfo, Action<FriendGachaPopupView> onOpenComplete = null)
        {
            // The popup receives the friend point amount from the game config cache, and
            // onOpenComplete is passed straight through for the tutorial.
            FriendGachaPopupView.ShowPopup(gachaBaseInfo, GameConfig.Cache.FriendPoint.Amount, once =>
            {
                CheckMaxCharacter(() =>
                {
                    LoadingView.Instance.LoadingType = LoadingTypes.Short;
                    int playCount = once ? 1 : gachaBaseInfo.friend_gacha_info.CanGachaMaxCount;
                    StartApiRequestAsync(new PlayFriendPointPostParam(playCount), (isSuccess, response) =>
                    {
                        var res = (PlayResponse)response;
                        if (isSuccess)
                        {
                            MonsumCache.DynamicData.user_character_infos = res.user_character_infos;
                            MonsumCache.DynamicData.item_amount_infos = res.item_amount_infos;
                            ViewCacheController.Instance.InitCharacterScrollView(false, () =>
                            {
                                LoadingView.Instance.LoadingType = LoadingTypes.None;
                                Action action = () =>
                                {
                                    ShowGachaAnimationView(gachaBaseInfo, res.gacha_result_infos, true, () =>
                                    {
                                        // After the animation the scene pops back to the home
                                        // view, whatever view was under the popup.
                                        PopToSceneView(SceneViewTypes.HomeSceneView, true);
                                    });
                                };
                                FadeOut(onComplete: action);
                            });
                        }
                        else
                        {
                            LoadingView.Instance.LoadingType = LoadingTypes.None;
                        }
                    }, showErrorDialogOnFailure: true, useCache: false, showLoadingView: true);
                });
            }, onOpenComplete);
        }

        #region Home Scene Methods

        /// <summary>
        /// Stores the view and the home data, then wires every home callback; page changes on the
        /// home view are copied into GlobalMenuController. Ends by starting the multiplay invite
        /// flow when the argument asks to join a room. Argument is cast without a null check, and
        /// PrepareAsync assigns it before any view awakes.
        /// </summary>
        void InitHomeSceneView(HomeSceneView sceneView, HomeResponse homeInfo)
        {
            homeSceneView = sceneView;
            homeSceneView.HomeInfo = homeInfo;
            homeSceneView.OnSelectedPageChanged = () =>
            {
                GlobalMenuController.Instance.SelectedPage = homeSceneView.SelectedPage;
            };
            homeSceneView.OnMenuBtnClick = (btn) =>
            {
                switch (btn)
                {
                    case HomeSceneView.Buttons.Quest:
                        {
                            // Quest entry is always started as Host from this button.
                            OnClickQuestEntry(MultiType.Host);
                            break;
                        }
                    case HomeSceneView.Buttons.Multi:
                        {
                            // A count at or above max_character blocks entry and shows the notice.
                            // For example, 200 characters with a maximum of 200 cannot start.
                            if (MonsumCache.DynamicData.user_character_infos.Count() >= MonsumCache.DynamicData.max_character)
                            {
                                ShowMaxCharacterNoticeView();
                                return;
                            }
                            // Hides the quest hint, the character and the event shop while the
                            // multiplay menu covers home; both close callbacks restore them and
                            // run the quest hint check again.
                            QuestTutorialView.HideIcon();
                            homeSceneView.CharacterVisibility = false;
                            homeSceneView.EventShopVisibility = false;

                            // Action for the menu's entry path: it loads StagePreparationScene
                            // without setting BattlePlayMode, unlike the secret code path below.
                            Action action = () =>
                            {
                                LoadSceneAsync(SceneTypes.StagePreparationScene, LoadingTypes.Scene, true);
                            };

                            // クリアしてない場合、ホストは作れない
                            MultiPlaySelectMenuView.Show(this.FindChildGO(Controls.Container),false ,() =>
                            {
                                CheckQuestTutorial();
                                homeSceneView.CharacterVisibility = true;
                                homeSceneView.EventShopVisibility = true;
                            }, null, action, () =>
                            {
                                MultiPlayInputSecretCodeView.CreateInstance(this.FindChildGO(Controls.Container), () =>
                                {
                                    // The secret code path sets Multi mode before loading the
                                    // preparation scene.
                                    MultiPlayController.Instance.BattlePlayMode = BattlePlayMode.Multi;
                                    LoadSceneAsync(SceneTypes.StagePreparationScene, LoadingTypes.Scene, true);
                                }, () =>
                                {
                                    CheckQuestTutorial();
                                    homeSceneView.CharacterVisibility = true;
                                    homeSceneView.EventShopVisibility = true;
                                });
                            });
                            break;
                        }
                    case HomeSceneView.Buttons.EditDeck:
                        {
                            PushSceneView(SceneViewTypes.EditDeckSceneView, true, true);
                            break;
                        }
                    case HomeSceneView.Buttons.Synthesis:
                        {
                            Action<MonsumSceneViewBase> completion = (pushedSceneView) =>
                            {
                                this.InitSynthesisBaseSelectCharacterBoxSceneView((CharacterBoxSceneView)pushedSceneView);
                            };
                            PushSceneView(SceneViewTypes.CharacterBoxSceneView, true, true, completion);
                            break;
                        }
                    case HomeSceneView.Buttons.JobChange:
                        {
                            Action<MonsumSceneViewBase> completion = (pushedSceneView) =>
                            {
                                InitJobChangeBaseSelectSceneView((JobChangeBaseSelectSceneView)pushedSceneView);
                            };
                            PushSceneView(SceneViewTypes.JobChangeBaseSelectSceneView, true, true, completion);
                            break;
                        }
                    case HomeSceneView.Buttons.CharaBox:
                        {
                            Action<MonsumSceneViewBase> completion = (pushedSceneView) =>
                            {
                                var view = (CharacterBoxSceneView)pushedSceneView;
                                // Selects the plain browsing mode before the shared box init runs.
                                view.SelectType = CharacterBoxSceneView.CharacterSelectType.Other;
                                this.InitCharacterBoxSceneView(view);
                            };
                            PushSceneView(SceneViewTypes.CharacterBoxSceneView, true, true, completion);
                            break;
                        }
                    case HomeSceneView.Buttons.SellChara:
                        {
                            PushSceneView(SceneViewTypes.CharacterSellSelectSceneView, true, true);
                            break;
                        }
                    case HomeSceneView.Buttons.JobChangeItem:
                        {
                            PushSceneView(SceneViewTypes.ItemListSceneView, true, true);
                            break;
                        }
                    case HomeSceneView.Buttons.BuyStone:
                        {
                            this.ShowShopStonePopup(null);
                            break;
                        }
                    case HomeSceneView.Buttons.RecoveryStamina:
                        {
                            ShowRecoveryStaminaPopup();
                            break;
                        }
                    case HomeSceneView.Buttons.ExpandCharaBox:
                        {
                            this.ShowExpandCharacterBoxPopup();
                            break;
                        }
                    case HomeSceneView.Buttons.ChangeMedal:
                        {
                            // The schedules are fetched first, and the exchange view is pushed
                            // only on success; a failure goes back through the fetch helper.
                            StartGetMedalExchangeSchedulesApiRequestAsync(medalShopSchedules =>
                            {
                                Action<MonsumSceneViewBase> completion = (pushedSceneView) =>
                                {
                                    InitMedalExchangeSceneView((MedalExchangeSceneView)pushedSceneView,
                                        medalShopSchedules);
                                };
                                PushSceneView(SceneViewTypes.MedalExchangeSceneView, true, true, completion);
                            });
                            break;
                        }
                    case HomeSceneView.Buttons.ExpandFriendBox:
                        {
                            this.ShowExpandFriendBoxPopup();
                            break;
                        }
                    case HomeSceneView.Buttons.PremiumGacha:
                        {
                            PushGachaSceneView(null, false);
                            break;
                        }
                    case HomeSceneView.Buttons.FriendGacha:
                        {
                            // First throws unless the home response has a gacha keyed "friend".
                            ShowFriendGachaPopup(homeInfo.gachapage.gacha_base_infos.First(x => x.gacha_key == "friend"));
                            break;
                        }
                    case HomeSceneView.Buttons.ImportantMatter:
                        {
                            Action<MonsumSceneViewBase> completion = (v) =>
                            {
                                var view = (ImportantTermSceneView)v;
                                view.OnClickBtnPurchaseLog = () =>
                                {
                                };
                            };
                            PushSceneView(SceneViewTypes.ImportantTermSceneView, true, true, completion);
                            break;
                        }
                    case HomeSceneView.Buttons.Setting:
                        {
                            PushSceneView(SceneViewTypes.GameSettingSceneView, true, true);
                            break;
                        }
                    case HomeSceneView.Buttons.UserInfo:
                        {
                            Action<MonsumSceneViewBase> completion = (v) =>
                                {
                                    InitUserInfoSceneView((UserInfoSceneView) v);
                                };
                            PushSceneView(SceneViewTypes.UserInfoSceneView, true, true, completion);
                            break;
                        }
                    case HomeSceneView.Buttons.Help:
                        {
                            Application.OpenURL("http://game.example/help.html");
                            break;
                        }
                    case HomeSceneView.Buttons.Other:
                        {
                            Action<MonsumSceneViewBase> completion = v =>
                            {
                                var view = (OtherSceneView)v;
                                // The top button stops the BGM before loading the title scene with
                                // the opening skipped.
                                view.OnClickBtnTop = () =>
                                {
                                    SoundManager.Instance.StopBgm();
                                    LoadSceneAsync(
                                        SceneTypes.TitleScene,
                                        LoadingTypes.Scene,
                                        false,
                                        new TitleSceneArgument
                                        {
                                            SkipOpening = true
                                        });
                                };
                            };
                            PushSceneView(SceneViewTypes.OtherSceneView, true, true, completion);
                            break;
                        }
                }
            };
            homeSceneView.OnBannerClick = OnBannerClick;
            homeSceneView.OnGachaBannerClick = OnGachaBannerClick;
            homeSceneView.OnCharacterLongPress = () =>
            {
                PushSceneView(SceneViewTypes.EditDeckSceneView, true, true);
            };

            homeSceneView.SetEventMedalShopInfo(info =>
            {
                // A tap while a previous one is still being handled is ignored.
                if (isEventShopButtonClicked)
                {
                    return;
                }

                isEventShopButtonClicked = true;

                // Publishing is checked at tap time, so an event that has ended since loading
                // shows a dialog and a shop info refresh instead of the view.
                if (MonsumCache.MedalShopEventInPublishing)
                {
                    Action<MonsumSceneViewBase> completion = (pushedSceneView) =>
                    {
                        this.InitMedalExchangeEventSceneView((MedalExchangeEventSceneView)pushedSceneView, info);
                        isEventShopButtonClicked = false;
                    };

                    PushSceneView(SceneViewTypes.MedalExchangeEventSceneView, true, true, completion);
                }
                else
                {
                    // サーバ時間だが時間切れになったのでイベント情報を削除する
                    DialogManager.Instance.ShowOK(
                        LocalizationKey.medal_exchange_event_dialog_message_event_end, () =>
                        {
                            homeSceneView.RefreshEventMedalShopInfo();

                            isEventShopButtonClicked = false;
                        });
                }
            });

            // 各メニューページ表示時のチュートリアル表示制御処理
            homeSceneView.OnMenuVisibilityChanged = (page, show) =>
            {
                // フレンドページを表示はここの対象外
                if (page != FooterMenuPages.MyPage || !show)
                {
                    // Any page other than My Page, or My Page being hidden, removes the quest
                    // arrow.
                    QuestTutorialView.HideIcon();
                    return;
                }

                // Shows the arrow on the quest button, 50 units up, only between tutorial
                // completion and the first stage clear.
                if (!MonsumCache.IsFirstStageClear
                    && MonsumCache.IsTutorialCompleted)
                {
                    QuestTutorialView.ShowIcon(homeSceneView.BtnQust.position,
                        new Vector3(0, 50), FingerDimensions.BottomRight);
                }
            };

            // URLスキームでMultiPlay画面に遷移したらMultiPlay処理を行う
            var arg = (MainSceneArgument)Argument;
            // Set when the scene is reached through the multiplay URL scheme; the invite flow then
            // leaves for the preparation scene.
            if (arg.joinMultiPlayRoom)
            {
                LineMultiPlayInviteAsyncLoad();
            }
        }

        /// <summary>
        /// Blocks quest entry at the character cap. Otherwise it records the multi type for later
        /// scenes and shows the quest select view.
        /// </summary>
        void OnClickQuestEntry(MultiType multiType)
        {
            if (MonsumCache.DynamicData.user_character_infos.Count() >= MonsumCache.DynamicData.max_character)
            {
                ShowMaxCharacterNoticeView();
                return;
            }

            MultiPlayController.Instance.MultiType = multiType;
            ShowQuestSelectSceneView(true);
        }

        /// <summary>
        /// Routes a home banner by its destination type. Banners with an empty dest_param do
        /// nothing for the quest, webview and URL types, and an unknown type throws.
        /// </summary>
        void OnBannerClick(BannerInfo bannerInfo)
        {
            switch (bannerInfo.DestSceneViewType)
            {
                case DestSceneViewType.event_quest_stage_select:
                    {
                        if (string.IsNullOrEmpty(bannerInfo.dest_param))
                            break;

                        LoadingView.Instance.LoadingType = LoadingTypes.Short;
                        // Fetches fresh quest and stage states. The quest select view and then the
                        // stage select view are pushed only if a quest whose key equals dest_param
                        // exists.
                        StartApiRequestAsync(new StatesGetParam(), (isSuccess, response) =>
                        {
                            LoadingView.Instance.LoadingType = LoadingTypes.None;
                            if (isSuccess)
                            {
                                // dataGetTime is taken when the response arrives and given to both
                                // the stage view and the preparation argument, so both measure
                                // remaining time from the same moment.
                                var dataGetTime = DateTimeUtil.UnixNow;
                                var states = (StatesGetResponse)response;
                                var questState =
                                    states.quest_state_infos.FirstOrDefault(x => x.key == bannerInfo.dest_param);
                                if (questState != null)
                                {
                                    ShowQuestSelectSceneView(false, questSelectSceneView =>
                                    {
                                        PushSceneView(SceneViewTypes.StageSelectSceneView, false, true, v =>
                                        {
                                            // Clears the title of the quest select view while the
                                            // stage list sits on top of it.
                                            questSelectSceneView.OverrideTitle = string.Empty;
                                            var view = (StageSelectSceneView) v;
                                            view.SetData(questState,
                                                states.stage_state_infos.Where(x => x.quest_key == questState.key)
                                                    .ToArray(), dataGetTime);

                                            // OnClickRow assigns arg and OnStageSelected reads it,
                                            // so a row click must come before the stage is chosen.
                                            StagePreparationSceneArgument arg = null;

                                            view.OnClickRow = (stageState, result) =>
                                            {
                                                arg = new StagePreparationSceneArgument
                                                {
                                                    QuestState = questState,
                                                    StageState = stageState,
                                                    DataGetTime = dataGetTime
                                                };
                                                // The row reports back whether CheckStamina passes
                                                // for the stage's calculated cost.
                                                result(this.CheckStamina(arg.CalculatedCost));
                                            };
                                            view.OnStageSelected =
                                                (stageState) =>
                                                {
                                                    LoadSceneAsync(SceneTypes.StagePreparationScene,
                                                        LoadingTypes.Scene, true, arg);
                                                };
                                            view.OnQuestTimeEnd = needFade =>
                                            {
                                                // When the quest time runs out, the view goes back,
                                                // passing on whether a fade is needed.
                                                Back(needFade);
                                            };

                                            view.OnClickMultiPlayEntry = () =>
                                            {
                                                LoadSceneAsync(SceneTypes.StagePreparationScene, LoadingTypes.Scene, true);
                                            };
                                        });
                                    });
                                }
                            }
                        }, showErrorDialogOnFailure: true, useCache: false, showLoadingView: true);
                        break;
                    }
                case DestSceneViewType.event_gacha_top:
                    {
                        // Tapping the event gacha banner while the gacha view is already active
                        // does nothing.
                        if (ActiveSceneView is GachaSceneView)
                        {
                            return;
                        }
                        var gacha =
                            homeInfo.gachapage.gacha_base_infos.FirstOrDefault(x => x.gacha_key == bannerInfo.dest_param);
                        if (gacha != null)
                        {
                            PushGachaSceneView(gacha, false);
                        }
                        break;
                    }
                case DestSceneViewType.oshirase_open:
                    {
                        GlobalMenuController.Instance.ShowNewsWebView();
                        break;
                    }
                case DestSceneViewType.webview_open: // UniWebViewで開く
                    {
                        if (string.IsNullOrEmpty(bannerInfo.dest_param))
                            break;

                        // dest_param is either a bare URL, shown under the news title, or a title
                        // and URL separated by a comma. With more parts, the first is the title
                        // and the last the URL.
                        var splitted = bannerInfo.dest_param.Split(',');

                        if (splitted.Length == 1)
                        {
                            PopupManager.Instance.ShowWeb(LocalizationKey.news, splitted.First(), true,
                                WebViewCallReceiver);
                        }
                        else
                        {
                            PopupManager.Instance.ShowWeb(splitted.First(), splitted.Last(), true, WebViewCallReceiver);
                        }
                    }
                    break;
                case DestSceneViewType.url_open: // ブラウザで開く
                    {
                        if (!string.IsNullOrEmpty(bannerInfo.dest_param))
                        {
                            // Opens in the external browser rather than in a popup web view.
                            Application.OpenURL(bannerInfo.dest_param);
                        }
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Handles a join-room URL scheme entry. A host fetches states to find the stage stored in
        /// MonsumCache.MultiPlayStageKey, clears that key, and either shows a failure dialog or
        /// loads the preparation scene with the current deck. A guest loads the preparation scene
        /// with only IsLineInvite set.
        /// </summary>
        void LineMultiPlayInviteAsyncLoad()
        {
            LoadingView.Instance.LoadingType = LoadingTypes.Short;
            //ホストならAPIたたいてステージ情報を取得する
            if (MultiPlayController.Instance.IsHost)
            {
                StartApiRequestAsync(new StatesGetParam(), (isSuccess, response) =>
                {
                    if (isSuccess)
                    {
                        var states = (StatesGetResponse)response;
                        var stage = states.stage_state_infos.FirstOrDefault(x => x.key == MonsumCache.MultiPlayStageKey);
                        // The key is cleared whether or not the stage was found, so the invite is
                        // handled once.
                        MonsumCache.MultiPlayStageKey = null;
                        if (stage == null)
                        {
                            LoadingView.Instance.LoadingType = LoadingTypes.None;
                            //部屋作成に失敗した
                            if (MultiPlayController.Instance.IsHost)
                            {
                                DialogManager.Instance.ShowOK(
                                    LocalizationKey.multi_play_dialog_message_create_room_failed);
                            }
                            else
                            {
                                DialogManager.Instance.ShowOK(LocalizationKey.multi_play_dialog_message_random_join_failed);
                            }
                        }
                        else
                        {
                            // The host enters with the currently cached deck.
                            MultiPlayController.Instance.SelectedDeckId = MonsumCache.CurrentDeck.id;
                            var arg = new StagePreparationSceneArgument
                            {
                                QuestState = states.quest_state_infos.First(x => x.key == stage.quest_key),
                                StageState = stage,
                                DataGetTime = DateTimeUtil.UnixNow,
                                IsLineInvite = true
                            };
                            LoadSceneAsync(SceneTypes.StagePreparationScene, LoadingTypes.Scene, true, arg);
                        }
                    }
                }, showErrorDialogOnFailure: true, useCache: false, showLoadingView: true);
            }
            else
            {
                var arg = new StagePreparationSceneArgument();
                arg.IsLineInvite = true;
                LoadSceneAsync(SceneTypes.StagePreparationScene, LoadingTypes.Scene, true,
                    arg);
            }
        }

        /// <summary>
        /// Fills the user info view from the cached header and user data. Both edit buttons push
        /// the update view seeded with the current value, and submit sends only the edited field,
        /// leaving the other null.
        /// </summary>
        private void InitUserInfoSceneView(UserInfoSceneView sceneView)
        {
            sceneView.HeaderInfo = MonsumCache.DynamicData.header_info;
            sceneView.User = MonsumCache.UserData;
            sceneView.OnClickBtnUpdateUserName = () =>
            {
                Action<MonsumSceneViewBase> completion = (vv) =>
                {
                    var view = (UserInfoUpdateSceneView)vv;
                    view.UpdateType = UserInfoUpdateSceneView.LabelUpdateType.UserNameUpdate;
                    view.Value = MonsumCache.DynamicData.header_info.nickname;
                    view.OnClickBtnSubmit = (value) =>
                    {
                        StartUserInfoApiRequestAsync(name: value);
                    };
                };
                PushSceneView(SceneViewTypes.UserInfoUpdateSceneView, true, true, completion);
            };
            sceneView.OnClickBtnUpdateComment = () =>
            {
                Action<MonsumSceneViewBase> completion = (vv) =>
                {
                    var view = (UserInfoUpdateSceneView)vv;
                    view.UpdateType = UserInfoUpdateSceneView.LabelUpdateType.CommentUpdate;
                    view.Value = MonsumCache.DynamicData.header_info.comment;
                    view.OnClickBtnSubmit = (value) =>
                    {
                        string comment = value;
                        StartUserInfoApiRequestAsync(comment: comment);
                    };
                };
                PushSceneView(SceneViewTypes.UserInfoUpdateSceneView, true, true, completion);
            };
            sceneView.OnClickBtnClipUserID = (value) =>
            {
                // Copies the given ID to the clipboard, then confirms it with a dialog.
                ClipboardUtil.PutClipboard(value);
                DialogManager.Instance.Show(LocalizationKey.dialog_message_clipboard_copy, null, true);
            };
        }

        /// <summary>
        /// One PutParam serves both the name and the comment update; the field not being changed
        /// stays null. On success the cache is updated and the update view popped, and the
        /// UserInfoSceneView underneath is refreshed from the new header.
        /// </summary>
        private void StartUserInfoApiRequestAsync(string name = null, string comment = null)
        {
            LoadingView.Instance.LoadingType = LoadingTypes.Short;
            PutParam param =
            new PutParam()
            {
                name = name,
                comment = comment,
            };
            StartApiRequestAsync(param, (isSuccess, response) =>
            {
                // The loading type is cleared before the result is checked, so both success and
                // failure end without the spinner state.
                LoadingView.Instance.LoadingType = LoadingTypes.None;
                if (isSuccess)
                {
                    var res = (PutResponse)response;
                    res.UpdateDynamicData();
                    Action<MonsumSceneViewBase> completion = (v) =>
                    {
                        var view = (UserInfoSceneView)v;
                        view.HeaderInfo = MonsumCache.DynamicData.header_info;
                    };
                    PopSceneView(true, true, completion);
                }
            }, showErrorDialogOnFailure: false, useCache: false, showLoadingView: true);
        }

        /// <summary>
        /// The recovery item chosen in the popup is sent in StaminaRecoveryPutParam. Success
        /// updates the cache and shows a dialog whose close may show the max stamina effect. The
        /// popup's second callback opens the stone shop.
        /// </summary>
        private void ShowRecoveryStaminaPopup()
        {
            StaminaRecoveryView.ShowPopup(itemType =>
            {
                LoadingView.Instance.LoadingType = LoadingTypes.Short;
                StaminaRecoveryPutParam param = new StaminaRecoveryPutParam(itemType);
                StartApiRequestAsync(param, (isSuccess, response) =>
                {
                    LoadingView.Instance.LoadingType = LoadingTypes.None;
                    if (isSuccess)
                    {
                        var res = (StaminaRecoveryResponse)response;
                        res.UpdateDynamicData();
                        DialogManager.Instance.Show(LocalizationKey.stamina_recovery_complete_dialog_message, () =>
                        {
                            GlobalMenuController.Instance.ShowMaxStaminaEffectIfNeed();
                        }, true);
                    }
                }, showErrorDialogOnFailure: false, useCache: false, showLoadingView: true);
            }, () =>
            {
                this.ShowShopStonePopup(null);
            }, true);
        }

        /// <summary>
        /// Initializes the exchange view with the given schedules, and is called again for every
        /// refresh. If any selected line is no longer in publishing, a dialog appears and the
        /// schedules are reloaded without sending. A successful exchange reinitializes with the
        /// returned schedules and shows the result popup; a failed one reloads the schedules.
        /// </summary>
        private void InitMedalExchangeSceneView(MedalExchangeSceneView sceneView, MedalShopSchedule[] medalShopSchedules)
        {
            sceneView.SetInit(medalShopSchedules,
                x =>
                {
                    Action<MonsumSceneViewBase> completion = pushedSceneView =>
                    {
                        var view = (CharacterDetailSceneView)pushedSceneView;
                        // Medal rewards are shown in GachaMedal mode without a user character.
                        view.SetInit(CharacterDetailSceneViewType.GachaMedal, null, x);
                    };
                    PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, completion);
                }, x =>
                {
                    ItemDetailView.ShowPopup(x);
                },
                x =>
                {
                    // データ取得後に在庫切れ時刻が到来することがある
                    if (x.Any(y => !y.Model.InPublishing))
                    {
                        DialogManager.Instance.Show(LocalizationKey.medal_exchange_dialog_time_over_message,
                            () =>
                            {
                                StartGetMedalExchangeSchedulesApiRequestAsync(objects =>
                                {
                                    InitMedalExchangeSceneView(sceneView, objects);
                                });
                            });
                    }
                    else
                    {
                        LoadingView.Instance.LoadingType = LoadingTypes.Short;
                        // Each selected line becomes one ExchangeParam with its schedule id and
                        // chosen amount, all sent in a single request.
                        ExchangePostParam param =
                        new ExchangePostParam(x.Select(y => new ExchangeParam
                        {
                            id = y.Model.id,
                            amount = y.ExchangeAmount,
                        }).ToArray());
                        StartApiRequestAsync(param, (isSuccess, response) =>
                        {
                            if (isSuccess)
                            {
                                var res = (ExchangeResponse)response;
                                res.UpdateDynamicData();
                                // The view is rebuilt from the schedules returned by the exchange,
                                // and the loading type is cleared only when the result popup
                                // closes.
                                InitMedalExchangeSceneView(sceneView, res.medal_shop_schedules);
                                MedalExchangeConfirmView.ShowPopup(MedalExchangePopupType.Result, x, () =>
                                {
                                    LoadingView.Instance.LoadingType = LoadingTypes.None;
                                });
                            }
                            else
                            {
                                StartGetMedalExchangeSchedulesApiRequestAsync(objects =>
                                {
                                    InitMedalExchangeSceneView(sceneView, objects);
                                });
                            }
                        }, showErrorDialogOnFailure: false, useCache: false, showLoadingView: true);
                    }
                });
            // Clears the loading type set by the schedules fetch once the view has its data; this
            // also runs on every refresh.
            LoadingView.Instance.LoadingType = LoadingTypes.None;
        }

        /// <summary>
        /// Fetches medal shop schedules and passes them to onComplete on success. On failure it
        /// goes back one view, and the request flag asks for the error dialog.
        /// </summary>
        private void StartGetMedalExchangeSchedulesApiRequestAsync(Action<MedalShopSchedule[]> onComplete)
        {
            LoadingView.Instance.LoadingType = LoadingTypes.Short;
            StartApiRequestAsync(new SchedulesGetParam(), (isSuccess, response) =>
            {
                if (isSuccess)
                {
                    var res = (SchedulesResponse)response;
                    onComplete(res.medal_shop_schedules);
                }
                else
                {
                    Back();
                }
            }, showErrorDialogOnFailure: true, useCache: false, showLoadingView: true);
        }

        #endregion
    }
}
