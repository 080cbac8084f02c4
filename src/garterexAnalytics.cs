/*
 * Sends GameAnalytics design events: per-pawn damage scores in versus and online-server modes, and
 * session length bucketed by round count. GameAnalytics is initialized in Start of the scene
 * object.
 */
using GameAnalyticsSDK;
using UnityEngine;
using System.Collections.Generic;

public class garterexAnalytics : MonoBehaviour
{
    private static garterexAnalytics mInstance;
    
    private void Awake()
    {
        mInstance = this;
    }

    private void Start()
    {
        GameAnalytics.Initialize();
    }

    public static void ReportPawnPoints()
    {
        if(garterexBoot.CurrentGameModeType != GameModeType.VersusFree && 
           garterexBoot.CurrentGameModeType != GameModeType.VersusBanPick &&
           garterexBoot.CurrentGameModeType != GameModeType.OnlineServer)
            return;
        
        ReportPawn(p2pNetEntityManager.GetLeftFirstPawn());
        ReportPawn(p2pNetEntityManager.GetLeftSecondPawn());
        ReportPawn(p2pNetEntityManager.GetRightFirstPawn());
        ReportPawn(p2pNetEntityManager.GetRightSecondPawn());
    }

    private static void ReportPawn(garterexPawn pawn)
    {
        if(!pawn.IsBattleAlive && !pawn.IsBattleDead)
            return;
        Dictionary<garterexPawn, garterexPawnComponent_Analytics.DataWrapper> damageByPawn = pawn.AnalyticsComp.DataDic;
        string pawnName = pawn.GetPawnName();
        foreach(var item in damageByPawn)
        {
            garterexPawn other = item.Key;
            if(pawn.Id == other.Id)
                continue;
            
            // One event is sent per other pawn in the damage table, skipping the pawn itself by
            // Id. Damage is divided by 100 and clamped: received 15000 becomes 150 within 0–200,
            // dealt 8000 becomes 80 within 0–100, so the event value is 150 - 80 = 70.
            float receivedFactor = item.Value.ReceiveDamage / 10000f;
            int receivedScore = (int) (receivedFactor * 100);
            float dealtFactor = item.Value.MakeDamage / 10000f;
            int dealtScore = (int) (dealtFactor * 100);
            receivedScore = Mathf.Clamp(receivedScore, 0, 200);
            dealtScore = Mathf.Clamp(dealtScore, 0, 100);
            int hpDelta = receivedScore - dealtScore;
            GameAnalytics.NewDesignEvent("pawnPoint:" + pawnName, hpDelta);
            Debug.Log($"pawn analytics event:\n {pawnName} : {hpDelta}p\n" + $"{receivedScore} - {dealtScore}");
        }
    }

    public static void ReportSessionLength(int roundIndex, int combatTimeSec)
    {
        string sessionCase;
        // Upper bounds are inclusive, so round 1 or less is 0-1, round 5 is 1-5 and round 11 is
        // 10-x; the combat seconds become the event value.
        if(roundIndex <= 1)
            sessionCase = "0-1_battle";
        else if(roundIndex <= 5)
            sessionCase = "1-5_battle";
        else if(roundIndex <= 10)
            sessionCase = "5-10_battle";
        else
            sessionCase = "10-x_battle";
        GameAnalytics.NewDesignEvent("sessionLength:" + sessionCase, combatTimeSec);
    }
}
