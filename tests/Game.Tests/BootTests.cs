using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

public static class TestGame
{
    // Starts the game as the host does: a fresh engine, fresh player prefs, the random numbers from their first draw,
    // scene 0 booted.
    public static void Boot()
    {
        Engine.Reset();
        // A fixed seed, so each run draws the same random numbers.
        UnityEngine.Random.InitState(0);
        // A new empty folder for each boot, so no saved prefs carry over from one test to the
        // next.
        var prefs = Path.Combine(Path.GetTempPath(), "wanba-tests-" + System.Guid.NewGuid().ToString("N"));
        System.Environment.SetEnvironmentVariable("WANBA_PERSISTENT_DATA", prefs);
        PlayerPrefs.Reload();
        Program.RegisterScenes();
        Engine.Boot();
    }

    // Presses the keys during the next frame, then lets the game run the given frames.
    public static void Press(int frames, params KeyCode[] keys)
    {
        foreach (var k in keys) Input.Press(k);
        // One frame for the press itself, then the given frames.
        Engine.RunFrames(1 + frames);
    }

    // From boot to the battle of a local mode: the carousel opens on VersusFree; Down (S) turns it towards VersusBanPick
    // (1) and Watch (2), Up (W) towards Single (-1) and Arcade (-2).
    public static void StartMode(int downs, params KeyCode[][] selectKeys)
    {
        Boot();
        // 400 frames take boot past the splash (BootTests sees it done by 30 + 370).
        Engine.RunFrames(400);
        Press(20, KeyCode.F);
        // The sign picks the key (S for positive, W for negative), the absolute value how many
        // presses: -2 is two W presses.
        for (int i = 0; i < System.Math.Abs(downs); i++) Press(20, downs > 0 ? KeyCode.S : KeyCode.W);
        Press(300, KeyCode.F);
        Pick(selectKeys);
    }

    // VersusFree's picks: each player picks, moves left (the row wraps) and picks again.
    public static readonly KeyCode[][] VersusFreePicks = { new[] { KeyCode.F, KeyCode.Home }, new[] { KeyCode.A, KeyCode.LeftArrow }, new[] { KeyCode.F, KeyCode.Home } };

    public static void StartVersusFree()
    {
        StartMode(0, VersusFreePicks);
    }

    // The select keys, one set at a time, then the battle comes in.
    public static void Pick(params KeyCode[][] selectKeys)
    {
        foreach (var keys in selectKeys) Press(20, keys);
        Engine.RunFrames(400);
    }

    // The fighters' pack types in canonical order: left first and second, right first and second.
    public static int[] BattlePawnTypes()
    {
        // The Id of each fighter is its pack type, so the picks can be compared as numbers.
        return new[] { 0, 1, 2, 3 }.Select(i => p2pNetEntityManager.GetPawnByCanonicalIndex(i).Id).ToArray();
    }
}

public class BootTests
{
    [Fact]
    public void BootLoadsTheBundlesPlaysTheSplashAndReachesTheMenu()
    {
        TestGame.Boot();
        Engine.RunFrames(30);
        // Only 30 frames in, loading is still showing its percentage on screen.
        Assert.Contains("%", Program.Screen());
        Engine.RunFrames(370);
        Assert.True(garterexBoot.SplashComplete);
        Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(garterexGame.Instance.MenuView.gameObject.activeInHierarchy);
        Assert.False(garterexGame.Instance.SplashView.gameObject.activeInHierarchy);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
