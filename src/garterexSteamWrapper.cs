/*
 * Wraps the Steam lobby and P2P calls used for two-player matches behind static methods and a
 * small state value. Initialize registers the Steam callbacks once; lobby creation, entering and
 * leaving then move CurrentState and LobbyId as Steam's results arrive. Lobbies carry the game
 * version as lobby data, and both the version check and the lobby search compare it with
 * Application.version. Packets are sent per receiver and drained by polling ReceiveNet.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class garterexSteamWrapper
{
    /// <summary>
    /// Lookup table for IsAppInstalled; an index outside its three entries is caught there and
    /// reads as not installed.
    /// </summary>
    private static readonly AppId_t[] k_AppIds = new[] { new AppId_t(0u), new AppId_t(0u), AppId_t.Invalid };

    public enum State
    {
        Idle,
        LobbyCreating,
        LobbyCreateFailed,
        LobbyCreateSuccess,
        LobbyEntered,
        LobbyDataSent,
        LobbyLeft,
        LobbyJoining,
    }

    /// <summary>
    /// Set by the lobby methods here and by the creation and entry callbacks.
    /// </summary>
    private static State _currentState;
    public static State CurrentState => _currentState;

    private static Action<CSteamID> onGameLobbyJoinRequested;

    /// <summary>
    /// Nil until a lobby is created or entered; leaving or resetting sets it back to Nil.
    /// </summary>
    static CSteamID _lobby = CSteamID.Nil;
    public static CSteamID LobbyId => _lobby;

    static CallResult<LobbyCreated_t> _lobbyCreated;
    static Callback<LobbyChatUpdate_t> _lobbyUpdated;
    static Callback<LobbyEnter_t> _lobbyEntered;
    static Callback<GameLobbyJoinRequested_t> _lobbyJoinRequested;
    static Callback<P2PSessionRequest_t> _p2PSessionRequest;
    static CallResult<LobbyMatchList_t> _lobbyMatchListCall;
    static Callback<P2PSessionConnectFail_t> _p2PConnectFail;

    public static CSteamID SelfId => SteamUser.GetSteamID();

    public static void Initialize()
    {
        if (!SteamManager.Initialized)
        {
            Debug.Log("SteamManager not initialized");
            return;
        }

        // Initialize must run before any lobby call, because CreateLobby and RequestLobbyList hand
        // their results to these objects.
        _lobbyCreated = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
        _lobbyUpdated = Callback<LobbyChatUpdate_t>.Create(OnLobbyUpdated);
        _lobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        _lobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
        _p2PSessionRequest = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
        _lobbyMatchListCall = CallResult<LobbyMatchList_t>.Create(OnLobbyMatchList);
        _p2PConnectFail = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnectFail);
        _currentState = State.Idle;
    }

    public static void SetOnGameLobbyJoinRequested(Action<CSteamID> action)
    {
        onGameLobbyJoinRequested = action;
    }
    
    private static Action _onP2pConnectFail;

    public static void SetP2pConnectFail(Action action)
    {
        _onP2pConnectFail = action;
    }
    
    public static void CreateLobby(bool isPrivate)
    {
        if (!SteamManager.Initialized)
        {
            Debug.Log("SteamManager not initialized");
            return;
        }

        Debug.Log("CreateLobby");
        // The lobby holds at most 2 members; the state stays LobbyCreating until OnLobbyCreated
        // reports.
        SteamAPICall_t hSteamAPICall_t = SteamMatchmaking.CreateLobby(
            isPrivate ? ELobbyType.k_ELobbyTypePrivate : ELobbyType.k_ELobbyTypePublic, 2);
        _lobbyCreated.Set(hSteamAPICall_t);
        _currentState = State.LobbyCreating;
    }

    public static bool IsAppInstalled(int index)
    {
        if (!SteamManager.Initialized)
        {
            return false;
        }

        try
        {
            // Any exception, including an index outside the table, is logged and reads as not
            // installed.
            return SteamApps.BIsDlcInstalled(k_AppIds[index]);
        }
        catch (Exception exception)
        {
            Debug.LogError(exception);
            return false;
        }
    }

    public static void InviteFriend()
    {
        if (!SteamManager.Initialized)
        {
            Debug.Log("SteamManager not initialized");
            return;
        }

        Debug.Log("InviteFriend " + _lobby);
        SteamFriends.ActivateGameOverlayInviteDialog(_lobby);
    }

    public static void OpenAddFriend()
    {
        if (!SteamManager.Initialized)
        {
            Debug.Log("SteamManager not initialized");
            return;
        }
        
        var friendId = new CSteamID(garterexSteamP2pSession.Instance.RivalId);
        
        // Opens chat for an immediate friend and the add-friend page otherwise, using the rival id
        // from the P2P session.
        SteamFriends.ActivateGameOverlayToUser(SteamFriends.HasFriend(friendId, EFriendFlags.k_EFriendFlagImmediate) ? "chat" : "friendadd", friendId);

        SteamFriends.ActivateGameOverlayToUser("steamid", new CSteamID(garterexSteamP2pSession.Instance.RivalId));
    }
    
    public static bool IsPeerReady()
    {
        if (!_lobby.IsValid())
        {
            return false;
        }

        // Ready means exactly two members, the lobby's full size.
        return (SteamMatchmaking.GetNumLobbyMembers(_lobby) == 2);
    }

    public static bool IsMatchVersion()
    {
        if (!_lobby.IsValid())
        {
            return false;
        }

        // Matches when the lobby's version data equals this build's version string; OnLobbyCreated
        // stores that data.
        string r = SteamMatchmaking.GetLobbyData(_lobby, "version");
        return (Application.version.Equals(r));
    }

    public static int SessionMemberCount()
    {
        return SteamMatchmaking.GetNumLobbyMembers(_lobby);
    }

    public static void RequestLobbyList(Action<List<CSteamID>> callback)
    {
        if (!SteamManager.Initialized)
        {
            Debug.Log("SteamManager not initialized");
            return;
        }

        // Only one callback is kept: a second request before the result replaces the first, and
        // the handler is cleared after it runs.
        _lobbyMatchListCallHandle = callback;
        SteamAPICall_t hSteamAPICall_t = SteamMatchmaking.RequestLobbyList();
        _lobbyMatchListCall.Set(hSteamAPICall_t);
    }

    public static void LeaveLobby()
    {
        if (!SteamManager.Initialized)
        {
            Debug.Log("SteamManager not initialized");
            return;
        }

        // LeaveLobby and ResetLobby differ only in the state they leave behind: LobbyLeft here,
        // Idle in ResetLobby.
        SteamMatchmaking.LeaveLobby(_lobby);
        _lobby = CSteamID.Nil;
        _currentState = State.LobbyLeft;
    }

    public static void ResetLobby()
    {
        if (!SteamManager.Initialized)
        {
            Debug.Log("SteamManager not initialized");
            return;
        }

        SteamMatchmaking.LeaveLobby(_lobby);
        _lobby = CSteamID.Nil;
        _currentState = State.Idle;
    }

    public static void JoinLobby(CSteamID id)
    {
        SteamMatchmaking.JoinLobby(id);
        // The state changes now; the lobby id is set later by OnLobbyEntered.
        _currentState = State.LobbyJoining;
    }

    public static void SendP2pData(ulong receiver, byte[] data, bool reliable)
    {
        EP2PSend sendType = reliable ? EP2PSend.k_EP2PSendReliable : EP2PSend.k_EP2PSendUnreliableNoDelay;
        SteamNetworking.SendP2PPacket(
            new CSteamID(receiver),
            data,
            (uint) data.Length,
            sendType);
    }

    public static void SendData(List<ulong> reciever, byte[] data, bool reliable)
    {
        // Sends the same bytes separately to each receiver in list order.
        for (int i = 0; i < reciever.Count; ++i)
        {
            SendP2pData(reciever[i], data, reliable);
        }
    }

    public static void ReceiveNet(Action<byte[], ulong> callback)
    {
        uint pcubMsgSize;
        // Drains every waiting packet in one call, sizing each buffer from the reported message
        // size; a packet that fails to read is dropped and the loop continues.
        while (SteamNetworking.IsP2PPacketAvailable(out pcubMsgSize))
        {
            byte[] array = new byte[pcubMsgSize];
            uint pcubMsgSizez;
            CSteamID psteamIDRemote;

            if (SteamNetworking.ReadP2PPacket(array, pcubMsgSize, out pcubMsgSizez, out psteamIDRemote))
            {
                callback(array, psteamIDRemote.m_SteamID);
            }
        }
    }

    public static bool IsSteamAvailable()
    {
        if (!SteamManager.Initialized)
        {
            return false;
        }
        
        // Steam counts as unavailable when it is not initialized, when the user is offline, or
        // when the friend count comes back as -1.
        if (SteamFriends.GetPersonaState() == EPersonaState.k_EPersonaStateOffline)
        {
            return false;
        }
        
        if (SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll) == -1)
        {
            return false;
        }

        return true;
    }
    
    private static void OnLobbyCreated(LobbyCreated_t param, bool bIOFailure)
    {
        if (param.m_eResult == EResult.k_EResultOK)
        {
            _lobby = new CSteamID(param.m_ulSteamIDLobby);
            // Stamps the lobby with this build's version so IsMatchVersion and the lobby search
            // can reject other builds.
            SteamMatchmaking.SetLobbyData(_lobby, "version", Application.version);
            _currentState = State.LobbyCreateSuccess;
        }
        else
        {
            _currentState = State.LobbyCreateFailed;
        }
    }

    private static void OnLobbyEntered(LobbyEnter_t param)
    {
        _currentState = State.LobbyEntered;

        // Takes the lobby id from the entry result, so a joiner learns it here rather than from
        // JoinLobby.
        _lobby = new CSteamID(param.m_ulSteamIDLobby);
    }

    private static void OnLobbyUpdated(LobbyChatUpdate_t param)
    {
    }

    private static void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t param)
    {
        Debug.Log("OnGameLobbyJoinRequested " + param.m_steamIDLobby);
        // Forwards the invited lobby id to the handler set through SetOnGameLobbyJoinRequested,
        // which must be set before an invite arrives.
        onGameLobbyJoinRequested(param.m_steamIDLobby);
    }

    private static void OnP2PSessionRequest(P2PSessionRequest_t param)
    {
        Debug.Log("OnP2PSessionRequest " + param.m_steamIDRemote);
    }

    private static Action<List<CSteamID>> _lobbyMatchListCallHandle;
    private static void OnLobbyMatchList(LobbyMatchList_t param, bool bIOFailure)
    {
        List<CSteamID> lobbyListFullFiltered = new List<CSteamID>();
        // Keeps valid lobbies that have this build's version and fewer than 2 members, that is,
        // ones that still have room.
        for (int i = 0; i < param.m_nLobbiesMatching; i++)
        {
            CSteamID lobbyID = SteamMatchmaking.GetLobbyByIndex(i);
            if (lobbyID.IsValid())
            {
                string v = SteamMatchmaking.GetLobbyData(lobbyID, "version");
                int c = SteamMatchmaking.GetNumLobbyMembers(lobbyID);

                if (Application.version.Equals(v) && c < 2)
                {
                    lobbyListFullFiltered.Add(lobbyID);
                }
            }
        }

        _lobbyMatchListCallHandle(lobbyListFullFiltered);
        _lobbyMatchListCallHandle = null;
        Debug.Log("[" + LobbyMatchList_t.k_iCallback + " - LobbyMatchList] - " + param.m_nLobbiesMatching + " " + bIOFailure);
    }

    private static void OnP2PSessionConnectFail(P2PSessionConnectFail_t param)
    {
        Debug.LogError("[" + P2PSessionConnectFail_t.k_iCallback + " - P2PSessionConnectFail] - " + param.m_steamIDRemote + " -- " + (EP2PSessionError)param.m_eP2PSessionError);
        // The handler from SetP2pConnectFail must be set before a connect failure arrives.
        _onP2pConnectFail.Invoke();
    }
}
