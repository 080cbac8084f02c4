/*
 * Holds copies of the three event lists of garterexEventManager and serializes them to and from a
 * BytePacket. Take copies the manager's lists into new lists, and WriteTo writes each list as a
 * length followed by its items. ReadFrom rebuilds fresh lists in the same order.
 */
using System.Collections.Generic;
using P2p;

/// <summary>
/// 事件抽象.
/// </summary>
public struct EventManagerSnapshot
{
    public int InvokedFrameOfInput;
    public List<SelectorEvent> SelectorEvents;
    public List<PawnEvent> PawnEvents;
    public List<WanGodEvent> WanGodEvents;


    /// <summary>
    /// 从流中读取.
    /// </summary>
    /// <param name="sourceStream"></param>
    public void ReadFrom(BytePacket sourceStream)
    {
        SelectorEvents = new List<SelectorEvent>();
        // Reading must follow WriteTo's order exactly, selector then pawn then WanGod lists, each
        // preceded by its count; a count of 0 yields an empty list rather than null.
        for (int i = 0, length = sourceStream.ReadLength(); i < length; i++)
        {
            var selectorEvent = new SelectorEvent();
            selectorEvent.ReadFrom(sourceStream);
            SelectorEvents.Add(selectorEvent);
        }

        PawnEvents = new List<PawnEvent>();
        for (int i = 0, length = sourceStream.ReadLength(); i < length; i++)
        {
            var pawnEvent = new PawnEvent();
            pawnEvent.ReadFrom(sourceStream);
            PawnEvents.Add(pawnEvent);
        }

        WanGodEvents = new List<WanGodEvent>();
        for (int i = 0, length = sourceStream.ReadLength(); i < length; i++)
        {
            var wanGodEvent = new WanGodEvent();
            wanGodEvent.ReadFrom(sourceStream);
            WanGodEvents.Add(wanGodEvent);
        }
    }

    /// <summary>
    /// 把数据写进流.
    /// </summary>
    /// <param name="destinationStream"></param>
    public void WriteTo(BytePacket destinationStream)
    {
        // All three lists must be non-null; a default-constructed struct has null lists and would
        // throw here.
        destinationStream.WriteLength(SelectorEvents.Count);
        for (int i = 0; i < SelectorEvents.Count; i++)
        {
            SelectorEvents[i].WriteTo(destinationStream);
        }

        destinationStream.WriteLength(PawnEvents.Count);
        for (int i = 0; i < PawnEvents.Count; i++)
        {
            PawnEvents[i].WriteTo(destinationStream);
        }

        destinationStream.WriteLength(WanGodEvents.Count);
        for (int i = 0; i < WanGodEvents.Count; i++)
        {
            WanGodEvents[i].WriteTo(destinationStream);
        }
    }

    /// <summary>
    /// 构造eventManager的快照.
    /// </summary>
    /// <returns>快照对象</returns>
    public static EventManagerSnapshot Take(garterexEventManager eventManager)
    {
        // The copies are separate List instances, so clearing the manager's lists afterwards
        // leaves the snapshot's contents in place; InvokedFrameOfInput is left at its default of
        // 0.
        return new EventManagerSnapshot
        {
            SelectorEvents = new List<SelectorEvent>(eventManager.SelectorEventList),
            PawnEvents = new List<PawnEvent>(eventManager.PawnEventList),
            WanGodEvents = new List<WanGodEvent>(eventManager.WanGodEventList),
        };
    }
}
