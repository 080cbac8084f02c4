/// <summary>
/// Carries no payload: ReadFrom and WriteTo neither read nor write any bytes, so sending it puts
/// only its message type on the wire.
/// </summary>
public class BattleSetupMessageAck : P2p.Message
{
    public override void ReadFrom(P2p.BytePacket r)
    {
    }

    public override void WriteTo(P2p.BytePacket w)
    {
    }
}
