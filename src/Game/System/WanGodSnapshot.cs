using P2p;

public struct WanGodSnapshot
{
    public int CurrentFrameTimerCounter;
    public garterexWanGod.State CurrentState;
    
    public static WanGodSnapshot FromWanGod(garterexWanGod wanGod)
    {
        return new WanGodSnapshot
        {
            CurrentFrameTimerCounter = wanGod.FrameTimer,
            CurrentState = wanGod.CurrentState,
        };
    }

    public void Read(BytePacket recvPacket)
    {
        CurrentFrameTimerCounter = recvPacket.IntFromUInt2(0, 2000);
        CurrentState = (garterexWanGod.State) recvPacket.IntFromUInt2(0, 5);
    }

    public void Write(BytePacket sendPacket)
    {
        sendPacket.IntToUInt2(CurrentFrameTimerCounter, 0, 2000);
        sendPacket.IntToUInt2((int) CurrentState, 0, 5);
    }
}
