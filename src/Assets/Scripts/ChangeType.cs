public enum ChangeType
{
    SmallHurt,
    MediumHurt,
    BigHurt,
    GeneralBigHurt,
    WeaponBigHurt,
    RealBigHurt,
    SilentHurt,
    ContinuousHurt,
    StepDown,
    Heal,
    StReduction,
    TongQianChange
}
