/// <summary>
/// Custom data that writes itself into a BytePacket and reads itself back from one.
/// </summary>
public interface ISnapshotCustomData
{
    void WriteTo(P2p.BytePacket packet);
    void ReadFrom(P2p.BytePacket packet);
}
