/// <summary>
/// Pawn part slots Hat, Head and Body; _End, with value 3, equals their count.
/// </summary>
public enum PawnPartType
{
    /// <summary>Hat【PartType_0】</summary>
    Hat,
    /// <summary>Head【PartType_1】</summary>
    Head,
    /// <summary>Body【PartType_2】</summary>
    Body,
    _End
}
