// Stands in for Photon PUN's PhotonNetwork: one in-process server (lobbies, rooms, this player as master client), callbacks sent on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	public class ServerSettings { public string AppID; }
	public class NetworkingPeer { public string ServerAddress = "localhost"; }

	public static readonly ServerSettings PhotonServerSettings = new ServerSettings();
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static bool autoJoinLobby = true;
	public static bool automaticallySyncScene;
	public static bool EnableLobbyStatistics;
	public static PhotonPlayer player = new PhotonPlayer(true, -1, string.Empty);
	public static TypedLobby lobby { get; private set; }
	public static ClientState connectionStateDetailed { get; private set; }

	private static readonly List<Room> rooms = new List<Room>();
	private static readonly List<Action> pending = new List<Action>();
	private static Room current;
	private static int epoch;
	private static PhotonHandler handler;

	static PhotonNetwork() { lobby = TypedLobby.Default; }

	public static bool connected { get { return connectionStateDetailed != ClientState.PeerCreated && connectionStateDetailed != ClientState.ConnectingToMasterserver; } }
	public static bool connectedAndReady { get { return connectionStateDetailed == ClientState.ConnectedToMaster || insideLobby || inRoom; } }
	public static bool insideLobby { get { return connectionStateDetailed == ClientState.JoinedLobby; } }
	public static bool inRoom { get { return connectionStateDetailed == ClientState.Joined; } }
	public static Room room { get { return inRoom ? current : null; } }
	public static bool isMasterClient { get { return inRoom; } }
	public static bool isNonMasterClientInRoom { get { return inRoom && !isMasterClient; } }
	public static PhotonPlayer masterClient { get { return inRoom ? player : null; } }
	public static PhotonPlayer[] playerList { get { return inRoom ? current.players.ToArray() : new[] { player }; } }
	public static PhotonPlayer[] otherPlayers { get { return inRoom ? current.players.Where(x => x != player).ToArray() : new PhotonPlayer[0]; } }
	public static string playerName { get { return player.name; } set { player.name = value; } }

	public static List<TypedLobbyInfo> LobbyStatistics
	{
		get
		{
			if (!EnableLobbyStatistics) return new List<TypedLobbyInfo>();
			return rooms.GroupBy(x => x.lobbyName).Select(g => new TypedLobbyInfo { Name = g.Key, RoomCount = g.Count(), PlayerCount = g.Sum(x => x.playerCount) }).ToList();
		}
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connectionStateDetailed != ClientState.PeerCreated) return false;
		connectionStateDetailed = ClientState.ConnectingToMasterserver;
		Later(() =>
		{
			connectionStateDetailed = ClientState.ConnectedToMaster;
			if (autoJoinLobby) JoinLobby(lobby);
			else Send("OnConnectedToMaster");
		});
		return true;
	}

	public static void Disconnect()
	{
		if (connectionStateDetailed == ClientState.PeerCreated || connectionStateDetailed == ClientState.Disconnecting) return;
		LeaveCurrentRoom();
		epoch++;
		connectionStateDetailed = ClientState.Disconnecting;
		Later(() =>
		{
			connectionStateDetailed = ClientState.PeerCreated;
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

	public static RoomInfo[] GetRoomList()
	{
		return insideLobby ? rooms.Where(x => x.visible && x.lobbyName == lobby.Name).ToArray() : new RoomInfo[0];
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		roomOptions = roomOptions ?? new RoomOptions();
		string lobbyName = typedLobby != null && typedLobby.Name.Length > 0 ? typedLobby.Name : insideLobby ? lobby.Name : string.Empty;
		string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
		return Join(() =>
		{
			if (rooms.Any(x => x.name == name)) return false;
			var created = new Room { name = name, maxPlayers = roomOptions.MaxPlayers, lobbyName = lobbyName, customProperties = new Hashtable() };
			Merge(created.customProperties, roomOptions.CustomRoomProperties);
			rooms.Add(created);
			Enter(created);
			Send("OnCreatedRoom");
			return true;
		}, "OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist.");
	}

	public static bool JoinRoom(string roomName)
	{
		return Join(() => Enter(rooms.FirstOrDefault(x => x.name == roomName)), "OnPhotonJoinRoomFailed", (short)32758, "Game does not exist");
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		string lobbyName = typedLobby != null && typedLobby.Name.Length > 0 ? typedLobby.Name : insideLobby ? lobby.Name : string.Empty;
		return Join(() => Enter(rooms.FirstOrDefault(x => x.lobbyName == lobbyName && x.visible
			&& (expectedMaxPlayers == 0 || x.maxPlayers == expectedMaxPlayers)
			&& (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(p => object.Equals(x.customProperties[p.Key], p.Value))))),
			"OnPhotonRandomJoinFailed", (short)32760, "No match found");
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		SetProperties(player, customProperties);
	}

	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!inRoom || kickPlayer == null || kickPlayer == player || !current.players.Remove(kickPlayer)) return false;
		Later(() => Send("OnPhotonPlayerDisconnected", kickPlayer));
		return true;
	}

	public static void Destroy(GameObject targetGo)
	{
		UnityEngine.Object.Destroy(targetGo);
	}

	/// <summary>Forgets every room, the connection, the player and the queued callbacks (for tests).</summary>
	public static void Reset()
	{
		epoch++;
		pending.Clear();
		rooms.Clear();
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
		if (inRoom && current.players.Contains(target)) Later(() => Send("OnPhotonPlayerPropertiesChanged", (object)new object[] { target, properties }));
	}

	internal static void SetProperties(Room target, Hashtable properties)
	{
		Merge(target.customProperties, properties);
		if (target == room) Later(() => Send("OnPhotonCustomRoomPropertiesChanged", properties));
	}

	internal static void RunPending()
	{
		Action[] todo = pending.ToArray();
		pending.Clear();
		foreach (Action action in todo) action();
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

	private static bool Join(Func<bool> onServer, string failMessage, short code, string message)
	{
		if (!connectedAndReady || inRoom) return false;
		ClientState before = connectionStateDetailed;
		connectionStateDetailed = ClientState.Joining;
		Later(() =>
		{
			if (onServer()) { Send("OnJoinedRoom"); return; }
			connectionStateDetailed = before;
			Send(failMessage, (object)new object[] { code, message });
		});
		return true;
	}

	private static bool Enter(Room target)
	{
		if (target == null || !target.open || (target.maxPlayers > 0 && target.playerCount >= target.maxPlayers)) return false;
		player.ID = target.nextActorId++;
		target.players.Add(player);
		current = target;
		connectionStateDetailed = ClientState.Joined;
		return true;
	}

	private static void LeaveCurrentRoom()
	{
		if (current == null) return;
		current.players.Remove(player);
		if (current.playerCount == 0) rooms.Remove(current);
		current = null;
		player.ID = -1;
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
