using System.Linq;
using UnityEngine;
using Xunit;

public class LocalVersusTests
{
    /// <summary>
    /// Asserts a battle has begun with these pawn types in canonical order, its first pawn is alive
    /// and the engine has caught no exception.
    /// </summary>
    static void AssertBattle(params int[] pawnTypes)
    {
        Assert.True(garterexGame.Instance.IsInBattle());
        Assert.Equal(pawnTypes, TestGame.BattlePawnTypes());
        Assert.True(p2pNetEntityManager.GetPawnByCanonicalIndex(0).IsBattleAlive);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void VersusFreeBothPlayersPickTwoFightersAtOnce()
    {
        // The cursors start on the first owned cells right of 5 and 4 (0 and 5). Each player goes down (the rows wrap)
        // to a DLC cell (6-11, not owned) and to a coming-soon cell (12 and up): the picks there are refused. Back on
        // the first row each picks, moves left and picks again.
        var down = new[] { KeyCode.S, KeyCode.DownArrow };
        var pick = new[] { KeyCode.F, KeyCode.Home };
        // Each array is one step with both players' keys pressed together: P1's key first, then
        // P2's.
        TestGame.StartMode(0, new[] { down, pick, down, pick, down }.Concat(TestGame.VersusFreePicks).ToArray());
        AssertBattle(0, 5, 5, 4);
    }

    [Fact]
    public void VersusBanPickBansThenPicksInTurns()
    {
        // Each bans where its cursor stands, then they pick in turns; the cursors step past bans and picks.
        TestGame.StartMode(1, new[] { KeyCode.F }, new[] { KeyCode.Home }, new[] { KeyCode.F }, new[] { KeyCode.Home }, new[] { KeyCode.F }, new[] { KeyCode.Home });
        AssertBattle(1, 3, 2, 4);
    }

    [Fact]
    public void ADieMomentCallsItsCallerBackWhenItIsOver()
    {
        TestGame.StartVersusFree();
        bool over = false;
        garterexMomentDirector.Instance.PlayDie(p2pNetEntityManager.GetPawnByCanonicalIndex(0), () => over = true);
        // The die moment must end and call back within these 300 frames.
        Engine.RunFrames(300);
        Assert.False(garterexMomentDirector.Instance.InMoment);
        Assert.True(over);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void SelectorsTornDownBeforeTheirPicksAreDoneGoAndTheLobbyViewHides()
    {
        // Single: P1 has picked one fighter; the rival's selector has not started yet.
        TestGame.StartMode(-1, new[] { KeyCode.F });
        var selectors = new[] { p2pNetEntityManager.GetLeftSelector(), p2pNetEntityManager.GetRightSelector() };
        Assert.Equal(garterexSelector.State.NotInit, selectors[1].CurrentState);
        garterexGame.PlayerLeft.Event_Destroy();
        garterexGame.PlayerRight.Event_Destroy();
        // Destroyed objects go after a frame. They are tested with == null, which Unity's Object
        // treats as true for destroyed objects.
        Engine.RunFrames(1);
        Assert.All(selectors, s => Assert.True(s == null));

        var lobby = garterexGame.Instance.LobbyView;
        // The error must be shown first, so that Hide is seen to turn it off.
        lobby.SetState(garterexGame_LobbyView.State.NetworkError);
        lobby.SetState(garterexGame_LobbyView.State.Hide);
        Assert.False(lobby.NetworkError.activeSelf);
    }

    [Fact]
    public void AWatchedBattleEndsWithTheWinBannerAndAReturnToSelect()
    {
        // Watch: P1 picks both sides, left team 0 then 1 (the cursor steps right after a pick), right team from 5: 5,
        // then 0 again (mirrored); both sides fight with the behaviour-tree AI until one team is dead.
        TestGame.StartMode(2, new[] { KeyCode.F }, new[] { KeyCode.F }, new[] { KeyCode.F }, new[] { KeyCode.F });
        AssertBattle(0, 1, 5, 0);
        var view = garterexGame.Instance.BattleView;
        bool banner = false;
        // At most 800 × 10 = 8000 frames. The banner is caught while it shows, since it is gone
        // once select is back.
        for (int i = 0; i < 800 && !(banner && garterexGame.Instance.SelectView.gameObject.activeInHierarchy); i++)
        {
            Engine.RunFrames(10);
            // Either team's win banner counts, since either side may win.
            banner |= view.gameObject.activeInHierarchy &&
                      (view.GetPackByIsP1(true).WinResult.gameObject.activeSelf || view.GetPackByIsP1(false).WinResult.gameObject.activeSelf);
        }
        Assert.True(banner);
        Engine.RunFrames(10);
        Assert.True(garterexGame.Instance.IsInSelect());
        Assert.Equal(GameModeType.Watch, garterexBoot.CurrentGameModeType);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
