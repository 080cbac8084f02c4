using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class garterexGameState_Battle : FSMHelper.BaseFSMState
{
    static garterexGameState_Battle ms_i;
    garterexGame_BattleView m_view;

    public static garterexGameState_Battle Instance { get => ms_i; }
    public garterexGameState_Battle()
    {
        ms_i = this;
        m_view = garterexGame.Instance.BattleView;
    }

    public garterexGame_BattleView View { get => m_view; }

    public override void OnEnterState()
    {

    }

    void _ReturnToMenu()
    {
        m_view.gameObject.SetActive(false);
        garterexBattleCamera.Instance.ResetToDefault();
        p2pNetEntityManager.Instance.DestroyAllEntity();
        garterexBoot.SkipMenu = true;
        garterexGame.Instance.RestartFromStart();
    }

    public override void Update()
    {
        garterexBattleCamera.Instance.UpdateCameraParams();

        var pl = garterexGame.PlayerLeft;
        var pr = garterexGame.PlayerRight;

        pl.UpdateBehavior();
        pr.UpdateBehavior();

        pl.UpdateBeingInMomentAI(pr);
        pr.UpdateBeingInMomentAI(pl);

        if (garterexGame.IsGameModeLocal())
        {
            if (garterexGame.Instance.IsPause)
            {
                TimeScaleTree.MomentScale = 0;
                TimeScaleTree.GeneralScale = 0;
                p2pWorldServer.Instance.SkipThisFrame();
            }
            else
            {
                TimeScaleTree.MomentScale = 1;

                if (garterexMomentDirector.Instance.InMoment)
                {
                    TimeScaleTree.GeneralScale = garterexMomentDirector.Instance.InDieMoment ? 0.1f : 0;
                    p2pWorldServer.Instance.UpdateWorld(false);
                }
                else
                {
                    TimeScaleTree.GeneralScale = 1;
                    p2pWorldServer.Instance.UpdateWorldFixed(false);
                }
            }
        }
        else if (garterexGame.IsOnLineServer())
        {
            TimeScaleTree.MomentScale = 1;

            if (garterexMomentDirector.Instance.InMoment)
            {
                TimeScaleTree.GeneralScale = garterexMomentDirector.Instance.InDieMoment ? 0.1f : 0;
                p2pWorldServer.Instance.UpdateWorld(true);
            }
            else
            {
                TimeScaleTree.GeneralScale = 1;
                p2pWorldServer.Instance.UpdateWorldFixed(true);
            }
        }
        else if (garterexGame.IsOnLineClient())
        {
            TimeScaleTree.MomentScale = 1;
            
            if (garterexMomentDirector.Instance.InMoment)
            {
                TimeScaleTree.GeneralScale = garterexMomentDirector.Instance.InDieMoment ? 0.1f : 0;
            }
            else
            {
                TimeScaleTree.GeneralScale = 1;
            }
            
            p2pWorldClient.Instance.UpdateWorld();
        }
        else
        {
            Debug.LogError("Impossible!");
        }

        if (!garterexGame.IsGameModeLocal())
            garterexMultiPlatformManager.CanDoLockClient();
    }

    public override void CollectTypesAndStructureType(
        ref FSMHelper.FSMStateType a_eStructureType,
        ref List<System.Type> a_oFSMStateTypeList)
    {

    }

    public override void OnExitState()
    {
        Transform tr = garterexBattleCamera.Instance.transform;
        tr.position = new Vector3(0, 0, tr.position.z);
        garterexBattleCamera.Instance.SetAimZ(7.5f);
        garterexHUDManager.Instance.Loading.FadeOut(false, 0, 2, null, null);
        m_view.gameObject.SetActive(true);
        m_view = garterexGame.Instance.BattleView;
        m_view.GetWinResult(true).WinResult.gameObject.SetActive(false);
        m_view.GetWinResult(false).WinResult.gameObject.SetActive(false);
        Debug.Log("battle start!!");

        garterexGame.PlayerLeft.Restart();
        garterexGame.PlayerRight.Restart();
        p2pNetEntityManager.GetLocal().SpawnAllEntityInHolder();

        if (garterexGame.IsGameMode())
            garterexGame.Instance.StartCoroutine(_YieldForFightAnimationPlay());

        garterexHudSpikeController.Instance.FirstAppear();
        garterexGame.Instance.StartCoroutine(_YieldCheckWhenGameIsOver());
    }

    IEnumerator _YieldForFightAnimationPlay()
    {
        var pl = garterexGame.PlayerLeft;
        var pr = garterexGame.PlayerRight;
        if (garterexGame.IsGameMode())
        {
            yield return pl.YieldFightAnimationPlay();
            yield return pr.YieldFightAnimationPlay();
        }

        Debug.Log("wait for all on bench!!");
        while ((pl.CurrentState != garterexPlayer.State.AllOnBench) ||
            (pr.CurrentState != garterexPlayer.State.AllOnBench))
        {
            yield return null;
        }

        if (garterexGame.IsGameMode())
        {
            yield return pl.YieldFirstPawn(true);
            yield return pr.YieldFirstPawn(true);
        }

        Debug.Log("wait for first pawn fight..");
        while ((pl.CurrentState != garterexPlayer.State.FirstPawnFight) ||
            (pr.CurrentState != garterexPlayer.State.FirstPawnFight))
        {
            yield return null;
        }
        Debug.Log("first pawn fight!");

        if (garterexGame.IsGameMode())
        {
            garterexGame.Instance.StartCoroutine(_YieldOnAllOnBoard(pl));
            garterexGame.Instance.StartCoroutine(_YieldOnAllOnBoard(pr));
        }
    }

    static IEnumerator _YieldOnAllOnBoard(garterexPlayer a_player)
    {
        while (!a_player.CheckAllOnBoard())
        {
            yield return null;
        }

        yield return null;

        while (TimeScaleTree.GeneralScale < 1f)
        {
            yield return null;
        }

        yield return TimeScaleTree.Interpolate(0.5f, TimeScaleTree.ScaleType.General);
        yield return a_player.YieldEffect_AllOnBoard();
        yield return TimeScaleTree.Interpolate(1.07f, TimeScaleTree.ScaleType.General);
        yield return a_player.YieldFirstPawn(false);
    }

    IEnumerator _YieldCheckWhenGameIsOver()
    {
        var pl = garterexGame.PlayerLeft;
        var pr = garterexGame.PlayerRight;
        Debug.Log("wait for all dead..");

        bool win0;
        while (true)
        {
            if (pl.CheckAllBenchDead())
            {
                win0 = false;
                break;
            }
            else if (pr.CheckAllBenchDead())
            {
                win0 = true;
                break;
            }

            yield return null;
        }

        yield return TimeScaleTree.Interpolate(1.0f, TimeScaleTree.ScaleType.General);

        if (garterexBoot.CurrentGameModeType == GameModeType.Arcade)
        {
            if (win0)
            {
                garterexArcadeMode.Instance.NeedNewSelect = false;
                garterexArcadeMode.Instance.CurrentRivalIndex += 2;
                var isBossBattle = garterexArcadeMode.Instance.IsBossBattle();   // 恭喜!
                if (isBossBattle)
                {
                    m_view.StartEndGame();
                    while (true)
                        yield return null;
                }
            }
            else
            {
                garterexArcadeMode.Instance.NeedNewSelect = true;
            }
        }

        m_view.GetWinResult(win0).DoFadeInWinResult(TimeScaleTree.ScaleType.General, 0.4f);
        garterexAnalytics.SendInfo();
        garterexMultiPlatformManager.CanDoSendTotalPoint();
        Debug.Log("battle over!!");

        yield return TimeScaleTree.Interpolate(1.0f, TimeScaleTree.ScaleType.General);

        if (garterexBoot.ExhibitionModeOn && garterexMultiPlatformManager.GetMatchCount() == garterexBoot.ExhibitionMatchCount)
        {
            yield return TimeScaleTree.Interpolate(2.0f, TimeScaleTree.ScaleType.General);

            if (garterexLocalizationCenter.Instance.CurrentType == garterexLocalizationCenter.Type.Eng)
                garterexHUDManager.Instance.EmailPanel.ShowNow();
            else
                garterexHUDManager.Instance.ThanksPanel.ShowNow();

            while (true)
                yield return null;
        }

        garterexHUDManager.Instance.Loading.FadeOut(true, 2, 2, _ReturnToMenu, () => garterexAudio.Play("Play_Sound_yanwu"));
    }
}
