/// <summary>
/// Layer indices (masks in the code: 256 = GetChangeAndBuff, 16640 = GetChangeAndBuff | Prop1).
/// </summary>
public static class SRLayers
{
    /// <summary>
    /// Masks are 1 &lt;&lt; index: 1 &lt;&lt; 8 = 256, and (1 &lt;&lt; 8) | (1 &lt;&lt; 14) =
    /// 16640. Moving an index changes those masks.
    /// </summary>
    public const int GetChangeAndBuff = 8;
    public const int Ground = 9;
    public const int WeaponGripCollider = 10;
    public const int WeaponHeadCollider = 11;
    public const int Hud = 12;
    public const int Prop0 = 13;
    public const int Prop1 = 14;
    public const int LiveTextureSystem = 15;
}

public static class SRSortingLayers
{
    public const int Pawn = 1;
}
