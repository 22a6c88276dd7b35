/*
 * Runs the title flow: a purchase notice view that also sets up push notifications, an optional
 * terms-of-use view, the tap-to-start title view and a nickname entry view for new users.
 * OnAwakeSceneView dispatches on the view type and wires that view's callbacks, which move on with
 * ReplaceSceneView. Tapping the title logs in, and LoginAction stores isNewUser for the branch
 * that follows; existing users, and new users after registration, download asset bundle data and
 * load the download scene. A failed login or registration shows a dialog and reloads the title
 * scene.
 */
using App.Api;
using App.Api.Users;
using App.Api.Base;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.Manager;
using App.Scene.Argument;
using App.Scene.Common;
using App.View;
using App.View.Common;
using App.View.Gacha;
using App.View.Home;
using App.View.Setting;
using App.View.Title;
using System;
using UnityEngine;

namespace App.Scene.Title
{
    internal class TitleScene : MonsumSceneBase
    {
        /// <summary>
        /// Set from the login response and read later in the same callback chain to choose nickname
        /// entry or download.
        /// </summary>
        private bool isNewUser = false;

        protected override SceneTypes GetSceneType()
        {
            return SceneTypes.TitleScene;
        }

        protected override SceneViewTypes GetFirstSceneViewType()
        {
            var argument = (TitleSceneArgument)Argument;
            // A missing argument, or one without SkipOpening, starts at the purchase notice view.
            return ((argument != null && argument.SkipOpening) ? SceneViewTypes.TitleSceneView : SceneViewTypes.PurcharseNoticeSceneView);
        }

        protected override void OnAwakeSceneView(MonsumSceneViewBase sceneView)
        {
            if (sceneView is PurcharseNoticeSceneView)
            {
                // Picks the push app ID for the server config; any unlisted config uses the alpha
                // ID.
                string growthPushAppId = string.Empty;
				switch (AppDefine.serverCongif) {
				case App.Build.SelectServer.ServerConfig.Alpha:
					growthPushAppId = "YOUR_GROWTHPUSH_APP_ID_ALPHA";
					break;
				case App.Build.SelectServer.ServerConfig.Staging:
					growthPushAppId = "YOUR_GROWTHPUSH_APP_ID_STAGING";
					break;
				case App.Build.SelectServer.ServerConfig.Production:
					growthPushAppId = "YOUR_GROWTHPUSH_APP_ID_PRODUCTION";
					break;
				default:
					growthPushAppId = "YOUR_GROWTHPUSH_APP_ID_ALPHA";
					break;
				}

				// Push setup errors are only logged, so the notice view below is still
				// initialised.
				try {
					// Debug builds register in the development environment.
					GrowthPush.GetInstance().Initialize(growthPushAppId, "YOUR_GROWTHPUSH_SECRET"
                        , Debug.isDebugBuild ? GrowthPush.Environment.Development : GrowthPush.Environment.Production);
                    GrowthPush.GetInstance().RequestDeviceToken("YOUR_GOOGLE_PROJECT_NUMBER");
                    GrowthPush.GetInstance().GetDeviceToken();
                    GrowthPush.GetInstance().ClearBadge();
                    GrowthPush.GetInstance().SetTag("UserId", MonsumCache.Uid);
				}
				catch (Exception e) {
					Debug.LogError(e.ToString());
				}

				InitPurcharseNoticeSceneView((PurcharseNoticeSceneView)sceneView);
            }
            else if (sceneView is TitleSceneView)
            {
                InitTitleSceneView((TitleSceneView)sceneView);
            }
            else if (sceneView is UserInfoUpdateSceneView)
            {
                InitUserInfoUpdateSceneView((UserInfoUpdateSceneView)sceneView);
            }
        }

        private void Update()
        {
        }

        private void InitPurcharseNoticeSceneView(PurcharseNoticeSceneView sceneView)
        {
            // Turns the Unity logger off from here on until something turns it on again, which
            // also silences the MultiPlay logs written through Debug.logger.
            Debug.logger.logEnabled = false;

            // Users who have already agreed go straight to the title. The others see the terms
            // view, where declining shows a dialog after 0.2 s and leaves them there, and
            // accepting saves the agreement and moves to the title.
            sceneView.OnCompleteAction = () =>
            {
                if (MonsumCache.TermsOfUseAgreementFlag)
                {
                    ReplaceSceneView(SceneViewTypes.TitleSceneView);
                }
                else
                {
                    Action<MonsumSceneViewBase> sceneViewInit = (sv) =>
                    {
                        var termsOfUseSceneView = (TermsOfUseSceneView)sv;
                        termsOfUseSceneView.OnClickBtnNegative = () =>
                        {
                            this.RunAfterDelay(() => DialogManager.Instance.ShowOK(MonsumLocalization.Get(LocalizationKey.dialog_message_terms_of_use), null, true), 0.2f);
                        };

                        termsOfUseSceneView.OnClickBtnPositive = () =>
                        {
                            MonsumCache.TermsOfUseAgreementFlag = true;
                            ReplaceSceneView(SceneViewTypes.TitleSceneView);
                        };
                    };

                    ReplaceSceneView(SceneViewTypes.TermsOfUseSceneView, true, sceneViewInit);
                }
            };
        }

        private void InitTitleSceneView(TitleSceneView sceneView)
        {
            // ゲームアプリ切替時（一時的）の対応
            MonsumCache.DynamicData = null;
            // Clearing these each time the title view opens means the next login starts with no
            // dynamic data or cached views.
            ViewCacheController.DestroyInstance();

            sceneView.OnClickScreen = () =>
            {
                LoginAction(() =>
                {
                    if (isNewUser)
                    {
                        // ニックネーム設定.
                        ReplaceSceneView(SceneViewTypes.UserInfoUpdateSceneView);
                    }
                    else
                    {
                        // AssetBundleDataをダウンロードしてからBootSceneへ.
                        DownloadAssetBundleDataJSON((data) =>
                        {
                            LoadSceneAsync(SceneTypes.DownloadScene, LoadingView.LoadingTypes.Scene, false, new DownloadSceneArgument()
                            {
                                LatestAssetBundleData = data
                            });
                        });
                    }
                });
            };

            sceneView.OnClickBtnBackup = () =>
            {
                // For an unregistered user, RestoreUrl is read from the freshly created initial
                // data.
                if (MonsumCache.IsRegistration)
                {
                    Application.OpenURL(MonsumCache.UserData.BackupUrl);
                }
                else
                {
                    // 新規ユーザーバックアップは新規ユーザーデータを作成して実行する
                    MonsumCache.CreateInitUserData();
                    Application.OpenURL(MonsumCache.UserData.RestoreUrl);
                }
            };
        }

        private void InitUserInfoUpdateSceneView(UserInfoUpdateSceneView sceneView)
        {
            // ニックネーム登録のUIにする
            sceneView.UpdateType = UserInfoUpdateSceneView.LabelUpdateType.UserNameInput;
            sceneView.ShowWindow = true;

            // Shows the short loading indicator while registering; success leads into the same
            // download path that an existing user's login takes.
            sceneView.OnClickBtnSubmit = (name) =>
            {
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
                // ニックネーム登録.
                RegistrationAction(name, () =>
                {
                    // AssetBundleDataをダウンロードしてからBootSceneへ.
                    DownloadAssetBundleDataJSON((data) =>
                    {
                        LoadSceneAsync(SceneTypes.DownloadScene, LoadingView.LoadingTypes.Scene, false, new DownloadSceneArgument()
                        {
                            LatestAssetBundleData = data
                        });
                    });
                });
            };

            // The indicator is off while the user types, and submitting turns it on again.
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
        }

        /// <summary>
        /// 新規登録.
        /// </summary>
        /// <param name="name">ニックネーム.</param>
        /// <param name="onComplete">完了時返還処理.</param>
        private void RegistrationAction(string name, Action onComplete)
        {
            var api = new RegistrationPostParam(name);
            // 登録APIを叩く.
            StartApiRequestAsync(api, (isSuccess, response) =>
            {
                // The tutorial step is reset only after a successful registration, before the flow
                // continues.
                if (isSuccess)
                {
                    // チュートリアルデータを初期化する.
                    MonsumCache.ResetTutorialCurrentStep();

                    onComplete();
                }
                else
                {
                    // Confirming the failure dialog reloads the title scene, so the flow starts
                    // over.
                    DialogManager.Instance.ShowOK(LocalizationKey.dialog_message_registration_failed, () =>
                    {
                        LoadSceneAsync(SceneTypes.TitleScene, LoadingView.LoadingTypes.Scene, false);
                    });
                }
            });
        }

        /// <summary>
        /// ログイン.
        /// </summary>
        /// <param name="onComplete">完了時返還処理.</param>
        private void LoginAction(Action onComplete)
        {
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Scene;
            var api = new LoginPostParam();
            // ログインAPIを叩く.
            StartApiRequestAsync(api, (isSuccess, response) =>
            {
                if (isSuccess)
                {
                    // isNewUser is set before onComplete because onComplete reads it to choose the
                    // next view.
                    var loginResponse = (LoginResponse)response;
                    isNewUser = loginResponse.IsNewUser;
                    onComplete();
                }
                else
                {
                    DialogManager.Instance.ShowOK(LocalizationKey.dialog_message_login_failed, () =>
                    {
                        LoadSceneAsync(SceneTypes.TitleScene, LoadingView.LoadingTypes.Scene, false);
                    });
                }
            });
        }
    }
}
