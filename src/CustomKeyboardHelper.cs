/*
 * Rebinds the confirm and cancel keys of one of two players by polling the keyboard through
 * Rewired inside Unity coroutines. Each accepted key is written to garterexInputDeviceManager
 * before it is reported to the caller. Begin must be driven as a coroutine; it yields Monitor,
 * which captures confirm first and cancel second, each through WaitForKeyDown. Keys in a blocked
 * list are rejected and reported through onBlockedKey, and the list grows during a session so the
 * new confirm key cannot also become cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CustomKeyboardHelper
{
    /// <summary>
    /// 配置自定义键盘按键
    /// </summary>
    /// <param name="isFirstPlayer">玩家一</param>
    /// <param name="onBlockedKey">按下被屏蔽的按键时</param>
    /// <param name="newConfirm">新的确认</param>
    /// <param name="newCancel">新的取消</param>
    /// <returns></returns>
    public static IEnumerator Begin(bool isFirstPlayer, Action onBlockedKey, Action<KeyCode> newConfirm,
        Action<KeyCode> newCancel)
    {
        // The wrappers store the key under the given player before the caller's callback runs, so
        // the stored binding is already updated when the callback sees it.
        yield return Monitor(isFirstPlayer, onBlockedKey, keyCode => { garterexInputDeviceManager.SetKey(isFirstPlayer, "Confirm", keyCode); newConfirm(keyCode); },
            keyCode => { garterexInputDeviceManager.SetKey(isFirstPlayer, "Cancel", keyCode); newCancel(keyCode); });

        yield break;
    }


    /// <summary>
    /// 强制填充默认按键
    /// </summary>
    public static void FillDefaultKeyCode()
    {
        // Player one gets F/G and player two Home/End, none of which are in ReservedKeyCodes.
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
    /// <param name="onBlockedKey"></param>
    /// <param name="blockedKeys"></param>
    static IEnumerator WaitForKeyDown(Action onBlockedKey, List<KeyCode> blockedKeys,
        Action<KeyCode> success /* 成功返回新按键 */)
    {
        while (true)
        {
            // Polling happens once per frame; a frame with no key down just yields and polls
            // again, so this loop runs until an allowed key is pressed.
            var result = Rewired.ReInput.controllers.Keyboard.PollForFirstKeyDown();

            if (result.success)
            {
                if (blockedKeys.Contains(result.keyboardKey))
                {
                    // A blocked key does not end the wait; the callback fires and polling resumes
                    // on the next frame.
                    onBlockedKey();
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
    /// 不可绑定的按键（系统与方向键）.
    /// </summary>
    static readonly KeyCode[] ReservedKeyCodes =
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
    /// <param name="isFirstPlayer"></param>
    /// <param name="onBlockedKey"></param>
    /// <param name="newConfirm"></param>
    /// <param name="newCancel"></param>
    /// <returns></returns>
    static IEnumerator Monitor(bool isFirstPlayer, Action onBlockedKey, Action<KeyCode> newConfirm,
        Action<KeyCode> newCancel)
    {
        var keyCode = KeyCode.None;
        yield return null; // 让Unity处置UI渲染

        var blockedKeys = new List<KeyCode>();

        // 提前屏蔽当前被禁字符
        blockedKeys.AddRange(ReservedKeyCodes);
        // Only the other player's current keys are blocked, so this player may pick the key they
        // already had.
        blockedKeys.Add(garterexInputDeviceManager.GetKey(!isFirstPlayer, "Confirm"));
        blockedKeys.Add(garterexInputDeviceManager.GetKey(!isFirstPlayer, "Cancel"));

        yield return WaitForKeyDown(onBlockedKey, blockedKeys, code => keyCode = code);
        newConfirm(keyCode);
        yield return null; // 让Unity处置UI渲染


        // 取消键的电子绑定要排除新确认按键

        blockedKeys.Add(keyCode);

        // keyCode now holds the new confirm key, already added to blockedKeys; e.g. if player one
        // chose H for confirm, pressing H here only triggers onBlockedKey.
        yield return WaitForKeyDown(onBlockedKey, blockedKeys, code => keyCode = code);
        newCancel(keyCode);
    }
}
