public static class SelectorCallback
{
    public static void UpDown(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelector(isP1).ClickByActionEvent(index, true);
    }

    public static void LeftRight(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelector(isP1).ClickByActionEvent(index, false);
    }

    public static void Ban(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelector(isP1).BanCharacter(index);
    }

    public static void Pick(bool isP1, int hpIndex, int mpIndex)
    {
        p2pNetEntityManager.GetSelector(isP1).PickCharacter(hpIndex, mpIndex);
    }

    public static void Cancel(bool isP1, int hpIndex, int mpIndex)
    {
        p2pNetEntityManager.GetSelector(isP1).CancelCharacter(hpIndex, mpIndex);
    }
}
