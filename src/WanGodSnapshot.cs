/*
 * Captures a garterexWanGod's frame timer and state and moves them through a BytePacket as
 * range-bounded ints. Read must use the same field order and bounds as Write: the counter in
 * 0–2000, then the state in 0–5.
 */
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
        CurrentFrameTimerCounter = recvPacket.ReadInt(0, 2000);
        CurrentState = (garterexWanGod.State) recvPacket.ReadInt(0, 5);
    }

    public void Write(BytePacket sendPacket)
    {
        sendPacket.WriteInt(CurrentFrameTimerCounter, 0, 2000);
        sendPacket.WriteInt((int) CurrentState, 0, 5);
    }
}
