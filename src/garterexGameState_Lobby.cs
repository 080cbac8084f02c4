/*
 * Runs the lobby step between the main menu and the select screen, turning the chosen menu entry
 * into a game mode and building the matching peer-to-peer session before the match starts. OnEnter
 * shows the view and starts EnterRoutine on the game instance; EnterRoutine then UpdateRoutine
 * then ExitRoutine each set the phase and start the next as a new coroutine. The last one changes
 * the state machine to garterexGameState_Select. Setup reads and writes the shared garterexBoot
 * menu index and game mode. If a session already exists, all setup is skipped and the state just
 * passes through.
 */
using System;
using System.Collections;
using UnityEngine;

public class garterexGameState_Lobby : FSMHelper.BaseFSMState {
    private enum Phase {
        Enter,
        Update,
        Exit
    }

    /// <summary>
    /// Set by the constructor, so it refers to the most recently constructed lobby state.
    /// </summary>
    private static garterexGameState_Lobby instance;
    /// <summary>
    /// Written only by the three routines; Update switches on it.
    /// </summary>
    private Phase state;
    private garterexGame_LobbyView view;

    public static garterexGameState_Lobby Instance {
        get {
            return instance;
        }
    }

    public garterexGameState_Lobby() {
        instance = this;
        // The view is fetched once here, so garterexGame.Instance and its LobbyView must already
        // exist when this state is constructed.
        this.view = garterexGame.Instance.LobbyView;
    }

    public garterexGame_LobbyView View {
        get {
            return this.view;
        }
    }

    public override void OnEnter() {
        this.view.gameObject.SetActive(true);
        garterexGame.Instance.StartCoroutine(EnterRoutine());
    }

    public override void OnExit() {
        this.view.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every phase is a no-op here because the work happens in the coroutines; the default case is
    /// reached only if the phase holds a value outside the enum.
    /// </summary>
    public override void Update() {
        switch (this.state) {
            case Phase.Enter: {
                break;
            }
            case Phase.Update: {
                break;
            }
            case Phase.Exit: {
                break;
            }
            default: {
                throw new ArgumentOutOfRangeException();
            }
        }
    }

    public override void CollectTypesAndStructureType(ref FSMHelper.FSMStateType a_eStructureType, ref System.Collections.Generic.List<Type> a_oFSMStateTypeList) {
    }

    private IEnumerator EnterRoutine() {
        this.state = Phase.Enter;
        this.view.HideAll();
        Debug.Log("garterexBoot.CurrentMenuIndex : " + garterexBoot.CurrentMenuIndex);
        // With a session already open, both switches are skipped and the routine goes straight to
        // hiding the view and moving on.
        if (!garterexMultiPlatformManager.HasP2pSession()) {
            switch (garterexBoot.CurrentMenuIndex) {
                // QuickMatch and _End do not assign CurrentGameModeType in this switch, so the
                // second switch dispatches on whatever value it holds once the routine returns.
                case MenuIndex.QuickMatch: {
                    yield return RunQuickMatch();
                    break;
                }
                case MenuIndex.AcceptInvitation: {
                    garterexBoot.CurrentGameModeType = GameModeType.OnlineClient;
                    yield return RunAcceptInvitation();
                    break;
                }
                case MenuIndex._End: {
                    break;
                }
                // The local modes only record the mode here; the session is built by
                // StartLocalMatch in the second switch.
                case MenuIndex.Arcade: {
                    garterexBoot.CurrentGameModeType = GameModeType.Arcade;
                    break;
                }
                case MenuIndex.Single: {
                    garterexBoot.CurrentGameModeType = GameModeType.SingleChooseRival;
                    break;
                }
                case MenuIndex.VersusFree: {
                    garterexBoot.CurrentGameModeType = GameModeType.VersusFree;
                    break;
                }
                case MenuIndex.VersusBanPick: {
                    garterexBoot.CurrentGameModeType = GameModeType.VersusBanPick;
                    break;
                }
                case MenuIndex.Watch: {
                    garterexBoot.CurrentGameModeType = GameModeType.Watch;
                    break;
                }
                case MenuIndex.InviteFriend: {
                    garterexBoot.CurrentGameModeType = GameModeType.OnlineServer;
                    yield return RunInviteFriend();
                    break;
                }
                default: {
                    throw new ArgumentOutOfRangeException();
                }
            }
            Debug.Log("garterexBoot.CurrentGameModeType : " + garterexBoot.CurrentGameModeType);
            // SingleRandomRival is never assigned by the first switch, so it is reached only if
            // the mode already held that value.
            switch (garterexBoot.CurrentGameModeType) {
                case GameModeType.Arcade:
                case GameModeType.SingleChooseRival:
                case GameModeType.SingleRandomRival:
                case GameModeType.VersusFree:
                case GameModeType.VersusBanPick:
                case GameModeType.Watch: {
                    yield return StartLocalMatch();
                    break;
                }
                case GameModeType.OnlineServer: {
                    yield return StartOnlineServer();
                    break;
                }
                case GameModeType.OnlineClient: {
                    yield return StartOnlineClient();
                    break;
                }
                default: {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }
        // The view is hidden and one frame passes before UpdateRoutine starts as a separate
        // coroutine.
        this.view.gameObject.SetActive(false);
        yield return null;
        garterexGame.Instance.StartCoroutine(UpdateRoutine());
    }

    /// <summary>
    /// Each of the last two routines sets its phase and waits one frame, so the select state is
    /// entered about two frames after EnterRoutine ends.
    /// </summary>
    private IEnumerator UpdateRoutine() {
        this.state = Phase.Update;
        yield return null;
        garterexGame.Instance.StartCoroutine(ExitRoutine());
    }

    private IEnumerator ExitRoutine() {
        this.state = Phase.Exit;
        yield return null;
        base.ChangeState(typeof(garterexGameState_Select), null);
    }

    /// <summary>
    /// Local play passes true to the session, sender and receiver and uses the world server plus
    /// arcade mode; yield break ends it in the same frame.
    /// </summary>
    private IEnumerator StartLocalMatch() {
        garterexMultiPlatformManager.CreateP2pSession(true);
        garterexMessageSender.Create(true);
        garterexMessageReceiver.Create(true);
        p2pNetEntityManager.Create();
        p2pWorldServer.Create();
        garterexArcadeMode.Create();
        yield break;
    }

    private IEnumerator RunInviteFriend() {
        yield return garterexMultiPlatformManager.InviteFriendRoutine(this.view);
    }

    private IEnumerator RunAcceptInvitation() {
        yield return garterexMultiPlatformManager.AcceptInvitationRoutine(this.view);
    }

    private IEnumerator RunQuickMatch() {
        yield return garterexMultiPlatformManager.QuickMatchRoutine(this.view);
    }

    /// <summary>
    /// The host puts its own name in the true slot and the rival's in the false slot, then sends a
    /// hello and shows Connecting until the peer's hello arrives.
    /// </summary>
    private IEnumerator StartOnlineServer() {
        garterexMultiPlatformManager.CreateP2pSession(false);
        garterexMessageSender.Create(false);
        garterexMessageReceiver.Create(false);
        p2pNetEntityManager.Create();
        p2pWorldServer.Create();
        garterexHUDManager.Instance.SetPlayerName(true, garterexMultiPlatformManager.GetSelfName());
        garterexHUDManager.Instance.SetPlayerName(false, garterexMultiPlatformManager.GetRivalName());
        garterexMultiPlatformManager.SendHelloMessage();
        this.view.SetState(garterexGame_LobbyView.State.Connecting);
        // Checks once per frame; nothing else ends this wait.
        while (!garterexMultiPlatformManager.HasReceivedHello()) {
            yield return null;
        }
        this.view.HideAll();
        yield return null;
        // The lobby is left only after the hello exchange, one frame after the view is hidden.
        garterexMultiPlatformManager.LeaveCurrentLobby();
    }

    /// <summary>
    /// Same as StartOnlineServer except that it creates p2pWorldClient and swaps the name slots, so
    /// the rival's name takes the true slot.
    /// </summary>
    private IEnumerator StartOnlineClient() {
        garterexMultiPlatformManager.CreateP2pSession(false);
        garterexMessageSender.Create(false);
        garterexMessageReceiver.Create(false);
        p2pNetEntityManager.Create();
        p2pWorldClient.Create();
        garterexHUDManager.Instance.SetPlayerName(true, garterexMultiPlatformManager.GetRivalName());
        garterexHUDManager.Instance.SetPlayerName(false, garterexMultiPlatformManager.GetSelfName());
        garterexMultiPlatformManager.SendHelloMessage();
        this.view.SetState(garterexGame_LobbyView.State.Connecting);
        while (!garterexMultiPlatformManager.HasReceivedHello()) {
            yield return null;
        }
        this.view.HideAll();
        yield return null;
        garterexMultiPlatformManager.LeaveCurrentLobby();
    }
}
