// Stands in for Photon PUN's PhotonNetwork: the client of the relay at the settings' address (lobbies, rooms, players, properties, RPCs), callbacks sent on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	// PUN's self-hosted server settings: the relay is served at http://ServerAddress:ServerPort/photon/ (the game server's stand-in).
	public class ServerSettings { public string AppID; public string ServerAddress = "localhost"; public int ServerPort = 3000; }
	public class NetworkingPeer { public string ServerAddress { get { return PhotonServerSettings.ServerAddress + ":" + PhotonServerSettings.ServerPort; } } }

	public static readonly ServerSettings PhotonServerSettings = new ServerSettings();
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static bool autoJoinLobby = true;
	public static bool automaticallySyncScene;
	public static bool EnableLobbyStatistics;
	public static PhotonPlayer player = new PhotonPlayer(true, -1, string.Empty);
	public static TypedLobby lobby { get; private set; }
	public static ClientState connectionStateDetailed { get; private set; }

	private const byte Joined = 1, Left = 2, PlayerProps = 3, RoomProps = 4, Rpc = 5, Kicked = 6, RoomFlags = 7;
	private static readonly List<Action> pending = new List<Action>();
	private static PhotonRelayPeer peer;
	private static Room current;
	private static int epoch;
	private static PhotonHandler handler;

	static PhotonNetwork() { lobby = TypedLobby.Default; }

	public static bool connected { get { return connectionStateDetailed != ClientState.PeerCreated && connectionStateDetailed != ClientState.ConnectingToMasterserver && connectionStateDetailed != ClientState.Disconnected; } }
	public static bool connectedAndReady { get { return connectionStateDetailed == ClientState.ConnectedToMaster || insideLobby || inRoom; } }
	public static bool insideLobby { get { return connectionStateDetailed == ClientState.JoinedLobby; } }
	public static bool inRoom { get { return connectionStateDetailed == ClientState.Joined; } }
	public static Room room { get { return inRoom ? current : null; } }
	public static bool isMasterClient { get { return inRoom && current.masterId == player.ID; } }
	public static bool isNonMasterClientInRoom { get { return inRoom && !isMasterClient; } }
	public static PhotonPlayer masterClient { get { return inRoom ? current.players.FirstOrDefault(x => x.ID == current.masterId) : null; } }
	public static PhotonPlayer[] playerList { get { return inRoom ? current.players.ToArray() : new[] { player }; } }
	public static PhotonPlayer[] otherPlayers { get { return inRoom ? current.players.Where(x => x != player).ToArray() : new PhotonPlayer[0]; } }
	public static string playerName { get { return player.name; } set { player.name = value; } }

	/// <summary>
	/// Each read asks the relay afresh and waits for its answer, giving an empty list when
	/// statistics are off or no relay answers; PUN instead keeps this list filled from the server's
	/// lobby statistics updates.
	/// </summary>
	public static List<TypedLobbyInfo> LobbyStatistics
	{
		get
		{
			var lobbies = new List<TypedLobbyInfo>();
			BinaryReader r = EnableLobbyStatistics ? Request("stats", w => { }) : null;
			for (int count = r == null ? 0 : r.ReadInt32(); count > 0; count--)
			{
				lobbies.Add(new TypedLobbyInfo { Name = r.ReadString(), RoomCount = r.ReadInt32(), PlayerCount = r.ReadInt32() });
			}
			return lobbies;
		}
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connectionStateDetailed != ClientState.PeerCreated && connectionStateDetailed != ClientState.Disconnected) return false;
		connectionStateDetailed = ClientState.ConnectingToMasterserver;
		Later(() =>
		{
			string url = "http://" + networkingPeer.ServerAddress + "/photon/";
			try
			{
				peer = PhotonRelayPeer.Connect(url, player.name);
			}
			catch (Exception e)
			{
				Debug.LogWarning("Photon: no relay at " + url + ": " + e.Message);
				connectionStateDetailed = ClientState.Disconnected;
				Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			connectionStateDetailed = ClientState.ConnectedToMaster;
			if (autoJoinLobby) JoinLobby(lobby);
			else Send("OnConnectedToMaster");
		});
		return true;
	}

	public static void Disconnect()
	{
		if (connectionStateDetailed == ClientState.PeerCreated || connectionStateDetailed == ClientState.Disconnecting || connectionStateDetailed == ClientState.Disconnected) return;
		bool wasInRoom = inRoom;
		if (peer != null)
		{
			Request("disconnect", w => { });
			peer.Stop();
		}
		peer = null;
		current = null;
		player.ID = -1;
		epoch++;
		connectionStateDetailed = ClientState.Disconnecting;
		Later(() =>
		{
			connectionStateDetailed = ClientState.Disconnected;
			if (wasInRoom) Send("OnLeftRoom");
			Send("OnDisconnectedFromPhoton");
		});
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!connectedAndReady || inRoom) return false;
		lobby = typedLobby ?? TypedLobby.Default;
		Later(() =>
		{
			connectionStateDetailed = ClientState.JoinedLobby;
			Send("OnJoinedLobby");
		});
		return true;
	}

	public static bool LeaveLobby()
	{
		if (!insideLobby) return false;
		connectionStateDetailed = ClientState.ConnectedToMaster;
		Later(() => Send("OnLeftLobby"));
		return true;
	}

	/// <summary>
	/// Asks the relay for the current lobby's rooms at each call and waits for them, empty outside
	/// a lobby; PUN returns its cached list, kept up to date by room-list updates from the server.
	/// </summary>
	public static RoomInfo[] GetRoomList()
	{
		var rooms = new List<RoomInfo>();
		BinaryReader r = insideLobby ? Request("rooms", w => w.Write(lobby.Name)) : null;
		for (int count = r == null ? 0 : r.ReadInt32(); count > 0; count--)
		{
			rooms.Add(ReadRoom(r, new RoomInfo()));
		}
		return rooms.ToArray();
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		roomOptions = roomOptions ?? new RoomOptions();
		string lobbyName = LobbyName(typedLobby);
		string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
		string[] lobbyKeys = roomOptions.CustomRoomPropertiesForLobby ?? new string[0];
		return Join("create", w =>
		{
			w.Write(name);
			w.Write(lobbyName);
			w.Write(roomOptions.MaxPlayers);
			PhotonRelayPeer.WriteProps(w, roomOptions.CustomRoomProperties);
			w.Write(lobbyKeys.Length);
			foreach (string key in lobbyKeys) PhotonRelayPeer.WriteBlob(w, key);
		}, "OnPhotonCreateRoomFailed", "OnCreatedRoom");
	}

	public static bool JoinRoom(string roomName)
	{
		return Join("join", w => w.Write(roomName ?? string.Empty), "OnPhotonJoinRoomFailed", null);
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		// matchingType, sqlLobbyFilter and expectedUsers are ignored here; PUN sends them to the
		// server to pick the fill order, filter rooms in SQL lobbies and reserve slots for the
		// expected users.
		string lobbyName = LobbyName(typedLobby);
		return Join("random", w =>
		{
			w.Write(lobbyName);
			w.Write(expectedMaxPlayers);
			PhotonRelayPeer.WriteProps(w, expectedCustomRoomProperties);
		}, "OnPhotonRandomJoinFailed", null);
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		SetProperties(player, customProperties);
	}

	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient || kickPlayer == null || kickPlayer == player || !current.players.Contains(kickPlayer)) return false;
		Request("kick", w => w.Write(kickPlayer.ID));
		return true;
	}

	/// <summary>
	/// Destroys the object on this client only; PUN's Destroy removes a networked object for every
	/// player in the room.
	/// </summary>
	public static void Destroy(GameObject targetGo)
	{
		UnityEngine.Object.Destroy(targetGo);
	}

	/// <summary>Forgets the connection, the room, the player and the queued callbacks (for tests).</summary>
	public static void Reset()
	{
		epoch++;
		pending.Clear();
		if (peer != null) peer.Stop();
		peer = null;
		current = null;
		player = new PhotonPlayer(true, -1, string.Empty);
		lobby = TypedLobby.Default;
		connectionStateDetailed = ClientState.PeerCreated;
		autoJoinLobby = true;
		automaticallySyncScene = EnableLobbyStatistics = false;
		if (handler != null) UnityEngine.Object.Destroy(handler.gameObject);
		handler = null;
	}

	internal static void SetProperties(PhotonPlayer target, Hashtable properties)
	{
		Merge(target.customProperties, properties);
		if (!inRoom || target != player) return;
		Request("props", w =>
		{
			w.Write(player.name ?? string.Empty);
			PhotonRelayPeer.WriteProps(w, properties);
		});
		Later(() => Send("OnPhotonPlayerPropertiesChanged", (object)new object[] { target, properties }));
	}

	internal static void SetProperties(Room target, Hashtable properties)
	{
		Merge(target.customProperties, properties);
		if (target != room) return;
		Request("roomprops", w => PhotonRelayPeer.WriteProps(w, properties));
		Later(() => Send("OnPhotonCustomRoomPropertiesChanged", properties));
	}

	// The open and visible flags of the room this player is in, set on the relay.
	internal static void SetFlags(RoomInfo target)
	{
		if (target != room) return;
		Request("roomflags", w =>
		{
			w.Write(target.open);
			w.Write(target.visible);
		});
	}

	// An RPC to the others or to the master client, through the relay; buffered ones reach later players too.
	internal static void SendRpc(PhotonView view, string method, PhotonTargets target, object[] args)
	{
		var path = new List<string>();
		// The target is named by its path of transform names from the scene root, where PUN sends
		// the view's ID.
		for (Transform t = view.transform; t != null; t = t.parent) path.Insert(0, t.name);
		Request("rpc", w =>
		{
			w.Write((byte)(target == PhotonTargets.MasterClient ? 1 : 0));
			w.Write(target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer);
			w.Write(string.Join("/", path.ToArray()));
			w.Write(method);
			PhotonRelayPeer.WriteBlob(w, args);
		});
	}

	// The queued callbacks, then what the relay sent (as PUN dispatches its incoming messages each frame).
	internal static void RunPending()
	{
		Action[] todo = pending.ToArray();
		pending.Clear();
		foreach (Action action in todo) action();
		PhotonRelayPeer from = peer;
		if (from == null) return;
		foreach (byte[] e in from.Take())
		{
			if (peer != from) return;
			Handle(new BinaryReader(new MemoryStream(e)));
		}
		if (peer == from && from.Lost)
		{
			Debug.LogWarning("Photon: the relay at " + networkingPeer.ServerAddress + " lost this player.");
			Disconnect();
		}
	}

	private static void Handle(BinaryReader r)
	{
		byte type = r.ReadByte();
		if (type == Kicked)
		{
			Disconnect();
			return;
		}
		if (current == null) return;
		if (type == Joined)
		{
			var joined = new PhotonPlayer(false, r.ReadInt32(), r.ReadString());
			Merge(joined.customProperties, PhotonRelayPeer.ReadProps(r));
			current.players.Add(joined);
			Send("OnPhotonPlayerConnected", joined);
		}
		else if (type == Left)
		{
			int id = r.ReadInt32(), master = r.ReadInt32();
			PhotonPlayer left = current.players.FirstOrDefault(x => x.ID == id);
			if (left == null) return;
			current.players.Remove(left);
			bool switched = master != current.masterId;
			current.masterId = master;
			if (switched) Send("OnMasterClientSwitched", masterClient);
			Send("OnPhotonPlayerDisconnected", left);
		}
		else if (type == PlayerProps)
		{
			int id = r.ReadInt32();
			string name = r.ReadString();
			PhotonPlayer changed = current.players.FirstOrDefault(x => x.ID == id);
			Hashtable properties = PhotonRelayPeer.ReadProps(r);
			if (changed == null) return;
			changed.name = name;
			Merge(changed.customProperties, properties);
			Send("OnPhotonPlayerPropertiesChanged", (object)new object[] { changed, properties });
		}
		else if (type == RoomProps)
		{
			Hashtable properties = PhotonRelayPeer.ReadProps(r);
			Merge(current.customProperties, properties);
			Send("OnPhotonCustomRoomPropertiesChanged", properties);
		}
		else if (type == RoomFlags)
		{
			current.isOpen = r.ReadBoolean();
			current.isVisible = r.ReadBoolean();
		}
		else if (type == Rpc)
		{
			// The sender's ID is read and dropped, so no PhotonMessageInfo reaches the method; PUN
			// passes one to an RPC that takes it as its last parameter.
			r.ReadInt32();
			string path = r.ReadString(), method = r.ReadString();
			var args = (object[])PhotonRelayPeer.ReadBlob(r);
			GameObject target = Find(path);
			if (target == null) Debug.LogWarning("Photon: RPC " + method + " for " + path + ", which is not here.");
			else foreach (UnityEngine.MonoBehaviour behaviour in target.GetComponents<UnityEngine.MonoBehaviour>()) Call(behaviour, method, args, true);
		}
	}

	// The scene object at "root/child/..." (a PhotonView's object, named alike in every player's scene), or null.
	private static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (root.parent != null || root.name != names[0]) continue;
			Transform t = root;
			for (int i = 1; i < names.Length && t != null; i++)
			{
				Transform next = null;
				for (int c = 0; c < t.childCount && next == null; c++) if (t.GetChild(c).name == names[i]) next = t.GetChild(c);
				t = next;
			}
			if (t != null) return t.gameObject;
		}
		return null;
	}

	// Runs the [PunRPC] method (rpc) or the callback of that name on the target, as Unity's SendMessage picks it.
	internal static void Call(UnityEngine.MonoBehaviour target, string method, object[] args, bool rpc)
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = target.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
		{
			MethodInfo withoutArgs = null;
			foreach (MethodInfo m in type.GetMethods(Flags))
			{
				if (m.Name != method || (rpc && m.GetCustomAttributes(typeof(PunRPC), true).Length == 0)) continue;
				object[] fitted = Fit(m.GetParameters(), args);
				if (fitted != null) { Invoke(m, target, fitted); return; }
				if (!rpc && m.GetParameters().Length == 0) withoutArgs = m;
			}
			if (withoutArgs != null) { Invoke(withoutArgs, target, null); return; }
		}
	}

	private static object[] Fit(ParameterInfo[] parameters, object[] args)
	{
		if (args.Length > parameters.Length) return null;
		var fitted = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			Type type = parameters[i].ParameterType;
			if (i >= args.Length)
			{
				if ((parameters[i].Attributes & ParameterAttributes.Optional) == 0) return null;
				fitted[i] = parameters[i].DefaultValue;
			}
			else if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i])) return null;
			else fitted[i] = args[i];
		}
		return fitted;
	}

	private static void Invoke(MethodInfo method, object target, object[] args)
	{
		try { method.Invoke(target, args); }
		catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
	}

	// Creates or joins a room on the relay (with this player's name and properties) on the next frame.
	private static bool Join(string operation, Action<BinaryWriter> fields, string failMessage, string createdMessage)
	{
		if (!connectedAndReady || inRoom) return false;
		ClientState before = connectionStateDetailed;
		connectionStateDetailed = ClientState.Joining;
		Later(() =>
		{
			BinaryReader r = Request(operation, w =>
			{
				w.Write(player.name ?? string.Empty);
				PhotonRelayPeer.WriteProps(w, player.customProperties);
				fields(w);
			});
			if (r == null || !r.ReadBoolean())
			{
				connectionStateDetailed = before;
				Send(failMessage, (object)new object[] { r == null ? (short)-1 : r.ReadInt16(), r == null ? "No relay" : r.ReadString() });
				return;
			}
			current = ReadRoom(r, new Room());
			player.ID = r.ReadInt32();
			current.masterId = r.ReadInt32();
			for (int count = r.ReadInt32(); count > 0; count--)
			{
				int id = r.ReadInt32();
				string name = r.ReadString();
				Hashtable properties = PhotonRelayPeer.ReadProps(r);
				current.players.Add(id == player.ID ? player : new PhotonPlayer(false, id, name));
				Merge(current.players.Last().customProperties, properties);
			}
			connectionStateDetailed = ClientState.Joined;
			if (createdMessage != null) Send(createdMessage);
			Send("OnJoinedRoom");
		});
		return true;
	}

	private static T ReadRoom<T>(BinaryReader r, T target) where T : RoomInfo
	{
		target.name = r.ReadString();
		target.maxPlayers = r.ReadByte();
		target.listedPlayerCount = r.ReadInt32();
		target.isOpen = r.ReadBoolean();
		target.isVisible = r.ReadBoolean();
		target.customProperties = PhotonRelayPeer.ReadProps(r);
		return target;
	}

	// A room goes to the lobby named, else to the lobby this player is in.
	private static string LobbyName(TypedLobby typedLobby)
	{
		return typedLobby != null && typedLobby.Name.Length > 0 ? typedLobby.Name : insideLobby ? lobby.Name : string.Empty;
	}

	// An operation on the relay; null (and the connection lost) if the relay can't be reached.
	private static BinaryReader Request(string operation, Action<BinaryWriter> fields)
	{
		if (peer == null) return null;
		try
		{
			return peer.Request(operation, fields);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Photon: " + operation + " failed at the relay " + networkingPeer.ServerAddress + ": " + e.Message);
			peer.Lost = true;
			return null;
		}
	}

	private static void Merge(Hashtable target, Hashtable properties)
	{
		if (properties == null) return;
		foreach (KeyValuePair<object, object> pair in properties)
		{
			if (pair.Value == null) target.Remove(pair.Key);
			else target[pair.Key] = pair.Value;
		}
	}

	private static void Later(Action action)
	{
		int queuedIn = epoch;
		pending.Add(() => { if (queuedIn == epoch) action(); });
		if (handler == null)
		{
			handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
			UnityEngine.Object.DontDestroyOnLoad(handler.gameObject);
		}
	}

	private static void Send(string method, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour target in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (target != null) Call(target, method, args, false);
		}
	}
}

// Runs the queued Photon callbacks each frame, as PUN's PhotonHandler does.
internal sealed class PhotonHandler : UnityEngine.MonoBehaviour
{
	private void Update()
	{
		PhotonNetwork.RunPending();
	}
}
