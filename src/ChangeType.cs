/// <summary>
/// Named kinds of change; GeneralBigHurt reuses BigHurt's number, and WeaponBigHurt follows it.
/// </summary>
public enum ChangeType
{
    SmallHurt,
    MediumHurt,
    BigHurt,
    GeneralBigHurt = BigHurt,
    WeaponBigHurt,
    RealBigHurt,
    SilentHurt,
    ContinuousHurt,
    StepDown,
    Heal,
    StReduction,
    TongQianChange
}
