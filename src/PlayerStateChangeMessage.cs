/// <summary>
/// Sends a player-state change for one side, writing the LeftOrRight bool and then the state, and
/// reading them back in that order. PlayerStateChangeMessageAck uses exactly the same two fields
/// and layout.
/// </summary>
public class PlayerStateChangeMessage : P2p.Message
{
    public bool LeftOrRight;
    public garterexPlayer.State newState;

    public override void ReadFrom(P2p.BytePacket r)
    {
        LeftOrRight = r.ReadBool();
        newState = r.ReadPlayerState();
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        w.Write(LeftOrRight);
        w.WritePlayerState(newState);
    }
}

public class PlayerStateChangeMessageAck : P2p.Message
{
    public bool LeftOrRight;
    public garterexPlayer.State newState;

    public override void ReadFrom(P2p.BytePacket r)
    {
        LeftOrRight = r.ReadBool();
        newState = r.ReadPlayerState();
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        w.Write(LeftOrRight);
        w.WritePlayerState(newState);
    }
}
