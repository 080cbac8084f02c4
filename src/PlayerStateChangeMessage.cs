public class PlayerStateChangeMessage : P2p.Message
{
    public bool playerOrOpponent;
    public garterexPlayer.State newState;

    public override void ReadFrom(P2p.BytePacket r)
    {
        playerOrOpponent = r.ReadBool();
        newState = r.ReadPlayerState();
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        w.Write(playerOrOpponent);
        w.WritePlayerState(newState);
    }
}

public class PlayerStateChangeMessageAck : P2p.Message
{
    public bool playerOrOpponent;
    public garterexPlayer.State newState;

    public override void ReadFrom(P2p.BytePacket r)
    {
        playerOrOpponent = r.ReadBool();
        newState = r.ReadPlayerState();
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        w.Write(playerOrOpponent);
        w.WritePlayerState(newState);
    }
}
