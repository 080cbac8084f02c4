/*
 * Buffers selector and pawn inputs received from peers, hands them to p2pWorldServer once per
 * frame, and sends each other peer the frame's results. Update*Input methods put inputs into the
 * front or rear slot of a two-slot pack. Each frame, Prepare* and TakeOut* take both inputs out
 * and also record them in a per-frame queue. The Push* methods read that queue to stamp each
 * peer's message with the local frame of that peer's own input, then clear it.
 * PrepareEnterCreateCharacterScene must run first, since the packs are created there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using P2p;

/// <summary>
/// 世界服事件中心
/// </summary>
public class p2pWorldServerEventHub : MonoBehaviour
{
    public static p2pWorldServerEventHub Instance => _instance;

    static p2pWorldServerEventHub _instance;

    private p2pInputBufferPack<PawnBufferedInput> _bufferedPawnInputsPack;
    private p2pInputBufferPack<SelectorBufferedInput> _bufferedSelectorInputsPack;


    void Awake()
    {
        // The static instance is set when the component awakes, which happens during the
        // AddComponent call in p2pWorldServer.Create.
        _instance = this;
    }

    /// <summary>
    /// 准备进入创建人物场景
    /// </summary>
    public void PrepareEnterCreateCharacterScene()
    {
        // Both packs are built with the argument 2 and are replaced on every call, dropping any
        // inputs still buffered.
        _bufferedPawnInputsPack = new p2pInputBufferPack<PawnBufferedInput>(2);
        _bufferedSelectorInputsPack = new p2pInputBufferPack<SelectorBufferedInput>(2);
    }


    /// <summary>
    /// 准备进行模拟
    /// </summary>
    public void PrepareSelectSimulation()
    {
        _bufferedSelectorInputsPack.PrepareAll();
    }

    /// <summary>
    /// 准备进行模拟
    /// </summary>
    public void PrepareBattleSimulation()
    {
        _bufferedPawnInputsPack.PrepareAll();
    }


    /// <summary>
    /// 提取相应选择者输入;顺带将事件记录到广播事件中.
    /// </summary>
    /// <param name="front"></param>
    /// <param name="rear"></param>
    public void TakeOutSelectorInputs(out SelectorBufferedInput front, out SelectorBufferedInput rear)
    {
        _bufferedSelectorInputsPack.TakeOut(out front, out rear);

        // The queue holds only the current frame's two inputs; Clear drops anything left from a
        // frame whose results were not pushed.
        _bufferedSelectorInputListOrderByFrame.Clear();
        _bufferedSelectorInputListOrderByFrame.Enqueue(front);
        _bufferedSelectorInputListOrderByFrame.Enqueue(rear);
    }

    /// <summary>
    /// 提取相应角色输入;顺带将事件记录到广播事件中.
    /// </summary>
    /// <param name="front"></param>
    /// <param name="rear"></param>
    public void TakeOutPawnInputs(out PawnBufferedInput front, out PawnBufferedInput rear)
    {
        _bufferedPawnInputsPack.TakeOut(out front, out rear);

        _bufferedPawnInputListOrderByFrame.Clear();
        _bufferedPawnInputListOrderByFrame.Enqueue(front);
        _bufferedPawnInputListOrderByFrame.Enqueue(rear);
    }


    /// <summary>
    /// 推送选择帧模拟结果
    /// </summary>

    public void PushSelectorSimulationResult()
    {
        var eventRecord = new EventManagerMessage
        {
            snapshot = EventManagerSnapshot.Take(
                garterexEventManager.Instance)
        };


        // The same message object is reused for every peer; only frameIndex is rewritten before
        // each send.
        garterexMultiPlatformManager.ForEachOtherMember(
            id =>
            {
                // Each peer gets the frame number of the input it raised, or 0 when neither input
                // came from it.
                int invokedFrameOfInput = GetInvokedFrameOfBufferedInput(
                    _bufferedSelectorInputListOrderByFrame, id);

                eventRecord.frameIndex = invokedFrameOfInput;


                // 推送场景事件

                garterexMessageSender.Send<EventManagerMessage>(
                    eventRecord,
                    P2PSendTargetType.TargetReliable,
                    id);
            }
        );


        _bufferedSelectorInputListOrderByFrame.Clear();
    }

    /// <summary>
    /// 推送战斗帧模拟结果
    /// </summary>
    public void PushBattleSimulationResult()
    {
        var simulation = new BattleWorldMessage
        {
            pawn1 = PawnSnapshot.Capture(p2pNetEntityManager.GetLeftFirstPawn()),
            pawn2 = PawnSnapshot.Capture(p2pNetEntityManager.GetLeftSecondPawn()),

            pawn3 = PawnSnapshot.Capture(
                p2pNetEntityManager.GetRightFirstPawn()),

            pawn4 = PawnSnapshot.Capture(
                p2pNetEntityManager.GetRightSecondPawn()),


            wanGod = WanGodSnapshot.FromWanGod(p2pNetEntityManager.GetWanGod())
        };


        var eventRecord = new EventManagerMessage
        {
            snapshot = EventManagerSnapshot.Take(
                garterexEventManager.Instance)
        };


        garterexMultiPlatformManager.ForEachOtherMember(
            id =>
            {
                int invokedFrameOfInput = GetInvokedFrameOfBufferedInput(
                    _bufferedPawnInputListOrderByFrame, id);

                // Pawn and WanGod states are sent unreliable and the event snapshot reliable, both
                // stamped with the same frameIndex.
                simulation.frameIndex = invokedFrameOfInput;

                eventRecord.frameIndex = invokedFrameOfInput;


                // 推送新场景主要内容

                garterexMessageSender.Send<BattleWorldMessage>(
                    simulation,
                    P2PSendTargetType.TargetUnreliable,
                    id);


                // 推送场景事件

                garterexMessageSender.Send<EventManagerMessage>(
                    eventRecord,
                    P2PSendTargetType.TargetReliable,
                    id);
            }
        );


        _bufferedPawnInputListOrderByFrame.Clear();
    }

    /// <summary>
    /// 获取指定客户端上次输入存档帧.
    /// </summary>
    /// <param name="bufferedInputList"></param>
    /// <param name="clientId"></param>
    /// <returns></returns>
    static int GetInvokedFrameOfBufferedInput<T>(Queue<T> bufferedInputList, ulong clientId)
        where T : BufferedInput<T>
    {
        // Looks up the first queued input raised by clientId; an empty queue or no match falls
        // back to 0. Example: with a queue of front raised by peer 5 at local frame 42 and rear
        // raised by peer 7, peer 5 gets 42 and peer 9 gets 0.
        var input = (bufferedInputList.Count > 0)
            ? bufferedInputList.FirstOrDefault(bufferedInput => clientId == bufferedInput.RaiseBy)
            : null;

        return input?.LocalFrame ?? 0;
    }


    /// <summary>
    /// 向世界服传入选择者的粘性输入.
    /// </summary>
    /// <param name="message"></param>
    public void UpdateSelectorInput(SelectorInputMessage message)
    {
        // Selector inputs arriving outside the select state are logged and dropped, not buffered.
        if (!garterexGame.Instance.IsInSelect())
        {
            Debug.Log("not select state ignore select input");
            return;
        }


        var bufferedInput = SelectorBufferedInput.FromMessage(message);
        var instanceId = bufferedInput.InstanceId;

        // InstanceId 0 goes to the front slot, any other id to the rear slot.
        _bufferedSelectorInputsPack.PutIn(instanceId == 0, bufferedInput);
    }

    /// <summary>
    /// 向世界服传入角色的粘性输入.
    /// </summary>
    /// <param name="message"></param>
    public void UpdatePawnInput(PawnInputMessage message)
    {
        if (!garterexGame.Instance.IsInBattle())
        {
            Debug.Log("not battle state ignore battle input");
            return;
        }


        var bufferedInput = PawnBufferedInput.FromMessage(message);
        var instanceId = bufferedInput.InstanceId; // 高操作性.0,低操作性,1.

        // Ids 0 and 1 both go to the front slot; e.g. id 2 or -1 goes to the rear.
        _bufferedPawnInputsPack.PutIn(instanceId == 0 || instanceId == 1, bufferedInput);
    }

    /// <summary>
    /// 传入的角色输入队列.
    /// </summary>
    private readonly Queue<PawnBufferedInput> _bufferedPawnInputListOrderByFrame = new Queue<PawnBufferedInput>();
    /// <summary>
    /// 传入的选择者输入队列.
    /// </summary>
    private readonly Queue<SelectorBufferedInput> _bufferedSelectorInputListOrderByFrame = new Queue<SelectorBufferedInput>();
}
