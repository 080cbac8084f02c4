/*
 * Runs the title menu: a first confirm opens a vertical list of mode entries, up and down move
 * through it with wrap-around, and a confirm writes the chosen entry to
 * garterexBoot.CurrentMenuIndex and fades into the lobby state. Update skips the first frame after
 * entry and any paused frame, then sends Device0's input to the handler for the current phase and
 * refreshes the keyboard or controller hints from both devices. menuIndex is shared by OnEnter,
 * the two handlers and the view's highlight calls. When garterexBoot.SkipMenu is set, the menu is
 * never shown and the lobby transition starts at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;

public class garterexGameState_Menu : FSMHelper.BaseFSMState {
    private enum Phase {
        EmptyScene,
        ShowBigWord,
        Exit
    }

    private Phase state;
    /// <summary>
    /// List position from 0 to BigWordItemCount - 1; positions 0 to 6 map to the same menu entries
    /// in OnEnter and in HandleBigWord.
    /// </summary>
    private int menuIndex;
    private garterexGame_MenuView view;
    /// <summary>
    /// Counts Update calls; reset to 0 only on the shown-menu path of OnEnter.
    /// </summary>
    private int frameCount;

    public override void OnEnter() {
        garterexInputDeviceManager.SetDevicesEnabled(true);
        garterexGame.Instance.CreatePlayers();
        this.state = Phase.EmptyScene;
        this.view = garterexGame.Instance.MenuView;
        garterexHUDManager.Instance.Loading.FadeToAdvance(false, 0f, 2f);
        // The skip path does not activate the view and does not reset frameCount, and with the
        // phase set to Exit, Update ignores input.
        if (garterexBoot.SkipMenu) {
            this.state = Phase.Exit;
            garterexGame.Instance.StartCoroutine(ExitToLobby());
        }
        else {
            this.view.gameObject.SetActive(true);
            // Only Steam, WeGame and Switch are accepted; any other platform throws.
            switch (garterexMultiPlatformManager.CurrentPlatform) {
                case garterexMultiPlatformManager.Platform.Steam:
                case garterexMultiPlatformManager.Platform.WeGame:
                case garterexMultiPlatformManager.Platform.Switch: {
                    this.view.ResetLogo();
                    garterexBattleCamera.Instance.SetOrthographicSize(7f);
                    this.frameCount = 0;
                    // This is the inverse of the mapping in HandleBigWord, so coming back to the
                    // menu highlights the last chosen entry.
                    switch (garterexBoot.CurrentMenuIndex) {
                        case MenuIndex.Arcade: {
                            this.menuIndex = 0;
                            break;
                        }
                        case MenuIndex.Single: {
                            this.menuIndex = 1;
                            break;
                        }
                        case MenuIndex.VersusFree: {
                            this.menuIndex = 2;
                            break;
                        }
                        case MenuIndex.VersusBanPick: {
                            this.menuIndex = 3;
                            break;
                        }
                        case MenuIndex.Watch: {
                            this.menuIndex = 4;
                            break;
                        }
                        case MenuIndex.InviteFriend: {
                            this.menuIndex = 5;
                            break;
                        }
                        case MenuIndex.QuickMatch: {
                            this.menuIndex = 6;
                            break;
                        }
                        // These leave menuIndex as it was, since they have no list position.
                        case MenuIndex.AcceptInvitation:
                        case MenuIndex._End: {
                            break;
                        }
                        default: {
                            throw new ArgumentOutOfRangeException();
                        }
                    }
                    Debug.Log("garterexBoot.CurrentMenuIndex : " + garterexBoot.CurrentMenuIndex + "\n_menuIndex : " + this.menuIndex);
                    break;
                }
                default: {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }
        // The version label is shown on both paths and hidden again in OnExit.
        garterexHUDManager.Instance.SetVersionVisible(true);
    }

    public override void OnExit() {
        this.view.DestroyBigWords();
        this.view.gameObject.SetActive(false);
        garterexHUDManager.Instance.SetVersionVisible(false);
    }

    public override void Update() {
        // After a reset, the first Update raises the count to 1 and returns; the second raises it
        // to 2 and goes on, so input from the entry frame is ignored.
        this.frameCount++;
        if (this.frameCount <= 1) {
            return;
        }
        // A paused frame still advances the counter but handles no input.
        if (garterexGame.Instance.IsPause) {
            return;
        }
        // Both time scales are forced to 1 on every handled frame.
        TimeScaleTree.GeneralScale = 1f;
        TimeScaleTree.MomentScale = 1f;
        switch (this.state) {
            case Phase.EmptyScene: {
                // Only Device0 drives the menu, while the hints below react to both devices.
                HandleEmptyScene(garterexInputDeviceManager.Device0);
                UpdateInputHints();
                break;
            }
            case Phase.ShowBigWord: {
                HandleBigWord(garterexInputDeviceManager.Device0);
                UpdateInputHints();
                break;
            }
            case Phase.Exit: {
                break;
            }
            default: {
                throw new ArgumentOutOfRangeException();
            }
        }
    }

    private void OpenCommunityLinks() {
        if (Input.GetKeyDown(KeyCode.F1)) {
            Application.OpenURL("https://store.example/app/game/");
        }
        else if (Input.GetKeyDown(KeyCode.F2)) {
            if (garterexLocalizationCenter.Instance.CurrentType == garterexLocalizationCenter.Type.Cnt) {
                Application.OpenURL("https://community.example/group");
            }
            else {
                Application.OpenURL("https://chat.example/invite");
            }
        }
    }

    /// <summary>
    /// A keyboard or mouse press shows the keyboard hint and hides the controller one; a joystick
    /// or device press does the reverse. With no press, the hints stay as they are.
    /// </summary>
    private void UpdateInputHints() {
        if (garterexInputDeviceManager.AnyKeyboardButtonDown() || garterexInputDeviceManager.AnyMouseButtonDown()) {
            this.view.ShowKeyboardTutorial();
            // The phase picks which inputs count as acting on the menu: up, down or confirm while
            // the list is open, only confirm otherwise, from either device. A press that acts on
            // the menu hides the control hint; any other key shows it.
            if (((this.state == Phase.ShowBigWord) ? () => garterexInputDeviceManager.Device0.OnUp || garterexInputDeviceManager.Device0.OnDown || garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnUp || garterexInputDeviceManager.Device1.OnDown || garterexInputDeviceManager.Device1.OnConfirm : (Func<bool>) (() => garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnConfirm))()) {
                this.view.HideControlTutorial();
            }
            else {
                this.view.ShowControlTutorial();
            }
            this.view.HideRecommendTutorial();
        }
        else if (garterexInputDeviceManager.AnyJoystickButtonDown() || garterexInputDeviceManager.Device0.Any || garterexInputDeviceManager.Device1.Any) {
            this.view.HideKeyboardTutorial();
            // Same phase-based check, here choosing whether to hide or show the
            // recommended-controls hint.
            if (((this.state == Phase.ShowBigWord) ? () => garterexInputDeviceManager.Device0.OnUp || garterexInputDeviceManager.Device0.OnDown || garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnUp || garterexInputDeviceManager.Device1.OnDown || garterexInputDeviceManager.Device1.OnConfirm : (Func<bool>) (() => garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnConfirm))()) {
                this.view.HideRecommendTutorial();
            }
            else {
                this.view.ShowRecommendTutorial();
            }
            this.view.HideControlTutorial();
        }
    }

    private void HandleEmptyScene(garterexInputDevice device) {
        if (device.OnConfirm) {
            this.state = Phase.ShowBigWord;
            // The list opens on menuIndex, which is the last chosen entry or the one set in
            // OnEnter.
            this.view.SetDefaultBigWordItem(this.menuIndex);
            garterexAudio.PlayOnCamera("Play_UI_Main");
        }
    }

    private void HandleBigWord(garterexInputDevice device) {
        if (device.OnUp) {
            // Wraps upward: with 7 entries, 0 becomes -1 and then 6.
            if (--this.menuIndex == -1) {
                this.menuIndex = this.view.BigWordItemCount - 1;
            }
            this.view.HighlightBigWordItem(this.menuIndex, false);
            garterexAudio.PlayOnCamera("Play_UI_Switch_Options");
        }
        else if (device.OnDown) {
            // Wraps downward: with 7 entries, 6 becomes 7 and then 0.
            if (++this.menuIndex == this.view.BigWordItemCount) {
                this.menuIndex = 0;
            }
            // The bool passed to the highlight call is false for an up move and true for a down
            // move.
            this.view.HighlightBigWordItem(this.menuIndex, true);
            garterexAudio.PlayOnCamera("Play_UI_Switch_Options");
        }
        else if (device.OnConfirm) {
            // There is no default case, so a position above 6 leaves CurrentMenuIndex unchanged.
            switch (this.menuIndex) {
                case 0: {
                    garterexBoot.CurrentMenuIndex = MenuIndex.Arcade;
                    break;
                }
                case 1: {
                    garterexBoot.CurrentMenuIndex = MenuIndex.Single;
                    break;
                }
                case 2: {
                    garterexBoot.CurrentMenuIndex = MenuIndex.VersusFree;
                    break;
                }
                case 3: {
                    garterexBoot.CurrentMenuIndex = MenuIndex.VersusBanPick;
                    break;
                }
                case 4: {
                    garterexBoot.CurrentMenuIndex = MenuIndex.Watch;
                    break;
                }
                case 5: {
                    garterexBoot.CurrentMenuIndex = MenuIndex.InviteFriend;
                    break;
                }
                case 6: {
                    garterexBoot.CurrentMenuIndex = MenuIndex.QuickMatch;
                    break;
                }
            }
            Debug.Log("menu index : " + garterexBoot.CurrentMenuIndex);
            // The phase becomes Exit before the coroutine starts, so Update ignores further input
            // during the fade.
            this.state = Phase.Exit;
            this.view.FadeOutBigWords();
            garterexGame.Instance.StartCoroutine(ExitToLobby());
        }
        else if (device.OnCancel) {
            // Cancel closes the list but keeps menuIndex, so the next confirm reopens it on the
            // same entry.
            this.state = Phase.EmptyScene;
            this.view.FadeOutBigWords();
        }
    }

    public override void CollectTypesAndStructureType(ref FSMHelper.FSMStateType a_eStructureType, ref System.Collections.Generic.List<Type> a_oFSMStateTypeList) {
    }

    /// <summary>
    /// Plays the confirm sound, tweens the mask colour over 0.8 s on the General scale, hides the
    /// view and waits 0.4 s. The lobby state is therefore entered about halfway through the fade.
    /// </summary>
    private IEnumerator ExitToLobby() {
        garterexAudio.PlayOnCamera("Play_UI_Play1");
        SpriteRenderer maskRenderer = garterexGame.Instance.MaskRenderer;
        TimeScaleDOTween.DOColor(TimeScaleTree.ScaleType.General, maskRenderer, garterexGame.Instance.MaskRendererColor, 0.8f);
        this.view.HideAll(false);
        yield return TimeScaleTree.WaitFor(0.4f, TimeScaleTree.ScaleType.General);
        base.ChangeState(typeof(garterexGameState_Lobby), null);
    }
}
