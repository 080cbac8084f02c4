/*
 * Holds the one game object that caches its five views, hides them and then hands control to a
 * state machine built in Start and stepped on each physics tick in FixedUpdate. The static
 * Instance, PlayerLeft and PlayerRight accessors depend on Awake having set ms_i, and the players
 * exist only after CreatePlayers. While the pause panel is hidden, a command from either input
 * device sets the pause flag, pauses audio and opens the panel, and closing it undoes both.
 * RestartFromStart and ShutDownThenRestart tear down players, effects, tweens and network
 * singletons and reload scene index 1, and the static queries classify
 * garterexBoot.CurrentGameModeType.
 */
using UnityEngine;
using UnityEngine.Scripting;
using DG.Tweening;

public class garterexGame : MonoBehaviour
{
    public garterexPlayer PlayerPrefab;
    public SpriteRenderer MaskRenderer;
    /// <summary>
    /// The three-argument Color constructor sets alpha to 1, so the default is an opaque grey of
    /// 0.45 in each channel.
    /// </summary>
    public Color MaskRendererColor = new Color(0.45f, 0.45f, 0.45f);
    public bool TenosynovitisMode;
    garterexPlayer m_pl;
    garterexPlayer m_pr;
    garterexGame_SplashView m_vSplash;
    garterexGame_MenuView m_vMenu;
    garterexGame_LobbyView m_vLobby;
    garterexGame_SelectView m_vSelect;
    garterexGame_BattleView m_vBattle;
    /// <summary>
    /// Assigned in Awake, so when more than one garterexGame wakes, the last one to do so is what
    /// every static accessor reads.
    /// </summary>
    static garterexGame ms_i;
    garterexGameStateMachine m_fsm;
    bool m_isPause;
    /// <summary>
    /// Set true in Awake and cleared by RestartFromStart just before the scene reload; callers only
    /// read it through DestroyAssert.
    /// </summary>
    bool m_destroyAssert;

    /// <summary>
    /// These dereference ms_i, so reading them before any Awake has run throws a
    /// NullReferenceException.
    /// </summary>
    public static garterexPlayer PlayerLeft { get => ms_i.m_pl; }
    public static garterexPlayer PlayerRight { get => ms_i.m_pr; }
    public garterexGame_SplashView SplashView { get => m_vSplash; }
    public garterexGame_MenuView MenuView { get => m_vMenu; }
    public garterexGame_LobbyView LobbyView { get => m_vLobby; }
    public garterexGame_SelectView SelectView { get => m_vSelect; }
    public garterexGame_BattleView BattleView { get => m_vBattle; }
    public static garterexGame Instance { get => ms_i; }
    public bool IsPause { get => m_isPause; }
    public bool DestroyAssert { get => m_destroyAssert; }

    void Awake()
    {
        Application.targetFrameRate = 60;
        // With automatic simulation off, 2D physics only advances when Physics2D.Simulate is
        // called explicitly.
        Physics2D.autoSimulation = false;

        ms_i = this;
        m_destroyAssert = true;
        // Passing true includes inactive children, so views that are disabled in the scene are
        // still found and cached.
        m_vSplash = GetComponentInChildren<garterexGame_SplashView>(true);
        m_vMenu = GetComponentInChildren<garterexGame_MenuView>(true);
        m_vLobby = GetComponentInChildren<garterexGame_LobbyView>(true);
        m_vSelect = GetComponentInChildren<garterexGame_SelectView>(true);
        m_vBattle = GetComponentInChildren<garterexGame_BattleView>(true);
    }

    void Start()
    {
        garterexInputDeviceManager.SetDevicesEnabled(true);

        garterexPlayerPrefsCenter.CheckToAddPrefsItem();
        garterexPlayerPrefsCenter.CheckToDeletePrefsItem();

        // Every view is made inactive before the state machine exists, so no view is left showing
        // from the scene when the first state starts.
        m_vSplash.gameObject.SetActive(false);
        m_vMenu.gameObject.SetActive(false);
        m_vLobby.gameObject.SetActive(false);
        m_vSelect.gameObject.SetActive(false);
        m_vBattle.gameObject.SetActive(false);

        // States read views through garterexGame.Instance (the battle state's constructor takes
        // BattleView), so the machine is only built here, after Awake has cached the views.
        m_fsm = new garterexGameStateMachine(this);
        m_fsm.Start();
    }

    void FixedUpdate()
    {
        // The machine is stepped at the fixed timestep, so each state's Update runs once per
        // physics tick rather than once per rendered frame.
        m_fsm.FixedUpdate();

        // Input is polled only while the panel is hidden, so a command held or repeated while
        // paused cannot reopen it.
        if (!garterexHUDManager.Instance.GetPausePanel().IsShown())
        {
            if (garterexInputDeviceManager.Device0.OnCommand || garterexInputDeviceManager.Device1.OnCommand)
            {
                m_isPause = true;
                garterexAudio.PauseAll();
                // _OnCloseQuit is the close callback that clears m_isPause and resumes audio.
                garterexHUDManager.Instance.GetPausePanel().ShowPanel(_OnCloseQuit);
            }
        }
    }

    void OnDestroy()
    {
        // A throw from DestroyState is logged and swallowed so it does not escape OnDestroy, and
        // in that case m_fsm is not nulled.
        try
        {
            if (m_fsm != null)
            {
                m_fsm.DestroyState();
                m_fsm = null;
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log("garterexGame destroyed exception : " + ex);
        }
    }

    [ContextMenu("LogState")]
    void _LogState()
    {
        m_fsm.LogCurrentState();
    }

    public bool IsInBattle()
    {
        return m_fsm.IsSpecificState(typeof(garterexGameState_Battle));
    }

    public bool IsInSelect()
    {
        return m_fsm.IsSpecificState(typeof(garterexGameState_Select));
    }

    public void CreatePlayers()
    {
        // Destroy is deferred to the end of the frame, so old and new players coexist briefly, and
        // Instantiate with true keeps the prefab's world pose while parenting it under this
        // object.
        if (m_pl) Destroy(m_pl.gameObject);
        if (m_pr) Destroy(m_pr.gameObject);
        m_pl = Instantiate(PlayerPrefab, transform, true);
        m_pl.Team = garterexPlayer.TeamType.Left;
        m_pr = Instantiate(PlayerPrefab, transform, true);
        m_pr.Team = garterexPlayer.TeamType.Right;
    }

    public garterexPlayer GetPlayer(bool left)
    {
        if (left)
            return m_pl;
        else
            return m_pr;
    }

    public void RestartFromStart()
    {
        // The event manager's lock is lowered only while both players destroy their objects, then
        // raised again.
        garterexEventManager.Instance.Lock = false;
        if (PlayerLeft) PlayerLeft.DestroyGameObjects();
        if (PlayerRight) PlayerRight.DestroyGameObjects();
        garterexEventManager.Instance.Lock = true;
        a3EffectPool.DespawnAll();
        // Passing false kills every running tween without jumping it to its end state.
        DOTween.KillAll(false);
        garterexMomentDirector.Instance.OnGameRestart();
        garterexInputDeviceManager.SetDevicesEnabled(true);
        m_destroyAssert = false;
        StopAllCoroutines();

        // Loads build index 1; Unity finishes the load on the next frame, so the audio resume
        // below still runs in this frame.
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        garterexAudio.ResumeAll();
    }

    public void ShutDownThenRestart()
    {
        Debug.Log("ShutDownThenRestart");

        garterexInputDeviceManager.SetDevicesEnabled(true);

        // Both time scales drop to 0 and the component is disabled, so FixedUpdate stops stepping
        // the state machine during teardown.
        TimeScaleTree.Instance.General.Scale01 = 0;
        TimeScaleTree.Instance.Moment.Scale01 = 0;
        enabled = false;
        garterexHUDManager.Instance.SetPlayerName(true, "");
        garterexHUDManager.Instance.SetPlayerName(false, "");
        garterexHUDManager.Instance.SetPing(true, -1f);
        garterexHUDManager.Instance.SetPing(false, -1f);
        garterexHUDManager.Instance.SetRivalInteractTipVisible(false);
        garterexMultiPlatformManager.DestroyP2pSession();
        // The reload is requested between the P2P session teardown and the lobby and network
        // shutdowns, all in the same frame.
        RestartFromStart();
        garterexMultiPlatformManager.ResetCurrentLobby();
        p2pWorldServer.Annihilate();
        p2pWorldClient.Shutdown();
        p2pNetEntityManager.Shutdown();
        garterexMessageSender.Shutdown();
        garterexMessageReceiver.Shutdown();
        garterexArcadeMode.DestroyInstance();
    }

    /// <summary> 屬於遊戲模式 </summary>
    public static bool IsGameMode()
    {
        var t = garterexBoot.CurrentGameModeType;
        // Lists seven mode types; OnlineClient is not among them, so a client gets false here.
        return t == GameModeType.Arcade || t == GameModeType.SingleChooseRival || t == GameModeType.SingleRandomRival ||
            t == GameModeType.VersusFree || t == GameModeType.VersusBanPick || t == GameModeType.Watch || t == GameModeType.OnlineServer;
    }

    /// <summary> 屬於遊戲模式_第一線路 </summary>
    public static bool IsGameModeLocal()
    {
        var t = garterexBoot.CurrentGameModeType;
        // Same as IsGameMode minus OnlineServer, so both online roles get false.
        return t == GameModeType.Arcade || t == GameModeType.SingleChooseRival || t == GameModeType.SingleRandomRival ||
            t == GameModeType.VersusFree || t == GameModeType.VersusBanPick || t == GameModeType.Watch;
    }

    /// <summary> 是連線模式的伺服器 </summary>
    public static bool IsOnLineServer()
    {
        return garterexBoot.CurrentGameModeType == GameModeType.OnlineServer;
    }

    /// <summary> 是連線模式的客戶 </summary>
    public static bool IsOnLineClient()
    {
        return garterexBoot.CurrentGameModeType == GameModeType.OnlineClient;
    }

    /// <summary> 是連線模式 </summary>
    public static bool IsOnlineMode()
    {
        return IsOnLineServer() || IsOnLineClient();
    }

    /// <summary> 取得伺服器戰鬥格數.沒有伺服器會回-1 </summary>
    public static int GetCurrentFrame()
    {
        // A server reports ServerFrame and a client its LocalFrame; in any other mode a live
        // p2pWorldServer still supplies ServerFrame, for example an Arcade game, and -1 is
        // returned when the needed instance is absent.
        if (IsOnLineServer())
            return p2pWorldServer.Instance ? p2pWorldServer.Instance.ServerFrame : -1;
        else if (IsOnLineClient())
            return p2pWorldClient.Instance ? p2pWorldClient.Instance.LocalFrame : -1;
        else
        {
            if (p2pWorldServer.Instance)
                return p2pWorldServer.Instance.ServerFrame;
            else
                return -1;
        }
    }

    /// <summary> 關卡中有選角 </summary>
    public static bool HasChooseRival()
    {
        // True for every mode except VersusBanPick.
        return garterexBoot.CurrentGameModeType != GameModeType.VersusBanPick;
    }

    /// <summary> 關卡中可以取得其他角色 </summary>
    public static bool CanGetOtherRival()
    {
        // Same rule as HasChooseRival: only VersusBanPick returns false.
        return garterexBoot.CurrentGameModeType != GameModeType.VersusBanPick;
    }

    void _OnCloseQuit()
    {
        m_isPause = false;
        garterexAudio.ResumeAll();
    }
}
