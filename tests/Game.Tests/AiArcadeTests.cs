using System.Linq;
using UnityEngine;
using Xunit;

// The AI opponent (Panda BT runner, garterexPawnInputer_BtAi and the AI scripts), the Single modes and the Arcade ladder.
public class AiArcadeTests
{
    // Kills the team's fighters one after the other through the game's own change call (the debug panel's way of
    // reaching into a fight: events unlocked around it), until the team is all dead.
    static void KillTeam(garterexPlayer player)
    {
        // At most 300 steps of 10 frames (3000 frames), so a team that never dies fails the assert
        // below instead of looping.
        for (int i = 0; i < 300 && !player.GetIsAllDead(); i++)
        {
            var pawn = player.CurrentBattlePawn;
            // A blow lands only at full time scale; while time is slowed the loop just runs frames
            // and tries again.
            if (pawn && pawn.IsBattleAlive && TimeScaleTree.GeneralScale >= 1f)
            {
                garterexEventManager.Instance.Lock = false;
                // Hit points plus shield, so a single blow takes the fighter down through any
                // shield.
                pawn.GetChange(ChangeType.SilentHurt, pawn.CurrentHp + pawn.CurrentShield, pawn.GetCenter(), Vector2.up);
                garterexEventManager.Instance.Lock = true;
            }
            Engine.RunFrames(10);
        }
        Assert.True(player.GetIsAllDead());
    }

    static void RunUntil(System.Func<bool> done, int frames)
    {
        // Runs in steps of 10 and checks done only between steps: 15000 gives at most 1500 steps,
        // and a count under 10 runs none.
        for (int i = 0; i < frames / 10 && !done(); i++) Engine.RunFrames(10);
        Assert.True(done());
    }

    [Fact]
    public void ASingleMatchWherePlayerOneDoesNothingEndsWithTheAiWinning()
    {
        // Single: P1 picks 0 and 1, then the rival's 5 and 0; the rival team fights with the behaviour-tree inputer.
        TestGame.StartMode(-1, new[] { KeyCode.F }, new[] { KeyCode.F }, new[] { KeyCode.F }, new[] { KeyCode.F });
        // -1 is one Up press from VersusFree, so the carousel stops on Single.
        Assert.Equal(GameModeType.SingleChooseRival, garterexBoot.CurrentGameModeType);
        var left = garterexGame.PlayerLeft;
        var right = garterexGame.PlayerRight;
        RunUntil(() => left.GetIsAllDead() || right.GetIsAllDead(), 15000);
        Assert.True(left.GetIsAllDead());
        Assert.False(right.GetIsAllDead());
        // The pack that is not P1's is the rival's, so its WinResult shows the AI's win.
        RunUntil(() => garterexGame.Instance.BattleView.GetPackByIsP1(false).WinResult.gameObject.activeSelf, 600);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ArcadeAWinAdvancesToTheNextPairALossReturnsToSelectAndTheLastWinPlaysTheEnding()
    {
        // P1 picks two fighters once; the ladder of 12 rivals comes from the free packs, two by two.
        TestGame.StartMode(-2, new[] { KeyCode.F }, new[] { KeyCode.F });
        // -2 is two Up presses, which reach Arcade.
        var arcade = garterexArcadeMode.Instance;
        RunUntil(() => garterexGame.Instance.IsInBattle(), 1500);
        Assert.Equal(12, arcade.AllRival.Count);
        Assert.All(arcade.AllRival, t => Assert.InRange(t, 0, 5));
        Assert.Equal(0, arcade.CurrentRivalIndex);
        Engine.RunFrames(300);
        // P1's picks 0 and 1 come first, then the current pair of the ladder.
        Assert.Equal(new[] { 0, 1, arcade.AllRival[0], arcade.AllRival[1] }, TestGame.BattlePawnTypes());

        // A win: the next pair, and P1's fighters come back without a new pick.
        KillTeam(garterexGame.PlayerRight);
        RunUntil(() => garterexGame.Instance.IsInSelect(), 800);
        // Each win moves the index on by a pair: 0 to 2.
        Assert.Equal(2, arcade.CurrentRivalIndex);
        Assert.False(arcade.NeedNewSelect);
        RunUntil(() => garterexGame.Instance.IsInBattle(), 1500);
        Engine.RunFrames(300);
        Assert.Equal(new[] { 0, 1, arcade.AllRival[2], arcade.AllRival[3] }, TestGame.BattlePawnTypes());

        // A loss: back to the select where P1 picks again (here 1 and 2), against the same pair.
        KillTeam(garterexGame.PlayerLeft);
        RunUntil(() => garterexGame.Instance.IsInSelect(), 800);
        Assert.True(arcade.NeedNewSelect);
        Assert.Equal(2, arcade.CurrentRivalIndex);
        Engine.RunFrames(200);
        // D, then F twice, gives the picks 1 and 2 asserted below.
        TestGame.Press(20, KeyCode.D);
        TestGame.Press(20, KeyCode.F);
        TestGame.Press(20, KeyCode.F);
        RunUntil(() => garterexGame.Instance.IsInBattle(), 1500);
        Engine.RunFrames(300);
        Assert.Equal(new[] { 1, 2, arcade.AllRival[2], arcade.AllRival[3] }, TestGame.BattlePawnTypes());

        // Beating the last pair (the ladder skipped ahead here) plays the ending: the ArcadeEnd rises and the bars
        // fall free; the game stays on it.
        arcade.CurrentRivalIndex = 10;
        // With 12 rivals, index 10 is the last pair (10 and 11), so this win beats the whole
        // ladder.
        KillTeam(garterexGame.PlayerRight);
        var view = garterexGame.Instance.BattleView;
        RunUntil(() => view.ArcadeEnd.gameObject.activeInHierarchy, 600);
        Assert.True(arcade.IsAllRivalBeaten());
        RunUntil(() => !view.GetPackByIsP1(true).HpBar.Rigidbody.isKinematic, 600);
        Assert.False(view.GetPackByIsP1(false).StBar.Rigidbody.isKinematic);
        // Another 600 frames and it is still in battle: the ending does not move on.
        Engine.RunFrames(600);
        Assert.True(garterexGame.Instance.IsInBattle());
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
