/// <summary>
/// Routes selection-screen events to the selector of the team chosen by isP1. Move and SilentMove
/// differ only in the flag passed to MoveCurrentTo. Pick and Cancel forward a button index and a
/// ready index.
/// </summary>
public static class SelectorCallback
{
    public static void Move(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).MoveCurrentTo(index, true);
    }

    public static void SilentMove(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).MoveCurrentTo(index, false);
    }

    public static void Ban(bool isP1, int index)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).ProcessBan(index);
    }

    public static void Pick(bool isP1, int buttonIndex, int readyIndex)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).ProcessSwitchMain(buttonIndex, readyIndex);
    }

    public static void Cancel(bool isP1, int buttonIndex, int readyIndex)
    {
        p2pNetEntityManager.GetSelectorByTeam(isP1).ProcessSwitchBack(buttonIndex, readyIndex);
    }
}
