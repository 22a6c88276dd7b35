/*
 * Runs the battle scene's startup and exits. PrepareAsync gets a preparation response in one of
 * several ways: it restores a saved battle, reuses a cached response, or requests a new one. In
 * multiplayer only the host sends the request, then sends the gzip-compressed JSON to the guests
 * through a Photon RPC. Every path ends in ResultStartApiRequestAsync or SetPreparationResponse,
 * which preload battle data and then call the completion held in completionPrepareAsync. View
 * callbacks set in OnAwakeSceneView lead to the result scene or to the continue popup. In
 * multiplayer, OnDestroy restores the random seed that was replaced at startup.
 */
using UnityEngine;
using System;
using App.Api.Stages;
using App.Api.DomainModel;
using App.Common;
using App.Localize;
using App.Scene;
using App.Scene.Argument;
using App.Scene.Battle.Unit;
using App.Manager;
using App.Util;
using App.View;
using App.View.Control;
using App.Data.Cache;
using App.View.Battle;
using App;
using App.Define;
using App.Define.Resource;
using App.Scene.Battle.Stage;
using App.View.Common;
using App.Scene.Common;
using Photon;
using ExitGames.Client.Photon;
using UniRx;

namespace App.Scene.Battle {
    /// <summary>
    /// バトル中処理をするシーン
    /// </summary>
    sealed class BattleScene : MonsumSceneBase {

        /// <summary>
        /// PrepareAsyncが叩かれた後は呼ばれない
        /// </summary>
        public Action completionPrepareAsync;

        /// <summary>
        /// マルチプレイの場合は最初に落とす乱数の種を保持し、シーン破棄時に元に戻す
        /// </summary>
        int defaultSeed;

        protected override bool ShowTouchEffect {
            get {
                return false;
            }
        }

        /// <summary>
        /// Throws InvalidCastException if the scene was loaded with a different argument type.
        /// </summary>
        private BattleSceneArgument BattleArgument {
            get {
                return (BattleSceneArgument)Argument;
            }
        }

        /// <summary>
        /// フォトン
        /// </summary>
        BattleScenePhoton _scenePhoton;
        /// <summary>
        /// Looks up the component once, on first access, and caches it.
        /// </summary>
        private BattleScenePhoton ScenePhoton {
            get {
                if(_scenePhoton == null) {
                    _scenePhoton = GetComponent<BattleScenePhoton>();
                }
                return _scenePhoton;
            }
        }

        /// <summary>
        /// シンプルなフェードのみ
        /// </summary>
        protected override float SceneFadeInAnimationTime {
            get { return 0; }
        }

        /// <summary>
        /// Always sets timeScale back to 1 when the scene is destroyed, so a paused or slowed
        /// battle does not carry over to the next scene.
        /// </summary>
        void OnDestroy() {
            //マルチは元に戻す
            if(MultiPlayController.Instance.IsMultiBattle) {
                UnityEngine.Random.seed = defaultSeed;
            }
            Time.timeScale = 1;
        }

        /// <summary>
        /// 現在のシーン種別
        /// </summary>
        protected override SceneTypes GetSceneType() {
            return SceneTypes.BattleScene;
        }

        /// <summary>
        /// 初回に表示するシーンビュー
        /// </summary>
        protected override SceneViewTypes GetFirstSceneViewType() {
            return SceneViewTypes.BattleSceneView;
        }

        /// <summary>
        /// 必要なコンポーネントを生成
        /// </summary>
        protected override void AddRequireComponents() {
            this.GetOrAddChildComponent<MonsumUIRoot>(Controls.UIRoot);
        }

        /// <summary>
        /// 非同期処理を準備
        /// </summary>
        protected override void PrepareAsync(Action completion) {
            // A return battle resumes from saved runtime data if there is any. Otherwise it reuses
            // the cached preparation response. If neither exists, it falls through and requests a
            // new one like a normal battle.
            if (BattleArgument.IsReturnBattle) {
                if (MonsumCache.StageInfoRunTimeData != null) {
                    MasterController.Instance.isReturnBattle = true;
                    SetDataReturnBattle(completion);
                    return;
                }
                if (MonsumCache.StagePreparationResponse != null) {
                    SetPreparationResponse(MonsumCache.StagePreparationResponse, completion);
                    return;
                }
            }

            // All clients set the same shared seed, so UnityEngine.Random produces the same
            // sequence on each client. The old seed is kept so OnDestroy can restore it.
            if (MultiPlayController.Instance.IsMultiBattle) {
                //ランダムを同期
                defaultSeed = UnityEngine.Random.seed;
                UnityEngine.Random.seed = BattleArgument.SharedRamdomSeed;

                MonsumCache.StageInfoRunTimeData = null;

                //マルチの場合はホストだけがリクエストし、ゲストはホストから取得する
                if (MultiPlayController.Instance.IsHost) {
                    MonsumCache.BattleStartTime = System.DateTime.Now;
                    MonsumCache.IsStagePreparationRequestReciving = true;
                    StartApiRequestAsync(BattleArgument.MultiPlayPostParam, (isSuucess, response) => {
                        MonsumCache.IsStagePreparationRequestReciving = false;
                        completionPrepareAsync = completion;
                        // The response goes through JSON and gzip so it can be passed as a byte
                        // array, both to the local call and in the RPC. The host handles it
                        // locally first, then sends it to the other players only if it is still in
                        // a room.
                        var responseBytes = Ionic.Zlib.GZipStream.CompressString(JsonUtility.ToJson(response));
                        ResultStartApiRequestAsync(isSuucess, responseBytes);
                        if (PhotonNetwork.inRoom) {
                            PhotonController.photonView.RPC("ResultStartApiRequestAsync", PhotonTargets.Others, isSuucess, responseBytes);
                        }
                    });
                } else {
                    // A guest sends no request. It stores the completion and waits for the host's
                    // RPC to call ResultStartApiRequestAsync.
                    completionPrepareAsync = completion;
                }

            } else {
                MonsumCache.BattleStartTime = System.DateTime.Now;
                MonsumCache.IsStagePreparationRequestReciving = true;
                StartApiRequestAsync(BattleArgument.PostParam, (isSuucess, response) => {
                    MonsumCache.IsStagePreparationRequestReciving = false;
                    completionPrepareAsync = completion;
                    var responseBytes = Ionic.Zlib.GZipStream.CompressString(JsonUtility.ToJson(response));
                    ResultStartApiRequestAsync(isSuucess, responseBytes);
                });
            }
        }

        /// <summary>
        /// シーンビューが生成された際に呼ばれる
        /// </summary>
        protected override void OnAwakeSceneView(MonsumSceneViewBase sceneView) {
            if (sceneView is BattleSceneView) {
                var view = (BattleSceneView)sceneView;
                view.OnClickBackScene = () => {
                    BackToMainScene();
                };
                view.OnClickNextScene = () => {
                    MonsumCache.StageInfoRunTimeData = null;
                    LoadSceneAsync(SceneTypes.BattleResultScene, LoadingView.LoadingTypes.BattleEnd, false, MasterController.Instance.battleData.GetFinalStageResults());
                };
                view.OnCompletePausePopUp = () => {
                    MasterController.Instance.battleUIController.ShowExitMenu();
                };
                view.ShowStonesPopUp = ShowContinuePopup;
                Singleton<UrlSchemeManager>.Instance.Disable = false;
            }
        }

        /// <summary>
        /// Public so it can be the target of the Photon RPC as well as the local call. On success
        /// it preloads with the stored completion. The field is cleared only afterwards, and
        /// SetPreparationResponse already holds its own reference, so clearing the field does not
        /// stop the completion. Stamina and the header are updated only in single play or on the
        /// host, since guests get the host's response. On failure the stored completion is never
        /// called, and the scene goes back to the main scene.
        /// </summary>
        public void ResultStartApiRequestAsync(bool isSuccess, byte[] responseJsonBytes) {
            if(isSuccess) {
                var res = JsonUtility.FromJson<PreparationResponse>(Ionic.Zlib.GZipStream.UncompressString(responseJsonBytes));
                SetPreparationResponse(res, completionPrepareAsync);

                if (!MultiPlayController.Instance.IsMultiBattle || MultiPlayController.Instance.IsHost) {
                    MonsumCache.DynamicData.UpdateStaminaCache(res.current_stamina, (long)res.recovery_time_left_stamina);
                    GlobalMenuController.Instance.RefreshHeader();
                }
            } else {
                LoadSceneAsync(SceneTypes.MainScene, LoadingView.LoadingTypes.Scene);
            }
            completionPrepareAsync = null;
        }

        /// <summary>
        /// コンティニューポップアップを表示
        /// </summary>
        private void ShowContinuePopup() {
            // The first callback runs when an item is chosen and sends the continue request with
            // the current continue count. On success the response updates cached data and the game
            // resumes; on failure the popup's cancel action runs. The second callback opens the
            // stone shop and shows this popup again when the shop closes.
            ContinuePopupView.ShowPopup((itemInfo, apiErrorCancelAction) => {
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;

                var param = new ContinuePostParam {
                    stage_preparation_id = MasterController.Instance.battleData.preparationResponse.id,
                    item_key = itemInfo.key,
                    count = MasterController.Instance.battleData.detailData.continueTimes
                };

                StartApiRequestAsync(param, (isSuccess, response) => {
                    LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
                    
                    if (isSuccess) {
                        var res = (ContinueResponse)response;
                        res.UpdateDynamicData();
                        MasterController.Instance.battleUIController.ContinueGame();
                    } else {
                        apiErrorCancelAction();
                    }
                }, null, false, false, true);
            }, () => {
                this.ShowShopStonePopup(() => {
                    ShowContinuePopup();
                });
            });
        }

        /// <summary>
        /// プリペアレーションレスポンスを加工して準備。
        /// </summary>
        /// <param name="res"></param>
        private void SetPreparationResponse(PreparationResponse res, Action completion) {
            // The tutorial flag stays off when resuming a return battle. ShowFreeContinue follows
            // only the argument's tutorial flag.
            MasterController.Instance.IsTutorialStage = BattleArgument.IsTutorialStage &&
                                                        !MonsumCache.ReturnBattleFlag;
            MasterController.Instance.IsRetireDisable = BattleArgument.IsRetireDisable;
            MasterController.Instance.ShowFreeContinue = BattleArgument.IsTutorialStage;

            //バトルデータを保持
            MasterController.Instance.preparationResponse = res;

            //データセット
            Observable.FromCoroutine(MasterController.Instance.PreLoadDataBattle).Subscribe(_ => { }, completion);
        }

        /// <summary>
        /// Needs a "map_load" object with a SaveLoadStageRuntime in the scene. Restores the saved
        /// runtime state and battle data, and sets every character's uid to the current user's uid
        /// before preparing as usual.
        /// </summary>
        private void SetDataReturnBattle(Action completion) {
            MasterController.Instance.saveLoadStageRuntime = GameObject.Find("map_load").
                GetComponent<SaveLoad.SaveLoadStageRuntime>();
            MasterController.Instance.saveLoadStageRuntime.stageInfoRuntime = MonsumCache.StageInfoRunTimeData;
            MasterController.Instance.battleData = MonsumCache.StageInfoRunTimeData.battleData;
            //UIDを一旦上書き
            for (int i = 0; i < MasterController.Instance.battleData.preparationResponse.battle_character_infos.Length; i++) {
                MasterController.Instance.battleData.preparationResponse.battle_character_infos[i].uid = 
                    MonsumCache.Uid;
            }
            SetPreparationResponse(MonsumCache.StageInfoRunTimeData.battleData.preparationResponse, completion);
        }

        /// <summary>
        /// メインシーンに戻る
        /// </summary>
        private void BackToMainScene() {
            MonsumCache.StageInfoRunTimeData = null;
            MonsumCache.StagePreparationResponse = null;
            LoadSceneAsync(SceneTypes.BattleResultScene, LoadingView.LoadingTypes.Scene, false, MasterController.Instance.battleData.stageResult);
        }

        public void Exit() {
            BackToMainScene();
        }
    }
}
