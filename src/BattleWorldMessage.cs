/*
 * Defines two peer messages that move their fields through a BytePacket in a fixed order. The
 * first is a per-frame world state: a frame index, four pawn snapshots and one WanGod snapshot.
 * The second is a setup message with four pawn creation records. In both, ReadFrom mirrors WriteTo
 * field for field, so a field added to one must be added at the same position in the other.
 */
using P2p;

public class BattleWorldMessage : P2p.Message
{
    public int frameIndex;
    public PawnSnapshot pawn1;
    public PawnSnapshot pawn2;
    public PawnSnapshot pawn3;
    public PawnSnapshot pawn4;
    public WanGodSnapshot wanGod;

    public override void ReadFrom(P2p.BytePacket r)
    {
        frameIndex = r.ReadInt();
        pawn1.Read(r);
        pawn2.Read(r);
        pawn3.Read(r);
        pawn4.Read(r);
        wanGod.Read(r);
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        w.Write(frameIndex);
        pawn1.Write(w);
        pawn2.Write(w);
        pawn3.Write(w);
        pawn4.Write(w);
        wanGod.Write(w);
    }
}

/// <summary>
/// Holds the pawn and control-pawn creation data for both players, written and read in the order
/// p1, p2, p1 control, p2 control.
/// </summary>
public class BattleSetupMessage : P2p.Message
{
    public garterexPawn.CreateData p1PawnCD;
    public garterexPawn.CreateData p2PawnCD;
    public garterexPawn.CreateData p1ControlPawnCD;
    public garterexPawn.CreateData p2ControlPawnCD;

    public override void ReadFrom(P2p.BytePacket r)
    {
        p1PawnCD.Deserialize(r);
        p2PawnCD.Deserialize(r);
        p1ControlPawnCD.Deserialize(r);
        p2ControlPawnCD.Deserialize(r);
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        p1PawnCD.Serialize(w);
        p2PawnCD.Serialize(w);
        p1ControlPawnCD.Serialize(w);
        p2ControlPawnCD.Serialize(w);
    }
}
