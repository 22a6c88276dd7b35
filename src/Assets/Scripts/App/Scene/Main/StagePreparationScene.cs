/*
 * Runs the screen flow between choosing a quest stage and starting a battle, in both single-player
 * and multiplayer modes. For single play the user picks a support user, then a party, and the
 * scene loads the battle with the stage key, deck id and support code. For multiplayer it drives a
 * lobby room list and a room view through the StagePreparationScenePhoton component, which calls
 * back into JoinedRoom, SetPlayerRows, OnDisconnected, BackFromMessage and LoadMultiBattleScene.
 * The fields selectedDeckId and selectedSupportUser carry the user's choices from one pushed scene
 * view to the next. A countdown started in PrepareAsync sends the user back to quest selection
 * with a popup when the quest's remaining time runs out.
 */
namespace App.Scene.Main
{
	using App.Api.Base;
	using App.Api.DomainModel;
	using App.Api.Friendships;
	using App.Api.Quest;
	using App.Api.Stages;
	using App.Common;
	using App.Data.Cache;
	using App.Define;
	using App.Localize;
	using App.Manager;
	using App.Scene.Argument;
	using App.Scene.Common;
	using App.Util;
	using App.View;
	using App.View.Character.Box;
	using App.View.Character.Detail;
	using App.View.Character.EditDeck;
	using App.View.Common;
	using App.View.Control;
	using App.View.StagePreparation;
	using App.View.Tutorial;
	using App.View.Window;
	using System;
	using System.Linq;
	using UniRx;
	using UnityEngine;

	internal sealed class StagePreparationScene : MonsumSceneBase
	{
		/// <summary>
		/// Null until InitStagePreparationMultiRoomSceneView assigns it; after that it forwards a
		/// uid and stamp name to the room view's ShowStamp.
		/// </summary>
		public Action<string, string> ShowStamp
		{
			get;
			set;
		}

		private StagePreparationScenePhoton _scenePhoton;
		/// <summary>
		/// Looks up StagePreparationScenePhoton on this GameObject on first use and caches it in
		/// _scenePhoton.
		/// </summary>
		private StagePreparationScenePhoton ScenePhoton
		{
			get
			{
				if (this._scenePhoton == null)
				{
					this._scenePhoton = this.GetComponent<StagePreparationScenePhoton>();
				}
				return this._scenePhoton;
			}
		}

		/// <summary>
		/// Scene-level quest timer; its tick callback is empty, so only its end callback matters.
		/// </summary>
		private CountDownTimer remainTimeCountDownTimer = new CountDownTimer();

		/// <summary>
		/// Null until a party icon is clicked; then it is the deck id handed to the edit-deck view
		/// and to SetDeckInfo.
		/// </summary>
		private int? selectedDeckId;
		/// <summary>
		/// Set when a support user row is clicked, and read when the preparation view is built and
		/// when its support icon is clicked.
		/// </summary>
		private SupportUserInfo selectedSupportUser;

		/// <summary>
		/// Cached world position of the top support-user row for the tutorial finger icon;
		/// Vector3.zero means it has not been captured yet.
		/// </summary>
		private Vector3 rowViewPosition = Vector3.zero;

		private StagePreparationSceneArgument PreparationArgument
		{
			get
			{
				return (StagePreparationSceneArgument)this.Argument;
			}
		}

		protected override SceneTypes GetSceneType()
		{
			return SceneTypes.StagePreparationScene;
		}

		/// <summary>
		/// Single play always starts at support user selection; multiplayer picks its start view in
		/// GetMultiPlayFirstSceneViewType.
		/// </summary>
		protected override SceneViewTypes GetFirstSceneViewType()
		{
			if (MultiPlayController.Instance.IsMultiBattle)
			{
				return this.GetMultiPlayFirstSceneViewType();
			}
			return SceneViewTypes.SupportUserSelectSceneView;
		}

		/// <summary>
		/// A LINE invite opens the room view directly, a host starts at party preparation, and a
		/// guest starts at the room list.
		/// </summary>
		private SceneViewTypes GetMultiPlayFirstSceneViewType()
		{
			if (this.PreparationArgument != null && this.PreparationArgument.IsLineInvite)
			{
				return SceneViewTypes.StagePreparationMultiRoomSceneView;
			}
			else if (MultiPlayController.Instance.IsHost)
			{
				return SceneViewTypes.StagePreparationSceneView;
			}
			else
			{
				return SceneViewTypes.StagePreparationMultiRoomSelectSceneView;
			}
		}

		/// <summary>
		/// When support users are already cached or a multi battle is active, completion runs at
		/// once and the quest countdown below is not started.
		/// </summary>
		protected override void PrepareAsync(Action completion)
		{
			if (MonsumCache.CacheSupportUsers != null || MultiPlayController.Instance.IsMultiBattle)
			{
				completion.Invoke();
				return;
			}
			this.StartApiRequestAsync(new SupportUsersGetParam(), delegate (bool isSuccess, ResponseBase response)
			{
				// On success the list is cached in MonsumCache so later visits skip this request;
				// on failure the scene goes back, but completion is still invoked.
				if (isSuccess == true)
				{
					MonsumCache.CacheSupportUsers = ((SupportUsersResponse)response).support_users;
					completion();
				}
				else
				{
					this.Back(true);
					completion();
				}
			}, null, true, false, true);

			// The end time is DataGetTime plus the quest's time_left; for example 1000 and 60 give
			// 1060, which DateTimeUtil.CreateDateTime converts. The countdown starts right after
			// the request is issued, not after it completes.
			long baseTime = this.PreparationArgument.DataGetTime + this.PreparationArgument.QuestState.time_left;
			this.remainTimeCountDownTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(baseTime), (ticks) => { }, () =>
			{
				PopupManager.Instance.Show(LocalizationKey.quest_login_bonus_error_end, LocalizationKey.quest_login_bonus_error_end_detail,
					new PopupButtonInfo
					{
						TitleKey = LocalizationKey.btn_ok,
						OnClick = () =>
						{
							PopupManager.Instance.Close(() =>
							{
								this.PopToScene(SceneTypes.MainScene, true, LoadingView.LoadingTypes.Scene, null, SceneViewTypes.QuestSelectSceneView);
							});
						}
					});
			});
		}

		/// <summary>
		/// Wires up each scene view when it wakes, dispatching on its runtime type; a view type not
		/// listed gets no setup here.
		/// </summary>
		protected override void OnAwakeSceneView(MonsumSceneViewBase sceneView)
		{
			if (sceneView is SupportUserSelectSceneView)
			{
				this.InitSupportUserSelectSceneView((SupportUserSelectSceneView)sceneView);
			}
			else if (sceneView is StagePreparationSceneView)
			{
				this.InitStagePreparationSceneView((StagePreparationSceneView)sceneView);
			}
			else if (sceneView is EditDeckSceneView)
			{
				this.InitEditDeckSceneView((EditDeckSceneView)sceneView, this.selectedDeckId);
			}
			else if (sceneView is CharacterDetailSceneView)
			{
				this.InitCharacterDetailSceneView((CharacterDetailSceneView)sceneView);
			}
			else if (sceneView is CharacterBoxSceneView)
			{
				this.InitCharacterBoxSceneView((CharacterBoxSceneView)sceneView);
			}
			else if (sceneView is StagePreparationMultiRoomSelectSceneView)
			{
				this.InitStagePreparationMultiRoomSelectSceneView((StagePreparationMultiRoomSelectSceneView)sceneView);
			}
			else if (sceneView is StagePreparationMultiRoomSceneView)
			{
				this.InitStagePreparationMultiRoomSceneView((StagePreparationMultiRoomSceneView)sceneView);
			}
		}

		protected override void BeforeFadeInSceneView()
		{
			// Refreshes DeckInfos from the cache only after a deck has been picked, so edits made
			// in the edit-deck view show on return.
			if (this.ActiveSceneView is StagePreparationSceneView)
			{
				if (this.selectedDeckId != null)
				{
					var sceneView = (StagePreparationSceneView)this.ActiveSceneView;
					sceneView.DeckInfos = MonsumCache.DynamicData.deck_infos;
				}
			}
		}

		protected override void AfterFadeInSceneView()
		{
			// The tutorial hint is shown only when the first stage is not yet cleared, the
			// tutorial is completed, the stage key is "quest_normal_10001_1" (or there is no
			// argument) and no multi battle is running.
			if (MonsumCache.IsFirstStageClear == true ||
				MonsumCache.IsTutorialCompleted == false ||
				(this.PreparationArgument != null && this.PreparationArgument.StageState.key != "quest_normal_10001_1") ||
				(MultiPlayController.Instance != null && MultiPlayController.Instance.IsMultiBattle == true))
			{
				return;
			}

			if (this.ActiveSceneView is SupportUserSelectSceneView)
			{
				var sceneView = (SupportUserSelectSceneView)this.ActiveSceneView;

				// On the first visit the rows may not exist yet, so the code polls every frame
				// while this view stays active and takes the first non-null top row. AddTo(this)
				// disposes the subscription with this component.
				if (this.rowViewPosition == Vector3.zero)
				{
					Observable.EveryUpdate()
						.TakeWhile(_ => this.ActiveSceneView == sceneView)
						.Select(_ => sceneView.GetTopRowView())
						.Where(topRowView => topRowView != null)
						.Take(1)
						.Subscribe(topRowView =>
						{
							this.rowViewPosition = topRowView.transform.position;
							QuestTutorialView.ShowIcon(this.rowViewPosition, Vector3.zero, FingerDimensions.BottomRight);
						}).AddTo(this);
					return;
				}

				// Later visits reuse the cached row position without polling.
				QuestTutorialView.ShowIcon(this.rowViewPosition, Vector3.zero, FingerDimensions.BottomRight);
			}
			else if (this.ActiveSceneView is StagePreparationSceneView)
			{
				var sceneView = (StagePreparationSceneView)this.ActiveSceneView;
				QuestTutorialView.ShowIcon(sceneView.BtnPreparation.position, Vector3.zero, FingerDimensions.TopRight);
			}
		}

		protected override void BeforeFadeOutSceneView()
		{
			// Hides the tutorial icon before any fade-out, unless the first stage is already
			// cleared.
			if (MonsumCache.IsFirstStageClear == false)
			{
				QuestTutorialView.HideIcon();
			}
		}

		private void InitSupportUserSelectSceneView(SupportUserSelectSceneView sceneView)
		{
			sceneView.SupportUsers = MonsumCache.CacheSupportUsers;

			// Picking a support user stores it and pushes the party preparation view, which reads
			// selectedSupportUser when it wakes.
			sceneView.OnClickRow = (SupportUserInfo supportUser) =>
			{
				this.selectedSupportUser = supportUser;
				this.PushSceneView(SceneViewTypes.StagePreparationSceneView, true, true);
			};

			sceneView.OnClickSupportCharacterIcon = (SupportCharacterInfo supportCharacter) =>
			{
				Action<MonsumSceneViewBase> setInitAction = (v2) =>
				{
					var view = (CharacterDetailSceneView)v2;
					view.SetInit(CharacterDetailSceneViewType.SupportCharacter, null, supportCharacter.CharacterInfo, supportCharacter);
				};

				this.PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, setInitAction);
			};

			// The favorite flag is the current state: true sends a remove request, false sends an
			// add request. completion runs whether or not the request succeeds.
			sceneView.OnClickFavorite = (int friendId, bool favorite, Action completion) =>
			{
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;

				ParamBase param;
				if (favorite)
				{
					param = new RemoveFavoriteParam(friendId);
				}
				else
				{
					param = new AddFavoriteParam(friendId);
				}

				this.StartApiRequestAsync(param, (isSuccess, response) =>
				{
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;

					completion();
				}, null, true, false, true);
			};
		}

		private void InitStagePreparationSceneView(StagePreparationSceneView sceneView)
		{
			// Fills the view from the scene argument and the cached dynamic data; selectedDeckId
			// chooses which deck is shown, or null if none was picked.
			sceneView.SetData(PreparationArgument.QuestState, PreparationArgument.StageState, this.PreparationArgument.DataGetTime);

			var dynamicData = MonsumCache.DynamicData;

			sceneView.SelectedSupportUser = this.selectedSupportUser;

			sceneView.SetDeckInfo(dynamicData.deck_infos, dynamicData.user_character_infos, this.selectedDeckId);

			sceneView.OnPartyCharacterIconClick = (deckId) =>
			{
				// Stores the deck id before pushing, because InitEditDeckSceneView reads
				// selectedDeckId when the edit view wakes.
				this.selectedDeckId = deckId;
				this.PushSceneView(SceneViewTypes.EditDeckSceneView);
			};

			sceneView.OnPartyCharacterIconLongPress = (userCharacterInfo) =>
			{
				Action<MonsumSceneViewBase> setInitAction = (v2) =>
				{
					var view = (CharacterDetailSceneView)v2;
					view.SetInit(CharacterDetailSceneViewType.Box, userCharacterInfo, userCharacterInfo.CharacterInfo, null);
				};

				this.PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, setInitAction);
			};

			sceneView.OnSupportCharacterIconClick = () =>
			{
				Action<MonsumSceneViewBase> setInitAction = (v2) =>
				{
					var view = (CharacterDetailSceneView)v2;
					// Reads selectedSupportUser at click time, not at setup time.
					view.SetInit(CharacterDetailSceneViewType.SupportCharacter, null, this.selectedSupportUser.support_character.CharacterInfo, this.selectedSupportUser.support_character);
				};

				this.PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, setInitAction);
			};

			sceneView.OnSelectSupportClick = () =>
			{
				this.Back(true);
			};

			// Battle start runs three checks in order (stamina for CalculatedCost, at least three
			// party members, a selected support user) and stops at the first failure.
			sceneView.OnClickPreparation = () =>
			{
				if (this.CheckStamina(this.PreparationArgument.CalculatedCost) == false)
				{
					return;
				}

				if (this.PreparationRunCheck(sceneView.DisplayDeckInfo.user_character_info_ids) == false)
				{
					return;
				}

				if (sceneView.SelectedSupportUser == null)
				{
					PopupManager.Instance.Show(LocalizationKey.multi_play_popup_message_preparation_title, LocalizationKey.battle_select_fairy_error_message_pleese_select_european,
						new PopupButtonInfo
						{
							TitleKey = LocalizationKey.btn_ok,
							OnClick = () =>
							{
								PopupManager.Instance.Close();
							}
						});
					return;
				}

				// Stops the view's countdown and stores the stage key and support code in
				// MonsumCache before loading the battle scene.
				sceneView.StopCountDown();

				var stageKey = this.PreparationArgument.StageState.key;

				MonsumCache.StageKey = stageKey;
				MonsumCache.SupportCode = sceneView.SelectedSupportUser.support_code;

				this.LoadBattleScene(stageKey, sceneView.DisplayDeckInfo.id, sceneView.SelectedSupportUser.support_code);
			};

			sceneView.OnQuestTimeEnd = () =>
			{
				// Stops the scene's own countdown, whose end handler shows this same popup and
				// returns to quest selection.
				this.remainTimeCountDownTimer.StopCountDown();

				PopupManager.Instance.Show(LocalizationKey.quest_login_bonus_error_end, LocalizationKey.quest_login_bonus_error_end_detail,
					new PopupButtonInfo
					{
						TitleKey = LocalizationKey.btn_ok,
						OnClick = () =>
						{
							PopupManager.Instance.Close(() =>
							{
								this.PopToScene(SceneTypes.MainScene, true, LoadingView.LoadingTypes.Scene, null, SceneViewTypes.QuestSelectSceneView);
							});
						}
					});
			};

			sceneView.OnClickMulti = () =>
			{
				// The controller is reset and given the deck id before the stamina check, so these
				// values stay set even when the check fails.
				MultiPlayController.Instance.Reset();
				MultiPlayController.Instance.SelectedDeckId = sceneView.DisplayDeckInfo.id;

				if (this.CheckStamina(this.PreparationArgument.CalculatedCost) == false)
				{
					return;
				}

				if (this.PreparationRunCheck(sceneView.DisplayDeckInfo.user_character_info_ids) == true)
				{
					// With no secret code the room is marked unrestricted before the room view is
					// pushed.
					if (String.IsNullOrEmpty(MultiPlayController.Instance.SecretCode) == true)
					{
						MultiPlayController.Instance.IsRestriction = false;
					}

					this.PushSceneView(SceneViewTypes.StagePreparationMultiRoomSceneView);
				}
			};
		}

		/// <summary>
		/// Counts party slots that are not -1 (empty). For example, [5, -1, 8] counts 2, shows the
		/// popup and returns false, while [5, 7, 8] returns true.
		/// </summary>
		private bool PreparationRunCheck(int[] user_character_info_ids)
		{
			if (user_character_info_ids.Count(x => x != -1) < 3)
			{
				PopupManager.Instance.Show(LocalizationKey.multi_play_popup_message_preparation_title, LocalizationKey.multi_play_popup_message_preparation_notice,
					new PopupButtonInfo
					{
						TitleKey = LocalizationKey.btn_ok,
						OnClick = () =>
						{
							PopupManager.Instance.Close();
						}
					});
				return false;
			}

			return true;
		}

		private void InitStagePreparationMultiRoomSelectSceneView(StagePreparationMultiRoomSelectSceneView sceneView)
		{
			// Clears the last searched lobby name each time the room list view wakes.
			MultiPlayController.Instance.LastSearchLobbyName = string.Empty;
			// Reloading rejoins the lobby and reads the room list after a delay; touch input is
			// enabled again only once the list has been assigned.
			sceneView.LoadLobbyList = () =>
			{
				// 表示をリセット
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
				sceneView.ResetRoomRows();

				// 再度ロビーに入室して部屋一覧取得しなおす
				LoadingView.Instance.IsConnecting = true;
				ScenePhoton.CustomJoinLobby(() =>
				{
					LoadingView.Instance.IsConnecting = false;

					// 1.5秒後に、部屋一覧を取得
					this.RunAfterDelay(() =>
					{
						sceneView.RoomInfos = PhotonNetwork.GetRoomList();

						// 操作許可
						TouchEnabled = true;
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
					}, 1.5f);
				}, false, false);

			};

			sceneView.OnClickRoom = (roomId) =>
			{
				// The chosen room name is stored on the controller, and the room view then joins
				// that room as a guest during its setup.
				MultiPlayController.Instance.RoomName = roomId;

				this.PushSceneView(SceneViewTypes.StagePreparationMultiRoomSceneView);
			};

			sceneView.OnClickCharacter = (userCharacterInfo) =>
			{
				Action<MonsumSceneViewBase> setInitAction = (v) =>
				{
					var view = (CharacterDetailSceneView)v;
					view.SetInit(CharacterDetailSceneViewType.Box, userCharacterInfo, userCharacterInfo.CharacterInfo, null);
					view.BtnLockEnabled = false;
				};

				this.PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, setInitAction);
			};

			sceneView.OnClickBack = () =>
			{
				// A LINE-invited user leaves for the main scene; otherwise this handler only
				// clears SpecifiedBackAction and disconnects, with no navigation of its own.
				if (this.PreparationArgument != null && this.PreparationArgument.IsLineInvite == true)
				{
					this.LoadSceneAsync(SceneTypes.MainScene);
				}
				else
				{
					sceneView.SpecifiedBackAction = null;
					this.ScenePhoton.DisconnectPhoton();
				}
			};
		}

		private void InitStagePreparationMultiRoomSceneView(StagePreparationMultiRoomSceneView sceneView)
		{
			// Makes the public ShowStamp delegate forward to this room view.
			this.ShowStamp = (Uid, stampName) => { sceneView.ShowStamp(Uid, stampName); };

			sceneView.OnClickCancel = () =>
			{
				// Cancelling always resets the multiplayer state; a LINE invite then disconnects
				// and loads the main scene.
				MultiPlayController.Instance.Reset();

				if (this.PreparationArgument != null && this.PreparationArgument.IsLineInvite == true)
				{
					this.ScenePhoton.DisconnectPhoton(null, true);

					this.LoadSceneAsync(SceneTypes.MainScene);
				}
				else
				{
					sceneView.SpecifiedBackAction = null;
					this.ScenePhoton.DisconnectPhoton();
				}
			};

			sceneView.OnClickDeckSelect = (deckInfo) =>
			{
				MultiPlayController.Instance.SelectedDeckId = deckInfo.id;

				// Stores the newly chosen deck and pushes the player data out through the Photon
				// component.
				this.ScenePhoton.SetPhotonPlayerData(true);
			};

			sceneView.OnClickGo = () =>
			{
				// Refreshes the rows and closes the room to new joiners while the host confirms.
				// Cancelling, or confirming with only one player, reopens it.
				this.SetPlayerRows(this.ScenePhoton.JoinedPlayerInfos);
				this.ScenePhoton.UpdateOpenRoomOptions(false);

				DialogManager.Instance.ShowConfirm(LocalizationKey.multi_play_popup_message_preparation_confirm,
					() =>
					{
						MultiPlayController.Instance.BattlePhotonPlayers = this.ScenePhoton.CompletionPhotonPlayers;

						// The RPC that starts the battle for every client is sent only when more
						// than one battle player is registered.
						if (MultiPlayController.Instance.BattlePlayerInfos.Length > 1)
						{
							this.ScenePhoton.photonView.RPC("LoadMultiBattleScene", PhotonTargets.All, this.PreparationArgument.StageState.key);
						}
						else
						{
							DialogManager.Instance.Show(LocalizationKey.multi_play_dialog_message_member_missing, () =>
							{
								UnityEngine.Debug.logger.Log("DialogManager", "UpdateOpenRoomOptions: true");
								this.ScenePhoton.UpdateOpenRoomOptions(true);
							});
						}
					}, () =>
					{
						this.ScenePhoton.UpdateOpenRoomOptions(true);
					});
			};

			sceneView.OnClickCharacter = (userCharacterInfo, disableLock) =>
			{
				Action<MonsumSceneViewBase> setInitAction = (v) =>
				{
					var view = (CharacterDetailSceneView)v;
					view.SetUserCharacterInfo(userCharacterInfo, disableLock);
				};

				this.PushSceneView(SceneViewTypes.CharacterDetailSceneView, true, true, setInitAction);
			};

			sceneView.RefreshPlayerRows = () =>
			{
				this.SetPlayerRows(this.ScenePhoton.JoinedPlayerInfos);
			};

			// SetData runs before the host creates the room or the guest joins, so the view holds
			// the Photon component before room callbacks arrive.
			sceneView.SetData(this.ScenePhoton);

			if (MultiPlayController.Instance.IsHost == true)
			{
				this.ScenePhoton.CreateRoom(this.PreparationArgument.QuestState.name, this.PreparationArgument.StageState.name, this.PreparationArgument.IsLineInvite);
			}
			else
			{
				// A guest joins the room name stored by the room list and also gets its deck list;
				// the host's party was already chosen on the preparation view.
				this.ScenePhoton.JoinRoom(MultiPlayController.Instance.RoomName);

				var dynamicData = MonsumCache.DynamicData;
				sceneView.SetDeckInfo(dynamicData.deck_infos, dynamicData.user_character_infos, this.selectedDeckId);
			}
		}

		public void LoadBattleScene(string stageKey, int deckId, string supportCode)
		{
			// Disables URL scheme handling before starting the battle load.
			UrlSchemeManager.Instance.Disable = true;
			this.LoadSceneAsync(SceneTypes.BattleScene, LoadingView.LoadingTypes.BattleStart, false, new BattleSceneArgument
			{
				StageKey = stageKey,
				DeckId = deckId,
				SupportCode = supportCode
			});
		}

		public void LoadMultiBattleScene(string stageKey)
		{
			UrlSchemeManager.Instance.Disable = true;
			var photonController = PhotonController.Get();

			// The host passes each battle player's uid and deck id to the battle scene and sets
			// JoinPhotonPlayers from the confirmed players.
			if (MultiPlayController.Instance.IsHost == true)
			{
				this.LoadSceneAsync(SceneTypes.BattleScene, LoadingView.LoadingTypes.BattleStart, false, new BattleSceneArgument
				{
					StageKey = stageKey,
					MultiPlayUserInfos = MultiPlayController.Instance.BattlePlayerInfos.Select(x => new MultiPlayUserInfo
					{
						uid = x.Uid,
						deck_id = x.DeckId,
					}).ToArray()
				});

				photonController.JoinPhotonPlayers = MultiPlayController.Instance.BattlePhotonPlayers.ToList();
			}
			else
			{
				// A guest loads the battle only while connected and only if it appears in
				// JoinedPlayerInfos as confirmed with its own uid; if it is not listed, it
				// disconnects.
				if (PhotonNetwork.connectedAndReady == false)
				{
					return;
				}

				var joinedPlayer = this.ScenePhoton.JoinedPlayerInfos.FirstOrDefault(x => x.IsConfirm == true && x.Uid == MonsumCache.Uid);

				if (joinedPlayer == null)
				{
					this.ScenePhoton.DisconnectPhoton();
					return;
				}

				this.LoadSceneAsync(SceneTypes.BattleScene, LoadingView.LoadingTypes.BattleStart, false, new BattleSceneArgument
				{
					StageKey = stageKey
				});

				// The guest takes its player list from PhotonNetwork.playerList rather than the
				// host's confirmed list.
				photonController.JoinPhotonPlayers = PhotonNetwork.playerList.ToList();
			}
		}

		public void JoinedRoom(PlayerInfo[] playerInfos, bool isMasterClient)
		{
			// Acts only while the room view is active. The master client gets its player rows
			// shown; other clients first see party selection, and the loading view is cleared when
			// it closes.
			if (this.ActiveSceneView is StagePreparationMultiRoomSceneView)
			{
				var sceneView = (StagePreparationMultiRoomSceneView)this.ActiveSceneView;

				sceneView.IsRoomConnect = true;

				if (isMasterClient == true)
				{
					this.SetPlayerRows(playerInfos);
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				}
				else
				{
					sceneView.ShowPartySelect(() =>
					{
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
					});
				}

				UrlSchemeManager.Instance.Reset();
			}
		}

		public void OnDisconnected(bool intentionalDisconnect)
		{
			// Passes only the intentional flag, so isRoomLoaded keeps its default of false.
			this.MultiPlayViewBackAction(intentionalDisconnect);
		}

		public void SetPlayerRows(PlayerInfo[] playerInfos)
		{
			// Ignored unless the room view is the active view.
			if (this.ActiveSceneView is StagePreparationMultiRoomSceneView)
			{
				var sceneView = (StagePreparationMultiRoomSceneView)this.ActiveSceneView;

				sceneView.SetRows(playerInfos);
			}
		}

		public void BackFromMessage(LocalizationKey localizationKey, bool isBack = true)
		{
			// Waits one second and then takes a single timer value before showing any message;
			// AddTo(this) disposes the timer with this component.
			Observable.Timer(TimeSpan.FromSeconds(1f)).First().Subscribe(_ =>
			{
				// For LINE invites, URL scheme handling is paused while the popup is open. "Search
				// again" turns it back on and replaces or pushes the room view depending on
				// isBack; "close" resets and loads the main scene.
				if (this.PreparationArgument != null && this.PreparationArgument.IsLineInvite == true)
				{
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;

					UrlSchemeManager.Instance.IsRunning = false;

					PopupManager.Instance.ShowConfirm(LocalizationKey.multi_play_dialog_message_disconnected_to_search, LocalizationKey.multi_play_dialog_message_disconnected_to_back_to_room,
						new PopupButtonInfo
						{
							TitleKey = LocalizationKey.btn_search_again,
							OnClick = () =>
							{
								PopupManager.Instance.Close(() =>
								{
									UrlSchemeManager.Instance.IsRunning = true;
									if (isBack == true)
									{
										this.ReplaceSceneView(SceneViewTypes.StagePreparationMultiRoomSceneView);
									}
									else
									{
										this.PushSceneView(SceneViewTypes.StagePreparationMultiRoomSceneView);
									}
								});
							}
						},
						new PopupButtonInfo
						{
							TitleKey = LocalizationKey.btn_close,
							OnClick = () =>
							{
								PopupManager.Instance.Close(() =>
								{
									MultiPlayController.Instance.Reset();
									this.LoadSceneAsync(SceneTypes.MainScene);
								});
							}
						});
				}
				else
				{
					DialogManager.Instance.ShowOK(localizationKey, () =>
					{
						// With isBack, a host leaves for the main scene and a guest goes back as
						// if disconnected on purpose.
						if (isBack == true)
						{
							if (MultiPlayController.Instance.IsHost == true)
							{
								this.LoadSceneAsync(SceneTypes.MainScene);
							}
							else
							{
								this.MultiPlayViewBackAction(true);
							}
						}
					});
				}
			}).AddTo(this);
		}

		/// <summary>
		/// From the room list the scene returns to the main scene. Otherwise a host pops back to
		/// party preparation and a guest pops back to the room list.
		/// </summary>
		private void MultiPlayViewBackAction(bool intentionalDisconnect, bool isRoomLoaded = false)
		{
			if (this.ActiveSceneView is StagePreparationMultiRoomSelectSceneView)
			{
				this.LoadSceneAsync(SceneTypes.MainScene);
			}
			else
			{
				if (MultiPlayController.Instance.IsHost == true)
				{
					Action<MonsumSceneViewBase> recoveredAction = (v) =>
					{
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;

						// The disconnect dialog is shown only when the disconnect was not
						// intentional and Photon is no longer connected and ready, and only after
						// a one-second delay.
						if (intentionalDisconnect == false && PhotonNetwork.connectedAndReady == false)
						{
							// 意図しない切断
							Observable.Timer(TimeSpan.FromSeconds(1f)).First().Subscribe(_ =>
							{
								LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;

								DialogManager.Instance.ShowOK(LocalizationKey.multi_play_dialog_message_disconnected_room);
							}).AddTo(this);
						}
					};

					// 部屋をもとに戻す
					this.PopToSceneView(SceneViewTypes.StagePreparationSceneView, true, recoveredAction);
				}
				else
				{
					Action<MonsumSceneViewBase> recoveredAction = (v) =>
					{
						var selectSceneView = (StagePreparationMultiRoomSelectSceneView)v;

						// Tells the room list whether a room had been loaded; only in that case is
						// the loading view cleared here.
						selectSceneView.IsRoomLoaded = isRoomLoaded;

						// ルームが消滅した場合はローディングを静止するだけで、ダイアログ表示は行わない
						if (isRoomLoaded == true)
						{
							LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
						}
					};

					// ロビー選択画面に戻し、リフレッシュする
					this.PopToSceneView(SceneViewTypes.StagePreparationMultiRoomSelectSceneView, true, recoveredAction);
				}
			}
		}
	}
}
