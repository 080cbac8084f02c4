/// <summary>
/// Wraps an EventManagerSnapshot for peer transfer, and both serialization directions are handed to
/// the snapshot itself. New lazily creates one shared instance whose snapshot holds empty selector,
/// pawn and WanGod event lists. Every later call returns that same object, so callers share and
/// overwrite a single message. New is the only place here that creates the snapshot and its lists,
/// and ReadFrom and WriteTo use snapshot directly.
/// </summary>
public class EventManagerMessage : P2p.Message
{
    public int frameIndex;
    public EventManagerSnapshot snapshot;

    private static EventManagerMessage singleton_EventManagerMessage;

    public override void ReadFrom(P2p.BytePacket r)
    {
        snapshot.ReadFrom(r);
    }

    public override void WriteTo(P2p.BytePacket w)
    {
        snapshot.WriteTo(w);
    }

    public static EventManagerMessage New()
    {
        if (singleton_EventManagerMessage == null)
        {
            singleton_EventManagerMessage = new EventManagerMessage();
            singleton_EventManagerMessage.snapshot = new EventManagerSnapshot();
            singleton_EventManagerMessage.snapshot.SelectorEvents = new System.Collections.Generic.List<SelectorEvent>();
            singleton_EventManagerMessage.snapshot.PawnEvents = new System.Collections.Generic.List<PawnEvent>();
            singleton_EventManagerMessage.snapshot.WanGodEvents = new System.Collections.Generic.List<WanGodEvent>();
        }
        return singleton_EventManagerMessage;
    }
}
