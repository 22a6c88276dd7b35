/*
 * Handles the Photon side of the stage preparation screen: connecting, choosing a lobby, creating
 * or joining a room, publishing the local player's state and passing network events to the
 * StagePreparationScene on the same object. CreateRoom, JoinRoom, JoinRandomRoom and the lobby
 * lookups start the ConnectPhoton coroutine and continue from its callback, while CustomJoinLobby
 * stores a continuation that OnJoinedLobby runs once. Player rows are rebuilt from every player's
 * custom properties when players join, leave or change properties, and when the app regains focus.
 * DisconnectPhoton sets two disconnect flags that OnDisconnectedFromPhoton reads and clears to
 * decide what the scene is told.
 */
using App.Api;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.Manager;
using App.Scene.Argument;
using App.Scene.Common;
using App.View;
using App.View.Control;
using App.View.Setting;
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using StagePreparationScene = App.Scene.Main.StagePreparationScene;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace App.Scene.Main
{
    internal sealed class StagePreparationScenePhoton : Photon.PunBehaviour
    {
        /// <summary>
        /// Set only by DisconnectPhoton. The next disconnect callback passes it to the scene and
        /// then resets it, so the scene receives true only for a disconnect started here.
        /// </summary>
        private bool intentionalDisconnect;
        /// <summary>
        /// When set, the next OnDisconnectedFromPhoton clears it and returns without notifying the
        /// scene.
        /// </summary>
        private bool quietDisconnect;

        /// <summary>
        /// One-shot continuation for the next OnJoinedLobby. It is cleared before it runs, so a
        /// later lobby join with no new CustomJoinLobby call runs nothing.
        /// </summary>
        private Action _onJoinedLobby;

        /// <summary>
        /// Kept so each ConnectPhoton call can stop the previous reachability watcher before
        /// starting a new one.
        /// </summary>
        private Coroutine networkCheckCoroutine;

        private StagePreparationScene _scene;
        /// <summary>
        /// Looks up the sibling scene component on first use and caches it.
        /// </summary>
        private StagePreparationScene Scene
        {
            get
            {
                if (_scene == null)
                {
                    _scene = GetComponent<StagePreparationScene>();
                }
                return _scene;
            }
        }

        /// <summary>
        /// Players in Photon ID order, so every client lists them in the same order; the other two
        /// player queries build on this.
        /// </summary>
        internal PhotonPlayer[] SortedPhotonPlayers
        {
            get { return PhotonNetwork.playerList.OrderBy(x => x.ID).ToArray(); }
        }

        /// <summary>
        /// Players whose published PlayerInfo has IsConfirm set; SetPhotonPlayerData publishes true
        /// when creating a room and false when joining one.
        /// </summary>
        internal PhotonPlayer[] CompletionPhotonPlayers
        {
            get { return SortedPhotonPlayers.Where(x => PlayerInfo.ToObject(x.customProperties).IsConfirm).ToArray(); }
        }

        /// <summary>
        /// Each player's custom properties converted to PlayerInfo, in ID order; this is what
        /// SetPlayerRows and JoinedRoom receive.
        /// </summary>
        internal PlayerInfo[] JoinedPlayerInfos
        {
            get { return SortedPhotonPlayers.Select(x => PlayerInfo.ToObject(x.customProperties)).ToArray(); }
        }

        /// <summary>
        /// Remote call; each receiving client loads the battle scene itself, because ConnectPhoton
        /// turns automaticallySyncScene off.
        /// </summary>
        [PunRPC]
        private void LoadMultiBattleScene(string stageKey)
        {
            Scene.LoadMultiBattleScene(stageKey);
        }

        [PunRPC]
        private void ShowStamp(string Uid, string stampName)
        {
            Debug.Log(string.Format("ShowStamp:{0} Uid:{1}", stampName, Uid));
            Scene.ShowStamp(Uid, stampName);
        }

        /// <summary>
        /// Rebuilds the rows from current player properties when focus returns, so the display
        /// matches the room again.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                Scene.SetPlayerRows(JoinedPlayerInfos);
            }
        }

        private void Start()
        {
            // Needed for PhotonNetwork.LobbyStatistics to be filled, which GetLobbyStatistics
            // reads to choose a lobby.
            PhotonNetwork.EnableLobbyStatistics = true;
        }

        /// <summary>
        /// Checks reachability every 3 seconds and ends once the device reports no network. A
        /// connected client is then disconnected, which leads to OnDisconnectedFromPhoton; an
        /// unconnected one reports to the scene directly with false.
        /// </summary>
        private IEnumerator CheckNetwork()
        {
            while (Application.internetReachability != NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(3f);
            }

            if (PhotonNetwork.connectedAndReady)
            {
                PhotonNetwork.Disconnect();
            }
            else
            {
                Scene.OnDisconnected(false);
            }
        }

        /// <summary>
        /// Restarts the network watcher. If the network is reachable, it connects only from the
        /// PeerCreated or Disconnected state, otherwise it waits on the existing connection, and it
        /// checks every 0.2 s until ready before calling the callback. With no network the callback
        /// is never called.
        /// </summary>
        public IEnumerator ConnectPhoton(Action<bool> connectedCallback)
        {
            if(networkCheckCoroutine != null)
            {
                StopCoroutine(networkCheckCoroutine);
            }
            networkCheckCoroutine = StartCoroutine(CheckNetwork());
            
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // Scene changes come from the LoadMultiBattleScene RPC instead.
                PhotonNetwork.automaticallySyncScene = false;
                if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated || PhotonNetwork.connectionStateDetailed == ClientState.Disconnected)
                {
                    PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID";
                    PhotonNetwork.ConnectUsingSettings("0.5");
                }
                while (!PhotonNetwork.connectedAndReady)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                connectedCallback(PhotonNetwork.connected);
            }
            yield return null;
        }

        /// <summary>
        /// The quiet flag is stored even when nothing is connected. onDisconnect runs right after
        /// Disconnect is requested, before OnDisconnectedFromPhoton arrives, and it is skipped when
        /// the client is not connected and ready.
        /// </summary>
        public void DisconnectPhoton(Action onDisconnect = null, bool quietDisconnect = false)
        {
            this.quietDisconnect = quietDisconnect;
            if (PhotonNetwork.connectedAndReady)
            {
                intentionalDisconnect = true;
                PhotonNetwork.Disconnect();
                if (onDisconnect != null)
                {
                    onDisconnect();
                }
            }
        }

        /// <summary>
        /// When connected, it leaves any current lobby and reads LobbyStatistics after 1.5 s. When
        /// not connected, it connects without auto lobby join and calls itself again from the
        /// connect callback.
        /// </summary>
        private void GetLobbyStatistics(Action<List<TypedLobbyInfo>> onComplete)
        {
            if (PhotonNetwork.connectedAndReady)
            {
                if (PhotonNetwork.insideLobby)
                {
                    PhotonNetwork.LeaveLobby();
                }
                
                this.RunAfterDelay(() => onComplete(PhotonNetwork.LobbyStatistics), 1.5f);
            }
            else
            {
                PhotonNetwork.autoJoinLobby = false;
                StartCoroutine(ConnectPhoton((bool isConnected) => 
                {
                    if (isConnected)
                    {
                        GetLobbyStatistics(onComplete);
                    }
                }));
            }
        }

        /// <summary>
        /// Stores onComplete for OnJoinedLobby, then joins one lobby: the GetSecretLobbyName lobby
        /// when IsRestriction is set, otherwise one chosen from lobby statistics.
        /// </summary>
        public void CustomJoinLobby(Action onComplete, bool isCreateRoom = false, bool defaultLobby = false)
        {
            _onJoinedLobby = onComplete;

            if (MultiPlayController.Instance.IsRestriction)
            {
                PhotonNetwork.autoJoinLobby = false;
                StartCoroutine(ConnectPhoton((bool isConnected) =>
                {
                    if (isConnected)
                    {
                        string lobbyName = MultiPlayController.GetSecretLobbyName();
                        var limitedLobby = new TypedLobby(lobbyName, LobbyType.Default);
                        PhotonNetwork.JoinLobby(limitedLobby);
                    }
                }));
            }
            else
            {
                GetLobbyStatistics((x) =>
                {
                    string joinLobbyName = string.Empty;
                    if(defaultLobby == false)
                    {
                        // Only named lobbies matching "LimitedLobby_" qualify; when creating a
                        // room, lobbies that already hold 100 or more rooms are left out as well.
                        // With defaultLobby set, the name stays as initialised and no lobby is
                        // chosen.
                        var limitedLobbies = x.Where(y => !string.IsNullOrEmpty(y.Name) && (isCreateRoom == false || y.RoomCount < 100) && y.Name.IsMatch("LimitedLobby_"));
                        if (limitedLobbies.IsEmpty())
                        {
                            // No qualifying lobby exists yet, so GetLimitedLobbyName supplies the
                            // name and LastSearchLobbyName stays unchanged.
                            joinLobbyName = MultiPlayController.GetLimitedLobbyName();
                        }
                        else
                        {
                            joinLobbyName = GetJoinLobbyName(limitedLobbies.ToArray());
                            // Remembered so the next search starts after this lobby.
                            MultiPlayController.Instance.LastSearchLobbyName = joinLobbyName;
                        }
                    }

                    var lobby = new TypedLobby(joinLobbyName, LobbyType.Default);
                    PhotonNetwork.JoinLobby(lobby);
                });
            }
        }

        /// <summary>
        /// Takes the lobby after LastSearchLobbyName, or after lastSearchIndex when called again,
        /// and falls back to the first lobby. It accepts that lobby if it has rooms or if no lobby
        /// has any; otherwise it searches again from the next index. Example: with A(0 rooms) and
        /// B(0 rooms), the first candidate is returned at once; with A(0) and B(2), a candidate of
        /// A is passed over and the search moves on.
        /// </summary>
        private string GetJoinLobbyName(TypedLobbyInfo[] lobbies, int lastSearchIndex = -1)
        {
            int currentLobbyIndex = lastSearchIndex;
            TypedLobbyInfo currentLobby = null;

            if (lastSearchIndex == -1)
            {
                currentLobbyIndex = (lobbies as IEnumerable<TypedLobbyInfo>).IndexWhere(y => y.Name == MultiPlayController.Instance.LastSearchLobbyName);
            }

            if (currentLobbyIndex >= 0)
            {
                currentLobby = lobbies.ElementAtOrDefault(currentLobbyIndex.Next());
            }

            if (currentLobby == null)
            {
                currentLobby = lobbies.First();
            }

            if (currentLobby.RoomCount > 0 || lobbies.All(x => x.RoomCount == 0))
            {
                return currentLobby.Name;
            }

            int nextSearchIndex = currentLobbyIndex.Next();
            if (nextSearchIndex > lobbies.Length)
            {
                nextSearchIndex = 0;
            }

            return GetJoinLobbyName(lobbies, nextSearchIndex);
        }

        /// <summary>
        /// Marks the local PlayerInfo as confirmed or not, sets the Photon nickname from cached
        /// header data, and publishes the info as JSON under "PlayerInfo" in the player's custom
        /// properties, which the player queries above read back.
        /// </summary>
        public void SetPhotonPlayerData(bool isConfirm)
        {
            PlayerInfo playerInfo = MultiPlayController.Instance.Player;
            playerInfo.IsConfirm = isConfirm;
            PhotonNetwork.playerName = MonsumCache.DynamicData.header_info.nickname;
            Hashtable playerProp = new Hashtable();
            playerProp.Add("PlayerInfo", JsonUtility.ToJson(playerInfo));
            PhotonNetwork.SetPlayerCustomProperties(playerProp);
        }

        /// <summary>
        /// Connects without auto lobby join and shows the connecting state. It then joins a lobby
        /// picked with isCreateRoom set, which skips crowded lobbies, and from OnJoinedLobby
        /// publishes the player as confirmed and creates the room.
        /// </summary>
        public void CreateRoom(string questName, string stageName, bool defaultLobby = false)
        {
            PhotonNetwork.autoJoinLobby = false;
            LoadingView.Instance.IsConnecting = true;
            StartCoroutine(ConnectPhoton((bool isConnected) =>
            {
                if (isConnected)
                {
                    LoadingView.Instance.IsConnecting = false;

                    Action action = () =>
                    {
                        SetPhotonPlayerData(true);
                        PhotonNetwork.CreateRoom(MultiPlayController.Instance.RoomName, MultiPlayController.Instance.GetRoomOptions(questName, stageName), TypedLobby.Default);
                    };
                    
                    CustomJoinLobby(action, true, defaultLobby);
                }
            }));
        }

        /// <summary>
        /// Inside a lobby the join happens at once; otherwise it connects with auto lobby join and
        /// joins from the connect callback. A joining player is published as not confirmed.
        /// </summary>
        public void JoinRoom(string roomName = null)
        {
            Debug.logger.Log("MultiPlay", "JoinRoom: " + roomName);
            Action joinedAction = new Action(() => 
            {
                SetPhotonPlayerData(false);
                PhotonNetwork.JoinRoom(roomName);
            });

            if (PhotonNetwork.insideLobby)
            {
                joinedAction();
            }
            else
            {
                PhotonNetwork.autoJoinLobby = true;
                LoadingView.Instance.IsConnecting = true;
                StartCoroutine(ConnectPhoton((bool isConnected) =>
                {
                    if (isConnected)
                    {
                        LoadingView.Instance.IsConnecting = false;
                        joinedAction();
                    }
                }));
            }
        }

        public void JoinRandomRoom()
        {
            PhotonNetwork.autoJoinLobby = true;
            StartCoroutine(ConnectPhoton((bool isConnect) => 
            {
                if(isConnect)
                {
                    SetPhotonPlayerData(false);
                    // Matches on JoinRoomProperties and looks only for rooms with 4 max players; a
                    // failure arrives in OnPhotonRandomJoinFailed.
                    PhotonNetwork.JoinRandomRoom(MultiPlayController.Instance.JoinRoomProperties, 4, MatchmakingMode.RandomMatching, TypedLobby.Default, string.Empty, null);
                }
            }));
        }

        /// <summary>
        /// Acts only inside a room. The flag is stored on the controller before
        /// CustomRoomProperties is read and pushed to the room.
        /// </summary>
        public void UpdateRoomProperties(bool isRestriction)
        {
            if (PhotonNetwork.inRoom)
            {
                Room currentRoom = PhotonNetwork.room;
                if (currentRoom == null)
                {
                    return;
                }

                MultiPlayController.Instance.IsRestriction = isRestriction;
                currentRoom.SetCustomProperties(MultiPlayController.Instance.CustomRoomProperties);
            }
        }

        /// <summary>
        /// Requires a current room; visibility and openness always change together.
        /// </summary>
        public void UpdateOpenRoomOptions(bool isOpen)
        {
            PhotonNetwork.room.visible = isOpen;
            PhotonNetwork.room.open = isOpen;
        }

        /// <summary>
        /// The continuation is taken and cleared before it runs, so one it starts that stores a new
        /// continuation is kept for the next lobby join.
        /// </summary>
        public override void OnJoinedLobby()
        {
            Debug.logger.Log("MultiPlay", "OnJoinedLobby: " + PhotonNetwork.lobby.Name);

            if (_onJoinedLobby != null)
            {
                Action onJoinedLobby = _onJoinedLobby;
                _onJoinedLobby = null;
                onJoinedLobby();
            }
        }

        public override void OnJoinedRoom()
        {
            Debug.logger.Log("MultiPlay", "OnJoinedRoom: " + PhotonNetwork.room.name);
            // Gives the scene the players in ID order and whether this client is master.
            Scene.JoinedRoom(JoinedPlayerInfos, PhotonNetwork.isMasterClient);
        }

        public override void OnPhotonJoinRoomFailed(object[] cause)
        {
            Debug.logger.Log("MultiPlay", "OnPhotonJoinRoomFailed");
            Scene.BackFromMessage(LocalizationKey.multi_play_dialog_message_random_join_failed, true);
        }

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            Debug.logger.Log("MultiPlay", "OnPhotonRandomJoinFailed");
            // A failed random join and a failed direct join show the same message.
            Scene.BackFromMessage(LocalizationKey.multi_play_dialog_message_random_join_failed, true);
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer player)
        {
            Scene.SetPlayerRows(JoinedPlayerInfos);

            // Only the host's device vibrates, and only where the hardware supports it.
            if (MultiPlayController.Instance.IsHost && SystemInfo.supportsVibration)
            {
                Handheld.Vibrate();
            }

            // A full room is hidden from listings but stays open.
            if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
            {
                PhotonNetwork.room.visible = false;
            }
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
        {
            Scene.SetPlayerRows(JoinedPlayerInfos);
            // The room becomes visible again only while it is still open, so a room closed through
            // UpdateOpenRoomOptions stays hidden.
            if (PhotonNetwork.room != null && PhotonNetwork.room.open)
            {
                PhotonNetwork.room.visible = true;
            }
        }
        
        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            Scene.SetPlayerRows(JoinedPlayerInfos);
        }

        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            // A new master client means the previous master left, so this client disconnects and
            // the scene shows the host-disconnected message.
            DisconnectPhoton(() =>
            {
                Scene.BackFromMessage(LocalizationKey.multi_play_dialog_message_disconnected_from_host);
            });
        }

        public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
            if (PhotonNetwork.isMasterClient)
            {
                return;
            }
        }

        public override void OnDisconnectedFromPhoton()
        {
            Debug.logger.Log("MultiPlay", "OnDisconnectedFromPhoton");

            // A quiet disconnect uses up its flag and skips the scene.
            if (quietDisconnect)
            {
                quietDisconnect = false;
                return;
            }

            Scene.OnDisconnected(intentionalDisconnect);
            intentionalDisconnect = false;
        }

        public void OnPhotonCreateRoomFailed()
        {
            // Sends the scene back with the create-room failure message.
            Scene.BackFromMessage(LocalizationKey.multi_play_dialog_message_create_room_failed, true);
        }

        public void OnFailedToConnectToPhoton(object parameters)
        {
            // Logs the status and server address, then sends the scene back with the connection
            // failure message.
            Debug.logger.Log("MultiPlay", "OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress);
            Scene.BackFromMessage(LocalizationKey.multi_play_dialog_message_failed_to_connect_to_photon, true);
        }
    }
}
