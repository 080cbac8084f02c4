/*
 * Replays one frame's world, pawn and selection events, in a fixed order, onto scene objects
 * through the callback classes. Execute runs world-god events, then ordinary pawn events, then at
 * most one moment chosen by priority, then any pawn events appended after the first pass.
 * ExecutePawnEvent has no moment case and ExecutePawnMoments ignores other types. The two static
 * moment arrays are shared scratch state emptied at the end of every ExecutePawnMoments call.
 */
using System;
using System.Collections.Generic;
using P2p;
using UnityEngine;

public static class garterexWorldEventLogic
{
    #region Normal

    /// <summary>
    /// Order matters: world-god changes apply before any pawn event of the same frame, and ordinary
    /// hurts apply before the moment that may follow them.
    /// </summary>
    public static void Execute(List<WanGodEvent> wanGodEvents, List<PawnEvent> pawnEvents)
    {
        ExecuteWanGodEvents(wanGodEvents);

        var startIndex = 0;
        ExecutePawnEvents(pawnEvents, startIndex);

        // Count is captured after the first pass, so the second pass covers only entries added to
        // the list after this point; with none added it runs zero times.
        startIndex = pawnEvents.Count;

        //Execute Moment
        ExecutePawnMoments(pawnEvents);

        ExecutePawnEvents(pawnEvents, startIndex);
    }

    private static void ExecuteWanGodEvents(List<WanGodEvent> wanGodEvents)
    {
        foreach (var wanGodEvent in wanGodEvents)
        {
            ExecuteWanGodEvent(wanGodEvent);
        }
    }

    private static void ExecuteWanGodEvent(WanGodEvent wanGodEvent)
    {
        // Unknown types reach default and are ignored; only Attack uses PawnID.
        switch (wanGodEvent.Type)
        {
            case WanGodEventType.ToDay:
                WanGodCallback.DayMode();
                break;
            case WanGodEventType.FadeInNight:
                WanGodCallback.NightMode();
                break;
            case WanGodEventType.PubgDown:
                WanGodCallback.PubgDown();
                break;
            case WanGodEventType.Attack:
                WanGodCallback.Attack(wanGodEvent.PawnID);
                break;
            case WanGodEventType.FadeInDay:
                WanGodCallback.Twilight();
                break;
            default: return;
        }
    }

    /// <summary>
    /// Runs from startIndex to the list's current end, so a startIndex equal to Count runs nothing.
    /// </summary>
    private static void ExecutePawnEvents(List<PawnEvent> pawnEvents, int startIndex)
    {
        for (var i = startIndex; i < pawnEvents.Count; i++)
        {
            ExecutePawnEvent(pawnEvents[i]);
        }
    }

    /// <summary>
    /// Ten slots hold five moment kinds, two per kind, ordered by priority: DieMoment,
    /// HitDownMoment, StepDownMoment, BigHurtMoment, then ActionUltMoment. A later event of the
    /// same kind and side overwrites an earlier one.
    /// </summary>
    private static readonly PawnEvent[] TempMomentEvents = new PawnEvent[10];
    private static readonly bool[] MomentEventFlags = new bool[10];

    private static void ExecutePawnMoments(List<PawnEvent> pawnEvents)
    {
        for (int i = 0; i < pawnEvents.Count; i++)
        {
            PawnEvent pawnEvent = pawnEvents[i];
            switch (pawnEvents[i].Type)
            {
                case PawnEventType.DieMoment:
                {
                    // The side is chosen by ID alone. IDs 0 and 1 fill the even slot and any other
                    // ID fills the odd slot, so pawn 3's DieMoment sets slot 1.
                    if (pawnEvent.PawnID is 0 or 1)
                    {
                        TempMomentEvents[0] = pawnEvent;
                        MomentEventFlags[0] = true;
                    }
                    else
                    {
                        TempMomentEvents[1] = pawnEvent;
                        MomentEventFlags[1] = true;
                    }
                }
                    break;
                case PawnEventType.HitDownMoment:
                {
                    if (pawnEvent.PawnID is 0 or 1)
                    {
                        TempMomentEvents[2] = pawnEvent;
                        MomentEventFlags[2] = true;
                    }
                    else
                    {
                        TempMomentEvents[3] = pawnEvent;
                        MomentEventFlags[3] = true;
                    }
                }
                    break;
                case PawnEventType.StepDownMoment:
                {
                    if (pawnEvent.PawnID is 0 or 1)
                    {
                        TempMomentEvents[4] = pawnEvent;
                        MomentEventFlags[4] = true;
                    }
                    else
                    {
                        TempMomentEvents[5] = pawnEvent;
                        MomentEventFlags[5] = true;
                    }
                }
                    break;
                case PawnEventType.BigHurtMoment:
                {
                    if (pawnEvent.PawnID is 0 or 1)
                    {
                        TempMomentEvents[6] = pawnEvent;
                        MomentEventFlags[6] = true;
                    }
                    else
                    {
                        TempMomentEvents[7] = pawnEvent;
                        MomentEventFlags[7] = true;
                    }
                }
                    break;
                case PawnEventType.ActionUltMoment:
                {
                    if (pawnEvent.PawnID is 0 or 1)
                    {
                        TempMomentEvents[8] = pawnEvent;
                        MomentEventFlags[8] = true;
                    }
                    else
                    {
                        TempMomentEvents[9] = pawnEvent;
                        MomentEventFlags[9] = true;
                    }
                }
                    break;
                default: continue;
            }
        }

        // One coin flip per call decides which side wins whenever both slots of a pair are filled;
        // it is drawn even when no tie occurs.
        var defaultLeftFirst = UnityEngine.Random.value > 0.5f;
        // Scans pairs in priority order and stops after the first filled slot, so at most one
        // moment runs per call. Example: if pawn 0 has BigHurtMoment and pawn 2 has DieMoment,
        // slot 1 is found in the first pair and the big hurt moment is dropped.
        for (int i = 0; i < MomentEventFlags.Length; i += 2)
        {
            bool execLeft = false, execRight = false;
            bool leftHas = MomentEventFlags[i];
            bool rightHas = MomentEventFlags[i + 1];
            // If both sides are filled the coin decides, if one side is filled it runs, and if
            // neither is filled the loop moves to the next lower-priority pair.
            if (leftHas && rightHas)
            {
                if (defaultLeftFirst)
                    execLeft = true;
                else
                    execRight = true;
            }
            else if (leftHas)
            {
                execLeft = true;
            }
            else if (rightHas)
            {
                execRight = true;
            }

            if (execLeft)
            {
                PawnEvent leftEvent = TempMomentEvents[i];
                ExecutePawnMomentEvent(leftEvent);
                Debug.Log($"executed moment event: {leftEvent.Type} {i}");
                break;
            }
            else if (execRight)
            {
                PawnEvent rightEvent = TempMomentEvents[i + 1];
                ExecutePawnMomentEvent(rightEvent);
                Debug.Log($"executed moment event: {rightEvent.Type} {i + 1}");
                break;
            }
        }

        // Clearing every slot and flag, including unexecuted ones, keeps stale moments from
        // carrying into the next call.
        for (int i = 0; i < MomentEventFlags.Length; i += 1)
        {
            MomentEventFlags[i] = false;
            TempMomentEvents[i] = new PawnEvent();
        }
    }

    private static void ExecutePawnMomentEvent(PawnEvent pawnEvent)
    {
        // Types without a case do nothing here; ActionUltMoment, HitDownMoment and DieMoment are
        // dispatched without a payload.
        switch (pawnEvent.Type)
        {
            case PawnEventType.ActionUltMoment:
                PawnEventCallback.ActionUltMoment(pawnEvent.PawnID);
                break;
            case PawnEventType.BigHurtMoment:
                PawnEventCallback.BigHurtMoment(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.StepDownMoment:
                PawnEventCallback.StepDownMoment(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.HitDownMoment:
                PawnEventCallback.HitDownMoment(pawnEvent.PawnID);
                break;
            case PawnEventType.DieMoment:
                PawnEventCallback.DieMoment(pawnEvent.PawnID);
                break;
        }
    }

    private static void ExecutePawnEvent(PawnEvent pawnEvent)
    {
        // Moment types and any type without a case are skipped silently; ActionSa is the only
        // ordinary type dispatched without its payload.
        switch (pawnEvent.Type)
        {
            case PawnEventType.Bounce:
                PawnEventCallback.BounceCallBack(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.WeaponContact:
                PawnEventCallback.WeaponContactCallBack(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.ActionSa:
                PawnEventCallback.SA(pawnEvent.PawnID);
                break;
            case PawnEventType.SmallHurt:
                PawnEventCallback.SmallHurt(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.SilentHurt:
                PawnEventCallback.SilentHurt(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.ContinuousHurt:
                PawnEventCallback.ContinuousHurt(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.Heal:
                PawnEventCallback.Heal(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.StReduction:
                PawnEventCallback.StReduction(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.TongQianChange:
                PawnEventCallback.TongQianChange(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.BigHurt:
                PawnEventCallback.BigHurt(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.AddBuff:
                PawnEventCallback.AddBuff(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.RemoveBuff:
                PawnEventCallback.RemoveBuff(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.CreateProp:
                PawnEventCallback.CreateProp(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.DestroyProp:
                PawnEventCallback.DestroyProp(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
            case PawnEventType.ChangeProp:
                PawnEventCallback.ChangeProp(pawnEvent.PawnID, pawnEvent.CustomData);
                break;
        }
    }


    #endregion

    #region Select

    /// <summary>
    /// Selection events run in list order with no prioritisation, unlike pawn moments.
    /// </summary>
    public static void ExecSelector(List<SelectorEvent> selectorEvents)
    {
        ExecSelectorEvents(selectorEvents);
    }

    private static void ExecSelectorEvents(List<SelectorEvent> selectorEvents)
    {
        foreach (var selectorEvent in selectorEvents)
        {
            ExecSelectorEvent(selectorEvent);
        }
    }

    private static void ExecSelectorEvent(SelectorEvent selectorEvent)
    {
        // SelectType is the index for Move, SilentMove and Ban and the button index for Pick and
        // Cancel, where Index becomes the ready index. _End is accepted and ignored; any other
        // value throws ArgumentOutOfRangeException.
        switch (selectorEvent.Type)
        {
            case SelectorEventType.Move:
                SelectorCallback.Move(selectorEvent.IsP1, selectorEvent.SelectType);
                break;
            case SelectorEventType.SilentMove:
                SelectorCallback.SilentMove(selectorEvent.IsP1, selectorEvent.SelectType);
                break;
            case SelectorEventType.Ban:
                SelectorCallback.Ban(selectorEvent.IsP1, selectorEvent.SelectType);
                break;
            case SelectorEventType.Pick:
                SelectorCallback.Pick(selectorEvent.IsP1, selectorEvent.SelectType, selectorEvent.Index);
                break;
            case SelectorEventType.Cancel:
                SelectorCallback.Cancel(selectorEvent.IsP1, selectorEvent.SelectType, selectorEvent.Index);
                break;
            case SelectorEventType._End:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion
}
