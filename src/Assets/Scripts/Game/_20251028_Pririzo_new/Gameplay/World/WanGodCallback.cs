public static class WanGodCallback
{
    public static void DayMode()
    {
        p2pNetEntityManager.GetWanGodManager().ToDay();
    }

    public static void NightMode()
    {
        p2pNetEntityManager.GetWanGodManager().FadeIn();
    }

    public static void PubgDown()
    {
        p2pNetEntityManager.GetWanGodManager().PubgDown();
    }

    public static void Attack(int pawnID)
    {
        garterexWanGod wanGod = p2pNetEntityManager.GetWanGodManager();
        garterexPawn pawn = p2pNetEntityManager.GetPawn(pawnID);

        wanGod.CameraAttackedByPawn(pawn);
    }

    public static void Twilight()
    {
        p2pNetEntityManager.GetWanGodManager().FadeInDay();
    }
}
