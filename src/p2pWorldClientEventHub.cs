/*
 * Queues world messages arriving at the client so p2pWorldClient can consume them at a steady
 * rate. Event messages are merged on pop, so one call returns everything received so far. Battle
 * world snapshots go through a jitter buffer aiming at BufferSize queued messages: it drops extras
 * after a long overflow and repeats the last snapshot when short. CleanBeforeNextBattle resets all
 * of this between battles.
 */
using System.Collections.Generic;
using UnityEngine;

public class p2pWorldClientEventHub : MonoBehaviour
{
    public static p2pWorldClientEventHub Instance
    {
        get { return _eventHub; }
    }

    /// <summary>
    /// Target queue depth for world snapshots; being public, it can be set in the Unity inspector.
    /// </summary>
    public int BufferSize = 2;

    private static p2pWorldClientEventHub _eventHub;

    private Queue<BattleWorldMessage> _battleWorldMessageQueue;
    private Queue<EventManagerMessage> _eventManagerMessageQueue;

    private int _statOkCount;
    private int _statOverflowCount;
    private int _statNotEnoughCount;

    /// <summary>
    /// The newest snapshot received, reused as filler when the queue runs short.
    /// </summary>
    private BattleWorldMessage _lastBattleWorldMessage;
    
    private void Awake()
    {
        _eventHub = this;
        
        _battleWorldMessageQueue = new Queue<BattleWorldMessage>();
        _eventManagerMessageQueue = new Queue<EventManagerMessage>();
    }

    public void ReceiveBattleWorld(BattleWorldMessage message)
    {
        _battleWorldMessageQueue.Enqueue(message);
        //save for later use
        _lastBattleWorldMessage = message;
    }

    public void ReceiveEventManager(EventManagerMessage message)
    {
        _eventManagerMessageQueue.Enqueue(message);
    }

    /// <summary>
    /// Dequeues every waiting message and merges each into the one after it, then returns the last,
    /// which holds all events in arrival order. With m1, m2 and m3 queued, m1's events go into m2,
    /// those go into m3, and m3 is returned. Returns false only when nothing is queued.
    /// </summary>
    public bool TryPopEvent(out EventManagerMessage eventMessage)
    {
        eventMessage = null;

        if (_eventManagerMessageQueue.Count == 0)
            return false;
				
        while (_eventManagerMessageQueue.Count > 0)
        {
            eventMessage = _eventManagerMessageQueue.Dequeue();

            if (_eventManagerMessageQueue.Count == 0)
            {
                break;
            }
            else
            {
                CombineBtoA(eventMessage, _eventManagerMessageQueue.Peek());
            }
        }
        return true;
    }
    
    /// <summary>
    /// Always returns true with a message. The counters judge the queue depth before popping, in
    /// the same way InputBuffer.Prepare does for inputs.
    /// </summary>
    public bool TryPopBattleMessage(out BattleWorldMessage lastPopWorldMessage)
    {
        string messageHistory = "";
        messageHistory += "PopBattleWorldMessage: " + _battleWorldMessageQueue.Count + " " + "\n";
        lastPopWorldMessage = null;

        bool doubleOut = false;
        bool enqueueFake = false;

        if (_battleWorldMessageQueue.Count == BufferSize)
        {
            messageHistory += "ok\n";
            _statOkCount++;
            _statOverflowCount = 0;
            _statNotEnoughCount = 0;
        }
        else if (_battleWorldMessageQueue.Count > BufferSize)
        {
            messageHistory += "overflow\n";
            _statOkCount = 0;
            _statOverflowCount++;
            _statNotEnoughCount = 0;

            if (_statOverflowCount > 15)
            {
                messageHistory += "_statOverflowCount > 15\n";
                doubleOut = true;
            }
        }
        else if (_battleWorldMessageQueue.Count < BufferSize)
        {
            messageHistory += "not enough\n";
            _statOkCount = 0;
            _statOverflowCount = 0;
            _statNotEnoughCount++;

            if (_statNotEnoughCount > 15)
            {
                messageHistory += "_statNotEnoughCount > 15\n";
                enqueueFake = true;
            }

            if (_battleWorldMessageQueue.Count == 0)
            {
                messageHistory += "Count == 0\n";
                enqueueFake = true;
            }
        }
        
        // From the 16th consecutive overflowing call on, the head is discarded, so that call
        // consumes two messages.
        if (doubleOut)
        {
            
            _battleWorldMessageQueue.Dequeue();
            messageHistory += "doubleOut\n";
        }

        // The filler goes to the tail, so it is popped at once only if the queue was empty.
        // Otherwise it lengthens the queue toward BufferSize; for example, with BufferSize 2 and
        // one message queued, the depth becomes 2 before the pop.
        if (enqueueFake)
        {
            if (_lastBattleWorldMessage == null)
            {
                //使用BattleWorld消息的缓存，如果为空则使用空消息
                _lastBattleWorldMessage = new BattleWorldMessage();
            }
            
            _battleWorldMessageQueue.Enqueue(_lastBattleWorldMessage);
            messageHistory += "enqueueFake\n";
        }
        
        lastPopWorldMessage = _battleWorldMessageQueue.Dequeue();

        return true;
    }
    
    /// <summary>
    /// Appends b's events after a's, then points b at a's lists, so b ends up sharing a's list
    /// objects, which now hold both sets of events.
    /// </summary>
    private static void CombineBtoA(EventManagerMessage a, EventManagerMessage b)
    {
        a.snapshot.PawnEvents.AddRange(b.snapshot.PawnEvents);
        b.snapshot.PawnEvents = a.snapshot.PawnEvents;
        
        a.snapshot.WanGodEvents.AddRange(b.snapshot.WanGodEvents);
        b.snapshot.WanGodEvents = a.snapshot.WanGodEvents;
        
        a.snapshot.SelectorEvents.AddRange(b.snapshot.SelectorEvents);
        b.snapshot.SelectorEvents = a.snapshot.SelectorEvents;
    }

    /// <summary>
    /// Clearing the cached snapshot means that a short queue early in the next battle yields a
    /// blank message, not a snapshot from the previous battle.
    /// </summary>
    public void CleanBeforeNextBattle()
    {
        while (_battleWorldMessageQueue.Count > 0)
        {
            _battleWorldMessageQueue.Dequeue();
        }
        
        while (_eventManagerMessageQueue.Count > 0)
        {
            _eventManagerMessageQueue.Dequeue();
        }

        _lastBattleWorldMessage = null;
        _statOkCount = 0;
        _statOverflowCount = 0;
        _statNotEnoughCount = 0;
    }
}
