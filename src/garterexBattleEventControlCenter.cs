/*
 * Queues battle event callbacks by category and, once per in-battle Tick, fires only the
 * highest-priority non-empty category: die, then down, then big hurt, then ult, and hit-point
 * changes only when none of those are queued. For the four prioritised categories one random
 * callback runs; hit-point callbacks all run. Every list is cleared after each dispatch, so
 * callbacks queued in a lower category in the same tick are dropped. Outside battle the counter
 * resets to 0 and no dispatch happens, so registered callbacks wait in their lists until the next
 * in-battle Tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class garterexBattleEventControlCenter : MonoBehaviour
{
    private static garterexBattleEventControlCenter instance;
    private int tick;

    private readonly List<QueuedEvent> hpValueChangeEvents = new List<QueuedEvent>();
    private readonly List<QueuedEvent> bigHurtEvents = new List<QueuedEvent>();
    private readonly List<QueuedEvent> toDownEvents = new List<QueuedEvent>();
    private readonly List<QueuedEvent> dieEvents = new List<QueuedEvent>();
    private readonly List<QueuedEvent> ultEvents = new List<QueuedEvent>();

    public static garterexBattleEventControlCenter Instance { get { return instance; } }

    private void Awake()
    {
        instance = this;
    }

    public void Register(BattleEventType type, Action callback)
    {
        QueuedEvent queuedEvent;
        // Stamps the event with the tick count at registration.
        queuedEvent.Tick = tick;
        queuedEvent.Callback = callback;
        switch (type)
        {
            case BattleEventType.HpValueChange:
                hpValueChangeEvents.Add(queuedEvent);
                return;
            case BattleEventType.BigHurt:
                bigHurtEvents.Add(queuedEvent);
                return;
            case BattleEventType.ToDown:
                toDownEvents.Add(queuedEvent);
                return;
            case BattleEventType.Die:
                dieEvents.Add(queuedEvent);
                return;
            case BattleEventType.Ult:
                ultEvents.Add(queuedEvent);
                return;
            default:
                // An enum value outside the five known categories throws instead of being queued.
                throw new ArgumentOutOfRangeException("type", type, null);
        }
    }

    public void Tick()
    {
        if (garterexGame.Instance.IsInBattle())
        {
            tick++;
            DispatchEvents();
        }
        else
        {
            // Lists are not cleared here, so callbacks registered outside battle stay queued.
            tick = 0;
        }
    }

    public enum BattleEventType
    {
        HpValueChange,
        BigHurt,
        ToDown,
        Die,
        Ult,
    }

    private void DispatchEvents()
    {
        if (dieEvents.Count > 0)
        {
            InvokeEvents(dieEvents, true);
        }
        else if (toDownEvents.Count > 0)
        {
            InvokeEvents(toDownEvents, true);
        }
        else if (bigHurtEvents.Count > 0)
        {
            InvokeEvents(bigHurtEvents, true);
        }
        else if (ultEvents.Count > 0)
        {
            InvokeEvents(ultEvents, true);
        }
        else if (hpValueChangeEvents.Count > 0)
        {
            InvokeEvents(hpValueChangeEvents, false);
        }
        // All five lists are cleared, including those not chosen, so their callbacks never run.
        dieEvents.Clear();
        toDownEvents.Clear();
        bigHurtEvents.Clear();
        ultEvents.Clear();
        hpValueChangeEvents.Clear();
    }

    private struct QueuedEvent
    {
        public int Tick;
        public Action Callback;
    }

    private static void InvokeEvents(List<QueuedEvent> events, bool pickOne)
    {
        // When this returns, nothing is invoked, but DispatchEvents still clears every list
        // afterwards.
        if (!garterexGame.Instance.IsInBattle()) return;
        if (pickOne)
        {
            // The int overload excludes the upper bound, giving an index from 0 to Count - 1;
            // callers pass only non-empty lists.
            var r = UnityEngine.Random.Range(0, events.Count);
            events[r].Callback();
        }
        else
        {
            foreach (var queuedEvent in events)
            {
                queuedEvent.Callback();
            }
        }
    }
}
