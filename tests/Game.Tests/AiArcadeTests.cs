using System.Linq;
using Panda;
using UnityEngine;
using Xunit;

// The AI opponent (Panda BT runner, garterexPawnInputer_BtAi and the AI scripts), the Single modes and the Arcade ladder.
public class AiArcadeTests
{
    // From boot to the character select of a local mode: the carousel opens on VersusFree; Up (W) turns it towards
    // Single (1) and Arcade (2). The select keys are pressed one set at a time.
    static void StartMode(int ups, params KeyCode[][] selectKeys)
    {
        TestGame.Boot();
        Engine.RunFrames(400);
        TestGame.Press(20, KeyCode.F);
        for (int i = 0; i < ups; i++) TestGame.Press(20, KeyCode.W);
        TestGame.Press(300, KeyCode.F);
        foreach (var keys in selectKeys) TestGame.Press(20, keys);
    }

    // Kills the team's fighters one after the other through the game's own change call (the debug panel's way of
    // reaching into a fight: events unlocked around it), until the team is all dead.
    static void KillTeam(garterexPlayer player)
    {
        for (int i = 0; i < 300 && !player.GetIsAllDead(); i++)
        {
            var pawn = player.CurrentBattlePawn;
            if (pawn && pawn.IsBattleAlive && TimeScaleTree.GeneralScale >= 1f)
            {
                garterexEventManager.Instance.Lock = false;
                pawn.GetChange(ChangeType.SilentHurt, pawn.CurrentHp + pawn.CurrentShield, pawn.GetCenter(), Vector2.up);
                garterexEventManager.Instance.Lock = true;
            }
            Engine.RunFrames(10);
        }
        Assert.True(player.GetIsAllDead());
    }

    static void RunUntil(System.Func<bool> done, int frames)
    {
        for (int i = 0; i < frames / 10 && !done(); i++) Engine.RunFrames(10);
        Assert.True(done());
    }

    [Fact]
    public void TheRunnerTicksATreeOfTheGamesTasksThroughTheAiInputer()
    {
        // Single: P1 picks 0 and 1, then the rival's 5 and 0; the rival team fights with the behaviour-tree inputer.
        StartMode(1, new[] { KeyCode.F }, new[] { KeyCode.F }, new[] { KeyCode.F }, new[] { KeyCode.F });
        RunUntil(() => garterexGame.PlayerRight.CurrentBattlePawn && garterexGame.PlayerRight.CurrentBattlePawn.IsBattleAlive, 800);
        var ai = Object.FindObjectOfType<garterexPawnInputer_BtAi>();
        var pawn = ai.Pawn;
        Assert.Same(garterexGame.PlayerRight.CurrentBattlePawn, pawn);
        var bt = ai.GetComponent<PandaBehaviour>();

        // The rival stands, so the first branch fails and the fallback spins the weapon over towards the rival.
        bt.Compile("tree(\"Root\")\n\tfallback\n\t\tsequence\n\t\t\tBtRivalDead\n\t\t\tBtIdle(1.0)\n\t\tBtForwardSpin(2.0)\n");
        Engine.RunFrames(3);
        var weapon = (Vector2)pawn.Weapon.transform.right;
        var joystick = ai.PendingWeaponJoystick;
        Assert.Equal(1f, joystick.magnitude, 3);
        Assert.True(Mathf.Abs(Vector2.Dot(weapon, joystick)) < 0.5f);
        bool rivalOnTheRight = pawn.RivalPawn.Weapon.transform.position.x > pawn.Weapon.transform.position.x;
        Assert.Equal(rivalOnTheRight ? -1 : 1, pawn.WeaponRotateDir);
        Assert.Equal(joystick, pawn.PendingWeaponJoystick);

        // A running task holds its tree; a new tree of BtIdle lets the weapon go.
        bt.Compile("tree(\"Root\")\n\tBtIdle(1.0)\n");
        Engine.RunFrames(5);
        Assert.Equal(Vector2.zero, ai.PendingWeaponJoystick);
        Assert.Equal(Vector2.zero, pawn.PendingWeaponJoystick);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ASingleMatchWherePlayerOneDoesNothingEndsWithTheAiWinning()
    {
        StartMode(1, new[] { KeyCode.F }, new[] { KeyCode.F }, new[] { KeyCode.F }, new[] { KeyCode.F });
        Assert.Equal(GameModeType.SingleChooseRival, garterexBoot.CurrentGameModeType);
        var left = garterexGame.PlayerLeft;
        var right = garterexGame.PlayerRight;
        RunUntil(() => left.GetIsAllDead() || right.GetIsAllDead(), 15000);
        Assert.True(left.GetIsAllDead());
        Assert.False(right.GetIsAllDead());
        RunUntil(() => garterexGame.Instance.BattleView.GetPackByIsP1(false).WinResult.gameObject.activeSelf, 600);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void SingleRandomRivalTheAiSelectorPicksTwoFreeFighters()
    {
        // No menu item leads to SingleRandomRival (the lobby makes Single a SingleChooseRival): the test turns the mode
        // before the select state reads it.
        TestGame.Boot();
        Engine.RunFrames(400);
        TestGame.Press(20, KeyCode.F);
        TestGame.Press(20, KeyCode.W);
        TestGame.Press(0, KeyCode.F);
        RunUntil(() => garterexBoot.CurrentGameModeType == GameModeType.SingleChooseRival, 400);
        garterexBoot.CurrentGameModeType = GameModeType.SingleRandomRival;
        Engine.RunFrames(300);
        TestGame.Press(20, KeyCode.F);
        TestGame.Press(20, KeyCode.F);
        RunUntil(() => garterexGame.Instance.IsInBattle(), 1500);
        Engine.RunFrames(200);

        var types = TestGame.BattlePawnTypes();
        Assert.Equal(new[] { 0, 1 }, types.Take(2));
        Assert.All(types.Skip(2), t => Assert.InRange(t, 0, 5));
        Assert.NotEqual(types[2], types[3]);
        Assert.Same(garterexGame.PlayerRight.CurrentBattlePawn, Object.FindObjectOfType<garterexPawnInputer_BtAi>().Pawn);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ArcadeAWinAdvancesToTheNextPairALossReturnsToSelectAndTheLastWinPlaysTheEnding()
    {
        // P1 picks two fighters once; the ladder of 12 rivals comes from the free packs, two by two.
        StartMode(2, new[] { KeyCode.F }, new[] { KeyCode.F });
        var arcade = garterexArcadeMode.Instance;
        RunUntil(() => garterexGame.Instance.IsInBattle(), 1500);
        Assert.Equal(12, arcade.AllRival.Count);
        Assert.All(arcade.AllRival, t => Assert.InRange(t, 0, 5));
        Assert.Equal(0, arcade.CurrentRivalIndex);
        Engine.RunFrames(300);
        Assert.Equal(new[] { 0, 1, arcade.AllRival[0], arcade.AllRival[1] }, TestGame.BattlePawnTypes());

        // A win: the next pair, and P1's fighters come back without a new pick.
        KillTeam(garterexGame.PlayerRight);
        RunUntil(() => garterexGame.Instance.IsInSelect(), 800);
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
        TestGame.Press(20, KeyCode.D);
        TestGame.Press(20, KeyCode.F);
        TestGame.Press(20, KeyCode.F);
        RunUntil(() => garterexGame.Instance.IsInBattle(), 1500);
        Engine.RunFrames(300);
        Assert.Equal(new[] { 1, 2, arcade.AllRival[2], arcade.AllRival[3] }, TestGame.BattlePawnTypes());

        // Beating the last pair (the ladder skipped ahead here) plays the ending: the ArcadeEnd rises and the bars
        // fall free; the game stays on it.
        arcade.CurrentRivalIndex = 10;
        KillTeam(garterexGame.PlayerRight);
        var view = garterexGame.Instance.BattleView;
        RunUntil(() => view.ArcadeEnd.gameObject.activeInHierarchy, 600);
        Assert.True(arcade.IsAllRivalBeaten());
        RunUntil(() => !view.GetPackByIsP1(true).HpBar.Rigidbody.isKinematic, 600);
        Assert.False(view.GetPackByIsP1(false).StBar.Rigidbody.isKinematic);
        Engine.RunFrames(600);
        Assert.True(garterexGame.Instance.IsInBattle());
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
