using System;
using System.Collections;
using System.Collections.Generic;
using EvroVel;
using EvroVel.Tool;
using DG.Tweening;
using UnityEngine;

public class garterexGameState_Select : FSMHelper.BaseFSMState
{
    private enum Status
    {
        Enter,
        Update,
        Exit,
    }

    public static garterexGameState_Select Instance => _instance;
    private static garterexGameState_Select _instance;

    private Status fsmStatus;
    private readonly List<Tween> smallMarchTweens = new List<Tween>();

    private garterexLiveTextureSystem.Item[] allLiveTextureItems;
    private garterexPawnIcon[] buttonPawnIcons;
    private garterexSelectButton[] allButtons;
    public garterexSelectButton[] AllButtons => allButtons;

    private readonly garterexGame_SelectView view;
    public garterexGame_SelectView View => view;

    private garterexPawnIcon[] arcadeGroundPawnIcons;

    public garterexGameState_Select()
    {
        _instance = this;
        view = garterexGame.Instance.SelectView;
    }

    public override void OnEnter()
    {
        view.gameObject.SetActive(true);
        if (!garterexGame.NeedSinglePerfect())
        {
            garterexHUDManager.Instance.SetDirectButtonsActive(true);
        }
        garterexGame.Instance.StartCoroutine(SelectEnterStep());
    }

    public override void OnExit()
    {
        view.gameObject.SetActive(false);
        if (!garterexGame.NeedSinglePerfect())
        {
            garterexHUDManager.Instance.SetDirectButtonsActive(false);
        }

        for (int i = 0; i < allLiveTextureItems.Length; i++)
        {
            if (allLiveTextureItems[i] != null)
            {
                allLiveTextureItems[i].Destroy();
            }
        }

        for (int i = 0; i < buttonPawnIcons.Length; i++)
        {
            if (buttonPawnIcons[i])
            {
                UnityEngine.Object.Destroy(buttonPawnIcons[i].gameObject);
            }
        }

        garterexPrefabManager.Instance.DisposeSelectPrefab();
    }

    public override void Update()
    {
        // 更新按钮状态。
        UpdatePawnIconStatus();
        // 刷新arcade地面标志。
        RefreshArcadeGroundPawnIconStatus();
        // 处理暂停。
        ProcessPause();
        if (!garterexGame.NeedSinglePerfect())
        {
            // 处理输入
            garterexMultiPlatformManager.UpdateAll();
        }
    }

    private void ProcessPause()
    {
        if (garterexGame.NeedSinglePerfect())
        {
            if (garterexGame.Instance.IsPause)
            {
                TimeScaleTree.MomentScale = 0f;
                TimeScaleTree.GeneralScale = 0f;
                if (fsmStatus == Status.Update)
                {
                    p2pWorldServer.Instance.SetPause();
                }
            }
            else
            {
                TimeScaleTree.MomentScale = 1f;
                TimeScaleTree.GeneralScale = 1f;

                if (fsmStatus == Status.Update)
                {
                    p2pWorldServer.Instance.LoopReceiveMessagesServer(false);
                }
                Physics2D.Simulate(TimeScaleTree.GeneralFixedDeltaTime * 0.975f);
            }
        }
        else if (garterexGame.NeedSinglePerfectStepByStep())
        {
            TimeScaleTree.MomentScale = 1f;
            TimeScaleTree.GeneralScale = 1f;
            if (fsmStatus == Status.Update)
            {
                p2pWorldServer.Instance.LoopReceiveMessagesServer(true);
            }

            Physics2D.Simulate(TimeScaleTree.GeneralFixedDeltaTime * 0.975f);
        }
        else if (garterexGame.NeedSinglePerfectReplay())
        {
            TimeScaleTree.MomentScale = 1f;
            TimeScaleTree.GeneralScale = 1f;
            if (fsmStatus == Status.Update)
            {
                p2pWorldClient.Instance.LoopMessagesReceive();
            }

            Physics2D.Simulate(TimeScaleTree.GeneralFixedDeltaTime * 0.975f);
        }
        else
        {
            Debug.LogError("Impossible!");
        }
    }

    private void UpdatePawnIconStatus()
    {
        if (buttonPawnIcons == null)
        {
            return;
        }
        for (int i = 0; i < buttonPawnIcons.Length; i++)
        {
            if (buttonPawnIcons[i])
            {
                bool found = false;
                {
                    found = garterexGame.PlayerLeft.IsChoseButton(i)
                            || garterexGame.PlayerRight.IsChoseButton(i);
                }
                if (garterexMultiPlatformManager.GetChoseDevice(i) != 0)
                {
                    buttonPawnIcons[i].CurrentState = garterexPawnIcon.State.Disable;
                }
                else if (found)
                {
                    buttonPawnIcons[i].CurrentState = garterexPawnIcon.State.On;
                }
                else
                {
                    buttonPawnIcons[i].CurrentState = garterexPawnIcon.State.Off;
                }
                if (found)
                {
                    buttonPawnIcons[i].SetPicImageIndex(allLiveTextureItems[i].GetImageIndex());
                }
            }
        }
    }

    private void RefreshArcadeGroundPawnIconStatus()
    {
        // 在非Arcade的类型下总为null。
        if (arcadeGroundPawnIcons == null)
        {
            return;
        }
        for (int i = 0; i < arcadeGroundPawnIcons.Length; i++)
        {
            int pawnId = garterexArcadeMode.Instance.AllRival[i];
            arcadeGroundPawnIcons[i].SetPicImageIndex(allLiveTextureItems[pawnId].GetImageIndex());
        }
    }

    public override void GetFsmStateInfo(ref FSMHelper.FSMStateType outStateType, ref List<Type> transitions)
    {
    }

    #region 过场动画

    private IEnumerator SelectEnterStep()
    {
        fsmStatus = Status.Enter;

        // 播放选角开始语音
        garterexAudio.PostEvent("Play_UI_Play2");

        if (garterexGame.IsServerSide())
        {
            p2pWorldServer.Instance.EnterSelect();
            p2pNetEntityManager.InitLocalAsServerT2F();
        }
        else
        {
            p2pWorldClient.Instance.InitT1LocalAsClient();
        }

        if (garterexGame.NeedSinglePerfectStepByStep())
        {
            yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotSelectSetupMessageAck);
            p2pNetEntityManager.Instance.GotSelectSetupMessageAck = false;
        }

        while (p2pNetEntityManager.IsEntityReady() == false)
        {
            yield return null;
        }

        {
            // 设置初始数值。
            garterexGame.PlayerLeft.InitInputStatus(
                p2pNetEntityManager.LeftIsServer(),
                p2pNetEntityManager.RightIsServer());
            garterexGame.PlayerRight.InitInputStatus(
                p2pNetEntityManager.RightIsServer(),
                p2pNetEntityManager.LeftIsServer());
            yield return ShowAllMsgAfterReady();
        }

        {
            FadeGround();
            if (garterexBoot.CurrentGameModeType == GameModeType.Arcade)
            {
                garterexGame.Instance.StartCoroutine(ArcadeUpdateStep());
            }
            else
            {
                garterexGame.Instance.StartCoroutine(SelectUpdateStep());
            }
        }
    }

    private IEnumerator SelectUpdateStep()
    {
        var left = garterexGame.PlayerLeft;
        var right = garterexGame.PlayerRight;

        InitAllLiveTextureItemsDisplay();
        yield return OpenSelectSliderNormal();

        // 游戏主逻辑。
        fsmStatus = Status.Update;

        var leftSelectOver = Utility.WaitUntilWith(() => left.IsSelectOver(), left.WaitUntilAllDataOver());
        var rightSelectOver = Utility.WaitUntilWith(() => right.IsSelectOver(), right.WaitUntilAllDataOver());
        var leftBanOver = Utility.WaitUntilWith(() => left.IsBanOver(), left.WaitUntilStepDataOver());
        var rightBanOver = Utility.WaitUntilWith(() => right.IsBanOver(), right.WaitUntilStepDataOver());
        var leftPreSelectOver = Utility.WaitUntilWith(() => left.IsPreSelectOver(), left.WaitUntilStepDataOver());
        var rightPreSelectOver = Utility.WaitUntilWith(() => right.IsPreSelectOver(), right.WaitUntilStepDataOver());

        switch (garterexBoot.CurrentGameModeType)
        {
            case GameModeType.SingleChooseRival:
            case GameModeType.Watch:
                left.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return left.SendEventPickSelect();
                yield return leftSelectOver;
                right.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return right.SendEventPickSelect();
                yield return rightSelectOver;
                break;
            case GameModeType.SingleRandomRival:
                left.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return left.SendEventPickSelect();
                yield return leftSelectOver;
                right.SetInputer(garterexPlayer.InputerType.Ai, null);
                yield return right.SendEventPickSelect();
                yield return rightSelectOver;
                break;
            case GameModeType.VersusFree:
                left.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return left.SendEventPickSelect();
                right.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device1);
                yield return right.SendEventPickSelect();
                garterexGame.Instance.StartCoroutine(leftSelectOver);
                garterexGame.Instance.StartCoroutine(rightSelectOver);
                break;
            case GameModeType.VersusBanPick:
                left.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                yield return left.SendEventBanSelect();
                yield return leftBanOver;
                right.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device1);
                yield return right.SendEventBanSelect();
                yield return rightBanOver;
                yield return left.SendEventPickSelect();
                yield return leftPreSelectOver;
                yield return right.SendEventPickSelect();
                yield return rightPreSelectOver;
                yield return left.SendEventPickSelect();
                yield return leftSelectOver;
                yield return right.SendEventPickSelect();
                yield return rightSelectOver;
                break;
            case GameModeType.OnlineServer:
                left.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                UnityEngine.Debug.Log("left before send event pick select");
                yield return left.SendEventPickSelect();
                UnityEngine.Debug.Log("left after send event pick select");
                right.SetInputer(garterexPlayer.InputerType.NoInputer, null);
                UnityEngine.Debug.Log("right before send event pick select");
                yield return right.SendEventPickSelect();
                UnityEngine.Debug.Log("right after send event pick select");
                garterexGame.Instance.StartCoroutine(leftSelectOver);
                garterexGame.Instance.StartCoroutine(rightSelectOver);
                break;
            case GameModeType.OnlineClient:
                left.SetInputer(garterexPlayer.InputerType.NoInputer, null);
                right.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        yield return new WaitUntil(() => left.IsSelectOver() && right.IsSelectOver());
        garterexGame.Instance.StartCoroutine(SelectExitStep());
    }

    private IEnumerator ArcadeSelectStep()
    {
        var left = garterexGame.PlayerLeft;

        yield return OpenSelectSliderNormal();

        fsmStatus = Status.Update;

        left.SetInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
        yield return left.SendEventPickSelect();
        yield return Utility.WaitUntilWith(() => left.IsSelectOver(), left.WaitUntilAllDataOver());

        List<garterexSelector.SelectResult> results;
        left.GetSelectResults(out results);
        garterexArcadeMode.Instance.PlayerFirstPawnId = results[0].PawnId;
        garterexArcadeMode.Instance.PlayerSecondPawnId = results[1].PawnId;

        yield return TimeScaleTree.WaitForSeconds(0.3f, TimeScaleTree.ScaleType.General);
        left.EndSelect();
        CloseSelectSliderNormal();
    }

    private IEnumerator ArcadeUpdateStep()
    {
        var left = garterexGame.PlayerLeft;
        var right = garterexGame.PlayerRight;

        InitAllLiveTextureItemsDisplay();

        if (!garterexArcadeMode.Instance.Inited)
        {
            yield return ArcadeSelectStep();
            garterexArcadeMode.Instance.InitRivals();
            garterexArcadeMode.Instance.Inited = true;
        }
        else if (garterexArcadeMode.Instance.NeedNewSelect)
        {
            yield return ArcadeSelectStep();
        }
        else
        {
            var first = garterexArcadeMode.Instance.PlayerFirstPawnId;
            var second = garterexArcadeMode.Instance.PlayerSecondPawnId;

            left.SetScriptInputer();
            yield return left.SendEventPickSelect();
            left.SendPawnSelect(first, 0, 0, null);
            yield return TimeScaleTree.WaitForSeconds(0.5f, TimeScaleTree.ScaleType.General);
            left.SendPawnSelect(second, 1, 0, null);
            yield return left.WaitUntilAllDataOver();
        }
        yield return TimeScaleTree.WaitForSeconds(0.5f, TimeScaleTree.ScaleType.General);

        InitArcadeGroundPawnIcons();
        yield return OpenSelectSliderArcade();
        yield return TimeScaleTree.WaitForSeconds(1f, TimeScaleTree.ScaleType.General);

        {
            var left_selected = garterexArcadeMode.Instance.AllRival[garterexArcadeMode.Instance.CurrentRivalIndex];
            var right_selected =
                garterexArcadeMode.Instance.AllRival[garterexArcadeMode.Instance.CurrentRivalIndex + 1];
            var langId =
                garterexArcadeMode.Instance.GetBubbleLangId();
            right.SetScriptInputer();
            yield return right.SendEventPickSelect();
            {
                var left_socket = view.ArcadeSockets[garterexArcadeMode.Instance.CurrentRivalIndex];
                right.SendPawnSelect(left_selected, 0, langId, left_socket);
                yield return TimeScaleTree.WaitForSeconds(0.5f, TimeScaleTree.ScaleType.General);
            }
            {
                var right_socket = view.ArcadeSockets[garterexArcadeMode.Instance.CurrentRivalIndex + 1];
                right.SendPawnSelect(right_selected, 1, langId, right_socket);
                yield return right.WaitUntilAllDataOver();
            }
        }

        yield return TimeScaleTree.WaitForSeconds(0.5f, TimeScaleTree.ScaleType.General);
        yield return new WaitUntil(() => left.IsSelectOver() && right.IsSelectOver());

        garterexGame.Instance.StartCoroutine(SelectExitStep());
    }

    private IEnumerator SelectExitStep()
    {
        var left = garterexGame.PlayerLeft;
        var right = garterexGame.PlayerRight;

        if (garterexGame.IsServerSide())
        {
            List<garterexSelector.SelectResult> leftResults;
            left.GetSelectResults(out leftResults);
            List<garterexSelector.SelectResult> rightResults;
            right.GetSelectResults(out rightResults);
            p2pNetEntityManager.SetSelectResults(leftResults, rightResults);
        }

        if (garterexGame.NeedSinglePerfectStepByStep())
        {
            yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotBattleSetupMessageAck);
            p2pNetEntityManager.Instance.GotBattleSetupMessageAck = false;
        }

        while (!p2pNetEntityManager.IsBattleDataReady())
        {
            yield return null;
        }

        while (!p2pNetEntityManager.GetBattleMap())
        {
            yield return null;
        }

        UnityEngine.Debug.Log("start init inputer..");
        switch (garterexBoot.CurrentGameModeType)
        {
            case GameModeType.Arcade:
            case GameModeType.SingleChooseRival:
            case GameModeType.SingleRandomRival:
                left.InitBattleInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                right.InitBattleInputer(garterexPlayer.InputerType.Ai, null);
                break;
            case GameModeType.Watch:
                left.InitBattleInputer(garterexPlayer.InputerType.Ai, null);
                right.InitBattleInputer(garterexPlayer.InputerType.Ai, null);
                break;
            case GameModeType.VersusFree:
                left.InitBattleInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                right.InitBattleInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device1);
                break;
            case GameModeType.VersusBanPick:
                left.InitBattleInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                right.InitBattleInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device1);
                break;
            case GameModeType.OnlineServer:
                left.InitBattleInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                right.InitBattleInputer(garterexPlayer.InputerType.NoInputer, null);
                break;
            case GameModeType.OnlineClient:
                left.InitBattleInputer(garterexPlayer.InputerType.NoInputer, null);
                right.InitBattleInputer(garterexPlayer.InputerType.Hands, garterexInputDeviceManager.Device0);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        left.SetPawns(p2pNetEntityManager.GetLeftFirstPawn(), p2pNetEntityManager.GetLeftSecondPawn());
        right.SetPawns(p2pNetEntityManager.GetRightFirstPawn(), p2pNetEntityManager.GetRightSecondPawn());
        UnityEngine.Debug.Log("start select to battle..");

        fsmStatus = Status.Exit;
        yield return TimeScaleTree.WaitForSeconds(0.5f, TimeScaleTree.ScaleType.General);
        yield return TimeScaleTree.WaitForSeconds(0.3f, TimeScaleTree.ScaleType.General);

        garterexAudio.PostEvent("Play_UI_Start_Game");
        garterexBattleCamera.Instance.ResetPosition();
        garterexBattleCamera.Instance.StartFollow();
        garterexGame.PlayerLeft.EndSelect();
        garterexGame.PlayerRight.EndSelect();
        if (garterexBoot.CurrentGameModeType == GameModeType.Arcade)
        {
            CloseSelectSliderArcade();
        }
        else
        {
            CloseSelectSliderNormal();
        }
        FadeSelectGround();
        ZoomOutCamera();
        yield return TimeScaleTree.WaitForSeconds(0.25f, TimeScaleTree.ScaleType.General);

        var mask = garterexGame.Instance.MaskRenderer;
        TimeScaleDOTween.DOColor(TimeScaleTree.ScaleType.General, mask, new Color(0f, 0f, 0f, 0f), 1.5f);
        yield return TimeScaleTree.WaitForSeconds(0.7f, TimeScaleTree.ScaleType.General);

        garterexGame.PlayerLeft.DisposeSelect();
        garterexGame.PlayerRight.DisposeSelect();
        garterexHUDManager.Instance.Loading.Play(true, 0f, 1f, FinishSelectWithNoAnimation, null);
    }

    private void InitAllLiveTextureItemsDisplay()
    {
        allLiveTextureItems = garterexPrefabManager.Instance.GetLiveTextureItems();
        buttonPawnIcons = new garterexPawnIcon[allLiveTextureItems.Length];
        allButtons = new garterexSelectButton[allLiveTextureItems.Length];
        for (int i = 0; i < allLiveTextureItems.Length; i++)
        {
            if (!view.Sockets[i].gameObject.activeSelf)
            {
                Debug.LogFormat("_view.Sockets[{0}].gameObject.activeSelf 是 false，将被隐藏。", i);
            }
            else
            {
                allButtons[i] = view.Sockets[i].GetComponent<garterexSelectButton>();
                buttonPawnIcons[i] = UnityEngine.Object.Instantiate(
                    garterexPrefabManager.Instance.PawnIconPrefab).GetComponent<garterexPawnIcon>();
                buttonPawnIcons[i].transform.parent = allButtons[i].transform;
                buttonPawnIcons[i].transform.localPosition = Vector3.zero;
                buttonPawnIcons[i].SetPicImageIndex(allLiveTextureItems[i].GetImageIndex());
                buttonPawnIcons[i].SetDirections();
            }
        }
    }

    private void InitArcadeGroundPawnIcons()
    {
        // 初始化结构。
        arcadeGroundPawnIcons = new garterexPawnIcon[garterexArcadeMode.Instance.AllRival.Count];
        for (int i = 0; i < garterexArcadeMode.Instance.AllRival.Count; i++)
        {
            var pawnId = garterexArcadeMode.Instance.AllRival[i];
            var rivalIndex = garterexArcadeMode.Instance.GetButtonIndex(i);
            GameObject prefab;
            if (rivalIndex == 0)
            {
                prefab = garterexPrefabManager.Instance.PawnIconPrefab;
            }
            else if (rivalIndex == 1)
            {
                prefab = garterexPrefabManager.Instance.PawnIconPrefab1;
            }
            else
            {
                prefab = garterexPrefabManager.Instance.PawnIconPrefab2;
            }
            arcadeGroundPawnIcons[i] = UnityEngine.Object.Instantiate(
                prefab).GetComponent<garterexPawnIcon>();
            arcadeGroundPawnIcons[i].transform.parent =
                view.ArcadeSockets[i].transform;
            arcadeGroundPawnIcons[i].transform.localPosition = Vector3.zero;
            arcadeGroundPawnIcons[i].SetPicImageIndex(allLiveTextureItems[pawnId].GetImageIndex());
            arcadeGroundPawnIcons[i].SetDirections();
            if (i < garterexArcadeMode.Instance.CurrentRivalIndex)
            {
                arcadeGroundPawnIcons[i].IconRenderer.enabled = false;
                arcadeGroundPawnIcons[i].CurrentState = garterexPawnIcon.State.Off;
            }
            else
            {
                arcadeGroundPawnIcons[i].CurrentState = garterexPawnIcon.State.On;
            }
        }
    }

    private IEnumerator OpenSelectSliderNormal()
    {
        // 按钮入场动画。
        for (int i = 0; i < allLiveTextureItems.Length; i++)
        {
            if (buttonPawnIcons[i])
            {
                float waitStart = i * 0.05f;
                buttonPawnIcons[i].FadeSelf(waitStart);
                buttonPawnIcons[i].DoShowSelf(waitStart, 0.5f);
            }
        }

        {
            yield return TimeScaleTree.WaitForSeconds(1.1f, TimeScaleTree.ScaleType.General);
        }
    }

    private void CloseSelectSliderNormal()
    {
        for (int i = 0; i < buttonPawnIcons.Length; i++)
        {
            if (buttonPawnIcons[i])
            {
                float waitStart = i * 0.05f;
                buttonPawnIcons[i].DoHideSelf(waitStart, 0.4f);
                buttonPawnIcons[i].FadeOutSelf(waitStart);
            }
        }
    }

    private IEnumerator OpenSelectSliderArcade()
    {
        // 按钮入场动画。
        int count = garterexArcadeMode.Instance.AllRival.Count;
        for (int i = 0; i < garterexArcadeMode.Instance.AllRival.Count; i++)
        {
            float waitStart = i * 0.05f;
            arcadeGroundPawnIcons[i].FadeSelf(waitStart);
            arcadeGroundPawnIcons[i].DoShowSelf(waitStart, 0.5f);
        }

        {
            yield return TimeScaleTree.WaitForSeconds(count * 0.05f, TimeScaleTree.ScaleType.General);
        }
    }

    private void CloseSelectSliderArcade()
    {
        for (int i = 0; i < arcadeGroundPawnIcons.Length; i++)
        {
            float waitStart = i * 0.05f;
            arcadeGroundPawnIcons[i].DoHideSelf(waitStart, 0.4f);
            arcadeGroundPawnIcons[i].FadeOutSelf(waitStart);
        }
    }

    private void FadeGround()
    {
        {
            view.Ground.SetActive(true);
            var t = view.Ground.transform;
            t.localPosition = new Vector3(0, -7.75f, 0);
            var y = t.localPosition.y;
            TimeScaleDOTween
                .DOLocalMoveY(TimeScaleTree.ScaleType.General, t, y - 0.2f, 0.5f, false)
                .From()
                .SetEase(Ease.InOutQuad)
                .SetDelay(0.55f);
            TimeScaleDOTween
                .DOFade(TimeScaleTree.ScaleType.General, t.GetComponent<SpriteRenderer>(), 0f, 0.5f)
                .From()
                .SetEase(Ease.InOutQuad)
                .SetDelay(0.55f);
        }
    }

    private void FadeSelectGround()
    {
        {
            var t = view.Ground.transform;
            var y = t.localPosition.y;
            TimeScaleDOTween
                .DOLocalMoveY(TimeScaleTree.ScaleType.General, t, y - 2f, 0.5f, false)
                .SetDelay(0.1f)
                .SetEase(Ease.Linear)
                .OnComplete(OnAnimationEnd);
        }
    }

    private void OnAnimationEnd()
    {
        view.Ground.SetActive(false);
    }

    private IEnumerator ShowAllMsgAfterReady()
    {
        // 重置摄像机。
        {
            var cameraTransform = garterexBattleCamera.Instance.transform;
            var oriPos = new Vector3(
                UnityEngine.Random.Range(-3f, 3f),
                3.5f,
                cameraTransform.position.z);
            {
                var t = view.transform;
                t.position = new Vector3(oriPos.x, oriPos.y, t.position.z);
            }
            TimeScaleDOTween.DOMove(TimeScaleTree.ScaleType.General, cameraTransform, oriPos, 1f, false);
            TimeScaleDOTween.DOVirtual(TimeScaleTree.ScaleType.General,
                () => garterexBattleCamera.Instance.GetOrthographicSize(),
                (y) => { garterexBattleCamera.Instance.SetOrthographicSize(y); }, 5f, 1f);
        }
        yield return TimeScaleTree.WaitForSeconds(0.4f, TimeScaleTree.ScaleType.General);
    }

    private void ZoomOutCamera()
    {
        Tweener sizeTweener = TimeScaleDOTween.DOVirtual(TimeScaleTree.ScaleType.General,
            () => garterexBattleCamera.Instance.GetOrthographicSize(),
            (y) => { garterexBattleCamera.Instance.SetOrthographicSize(y); }, 7.5f, 3f);
        var cameraTransform = garterexBattleCamera.Instance.transform;
        Tweener moveTweener = TimeScaleDOTween.DOMove(TimeScaleTree.ScaleType.General, cameraTransform,
            new Vector3(0f, 0f, cameraTransform.position.z), 3f, false);
        smallMarchTweens.Add(sizeTweener);
        smallMarchTweens.Add(moveTweener);
    }

    private void FinishSelectWithNoAnimation()
    {
        foreach (var t in smallMarchTweens)
        {
            TweenExtensions.Kill(t, false);
        }
        smallMarchTweens.Clear();
        this.ChangeState(typeof(garterexGameState_Battle), null);
    }

    #endregion
}
