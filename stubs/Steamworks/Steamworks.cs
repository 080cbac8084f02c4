// Stand-in for Steamworks.NET (the Steam API): compile-only in this step. Steam is not running: calls answer defaults
// (no user, no lobbies, no packets) and callbacks are kept but never fire. Lobbies and P2P come with a later issue.
using System;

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
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct LobbyChatUpdate_t { }
    public struct LobbyMatchList_t { public const int k_iCallback = 510; public uint m_nLobbiesMatching; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
    public struct P2PSessionConnectFail_t { public const int k_iCallback = 1203; public CSteamID m_steamIDRemote; public byte m_eP2PSessionError; }

    // A broadcast callback: the handler is kept; nothing raises it in this step.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        public DispatchDelegate Handler { get; private set; }
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T> { Handler = func }; }
    }

    // The answer to one API call: the handler and the awaited call are kept; nothing answers in this step.
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        public APIDispatchDelegate Handler { get; private set; }
        public SteamAPICall_t Call { get; private set; } = SteamAPICall_t.Invalid;
        public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T> { Handler = func }; }
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) Handler = func;
            Call = hAPICall;
        }
    }

    public static class SteamAPI
    {
        public static bool Init() { return false; }
        public static void RunCallbacks() { }
        public static void Shutdown() { }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return CSteamID.Nil; }
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID) { return false; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return ""; }
        public static EPersonaState GetPersonaState() { return EPersonaState.k_EPersonaStateOffline; }
        public static int GetFriendCount(EFriendFlags iFriendFlags) { return 0; }
        public static string GetFriendPersonaName(CSteamID steamIDFriend) { return ""; }
        public static bool HasFriend(CSteamID steamIDFriend, EFriendFlags iFriendFlags) { return false; }
        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby) { }
        public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID) { }
    }

    public static class SteamMatchmaking
    {
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers) { return SteamAPICall_t.Invalid; }
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby) { return SteamAPICall_t.Invalid; }
        public static void LeaveLobby(CSteamID steamIDLobby) { }
        public static SteamAPICall_t RequestLobbyList() { return SteamAPICall_t.Invalid; }
        public static CSteamID GetLobbyByIndex(int iLobby) { return CSteamID.Nil; }
        public static int GetNumLobbyMembers(CSteamID steamIDLobby) { return 0; }
        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember) { return CSteamID.Nil; }
        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby) { return CSteamID.Nil; }
        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) { return ""; }
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue) { return false; }
    }

    public static class SteamNetworking
    {
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0) { return false; }
        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0) { pcubMsgSize = 0; return false; }
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            pcubMsgSize = 0; psteamIDRemote = CSteamID.Nil; return false;
        }
        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote) { return false; }
    }
}
