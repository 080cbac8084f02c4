/*
 * Sends ghosts back toward the pawn: on awake it fires one BackGhost from every live Ghost prop at
 * once, then takes the positions stored by the GhostCounter buff and releases one more BackGhost
 * from them every Tick (12) ticks. The stored list is copied into a queue and then cleared, so the
 * same positions are not replayed.
 */
using System.Collections.Generic;
using UnityEngine;

[ConflictSolution(ConflictSolution.DiscardSelf)]
public class garterexBuff_GhostBack : garterexBuff
{
    private const int Tick = 12;
    private readonly Queue<Vector2> m_Queue = new Queue<Vector2>();
    private int m_TickCount;
    private garterexPawn m_Pawn;

    protected override void OnAwakeBuff()
    {
        m_Pawn = (garterexPawn) Owner;
        foreach (var prop in m_Pawn.PropComp.PropDic.Values)
        {
            if (prop.PropTypeId == (int)PropType.Ghost)
            {
                ((garterexProp_Ghost) prop).OnCounterEvent();
                CreateGhost(prop.transform.position);
            }
        }

        var counter = m_Pawn.GetBuff(BuffType.GhostCounter) as garterexBuff_GhostCounter;
        foreach (var pos in counter.GhostPosList)
        {
            m_Queue.Enqueue(pos);
        }

        counter.GhostPosList.Clear();
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
    }

    protected override bool OnForwardOnce()
    {
        m_TickCount++;
        if (m_TickCount == Tick)
        {
            m_TickCount = 0;
            if (m_Queue.Count > 0)
            {
                var pos = m_Queue.Dequeue();
                CreateGhost(pos);
            }

            // Checked after the dequeue, so with three queued positions the buff returns true on
            // tick 36; with none queued it returns true on tick 12.
            if (m_Queue.Count == 0)
            {
                return true;
            }
        }

        return false;
    }

    private void CreateGhost(Vector2 pos)
    {
        Debug.Log("CreateProp " + pos);
        // Each ghost is rotated to face from its start point toward the pawn.
        var dir = (Vector2) m_Pawn.transform.position - pos;
        m_Pawn.CreateProp(PropType.BackGhost, pos, EvroVel.Tool.Utility.getQuatByVector2(dir).eulerAngles.z, null);
    }

    protected override void OnDestroyBuff()
    {
    }
}
