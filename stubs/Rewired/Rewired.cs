// Stand-in for Rewired: players read actions from UnityEngine.Input through keyboard maps (rebindable at run time).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// There is no Custom controller type here, only keyboard, mouse and joystick.
    /// </summary>
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }

    public interface IControllerTemplate {}
    public interface IControllerTemplateAxis {}

    public class InputAction
    {
        internal InputAction(int id, string name) { this.id = id; this.name = name; }
        public int id { get; }
        public string name { get; }
    }

    // One key bound to one action; negative keys push an axis action towards -1.
    public class ActionElementMap
    {
        internal ActionElementMap(int actionId, KeyCode key, bool negative) { this.actionId = actionId; keyCode = key; this.negative = negative; }
        internal readonly int actionId;
        internal readonly bool negative;
        public KeyCode keyCode { get; set; }
    }

    public class ControllerMap
    {
        internal ControllerMap(ControllerType type, string category, string layout) { this.type = type; this.category = category; this.layout = layout; }
        internal readonly ControllerType type;
        internal readonly string category, layout;
        internal readonly List<ActionElementMap> elements = new List<ActionElementMap>();

        public ActionElementMap GetFirstElementMapWithAction(int actionId)
        {
            foreach (var e in elements) if (e.actionId == actionId) return e;
            return null;
        }
    }

    public struct ControllerPollingInfo
    {
        internal ControllerPollingInfo(KeyCode key) { keyboardKey = key; }
        public bool success => keyboardKey != KeyCode.None;
        public KeyCode keyboardKey { get; }
    }

    public abstract class Controller
    {
        public bool enabled { get; set; } = true;
        public abstract bool GetAnyButtonDown();
    }

    public sealed class Keyboard : Controller
    {
        internal static bool IsKey(KeyCode k) => k != KeyCode.None && k < KeyCode.Mouse0;
        public override bool GetAnyButtonDown() => enabled && Input.AnyDown(IsKey);
        // The first keyboard key that went down this frame (lowest code if several).
        public ControllerPollingInfo PollForFirstKeyDown() => new ControllerPollingInfo(enabled ? Input.FirstDown(IsKey) : KeyCode.None);
    }

    public sealed class Mouse : Controller
    {
        public override bool GetAnyButtonDown() => enabled && Input.AnyDown(k => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6);
    }

    // No joysticks are ever attached here.
    public sealed class Joystick : Controller
    {
        public override bool GetAnyButtonDown() => false;
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(ControllerType type) { controllerType = type; }
        public ControllerType controllerType { get; }
    }

    public class Player
    {
        internal Player(int id, string name, ControllerMap keyboardMap)
        {
            this.id = id; this.name = name;
            controllers = new ControllerHelper(keyboardMap);
        }

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        public class ControllerHelper
        {
            internal readonly ControllerMap keyboardMap;
            internal ControllerHelper(ControllerMap keyboardMap) { this.keyboardMap = keyboardMap; maps = new MapHelper(this); }
            public IEnumerable<Controller> Controllers { get { yield return ReInput.controllers.Keyboard; } }
            public MapHelper maps { get; }

            public class MapHelper
            {
                readonly ControllerHelper owner;
                internal MapHelper(ControllerHelper owner) { this.owner = owner; }
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                {
                    var m = owner.keyboardMap;
                    // Only the player's single keyboard map exists in this stub. Any other
                    // controller type, a controller id other than 0, or another category or layout
                    // name gives null, whereas Rewired looks the map up among every map the player
                    // has loaded.
                    return controllerType == m.type && controllerId == 0 && categoryName == m.category && layoutName == m.layout ? m : null;
                }
            }
        }

        // Value of an action from the keys bound to it, now or in the previous frame: negative key -1, positive key +1.
        float Value(int actionId, bool previous)
        {
            if (!ReInput.controllers.Keyboard.enabled) return 0f;
            float v = 0f;
            foreach (var e in controllers.keyboardMap.elements)
                if (e.actionId == actionId && (previous ? Input.WasDown(e.keyCode) : Input.GetKey(e.keyCode)))
                    v += e.negative ? -1f : 1f;
            return Math.Clamp(v, -1f, 1f);
        }

        float Value(string action, bool previous)
        {
            var a = ReInput.mapping.GetAction(action);
            return a == null ? 0f : Value(a.id, previous);
        }

        public bool GetButton(string actionName) => Value(actionName, false) > 0f;
        public bool GetButtonDown(string actionName) => Value(actionName, false) > 0f && Value(actionName, true) <= 0f;
        public bool GetNegativeButtonDown(string actionName) => Value(actionName, false) < 0f && Value(actionName, true) >= 0f;
        public Vector2 GetAxis2D(string xAction, string yAction) => new Vector2(Value(xAction, false), Value(yAction, false));

        public bool GetAnyButtonDown()
        {
            foreach (var a in ReInput.mapping.actions)
                if (Value(a.id, false) > 0f && Value(a.id, true) <= 0f) return true;
            return false;
        }
    }

    public static class ReInput
    {
        /// <summary>
        /// Nothing in this stub ever raises this event, unlike Rewired, which raises it when a
        /// controller is disconnected, so handlers added here never run.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();

        public class PlayerHelper
        {
            /// <summary>
            /// Players are fixed in this stub: two of them, each with a hard-coded keyboard map,
            /// and the five actions below are fixed too. In Rewired, players, their maps and their
            /// actions come from the Rewired Input Manager set up for the game.
            /// </summary>
            internal readonly List<Player> all = new List<Player>
            {
                new Player(0, "Player0", KeyboardMap("Player0", KeyCode.A, KeyCode.D, KeyCode.S, KeyCode.W, KeyCode.F, KeyCode.G)),
                new Player(1, "Player1", KeyboardMap("Player1", KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.Home, KeyCode.End)),
            };

            public Player GetPlayer(int playerId) => all.Find(p => p.id == playerId);
            public Player GetPlayer(string name) => all.Find(p => p.name == name);
        }

        public class ControllerHelper
        {
            public Keyboard Keyboard { get; } = new Keyboard();
            public Mouse Mouse { get; } = new Mouse();
            /// <summary>
            /// Always empty in this stub, unlike Rewired, where it lists the joysticks currently
            /// connected.
            /// </summary>
            public IList<Joystick> Joysticks { get; } = new List<Joystick>().AsReadOnly();
        }

        public class MappingHelper
        {
            internal readonly InputAction[] actions =
            {
                new InputAction(0, "Horizontal"), new InputAction(1, "Vertical"), new InputAction(2, "Confirm"),
                new InputAction(3, "Cancel"), new InputAction(4, "Command"),
            };
            public InputAction GetAction(string name) => Array.Find(actions, a => a.name == name);
        }

        // Keyboard map "Default" with layout named after the player (as the game asks for it).
        static ControllerMap KeyboardMap(string layout, KeyCode left, KeyCode right, KeyCode down, KeyCode up, KeyCode confirm, KeyCode cancel)
        {
            var m = new ControllerMap(ControllerType.Keyboard, "Default", layout);
            m.elements.Add(new ActionElementMap(0, right, false));
            m.elements.Add(new ActionElementMap(0, left, true));
            m.elements.Add(new ActionElementMap(1, up, false));
            m.elements.Add(new ActionElementMap(1, down, true));
            m.elements.Add(new ActionElementMap(2, confirm, false));
            m.elements.Add(new ActionElementMap(3, cancel, false));
            m.elements.Add(new ActionElementMap(4, KeyCode.Escape, false));
            return m;
        }
    }
}
