/// <summary>
/// Pawn event kinds with implicit values 0 to 19 that match the Event_N tags in their comments; the
/// untagged ActionUltMoment is 4 and StReduction is 12. _End is 20, the number of event kinds.
/// Inserting or reordering a member shifts every later value, so the tags would no longer match.
/// </summary>
public enum PawnEventType
{
    /// <summary>死亡时刻【Event_0】</summary>
    DieMoment,
    /// <summary>击倒时刻【Event_1】</summary>
    HitDownMoment,
    /// <summary>踩中时刻【Event_2】</summary>
    StepDownMoment,
    /// <summary>大HP变时刻【Event_3】</summary>
    BigHurtMoment,
    ActionUltMoment,
    /// <summary>弹射时刻【Event_5】</summary>
    Bounce,
    /// <summary>弹开时刻【Event_6】</summary>
    WeaponContact,
    /// <summary>动作开始【Event_7】</summary>
    ActionSa,
    /// <summary>小HP变【Event_8】</summary>
    SmallHurt,
    /// <summary>无声HP变【Event_9】</summary>
    SilentHurt,
    /// <summary>持续HP变【Event_10】</summary>
    ContinuousHurt,
    /// <summary>恢复【Event_11】</summary>
    Heal,
    StReduction,
    /// <summary>金钱变【Event_13】</summary>
    TongQianChange,
    /// <summary>大HP变【Event_14】</summary>
    BigHurt,
    /// <summary>添加Buff【Event_15】</summary>
    AddBuff,
    /// <summary>移除Buff【Event_16】</summary>
    RemoveBuff,
    /// <summary>制造道具【Event_17】</summary>
    CreateProp,
    /// <summary>销毁道具【Event_18】</summary>
    DestroyProp,
    /// <summary>道具改变【Event_19】</summary>
    ChangeProp,
    _End
}
