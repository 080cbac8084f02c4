/*
 * Runs the battle phase. OnEnter centres the camera, shows the battle view, restarts both players,
 * begins the WanGod entity and starts coroutines on garterexGame. Each FSM tick, Update pairs the
 * players as rivals, sets the time scales from the pause and moment flags, and then either runs
 * one step of server logic (local and online server) or handles the client's buffered moment data.
 * One coroutine sequences the intro (bench, first fight, second pawn) and another waits for one
 * side to be wiped out. It then updates arcade progress, shows the game-over result and fades into
 * _ReturnToMenu, which reloads through RestartFromStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class garterexGameState_Battle : FSMHelper.BaseFSMState
{
    /// <summary>
    /// Set in the constructor, so it points at the most recently constructed battle state.
    /// </summary>
    static garterexGameState_Battle ms_i;
    garterexGame_BattleView m_view;

    public static garterexGameState_Battle Instance { get => ms_i; }
    public garterexGameState_Battle()
    {
        ms_i = this;
        // Reads the game's cached BattleView, so garterexGame.Awake must have run before the state
        // machine constructs this state.
        m_view = garterexGame.Instance.BattleView;
    }

    public garterexGame_BattleView View { get => m_view; }

    public override void OnExit()
    {

    }

    void _ReturnToMenu()
    {
        // Runs as the completion callback of the final fade. It hides the view, resets camera
        // effects, removes WanGod and sets SkipMenu before the scene is reloaded.
        m_view.gameObject.SetActive(false);
        garterexBattleCamera.Instance.ResetEffects();
        p2pNetEntityManager.Instance.DestroyWanGod();
        garterexBoot.SkipMenu = true;
        garterexGame.Instance.RestartFromStart();
    }

    public override void Update()
    {
        // Bounds are reset and rivals reassigned on every tick, not once on entry.
        garterexBattleCamera.Instance.ResetToBounds();

        var pl = garterexGame.PlayerLeft;
        var pr = garterexGame.PlayerRight;

        pl.SetBattleViewPackInfo();
        pr.SetBattleViewPackInfo();

        pl.AssignRivalPawn(pr);
        pr.AssignRivalPawn(pl);

        if (garterexGame.IsGameModeLocal())
        {
            // While locally paused, both clocks are frozen and the server runs its AsDefault step
            // instead of normal battle logic.
            if (garterexGame.Instance.IsPause)
            {
                TimeScaleTree.MomentScale = 0;
                TimeScaleTree.GeneralScale = 0;
                p2pWorldServer.Instance.RunLogicAsDefaultOfBattleStateOnce();
            }
            else
            {
                TimeScaleTree.MomentScale = 1;

                if (garterexMomentDirector.Instance.InMoment)
                {
                    // During a moment, the moment clock stays at 1 while general time runs at 0.1
                    // in a die moment and stops otherwise. For example, 1 s of general time then
                    // takes 10 s.
                    TimeScaleTree.GeneralScale = garterexMomentDirector.Instance.InDieMoment ? 0.1f : 0;
                    p2pWorldServer.Instance.RunLogicAsIdleOfBattleStateOnce(false);
                }
                else
                {
                    TimeScaleTree.GeneralScale = 1;
                    // The flag passed to the server step is false for local play and true in the
                    // online-server branch below.
                    p2pWorldServer.Instance.RunLogicOfBattleStateOnce(false);
                }
            }
        }
        else if (garterexGame.IsOnLineServer())
        {
            TimeScaleTree.MomentScale = 1;

            if (garterexMomentDirector.Instance.InMoment)
            {
                TimeScaleTree.GeneralScale = garterexMomentDirector.Instance.InDieMoment ? 0.1f : 0;
                p2pWorldServer.Instance.RunLogicAsIdleOfBattleStateOnce(true);
            }
            else
            {
                TimeScaleTree.GeneralScale = 1;
                p2pWorldServer.Instance.RunLogicOfBattleStateOnce(true);
            }
        }
        else if (garterexGame.IsOnLineClient())
        {
            // The client mirrors the server's time scales but runs no server logic; it only drains
            // its moment buffer.
            TimeScaleTree.MomentScale = 1;
            
            if (garterexMomentDirector.Instance.InMoment)
            {
                TimeScaleTree.GeneralScale = garterexMomentDirector.Instance.InDieMoment ? 0.1f : 0;
            }
            else
            {
                TimeScaleTree.GeneralScale = 1;
            }
            
            p2pWorldClient.Instance.HandleMomentBufferedBuffer();
        }
        else
        {
            // Reached for any mode that is neither local nor an online server or client.
            Debug.LogError("Impossible!");
        }

        // Runs for every non-local mode, including both online roles.
        if (!garterexGame.IsGameModeLocal())
            garterexMultiPlatformManager.HandleAddFriendKey();
    }

    public override void CollectTypesAndStructureType(
        ref FSMHelper.FSMStateType a_eStructureType,
        ref List<System.Type> a_oFSMStateTypeList)
    {

    }

    public override void OnEnter()
    {
        Transform tr = garterexBattleCamera.Instance.transform;
        // Centres x and y on the origin while keeping the camera's depth.
        tr.position = new Vector3(0, 0, tr.position.z);
        garterexBattleCamera.Instance.SetOrthographicSize(7.5f);
        garterexHUDManager.Instance.Loading.FadeToAdvance(false, 0, 2, null, null);
        m_view.gameObject.SetActive(true);
        m_view = garterexGame.Instance.BattleView;
        m_view.GetPackByIsP1(true).WinResult.gameObject.SetActive(false);
        m_view.GetPackByIsP1(false).WinResult.gameObject.SetActive(false);
        Debug.Log("battle start!!");

        // Both players restart before WanGod begins.
        garterexGame.PlayerLeft.Restart();
        garterexGame.PlayerRight.Restart();
        p2pNetEntityManager.GetWanGod().Begin();

        // Coroutines run on the garterexGame component, so its StopAllCoroutines in
        // RestartFromStart ends them. The intro runs only in game modes, while the game-over
        // watcher runs in every mode.
        if (garterexGame.IsGameMode())
            garterexGame.Instance.StartCoroutine(_YieldForFightAnimationPlay());

        garterexHudSpikeController.Instance.RefreshAllPacks();
        garterexGame.Instance.StartCoroutine(_YieldCheckWhenGameIsOver());
    }

    IEnumerator _YieldForFightAnimationPlay()
    {
        var pl = garterexGame.PlayerLeft;
        var pr = garterexGame.PlayerRight;
        if (garterexGame.IsGameMode())
        {
            // Events are sent in sequence, left player first, and the loop below then polls once
            // per frame until both players report AllOnBench.
            yield return pl.CorSendEvent_AllOnBench();
            yield return pr.CorSendEvent_AllOnBench();
        }

        Debug.Log("wait for all on bench!!");
        while ((pl.CurrentState != garterexPlayer.State.AllOnBench) ||
            (pr.CurrentState != garterexPlayer.State.AllOnBench))
        {
            yield return null;
        }

        if (garterexGame.IsGameMode())
        {
            yield return pl.CorSendEvent_FirstPawnFight(true);
            yield return pr.CorSendEvent_FirstPawnFight(true);
        }

        Debug.Log("wait for first pawn fight..");
        while ((pl.CurrentState != garterexPlayer.State.FirstPawnFight) ||
            (pr.CurrentState != garterexPlayer.State.FirstPawnFight))
        {
            yield return null;
        }
        Debug.Log("first pawn fight!");

        if (garterexGame.IsGameMode())
        {
            // One coroutine per player, so each side brings in its second pawn independently when
            // its own first pawn dies.
            garterexGame.Instance.StartCoroutine(_YieldOnAllOnBoard(pl));
            garterexGame.Instance.StartCoroutine(_YieldOnAllOnBoard(pr));
        }
    }

    static IEnumerator _YieldOnAllOnBoard(garterexPlayer a_player)
    {
        while (!a_player.GetIsFirstPawnBattleDead())
        {
            yield return null;
        }

        // After the first pawn dies, this waits one extra frame, then until general time is back
        // at full speed (a die moment runs it at 0.1), and then counts 0.5 s and 1.07 s on the
        // general clock around the second-pawn event.
        yield return null;

        while (TimeScaleTree.GeneralScale < 1f)
        {
            yield return null;
        }

        yield return TimeScaleTree.WaitFor(0.5f, TimeScaleTree.ScaleType.General);
        yield return a_player.CorSendEvent_SecondPawnComing();
        yield return TimeScaleTree.WaitFor(1.07f, TimeScaleTree.ScaleType.General);
        yield return a_player.CorSendEvent_FirstPawnFight(false);
    }

    IEnumerator _YieldCheckWhenGameIsOver()
    {
        var pl = garterexGame.PlayerLeft;
        var pr = garterexGame.PlayerRight;
        Debug.Log("wait for all dead..");

        bool win0;
        while (true)
        {
            // Left is checked first, so if both sides are wiped out on the same frame, win0 is
            // false and the right side wins.
            if (pl.GetIsAllDead())
            {
                win0 = false;
                break;
            }
            else if (pr.GetIsAllDead())
            {
                win0 = true;
                break;
            }

            yield return null;
        }

        yield return TimeScaleTree.WaitFor(1.0f, TimeScaleTree.ScaleType.General);

        if (garterexBoot.CurrentGameModeType == GameModeType.Arcade)
        {
            if (win0)
            {
                garterexArcadeMode.Instance.NeedNewSelect = false;
                // A win advances the rival index by 2, and a loss sets NeedNewSelect instead.
                garterexArcadeMode.Instance.CurrentRivalIndex += 2;
                var allRivalsBeaten = garterexArcadeMode.Instance.IsAllRivalBeaten();   // 恭喜!
                if (allRivalsBeaten)
                {
                    // Once every rival is beaten, the view finishes the battle and this coroutine
                    // parks forever, so the game-over and fade below never run.
                    m_view.FinishBattle();
                    while (true)
                        yield return null;
                }
            }
            else
            {
                garterexArcadeMode.Instance.NeedNewSelect = true;
            }
        }

        // Shows game over on the winning side's pack, which is P1 when the left player won.
        m_view.GetPackByIsP1(win0).GameOver(TimeScaleTree.ScaleType.General, 0.4f);
        garterexAnalytics.ReportPawnPoints();
        garterexMultiPlatformManager.CountNewBattle();
        Debug.Log("battle over!!");

        yield return TimeScaleTree.WaitFor(1.0f, TimeScaleTree.ScaleType.General);

        // In exhibition mode, when the match count reaches the configured count, an English locale
        // gets the email panel and any other locale gets the thanks panel, and the coroutine then
        // parks forever.
        if (garterexBoot.ExhibitionModeOn && garterexMultiPlatformManager.GetMatchCount() == garterexBoot.ExhibitionMatchCount)
        {
            yield return TimeScaleTree.WaitFor(2.0f, TimeScaleTree.ScaleType.General);

            if (garterexLocalizationCenter.Instance.CurrentType == garterexLocalizationCenter.Type.Eng)
                garterexHUDManager.Instance.EmailPanel.Show();
            else
                garterexHUDManager.Instance.ThanksPanel.Show();

            while (true)
                yield return null;
        }

        // FadeToAdvance receives _ReturnToMenu and a sound-playing lambda as its two callbacks.
        garterexHUDManager.Instance.Loading.FadeToAdvance(true, 2, 2, _ReturnToMenu, () => garterexAudio.PlayOnCamera("Play_Sound_yanwu"));
    }
}
