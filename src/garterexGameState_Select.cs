/*
 * Runs the character-select phase as a state of the game's FSM. OnEnter shows the select view and
 * starts a chain of coroutines on garterexGame.Instance: SelectEnterStep, then SelectUpdateStep or
 * ArcadeUpdateStep depending on the mode, then SelectExitStep, which ends by changing to the
 * battle state. SelectEnterStep exchanges setup messages and binds both players to their
 * selectors, the middle step drives the pick or ban order for the current mode, and SelectExitStep
 * sends battle setup, assigns battle inputers and plays the exit animation. While the state is
 * active, Update refreshes icon states and steps network logic and physics every frame. The
 * coroutines set fsmStatus, and Update reads it to decide when the per-frame select logic may run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvroVel;
using EvroVel.Tool;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The constructor sets the static instance and captures the select view, so the view is fixed for
/// the life of this state object.
/// </summary>
public class garterexGameState_Select : FSMHelper.BaseFSMState
{
    /// <summary>
    /// Marks the coroutine phase. Only Update lets ProcessPause run the per-frame select logic.
    /// Enter and Exit skip that logic but still set time scales and step physics.
    /// </summary>
    private enum Status
    {
        Enter,
        Update,
        Exit,
    }

    /// <summary>
    /// Holds the most recently constructed state. It reads null until the constructor has run.
    /// </summary>
    public static garterexGameState_Select Instance => _instance;
    private static garterexGameState_Select _instance;

    /// <summary>
    /// Starts as Enter, the enum's first member, until SelectEnterStep assigns it explicitly.
    /// </summary>
    private Status fsmStatus;
    /// <summary>
    /// Holds the tweens started by ZoomOutCamera, so FinishSelectWithNoAnimation can stop them
    /// before the state changes.
    /// </summary>
    private readonly List<Tween> zoomOutTweens = new List<Tween>();

    /// <summary>
    /// Indexed by pawn type id. The same index is used for buttonPawnIcons, allButtons and
    /// view.Sockets, and arcade code indexes it with rival pawn ids.
    /// </summary>
    private garterexLiveTextureSystem.Item[] allLiveTextureItems;
    /// <summary>
    /// Runs parallel to allLiveTextureItems. An entry stays null where its socket is inactive,
    /// which is why every loop checks it before use.
    /// </summary>
    private garterexPawnIcon[] buttonPawnIcons;
    private garterexSelectButton[] allButtons;
    public garterexSelectButton[] AllButtons => allButtons;

    private readonly garterexGame_SelectView view;
    public garterexGame_SelectView View => view;

    /// <summary>
    /// Has one icon per arcade rival. It is only built in Arcade mode and is set back to null in
    /// OnExit.
    /// </summary>
    private garterexPawnIcon[] arcadeGroundPawnIcons;

    /// <summary>
    /// Reads garterexGame.Instance.SelectView, so the game singleton must exist before this state
    /// is constructed.
    /// </summary>
    public garterexGameState_Select()
    {
        _instance = this;
        view = garterexGame.Instance.SelectView;
    }

    /// <summary>
    /// Hosts the enter coroutine on garterexGame.Instance. The rest of the select sequence follows
    /// from that coroutine, not from this method.
    /// </summary>
    public override void OnEnter()
    {
        view.gameObject.SetActive(true);
        // The rival interaction tip only appears in online modes. OnExit hides it under the same
        // condition.
        if (!garterexGame.IsGameModeLocal())
        {
            garterexHUDManager.Instance.SetRivalInteractTipVisible(true);
        }
        garterexGame.Instance.StartCoroutine(SelectEnterStep());
    }

    /// <summary>
    /// Undoes OnEnter. It destroys the per-pawn live texture items, the button icons and any arcade
    /// ground icons, then has the prefab manager release the selector live textures.
    /// </summary>
    public override void OnExit()
    {
        view.gameObject.SetActive(false);
        if (!garterexGame.IsGameModeLocal())
        {
            garterexHUDManager.Instance.SetRivalInteractTipVisible(false);
        }

        for (int i = 0; i < allLiveTextureItems.Length; i++)
        {
            if (allLiveTextureItems[i] != null)
            {
                allLiveTextureItems[i].Destroy();
            }
        }

        for (int i = 0; i < buttonPawnIcons.Length; i++)
        {
            if (buttonPawnIcons[i])
            {
                UnityEngine.Object.Destroy(buttonPawnIcons[i].gameObject);
            }
        }

        // This array is null outside Arcade mode. Setting it back to null also stops
        // RefreshArcadeGroundPawnIconStatus from touching destroyed icons.
        if (arcadeGroundPawnIcons != null)
        {
            for (int i = 0; i < arcadeGroundPawnIcons.Length; i++)
            {
                UnityEngine.Object.Destroy(arcadeGroundPawnIcons[i].gameObject);
            }
            arcadeGroundPawnIcons = null;
        }

        garterexPrefabManager.Instance.DestroyTypeSelectorLiveTextures();
    }

    /// <summary>
    /// Icon states are refreshed before ProcessPause steps the logic, so each frame shows the
    /// selection state from the previous step.
    /// </summary>
    public override void Update()
    {
        // 更新按钮状态。
        UpdatePawnIconStatus();
        // 刷新arcade地面标志。
        RefreshArcadeGroundPawnIconStatus();
        // 处理暂停。
        ProcessPause();
        // The add-friend key is only handled in online modes.
        if (!garterexGame.IsGameModeLocal())
        {
            // 处理输入
            garterexMultiPlatformManager.HandleAddFriendKey();
        }
    }

    /// <summary>
    /// Steps the select simulation in a different way for each mode. When the local game is paused,
    /// both time scales drop to 0 and only the default select logic runs, with no physics step.
    /// When it is unpaused, it runs the select logic with false and steps Physics2D by hand. The
    /// server runs the same logic with true, and the client drains its buffered events instead.
    /// Each physics step is 0.975 of the fixed delta: with 0.02 s, the step is 0.0195 s.
    /// </summary>
    private void ProcessPause()
    {
        if (garterexGame.IsGameModeLocal())
        {
            if (garterexGame.Instance.IsPause)
            {
                TimeScaleTree.MomentScale = 0f;
                TimeScaleTree.GeneralScale = 0f;
                // Before SelectUpdateStep or ArcadeSelectStep sets Update, and after
                // SelectExitStep sets Exit, this logic is skipped while the time scale is still
                // applied.
                if (fsmStatus == Status.Update)
                {
                    p2pWorldServer.Instance.RunLogicAsDefaultOfSelectStateOnce();
                }
            }
            else
            {
                TimeScaleTree.MomentScale = 1f;
                TimeScaleTree.GeneralScale = 1f;

                if (fsmStatus == Status.Update)
                {
                    p2pWorldServer.Instance.RunLogicOfSelectStateOnce(false);
                }
                Physics2D.Simulate(TimeScaleTree.GeneralFixedDeltaTime * 0.975f);
            }
        }
        else if (garterexGame.IsOnLineServer())
        {
            TimeScaleTree.MomentScale = 1f;
            TimeScaleTree.GeneralScale = 1f;
            if (fsmStatus == Status.Update)
            {
                p2pWorldServer.Instance.RunLogicOfSelectStateOnce(true);
            }

            Physics2D.Simulate(TimeScaleTree.GeneralFixedDeltaTime * 0.975f);
        }
        else if (garterexGame.IsOnLineClient())
        {
            TimeScaleTree.MomentScale = 1f;
            TimeScaleTree.GeneralScale = 1f;
            if (fsmStatus == Status.Update)
            {
                p2pWorldClient.Instance.HandleEventBufferedBuffer();
            }

            Physics2D.Simulate(TimeScaleTree.GeneralFixedDeltaTime * 0.975f);
        }
        else
        {
            // Reached only when the mode is none of local, online server or online client.
            Debug.LogError("Impossible!");
        }
    }

    /// <summary>
    /// Sets each existing button icon's state. A nonzero pawn state gives Disable and takes
    /// priority. Otherwise the icon is On if either player has that button in its wait state, and
    /// Off if not. A waiting icon is re-rendered every frame, so its live texture keeps moving.
    /// Example: for index 3 with pawn state 0 and the left player waiting on 3, the icon becomes On
    /// and is re-rendered. With pawn state 2 it becomes Disable but is still re-rendered.
    /// </summary>
    private void UpdatePawnIconStatus()
    {
        if (buttonPawnIcons == null)
        {
            return;
        }
        for (int i = 0; i < buttonPawnIcons.Length; i++)
        {
            if (buttonPawnIcons[i])
            {
                bool found = false;
                {
                    found = garterexGame.PlayerLeft.GetIsButtonInState_Wait(i)
                            || garterexGame.PlayerRight.GetIsButtonInState_Wait(i);
                }
                if (garterexMultiPlatformManager.GetPawnStateByIndex(i) != 0)
                {
                    buttonPawnIcons[i].CurrentState = garterexPawnIcon.State.Disable;
                }
                else if (found)
                {
                    buttonPawnIcons[i].CurrentState = garterexPawnIcon.State.On;
                }
                else
                {
                    buttonPawnIcons[i].CurrentState = garterexPawnIcon.State.Off;
                }
                if (found)
                {
                    buttonPawnIcons[i].SetIcon(allLiveTextureItems[i].Render());
                }
            }
        }
    }

    /// <summary>
    /// Icon i shows the pawn stored at AllRival[i], rendered from the live texture with that pawn
    /// id. Every rival id therefore has to be a valid index into allLiveTextureItems.
    /// </summary>
    private void RefreshArcadeGroundPawnIconStatus()
    {
        // 在非Arcade的类型下总为null。
        if (arcadeGroundPawnIcons == null)
        {
            return;
        }
        for (int i = 0; i < arcadeGroundPawnIcons.Length; i++)
        {
            int pawnId = garterexArcadeMode.Instance.AllRival[i];
            arcadeGroundPawnIcons[i].SetIcon(allLiveTextureItems[pawnId].Render());
        }
    }

    /// <summary>
    /// Declares no state type or transitions. The move to battle is made directly through
    /// ChangeState in FinishSelectWithNoAnimation.
    /// </summary>
    public override void CollectTypesAndStructureType(ref FSMHelper.FSMStateType outStateType, ref List<Type> transitions)
    {
    }

    #region 过场动画

    /// <summary>
    /// Sets the phase to Enter and starts the selection voice line. The non-client side prepares
    /// the server world and sends select setup, while the client starts its battle client. It then
    /// waits until both selectors exist, binds them, and resets the camera.
    /// </summary>
    private IEnumerator SelectEnterStep()
    {
        fsmStatus = Status.Enter;

        // 播放选角开始语音
        garterexAudio.PlayOnCamera("Play_UI_Play2");

        // Local modes also take this branch, because they are not the online client.
        if (!garterexGame.IsOnLineClient())
        {
            p2pWorldServer.Instance.PrepareEnterCreateCharacterScene();
            p2pNetEntityManager.SendSelectSetupMessage();
        }
        else
        {
            p2pWorldClient.Instance.StartBattleClient();
        }

        if (garterexGame.IsOnLineServer())
        {
            // The server blocks until the select setup is acknowledged. It then clears the flag so
            // that a later wait needs a new acknowledgement.
            yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotSelectSetupMessageAck);
            p2pNetEntityManager.Instance.GotSelectSetupMessageAck = false;
        }

        // Polls once per frame until both selectors have been created.
        while (p2pNetEntityManager.IsSelectorAllNotNull() == false)
        {
            yield return null;
        }

        {
            // 设置初始数值。
            garterexGame.PlayerLeft.Init_SelectModel(
                p2pNetEntityManager.GetLeftSelector(),
                p2pNetEntityManager.GetRightSelector());
            // Each player is given its own selector first and the opposing one second, so the
            // right player's call mirrors the left player's call.
            garterexGame.PlayerRight.Init_SelectModel(
                p2pNetEntityManager.GetRightSelector(),
                p2pNetEntityManager.GetLeftSelector());
            // Yielding the nested enumerator runs the camera reset inline. It waits 0.4 s while
            // the tweens it started keep going.
            yield return ShowAllMsgAfterReady();
        }

        {
            // The ground tween has a built-in 0.55 s delay and is not awaited. Arcade has a
            // separate flow because SelectUpdateStep throws for any mode outside its switch.
            FadeGround();
            if (garterexBoot.CurrentGameModeType == GameModeType.Arcade)
            {
                garterexGame.Instance.StartCoroutine(ArcadeUpdateStep());
            }
            else
            {
                garterexGame.Instance.StartCoroutine(SelectUpdateStep());
            }
        }
    }

    /// <summary>
    /// Builds the icons before OpenSelectSliderNormal animates them, then sets Update so
    /// ProcessPause starts running the select logic.
    /// </summary>
    private IEnumerator SelectUpdateStep()
    {
        var left = garterexGame.PlayerLeft;
        var right = garterexGame.PlayerRight;

        InitAllLiveTextureItemsDisplay();
        yield return OpenSelectSliderNormal();

        // 游戏主逻辑。
        fsmStatus = Status.Update;

        // These waiters are only enumerators, so nothing runs until they are yielded or started
        // below. Modes that do not use a waiter simply discard it.
        var leftSelectOver = Utility.WaitUntilWith(() => left.IsSelectDone(), left.CorSendEvent_ReadySelect());
        var rightSelectOver = Utility.WaitUntilWith(() => right.IsSelectDone(), right.CorSendEvent_ReadySelect());
        var leftBanOver = Utility.WaitUntilWith(() => left.IsBanDone(), left.CorSendEvent_WaitingSelect());
        var rightBanOver = Utility.WaitUntilWith(() => right.IsBanDone(), right.CorSendEvent_WaitingSelect());
        var leftPreSelectOver = Utility.WaitUntilWith(() => left.IsOnlyFirstPickDone(), left.CorSendEvent_WaitingSelect());
        var rightPreSelectOver = Utility.WaitUntilWith(() => right.IsOnlyFirstPickDone(), right.CorSendEvent_WaitingSelect());

        // ChooseRival and Watch let Device0 pick for both sides in turn. RandomRival hands the
        // right side to the AI. BanPick goes left ban, right ban, left first pick, right first
        // pick, left remaining pick, right remaining pick. VersusFree and OnlineServer send both
        // pick events and then run both waits in parallel. OnlineClient only sets inputers,
        // leaving the left side without an inputer. Arcade and any other mode throw here.
        switch (garterexBoot.CurrentGameModeType)
        {
            case GameModeType.SingleChooseRival:
            case GameModeType.Watch:
                left.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return left.CorSendEvent_PickSelect();
                yield return leftSelectOver;
                right.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return right.CorSendEvent_PickSelect();
                yield return rightSelectOver;
                break;
            case GameModeType.SingleRandomRival:
                left.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return left.CorSendEvent_PickSelect();
                yield return leftSelectOver;
                right.Init_SelectInputer(garterexPlayer.InputerType.Ai, null);
                yield return right.CorSendEvent_PickSelect();
                yield return rightSelectOver;
                break;
            case GameModeType.VersusFree:
                left.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return left.CorSendEvent_PickSelect();
                right.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device1);
                yield return right.CorSendEvent_PickSelect();
                garterexGame.Instance.StartCoroutine(leftSelectOver);
                garterexGame.Instance.StartCoroutine(rightSelectOver);
                break;
            case GameModeType.VersusBanPick:
                left.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return left.CorSendEvent_BanSelect();
                yield return leftBanOver;
                right.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device1);
                yield return right.CorSendEvent_BanSelect();
                yield return rightBanOver;
                yield return left.CorSendEvent_PickSelect();
                yield return leftPreSelectOver;
                yield return right.CorSendEvent_PickSelect();
                yield return rightPreSelectOver;
                yield return left.CorSendEvent_PickSelect();
                yield return leftSelectOver;
                yield return right.CorSendEvent_PickSelect();
                yield return rightSelectOver;
                break;
            case GameModeType.OnlineServer:
                left.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                UnityEngine.Debug.Log("left before send event pick select");
                yield return left.CorSendEvent_PickSelect();
                UnityEngine.Debug.Log("left after send event pick select");
                right.Init_SelectInputer(garterexPlayer.InputerType.NoInputer, null);
                UnityEngine.Debug.Log("right before send event pick select");
                yield return right.CorSendEvent_PickSelect();
                UnityEngine.Debug.Log("right after send event pick select");
                garterexGame.Instance.StartCoroutine(leftSelectOver);
                garterexGame.Instance.StartCoroutine(rightSelectOver);
                break;
            case GameModeType.OnlineClient:
                left.Init_SelectInputer(garterexPlayer.InputerType.NoInputer, null);
                right.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        // Acts as the shared gate for every mode. It matters for the parallel and client cases,
        // which do not wait inside the switch.
        yield return new WaitUntil(() => left.IsSelectDone() && right.IsSelectDone());
        garterexGame.Instance.StartCoroutine(SelectExitStep());
    }

    /// <summary>
    /// Lets only the left player pick with Device0, then stores the first two results as the
    /// player's arcade pawns, so the selection must yield at least two results. The caller has to
    /// build the live texture icons before this runs.
    /// </summary>
    private IEnumerator ArcadeSelectStep()
    {
        var left = garterexGame.PlayerLeft;

        yield return OpenSelectSliderNormal();

        fsmStatus = Status.Update;

        left.Init_SelectInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
        yield return left.CorSendEvent_PickSelect();
        yield return Utility.WaitUntilWith(() => left.IsSelectDone(), left.CorSendEvent_ReadySelect());

        List<garterexSelector.SelectResult> results;
        left.GetSelectResults(out results);
        garterexArcadeMode.Instance.PlayerFirstPawnId = results[0].PawnTypeId;
        garterexArcadeMode.Instance.PlayerSecondPawnId = results[1].PawnTypeId;

        // A short pause before the pick phase ends and the button icons animate out.
        yield return TimeScaleTree.WaitFor(0.3f, TimeScaleTree.ScaleType.General);
        left.Event_PickPhaseEnd();
        CloseSelectSliderNormal();
    }

    /// <summary>
    /// Handles three cases. The first arcade entry runs a pick, generates the rival list and marks
    /// the mode as inited. When a new select is needed, it picks again but keeps the existing
    /// rivals. Otherwise it places the stored pawns with no inputer. Only the two pick branches set
    /// fsmStatus to Update. The reuse branch leaves it as SelectEnterStep set it.
    /// </summary>
    private IEnumerator ArcadeUpdateStep()
    {
        var left = garterexGame.PlayerLeft;
        var right = garterexGame.PlayerRight;

        InitAllLiveTextureItemsDisplay();

        if (!garterexArcadeMode.Instance.Inited)
        {
            yield return ArcadeSelectStep();
            garterexArcadeMode.Instance.GenerateAllRival();
            garterexArcadeMode.Instance.Inited = true;
        }
        else if (garterexArcadeMode.Instance.NeedNewSelect)
        {
            yield return ArcadeSelectStep();
        }
        else
        {
            var first = garterexArcadeMode.Instance.PlayerFirstPawnId;
            var second = garterexArcadeMode.Instance.PlayerSecondPawnId;

            left.Init_SelectInputer(garterexPlayer.InputerType.NoInputer, null);
            yield return left.CorSendEvent_PickSelect();
            // Places the stored first and second pawns into slots 0 and 1, with a 0.5 s pause
            // between them so each placement is visible.
            left.Init_BenchPosIndex(first, 0, 0, null);
            yield return TimeScaleTree.WaitFor(0.5f, TimeScaleTree.ScaleType.General);
            left.Init_BenchPosIndex(second, 1, 0, null);
            yield return left.CorSendEvent_ReadySelect();
        }
        yield return TimeScaleTree.WaitFor(0.5f, TimeScaleTree.ScaleType.General);

        // Built after picking, because this needs both allLiveTextureItems and a generated
        // AllRival.
        InitArcadeGroundPawnIcons();
        yield return OpenSelectSliderArcade();
        yield return TimeScaleTree.WaitFor(1f, TimeScaleTree.ScaleType.General);

        {
            // The right side receives two consecutive rivals starting at CurrentRivalIndex, each
            // at the arcade socket with the same index. Example: with index 2, AllRival[2] goes to
            // socket 2 and AllRival[3] to socket 3, so index + 1 must fall within both lists.
            var left_selected = garterexArcadeMode.Instance.AllRival[garterexArcadeMode.Instance.CurrentRivalIndex];
            var right_selected =
                garterexArcadeMode.Instance.AllRival[garterexArcadeMode.Instance.CurrentRivalIndex + 1];
            var stageLevel =
                garterexArcadeMode.Instance.GetCurrentStage();
            right.Init_SelectInputer(garterexPlayer.InputerType.NoInputer, null);
            yield return right.CorSendEvent_PickSelect();
            {
                var left_socket = view.ArcadeSockets[garterexArcadeMode.Instance.CurrentRivalIndex];
                right.Init_BenchPosIndex(left_selected, 0, stageLevel, left_socket);
                yield return TimeScaleTree.WaitFor(0.5f, TimeScaleTree.ScaleType.General);
            }
            {
                var right_socket = view.ArcadeSockets[garterexArcadeMode.Instance.CurrentRivalIndex + 1];
                right.Init_BenchPosIndex(right_selected, 1, stageLevel, right_socket);
                yield return right.CorSendEvent_ReadySelect();
            }
        }

        yield return TimeScaleTree.WaitFor(0.5f, TimeScaleTree.ScaleType.General);
        // Same completion gate as the non-arcade flow, before the exit sequence starts.
        yield return new WaitUntil(() => left.IsSelectDone() && right.IsSelectDone());

        garterexGame.Instance.StartCoroutine(SelectExitStep());
    }

    /// <summary>
    /// The non-client side sends battle setup built from both players' select results. The server
    /// waits for its acknowledgement, and every mode then waits for the battle pawns and for
    /// GetWanGod. It assigns battle inputers, sends the battle events and runs the timed exit
    /// animation, which ends in a loading fade that calls FinishSelectWithNoAnimation.
    /// </summary>
    private IEnumerator SelectExitStep()
    {
        var left = garterexGame.PlayerLeft;
        var right = garterexGame.PlayerRight;

        if (!garterexGame.IsOnLineClient())
        {
            List<garterexSelector.SelectResult> leftResults;
            left.GetSelectResults(out leftResults);
            List<garterexSelector.SelectResult> rightResults;
            right.GetSelectResults(out rightResults);
            p2pNetEntityManager.SendBattleSetupMessage(leftResults, rightResults);
        }

        if (garterexGame.IsOnLineServer())
        {
            yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotBattleSetupMessageAck);
            // Clears the acknowledgement so the next round has to receive a new one.
            p2pNetEntityManager.Instance.GotBattleSetupMessageAck = false;
        }

        while (!p2pNetEntityManager.IsBattlePawnAllNotNull())
        {
            yield return null;
        }

        while (!p2pNetEntityManager.GetWanGod())
        {
            yield return null;
        }

        UnityEngine.Debug.Log("start init inputer..");
        // Battle inputers follow the mode rather than the select inputers. For example, Watch
        // hands both sides to the AI here, although both sides picked through Device0. Any
        // unlisted mode throws.
        switch (garterexBoot.CurrentGameModeType)
        {
            case GameModeType.Arcade:
            case GameModeType.SingleChooseRival:
            case GameModeType.SingleRandomRival:
                left.Init_PawnInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                right.Init_PawnInputer(garterexPlayer.InputerType.Ai, null);
                break;
            case GameModeType.Watch:
                left.Init_PawnInputer(garterexPlayer.InputerType.Ai, null);
                right.Init_PawnInputer(garterexPlayer.InputerType.Ai, null);
                break;
            case GameModeType.VersusFree:
                left.Init_PawnInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                right.Init_PawnInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device1);
                break;
            case GameModeType.VersusBanPick:
                left.Init_PawnInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                right.Init_PawnInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device1);
                break;
            case GameModeType.OnlineServer:
                left.Init_PawnInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                right.Init_PawnInputer(garterexPlayer.InputerType.NoInputer, null);
                break;
            case GameModeType.OnlineClient:
                left.Init_PawnInputer(garterexPlayer.InputerType.NoInputer, null);
                right.Init_PawnInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        left.SendEvent_Battle(p2pNetEntityManager.GetLeftFirstPawn(), p2pNetEntityManager.GetLeftSecondPawn());
        right.SendEvent_Battle(p2pNetEntityManager.GetRightFirstPawn(), p2pNetEntityManager.GetRightSecondPawn());
        UnityEngine.Debug.Log("start select to battle..");

        // Set only after the battle events are sent, so ProcessPause stops running select logic
        // from this point on.
        fsmStatus = Status.Exit;
        yield return TimeScaleTree.WaitFor(0.5f, TimeScaleTree.ScaleType.General);
        // The two waits add up to a 0.8 s pause before the exit effects begin.
        yield return TimeScaleTree.WaitFor(0.3f, TimeScaleTree.ScaleType.General);

        garterexAudio.PlayOnCamera("Play_UI_Start_Game");
        garterexBattleCamera.Instance.ResetToBounds();
        garterexBattleCamera.Instance.StartFollow();
        garterexGame.PlayerLeft.Event_PickPhaseEnd();
        garterexGame.PlayerRight.Event_PickPhaseEnd();
        // The slider that closes has to match the one that opened, because each mode built a
        // different icon set.
        if (garterexBoot.CurrentGameModeType == GameModeType.Arcade)
        {
            CloseSelectSliderArcade();
        }
        else
        {
            CloseSelectSliderNormal();
        }
        FadeSelectGround();
        ZoomOutCamera();
        yield return TimeScaleTree.WaitFor(0.25f, TimeScaleTree.ScaleType.General);

        var mask = garterexGame.Instance.MaskRenderer;
        // The mask fade lasts 1.5 s but only 0.7 s is waited, so the loading fade starts while the
        // mask is still fading.
        TimeScaleDOTween.DOColor(TimeScaleTree.ScaleType.General, mask, new Color(0f, 0f, 0f, 0f), 1.5f);
        yield return TimeScaleTree.WaitFor(0.7f, TimeScaleTree.ScaleType.General);

        garterexGame.PlayerLeft.Event_Destroy();
        garterexGame.PlayerRight.Event_Destroy();
        // FinishSelectWithNoAnimation is passed as the loading fade's callback, so the state
        // change happens through that call.
        garterexHUDManager.Instance.Loading.FadeToAdvance(true, 0f, 1f, FinishSelectWithNoAnimation, null);
    }

    /// <summary>
    /// Rebuilds the arrays each time, sized by the live texture count, and requires view.Sockets to
    /// have at least that many entries. An inactive socket is logged and leaves null entries. Each
    /// icon sits at its socket's origin, renders once and is hidden straight away to wait for the
    /// open animation.
    /// </summary>
    private void InitAllLiveTextureItemsDisplay()
    {
        allLiveTextureItems = garterexPrefabManager.Instance.GetTypeSelectorLiveTextures();
        buttonPawnIcons = new garterexPawnIcon[allLiveTextureItems.Length];
        allButtons = new garterexSelectButton[allLiveTextureItems.Length];
        for (int i = 0; i < allLiveTextureItems.Length; i++)
        {
            if (!view.Sockets[i].gameObject.activeSelf)
            {
                Debug.LogFormat("_view.Sockets[{0}].gameObject.activeSelf 是 false，将被隐藏。", i);
            }
            else
            {
                allButtons[i] = view.Sockets[i].GetComponent<garterexSelectButton>();
                buttonPawnIcons[i] = UnityEngine.Object.Instantiate(
                    garterexPrefabManager.Instance.PawnIconPrefab).GetComponent<garterexPawnIcon>();
                buttonPawnIcons[i].transform.parent = allButtons[i].transform;
                buttonPawnIcons[i].transform.localPosition = Vector3.zero;
                buttonPawnIcons[i].SetIcon(allLiveTextureItems[i].Render());
                buttonPawnIcons[i].HideImmediately();
            }
        }
    }

    /// <summary>
    /// Picks one prefab per rival by stage: stage 0 uses PawnIconPrefab, stage 1 uses
    /// PawnIconPrefab1, and any other stage uses PawnIconPrefab2. Icons are parented to the arcade
    /// socket with the same index, so ArcadeSockets needs at least AllRival.Count entries.
    /// </summary>
    private void InitArcadeGroundPawnIcons()
    {
        // 初始化结构。
        arcadeGroundPawnIcons = new garterexPawnIcon[garterexArcadeMode.Instance.AllRival.Count];
        for (int i = 0; i < garterexArcadeMode.Instance.AllRival.Count; i++)
        {
            var pawnId = garterexArcadeMode.Instance.AllRival[i];
            var rivalIndex = garterexArcadeMode.Instance.GetStage(i);
            GameObject prefab;
            if (rivalIndex == 0)
            {
                prefab = garterexPrefabManager.Instance.PawnIconPrefab;
            }
            else if (rivalIndex == 1)
            {
                prefab = garterexPrefabManager.Instance.PawnIconPrefab1;
            }
            else
            {
                prefab = garterexPrefabManager.Instance.PawnIconPrefab2;
            }
            arcadeGroundPawnIcons[i] = UnityEngine.Object.Instantiate(
                prefab).GetComponent<garterexPawnIcon>();
            arcadeGroundPawnIcons[i].transform.parent =
                view.ArcadeSockets[i].transform;
            arcadeGroundPawnIcons[i].transform.localPosition = Vector3.zero;
            arcadeGroundPawnIcons[i].SetIcon(allLiveTextureItems[pawnId].Render());
            arcadeGroundPawnIcons[i].HideImmediately();
            // Rivals before the current index are drawn without their icon and set Off, and the
            // rest are On. Example: with CurrentRivalIndex 2, icons 0 and 1 are hidden and icons 2
            // onward show.
            if (i < garterexArcadeMode.Instance.CurrentRivalIndex)
            {
                arcadeGroundPawnIcons[i].IconRenderer.enabled = false;
                arcadeGroundPawnIcons[i].CurrentState = garterexPawnIcon.State.Off;
            }
            else
            {
                arcadeGroundPawnIcons[i].CurrentState = garterexPawnIcon.State.On;
            }
        }
    }

    /// <summary>
    /// Staggers each icon by 0.05 s per index, scaling it in and fading it in over 0.5 s. The wait
    /// is a fixed 1.1 s whatever the count: with 12 icons, the last one starts at 0.55 s and
    /// finishes fading at 1.05 s.
    /// </summary>
    private IEnumerator OpenSelectSliderNormal()
    {
        // 按钮入场动画。
        for (int i = 0; i < allLiveTextureItems.Length; i++)
        {
            if (buttonPawnIcons[i])
            {
                float waitStart = i * 0.05f;
                buttonPawnIcons[i].PopScale(waitStart);
                buttonPawnIcons[i].FadeIn(waitStart, 0.5f);
            }
        }

        {
            yield return TimeScaleTree.WaitFor(1.1f, TimeScaleTree.ScaleType.General);
        }
    }

    /// <summary>
    /// Uses the same 0.05 s stagger for the close animation, a 0.4 s fade-out plus a move up, and
    /// returns without waiting.
    /// </summary>
    private void CloseSelectSliderNormal()
    {
        for (int i = 0; i < buttonPawnIcons.Length; i++)
        {
            if (buttonPawnIcons[i])
            {
                float waitStart = i * 0.05f;
                buttonPawnIcons[i].FadeOut(waitStart, 0.4f);
                buttonPawnIcons[i].MoveUp(waitStart);
            }
        }
    }

    /// <summary>
    /// Waits count × 0.05 s, which covers when the last icon starts but not when it finishes. With
    /// 8 rivals it returns at 0.4 s while the last fade runs from 0.35 s to 0.85 s.
    /// </summary>
    private IEnumerator OpenSelectSliderArcade()
    {
        // 按钮入场动画。
        int count = garterexArcadeMode.Instance.AllRival.Count;
        for (int i = 0; i < garterexArcadeMode.Instance.AllRival.Count; i++)
        {
            float waitStart = i * 0.05f;
            arcadeGroundPawnIcons[i].PopScale(waitStart);
            arcadeGroundPawnIcons[i].FadeIn(waitStart, 0.5f);
        }

        {
            yield return TimeScaleTree.WaitFor(count * 0.05f, TimeScaleTree.ScaleType.General);
        }
    }

    private void CloseSelectSliderArcade()
    {
        for (int i = 0; i < arcadeGroundPawnIcons.Length; i++)
        {
            float waitStart = i * 0.05f;
            arcadeGroundPawnIcons[i].FadeOut(waitStart, 0.4f);
            arcadeGroundPawnIcons[i].MoveUp(waitStart);
        }
    }

    /// <summary>
    /// Snaps the ground to y = -7.75 first so the From tweens always start from the same place.
    /// After a 0.55 s delay, the ground rises from -7.95 and fades in from alpha 0 over 0.5 s.
    /// </summary>
    private void FadeGround()
    {
        {
            view.Ground.gameObject.SetActive(true);
            var t = view.Ground.transform;
            t.localPosition = new Vector3(0, -7.75f, 0);
            var y = t.localPosition.y;
            TimeScaleDOTween
                .DOLocalMoveY(TimeScaleTree.ScaleType.General, t, y - 0.2f, 0.5f, false)
                .From()
                .SetEase(Ease.InOutQuad)
                .SetDelay(0.55f);
            TimeScaleDOTween
                .DOFade(TimeScaleTree.ScaleType.General, t.GetComponent<SpriteRenderer>(), 0f, 0.5f)
                .From()
                .SetEase(Ease.InOutQuad)
                .SetDelay(0.55f);
        }
    }

    /// <summary>
    /// Drops the ground 2 units linearly over 0.5 s after 0.1 s. When the move completes,
    /// OnAnimationEnd hides the ground, and FadeGround reactivates it on the next entry.
    /// </summary>
    private void FadeSelectGround()
    {
        {
            var t = view.Ground.transform;
            var y = t.localPosition.y;
            TimeScaleDOTween
                .DOLocalMoveY(TimeScaleTree.ScaleType.General, t, y - 2f, 0.5f, false)
                .SetDelay(0.1f)
                .SetEase(Ease.Linear)
                .OnComplete(OnAnimationEnd);
        }
    }

    private void OnAnimationEnd()
    {
        view.Ground.gameObject.SetActive(false);
    }

    /// <summary>
    /// Chooses a random x in [-3, 3] at y = 3.5 and keeps the camera's z. The view snaps to that x
    /// and y at once while the camera moves there and its orthographic size goes to 5 over 1 s.
    /// Only 0.4 s of that is waited.
    /// </summary>
    private IEnumerator ShowAllMsgAfterReady()
    {
        // 重置摄像机。
        {
            var cameraTransform = garterexBattleCamera.Instance.transform;
            var oriPos = new Vector3(
                UnityEngine.Random.Range(-3f, 3f),
                3.5f,
                cameraTransform.position.z);
            {
                var t = view.transform;
                t.position = new Vector3(oriPos.x, oriPos.y, t.position.z);
            }
            TimeScaleDOTween.DOMove(TimeScaleTree.ScaleType.General, cameraTransform, oriPos, 1f, false);
            TimeScaleDOTween.To(TimeScaleTree.ScaleType.General,
                () => garterexBattleCamera.Instance.GetOrthographicSize(),
                (y) => { garterexBattleCamera.Instance.SetOrthographicSize(y); }, 5f, 1f);
        }
        yield return TimeScaleTree.WaitFor(0.4f, TimeScaleTree.ScaleType.General);
    }

    /// <summary>
    /// Widens the camera's orthographic size to 7.5 and moves the camera to the origin over 3 s.
    /// Both tweens are recorded so they can be stopped early.
    /// </summary>
    private void ZoomOutCamera()
    {
        Tweener sizeTweener = TimeScaleDOTween.To(TimeScaleTree.ScaleType.General,
            () => garterexBattleCamera.Instance.GetOrthographicSize(),
            (y) => { garterexBattleCamera.Instance.SetOrthographicSize(y); }, 7.5f, 3f);
        var cameraTransform = garterexBattleCamera.Instance.transform;
        Tweener moveTweener = TimeScaleDOTween.DOMove(TimeScaleTree.ScaleType.General, cameraTransform,
            new Vector3(0f, 0f, cameraTransform.position.z), 3f, false);
        zoomOutTweens.Add(sizeTweener);
        zoomOutTweens.Add(moveTweener);
    }

    /// <summary>
    /// Kills the zoom tweens without completing them, so the camera stays where it is instead of
    /// jumping to their end values. Clearing the list keeps a later entry from killing these tweens
    /// again, and then the state changes to battle.
    /// </summary>
    private void FinishSelectWithNoAnimation()
    {
        foreach (var t in zoomOutTweens)
        {
            TweenExtensions.Kill(t, false);
        }
        zoomOutTweens.Clear();
        this.ChangeState(typeof(garterexGameState_Battle), null);
    }

    #endregion
}
