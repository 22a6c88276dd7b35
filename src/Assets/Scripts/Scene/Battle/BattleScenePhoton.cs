/*
 * Watches the Photon connection during a multiplayer battle and ends the battle when the host is
 * lost or the room empties. A coroutine checks once a second whether a guest has left the room.
 * The Photon callbacks handle players leaving, a change of master client, and a disconnect.
 * isLeavedHost stops further handling once the host is known to be gone, and isOpenExitPopup lets
 * the exit popup open only once. No handler acts after turnsController reports that the game
 * cannot continue.
 */
using Photon;
using UnityEngine;
using System.Collections;
using App.Common;
using System.Collections.Generic;
using App.Manager;
using App.View.Control;
using App.Data.Cache;
using App.Localize;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle {
    /// <summary>
    /// バトル用のフォトン処理
    /// </summary>
    sealed class BattleScenePhoton : Photon.PunBehaviour {

        /// <summary>
        /// Set when the master client changes. After that, the player-leave and disconnect handlers
        /// return early.
        /// </summary>
        private bool isLeavedHost = false;

        //異常終了時にポップアップが積まれるのを抑制するフラグ
        private bool isOpenExitPopup = false;

        BattleScene _scene;
        BattleScene Scene {
            get {
                if (_scene == null) {
                    _scene = GetComponent<BattleScene>();
                }
                return _scene;
            }
        }

        /// <summary>
        /// Only multiplayer battles start the connection watch.
        /// </summary>
        void Start() {
            if (MultiPlayController.Instance.IsMultiBattle) {
                StartCoroutine(CheckStateToMulti());
            }
        }

        /// <summary>
        /// Disconnects a client that is still in a room, so it does not stay in the room after the
        /// scene is gone.
        /// </summary>
        void OnDestroy() {
            if (PhotonNetwork.inRoom) {
                //退出しているつもりだけど、されていない人達をサーバー側で強制退出させる
                PhotonNetwork.Disconnect();
            }
        }

        /// <summary>
        /// First waits, checking once a second, until turnsController exists. Then it checks once a
        /// second until the game can no longer continue. Only a guest that is no longer in the room
        /// is sent to the exit popup, after which the coroutine stops.
        /// </summary>
        IEnumerator CheckStateToMulti() {
            //初期化が行われるまで待つ
            while (Singleton<MasterController>.Instance.turnsController == null) {
                yield return new WaitForSeconds(1);
            }

            //ゲームが終了するまでループ
            while (!Singleton<MasterController>.Instance.turnsController.isCantContinue) {
                //部屋にいなかったとき
                if (!PhotonNetwork.inRoom && !MultiPlayController.Instance.IsHost) {
                    //ゲスト側
                    ExitDisconnectedToGuest();
                    yield break;
                }

                yield return new WaitForSeconds(1);
            }
        }

        //切断された場合ゲスト側はここ
        private void ExitDisconnectedToGuest() {
            // Prevents the popup from stacking when both the coroutine and a callback detect the
            // disconnect. Any open popups are closed first, and confirming the popup exits through
            // BattleScene.Exit.
            if (isOpenExitPopup) { return; }
            isOpenExitPopup = true;
            if (PopupManager.Instance.IsOpened) {
                PopupManager.Instance.CloseAll();
            }
            PopupManager.Instance.ShowSimple(LocalizationKey.popup_title_api_error, LocalizationKey.multi_play_dialog_message_disconnected_from_host_stop_play, Scene.Exit);
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer player) {
            //ゲームオーバーならはじく
            if (Singleton<MasterController>.Instance.turnsController != null && Singleton<MasterController>.Instance.turnsController.isCantContinue) {
                //何もしない
                return;
            }
            // After the host has left, disconnects are handled in OnMasterClientSwitched instead.
            if (isLeavedHost) {
                //例外
                return;
            }
            //プレイヤー情報に変換
            var playerInfo = PlayerInfo.ToObject(player.customProperties);
            //みんなからプレイヤー情報を削除
            Singleton<MasterController>.Instance.Photon.LeavePlayer(playerInfo.Uid);

            //プレイヤーがもういない場合は終了
            if (PhotonNetwork.isMasterClient && Scene.PhotonController.JoinPlayerInfos.Count == 1) {
                //人がいない部屋は強制退出
                PhotonNetwork.Disconnect();
            }
        }

        /// <summary>
        /// ホストが部屋を退出したら自分がホストになったと処理されるのでフラグで分岐させる
        /// </summary>
        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
            // A guest becomes master client when the host leaves, so a switch means the host has
            // gone. The flag is set before disconnecting, so OnDisconnectedFromPhoton returns
            // early. The exit popup is shown only while the game can still continue.
            isLeavedHost = true;
            //サーバーから切断させる
            PhotonNetwork.Disconnect();
            if (Singleton<MasterController>.Instance.turnsController == null || !Singleton<MasterController>.Instance.turnsController.isCantContinue) {
                //ゲスト側
                ExitDisconnectedToGuest();
            }
        }

        /// <summary>
        /// 他のサーバーに接続又はサーバーにルームに入店時に接続失敗したら呼ばれる
        /// </summary>
        public override void OnFailedToConnectToPhoton(DisconnectCause cause) {
            Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + cause + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress);
            PopupManager.Instance.ShowSimple("Photon error", "OnFailedToConnectToPhoton. StatusCode: " + cause + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress, null);
        }

        /// <summary>
        /// 他のサーバーに切断又はサーバーの部屋を退店したとき呼ばれる
        /// </summary>
        public override void OnDisconnectedFromPhoton() {
            Debug.Log("Disconnected from Photon.");

            if (Singleton<MasterController>.Instance.turnsController != null && Singleton<MasterController>.Instance.turnsController.isCantContinue) {
                //何もしない
                return;
            }

            //ホストが終了した場合はここに来ない場合がある　
            if (isLeavedHost) {
                //例外
                return;
            }

            // The host removes every other player, and ReadyNextAction runs once for each entry in
            // the joined list, including the host's own entry. It then refreshes each player
            // unit's UI if the units are loaded. A guest that is disconnected leaves through the
            // exit popup instead.
            if (MultiPlayController.Instance.IsHost) {
                //自分以外とみんなから退出
                Singleton<MasterController>.Instance.Photon.Controller.JoinPlayerInfos.ForEach(x => {
                    if (x.Uid != MonsumCache.Uid) {
                        Singleton<MasterController>.Instance.Photon.LeavePlayer(x.Uid);
                    }
                    //無駄に時間経過してあれなんでターン終了セット
                    Singleton<MasterController>.Instance.Photon.Controller.ReadyNextAction();
                });

                if (Singleton<MasterController>.Instance.unitsController != null && Singleton<MasterController>.Instance.unitsController.players != null) {
                    Singleton<MasterController>.Instance.unitsController.players.ForEach(x => {
                        x.graphicController.uiController.InitData(x);
                    });
                }
            } else {
                //ゲスト側
                ExitDisconnectedToGuest();
            }
        }
    }
}
