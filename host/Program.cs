// The start: does Unity's part and no more. Registers the boot scene (0) and the "Game" scene (1), runs the player
// loop at 60 frames a second of simulated time and reads commands from standard input, one a line:
// N (run N frames), key names (pressed during the next frame), "hold K" / "release K", "screen", "quit" (or end of input).
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        RegisterScenes();
        Engine.Boot();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            int frames;
            if (words[0] == "quit") break;
            if (words[0] == "screen") Console.Write(Screen());
            else if (int.TryParse(words[0], out frames)) Engine.RunFrames(frames);
            else if (words[0] == "hold" || words[0] == "release")
            {
                for (int i = 1; i < words.Length; i++)
                    if (TryKey(words[i], out var key)) { if (words[0] == "hold") Input.Hold(key); else Input.Release(key); }
            }
            else
            {
                foreach (var w in words) if (TryKey(w, out var key)) Input.Press(key);
                Engine.Step();
            }
        }
        Engine.Reset(); // Unity destroys every object at quit
        return 0;
    }

    // Scene 0 holds what the boot scene holds: the boot object with its config, the boot text and camera, the root
    // canvas, the login gate and the asset bundle manager. Scene 1 "Game" is empty: its content comes from the bundles.
    public static void RegisterScenes()
    {
        Engine.FrameRate = 60;
        Time.fixedDeltaTime = 1f / 60f; // the project's fixed timestep: the game simulates at 60 Hz
        // The project's 2D layer collision matrix: the hud bars (spikes) meet fighters' bodies, not weapons.
        Physics2D.IgnoreLayerCollision(SRLayers.Hud, SRLayers.WeaponGripCollider);
        Physics2D.IgnoreLayerCollision(SRLayers.Hud, SRLayers.WeaponHeadCollider);
        Engine.RegisterScene(0, "Boot", BuildBootScene);
        Engine.RegisterScene(1, "Game", null);
    }

    static void BuildBootScene()
    {
        var boot = new GameObject("garterexBoot");
        boot.SetActive(false);
        var canvas = Child(boot, "FixResolutionCanvas");
        var fix = canvas.AddComponent<garterexFixResolutionCanvas>();
        fix.Rt = new RenderTexture(fix.ResolutionX, fix.ResolutionY, 24);
        fix.BlackImage = Child(canvas, "Black").AddComponent<UnityEngine.UI.Image>();
        fix.ScreenImage = Child(canvas, "Screen").AddComponent<UnityEngine.UI.RawImage>();
        Child(boot, "Login").AddComponent<garterexLogin>();
        var b = boot.AddComponent<garterexBoot>();
        b.config = ScriptableObject.CreateInstance<garterexBootConfig>();
        b.config.Login = Environment.GetEnvironmentVariable("WANBA_LOGIN") == "1"; // the boot config asset's Login (default off)
        b.BootText = Child(boot, "BootText").AddComponent<TextMesh>();
        b.BootCamera = Child(boot, "BootCamera").AddComponent<Camera>();
        boot.AddComponent<garterexAssetBundleManager>();
        boot.SetActive(true);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // What would be drawn, as text: every active TextMesh and UI Text, and the active objects under the views and the HUD.
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            if (!string.IsNullOrEmpty(t.text)) sb.AppendLine("text " + t.name + ": " + t.text);
        foreach (var t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
            if (!string.IsNullOrEmpty(t.text)) sb.AppendLine("ui text " + t.name + ": " + t.text);
        var game = garterexGame.Instance;
        if (game != null)
            foreach (var view in new Component[] { game.SplashView, game.MenuView, game.LobbyView, game.SelectView, game.BattleView })
                if (view != null && view.gameObject.activeInHierarchy) sb.AppendLine(Tree(view.transform, ""));
        if (garterexHUDManager.Instance != null && garterexHUDManager.Instance.gameObject.activeInHierarchy)
            sb.AppendLine(Tree(garterexHUDManager.Instance.transform, ""));
        // Ink sprites in the main camera's view outside the views (menu words, fighters, props), by root object.
        var cam = Camera.main;
        var drawn = UnityEngine.Object.FindObjectsOfType<a3InkSpriterMkIIIRenderer>()
            .Where(r => r.Multiplier.a > 0.01f && (game == null || r.transform.root != game.transform.root) && InView(cam, r.transform.position))
            .GroupBy(r => r.transform.root).Select(g => new { g.Key.name, alpha = g.Max(r => r.Multiplier.a) })
            .OrderByDescending(x => x.alpha);
        foreach (var d in drawn) sb.AppendLine(string.Format("sprite {0} ({1:0.00})", d.name, d.alpha));
        foreach (var p in UnityEngine.Object.FindObjectsOfType<garterexPawn>().Where(p => p.IsBattleAlive))
            sb.AppendLine(string.Format("fighter {0} at ({1:0.00}, {2:0.00}) weapon {3:0} hp {4}", p.GetPawnName(), p.transform.position.x,
                p.transform.position.y, p.Weapon.transform.eulerAngles.z, p.CurrentHp));
        return sb.ToString();
    }

    static bool InView(Camera cam, Vector3 position)
    {
        if (cam == null) return true;
        var v = cam.WorldToViewportPoint(position);
        return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
    }

    static string Tree(Transform t, string indent)
    {
        var bar = t.GetComponent<garterexSpriteBar>();
        if (bar != null) return indent + t.name + string.Format(" {0:0.00}", bar.Value01);
        var ultBar = t.GetComponent<garterexUltBar>();
        if (ultBar != null) return indent + t.name + string.Format(" {0:0.00}", ultBar.Value01);
        var children = t.Cast<Transform>().Where(c => c.gameObject.activeSelf).Select(c => Tree(c, indent + "  "));
        return indent + t.name + string.Concat(children.Select(c => "\n" + c));
    }

    static bool TryKey(string name, out KeyCode key)
    {
        if (Enum.TryParse(name, true, out key)) return true;
        Console.WriteLine("Unknown key: " + name);
        return false;
    }
}
