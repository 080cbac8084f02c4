/*
 * Provides a singleton for two player input devices, built from the left and right gyro
 * transforms. It also offers static Rewired helpers for any-button checks and for reading or
 * rebinding each player's keyboard keys. Awake creates the devices, and Update applies the mouse
 * assignment and ticks both devices each frame. The static accessors read instance, so they need
 * Awake to have run. Enabling and disabling register and unregister with the platform manager.
 */
using UnityEngine;

using Rewired;

public class garterexInputDeviceManager : MonoBehaviour
{
    public Transform LeftStandardGyro;
    public Transform LeftCurrentGyro;
    public Transform RightStandardGyro;
    public Transform RightCurrentGyro;

    private static garterexInputDeviceManager instance;

    private garterexInputDevice device0;
    private garterexInputDevice device1;

    /// <summary>
    /// Any value other than 0 or 1, such as the default -1, gives no device the mouse.
    /// </summary>
    public int UseMouseForDevice = -1;

    public static garterexInputDeviceManager Instance
    {
        get
        {
            return instance;
        }
    }

    public static garterexInputDevice Device0
    {
        get
        {
            return instance.device0;
        }
    }

    public static garterexInputDevice Device1
    {
        get
        {
            return instance.device1;
        }
    }

    private void Awake()
    {
        instance = this;
        device0 = new garterexInputDevice(0, LeftStandardGyro, LeftCurrentGyro);
        device1 = new garterexInputDevice(1, RightStandardGyro, RightCurrentGyro);
    }

    private void Update()
    {
        device0.UseMouse = UseMouseForDevice == 0;
        device1.UseMouse = UseMouseForDevice == 1;
        device0.Update();
        device1.Update();
    }

    public static void SetDevicesEnabled(bool enabled)
    {
        instance.device0.SetControllersEnabled(enabled);
        instance.device1.SetControllersEnabled(enabled);
    }

    public static bool AnyKeyboardButtonDown()
    {
        return ReInput.controllers.Keyboard.GetAnyButtonDown();
    }

    public static bool AnyMouseButtonDown()
    {
        return ReInput.controllers.Mouse.GetAnyButtonDown();
    }

    /// <summary>
    /// Stops at the first joystick with a button down; returns false when there are no joysticks.
    /// </summary>
    public static bool AnyJoystickButtonDown()
    {
        bool pressed = false;
        foreach (var joystick in ReInput.controllers.Joysticks)
        {
            if (joystick.GetAnyButtonDown())
            {
                pressed = true;
                break;
            }
        }
        return pressed;
    }

    public static void SetKey(bool firstPlayer, string actionName, KeyCode key)
    {
        GetElementMap(firstPlayer, actionName).keyCode = key;
    }

    public static KeyCode GetKey(bool firstPlayer, string actionName)
    {
        return GetElementMap(firstPlayer, actionName).keyCode;
    }

    /// <summary>
    /// Only the first mapping for the action in the player's keyboard map is read or changed.
    /// </summary>
    private static ActionElementMap GetElementMap(bool firstPlayer, string actionName)
    {
        ControllerMap map = GetKeyboardMap(firstPlayer);
        InputAction action = ReInput.mapping.GetAction(actionName);
        return map.GetFirstElementMapWithAction(action.id);
    }

    private static ControllerMap GetKeyboardMap(bool firstPlayer)
    {
        string playerName = firstPlayer ? "Player0" : "Player1";
        // Fetches the keyboard map for controller 0 in category "Default", with the player's name
        // reused as the layout name.
        return ReInput.players.GetPlayer(playerName).controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", playerName);
    }

    private void OnEnable()
    {
        garterexMultiPlatformManager.RegisterInputManager();
    }

    private void OnDisable()
    {
        garterexMultiPlatformManager.UnregisterInputManager();
    }
}
