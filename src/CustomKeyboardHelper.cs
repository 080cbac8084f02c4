using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CustomKeyboardHelper
{
    /// <summary>
    /// 配置自定义键盘按键
    /// </summary>
    /// <param name="isFrontIndex">玩家一</param>
    /// <param name="staticFlow">不受时间静止的影响</param>
    /// <param name="newConfirm">新的确认</param>
    /// <param name="newCancel">新的取消</param>
    /// <returns></returns>
    public static IEnumerator Begin(bool isFrontIndex, Action staticFlow, Action<KeyCode> newConfirm,
        Action<KeyCode> newCancel)
    {
        yield return Monitor(isFrontIndex, staticFlow, keyCode => { garterexInputDeviceManager.SetKey(isFrontIndex, "Confirm", keyCode); newConfirm(keyCode); },
            keyCode => { garterexInputDeviceManager.SetKey(isFrontIndex, "Cancel", keyCode); newCancel(keyCode); });

        yield break;
    }


    /// <summary>
    /// 强制填充默认按键
    /// </summary>
    public static void FillDefaultKeyCode()
    {
        garterexInputDeviceManager.SetKey(true, "Confirm", KeyCode.F);
        garterexInputDeviceManager.SetKey(true, "Cancel", KeyCode.G);

        garterexInputDeviceManager.SetKey(false, "Confirm", KeyCode.Home);
        garterexInputDeviceManager.SetKey(false, "Cancel", KeyCode.End);
    }

    /// <summary>
    /// 获取当前按键
    /// </summary>
    /// <returns>
    /// [0],[1] = 玩家一的确认、取消
    /// [2],[3] = 玩家二的确认、取消
    /// </returns>
    public static KeyCode[] GetCurrentKeyCodes()
    {
        return new[]
        {
            garterexInputDeviceManager.GetKey(true, "Confirm"), garterexInputDeviceManager.GetKey(true, "Cancel"),
            garterexInputDeviceManager.GetKey(false, "Confirm"), garterexInputDeviceManager.GetKey(false, "Cancel")
        };
    }


    /// <summary>
    /// 等待按键按下自定义输入
    /// </summary>
    /// <param name="staticFlow"></param>
    /// <param name="acceptedKeys"></param>
    static IEnumerator WalkForKeyDown(Action staticFlow, List<KeyCode> acceptedKeys,
        Action<KeyCode> success /* 成功返回新按键 */)
    {
        while (true)
        {
            var result = Rewired.ReInput.controllers.Keyboard.PollForFirstKeyDown();

            if (result.success)
            {
                if (acceptedKeys.Contains(result.keyboardKey))
                {
                    staticFlow();
                }
                else
                {
                    success(result.keyboardKey);
                    yield break;
                }
            }

            yield return null; // 每次迭代前，都让Unity处置UI渲染
        }
    }


    /// <summary>
    /// 所有允许的按键.
    /// </summary>
    static readonly KeyCode[] AllowedKeyCodes =
    {
        KeyCode.A,
        KeyCode.S,
        KeyCode.D,
        KeyCode.W,

        KeyCode.Escape,
        KeyCode.UpArrow,
        KeyCode.DownArrow,
        KeyCode.LeftArrow,
        KeyCode.RightArrow,
        KeyCode.Return,

        KeyCode.F1,
        KeyCode.F2,
        KeyCode.F3,
        KeyCode.F4,
        KeyCode.F5,
        KeyCode.F6,
        KeyCode.F7,
        KeyCode.F8,
        KeyCode.F9,
        KeyCode.F10,
        KeyCode.F11,
        KeyCode.F12,
    };

    /// <summary>
    /// 自定义键位按键
    /// </summary>
    /// <param name="isFrontIndex"></param>
    /// <param name="staticFlow"></param>
    /// <param name="newConfirm"></param>
    /// <param name="newCancel"></param>
    /// <returns></returns>
    static IEnumerator Monitor(bool isFrontIndex, Action staticFlow, Action<KeyCode> newConfirm,
        Action<KeyCode> newCancel)
    {
        var keyCode = KeyCode.None;
        yield return null; // 让Unity处置UI渲染

        var recognitionAsBlocking = new List<KeyCode>();

        // 提前屏蔽当前被禁字符
        recognitionAsBlocking.AddRange(AllowedKeyCodes);
        recognitionAsBlocking.Add(garterexInputDeviceManager.GetKey(!isFrontIndex, "Confirm"));
        recognitionAsBlocking.Add(garterexInputDeviceManager.GetKey(!isFrontIndex, "Cancel"));

        yield return WalkForKeyDown(staticFlow, recognitionAsBlocking, code => keyCode = code);
        newConfirm(keyCode);
        yield return null; // 让Unity处置UI渲染


        // 取消键的电子绑定要排除新确认按键

        recognitionAsBlocking.Add(keyCode);

        yield return WalkForKeyDown(staticFlow, recognitionAsBlocking, code => keyCode = code);
        newCancel(keyCode);
    }
}
