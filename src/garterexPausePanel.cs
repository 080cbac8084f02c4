/*
 * Runs the pause menu. ShowPanel stores a continue callback, resets every sub-panel, selects
 * InitButton and fades both masks in on the pause time scale. Each frame, Update turns up, down,
 * confirm, cancel and command presses from either of two devices into a sound plus a selection
 * move, confirm, cancel or resume. Buttons are garterexPausePanelButton siblings under one parent.
 * Confirming one may send ButtonMessage_ plus its name to this object, hide one object and show
 * another, moving the selection into it, while cancel confirms the button's CancelButton. Resume
 * hides the panel and invokes the stored callback, so ShowPanel must have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// Every serialized reference below is dereferenced without null checks in Awake, Update or
/// ShowPanel, so each must be assigned in the scene.
/// </summary>
public class garterexPausePanel : MonoBehaviour
{
    public Image Mask;
    /// <summary>
    /// Authored Mask color, cached in Awake because ShowPanel sets Mask to clear and fades it back
    /// to this alpha.
    /// </summary>
    private Color _maskColor;
    public Image RotateMask;
    /// <summary>
    /// Authored RotateMask color, cached for the same fade as _maskColor.
    /// </summary>
    private Color _rotateMaskColor;
    /// <summary>
    /// Degrees per second about the z axis, multiplied by the pause delta time in Update; the sign
    /// picks the direction.
    /// </summary>
    public float RotateMaskSpeed = -30;
    /// <summary>
    /// Seconds taken by both mask fades in ShowPanel.
    /// </summary>
    public float MaskFadeInDuration = 0.15f;

    public RectTransform BasePanel;
    public RectTransform HowToPlayPanel;
    public RectTransform ControlPanel;
    public RectTransform LanguagePanel;
    public RectTransform QualityPanel;
    public RectTransform ScreenPanel;
    public RectTransform KeyboardPanel;
    public RectTransform MousePanel;
    public RectTransform JoystickPanel;
    /// <summary>
    /// The highlighted button; null until ShowPanel sets it to InitButton, and every navigation
    /// method reads it.
    /// </summary>
    private garterexPausePanelButton currentSelectButton;

    [FormerlySerializedAs("InstuctionObj")] public GameObject InstructionObj;
    public GameObject HowToPlayObj;

    /// <summary>
    /// A key label can appear in several Text objects; SetTextValue writes the same string to all
    /// of them, and KeymapChange uses whichever of the first two is active in the hierarchy.
    /// </summary>
    public Text[] LeftConfirm;
    public Text[] LeftCancel;
    public Text[] RightConfirm;
    public Text[] RightCancel;

    /// <summary>
    /// Selected again on every ShowPanel, whatever was selected when the panel last closed.
    /// </summary>
    public garterexPausePanelButton InitButton;

    /// <summary>
    /// Shown only while KeymapChange waits for keys, positioned over the label being rebound.
    /// </summary>
    public GameObject KeymapArrow;

    /// <summary>
    /// Set by ShowPanel and invoked by Resume.
    /// </summary>
    private Action OnShowAction;

    [Header("Other")]
    public float EnableSize = 1.5f;
    public float DisableSize = 1f;
    /// <summary>
    /// Colors UpdateButton writes to every Graphic under a selected or unselected button.
    /// </summary>
    public Color EnableColor = new Color(1, 1, 1, 0.5f);
    public Color DisableColor = new Color(1, 1, 1, 0.25f);
    /// <summary>
    /// Column layout used by RefreshButtonPosSize: child i sits at y = StartY - i * IntervalY, so
    /// the defaults give 180, 120, 60, 0 and so on.
    /// </summary>
    public float StartY = 180;
    public float IntervalY = 60;

    /// <summary>
    /// Puts every button, inactive ones included, into the unselected look; init is false here, so
    /// scales tween instead of snapping.
    /// </summary>
    private void Awake()
    {
        foreach (var button in GetComponentsInChildren<garterexPausePanelButton>(true))
        {
            UpdateButton(button, false, false);
        }

        KeymapArrow.SetActive(false);

        // On Steam and WeGame the four key labels are filled from the current key codes, read in
        // the order left confirm, left cancel, right confirm, right cancel.
        if (garterexMultiPlatformManager.CurrentPlatform == garterexMultiPlatformManager.Platform.Steam ||
            garterexMultiPlatformManager.CurrentPlatform == garterexMultiPlatformManager.Platform.WeGame)
        {
            var currentToUse = CustomKeyboardHelper.GetCurrentKeyCodes();
            SetTextValue(LeftConfirm, currentToUse[0].ToString());
            SetTextValue(LeftCancel, currentToUse[1].ToString());
            SetTextValue(RightConfirm, currentToUse[2].ToString());
            SetTextValue(RightCancel, currentToUse[3].ToString());
        }

        // Cached here, before ShowPanel first overwrites both colors with clear.
        _maskColor = Mask.color;
        _rotateMaskColor = RotateMask.color;
    }

    private void Update() // once a frame, after the game's FixedUpdate has read the frame's buttons
    {
        if (shownFrame == Time.frameCount) return; // the Command that opened the panel
        // This chain only plays feedback: it checks up, down, confirm, cancel, then command, so at
        // most one sound plays per frame, and cancel has its own cue.
        if (garterexInputDeviceManager.Device0.OnUp || garterexInputDeviceManager.Device1.OnUp)
        {
            garterexAudio.PlayOnCamera("Play_Pause_Confirm");
        }
        else if (garterexInputDeviceManager.Device0.OnDown || garterexInputDeviceManager.Device1.OnDown)
        {
            garterexAudio.PlayOnCamera("Play_Pause_Confirm");
        }
        else if (garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnConfirm)
        {
            garterexAudio.PlayOnCamera("Play_Pause_Confirm");
        }
        else if (garterexInputDeviceManager.Device0.OnCancel || garterexInputDeviceManager.Device1.OnCancel)
        {
            garterexAudio.PlayOnCamera("Play_Pause_Cancel");
        }
        else if (garterexInputDeviceManager.Device0.OnCommand || garterexInputDeviceManager.Device1.OnCommand)
        {
            garterexAudio.PlayOnCamera("Play_Pause_Confirm");
        }

        if (!isInsideOtherPanel) // isInsideOtherPanel 时，这个物体会变得 Inactive。这里写个判断防报错。
        {
            // Command is checked first and resumes; otherwise at most one action runs per frame,
            // in the same order as the sounds. Either device can drive the menu.
            if (garterexInputDeviceManager.Device0.OnCommand || garterexInputDeviceManager.Device1.OnCommand)
            {
                Resume();
            }
            else if (garterexInputDeviceManager.Device0.OnUp || garterexInputDeviceManager.Device1.OnUp)
            {
                SelectMove(true);
            }
            else if (garterexInputDeviceManager.Device0.OnDown || garterexInputDeviceManager.Device1.OnDown)
            {
                SelectMove(false);
            }
            else if (garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnConfirm)
            {
                Confirm();
            }
            else if (garterexInputDeviceManager.Device0.OnCancel || garterexInputDeviceManager.Device1.OnCancel)
            {
                Cancel();
            }
        }

        // The spin uses TimeScaleTree.PauseDeltaTime rather than Time.deltaTime, like the mask and
        // button tweens.
        RotateMask.transform.Rotate(Vector3.forward * (RotateMaskSpeed * TimeScaleTree.PauseDeltaTime));
    }

    /// <summary>
    /// On Steam and WeGame, shows one object of each pair under InstructionObj: Left_1 when
    /// UseMouseForDevice is 0, Right_1 when it is 1, and the _0 object otherwise, so -1 shows both
    /// _0 objects. All four names must exist, or the .gameObject access throws.
    /// </summary>
    private void RefreshMouseInstructionUI()
    {
        if (garterexMultiPlatformManager.CurrentPlatform == garterexMultiPlatformManager.Platform.Steam ||
            garterexMultiPlatformManager.CurrentPlatform == garterexMultiPlatformManager.Platform.WeGame)
        {
            var left0     = InstructionObj.transform.Find("Left_0").gameObject;
            var left1     = InstructionObj.transform.Find("Left_1").gameObject;
            var right0    = InstructionObj.transform.Find("Right_0").gameObject;
            var right1    = InstructionObj.transform.Find("Right_1").gameObject;
            left0.SetActive(false);
            left1.SetActive(false);
            right0.SetActive(false);
            right1.SetActive(false);
            var useMouseForDevice = garterexInputDeviceManager.Instance.UseMouseForDevice;
            if (useMouseForDevice == 0)
            {
                left1.SetActive(true);
            }
            else
            {
                left0.SetActive(true);
            }

            if (useMouseForDevice == 1)
            {
                right1.SetActive(true);
            }
            else
            {
                right0.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Page -1 shows InstructionObj with every HowToPlayObj child hidden; any other page shows only
    /// the child at that index, e.g. 2 shows the third child. A page outside the child range makes
    /// GetChild throw.
    /// </summary>
    private void BackHowToPlay(int page)
    {
        HowToPlayObj.gameObject.SetActive(true);
        foreach (Transform trans in HowToPlayObj.transform)
        {
            trans.gameObject.SetActive(false);
        }
        
        if (page == -1)
        {
            InstructionObj.SetActive(true);
        }
        else
        {
            InstructionObj.SetActive(false);
            HowToPlayObj.transform.GetChild(page).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the next active sibling in the given direction, wrapping at both ends: with 4
    /// siblings, moving up from index 0 gives 3, and moving down from 3 gives 0. Decreasing index
    /// means moving up the column that RefreshButtonPosSize lays out. Inactive siblings are skipped
    /// by recursion, so a full wrap can land back on the starting button. Every sibling must carry
    /// a garterexPausePanelButton.
    /// </summary>
    private static garterexPausePanelButton SelectMove(bool isIndexDecreasing, garterexPausePanelButton button)
    {
        var index = button.transform.GetSiblingIndex() + (isIndexDecreasing ? -1 : 1);
        if (index == -1)
        {
            index = button.transform.parent.childCount - 1;
        }
        else if (index == button.transform.parent.childCount)
        {
            index = 0;
        }

        var newButton = button.transform.parent.GetChild(index).GetComponent<garterexPausePanelButton>();

        if (!newButton.gameObject.activeSelf)
        {
            return SelectMove(isIndexDecreasing, newButton);
        }

        return newButton;
    }

    /// <summary>
    /// The old button gets the unselected look before the new one is stored and highlighted.
    /// </summary>
    private void SelectMove(bool isIndexDecreasing)
    {
        var newButton = SelectMove(isIndexDecreasing, currentSelectButton);
        UpdateButton(currentSelectButton, false);
        currentSelectButton = newButton;
        UpdateButton(currentSelectButton, true);
        if (currentSelectButton.ContainHoverMessage)
        {
            // SendMessage dispatches by method name on this GameObject, so a button flagged
            // ContainHoverMessage needs a ButtonHoverMessage_ method matching its GameObject name;
            // RequireReceiver logs an error if none exists.
            SendMessage("ButtonHoverMessage_" + currentSelectButton.name, SendMessageOptions.RequireReceiver);
        }
    }

    /// <summary>
    /// Steps run in a fixed order: the named message, then hiding DeactiveObj, then showing
    /// ActiveObj. The selection moves only when ActiveObj is set; otherwise the same button stays
    /// current.
    /// </summary>
    private void Confirm()
    {
        if (currentSelectButton.ContainMessage)
        {
            SendMessage("ButtonMessage_" + currentSelectButton.name, SendMessageOptions.RequireReceiver);
        }

        // Unity's object-to-bool check, so an unassigned or destroyed object is skipped.
        if (currentSelectButton.DeactiveObj)
        {
            currentSelectButton.DeactiveObj.SetActive(false);
        }
        
        if (currentSelectButton.ActiveObj)
        {
            currentSelectButton.ActiveObj.SetActive(true);
            UpdateButton(currentSelectButton, false);
            var index = currentSelectButton.ActiveButtonIndexInObj;

            // The child at ActiveButtonIndexInObj becomes current, e.g. 1 selects the second
            // child, and that child must carry a garterexPausePanelButton.
            var activeButton = currentSelectButton.ActiveObj.transform.GetChild(index);
            currentSelectButton = activeButton.GetComponent<garterexPausePanelButton>();
            UpdateButton(currentSelectButton, true);
        }
    }

    /// <summary>
    /// Cancel is a confirm on the current button's CancelButton, so going back does whatever that
    /// button's message, DeactiveObj and ActiveObj do. A null CancelButton makes Confirm throw.
    /// </summary>
    private void Cancel()
    {
        UpdateButton(currentSelectButton, false);
        currentSelectButton = currentSelectButton.CancelButton;
        Confirm();
    }

    public void ShowPanel(Action continueCallback)
    {
        OnShowAction = continueCallback;
        // Lets Update ignore the frame the panel opened on, so the press that opened it cannot
        // also resume it at once.
        shownFrame = Time.frameCount;

        gameObject.SetActive(true);

        // Only BasePanel starts visible, so reopening always lands on the top menu wherever it was
        // closed.
        BasePanel.gameObject.SetActive(true);
        HowToPlayPanel.gameObject.SetActive(false);
        ControlPanel.gameObject.SetActive(false);
        LanguagePanel.gameObject.SetActive(false);
        QualityPanel.gameObject.SetActive(false);
        ScreenPanel.gameObject.SetActive(false);
        KeyboardPanel.gameObject.SetActive(false);
        MousePanel.gameObject.SetActive(false);
        JoystickPanel.gameObject.SetActive(false);

        // init true sets every scale at once instead of tweening, so no button animates from a
        // size left over from the last visit.
        foreach (var button in GetComponentsInChildren<garterexPausePanelButton>(true))
        {
            UpdateButton(button, false, true);
        }

        currentSelectButton = InitButton;
        UpdateButton(currentSelectButton, true);
        garterexAudio.PlayOnCamera("Play_Pause_Cancel");

        // Both masks start transparent and fade back to the alphas cached in Awake over
        // MaskFadeInDuration, on the pause time scale.
        Mask.color = Color.clear;
        RotateMask.color = Color.clear;
        TimeScaleDOTween.DOFade(TimeScaleTree.ScaleType.Pause, RotateMask, _rotateMaskColor.a, MaskFadeInDuration).SetEase(Ease.Flash);
        TimeScaleDOTween.DOFade(TimeScaleTree.ScaleType.Pause, Mask, _maskColor.a, MaskFadeInDuration).SetEase(Ease.Flash);

        // Resets the how-to-play area to the instruction view and syncs the mouse labels with the
        // current assignment.
        BackHowToPlay(-1);
        RefreshMouseInstructionUI();
    }

    /// <summary>
    /// The panel is hidden before the callback runs. OnShowAction is null until ShowPanel has run,
    /// and invoking it then would throw.
    /// </summary>
    private void Resume()
    {
        UpdateButton(currentSelectButton, false);
        gameObject.SetActive(false);
        OnShowAction();
    }

    /// <summary>
    /// True only while KeymapChange waits for keys, which stops Update from navigating or resuming.
    /// </summary>
    private bool isInsideOtherPanel;
    /// <summary>
    /// -1 never equals Time.frameCount, so no frame is skipped before the first ShowPanel.
    /// </summary>
    private int shownFrame = -1;
    /// <summary>
    /// Coroutine that rebinds one player's confirm key, then cancel key. It hides KeyboardPanel,
    /// blanks both labels and points KeymapArrow at the confirm label, then yields to
    /// CustomKeyboardHelper.Begin. Its callbacks fill the confirm label and move the arrow to
    /// cancel, fill the cancel label, or play the arrow Animator's No trigger.
    /// </summary>
    private IEnumerator KeymapChange(bool isLeftPlayer)
    {
        KeyboardPanel.gameObject.SetActive(false);
        isInsideOtherPanel = true;
        KeymapArrow.SetActive(true);

        var textsConfirm = isLeftPlayer ? LeftConfirm : RightConfirm;
        var textsCancel = isLeftPlayer ? LeftCancel : RightCancel;
        SetTextValue(textsConfirm, "");
        SetTextValue(textsCancel, "");
        // Label [0] is used when it is active in the hierarchy, otherwise [1], so the array needs
        // a second entry whenever [0] is hidden.
        var currentButton = (textsConfirm[0].gameObject.activeInHierarchy ? textsConfirm[0] : textsConfirm[1]);
        KeymapArrow.transform.position = currentButton.transform.position;

        yield return CustomKeyboardHelper.Begin(isLeftPlayer,
            () =>
            {
                KeymapArrow.GetComponent<Animator>().SetTrigger("No");
            },
            i =>
            {
                SetTextValue(textsConfirm, i.ToString());
                var newButton = (textsCancel[0].gameObject.activeInHierarchy ? textsCancel[0] : textsCancel[1]);
                KeymapArrow.transform.position = newButton.transform.position;
            },
            i =>
            {
                SetTextValue(textsCancel, i.ToString());
            });
        // Reached only after Begin completes; until then Update plays sounds but takes no menu
        // action.
        isInsideOtherPanel = false;
        KeyboardPanel.gameObject.SetActive(true);
        KeymapArrow.SetActive(false);

        // Saved once, after both keys are set.
        garterexPlayerPrefsCenter.SaveKeycode();
    }

    /// <summary>
    /// Restores the default codes, rewrites all four labels in the same 0..3 order as Awake, and
    /// saves. Unlike Awake, this does not check the platform.
    /// </summary>
    private void KeyboardReset()
    {
        CustomKeyboardHelper.FillDefaultKeyCode();

        var currentToUse = CustomKeyboardHelper.GetCurrentKeyCodes();
        SetTextValue(LeftConfirm, currentToUse[0].ToString());
        SetTextValue(LeftCancel, currentToUse[1].ToString());
        SetTextValue(RightConfirm, currentToUse[2].ToString());
        SetTextValue(RightCancel, currentToUse[3].ToString());

        garterexPlayerPrefsCenter.SaveKeycode();
    }

    /// <summary>
    /// Context-menu layout helper. Each listed panel's direct children get DisableSize scale and
    /// the StartY/IntervalY column position; HowToPlayPanel is not in the list. Each child must be
    /// a RectTransform, or the cast throws.
    /// </summary>
    [ContextMenu("RefreshButtonPosSize")]
    private void RefreshButtonPosSize()
    {
        Action<Transform> showButtons = trans =>
        {
            var i = 0;
            foreach (Transform child in trans)
            {
                child.localScale = Vector3.one * DisableSize;
                ((RectTransform)child).anchoredPosition = new Vector2(0, StartY - i * IntervalY);
                i += 1;
            }
        };

        showButtons(BasePanel);
        showButtons(ControlPanel);
        showButtons(LanguagePanel);
        showButtons(QualityPanel);
        showButtons(ScreenPanel);
        showButtons(KeyboardPanel);
        showButtons(MousePanel);
        showButtons(JoystickPanel);
    }

    /// <summary>
    /// activeSelf ignores parent objects, so this reports the panel's own flag.
    /// </summary>
    public bool IsShown()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Selected buttons get EnableSize and EnableColor, others DisableSize and DisableColor; the
    /// color goes to every Graphic beneath, inactive ones included. Outside init, tweens already
    /// running on the transform are killed before a new 0.1 s OutCubic scale tween on the pause
    /// scale, so fast navigation does not stack competing tweens.
    /// </summary>
    void UpdateButton(Component component, bool isUse, bool init = false)
    {
        var scale = (isUse ? EnableSize : DisableSize)*Vector3.one;
        var color = isUse ? EnableColor : DisableColor;
        if (init)
        {
            component.transform.localScale = scale;
        }
        else
        {
            DOTween.Kill(component.transform);
            TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.Pause, component.transform, scale, 0.1f).SetEase(Ease.OutCubic);
        }

        foreach (var graphic in component.GetComponentsInChildren<Graphic>(true))
        {
            graphic.color = color;
        }
    }

    void SetTextValue(Text[] array, string value)
    {
        foreach (var text in array)
        {
            text.text = value;
        }
    }

    /// <summary>
    /// The handlers below are reached only through SendMessage from Confirm and SelectMove, so each
    /// name after the prefix must equal a button GameObject's name.
    /// </summary>
    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Resume()
    {
        Resume();
    }

    /// <summary>
    /// Resumes first so the callback runs, then sets the boot flags before ShutDownThenRestart.
    /// With ExhibitionModeOn it sets SkipMenu and VersusFree; otherwise SkipMenu is false and the
    /// mode is Undefined.
    /// </summary>
    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_ReturnToMenu()
    {
        Resume();

        if (garterexBoot.ExhibitionModeOn)
        {
            garterexBoot.SkipMenu = true;
            garterexBoot.CurrentGameModeType = GameModeType.VersusFree;
        }
        else
        {
            garterexBoot.SkipMenu = false;
            garterexBoot.CurrentGameModeType = GameModeType.Undefined;
        }

        garterexGame.Instance.ShutDownThenRestart();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Exit()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }

    /// <summary>
    /// Each language handler sets the type, refreshes all localized content, then saves the choice.
    /// </summary>
    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Cns()
    {
        garterexLocalizationCenter.Instance.SetType(garterexLocalizationCenter.Type.Cns);
        garterexLocalizationCenter.Instance.RefreshAll();
        garterexPlayerPrefsCenter.SaveLanguage();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Cnt()
    {
        garterexLocalizationCenter.Instance.SetType(garterexLocalizationCenter.Type.Cnt);
        garterexLocalizationCenter.Instance.RefreshAll();
        garterexPlayerPrefsCenter.SaveLanguage();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Eng()
    {
        garterexLocalizationCenter.Instance.SetType(garterexLocalizationCenter.Type.Eng);
        garterexLocalizationCenter.Instance.RefreshAll();
        garterexPlayerPrefsCenter.SaveLanguage();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Jpn()
    {
        garterexLocalizationCenter.Instance.SetType(garterexLocalizationCenter.Type.Jpn);
        garterexLocalizationCenter.Instance.RefreshAll();
        garterexPlayerPrefsCenter.SaveLanguage();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_FullScreen()
    {
        // Keeps the display's current resolution and refresh rate and switches to FullScreenWindow
        // mode.
        var resolution = Screen.currentResolution;
        Screen.SetResolution(resolution.width, resolution.height, FullScreenMode.FullScreenWindow, resolution.refreshRate);
    }

    /// <summary>
    /// The four display presets differ only in internal resolution, filter, camera distortion and
    /// mask flag. Normal is 1280x720, bilinear, no distortion, mask off; MaskOn is the same with
    /// the mask on; Retro is 854x480, bilinear, distortion 0.8; Unbearable is 182x102 with point
    /// filtering.
    /// </summary>
    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Normal()
    {
        garterexFixResolutionCanvas.Instance.ResolutionX = 1280;
        garterexFixResolutionCanvas.Instance.ResolutionY = 720;
        garterexFixResolutionCanvas.Instance.ResetResolutionToLofiAndFixed(FilterMode.Bilinear);
        garterexBattleCamera.Instance.SetCameraDistortion(0);

        MaskOn(false);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_MaskOn()
    {
        garterexFixResolutionCanvas.Instance.ResolutionX = 1280;
        garterexFixResolutionCanvas.Instance.ResolutionY = 720;
        garterexFixResolutionCanvas.Instance.ResetResolutionToLofiAndFixed(FilterMode.Bilinear);
        garterexBattleCamera.Instance.SetCameraDistortion(0);
        
        MaskOn(true);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Retro()
    {
        garterexFixResolutionCanvas.Instance.ResolutionX = 854;
        garterexFixResolutionCanvas.Instance.ResolutionY = 480;
        garterexFixResolutionCanvas.Instance.ResetResolutionToLofiAndFixed(FilterMode.Bilinear);
        garterexBattleCamera.Instance.SetCameraDistortion(0.8f);
        
        MaskOn(false);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Unbearable()
    {
        garterexFixResolutionCanvas.Instance.ResolutionX = 182;
        garterexFixResolutionCanvas.Instance.ResolutionY = 102;
        garterexFixResolutionCanvas.Instance.ResetResolutionToLofiAndFixed(FilterMode.Point);
        garterexBattleCamera.Instance.SetCameraDistortion(0);
        
        MaskOn(false);
    }

    /// <summary>
    /// Sets the static flag, then calls ApplyAntiviral on every active a3PawnPresentation so
    /// existing pawns take it up, then re-renders all live textures.
    /// </summary>
    void MaskOn(bool on)
    {
        a3PawnPresentation.MaskOn = on;
        foreach (var pawnPresentation in FindObjectsOfType<a3PawnPresentation>())
        {
            pawnPresentation.ApplyAntiviral();
        }
        garterexLiveTextureSystem.Instance.RenderAll();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Window0()
    {
        Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Window1()
    {
        Screen.SetResolution(1024, 576, FullScreenMode.Windowed);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_KeyboardLeftPlayer()
    {
        StartCoroutine(KeymapChange(true));
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_KeyboardRightPlayer()
    {
        StartCoroutine(KeymapChange(false));
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_KeyboardReset()
    {
        KeyboardReset();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_MouseLeftPlayer()
    {
        garterexInputDeviceManager.Instance.UseMouseForDevice = 0;
        RefreshMouseInstructionUI();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_MouseRightPlayer()
    {
        garterexInputDeviceManager.Instance.UseMouseForDevice = 1;
        RefreshMouseInstructionUI();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_MouseReset()
    {
        garterexInputDeviceManager.Instance.UseMouseForDevice = -1;
        RefreshMouseInstructionUI();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_HowToPlayPanelBack()
    {
        BackHowToPlay(-1);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonMessage_Controllers()
    {
        garterexMultiPlatformManager.OpenSteamControllersPage();
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonHoverMessage_HowToPlayPanelBack()
    {
        BackHowToPlay(-1);
    }

    /// <summary>
    /// Hovering Base, Advance or Master shows how-to-play pages 0, 1 and 2; hovering the back
    /// button returns to the instruction view.
    /// </summary>
    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonHoverMessage_Base()
    {
        BackHowToPlay(0);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonHoverMessage_Advance()
    {
        BackHowToPlay(1);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    void ButtonHoverMessage_Master()
    {
        BackHowToPlay(2);
    }
}
