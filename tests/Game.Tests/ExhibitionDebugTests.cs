using System.IO;
using System.Linq;
using System.Reflection;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class ExhibitionDebugTests
{
    static readonly KeyCode[] FightKeys = { KeyCode.D, KeyCode.LeftArrow, KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow };

    // Boots, then does what garterexBoot.Start does with "+exhibition_mode N" (tests can't set the process's command
    // line: the boot's own fields are set as ParseExhibitionMatchCountIfNeeded sets them), then both players pick.
    static void StartExhibitionBattle(int matches)
    {
        TestGame.Boot();
        // One frame, so there is a garterexBoot to find before its fields are set.
        Engine.RunFrames(1);
        var boot = Object.FindObjectOfType<garterexBoot>();
        // The fields are looked up by name: after a rename GetField gives null and SetValue
        // throws.
        typeof(garterexBoot).GetField("exhibitionOn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(boot, true);
        typeof(garterexBoot).GetField("exhibitionMatchCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(boot, matches);
        garterexBoot.CurrentMenuIndex = MenuIndex.VersusFree;
        garterexBoot.SkipMenu = true;
        Engine.RunFrames(500);
        Assert.True(garterexGame.Instance.IsInSelect());
        Assert.Equal(GameModeType.VersusFree, garterexBoot.CurrentGameModeType);
        PickAndFight();
    }

    static void PickAndFight()
    {
        TestGame.Pick(TestGame.VersusFreePicks);
        Assert.True(garterexGame.Instance.IsInBattle());
    }

    // The players run at each other swinging up and down; every fighter is left a fifth of its hit points (set as
    // a3DebugPanel sets them) so that a blow or two ends each.
    static void FightUntil(System.Func<bool> end)
    {
        // At most 6000 frames in steps of 30, so a fight that never ends fails the assert below.
        for (int f = 0; f < 6000 && !end(); f += 30)
        {
            // Min keeps hit points from ever being raised: a fighter with MaxHp 1000 is held at
            // 200 or below.
            foreach (var p in Object.FindObjectsOfType<garterexPawn>()) p.NumericalComp.CurrentHp = Mathf.Min(p.NumericalComp.CurrentHp, p.NumericalComp.MaxHp / 5);
            // D and LeftArrow are always held; W and UpArrow when f / 60 is even, S and DownArrow
            // otherwise, so with f stepping by 30 the swing switches every 60 frames.
            for (int i = 0; i < FightKeys.Length; i++)
                if (i < 2 || (i < 4) == (f / 60 % 2 == 0)) Input.Hold(FightKeys[i]); else Input.Release(FightKeys[i]);
            Engine.RunFrames(30);
        }
        foreach (var k in FightKeys) Input.Release(k);
        Assert.True(end());
    }

    static void Type(string text)
    {
        // Lower-case letters and '.' cast straight to their KeyCode, whose values are the
        // character codes ('a' is 97, KeyCode.A).
        foreach (var c in text) Input.Press(c == '@' ? KeyCode.At : (KeyCode)c);
        // All the characters are pressed in one frame; two frames let the field take them.
        Engine.RunFrames(2);
    }

    [Fact]
    public void ExhibitionAsksForEmailsAfterItsMatchesAndSavesTheValidOnes()
    {
        var file = Path.Combine(System.Environment.CurrentDirectory, "exhibition_emails.txt");
        // Deleted first, so only lines written by this test are read below.
        File.Delete(file);
        StartExhibitionBattle(1);
        var panel = garterexHUDManager.Instance.EmailPanel;
        FightUntil(panel.IsShowing);
        Assert.False(garterexHUDManager.Instance.ThanksPanel.gameObject.activeSelf);

        Type("joe@example.com");
        // Tab moves on to the second field.
        TestGame.Press(2, KeyCode.Tab);
        Type("not.an.email");
        TestGame.Press(2, KeyCode.Return);
        Assert.True(panel.Page1.activeSelf);
        // The valid address is saved as typed; the invalid one is saved behind "// ".
        Assert.Equal(new[] { "joe@example.com", "// not.an.email" }, File.ReadAllLines(file));
        File.Delete(file);

        // Enter on the goodbye page starts the exhibition over: VersusFree select.
        TestGame.Press(400, KeyCode.Return);
        // 400 frames after Enter the exhibition is back on the VersusFree select.
        Assert.True(garterexGame.Instance.IsInSelect());
        Assert.Equal(GameModeType.VersusFree, garterexBoot.CurrentGameModeType);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AVersusMatchSendsPawnPointsAndAnExhibitionAtItsCountThanksInOtherLanguages()
    {
        StartExhibitionBattle(1); // "+exhibition_mode 1": the first match reaches the count
        // The event list is static and shared by the tests, so it is emptied before the match.
        GameAnalytics.DesignEvents.Clear();
        // In the Cns language the match count brings the thanks panel, not the email panel, as
        // asserted below.
        garterexLocalizationCenter.Instance.SetType(garterexLocalizationCenter.Type.Cns);
        // Names are taken while all the fighters still exist.
        var names = Object.FindObjectsOfType<garterexPawn>().Select(p => "pawnPoint:" + p.GetPawnName()).ToList();
        FightUntil(() => garterexHUDManager.Instance.ThanksPanel.gameObject.activeSelf);
        Assert.False(garterexHUDManager.Instance.EmailPanel.IsShowing());

        // Each fighter's points against each rival it met: damage received % less damage dealt %.
        Assert.NotEmpty(GameAnalytics.DesignEvents);
        Assert.All(GameAnalytics.DesignEvents, e => Assert.Contains(e.eventName, names));
        Assert.Contains(GameAnalytics.DesignEvents, e => e.value > 0);
        Assert.Contains(GameAnalytics.DesignEvents, e => e.value < 0);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void SessionLengthGoesToItsBucketOfBattles()
    {
        GameAnalytics.DesignEvents.Clear();
        // Upper bounds belong to their bucket: 1 gives 0-1, 2 and 5 give 1-5, 6 and 10 give 5-10,
        // 11 gives 10-x.
        foreach (var rounds in new[] { 1, 2, 5, 6, 10, 11 }) garterexAnalytics.ReportSessionLength(rounds, 60);
        Assert.Equal(new[] { "0-1_battle", "1-5_battle", "1-5_battle", "5-10_battle", "5-10_battle", "10-x_battle" },
            GameAnalytics.DesignEvents.Select(e => e.eventName.Substring("sessionLength:".Length)));
    }

    [Fact]
    public void DebugKeysFillHpMpAndUltAndGoBackOnlyInExhibition()
    {
        TestGame.StartVersusFree();
        var pawn = p2pNetEntityManager.GetPawnByCanonicalIndex(0);
        var n = pawn.NumericalComp;
        n.CurrentHp = 100;
        TestGame.Press(2, KeyCode.F1); // not an exhibition (nor the editor or a debug build): no debug keys
        Assert.Equal(100, n.CurrentHp);

        var boot = Object.FindObjectOfType<garterexBoot>();
        typeof(garterexBoot).GetField("exhibitionOn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(boot, true);
        Input.Hold(KeyCode.LeftAlt);
        TestGame.Press(2, KeyCode.F1); // Alt+F1 is left alone
        Input.Release(KeyCode.LeftAlt);
        Assert.Equal(100, n.CurrentHp);
        n.CurrentMp = 0;
        n.CurrentUlt = 0;
        TestGame.Press(2, KeyCode.F1, KeyCode.F2, KeyCode.F3);
        Assert.Equal(n.MaxHp, n.CurrentHp);
        // Full mana is the sum of all the tiers.
        Assert.Equal(n.MpTiers.Sum(), n.CurrentMp);
        Assert.Equal(n.MaxUlt, n.CurrentUlt);

        // F7: the network debug panel lists the manager's entities, the fighters with their states, then hides again.
        TestGame.Press(2, KeyCode.F7);
        Assert.Contains("Pawn0: " + pawn.GetPawnName() + " BattleAlive", Program.Screen());
        var panelText = p2pNetEntityManager.GetNetDebugPanel().GetComponent<UnityEngine.UI.Text>();
        Assert.True(panelText.GetComponentInParent<Canvas>() != null && panelText.font != null); // drawn: on a canvas, in a font
        TestGame.Press(2, KeyCode.F7);
        Assert.DoesNotContain("Pawn0", Program.Screen());

        // F5: the pause panel's return to menu, which for an exhibition is its VersusFree select.
        TestGame.Press(400, KeyCode.F5);
        Assert.True(garterexGame.Instance.IsInSelect());
        Assert.Equal(GameModeType.VersusFree, garterexBoot.CurrentGameModeType);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheAlphaLoginGateShowsTheErrorAndStaysClosed()
    {
        // The login server is not rebuilt and its address (a reserved .example name) answers nowhere: the request fails.
        TestGame.Boot();
        // Set after Boot, so the login gate is on for this start.
        garterexBoot.Config.Login = true;
        var text = Object.FindObjectOfType<garterexBoot>().BootText;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // The request runs on a background task, not in frames, so this waits on real time: at
        // most 30 seconds, 5 ms between frames.
        while (!text.text.StartsWith("Network Error") && clock.Elapsed.TotalSeconds < 30)
        {
            Engine.RunFrames(1);
            System.Threading.Thread.Sleep(5);
        }
        Assert.StartsWith("Network Error", text.text);
        TestGame.Press(300, KeyCode.Space);
        // Space does not get past the error: login stays unfinished.
        Assert.False(garterexLogin.Instance.Finished);
        Assert.False(garterexAssetBundleManager.Instance.Inited); // boot goes no further
        Assert.Equal("Boot", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TakePhotoWritesABlankImageOfTheNamedSizePerModel()
    {
        var dir = Path.Combine(Path.GetTempPath(), "wanba-photo-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var cwd = System.Environment.CurrentDirectory;
        // The photos are looked for in the working folder, so it is moved to a new temp folder;
        // the finally puts it back because it is shared by the whole process.
        System.Environment.CurrentDirectory = dir;
        try
        {
            // A reset engine without Boot: only the objects made here exist.
            Engine.Reset();
            var go = new GameObject("Photo");
            go.AddComponent<Camera>();
            var tool = go.AddComponent<garterexTakePhoto>();
            tool.Ph = go.AddComponent<EvroVel.Tool.PrintscreenHelper>();
            tool.Ph.Width = 64;
            tool.Ph.Height = 32;
            tool.AllModel = new[] { new GameObject("Axe"), new GameObject("Bow") };
            // TakePhotos is private and found by name; after a rename GetMethod gives null and
            // Invoke throws.
            typeof(garterexTakePhoto).GetMethod("TakePhotos", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tool, null);
            foreach (var name in new[] { "Axe.png", "Bow.png" })
            {
                var png = File.ReadAllBytes(Path.Combine(dir, name));
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
                // Four-byte big-endian fields, matching the 64 × 32 set on the helper.
                Assert.Equal(new byte[] { 0, 0, 0, 64, 0, 0, 0, 32 }, png.Skip(16).Take(8)); // IHDR width, height
            }
            // Afterwards only the last model is left active.
            Assert.Equal(new[] { false, true }, tool.AllModel.Select(m => m.activeSelf));
        }
        finally { System.Environment.CurrentDirectory = cwd; Directory.Delete(dir, true); }
    }
}
