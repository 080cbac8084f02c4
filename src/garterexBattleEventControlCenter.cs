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

    public void Register(BattleEventType aType, Action aEvent)
    {
        QueuedEvent a;
        a.Tick = tick;
        a.Callback = aEvent;
        switch (aType)
        {
            case BattleEventType.HpValueChange:
                hpValueChangeEvents.Add(a);
                return;
            case BattleEventType.BigHurt:
                bigHurtEvents.Add(a);
                return;
            case BattleEventType.ToDown:
                toDownEvents.Add(a);
                return;
            case BattleEventType.Die:
                dieEvents.Add(a);
                return;
            case BattleEventType.Ult:
                ultEvents.Add(a);
                return;
            default:
                throw new ArgumentOutOfRangeException("type", aType, null);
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

    private static void InvokeEvents(List<QueuedEvent> a, bool pickOne)
    {
        if (!garterexGame.Instance.IsInBattle()) return;
        if (pickOne)
        {
            var r = UnityEngine.Random.Range(0, a.Count);
            a[r].Callback();
        }
        else
        {
            foreach (var o in a)
            {
                o.Callback();
            }
        }
    }
}
