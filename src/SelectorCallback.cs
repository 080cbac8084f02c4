public static class SelectorCallback
{
    public static void UpDown(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).MoveCurrentTo(index, true);
    }

    public static void LeftRight(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).MoveCurrentTo(index, false);
    }

    public static void Ban(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).ProcessBan(index);
    }

    public static void Pick(bool isP1, int hpIndex, int mpIndex)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).ProcessSwitchMain(hpIndex, mpIndex);
    }

    public static void Cancel(bool isP1, int hpIndex, int mpIndex)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).ProcessSwitchBack(hpIndex, mpIndex);
    }
}
