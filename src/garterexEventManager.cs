/*
 * Collects game events into three lists that callers read through the properties and empty with
 * Clear. Pawn and WanGod events are kept only during a battle, and selector events only outside
 * one. Every static Send method first checks the instance's Lock and drops the event while it is
 * set. Awake sets Lock, so nothing is recorded until a caller clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class garterexEventManager : MonoBehaviour
{
    private static garterexEventManager _instance;

    public static garterexEventManager Instance
    {
        get { return _instance; }
    }
    private bool m_Lock = false;
    public bool Lock
    {
        set { m_Lock = value; }
        get { return m_Lock; }
    }

    public List<PawnEvent> PawnEventList
    {
        get { return m_PawnEventList; }
    }
    public List<WanGodEvent> WanGodEventList
    {
        get { return m_WanGodEventList; }
    }
    public List<SelectorEvent> SelectorEventList
    {
        get { return m_SelectorEventList; }
    }

    private void Awake()
    {
        // The instance and lists exist only after Awake. A Send call made before then dereferences
        // a null instance and throws.
        _instance = this;
        m_PawnEventList = new List<PawnEvent>();
        m_WanGodEventList = new List<WanGodEvent>();
        m_SelectorEventList = new List<SelectorEvent>();

        m_Lock = true;
    }

    public void Clear()
    {
        m_PawnEventList.Clear();
        m_WanGodEventList.Clear();
        m_SelectorEventList.Clear();
    }

    public static void SendPawnEvent(garterexPawn pawn, PawnEventType eventType, ISnapshotCustomData data)
    {
        // Pawn events are dropped under Lock without a log, unlike the other two senders.
        if (_instance.Lock)
            return;

        if (!garterexGame.Instance.IsInBattle())
            return;

        // Only the pawn's InstanceId is recorded, not the pawn itself.
        var pawnEvent = new PawnEvent
        {
            PawnID = pawn.InstanceId,
            Type = eventType,
            CustomData = data
        };
        _instance.m_PawnEventList.Add(pawnEvent);
    }

    public static void SendWanGodEvent(WanGodEventType wanGodEventType, int state)
    {
        if (_instance.Lock)
        {
            Debug.LogFormat("Lock, ignore : {0} {1}", "WanGod", wanGodEventType);
            return;
        }

        if (!garterexGame.Instance.IsInBattle())
            return;

        // The state argument is stored in the PawnID field.
        var wanGodEvent = new WanGodEvent
        {
            Type = wanGodEventType, PawnID = state
        };
        _instance.m_WanGodEventList.Add(wanGodEvent);
    }

    public static void SendSelectorEvent(garterexSelector selector, SelectorEventType selectorEventType, int buttonIndex, int readyIndex)
    {
        if (_instance.Lock)
        {
            Debug.LogFormat("Lock, ignore : {0} {1}", selector.name, selectorEventType);
            return;
        }

        // Selector input is accepted only outside battle. During a battle it is logged and
        // dropped.
        if (garterexGame.Instance.IsInBattle())
        {
            Debug.Log("Impossible!");
            return;
        }

        // IsP1 comes from the selector's LeftOrRight flag, buttonIndex becomes SelectType and
        // readyIndex becomes Index.
        var selectorEvent = new SelectorEvent
        {
            Type = selectorEventType,
            IsP1 = selector.LeftOrRight,
            SelectType = buttonIndex,
            Index = readyIndex
        };

        _instance.m_SelectorEventList.Add(selectorEvent);
    }

    #region Override

    /// <summary>
    /// The properties return these lists by reference, so readers see later additions, and Clear
    /// empties the same lists.
    /// </summary>
    private List<PawnEvent> m_PawnEventList;

    private List<WanGodEvent> m_WanGodEventList;

    private List<SelectorEvent> m_SelectorEventList;
    #endregion
}
