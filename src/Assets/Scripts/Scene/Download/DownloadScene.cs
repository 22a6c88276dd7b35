/*
 * Drives the download screen. On the first preparation it fetches asset bundle data and stores it
 * in a DownloadSceneArgument; later preparations reuse that argument. When the download view
 * wakes, OnAwakeSceneView clears cached textures, passes the data to the view and wires its
 * callbacks. A screen tap goes through BattleReturn. BattleReturn either offers to resume a
 * pending battle or clears the pending stage state. Its continuation then loads the main scene or,
 * if the tutorial battle is unfinished, the tutorial battle. A failed download shows the resource
 * download error.
 */
using System;
using App.Manager;
using App.Scene.Argument;
using App.Scene.Common;
using App.Util;
using App.View;
using App.View.Common;
using App.View.Window;
using UniRx;
using UnityEngine;
using App.Define;
using App.Api.DomainModel;
using App.Common;
using App.Localize;
using App.View.Download;
using App.Data.Cache;

namespace App.Scene.Download
{
    /// <summary>
    /// ダウンロードシーン.
    /// </summary>
    sealed class DownloadScene : MonsumSceneBase
    {
        #region function

        protected override SceneTypes GetSceneType()
        {
            return SceneTypes.DownloadScene;
        }

        protected override SceneViewTypes GetFirstSceneViewType()
        {
            return SceneViewTypes.DownloadSceneView;
        }

        protected override void PrepareAsync(Action completion)
        {
            //最初のみ初期化
            if (Argument == null)
            {
                // completion is called only inside this callback, so scene preparation waits until
                // the data has arrived.
                DownloadAssetBundleDataJSON(data =>
                {
                    Argument = new DownloadSceneArgument
                    {
                        LatestAssetBundleData = data
                    };

                    completion();
                });
            }
            else 
            {            
                // An argument is already present, so no new download is made.
                completion();
            }
        }

        protected override void OnAwakeSceneView(MonsumSceneViewBase sceneView)
        {
            if (sceneView is DownloadSceneView)
            {
                //戦闘から戻ってきた際に初期化する
                TextureMemoryManager.Instance.ClearAllTextures();
                
                var downloadSceneView =(DownloadSceneView)sceneView;
                // The cast assumes Argument is a DownloadSceneArgument. PrepareAsync guarantees
                // this only when it created the argument itself.
                downloadSceneView.LatestAssetBundleData = ((DownloadSceneArgument)Argument).LatestAssetBundleData;
                downloadSceneView.OnClickScreen = () =>
                {
                //戦闘から戻ってきた時onClickScreenが呼ばれるのだが、その時データ作成タイミングが合わず
                //FYI:Common/MaintenanceCheckSceneOld.cs:CheckMaintenanceForApiserver
                    BattleReturn(() =>
                    {
                	    // A completed tutorial leads to the main scene with three popups enabled.
                	    // Otherwise the tutorial battle restarts, using the tutorial stage and
                	    // support from GameConfig with retire disabled.
                	    if (MonsumCache.IsTutorialBattleCompleted)
                	    {
                	        LoadSceneAsync(SceneTypes.MainScene, LoadingView.LoadingTypes.Scene, argument: new MainSceneArgument { ShowOshirasePopup = true, ShowContinousBonusPopup = true, ShowEventPagePopup = true});
                	    }
                	    else //チュートリアル未完了の場合チュートリアルバトルに戻る
                	    {
                	        LoadSceneAsync(SceneTypes.BattleScene, LoadingView.LoadingTypes.BattleStart, false, new BattleSceneArgument
                	        {
                	            StageKey = GameConfig.Cache.tutorial_stage_key,
                	            DeckId = MonsumCache.CurrentDeck.id,
                	            SupportCode = GameConfig.Cache.tutorial_support_code,
                	            IsTutorialStage = true,
                	            IsRetireDisable = true
                	        });
                	    }

                    });
                };
                
                downloadSceneView.OnFailDownload = () =>
                {
                    ShowResourceDownloadError();
                };
                
            }
        }

		/// <summary>
		/// 戦闘継続確認 System87:「戦闘画面の中断、中断復帰」
		/// のDownloadSceneでの実現を担当する
		/// </summary>
		/// <param name="onCancel">戦闘継続キャンセル時の処理</param>
		void BattleReturn(System.Action onCancel)
		{
            // The resume prompt appears when a battle is flagged for return, or when a stage
            // preparation request is still marked as in flight.
            if (MonsumCache.ReturnBattleFlag || MonsumCache.IsStagePreparationRequestReciving){            
                PopupManager.Instance.ShowConfirm(LocalizationKey.msgBox_confirm_title_confirm, LocalizationKey.msgBox_confirm_battle_resume_content, new PopupButtonInfo
                    {
                        TitleKey = LocalizationKey.btn_ok,
                        OnClick = () => {
                            // The popup is closed first, and the battle loads inside the close
                            // callback.
                            PopupManager.Instance.Close(() =>
                            {
                                // バトル画面に直接飛んだ場合にシーンの再読み込みが行われないバグが発生していたため、
                                // ここでURLスキームを消去して、シーンが再読み込みされないようにします。
                                UrlSchemeManager.Instance.Reset();

                                LoadSceneAsync(
                                    SceneTypes.BattleScene,
                                    LoadingView.LoadingTypes.BattleStart,
                                    false,
                                    new BattleSceneArgument
                                        {
                                            StageKey = MonsumCache.StageKey,
                                            DeckId = MonsumCache.CurrentDeck.id,
                                            SupportCode = MonsumCache.SupportCode,
                                            IsReturnBattle = true,
                                            IsTutorialStage = !MonsumCache.IsTutorialBattleCompleted,
                                            IsRetireDisable = !MonsumCache.IsTutorialBattleCompleted
                                        }
                                );
                            });
                        }
                    }, new PopupButtonInfo
                    {
                        TitleKey = LocalizationKey.btn_cancel,
                        OnClick = () => {
                            // Cancelling clears the stored stage run data and the request flag
                            // before closing. onCancel then chooses between the main scene and the
                            // tutorial battle.
                            MonsumCache.StageInfoRunTimeData = null;
                            MonsumCache.IsStagePreparationRequestReciving = false;

                            PopupManager.Instance.Close(onCancel);
                        }
                    },
                    false,
                    true
                );
            }
            else
            {
                // With no pending battle, the same state is cleared and the flow continues without
                // a popup.
                MonsumCache.StageInfoRunTimeData = null;
                MonsumCache.IsStagePreparationRequestReciving = false;

                onCancel();
            }
	    }

        #endregion
    }
}
