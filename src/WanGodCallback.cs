/// <summary>
/// Forwards world-level events to the single object from GetWanGod. The day, night, twilight and
/// drop events take no arguments; Attack first resolves its target pawn by canonical index.
/// </summary>
public static class WanGodCallback
{
    public static void DayMode()
    {
        p2pNetEntityManager.GetWanGod().DayStopEffect();
    }

    public static void NightMode()
    {
        p2pNetEntityManager.GetWanGod().DayToNight();
    }

    public static void PubgDown()
    {
        p2pNetEntityManager.GetWanGod().PubgDown();
    }

    public static void Attack(int pawnID)
    {
        garterexWanGod wanGod = p2pNetEntityManager.GetWanGod();
        garterexPawn pawn = p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID);

        wanGod.AttackLight(pawn);
    }

    public static void Twilight()
    {
        p2pNetEntityManager.GetWanGod().NightHideEffect();
    }
}
