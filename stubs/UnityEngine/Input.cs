// Stand-in for UnityEngine.Input and KeyCode: key and mouse state fed by the host (Press/Hold/Release), edges per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's KeyCode continues past Mouse6 with joystick button codes, but none of those are
    /// defined in this stub.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304,
        RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        static readonly object gate = new object();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> went = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> taps = new HashSet<KeyCode>(), tapping = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> holds = new HashSet<KeyCode>(), releases = new HashSet<KeyCode>();
        static readonly System.Text.StringBuilder typed = new System.Text.StringBuilder();

        // Host side (not Unity's): Press = down next frame, up the frame after; Hold / Release = down / up from next frame.
        // A pressed key that stands for a character (KeyCode 32-126 are ASCII; Backspace '\b') is also typed, in order.
        public static void Press(KeyCode key)
        {
            lock (gate)
            {
                taps.Add(key); releases.Remove(key);
                // Letters are typed in lower case whether or not Shift is held, and Return or
                // Enter adds nothing to the typed text. Unity's inputString holds the shifted
                // character and puts "\n" in for Return or Enter.
                if (key == KeyCode.Backspace || (key >= KeyCode.Space && key <= KeyCode.Tilde)) typed.Append((char)key);
            }
        }
        public static void Hold(KeyCode key) { lock (gate) { holds.Add(key); releases.Remove(key); } }
        public static void Release(KeyCode key) { lock (gate) { releases.Add(key); holds.Remove(key); taps.Remove(key); } }
        public static void ResetAll()
        {
            lock (gate)
            {
                foreach (var s in new[] { down, last, went, taps, tapping, holds, releases }) s.Clear();
                typed.Clear(); inputString = "";
                mousePosition = default;
            }
        }

        // Called by the player loop once at the start of every frame, before FixedUpdate and Update.
        internal static void BeginFrame()
        {
            lock (gate)
            {
                last.Clear(); last.UnionWith(down);
                foreach (var k in tapping) down.Remove(k);
                tapping.Clear();
                foreach (var k in releases) down.Remove(k);
                releases.Clear();
                foreach (var k in holds) down.Add(k);
                holds.Clear();
                var later = new List<KeyCode>();
                foreach (var k in taps)
                {
                    if (down.Contains(k) && !last.Contains(k)) continue;      // held from this frame: no tap needed
                    if (last.Contains(k)) { if (!down.Contains(k)) later.Add(k); continue; } // let it go up first
                    down.Add(k); tapping.Add(k);
                }
                taps.Clear(); taps.UnionWith(later);
                went.Clear(); went.UnionWith(down); went.ExceptWith(last);
                inputString = typed.ToString(); typed.Clear();
            }
        }

        internal static bool WasDown(KeyCode key) { lock (gate) return last.Contains(key); }

        internal static bool AnyDown(System.Func<KeyCode, bool> which)
        {
            lock (gate) { foreach (var k in went) if (which(k)) return true; return false; }
        }

        internal static KeyCode FirstDown(System.Func<KeyCode, bool> which)
        {
            lock (gate) { var best = KeyCode.None; foreach (var k in went) if (which(k) && (best == KeyCode.None || k < best)) best = k; return best; }
        }

        // Settable so the host or a test can place the pointer.
        public static Vector3 mousePosition { get; set; }

        // The characters typed this frame (what a selected InputField takes).
        public static string inputString { get; private set; } = "";

        public static bool GetKey(KeyCode key) { lock (gate) return down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { lock (gate) return went.Contains(key); }
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }
}
