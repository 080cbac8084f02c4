/*
 * Runs the simulation one frame at a time for the select and battle phases, and pushes the results
 * to other peers through p2pWorldServerEventHub. Create builds one persistent GameObject holding
 * both this component and the hub, and both are reached through static instances. Each Run method
 * first prepares the hub and takes out its buffered inputs, then applies them to selectors or
 * pawns and advances the simulation. It then optionally pushes results and clears
 * garterexEventManager for the next frame. The RunLogicAsDefault variants take out the inputs
 * without simulating.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class p2pWorldServer : MonoBehaviour
{
    public static p2pWorldServer Instance => _instance;

    static p2pWorldServer _instance;

    /// <summary>
    /// Counts FixedUpdate calls since the last PrepareEnterCreateCharacterScene, which resets it to
    /// 0.
    /// </summary>
    public int ServerFrame { get; private set; }


    public static void Create()
    {
        var go = new GameObject("WorldServer");

        var instance = go.AddComponent<p2pWorldServer>();
        go.AddComponent<p2pWorldServerEventHub>();

        _instance = instance;

        // Keeps the server and its hub alive across scene loads until Annihilate destroys them.
        DontDestroyOnLoad(go);
    }

    public static void Annihilate()
    {
        if (_instance)
        {
            Destroy(_instance.gameObject);
            _instance = null;
        }
    }


    void Awake()
    {
    }

    void FixedUpdate()
    {
        ServerFrame++;
    }


    /// <summary>
    /// 室主创建角色信息完成
    /// </summary>
    public void PrepareEnterCreateCharacterScene()
    {
        // Also rebuilds the hub's input packs; select and battle frames use them, so this must run
        // before either.
        ServerFrame = 0;

        p2pWorldServerEventHub.Instance.PrepareEnterCreateCharacterScene();
    }

    /// <summary>
    /// 执行选择的一帧
    /// </summary>
    /// <param name="activeMimic">推送多端画面帧记录和事件</param>
    public void RunLogicOfSelectStateOnce(bool activeMimic)
    {
        p2pWorldServerEventHub.Instance.PrepareSelectSimulation();

        p2pWorldServerEventHub.Instance.TakeOutSelectorInputs(out var frontInput, out var rearInput);

        // Buffered keys are handed to the selectors before MimicPlayerSelector processes them
        // within the same frame.
        MimicBufferedSelectorInput(frontInput);
        MimicBufferedSelectorInput(rearInput);


        // Lock is cleared only around simulation and event execution, and set back before results
        // are pushed.
        garterexEventManager.Instance.Lock = false;

        // 进行模拟

        MimicPlayerSelector();


        garterexWorldEventLogic.ExecSelector(
            garterexEventManager.Instance.SelectorEventList);

        garterexEventManager.Instance.Lock = true;


        // 进行结果推送

        if (activeMimic)
        {
            // Pushing happens before Clear, since the pushed snapshot is taken from the event
            // manager's lists.
            p2pWorldServerEventHub.Instance.PushSelectorSimulationResult();
        }


        // 清空事件队列，准备下一帧的事情
        garterexEventManager.Instance.Clear();
    }

    /// <summary>
    ///  执行选择的一帧，却不进行任何模拟
    /// </summary>
    public void RunLogicAsDefaultOfSelectStateOnce()
    {
        // Still takes out this frame's inputs, which also refills the hub's per-frame input queue,
        // but applies none of them.
        p2pWorldServerEventHub.Instance.PrepareSelectSimulation();

        p2pWorldServerEventHub.Instance.TakeOutSelectorInputs(out var frontInput, out var rearInput);
    }


    /// <summary>
    /// 执行战斗的一帧，角色按无输入状态模拟
    /// </summary>
    /// <param name="activeMimic">推送多端画面帧记录和事件</param>
    public void RunLogicAsIdleOfBattleStateOnce(bool activeMimic)
    {
        p2pWorldServerEventHub.Instance.PrepareBattleSimulation();

        p2pWorldServerEventHub.Instance.TakeOutPawnInputs(out var frontInput, out var rearInput);

        // Idle frames only pass the stick direction via SetWeaponJoystick; no action presses are
        // applied, and the event manager's Lock and event execution are not touched.
        MimicBufferedPawnInputIdle(frontInput);
        MimicBufferedPawnInputIdle(rearInput);


        // Pawns run Simulate here rather than the PreSimulate/PostSimulate pair used in full
        // battle frames.
        MimicIdleStateOfPendingPawns();

        // 推进物理模拟
        Physics2D.Simulate(TimeScaleTree.GeneralFixedDeltaTime *
                           0.975f); /* 模拟引擎不是实时运行，有一定误差，实际时间步长略大于逻辑帧 */

        ForceRunningDirectorForOneFrame();


        // 进行结果推送

        if (activeMimic)
        {
            p2pWorldServerEventHub.Instance.PushBattleSimulationResult();
        }


        // 清空事件队列，准备下一帧的事情
        garterexEventManager.Instance.Clear();
    }


    /// <summary>
    /// 执行战斗的一帧
    /// </summary>
    public void RunLogicOfBattleStateOnce(bool activeMimic)
    {
        p2pWorldServerEventHub.Instance.PrepareBattleSimulation();

        p2pWorldServerEventHub.Instance.TakeOutPawnInputs(out var frontInput, out var rearInput);

        MimicBufferedPawnInput(frontInput);
        MimicBufferedPawnInput(rearInput);


        // 进行模拟

        garterexEventManager.Instance.Lock = false;


        // Full battle order is pawns PreSimulate, WanGod Setup, one physics step, pawns
        // PostSimulate, the director's one-frame advance, then event execution; with a fixed delta
        // of 1/60 s the physics step is about 0.01625 s.
        MimicPushStateOfPendingPawns();


        // 推进万神逻辑
        MimicWanGods();

        // 推进物理模拟
        Physics2D.Simulate(TimeScaleTree.GeneralFixedDeltaTime *
                           0.975f); /* 模拟引擎不是实时运行，有一定误差，实际时间步长略大于逻辑帧 */

        MimicMoveToPendingPawns();

        ForceRunningDirectorForOneFrame();


        garterexWorldEventLogic.Execute(
            garterexEventManager.Instance.WanGodEventList,
            garterexEventManager.Instance.PawnEventList);


        garterexEventManager.Instance.Lock = true;


        // 进行结果推送

        if (activeMimic)
        {
            p2pWorldServerEventHub.Instance.PushBattleSimulationResult();
        }


        // 清空事件队列，准备下一帧的事情
        garterexEventManager.Instance.Clear();
    }

    /// <summary>
    ///  执行战斗的一帧，却不进行任何模拟
    /// </summary>
    public void RunLogicAsDefaultOfBattleStateOnce()
    {
        // Still takes out this frame's inputs, which also refills the hub's per-frame input queue,
        // but applies none of them.
        p2pWorldServerEventHub.Instance.PrepareBattleSimulation();

        p2pWorldServerEventHub.Instance.TakeOutPawnInputs(out var frontInput, out var rearInput);
    }


    /// <summary>
    /// 模拟选择者输入.
    /// </summary>
    /// <param name="bufferedInput"></param>
    void MimicBufferedSelectorInput(SelectorBufferedInput bufferedInput)
    {
        // InstanceId 0 selects the team passed as true; every other id selects the other team.
        var selector = p2pNetEntityManager.GetSelectorByTeam(bufferedInput.InstanceId == 0);

        selector.ProcessInputAllKeys1(
            bufferedInput.Up,

            bufferedInput.Down,

            bufferedInput.Left,
            bufferedInput.Right,

            bufferedInput.Confirm,
            bufferedInput.Cancel,

            bufferedInput.Reset,
            bufferedInput.SwitchPawn,
            bufferedInput.StartBattle);
    }


    /// <summary>
    /// 模拟选择者状态.
    /// </summary>
    void MimicPlayerSelector()
    {
        p2pNetEntityManager.GetLeftSelector().ProcessInput();
        p2pNetEntityManager.GetRightSelector().ProcessInput();
    }


    /// <summary>
    /// 模拟角色输入.
    /// </summary>
    /// <param name="bufferedInput"></param>
    void MimicBufferedPawnInput(PawnBufferedInput bufferedInput)
    {
        // Inputs with InstanceId -1 are skipped, so no pawn is looked up and no SetInput call is
        // made.
        if (bufferedInput.InstanceId == -1)
        {
            return;
        }

        var pawn = p2pNetEntityManager.GetPawnByCanonicalIndex(bufferedInput.InstanceId);
        pawn.SetInput(
            bufferedInput.Direction,
            bufferedInput.Action0Down,
            bufferedInput.Action0Stay,
            bufferedInput.Action1Down,
            bufferedInput.Action1Stay);
    }


    /// <summary>
    /// 模拟无输入状态.
    /// </summary>
    /// <param name="bufferedInput"></param>
    void MimicBufferedPawnInputIdle(PawnBufferedInput bufferedInput)
    {
        var pawn = p2pNetEntityManager.GetPawnByCanonicalIndex(bufferedInput.InstanceId);
        pawn.SetWeaponJoystick(bufferedInput.Direction);
    }

    /// <summary>
    /// 推送待处理角色的无输入状态
    /// </summary>
    void MimicIdleStateOfPendingPawns()
    {
        // All four pawns are stepped in a fixed order: left first, left second, right first, right
        // second.
        p2pNetEntityManager.GetLeftFirstPawn().Simulate();
        p2pNetEntityManager.GetLeftSecondPawn().Simulate();
        p2pNetEntityManager.GetRightFirstPawn().Simulate();
        p2pNetEntityManager.GetRightSecondPawn().Simulate();
    }

    /// <summary>
    /// 推送待处理角色状态
    /// </summary>
    void MimicPushStateOfPendingPawns()
    {
        p2pNetEntityManager.GetLeftFirstPawn().PreSimulate();
        p2pNetEntityManager.GetLeftSecondPawn().PreSimulate();
        p2pNetEntityManager.GetRightFirstPawn().PreSimulate();
        p2pNetEntityManager.GetRightSecondPawn().PreSimulate();
    }
    
    /// <summary>
    /// 移动角色到指定位置.
    /// </summary>
    void MimicMoveToPendingPawns()
    {
        p2pNetEntityManager.GetLeftFirstPawn().PostSimulate();
        p2pNetEntityManager.GetLeftSecondPawn().PostSimulate();
        p2pNetEntityManager.GetRightFirstPawn().PostSimulate();
        p2pNetEntityManager.GetRightSecondPawn().PostSimulate();
    }

    /// <summary>
    /// 推进万神一帧
    /// </summary>
    void MimicWanGods()
    {
        p2pNetEntityManager.GetWanGod().Setup();
    }

    /// <summary>
    /// 强制上位机进行一帧
    /// </summary>
    void ForceRunningDirectorForOneFrame()
    {
        garterexMomentDirector.Instance.ForwardOnce();
    }
}
