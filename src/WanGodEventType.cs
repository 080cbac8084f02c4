/// <summary>
/// World event kinds in declaration order; _End, with value 5, follows the last kind and equals
/// their count.
/// </summary>
public enum WanGodEventType
{
    ToDay,
    FadeInNight,
    PubgDown,
    Attack,
    FadeInDay,
    _End
}
