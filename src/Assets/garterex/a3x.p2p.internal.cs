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
        pawn1.ReadFrom(r);
        pawn2.ReadFrom(r);
        pawn3.ReadFrom(r);
        pawn4.ReadFrom(r);
        wanGod.ReadFrom(r);
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        w.Write(frameIndex);
        pawn1.WriteTo(w);
        pawn2.WriteTo(w);
        pawn3.WriteTo(w);
        pawn4.WriteTo(w);
        wanGod.WriteTo(w);
    }
}

public class BattleSetupMessage : P2p.Message
{
    public garterexPawn.CreateData p1PawnCD;
    public garterexPawn.CreateData p2PawnCD;
    public garterexPawn.CreateData p1ControlPawnCD;
    public garterexPawn.CreateData p2ControlPawnCD;

    public override void ReadFrom(P2p.BytePacket r)
    {
        p1PawnCD.ReadFrom(r);
        p2PawnCD.ReadFrom(r);
        p1ControlPawnCD.ReadFrom(r);
        p2ControlPawnCD.ReadFrom(r);
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        p1PawnCD.WriteTo(w);
        p2PawnCD.WriteTo(w);
        p1ControlPawnCD.WriteTo(w);
        p2ControlPawnCD.WriteTo(w);
    }
}
