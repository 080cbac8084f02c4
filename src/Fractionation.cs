/// <summary>
/// Which side of the stage a pawn went out by (0: inside).
/// </summary>
public enum Fractionation
{
    /// <summary>
    /// 0 has no named member, so (Fractionation)0 stands for inside.
    /// </summary>
    Up = 1,
    Down = 2,
    Left = 3,
    Right = 4
}
