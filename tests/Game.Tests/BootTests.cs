using System.IO;
using UnityEngine;
using Xunit;

public static class TestGame
{
    // Starts the game as the host does: a fresh engine, fresh player prefs, scene 0 booted.
    public static void Boot()
    {
        Engine.Reset();
        var prefs = Path.Combine(Path.GetTempPath(), "wanba-tests-" + System.Guid.NewGuid().ToString("N"));
        System.Environment.SetEnvironmentVariable("WANBA_PERSISTENT_DATA", prefs);
        PlayerPrefs.Reload();
        Program.RegisterScenes();
        Engine.Boot();
    }
}

public class BootTests
{
    [Fact]
    public void BootLoadsTheBundlesPlaysTheSplashAndReachesTheMenu()
    {
        TestGame.Boot();
        Engine.RunFrames(30);
        Assert.Contains("%", Program.Screen());
        Engine.RunFrames(370);
        Assert.True(garterexBoot.SplashComplete);
        Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(garterexGame.Instance.MenuView.gameObject.activeInHierarchy);
        Assert.False(garterexGame.Instance.SplashView.gameObject.activeInHierarchy);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
