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
    private int menuIndex;
    private garterexGame_MenuView view;
    private int frameCount;

    public override void eve() {
        garterexInputDeviceManager.gnc(true);
        garterexGame.Instance.hef();
        this.state = Phase.EmptyScene;
        this.view = garterexGame.Instance.MenuView;
        garterexHUDManager.Instance.Loading.hks(false, 0f, 2f);
        if (garterexBoot.SkipMenu) {
            this.state = Phase.Exit;
            garterexGame.Instance.StartCoroutine(ExitToLobby());
        }
        else {
            ((Component) this.view).gameObject.SetActive(true);
            switch (garterexMultiPlatformManager.CurrentPlatform) {
                case garterexMultiPlatformManager.Platform.Steam:
                case garterexMultiPlatformManager.Platform.PS4:
                case garterexMultiPlatformManager.Platform.Switch: {
                    this.view.hhm();
                    garterexBattleCamera.Instance.gjg(7f);
                    this.frameCount = 0;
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
        garterexHUDManager.Instance.gml(true);
    }

    public override void evf() {
        this.view.hhy();
        ((Component) this.view).gameObject.SetActive(false);
        garterexHUDManager.Instance.gml(false);
    }

    public override void Update() {
        this.frameCount++;
        if (this.frameCount <= 1) {
            return;
        }
        if (garterexGame.Instance.IsPause) {
            return;
        }
        TimeScaleTree.GeneralScale = 1f;
        TimeScaleTree.MomentScale = 1f;
        switch (this.state) {
            case Phase.EmptyScene: {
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
            if (garterexLocalizationCenter.Instance.CurrentType == garterexLocalizationCenter.SupportLanguage.TW) {
                Application.OpenURL("https://community.example/group");
            }
            else {
                Application.OpenURL("https://chat.example/invite");
            }
        }
    }

    private void UpdateInputHints() {
        if (garterexInputDeviceManager.gnd() || garterexInputDeviceManager.gne()) {
            this.view.hhr();
            if (((this.state == Phase.ShowBigWord) ? () => garterexInputDeviceManager.Device0.OnUp || garterexInputDeviceManager.Device0.OnDown || garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnUp || garterexInputDeviceManager.Device1.OnDown || garterexInputDeviceManager.Device1.OnConfirm : (Func<bool>) (() => garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnConfirm))()) {
                this.view.hhq();
            }
            else {
                this.view.hhp();
            }
            this.view.hho();
        }
        else if (garterexInputDeviceManager.gnf() || garterexInputDeviceManager.Device0.Any || garterexInputDeviceManager.Device1.Any) {
            this.view.hhs();
            if (((this.state == Phase.ShowBigWord) ? () => garterexInputDeviceManager.Device0.OnUp || garterexInputDeviceManager.Device0.OnDown || garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnUp || garterexInputDeviceManager.Device1.OnDown || garterexInputDeviceManager.Device1.OnConfirm : (Func<bool>) (() => garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device1.OnConfirm))()) {
                this.view.hho();
            }
            else {
                this.view.hhn();
            }
            this.view.hhq();
        }
    }

    private void HandleEmptyScene(garterexInputDevice device) {
        if (device.OnConfirm) {
            this.state = Phase.ShowBigWord;
            this.view.hhw(this.menuIndex);
            garterexAudio.hmj("Play_UI_Main");
        }
    }

    private void HandleBigWord(garterexInputDevice device) {
        if (device.OnUp) {
            if (--this.menuIndex == -1) {
                this.menuIndex = this.view.BigWordItemCount - 1;
            }
            this.view.hhv(this.menuIndex, false);
            garterexAudio.hmj("Play_UI_Switch_Options");
        }
        else if (device.OnDown) {
            if (++this.menuIndex == this.view.BigWordItemCount) {
                this.menuIndex = 0;
            }
            this.view.hhv(this.menuIndex, true);
            garterexAudio.hmj("Play_UI_Switch_Options");
        }
        else if (device.OnConfirm) {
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
            this.state = Phase.Exit;
            this.view.hhx();
            garterexGame.Instance.StartCoroutine(ExitToLobby());
        }
        else if (device.OnCancel) {
            this.state = Phase.EmptyScene;
            this.view.hhx();
        }
    }

    public override void evd(ref FSMHelper.FSMStateType a, ref System.Collections.Generic.List<Type> b) {
    }

    private IEnumerator ExitToLobby() {
        garterexAudio.hmj("Play_UI_Play1");
        SpriteRenderer maskRenderer = garterexGame.Instance.MaskRenderer;
        TimeScaleDOTween.ghb(TimeScaleTree.ScaleType.General, maskRenderer, garterexGame.Instance.MaskRendererColor, 0.8f);
        this.view.hhl(false);
        yield return TimeScaleTree.ghg(0.4f, TimeScaleTree.ScaleType.General);
        base.ixi(typeof(garterexGameState_Lobby), null);
    }
}
