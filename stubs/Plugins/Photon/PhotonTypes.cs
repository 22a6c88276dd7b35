// Stands in for Photon PUN's player, room, lobby and option types and its enums.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
/// <summary>
/// PUN's ClientState has more members than these, such as the states of connecting to a game
/// server; this stub lists only some of them.
/// </summary>
public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Disconnecting, Disconnected }
public enum DisconnectCause { ExceptionOnConnect, TimeoutDisconnect, DisconnectByServer, Exception, InvalidAuthentication }
public enum LobbyType { Default, SqlLobby, AsyncRandomLobby }
public enum MatchmakingMode { FillRoom, SerialMatching, RandomMatching }

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute { }

public class PhotonPlayer
{
	public int ID;
	public string name;
	public readonly bool isLocal;
	public readonly Hashtable customProperties = new Hashtable();

	public PhotonPlayer(bool isLocal, int id, string name) { this.isLocal = isLocal; this.ID = id; this.name = name; }

	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		PhotonNetwork.SetProperties(this, propertiesToSet);
	}

	public override string ToString() { return "#" + this.ID + " '" + this.name + "'"; }
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
	public string Name;
	public LobbyType Type;

	public TypedLobby() { this.Name = string.Empty; }
	public TypedLobby(string name, LobbyType type) { this.Name = name ?? string.Empty; this.Type = type; }
}

public class TypedLobbyInfo : TypedLobby
{
	public int PlayerCount;
	public int RoomCount;
}

/// <summary>
/// Holds only the player limit and the custom properties, while PUN's RoomOptions also carries
/// settings such as whether the room is open and visible.
/// </summary>
public class RoomOptions
{
	public byte MaxPlayers;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
	internal int listedPlayerCount;
	internal bool isOpen = true;
	internal bool isVisible = true;
	public string name { get; internal set; }
	public int maxPlayers { get; internal set; }
	public bool open { get { return this.isOpen; } set { this.isOpen = value; PhotonNetwork.SetFlags(this); } }
	public bool visible { get { return this.isVisible; } set { this.isVisible = value; PhotonNetwork.SetFlags(this); } }
	public Hashtable customProperties { get; internal set; }
	public int playerCount { get { return this is Room ? ((Room)this).players.Count : this.listedPlayerCount; } }
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterId;

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		PhotonNetwork.SetProperties(this, propertiesToSet);
	}
}
