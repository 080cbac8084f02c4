/*
 * Holds the battle HUD references for each side and plays the end-of-battle presentation. Each
 * side's widgets are grouped in a serializable BattleViewPack. Callers choose a pack either by
 * team or by whether it belongs to P1, and P1 maps to the left pack. FinishBattle raises the
 * ArcadeEnd object into place. When that tween completes, it plays the victory sound and hands
 * both sides' bars over to physics.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class garterexGame_BattleView : MonoBehaviour
{
    public BattleViewPack LeftBattleViewPack;
    public BattleViewPack RightBattleViewPack;
    
    public Transform ArcadeEnd;
    
    //==============================

    public BattleViewPack GetTeamPack(garterexPlayer.TeamType teamType)
    {
        switch (teamType)
        {
            case garterexPlayer.TeamType.Left:
                return LeftBattleViewPack;
            case garterexPlayer.TeamType.Right:
            // Right and any team value other than Left both return the right pack.
            default:
                return RightBattleViewPack;
        }
    }

    public BattleViewPack GetPackByIsP1(bool isP1)
    {
        if (isP1)
            return LeftBattleViewPack;
        return RightBattleViewPack;
    }

    public void ShowWorldHud(bool ifShow)
    {
        LeftBattleViewPack.Follow.gameObject.SetActive(ifShow);
        RightBattleViewPack.Follow.gameObject.SetActive(ifShow);
    }
    
    public void FinishBattle()
    {
        ArcadeEnd.gameObject.SetActive(true);
        // The object starts ten units below the world origin, so the three-second linear tween to
        // local Y zero reads as a rise. This start position is set in world space, while the tween
        // target is in local space.
        ArcadeEnd.transform.position = Vector3.up * -10f;
        TimeScaleDOTween.DOLocalMoveY(TimeScaleTree.ScaleType.General, ArcadeEnd, 0f, 3f).SetEase(Ease.Linear).OnComplete(() =>
        {
            garterexAudio.PlayOnCamera("Play_Sound_Victory");
            // Both sides' bars are released only after the rise finishes and the sound plays.
            LeftBattleViewPack.SetBarsFree();
            RightBattleViewPack.SetBarsFree();
        });
    }
    
    //==============================
    
    [Serializable]
    public class BattleViewPack
    {
        public Transform UpperHudGroup;
        
        public garterexSpriteBar HpBar;
        public garterexSpriteBar ShieldBar;
        
        public garterexMpBar MpBarFollow;
        public garterexUltBuffStateBar UltBuffStateBarFollow;
                
        public garterexBattleIcon Icon;
        public garterexUltBar UltBar;
        
        public Transform SpawnSocket;
        public Transform AssistSocket;
        public Transform[] WaitingPosSocket;
        
        public garterexSpriteBar StBar;
        public garterexTongQianBar TongQianBar;
        
        public Transform Follow;
        
        public Transform WinResult;

        /// <summary>
        /// Reveals WinResult. Every SpriteRenderer under it fades in from zero alpha over 0.15.
        /// Each one also rises over the given duration, starting 0.2 below its current local Y, and
        /// these tweens run on the given time scale.
        /// </summary>
        public void GameOver(TimeScaleTree.ScaleType scaleType, float duration)
        {
            garterexAudio.PlayOnCamera("Play_Sound_Victory");
            
            WinResult.gameObject.SetActive(true);
            var comps = WinResult.GetComponentsInChildren<SpriteRenderer>();
            foreach (var comp in comps)
            {
                TimeScaleDOTween.DOFade(scaleType, comp, 0f, 0.15f).From();

                var tr = comp.transform;
                TimeScaleDOTween.DOLocalMoveY(scaleType, tr, tr.localPosition.y - 0.2f, duration).From()
                    .SetEase(Ease.Linear);
            }
        }
        
        /// <summary>
        /// Clears isKinematic on the HP bar body, the ST bar body and every Rigidbody2D under the
        /// icon, so physics moves them from then on.
        /// </summary>
        public void SetBarsFree()
        {
            HpBar.Rigidbody.isKinematic = false;
            StBar.Rigidbody.isKinematic = false;
            
            var iconRigs = Icon.GetComponentsInChildren<Rigidbody2D>();
            foreach (var rig in iconRigs)
            {
                rig.isKinematic = false;
            }
        }
    }
}
