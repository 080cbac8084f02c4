/// <summary>
/// Selector event kinds; _End, with value 5, follows the last kind and equals their count.
/// </summary>
public enum SelectorEventType
{
    Move,
    SilentMove,
    Ban,
    Pick,
    Cancel,
    _End
}
