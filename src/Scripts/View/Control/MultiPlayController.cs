/*
 * Holds the multiplayer session state in a lazily created singleton: room name, secret code,
 * LineKey, host or guest role, selected deck and battle players. It builds the Photon room options
 * and property tables used to create and join rooms, choosing between LineKey and secret code. It
 * also embeds a JSON MultiRoomInfo built from the cached profile and deck. For invites,
 * ShowOpenLineConfirmPopup sets LineKey from RoomName, OpenLine sends the message, and
 * SetLineMultiPlayParams reads the key and search number back to choose host or guest. Setting
 * ActiveSceneView disconnects Photon outside the listed scenes.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Localize;
using App.Manager;
using App.Util;
using App.View.Common;
using App.View.Window;
using ExitGames.Client.Photon;
using UnityEngine;

namespace App.View.Control
{
	internal class MultiPlayController
	{
		internal static class Define
		{
			internal const int MaxPlayers = 4;
			internal const int MaxLobbyRoom = 100;
			internal const int MaxDisplayRoom = 10;

			internal const string SecretLobbyNamePrefix = "SecretLobby_";
			internal const string LimitedLobbyNamePrefix = "LimitedLobby_";

			/// <summary>
			/// Scene views, matched by GameObject name, that keep the Photon connection; setting
			/// any other view as active disconnects.
			/// </summary>
			internal static readonly string[] ConnectonKeepSceneViewNames = new[]
				{
					"CharacterDetailSceneView",
					"CharacterDetailCardSceneView",
					"StagePreparationMultiRoomSelectSceneView",
					"StagePreparationMultiRoomSceneView",
					"BattleSceneView"
				};
		}
		private static MultiPlayController _instance;

		private string _roomName;
		private string _secretCode;

		private const int UnselectedDeckId = -1;

		private const string MultiUrl = "http://game.example/multi/";
		private const string ProductUrl = "http://game.example/store.html";

		internal static MultiPlayController Instance
		{
			get
			{
				// Created on first access and reused for every later access.
				if (_instance == null)
					_instance = new MultiPlayController();

				return _instance;
			}
		}

		internal PhotonPlayer[] BattlePhotonPlayers{ get; set; }

		internal PlayerInfo[] BattlePlayerInfos
		{
			get
			{
				// Decodes each Photon player's "PlayerInfo" custom property and keeps only
				// confirmed players; BattlePhotonPlayers must be set, since Reset clears it to
				// null.
				return
					BattlePhotonPlayers
						.Select(x => PlayerInfo.ToObject(x.customProperties))
						.Where(x => x.IsConfirm)
						.ToArray();
			}
		}

		internal MonsumSceneViewBase ActiveSceneView
		{
			set
			{
				// A null view is ignored and leaves the connection unchanged.
				if (value == null)
					return;

				// 接続待機画面には継続する
				if (Define.ConnectonKeepSceneViewNames.All(x => x != value.name) && PhotonNetwork .connected)
				{
					PhotonNetwork.Disconnect();
				}
			}
		}

		internal BattlePlayMode BattlePlayMode{ get; set; }

		internal MultiType MultiType {get;set;}

		internal string RoomName
		{
			get
			{
				// An empty name is replaced by a new GUID in "N" form (32 hex digits), so after
				// Reset the next read makes a fresh room name.
				if (string.IsNullOrEmpty(_roomName))
					_roomName = GenerateUniqueRoomName();

				return _roomName;
			}
			set
			{
				_roomName = value;
			}
		}

		internal string LineKey {get;set;}

		internal string SecretCode
		{
			get
			{
				return _secretCode;
			}
			// Surrounding whitespace is trimmed, so " 1234 " is stored as "1234"; the value must
			// be non-null.
			set
			{
				// 余計な空白を削除して保存しておく
				_secretCode = value.Trim();
			}
		}

		internal bool IsRestriction {get;set;}

		internal int SelectedDeckId {get;set;}

		internal DeckInfo SelectedDeckInfo
		{
			get
			{
				if (IsDeckSelected)
				{
					// Returns null when the selected id is no longer among the cached decks.
					return MonsumCache.DynamicData.deck_infos.FirstOrDefault(x => x.id == SelectedDeckId);
				}

				return null;
			}
		}

		internal bool IsHost
		{
			get
			{
				return MultiType == MultiType.Host;
			}
		}

		internal bool IsMultiBattle
		{
			get
			{
				return BattlePlayMode == BattlePlayMode.Multi;
			}
		}

		internal PlayerInfo Player
		{
			get
			{
				// Built fresh from the cache on every read; UserCharacterInfos stays null when no
				// deck is found.
				var info = new PlayerInfo
				{
				    Uid = MonsumCache.Uid,
				    Comment = MonsumCache.DynamicData.header_info.comment,
				    UserName = MonsumCache.DynamicData.header_info.nickname,
				    DeckId = SelectedDeckId,
				};

				if (SelectedDeckInfo != null)
				{
					info.UserCharacterInfos = SelectedDeckInfo.UserCharacterInfos;
				}

				return info;
			}
		}

		internal string LastSearchLobbyName{ get; set; }

		internal bool IsDeckSelected
		{
			get
			{
				return SelectedDeckId != UnselectedDeckId;
			}
		}

		internal static string GetLimitedLobbyName()
		{
			return Define.LimitedLobbyNamePrefix + DateTimeUtil.UnixNow;
		}

		internal static string GetSecretLobbyName()
		{
			return Define.SecretLobbyNamePrefix + Instance.SecretCode;
		}

		internal RoomOptions GetRoomOptions(string questName, string stageName)
		{
			var roomOptions = new RoomOptions();
			roomOptions.MaxPlayers = Define.MaxPlayers;
			// These three keys are published to the lobby, so room listings carry the secret code,
			// LineKey and room summary.
			roomOptions.CustomRoomPropertiesForLobby = new[] { "SecretCode", "LineKey", "RoomInfo" };
			Debug.logger.Log("MultiPlay", "Player: " + Player.UserCharacterInfos);

			// First() needs a selected deck with at least one character; with no deck,
			// UserCharacterInfos is null.
			var roomInfo = JsonUtility.ToJson(
				new MultiRoomInfo
				{
					UserName = Player.UserName,
					Comment = Player.Comment,
					Rank = MonsumCache.DynamicData.header_info.rank,
					UserCharacter = Player.UserCharacterInfos.First(),
					QuestName = questName,
					StageName = stageName
				});

			// CustomRoomProperties returns a new table on each read, so adding RoomInfo here
			// changes no other caller's table.
			var customProperties = CustomRoomProperties;
			customProperties.Add("RoomInfo", roomInfo);
			roomOptions.CustomRoomProperties = customProperties;

			return roomOptions;
		}

		internal ExitGames.Client.Photon.Hashtable CustomRoomProperties
		{
			get
			{
				var customProperties = new ExitGames.Client.Photon.Hashtable();
				// Without LineKey, the code is stored only for restricted rooms and is otherwise
				// an empty string; with LineKey, only LineKey is stored.
				if (string.IsNullOrEmpty(LineKey))
				{
					customProperties.Add("SecretCode", IsRestriction ? SecretCode : string.Empty);
				}
				else
				{
					customProperties.Add("LineKey", LineKey);
				}

				return customProperties;
			}
		}

		internal ExitGames.Client.Photon.Hashtable JoinRoomProperties
		{
			get
			{
				var joinRoomProperties = new ExitGames.Client.Photon.Hashtable();
				// Uses the same key choice as CustomRoomProperties, but always sends SecretCode
				// whatever IsRestriction is.
				if (string.IsNullOrEmpty(LineKey))
				{
					joinRoomProperties.Add("SecretCode", SecretCode);
				}
				else
				{
					joinRoomProperties.Add("LineKey", LineKey);
				}

				return joinRoomProperties;
			}
		}

		internal void ShowOpenLineConfirmPopup(Action callback)
		{
			var manager = PopupManager.Instance;

			manager.ShowConfirm(
				LocalizationKey.multi_play_line_check_main_title,
				LocalizationKey.multi_play_line_check_description,
				new PopupButtonInfo
					{
						TitleKey = LocalizationKey.btn_open_line,
						OnClick = () =>
					{
						// LineKey is assigned only after the popup has closed; it reuses RoomName,
						// so the invite key and the room name match.
						PopupManager.Instance.Close(() =>
						{
							LineKey = RoomName;
							callback.Invoke();
						});
					}
				},
				new PopupButtonInfo
				{
					ButtonBgType = PopupButtonBgType.BtnClose,
					TitleKey = LocalizationKey.btn_close,
					OnClick = () => { PopupManager.Instance.Close(null); }
				});
		}

		internal void OpenLine(string questName, string stageName, string stageKey)
		{
			// Does nothing until a LineKey has been set.
			if (string.IsNullOrEmpty(LineKey))
				return;

			// With LineKey "abc" and search number 42, the link is MultiUrl followed by
			// "?lk=abc&sn=42".
			var url = string.Format("{0}?lk={1}&sn={2}", MultiUrl, LineKey, MonsumCache.UserData.search_number);
			var message = MonsumLocalization.GetWithFormat(
				LocalizationKey.multi_play_line_message,
				questName,
				stageName,
				url,
				ProductUrl);

			MonsumCache.MultiPlayStageKey = stageKey;

			LineUtil.SendMessage(message);
		}

		internal void SetLineMultiPlayParams(UrlSchemeManager manager)
		{
			// Using the key as the room name points both users at the same room; a matching search
			// number means this user sent the invite, so it becomes host.
			LineKey = manager.Params["lk"];
			RoomName = LineKey;

			if (manager.Params["sn"] == MonsumCache.UserData.search_number.ToString())
			{
				MultiType = MultiType.Host;
			}
			else
			{
				MultiType = MultiType.Guest;
			}
		}

		internal void LoadSecretCode()
		{
			SecretCode = MonsumCache.MultiPlaySecretCode;
		}

		internal void SaveSecretCode()
		{
			MonsumCache.MultiPlaySecretCode = SecretCode;
		}

		/// <summary>
		/// Clears per-session fields only; SecretCode, MultiType and BattlePlayMode keep their
		/// values.
		/// </summary>
		internal void Reset()
		{
			LineKey = string.Empty;
			RoomName = string.Empty;
			SelectedDeckId = UnselectedDeckId;
			BattlePhotonPlayers = null;
		}

		private string GenerateUniqueRoomName()
		{
			return System.Guid.NewGuid().ToString("N");
		}
	}
}
