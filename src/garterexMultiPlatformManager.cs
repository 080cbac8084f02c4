/*
 * Routes the game's platform calls to a Steam implementation. Boot wires the lobby-invite and
 * connection-failure callbacks, joins a lobby named on the command line and marks the platform as
 * Steam. Most networking members are thin forwards to garterexSteamWrapper and the single
 * garterexSteamP2pSession instance, and several of them assume that the session already exists.
 * The three coroutines drive the lobby view through the invite, accept-invitation and quick-match
 * flows by polling wrapper state once per frame. Awake must run before gpz, because gpz reads the
 * app-id file check that Awake records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Rewired;
using Steamworks;
using UnityEngine;
using Object = UnityEngine.Object;

public static class garterexMultiPlatformManager
{
    public enum Platform
    {
        NotSet,
        Steam,
        WeGame,
        Switch,
    }

    public static Platform CurrentPlatform => currentPlatform;

    /// <summary>
    /// Stays NotSet until Boot finishes, and Boot only ever sets Steam.
    /// </summary>
    private static Platform currentPlatform = Platform.NotSet;
    /// <summary>
    /// Set in Boot from garterexSteamWrapper.IsAppInstalled. It gates IsSpecialKeyOnPressed and the
    /// middle index range of GetPawnStateByIndex.
    /// </summary>
    private static bool extraContentUnlocked = false;
    private static bool appIdFileExists;
    /// <summary>
    /// Holds the Time.frameCount of the last handled joystick disconnect, so several disconnects in
    /// one frame cause only one refresh.
    /// </summary>
    private static int lastDisconnectFrame;

    public static void Awake()
    {
        // The path is relative, so it is resolved against the process working directory. The
        // result is read later by gpz.
        appIdFileExists = File.Exists("steam_appid.txt");
        Debug.LogError($"_appIdFileExist {appIdFileExists}");
    }

    public static void Boot()
    {
        garterexSteamWrapper.Initialize();
        // A join request joins the lobby, sends the menu straight to accepting the invitation, and
        // then restarts the running game if there is one.
        garterexSteamWrapper.SetOnGameLobbyJoinRequested(x =>
        {
            garterexSteamWrapper.JoinLobby(x);
            garterexBoot.CurrentMenuIndex = MenuIndex.AcceptInvitation;
            garterexBoot.SkipMenu = true;
            if (garterexGame.Instance)
            {
                garterexGame.Instance.ShutDownThenRestart();
            }
        });
        // Both failure paths clear SkipMenu before restarting, so the restart does not skip the
        // menu again.
        garterexSteamP2pSession.SetConnectFailedCallback(() =>
        {
            garterexBoot.SkipMenu = false;
            if (garterexGame.Instance)
            {
                garterexGame.Instance.ShutDownThenRestart();
            }
        });
        garterexSteamWrapper.SetP2pConnectFail(() =>
        {
            garterexBoot.SkipMenu = false;
            if (garterexGame.Instance)
            {
                garterexGame.Instance.ShutDownThenRestart();
            }
        });
        // Launching with +connect_lobby and an id joins that lobby at boot, the same way an
        // in-game join request does but without the restart.
        if (TryGetConnectLobbyArgument(out var lobbyId))
        {
            garterexSteamWrapper.JoinLobby(lobbyId);
            garterexBoot.CurrentMenuIndex = MenuIndex.AcceptInvitation;
            garterexBoot.SkipMenu = true;
        }

        currentPlatform = Platform.Steam;
        extraContentUnlocked = garterexSteamWrapper.IsAppInstalled(0);
    }

    /// <summary>
    /// Maps the boot config's restart setting to a fixed app id. Invalid gives AppId_t.Invalid, and
    /// any value outside the three cases throws ArgumentOutOfRangeException.
    /// </summary>
    public static AppId_t GetAppId()
    {
        switch (garterexBoot.Config.RestartAppIfNecessary)
        {
            case garterexBootConfig.RestartAppIfNecessaryType.Invalid:
                return AppId_t.Invalid;
            case garterexBootConfig.RestartAppIfNecessaryType.WanbaWarriorsDemo:
                return new AppId_t(1095910u);
            case garterexBootConfig.RestartAppIfNecessaryType.WanbaWarriors:
                return new AppId_t(1021770u);
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Returns false when the argument is missing or empty, leaving lobbyId as CSteamID.Nil. A
    /// value that is not an unsigned integer makes ulong.Parse throw FormatException, or
    /// OverflowException if it is too large, instead of returning false.
    /// </summary>
    private static bool TryGetConnectLobbyArgument(out CSteamID lobbyId)
    {
        lobbyId = CSteamID.Nil;
        if (garterexBoot.TryGetCommandLineArg("+connect_lobby", out var value))
        {
            if (!string.IsNullOrEmpty(value))
            {
                Debug.LogError($"get +connect_lobby : {value}");
                lobbyId = (CSteamID)ulong.Parse(value);
                return true;
            }
        }

        return false;
    }

    public static void CreateP2pSession(bool isTwoClientSimulationMode)
    {
        garterexSteamP2pSession.Create(isTwoClientSimulationMode);
    }

    public static void DestroyP2pSession()
    {
        garterexSteamP2pSession.DestroyP2pSession();
    }

    /// <summary>
    /// Uses the same truthiness test that the guarded forwards below apply to Instance before
    /// calling into the session.
    /// </summary>
    public static bool HasP2pSession()
    {
        return garterexSteamP2pSession.Instance;
    }

    public static void LeaveCurrentLobby()
    {
        garterexSteamWrapper.LeaveLobby();
    }

    public static void ResetCurrentLobby()
    {
        garterexSteamWrapper.ResetLobby();
    }

    /// <summary>
    /// Unlike the guarded forwards, this method and GetMatchCount, GetRivalName, SendHelloMessage
    /// and HasReceivedHello call the session directly. They therefore need a session to have been
    /// created first.
    /// </summary>
    public static void ForEachOtherMember(Action<ulong> callback)
    {
        garterexSteamP2pSession.Instance.ForEachOtherMemberId(callback);
    }

    public static void ReceiveHello(HelloMessage message)
    {
        if (garterexSteamP2pSession.Instance)
        {
            garterexSteamP2pSession.Instance.OnMessageHello(message);
        }
    }

    public static void ReceiveHelloBack(HelloBackMessage message)
    {
        if (garterexSteamP2pSession.Instance)
        {
            garterexSteamP2pSession.Instance.OnMessageHelloBack(message);
        }
    }

    /// <summary>
    /// Drops the data silently when no session exists. Only the two Target types read targetId.
    /// AllReliable and OtherReliable take their recipients from the session's member lists through
    /// SendData, OnlyServerUnreliable sends to the session's ServerId, and any other type sends
    /// nothing. The bool passed on selects reliable delivery.
    /// </summary>
    public static void SendToTarget(P2PSendTargetType targetType, ulong targetId, byte[] data)
    {
        if (!garterexSteamP2pSession.Instance)
        {
            return;
        }

        if (targetType == P2PSendTargetType.AllReliable)
        {
            garterexSteamWrapper.SendData(garterexSteamP2pSession.Instance.AllMemberId, data, true);
        }
        else if (targetType == P2PSendTargetType.OnlyServerUnreliable)
        {
            garterexSteamWrapper.SendP2pData(garterexSteamP2pSession.Instance.ServerId, data, false);
        }
        else if (targetType == P2PSendTargetType.OtherReliable)
        {
            garterexSteamWrapper.SendData(garterexSteamP2pSession.Instance.OtherMemberId, data, true);
        }
        else if (targetType == P2PSendTargetType.TargetReliable)
        {
            garterexSteamWrapper.SendP2pData(targetId, data, true);
        }
        else if (targetType == P2PSendTargetType.TargetUnreliable)
        {
            garterexSteamWrapper.SendP2pData(targetId, data, false);
        }
    }

    public static void ReceiveData(Action<byte[], ulong> callback)
    {
        garterexSteamWrapper.ReceiveNet(callback);
    }

    /// <summary>
    /// Skipped when there is no session, so battles started before a session exists are not
    /// counted.
    /// </summary>
    public static void CountNewBattle()
    {
        if (garterexSteamP2pSession.Instance)
        {
            garterexSteamP2pSession.Instance.CountNewBattle();
        }
    }

    public static int GetMatchCount()
    {
        return garterexSteamP2pSession.Instance.BattleCount;
    }

    public static string GetSelfName()
    {
        return SteamFriends.GetPersonaName();
    }

    public static string GetRivalName()
    {
        // RivalId is held as a ulong and is cast back to a CSteamID for the persona lookup.
        return SteamFriends.GetFriendPersonaName((CSteamID)garterexSteamP2pSession.Instance.RivalId);
    }

    public static void SendHelloMessage()
    {
        garterexSteamP2pSession.Instance.SendHello();
    }

    public static bool HasReceivedHello()
    {
        return garterexSteamP2pSession.Instance.ReceivedHello;
    }

    /// <summary>
    /// Only index 1 can report pressed, and only when the extra content is unlocked. No input is
    /// read here.
    /// </summary>
    public static bool IsSpecialKeyOnPressed(int index)
    {
        if (index == 1)
        {
            if (extraContentUnlocked)
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Uses three ranges. Indexes 0–5 always get YiNeiBao, 6–11 get YiNeiBao when unlocked and
    /// YinDiAiLouXi otherwise, and anything else, negatives included, gets KaMingSu. For example,
    /// index 8 without the unlock returns YinDiAiLouXi, and index 12 returns KaMingSu.
    /// </summary>
    public static garterexPrefabManager.PawnPackState GetPawnStateByIndex(int index)
    {
        if (index >= 0 && index < 6)
        {
            return garterexPrefabManager.PawnPackState.YiNeiBao;
        }

        if (index >= 6 && index < 12)
        {
            if (extraContentUnlocked)
            {
                return garterexPrefabManager.PawnPackState.YiNeiBao;
            }
            else
            {
                return garterexPrefabManager.PawnPackState.YinDiAiLouXi;
            }
        }

        return garterexPrefabManager.PawnPackState.KaMingSu;
    }

    /// <summary>
    /// Draws with GUILayout, so it works only when called during an OnGUI pass. In offline game
    /// mode it shows a single Offline box, and with Steam not initialised it draws nothing.
    /// </summary>
    public static void ShowPlatformDebugInfo()
    {
        if (garterexGame.IsGameMode())
        {
            GUILayout.Box("Offline");
            return;
        }

        if (!SteamManager.Initialized)
        {
            return;
        }

        GUILayout.Box($"SW SelfId: {garterexSteamWrapper.SelfId}");
        GUILayout.Box($"SW Lobby: {garterexSteamWrapper.LobbyId}");
        GUILayout.Box($"SW CurrentState: {garterexSteamWrapper.CurrentState}");
        GUILayout.Box("SW IsCurrentLobbyMemberCountReady: " + garterexSteamWrapper.IsPeerReady());
        GUILayout.Box($"SW CurrentLobbyMemberCount: {garterexSteamWrapper.SessionMemberCount()}");
        // Session ids are shown only while a session exists; the wrapper lines above appear
        // whenever Steam is initialised.
        if (garterexSteamP2pSession.Instance)
        {
            GUILayout.Box($"session lobby id: {garterexSteamP2pSession.Instance.LobbyId}");
            GUILayout.Box($"session player id: {garterexSteamP2pSession.Instance.LeftPlayerId} - {garterexSteamP2pSession.Instance.RightPlayerId}");
        }
    }

    /// <summary>
    /// Polls the Space key once per call, so it must be called every frame to catch the press.
    /// </summary>
    public static void HandleAddFriendKey()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            garterexSteamWrapper.OpenAddFriend();
        }
    }

    public static void OpenSteamControllersPage()
    {
        // Any exception that GetAppId throws for an unknown config value surfaces here.
        Application.OpenURL("steam://controllerconfig/" + GetAppId());
    }

    /// <summary>
    /// Runs in stages: a notice screen until Space is pressed, a wait for Steam, lobby creation,
    /// then waiting for a friend. It ends once a peer is ready and does not set a game mode.
    /// </summary>
    public static IEnumerator InviteFriendRoutine(garterexGame_LobbyView view)
    {
        view.SetState(garterexGame_LobbyView.State.NetworkNotice);
        while (true)
        {
            // F1 only switches the view; the loop keeps waiting for Space.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                view.SetState(garterexGame_LobbyView.State.LearnKnowledge);
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                break;
            }

            yield return null;
        }

        // Re-sets NetworkError every frame while Steam is unavailable, with no timeout.
        while (!garterexSteamWrapper.IsSteamAvailable())
        {
            view.SetState(garterexGame_LobbyView.State.NetworkError);
            yield return null;
        }

        // The quick-match path passes false here instead of true.
        garterexSteamWrapper.CreateLobby(true);
        view.SetState(garterexGame_LobbyView.State.CreatingLobby);
        while (garterexSteamWrapper.CurrentState == garterexSteamWrapper.State.LobbyCreating)
        {
            yield return null;
        }

        view.SetState(garterexGame_LobbyView.State.WaitingForFriend);
        // The yield comes before the key check, so each press of Space on a resumed frame sends
        // the invite again, until a peer is ready.
        while (!garterexSteamWrapper.IsPeerReady())
        {
            yield return null;
            if (Input.GetKeyDown(KeyCode.Space))
            {
                garterexSteamWrapper.InviteFriend();
            }
        }
    }

    /// <summary>
    /// Waits with no timeout for Steam, then for a ready peer, then for a matching version. A
    /// version mismatch keeps the view on VersionError indefinitely. The final yield adds one more
    /// frame before the routine completes.
    /// </summary>
    public static IEnumerator AcceptInvitationRoutine(garterexGame_LobbyView view)
    {
        while (!garterexSteamWrapper.IsSteamAvailable())
        {
            view.SetState(garterexGame_LobbyView.State.NetworkError);
            yield return null;
        }

        while (!garterexSteamWrapper.IsPeerReady())
        {
            yield return null;
        }

        while (!garterexSteamWrapper.IsMatchVersion())
        {
            view.SetState(garterexGame_LobbyView.State.VersionError);
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Joins another lobby if the lobby list has one; otherwise it creates its own lobby and waits.
    /// The creator ends as OnlineServer and the joiner as OnlineClient.
    /// </summary>
    public static IEnumerator QuickMatchRoutine(garterexGame_LobbyView view)
    {
        view.SetState(garterexGame_LobbyView.State.NetworkNotice);
        while (true)
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                view.SetState(garterexGame_LobbyView.State.LearnKnowledge);
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                break;
            }

            yield return null;
        }

        while (!garterexSteamWrapper.IsSteamAvailable())
        {
            view.SetState(garterexGame_LobbyView.State.NetworkError);
            yield return null;
        }

        List<CSteamID> lobbyList = null;
        Debug.Log("QuickMatch_Co : RequestLobbyList");
        // lobbyList stays null until the callback fires, and the loop below uses that to detect
        // the reply. An empty list still ends the wait.
        garterexSteamWrapper.RequestLobbyList(x => lobbyList = x);
        view.SetState(garterexGame_LobbyView.State.RequestLobbyList);
        while (lobbyList == null)
        {
            yield return null;
        }

        // Removes this client's own lobby so it never joins itself. The loop below also skips any
        // further copy of that id.
        lobbyList.Remove(garterexSteamWrapper.LobbyId);
        Debug.Log($"QuickMatch_Co : lobbyList.Count: " + lobbyList.Count);
        if (lobbyList.Count > 0)
        {
            CSteamID joinLobby = CSteamID.Nil;
            foreach (var id in lobbyList)
            {
                if (id != garterexSteamWrapper.LobbyId)
                {
                    joinLobby = id;
                    break;
                }
            }

            Debug.Log($"QuickMatch_Co : JoinLobby: " + joinLobby);
            // After joining, the routine falls through to wait for a peer and then becomes
            // OnlineClient.
            garterexSteamWrapper.JoinLobby(joinLobby);
        }
        else
        {
            Debug.Log($"QuickMatch_Co : CreateLobby");
            garterexSteamWrapper.CreateLobby(false);
            view.SetState(garterexGame_LobbyView.State.CreatingLobby);
            while (garterexSteamWrapper.CurrentState == garterexSteamWrapper.State.LobbyCreating)
            {
                yield return null;
            }

            Debug.Log($"QuickMatch_Co : wait");
            view.SetState(garterexGame_LobbyView.State.WaitingRandomMatch);
            while (!garterexSteamWrapper.IsPeerReady())
            {
                yield return null;
            }

            Debug.Log($"QuickMatch_Co : CurrentLobbyMemberCountTwo");
            // The creator becomes the server and returns early, skipping the client assignment
            // below.
            garterexBoot.CurrentGameModeType = GameModeType.OnlineServer;
            yield break;
        }

        while (!garterexSteamWrapper.IsPeerReady())
        {
            yield return null;
        }

        garterexBoot.CurrentGameModeType = GameModeType.OnlineClient;
    }

    /// <summary>
    /// Returns false when the config forbids the app-id file and Awake found one, or when the
    /// config requires Steam and SteamManager is not initialised. It returns true otherwise,
    /// including when both config flags are off.
    /// </summary>
    public static bool gpz()
    {
        if (garterexBoot.Config.NoAppIdTxtFile && appIdFileExists)
        {
            Debug.LogError("app id file exist");
            return false;
        }

        if (garterexBoot.Config.CheckSteamInit && !SteamManager.Initialized)
        {
            return false;
        }

        return true;
    }

    public static void RegisterInputManager()
    {
        RefreshControllers();
        // Refreshes once up front, then again on later joystick disconnects.
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
    }

    public static void UnregisterInputManager()
    {
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
    }

    /// <summary>
    /// Ignores controllers that are not joysticks, and ignores a second joystick disconnect in the
    /// same frame.
    /// </summary>
    private static void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        if (args.controllerType != ControllerType.Joystick)
        {
            return;
        }

        if (lastDisconnectFrame == Time.frameCount)
        {
            return;
        }

        lastDisconnectFrame = Time.frameCount;
        RefreshControllers();
    }

    public static void RefreshControllers()
    {
    }

    public static void SetControllerVibration(Player player, bool state)
    {
    }
}
