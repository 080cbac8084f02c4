/*
 * Keeps a list of Vector2 positions for GhostBack to read and clear; the buff itself does nothing
 * per tick and its OnForwardOnce always returns false.
 */
using System.Collections.Generic;
using UnityEngine;

[ConflictSolution(ConflictSolution.DiscardSelf)]
public class garterexBuff_GhostCounter : garterexBuff
{
    private readonly List<Vector2> m_GhostPosList = new List<Vector2>();

    public List<Vector2> GhostPosList
    {
        get { return m_GhostPosList; }
    }

    protected override void OnAwakeBuff()
    {
        var Owner = (garterexPawn) base.Owner;
    }

    protected override void OnGetCustomData(ISnapshotCustomData a)
    {
    }

    protected override bool OnForwardOnce()
    {
        return false;
    }

    protected override void OnDestroyBuff()
    {
    }
}
