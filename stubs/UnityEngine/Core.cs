// Stand-in for UnityEngine's attributes (they carry nothing) and the small engine services: Debug, Application, PlayerPrefs, TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public class CreateAssetMenuAttribute : Attribute { public string menuName; public string fileName; }
    public class ExecuteInEditMode : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class RequireComponent : Attribute { public readonly Type requiredType; public RequireComponent(Type type) { requiredType = type; } }
    public class SerializeField : Attribute { }
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }

    public static class Debug
    {
        /// <summary>
        /// Always false in this stub, while Unity reports true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        /// <summary>
        /// Warnings and errors print to the console just as plain messages do here, with no
        /// severity, while Unity logs them as warnings and errors.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
        public static void LogException(Exception exception) { Log(exception); }
        /// <summary>
        /// These draw nothing in this stub, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
    }

    public static class Application
    {
        // Settings: environment variables WANBA_STREAMING_ASSETS, WANBA_PERSISTENT_DATA, WANBA_SYSTEM_LANGUAGE.
        public static string streamingAssetsPath
        {
            get { return Environment.GetEnvironmentVariable("WANBA_STREAMING_ASSETS") ?? FindUp("src/Assets/StreamingAssets"); }
        }
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("WANBA_PERSISTENT_DATA")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WanbaWarriors");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static SystemLanguage systemLanguage
        {
            get
            {
                var name = Environment.GetEnvironmentVariable("WANBA_SYSTEM_LANGUAGE") ?? "";
                return Enum.IsDefined(typeof(SystemLanguage), name) ? (SystemLanguage)Enum.Parse(typeof(SystemLanguage), name) : SystemLanguage.English;
            }
        }
        /// <summary>
        /// Fixed values in this stub: Unity's isEditor is true inside the Editor, and its version
        /// comes from the project's player settings.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        /// <summary>
        /// The value is kept, but frame length here comes from Engine.FrameRate, while in Unity
        /// this setting paces the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only logs the address, while Unity opens it in a browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Only sets Engine.QuitRequested, which Engine.RunFrames checks before each frame, while
        /// Unity closes the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }

        static string FindUp(string relative)
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, relative))) return Path.Combine(dir.FullName, relative);
            return Path.Combine(Directory.GetCurrentDirectory(), relative);
        }
    }

    // Kept in a file under Application.persistentDataPath, written through on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { int v; return Values.TryGetValue(key, out var s) && int.TryParse(s, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var s) ? s : defaultValue; }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
        // Not Unity's: forget the cached values so the file is read again (a new run of the program).
        public static void Reload() { values = null; }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        /// <summary>
        /// Re-encodes the text as UTF-8, while Unity returns the asset's raw bytes.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
// Namespaces the game's files name in using lines and take nothing from.
namespace UnityEngine.Scripting { class Empty { } }
namespace UnityEngine.PlayerLoop { class Empty { } }
namespace UnityEngine.SocialPlatforms { class Empty { } }
namespace UnityEngine.Assertions { class Empty { } }
