/*
 * Drives the pause panel with simulated key presses and checks its effects. It covers pausing and
 * resuming a battle, mouse control, returning to the menu, how-to-play pages, quality and screen
 * options, exit, language choice and key remapping kept in PlayerPrefs. Pause opens the panel and
 * steps down its button list. Restart begins a new run on the same PlayerPrefs, so a setting
 * chosen in one run is checked in the next. The environment variable and screen resolution are
 * shared by the whole process, so each test that changes them restores them in a finally block.
 * Every test ends by requiring that Engine saw no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PauseSettingsTests
{
    /// <summary>
    /// The panel is fetched from the HUD manager on every access, so after the game is rebuilt it
    /// gives whichever panel the manager holds at that point.
    /// </summary>
    static garterexPausePanel Panel { get { return garterexHUDManager.Instance.GetPausePanel(); } }

    // The pause panel's buttons move with S (down); F confirms. Base panel: Resume, HowToPlay, Control, Language,
    // Quality, Screen, ReturnToMenu, Exit.
    static void Pause(int downs, params KeyCode[] then)
    {
        TestGame.Press(5, KeyCode.Escape);
        // downs counts S presses from Resume: 0 stays on Resume, 2 reaches Control and 6 reaches
        // ReturnToMenu in the list above. The keys in then are pressed afterwards, in order.
        for (int i = 0; i < downs; i++) TestGame.Press(5, KeyCode.S);
        foreach (var k in then) TestGame.Press(5, k);
    }

    // A new run of the program on the same player prefs folder.
    static void Restart()
    {
        // The engine is reset and the prefs reloaded before the scenes are registered and booted
        // again. The 400 frames match the wait the tests use after Boot.
        Engine.Reset();
        PlayerPrefs.Reload();
        Program.RegisterScenes();
        Engine.Boot();
        Engine.RunFrames(400);
    }

    static string Text(string name)
    {
        // First throws when no Text has that name, so a missing label fails the test.
        return Object.FindObjectsOfType<UnityEngine.UI.Text>().First(t => t.name == name).text;
    }

    [Fact]
    public void PauseInBattleStopsItResumeGoesOnAndReturnToMenuTearsTheMatchDown()
    {
        TestGame.StartVersusFree();
        var pawn = p2pNetEntityManager.GetPawnByCanonicalIndex(0);
        Pause(0);
        Assert.True(Panel.IsShown());
        Assert.True(garterexGame.Instance.IsPause);
        var position = pawn.transform.position;
        Input.Hold(KeyCode.A); // P1 steers left
        Engine.RunFrames(60);
        // The comparison is exact, so even a tiny move while paused fails.
        Assert.Equal(position, pawn.transform.position);

        // A is still held while F resumes, which is why the pawn has moved by the next check.
        TestGame.Press(60, KeyCode.F); // Resume
        Input.Release(KeyCode.A);
        Assert.False(Panel.IsShown());
        Assert.False(garterexGame.Instance.IsPause);
        Assert.True(garterexGame.Instance.IsInBattle());
        Assert.NotEqual(position, pawn.transform.position);

        // Escape leaves the pause after the choice, so the drag below happens in live play.
        Pause(2, KeyCode.F, KeyCode.S, KeyCode.F, KeyCode.F, KeyCode.Escape); // Control, Mouse, Mouse for 1P
        Assert.True(Panel.InstructionObj.transform.Find("Left_1").gameObject.activeSelf); // "1P mouse: drag to swing"
        Input.mousePosition = Vector3.zero; // a drag toward the lower left corner
        Input.Hold(KeyCode.Mouse0);
        Engine.RunFrames(30);
        Input.Release(KeyCode.Mouse0);
        // drag points from the pawn's screen position toward the origin. For a pawn at (400, 300),
        // drag is (-400, -300) and atan2 gives about -143°. DeltaAngle counts 217° as the same
        // angle, so the weapon must point within 30° of that direction.
        var drag = -(Vector2)garterexBattleCamera.Instance.WorldToScreenPoint(pawn.GetCenter());
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(pawn.Weapon.transform.eulerAngles.z, (float)System.Math.Atan2(drag.y, drag.x) * Mathf.Rad2Deg)) < 30f);

        // p2pWorldServer.Instance being null after the wait shows that the match's server is gone.
        Pause(6, KeyCode.F); // Return to menu
        Engine.RunFrames(400);
        Assert.False(Panel.IsShown());
        Assert.True(garterexGame.Instance.MenuView.gameObject.activeInHierarchy);
        Assert.False(garterexGame.Instance.IsInBattle());
        Assert.Null(p2pWorldServer.Instance);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AfterTheGameIsRebuiltTheKeyThatClosesThePauseIsReadOnce()
    {
        // Return to menu rebuilds the game after the panel, so the panel's reads come first: Escape must not close and
        // reopen it, and the Confirm that resumes must not reach the menu too.
        TestGame.Boot();
        Engine.RunFrames(400);
        Pause(6, KeyCode.F);
        Engine.RunFrames(400);
        // The first Escape opens the panel and the second must close it.
        Pause(0, KeyCode.Escape);
        Assert.False(Panel.IsShown());
        Pause(0, KeyCode.F);
        Assert.False(Panel.IsShown());
        Assert.DoesNotContain("sprite BigWord_", Program.Screen()); // the mode carousel stays closed
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void HowToPlayPagesQualityAndScreenOptionsAndExit()
    {
        TestGame.Boot();
        Engine.RunFrames(400);
        try
        {
            // S moves to Advance inside How to play, which is page index 1. G is P1's default
            // cancel (F and G by the default-keys test), and it brings back the instruction view.
            Pause(1, KeyCode.F, KeyCode.S); // How to play: Base, Advance, Master, Back
            var pages = Panel.HowToPlayObj.transform;
            Assert.Equal(new[] { false, true, false }, new[] { 0, 1, 2 }.Select(i => pages.GetChild(i).gameObject.activeSelf));
            Assert.False(Panel.InstructionObj.activeSelf);
            TestGame.Press(5, KeyCode.G);
            Assert.True(Panel.InstructionObj.activeSelf);

            var canvas = garterexFixResolutionCanvas.Instance;
            var lens = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Fisheye>();
            // Three S go from How to play to Quality. F opens Quality, and two S go from Normal to
            // Retro, which gives an 854×480 render texture and a fisheye of 0.8.
            foreach (var k in new[] { KeyCode.S, KeyCode.S, KeyCode.S, KeyCode.F, KeyCode.S, KeyCode.S, KeyCode.F }) TestGame.Press(5, k); // Quality: Normal, MaskOn, Retro, Unbearable, Back
            Assert.Equal(new[] { 854, 480 }, new[] { canvas.Rt.width, canvas.Rt.height });
            Assert.Equal(0.8f, lens.strengthX);
            garterexBattleCamera.Instance.PlayFisheyePulse(); // the pulse ends on the chosen distortion
            Engine.RunFrames(60);
            Assert.Equal(0.8f, lens.strengthX);
            // One more S picks Unbearable: a 182×102 point-filtered texture and no fisheye.
            TestGame.Press(5, KeyCode.S);
            TestGame.Press(5, KeyCode.F);
            Assert.Equal(new[] { 182, 102 }, new[] { canvas.Rt.width, canvas.Rt.height });
            Assert.Equal(FilterMode.Point, canvas.Rt.filterMode);
            Assert.Equal(0f, lens.strengthX);

            foreach (var k in new[] { KeyCode.G, KeyCode.S, KeyCode.F, KeyCode.S, KeyCode.S, KeyCode.F }) TestGame.Press(5, k); // Screen: Window1
            Assert.Equal(new[] { 1024, 576 }, new[] { Screen.width, Screen.height });
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            TestGame.Press(5, KeyCode.W);
            TestGame.Press(5, KeyCode.W);
            TestGame.Press(5, KeyCode.F); // FullScreen
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
            Assert.Equal(Screen.currentResolution.width, Screen.width);

            // From Screen, two S pass ReturnToMenu and reach Exit.
            foreach (var k in new[] { KeyCode.G, KeyCode.S, KeyCode.S, KeyCode.F }) TestGame.Press(5, k); // Exit
            Assert.True(Engine.QuitRequested);
            Assert.Equal(0, Engine.ExceptionCount);
        }
        finally
        {
            // Screen state outlives the test, and tests in this assembly run one at a time, so the
            // next test starts at 1280×720 windowed.
            Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
        }
    }

    [Fact]
    public void LanguageSwitchIsKeptForTheNextRunAndSavedItemsWithNoSuchLanguageOrKeyAreReplacedByDefaults()
    {
        // With this variable set to Japanese, a new install saves Jpn as its language.
        System.Environment.SetEnvironmentVariable("WANBA_SYSTEM_LANGUAGE", "Japanese");
        try
        {
            TestGame.Boot();
            Engine.RunFrames(400);
            Assert.Equal((int)garterexLocalizationCenter.Type.Jpn, PlayerPrefs.GetInt("Language", -1)); // a new install's default
            Pause(3, KeyCode.F); // Language: Cns, Cnt, Eng, Jpn, Back
            Assert.Equal("ポーズ", Text("Title"));
            // Two S go from Cns to Eng.
            TestGame.Press(5, KeyCode.S);
            TestGame.Press(5, KeyCode.S);
            TestGame.Press(5, KeyCode.F);
            Assert.Equal("Paused", Text("Title"));
            var center = garterexLocalizationCenter.Instance;
            Assert.Same(center.AllItems.First(i => i.name == "LT_Name_ZhaoLaoDing").EngSprite, center.GetSprite("LT_Name_ZhaoLaoDing"));

            Restart();
            Assert.Equal(garterexLocalizationCenter.Type.Eng, garterexLocalizationCenter.Instance.CurrentType);
            Pause(0);
            Assert.Equal("Resume", Text("Resume"));

            // Saved items with no such language or key, on a system in another language: English and the default keys.
            PlayerPrefs.SetInt("Language", 9);
            // Neither 9 nor 5000 is an option the game offers. The checks after Restart require
            // both to be replaced and the defaults to be written back to the prefs.
            PlayerPrefs.SetInt("RightCancel", 5000);
            // French is not among the four languages, so English is chosen rather than the
            // system's language.
            System.Environment.SetEnvironmentVariable("WANBA_SYSTEM_LANGUAGE", "French");
            Restart();
            Assert.Equal((int)garterexLocalizationCenter.Type.Eng, PlayerPrefs.GetInt("Language", -1));
            Assert.Equal((int)KeyCode.End, PlayerPrefs.GetInt("RightCancel", -1));
            Assert.Equal(KeyCode.End, garterexInputDeviceManager.GetKey(false, "Cancel"));
            Pause(0);
            Assert.Equal("Paused", Text("Title"));
            Assert.Equal(0, Engine.ExceptionCount);
        }
        finally
        {
            // Clearing the variable keeps other tests from inheriting Japanese or French.
            System.Environment.SetEnvironmentVariable("WANBA_SYSTEM_LANGUAGE", null);
        }
    }

    [Fact]
    public void P1ConfirmAndCancelAreRemappedToFreeKeysOnlyAndResetToDefaults()
    {
        TestGame.Boot();
        Engine.RunFrames(400);
        // The animator's No flag marks a rejected key. It is cleared before each key that must be
        // rejected, so each rejection is seen on its own. A, Home (P2's confirm) and a second J
        // are rejected; J becomes confirm and K becomes cancel.
        Pause(2, KeyCode.F, KeyCode.F, KeyCode.F); // Control, Keyboard, 1P keys
        var no = Panel.KeymapArrow.GetComponent<Animator>();
        TestGame.Press(5, KeyCode.A); // reserved
        Assert.True(no.GetBool("No"));
        no.SetBool("No", false);
        TestGame.Press(5, KeyCode.Home); // P2's confirm
        Assert.True(no.GetBool("No"));
        TestGame.Press(5, KeyCode.J);
        no.SetBool("No", false);
        TestGame.Press(5, KeyCode.J); // already P1's confirm
        Assert.True(no.GetBool("No"));
        TestGame.Press(5, KeyCode.K);
        // The order is P1 confirm, P1 cancel, P2 confirm, P2 cancel.
        Assert.Equal(new[] { KeyCode.J, KeyCode.K, KeyCode.Home, KeyCode.End }, CustomKeyboardHelper.GetCurrentKeyCodes());
        Assert.Equal((int)KeyCode.J, PlayerPrefs.GetInt("LeftConfirm"));

        TestGame.Press(5, KeyCode.Escape);
        // F no longer confirms on the menu, while J does.
        TestGame.Press(20, KeyCode.F);
        Assert.DoesNotContain("sprite BigWord_", Program.Screen()); // the mode carousel stays closed
        TestGame.Press(20, KeyCode.J);
        Assert.Contains("sprite BigWord_", Program.Screen());

        // J now confirms inside the pause panel, and two S in the Keyboard page reach Default
        // keys.
        Pause(2, KeyCode.J, KeyCode.J, KeyCode.S, KeyCode.S, KeyCode.J); // Control, Keyboard, Default keys
        // The reset restores both the live keys and the saved prefs.
        Assert.Equal(new[] { KeyCode.F, KeyCode.G, KeyCode.Home, KeyCode.End }, CustomKeyboardHelper.GetCurrentKeyCodes());
        Assert.Equal((int)KeyCode.F, PlayerPrefs.GetInt("LeftConfirm"));
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
