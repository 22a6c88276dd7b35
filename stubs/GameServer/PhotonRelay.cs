// Stands in for Photon's cloud: a relay under /photon/ that the players on this machine share (lobbies, rooms, players, properties, RPCs), no game rule.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace Monsum.GameServer
{
    /// <summary>
    /// Each request is a POST of binary fields (BinaryWriter's forms), the peer's id first, and answers binary fields.
    /// Property keys and values and RPC arguments are the client's own encoded blobs; a value blob of one 0 byte is null (a removal).
    /// </summary>
    public sealed class PhotonRelay
    {
        const byte Joined = 1, Left = 2, PlayerProps = 3, RoomProps = 4, Rpc = 5, Kicked = 6, RoomFlags = 7;
        static readonly TimeSpan PeerTimeout = TimeSpan.FromSeconds(10);

        sealed class Peer
        {
            public int Id, Actor;
            public string Name = "";
            public Room Room;
            public Dictionary<string, byte[]> Props = new Dictionary<string, byte[]>();
            public readonly List<byte[]> Events = new List<byte[]>();
            public DateTime Seen = DateTime.UtcNow;
        }

        sealed class Room
        {
            public string Name, Lobby;
            public byte MaxPlayers;
            public bool Open = true, Visible = true;
            public string[] LobbyKeys = new string[0];
            public Dictionary<string, byte[]> Props = new Dictionary<string, byte[]>();
            public readonly List<Peer> Players = new List<Peer>();
            public readonly List<KeyValuePair<int, byte[]>> Buffered = new List<KeyValuePair<int, byte[]>>();
            public int NextActor = 1;
            public int Master { get { return this.Players.Count == 0 ? 0 : this.Players[0].Actor; } }
        }

        readonly object gate = new object();
        readonly Dictionary<int, Peer> peers = new Dictionary<int, Peer>();
        readonly List<Room> rooms = new List<Room>();
        int nextPeer = 1;

        /// <summary>Answers one request under /photon/ (a poll waits up to a second for events).</summary>
        public void Answer(HttpListenerContext context)
        {
            var op = context.Request.Url.AbsolutePath.Substring("/photon/".Length);
            var input = new MemoryStream();
            context.Request.InputStream.CopyTo(input);
            input.Position = 0;
            var output = new MemoryStream();
            int status = 200;
            try
            {
                this.Run(op, new BinaryReader(input), new BinaryWriter(output));
            }
            catch (KeyNotFoundException)
            {
                status = 404; // an unknown or timed-out peer
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                status = 500;
            }
            var bytes = output.ToArray();
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception)
            {
                // the peer went away
            }
        }

        void Run(string op, BinaryReader r, BinaryWriter w)
        {
            lock (this.gate)
            {
                this.DropSilentPeers();
                if (op == "connect")
                {
                    var created = new Peer { Id = this.nextPeer++, Name = r.ReadString() };
                    this.peers[created.Id] = created;
                    w.Write(created.Id);
                    return;
                }
                var peer = this.peers[r.ReadInt32()];
                peer.Seen = DateTime.UtcNow;
                switch (op)
                {
                    case "poll":
                        // Photon pushes events to clients over a live connection. Here a client
                        // must poll, and each poll waits at most one second before answering with
                        // whatever events are queued.
                        for (var until = DateTime.UtcNow.AddSeconds(1); peer.Events.Count == 0 && this.peers.ContainsKey(peer.Id) && DateTime.UtcNow < until; )
                        {
                            Monitor.Wait(this.gate, until - DateTime.UtcNow);
                        }
                        peer.Seen = DateTime.UtcNow;
                        w.Write(peer.Events.Count);
                        foreach (var e in peer.Events)
                        {
                            w.Write(e.Length);
                            w.Write(e);
                        }
                        peer.Events.Clear();
                        break;
                    case "stats":
                        var lobbies = this.rooms.GroupBy(x => x.Lobby).ToList();
                        w.Write(lobbies.Count);
                        foreach (var lobby in lobbies)
                        {
                            w.Write(lobby.Key);
                            w.Write(lobby.Count());
                            w.Write(lobby.Sum(x => x.Players.Count));
                        }
                        break;
                    case "rooms":
                        var name = r.ReadString();
                        var listed = this.rooms.Where(x => x.Lobby == name && x.Visible).ToList();
                        w.Write(listed.Count);
                        foreach (var room in listed)
                        {
                            WriteRoom(w, room);
                            WriteProps(w, room.Props.Where(x => room.LobbyKeys.Contains(x.Key)));
                        }
                        break;
                    case "create":
                        this.Create(peer, r, w);
                        break;
                    case "join":
                        this.ReadPlayer(peer, r);
                        var roomName = r.ReadString();
                        // Here a room that exists but is closed or full still answers 32758 with
                        // "Game does not exist", whereas Photon reports closed and full rooms with
                        // error codes of their own.
                        this.Enter(peer, this.rooms.FirstOrDefault(x => x.Name == roomName), w, 32758, "Game does not exist");
                        break;
                    case "random":
                        this.ReadPlayer(peer, r);
                        string lobbyName = r.ReadString();
                        byte max = r.ReadByte();
                        var expected = ReadProps(r);
                        // Expected properties are compared against all room properties here,
                        // whereas Photon matches only on the properties a room lists for the
                        // lobby.
                        this.Enter(peer, this.rooms.FirstOrDefault(x => x.Lobby == lobbyName && x.Visible && x.Open && (max == 0 || x.MaxPlayers == max)
                            && (x.MaxPlayers == 0 || x.Players.Count < x.MaxPlayers) && expected.All(p => x.Props.ContainsKey(p.Key) && x.Props[p.Key].SequenceEqual(p.Value))),
                            w, 32760, "No match found");
                        break;
                    case "leave":
                        this.Leave(peer);
                        break;
                    case "disconnect":
                        this.Leave(peer);
                        this.peers.Remove(peer.Id);
                        break;
                    case "props":
                        var set = this.ReadPlayer(peer, r);
                        this.ToOthers(peer, Event(PlayerProps, x => { x.Write(peer.Actor); x.Write(peer.Name); WriteProps(x, set); }));
                        break;
                    case "roomprops":
                        var changed = ReadProps(r);
                        Merge(peer.Room.Props, changed);
                        this.ToOthers(peer, Event(RoomProps, x => WriteProps(x, changed)));
                        break;
                    case "roomflags":
                        peer.Room.Open = r.ReadBoolean();
                        peer.Room.Visible = r.ReadBoolean();
                        this.ToOthers(peer, Event(RoomFlags, x => { x.Write(peer.Room.Open); x.Write(peer.Room.Visible); }));
                        break;
                    case "rpc":
                        this.Relay(peer, r);
                        break;
                    case "kick":
                        int actor = r.ReadInt32();
                        var kicked = peer.Room == null || peer.Room.Master != peer.Actor ? null : peer.Room.Players.FirstOrDefault(x => x.Actor == actor && x != peer);
                        if (kicked != null)
                        {
                            this.Leave(kicked);
                            this.Send(kicked, new[] { Kicked });
                        }
                        break;
                    default:
                        throw new InvalidOperationException("No relay operation " + op + ".");
                }
            }
        }

        void Create(Peer peer, BinaryReader r, BinaryWriter w)
        {
            this.ReadPlayer(peer, r);
            var room = new Room { Name = r.ReadString(), Lobby = r.ReadString(), MaxPlayers = r.ReadByte(), Props = ReadProps(r) };
            room.LobbyKeys = Enumerable.Range(0, r.ReadInt32()).Select(x => Convert.ToBase64String(r.ReadBytes(r.ReadInt32()))).ToArray();
            if (this.rooms.Any(x => x.Name == room.Name))
            {
                w.Write(false);
                w.Write((short)32766);
                w.Write("A game with the specified id already exist.");
                return;
            }
            this.rooms.Add(room);
            this.Enter(peer, room, w, 0, null);
        }

        // Puts the peer in the room and answers the room as its new player sees it, or the failure's code and message.
        void Enter(Peer peer, Room room, BinaryWriter w, short code, string message)
        {
            this.Leave(peer);
            if (room == null || !room.Open || (room.MaxPlayers > 0 && room.Players.Count >= room.MaxPlayers))
            {
                w.Write(false);
                w.Write(code);
                w.Write(message);
                return;
            }
            peer.Actor = room.NextActor++;
            peer.Room = room;
            this.ToOthers(peer, Event(Joined, x => { x.Write(peer.Actor); x.Write(peer.Name); WriteProps(x, peer.Props); }));
            room.Players.Add(peer);
            w.Write(true);
            WriteRoom(w, room);
            WriteProps(w, room.Props);
            w.Write(peer.Actor);
            w.Write(room.Master);
            w.Write(room.Players.Count);
            foreach (var player in room.Players)
            {
                w.Write(player.Actor);
                w.Write(player.Name);
                WriteProps(w, player.Props);
            }
            foreach (var rpc in room.Buffered)
            {
                this.Send(peer, rpc.Value);
            }
        }

        void Leave(Peer peer)
        {
            var room = peer.Room;
            if (room == null)
            {
                return;
            }
            room.Players.Remove(peer);
            room.Buffered.RemoveAll(x => x.Key == peer.Actor);
            peer.Room = null;
            if (room.Players.Count == 0)
            {
                this.rooms.Remove(room);
                return;
            }
            foreach (var other in room.Players)
            {
                this.Send(other, Event(Left, x => { x.Write(peer.Actor); x.Write(room.Master); }));
            }
        }

        // An RPC to the others (0) or to the master client (1), kept for later players when buffered.
        void Relay(Peer peer, BinaryReader r)
        {
            byte target = r.ReadByte();
            bool buffered = r.ReadBoolean();
            string path = r.ReadString(), method = r.ReadString();
            var args = r.ReadBytes(r.ReadInt32());
            var rpc = Event(Rpc, x => { x.Write(peer.Actor); x.Write(path); x.Write(method); x.Write(args.Length); x.Write(args); });
            if (peer.Room == null)
            {
                return;
            }
            if (target == 1)
            {
                this.Send(peer.Room.Players[0], rpc);
                return;
            }
            if (buffered)
            {
                peer.Room.Buffered.Add(new KeyValuePair<int, byte[]>(peer.Actor, rpc));
            }
            this.ToOthers(peer, rpc);
        }

        // The player's name and the properties it sets (before a join: all it has).
        Dictionary<string, byte[]> ReadPlayer(Peer peer, BinaryReader r)
        {
            peer.Name = r.ReadString();
            var set = ReadProps(r);
            Merge(peer.Props, set);
            return set;
        }

        void ToOthers(Peer peer, byte[] e)
        {
            if (peer.Room != null)
            {
                foreach (var other in peer.Room.Players.Where(x => x != peer))
                {
                    this.Send(other, e);
                }
            }
        }

        void Send(Peer peer, byte[] e)
        {
            peer.Events.Add(e);
            Monitor.PulseAll(this.gate);
        }

        // A player whose program stopped polling has left: the others see it leave.
        void DropSilentPeers()
        {
            foreach (var peer in this.peers.Values.Where(x => DateTime.UtcNow - x.Seen > PeerTimeout).ToList())
            {
                this.Leave(peer);
                this.peers.Remove(peer.Id);
                Monitor.PulseAll(this.gate);
            }
        }

        static void WriteRoom(BinaryWriter w, Room room)
        {
            w.Write(room.Name);
            w.Write(room.MaxPlayers);
            w.Write(room.Players.Count);
            w.Write(room.Open);
            w.Write(room.Visible);
        }

        static Dictionary<string, byte[]> ReadProps(BinaryReader r)
        {
            var props = new Dictionary<string, byte[]>();
            for (int i = r.ReadInt32(); i > 0; i--)
            {
                var key = Convert.ToBase64String(r.ReadBytes(r.ReadInt32()));
                props[key] = r.ReadBytes(r.ReadInt32());
            }
            return props;
        }

        static void WriteProps(BinaryWriter w, IEnumerable<KeyValuePair<string, byte[]>> props)
        {
            var list = props.ToList();
            w.Write(list.Count);
            foreach (var pair in list)
            {
                var key = Convert.FromBase64String(pair.Key);
                w.Write(key.Length);
                w.Write(key);
                w.Write(pair.Value.Length);
                w.Write(pair.Value);
            }
        }

        static void Merge(Dictionary<string, byte[]> target, Dictionary<string, byte[]> changed)
        {
            foreach (var pair in changed)
            {
                if (pair.Value.Length == 1 && pair.Value[0] == 0)
                {
                    target.Remove(pair.Key);
                }
                else
                {
                    target[pair.Key] = pair.Value;
                }
            }
        }

        static byte[] Event(byte type, Action<BinaryWriter> fields)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(type);
            fields(w);
            w.Flush();
            return stream.ToArray();
        }
    }
}
