/*
 * Packs the per-frame world events carried between peers: pawn events with an optional
 * type-specific payload, world-god events and selection-screen events. Each struct writes its
 * fields in the order its ReadFrom reads them.
 */
using P2p;
using UnityEngine;

public struct PawnEvent
{
    public int PawnID;
    public PawnEventType Type;
    public ISnapshotCustomData CustomData;

    public void ReadFrom(BytePacket packet)
    {
        PawnID = packet.ReadInt32();
        Type = (PawnEventType)packet.ReadInt(0, 20);
        // The payload object is chosen by event type, and payload bytes are read only when one
        // exists. A writer must set CustomData non-null exactly for types where GetSyncData
        // returns an object, or the stream falls out of step.
        CustomData = StaticPawnData.GetSyncData(Type);
        if (CustomData != null)
            CustomData.ReadFrom(packet);
    }

    public void WriteTo(BytePacket packet)
    {
        packet.WriteInt32(PawnID);
        packet.WriteInt((int)Type, 0, 20);
        if (CustomData != null)
            CustomData.WriteTo(packet);
    }
}

public struct WanGodEvent
{
    public WanGodEventType Type;
    public int PawnID;

    public void ReadFrom(BytePacket packet)
    {
        Type = (WanGodEventType)packet.ReadInt(0, 5);
        PawnID = packet.ReadInt32();
    }

    public void WriteTo(BytePacket packet)
    {
        packet.WriteInt((int)Type, 0, 5);
        packet.WriteInt32(PawnID);
    }

    public int GetSize()
    {
        // Mirrors WriteTo's two fields in order: the 0..5 Type range, then the PawnID.
        return Extension.GetbitCntByInt(0, 5)
               + ExtensionMkII.GetbitCntByuInt32();
    }
}

public struct SelectorEvent
{
    public bool IsP1;
    public SelectorEventType Type;
    public int SelectType;
    public int Index;

    public void ReadFrom(BytePacket packet)
    {
        IsP1 = packet.ReadBool();
        Type = (SelectorEventType)packet.ReadInt(0, 5);
        SelectType = packet.ReadUshort();
        // Index is limited to the range -1 to 1 on both sides, while SelectType is cast to ushort
        // before writing.
        Index = packet.ReadInt(-1, 1);
    }

    public void WriteTo(BytePacket packet)
    {
        packet.WriteBool(IsP1);
        packet.WriteInt((int)Type, 0, 5);
        packet.WriteUshort((ushort)SelectType);
        packet.WriteInt(Index, -1, 1);
    }
}
