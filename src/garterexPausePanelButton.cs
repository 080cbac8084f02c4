/*
 * Per-button settings read by garterexPausePanel: what confirm hides and shows, which child of the
 * shown object is selected, whether confirm or hover sends a named message, and which button
 * cancel confirms.
 */
using UnityEngine;

public class garterexPausePanelButton : MonoBehaviour
{
    [Header("confirm 时，隐藏哪个物体")]
    public GameObject DeactiveObj;
    [Header("confirm 时，激活哪个物体")]
    public GameObject ActiveObj;
    /// <summary>
    /// ActiveButtonIndex 比如为 1，表示隐藏这个物体，激活下一个，然后选中激活物体的第 2 个 button。
    /// </summary>
    public int ActiveButtonIndexInObj;
    [Header("confirm 时，是否有需要被调用的方法")]
    public bool ContainMessage;
    [Header("hover 时，是否有需要被调用的方法")]
    public bool ContainHoverMessage;
    [Header("光标停在这个 button 上时，点击了 cancel，转换成一个 confirm 事件，给哪个物体。")]
    public garterexPausePanelButton CancelButton;
}
