// Stand-in for Steamworks.NET (the Steam API), enough for two game processes on this machine to meet and play:
// - SteamAPI.Init starts it when the setting WANBA_STEAM_USER_ID gives this process's user id (a number, not 0);
//   WANBA_STEAM_NAME is its persona name (default "Player <id>"). Without a user id Steam is off: calls answer defaults.
// - Lobbies are files in a folder shared by the processes (setting WANBA_STEAM_LOBBY_DIR, default
//   <temp>/wanba-steam): type, slots, owner, members (with their process ids: members whose process is gone are not
//   counted) and lobby data. CreateLobby answers LobbyCreated_t then LobbyEnter_t; JoinLobby answers LobbyEnter_t;
//   RequestLobbyList answers LobbyMatchList_t with the public lobbies that have members. Persona names are published
//   in the same folder (users/<id>) for GetFriendPersonaName. LobbyChatUpdate_t is never raised. Shutdown (and the
//   end of the process) leaves the lobbies this process is in.
// - P2P packets go over UDP on 127.0.0.1 only: user id N listens on port WANBA_STEAM_PORT_BASE (default 27600)
//   + N % 10000. A packet to yourself is delivered at once. Message boundaries are kept (one datagram per packet);
//   reliable packets are numbered, acknowledged and re-sent until acknowledged, and delivered in order. A reliable
//   packet not acknowledged for 10 s raises P2PSessionConnectFail_t. The first packet from a user raises
//   P2PSessionRequest_t (packets are delivered whether or not the session is accepted, as between lobby members).
//   A background thread receives; every handler (Callback, CallResult) runs in SteamAPI.RunCallbacks on the main thread.
// - Friends: no friends, persona state online; overlays only log what they would open. SteamApps.BIsDlcInstalled: not owned.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public static readonly CSteamID Nil = new CSteamID();
        public CSteamID(ulong id) { m_SteamID = id; }
        // Stand-in rule: any non-zero id is valid.
        public bool IsValid() { return m_SteamID != 0; }
        public static explicit operator CSteamID(ulong value) { return new CSteamID(value); }
        public static explicit operator ulong(CSteamID that) { return that.m_SteamID; }
        public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
        public static bool operator !=(CSteamID x, CSteamID y) { return x.m_SteamID != y.m_SteamID; }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID id && id.m_SteamID == m_SteamID; }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public static readonly AppId_t Invalid = new AppId_t(0u);
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0ul);
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public enum EP2PSend { k_EP2PSendUnreliable = 0, k_EP2PSendUnreliableNoDelay = 1, k_EP2PSendReliable = 2, k_EP2PSendReliableWithBuffering = 3 }
    public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2, k_ELobbyTypeInvisible = 3 }
    [Flags] public enum EFriendFlags { k_EFriendFlagNone = 0, k_EFriendFlagImmediate = 0x04, k_EFriendFlagAll = 0xFFFF }
    public enum EPersonaState { k_EPersonaStateOffline = 0, k_EPersonaStateOnline = 1 }
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }
    public enum EP2PSessionError { k_EP2PSessionErrorNone = 0, k_EP2PSessionErrorTimeout = 4 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    /// <summary>
    /// Only the lobby id is given here, unlike Steamworks.NET, where LobbyEnter_t also carries
    /// m_EChatRoomEnterResponse. So a JoinLobby that failed (no such lobby, or full) posts the same
    /// answer as one that succeeded, and only the log line tells them apart.
    /// </summary>
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    /// <summary>
    /// Carries no fields in this stub, unlike Steamworks.NET, where it names the lobby, the user
    /// whose membership changed, the user who made the change and what changed.
    /// </summary>
    public struct LobbyChatUpdate_t { }
    public struct LobbyMatchList_t { public const int k_iCallback = 510; public uint m_nLobbiesMatching; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
    public struct P2PSessionConnectFail_t { public const int k_iCallback = 1203; public CSteamID m_steamIDRemote; public byte m_eP2PSessionError; }

    // A broadcast callback: every registered handler of the type runs when the stand-in posts one.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        public DispatchDelegate Handler { get; private set; }
        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T> { Handler = func };
            SteamAPI.Registered.Add(callback);
            return callback;
        }
        internal static void Post(T param)
        {
            SteamAPI.Post(() => { foreach (var c in SteamAPI.Registered.OfType<Callback<T>>().ToList()) c.Handler?.Invoke(param); });
        }
    }

    // The answer to one API call: the handler runs when the answer to the call it was Set to arrives.
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        public APIDispatchDelegate Handler { get; private set; }
        public SteamAPICall_t Call { get; private set; } = SteamAPICall_t.Invalid;
        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            var result = new CallResult<T> { Handler = func };
            SteamAPI.Registered.Add(result);
            return result;
        }
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) Handler = func;
            Call = hAPICall;
        }
        internal static void Post(SteamAPICall_t call, T param)
        {
            SteamAPI.Post(() =>
            {
                foreach (var r in SteamAPI.Registered.OfType<CallResult<T>>().Where(r => r.Call.m_SteamAPICall == call.m_SteamAPICall).ToList())
                {
                    r.Call = SteamAPICall_t.Invalid;
                    // bIOFailure is always false in this stub, where Steam sets it when the call's
                    // answer could not be fetched. Each matching CallResult is reset to Invalid
                    // before its handler runs, so a handler that calls Set again is kept for the
                    // next answer.
                    r.Handler?.Invoke(param, false);
                }
            });
        }
    }

    public static class SteamAPI
    {
        internal static readonly List<object> Registered = new List<object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static ulong lastCall;
        static bool exitHooked;

        internal static bool Running { get { return Net.Self != 0; } }
        internal static void Post(Action dispatch) { posted.Enqueue(dispatch); }
        internal static SteamAPICall_t NewCall() { return new SteamAPICall_t(++lastCall); }

        public static bool Init()
        {
            ulong self;
            if (!ulong.TryParse(Environment.GetEnvironmentVariable("WANBA_STEAM_USER_ID"), out self) || self == 0) return false;
            try { Net.Start(self); }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Steam stand-in: could not start for user " + self + ": " + e.Message);
                Net.Stop();
                return false;
            }
            Lobbies.PublishName(self, Net.Name);
            if (!exitHooked) AppDomain.CurrentDomain.ProcessExit += (sender, args) => { if (Running) Lobbies.LeaveAll(Net.Self); };
            exitHooked = true;
            UnityEngine.Debug.Log("Steam stand-in: user " + self + " (" + Net.Name + "), UDP 127.0.0.1:" + Net.PortOf(self) + ", lobbies in " + Lobbies.Dir);
            return true;
        }

        public static void RunCallbacks()
        {
            Action dispatch;
            while (posted.TryDequeue(out dispatch)) dispatch();
        }

        public static void Shutdown()
        {
            if (Running) Lobbies.LeaveAll(Net.Self);
            Net.Stop();
            Registered.Clear();
            Action dropped;
            while (posted.TryDequeue(out dropped)) { }
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(Net.Self); }
    }

    public static class SteamApps
    {
        // No DLC is owned here.
        public static bool BIsDlcInstalled(AppId_t appID) { return false; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return SteamAPI.Running ? Net.Name : ""; }
        public static EPersonaState GetPersonaState() { return SteamAPI.Running ? EPersonaState.k_EPersonaStateOnline : EPersonaState.k_EPersonaStateOffline; }
        public static int GetFriendCount(EFriendFlags iFriendFlags) { return SteamAPI.Running ? 0 : -1; }
        public static string GetFriendPersonaName(CSteamID steamIDFriend) { return SteamAPI.Running ? Lobbies.NameOf(steamIDFriend.m_SteamID) : ""; }
        public static bool HasFriend(CSteamID steamIDFriend, EFriendFlags iFriendFlags) { return false; }
        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
        {
            UnityEngine.Debug.Log("Steam overlay (not shown): invite a friend to lobby " + steamIDLobby + "; the friend starts the game with +connect_lobby " + steamIDLobby);
        }
        public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID)
        {
            UnityEngine.Debug.Log("Steam overlay (not shown): " + pchDialog + " " + steamID);
        }
    }

    public static class SteamMatchmaking
    {
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            if (!SteamAPI.Running) return SteamAPICall_t.Invalid;
            var call = SteamAPI.NewCall();
            ulong id = Lobbies.Create(Net.Self, eLobbyType, cMaxMembers);
            UnityEngine.Debug.Log("Steam stand-in: lobby " + id + " created (" + eLobbyType + ", " + cMaxMembers + " slots)");
            CallResult<LobbyCreated_t>.Post(call, new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id });
            Callback<LobbyEnter_t>.Post(new LobbyEnter_t { m_ulSteamIDLobby = id });
            return call;
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            if (!SteamAPI.Running) return SteamAPICall_t.Invalid;
            var call = SteamAPI.NewCall();
            bool joined = Lobbies.Join(steamIDLobby.m_SteamID, Net.Self);
            UnityEngine.Debug.Log("Steam stand-in: join lobby " + steamIDLobby + (joined ? "" : " failed (no such lobby, or full)"));
            var enter = new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID };
            CallResult<LobbyEnter_t>.Post(call, enter);
            Callback<LobbyEnter_t>.Post(enter);
            return call;
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            if (SteamAPI.Running) Lobbies.Leave(steamIDLobby.m_SteamID, Net.Self);
        }

        public static SteamAPICall_t RequestLobbyList()
        {
            if (!SteamAPI.Running) return SteamAPICall_t.Invalid;
            var call = SteamAPI.NewCall();
            Lobbies.Listed = Lobbies.ListPublic();
            CallResult<LobbyMatchList_t>.Post(call, new LobbyMatchList_t { m_nLobbiesMatching = (uint)Lobbies.Listed.Count });
            return call;
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            return iLobby >= 0 && iLobby < Lobbies.Listed.Count ? new CSteamID(Lobbies.Listed[iLobby]) : CSteamID.Nil;
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            // Reads the lobby file directly, so it answers for any lobby in the shared folder,
            // including one this process has not joined, whereas Steam gives the members only of a
            // lobby the user is in. GetLobbyMemberByIndex and GetLobbyOwner read the lobby the
            // same way.
            var lobby = Lobbies.Read(steamIDLobby.m_SteamID);
            return lobby == null ? 0 : lobby.Members.Count;
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            var lobby = Lobbies.Read(steamIDLobby.m_SteamID);
            return lobby != null && iMember >= 0 && iMember < lobby.Members.Count ? new CSteamID(lobby.Members[iMember].Id) : CSteamID.Nil;
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            var lobby = Lobbies.Read(steamIDLobby.m_SteamID);
            return lobby == null || lobby.Members.Count == 0 ? CSteamID.Nil : new CSteamID(lobby.Members[0].Id);
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            var lobby = Lobbies.Read(steamIDLobby.m_SteamID);
            string value;
            return lobby != null && lobby.Data.TryGetValue(pchKey, out value) ? value : "";
        }

        // Only the owner may set lobby data.
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            return SteamAPI.Running && Lobbies.SetData(steamIDLobby.m_SteamID, Net.Self, pchKey, pchValue);
        }
    }

    public static class SteamNetworking
    {
        /// <summary>
        /// nChannel is ignored here: packets of every channel go into the one Incoming queue,
        /// unlike Steam, which keeps each channel apart for IsP2PPacketAvailable and ReadP2PPacket.
        /// </summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            if (!SteamAPI.Running || !steamIDRemote.IsValid()) return false;
            var data = new byte[cubData];
            Array.Copy(pubData, data, (int)cubData);
            // Both reliable kinds go out at once here, whereas Steam may hold
            // k_EP2PSendReliableWithBuffering back briefly to join small packets together.
            // k_EP2PSendUnreliableNoDelay is sent as plain unreliable, with no check that the peer
            // is connected.
            bool reliable = eP2PSendType == EP2PSend.k_EP2PSendReliable || eP2PSendType == EP2PSend.k_EP2PSendReliableWithBuffering;
            Net.Send(steamIDRemote.m_SteamID, data, reliable);
            return true;
        }

        // One channel (0): nChannel is not looked at.
        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            Net.Packet packet;
            pcubMsgSize = Net.Incoming.TryPeek(out packet) ? (uint)packet.Data.Length : 0;
            return packet != null;
        }

        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            Net.Packet packet;
            pcubMsgSize = 0; psteamIDRemote = CSteamID.Nil;
            if (!Net.Incoming.TryDequeue(out packet)) return false;
            pcubMsgSize = (uint)Math.Min(packet.Data.Length, cubDest);
            Array.Copy(packet.Data, pubDest, (int)pcubMsgSize);
            psteamIDRemote = new CSteamID(packet.From);
            return true;
        }

        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
        {
            return SteamAPI.Running && Net.Close(steamIDRemote.m_SteamID);
        }
    }

    // P2P over UDP on 127.0.0.1. Datagram: kind (0 unreliable, 1 reliable, 2 ack), sender id, session epoch, sequence, data.
    internal static class Net
    {
        internal sealed class Packet { public ulong From; public byte[] Data; }
        sealed class Outgoing { public long Epoch; public uint NextSeq; public readonly SortedDictionary<uint, Unacked> Unacked = new SortedDictionary<uint, Unacked>(); }
        sealed class Unacked { public byte[] Datagram; public DateTime FirstSent, LastSent; }
        sealed class IncomingSession { public long Epoch; public uint Expected; public readonly Dictionary<uint, byte[]> Early = new Dictionary<uint, byte[]>(); }

        const int HeaderSize = 1 + 8 + 8 + 4;
        static readonly TimeSpan Resend = TimeSpan.FromMilliseconds(100), GiveUp = TimeSpan.FromSeconds(10);

        internal static ulong Self;
        internal static string Name;
        internal static readonly ConcurrentQueue<Packet> Incoming = new ConcurrentQueue<Packet>();
        static readonly object gate = new object();
        static readonly Dictionary<ulong, Outgoing> outgoing = new Dictionary<ulong, Outgoing>();
        static readonly Dictionary<ulong, IncomingSession> incoming = new Dictionary<ulong, IncomingSession>();
        static Socket socket;
        static Thread receiver;
        static Timer resender;

        internal static int PortOf(ulong id)
        {
            int portBase;
            if (!int.TryParse(Environment.GetEnvironmentVariable("WANBA_STEAM_PORT_BASE"), out portBase)) portBase = 27600;
            return portBase + (int)(id % 10000);
        }

        internal static void Start(ulong self)
        {
            var name = Environment.GetEnvironmentVariable("WANBA_STEAM_NAME");
            Name = string.IsNullOrEmpty(name) ? "Player " + self : name;
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            s.ReceiveBufferSize = 1 << 20;
            s.Bind(new IPEndPoint(IPAddress.Loopback, PortOf(self)));
            socket = s;
            Self = self;
            receiver = new Thread(() => Receive(s)) { IsBackground = true, Name = "Steam stand-in P2P" };
            receiver.Start();
            resender = new Timer(_ => ResendUnacked(), null, 50, 50);
        }

        internal static void Stop()
        {
            Self = 0;
            resender?.Dispose(); resender = null;
            socket?.Dispose(); socket = null;
            receiver = null;
            lock (gate) { outgoing.Clear(); incoming.Clear(); }
            Packet dropped;
            while (Incoming.TryDequeue(out dropped)) { }
        }

        internal static void Send(ulong to, byte[] data, bool reliable)
        {
            if (to == Self) { Incoming.Enqueue(new Packet { From = Self, Data = data }); return; }
            byte[] datagram;
            lock (gate)
            {
                Outgoing o;
                if (!outgoing.TryGetValue(to, out o)) outgoing[to] = o = new Outgoing { Epoch = DateTime.UtcNow.Ticks };
                datagram = Datagram(reliable ? (byte)1 : (byte)0, o.Epoch, reliable ? o.NextSeq++ : 0, data);
                if (reliable) o.Unacked[BitConverter.ToUInt32(datagram, 17)] = new Unacked { Datagram = datagram, FirstSent = DateTime.UtcNow, LastSent = DateTime.UtcNow };
            }
            SendTo(to, datagram);
        }

        // Ends the session with a user: unsent reliable packets and unread packets from that user are dropped.
        internal static bool Close(ulong with)
        {
            lock (gate)
            {
                var unread = new List<Packet>();
                Packet packet;
                while (Incoming.TryDequeue(out packet)) if (packet.From != with) unread.Add(packet);
                foreach (var p in unread) Incoming.Enqueue(p);
                return outgoing.Remove(with) | incoming.Remove(with);
            }
        }

        static byte[] Datagram(byte kind, long epoch, uint seq, byte[] data)
        {
            var d = new byte[HeaderSize + data.Length];
            d[0] = kind;
            BitConverter.GetBytes(Self).CopyTo(d, 1);
            BitConverter.GetBytes(epoch).CopyTo(d, 9);
            BitConverter.GetBytes(seq).CopyTo(d, 17);
            data.CopyTo(d, HeaderSize);
            return d;
        }

        static void SendTo(ulong to, byte[] datagram)
        {
            var s = socket;
            try { s?.SendTo(datagram, new IPEndPoint(IPAddress.Loopback, PortOf(to))); }
            catch (SocketException) { } // nobody there yet: a reliable packet is sent again
            catch (ObjectDisposedException) { }
        }

        static void Receive(Socket s)
        {
            var buffer = new byte[65536];
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                int n;
                try { n = s.ReceiveFrom(buffer, ref from); }
                catch (SocketException) { if (socket != s) return; continue; } // e.g. a port that refused an earlier send
                catch (ObjectDisposedException) { return; }
                if (n < HeaderSize) continue;
                byte kind = buffer[0];
                ulong sender = BitConverter.ToUInt64(buffer, 1);
                long epoch = BitConverter.ToInt64(buffer, 9);
                uint seq = BitConverter.ToUInt32(buffer, 17);
                var data = new byte[n - HeaderSize];
                Array.Copy(buffer, HeaderSize, data, 0, data.Length);
                if (kind == 2) { Acked(sender, epoch, seq); continue; }
                bool first = false;
                lock (gate)
                {
                    IncomingSession session;
                    if (!incoming.TryGetValue(sender, out session) || session.Epoch < epoch)
                    {
                        first = session == null;
                        incoming[sender] = session = new IncomingSession { Epoch = epoch };
                    }
                    if (epoch < session.Epoch) continue; // from a session that has been replaced
                    if (kind == 0) Incoming.Enqueue(new Packet { From = sender, Data = data });
                    else
                    {
                        if (seq == session.Expected)
                        {
                            Incoming.Enqueue(new Packet { From = sender, Data = data });
                            byte[] next;
                            while (session.Early.TryGetValue(++session.Expected, out next))
                            {
                                session.Early.Remove(session.Expected);
                                Incoming.Enqueue(new Packet { From = sender, Data = next });
                            }
                        }
                        else if (seq > session.Expected) session.Early[seq] = data;
                    }
                }
                if (kind == 1) SendTo(sender, Datagram(2, epoch, seq, new byte[0]));
                if (first) Callback<P2PSessionRequest_t>.Post(new P2PSessionRequest_t { m_steamIDRemote = new CSteamID(sender) });
            }
        }

        static void Acked(ulong by, long epoch, uint seq)
        {
            lock (gate)
            {
                Outgoing o;
                if (outgoing.TryGetValue(by, out o) && o.Epoch == epoch) o.Unacked.Remove(seq);
            }
        }

        static void ResendUnacked()
        {
            var now = DateTime.UtcNow;
            var resend = new List<KeyValuePair<ulong, byte[]>>();
            var failed = new List<ulong>();
            lock (gate)
            {
                foreach (var pair in outgoing)
                {
                    if (pair.Value.Unacked.Values.Any(u => now - u.FirstSent > GiveUp)) { failed.Add(pair.Key); continue; }
                    foreach (var u in pair.Value.Unacked.Values.Where(u => now - u.LastSent > Resend))
                    {
                        u.LastSent = now;
                        resend.Add(new KeyValuePair<ulong, byte[]>(pair.Key, u.Datagram));
                    }
                }
                foreach (var id in failed) outgoing.Remove(id);
            }
            foreach (var r in resend) SendTo(r.Key, r.Value);
            foreach (var id in failed)
                Callback<P2PSessionConnectFail_t>.Post(new P2PSessionConnectFail_t { m_steamIDRemote = new CSteamID(id), m_eP2PSessionError = (byte)EP2PSessionError.k_EP2PSessionErrorTimeout });
        }
    }

    // Lobbies and persona names in a folder shared by the processes of this machine. A lobby is the text file
    // <id>.lobby: "type N", "slots N", "member <user id> <process id>" lines (the first member is the owner) and
    // "data <key> <value>" lines. Changes are made under the folder's lock file and written whole (write, then rename).
    internal static class Lobbies
    {
        internal sealed class Member { public ulong Id; public int Pid; }
        internal sealed class Lobby
        {
            public ELobbyType Type; public int Slots;
            public List<Member> Members = new List<Member>();
            public Dictionary<string, string> Data = new Dictionary<string, string>();
        }

        internal static List<ulong> Listed = new List<ulong>();
        static readonly HashSet<ulong> joined = new HashSet<ulong>();

        internal static string Dir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("WANBA_STEAM_LOBBY_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "wanba-steam");
                Directory.CreateDirectory(Path.Combine(dir, "users"));
                return dir;
            }
        }

        static string PathOf(ulong lobby) { return Path.Combine(Dir, lobby + ".lobby"); }

        internal static void PublishName(ulong user, string name) { Write(Path.Combine(Dir, "users", user.ToString()), name); }

        internal static string NameOf(ulong user)
        {
            var file = Path.Combine(Dir, "users", user.ToString());
            return File.Exists(file) ? File.ReadAllText(file) : "[unknown]";
        }

        internal static ulong Create(ulong owner, ELobbyType type, int slots)
        {
            return Locked(() =>
            {
                var next = Path.Combine(Dir, "next-lobby-id");
                ulong id;
                // Lobby ids here count up from 1001 in the shared folder. They are small numbers,
                // unlike Steam's lobby ids, whose upper bits hold universe and account type.
                // CSteamID.IsValid still accepts them, because in this stub it only rejects 0.
                if (!File.Exists(next) || !ulong.TryParse(File.ReadAllText(next), out id)) id = 1001;
                Write(next, (id + 1).ToString());
                var lobby = new Lobby { Type = type, Slots = slots };
                lobby.Members.Add(new Member { Id = owner, Pid = Environment.ProcessId });
                Save(id, lobby);
                joined.Add(id);
                return id;
            });
        }

        internal static bool Join(ulong id, ulong user)
        {
            return Locked(() =>
            {
                var lobby = Read(id);
                if (lobby == null) return false;
                if (lobby.Members.Any(m => m.Id == user)) return true;
                if (lobby.Members.Count >= lobby.Slots) return false;
                lobby.Members.Add(new Member { Id = user, Pid = Environment.ProcessId });
                Save(id, lobby);
                joined.Add(id);
                return true;
            });
        }

        internal static void Leave(ulong id, ulong user)
        {
            joined.Remove(id);
            Locked(() =>
            {
                var lobby = Read(id);
                if (lobby == null) return false;
                lobby.Members.RemoveAll(m => m.Id == user);
                Save(id, lobby);
                return true;
            });
        }

        internal static void LeaveAll(ulong user)
        {
            foreach (var id in joined.ToList()) Leave(id, user);
        }

        internal static bool SetData(ulong id, ulong user, string key, string value)
        {
            return Locked(() =>
            {
                var lobby = Read(id);
                if (lobby == null || lobby.Members.Count == 0 || lobby.Members[0].Id != user) return false;
                lobby.Data[key] = value;
                Save(id, lobby);
                return true;
            });
        }

        internal static List<ulong> ListPublic()
        {
            var list = new List<ulong>();
            foreach (var file in Directory.GetFiles(Dir, "*.lobby").OrderBy(f => f))
            {
                ulong id;
                if (!ulong.TryParse(Path.GetFileNameWithoutExtension(file), out id)) continue;
                var lobby = Read(id);
                if (lobby != null && lobby.Members.Count == 0) File.Delete(file); // every member's process is gone
                else if (lobby != null && lobby.Type == ELobbyType.k_ELobbyTypePublic) list.Add(id);
            }
            return list;
        }

        // The lobby as its file says, without the members whose process is gone; null when there is no such lobby.
        internal static Lobby Read(ulong id)
        {
            string[] lines;
            try { lines = File.ReadAllLines(PathOf(id)); }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
            var lobby = new Lobby();
            foreach (var line in lines)
            {
                var w = line.Split(new[] { ' ' }, 3);
                if (w[0] == "type" && w.Length > 1) lobby.Type = (ELobbyType)int.Parse(w[1]);
                else if (w[0] == "slots" && w.Length > 1) lobby.Slots = int.Parse(w[1]);
                else if (w[0] == "member" && w.Length > 2 && Alive(int.Parse(w[2]))) lobby.Members.Add(new Member { Id = ulong.Parse(w[1]), Pid = int.Parse(w[2]) });
                else if (w[0] == "data" && w.Length > 1) lobby.Data[w[1]] = w.Length > 2 ? w[2] : "";
            }
            return lobby;
        }

        static void Save(ulong id, Lobby lobby)
        {
            if (lobby.Members.Count == 0) { File.Delete(PathOf(id)); return; }
            var lines = new List<string> { "type " + (int)lobby.Type, "slots " + lobby.Slots };
            lines.AddRange(lobby.Members.Select(m => "member " + m.Id + " " + m.Pid));
            lines.AddRange(lobby.Data.Select(d => "data " + d.Key + " " + d.Value));
            Write(PathOf(id), string.Join("\n", lines) + "\n");
        }

        static void Write(string path, string text)
        {
            var temp = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temp, text);
            File.Move(temp, path, true);
        }

        static bool Alive(int pid)
        {
            if (pid == Environment.ProcessId) return true;
            try { using (var p = Process.GetProcessById(pid)) return !p.HasExited; }
            catch (ArgumentException) { return false; }
            catch (InvalidOperationException) { return false; }
        }

        static T Locked<T>(Func<T> change)
        {
            var lockPath = Path.Combine(Dir, "lock");
            var until = DateTime.UtcNow.AddSeconds(5);
            while (true)
            {
                try
                {
                    using (new FileStream(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                        return change();
                }
                catch (IOException) when (DateTime.UtcNow < until) { Thread.Sleep(1); }
            }
        }
    }
}
