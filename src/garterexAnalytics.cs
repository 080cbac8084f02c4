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
        
        garterexPawn pawn1 = p2pNetEntityManager.GetLeftFirstPawn();
        garterexPawn pawn2 = p2pNetEntityManager.GetLeftSecondPawn();
        garterexPawn pawn3 = p2pNetEntityManager.GetRightFirstPawn();
        garterexPawn pawn4 = p2pNetEntityManager.GetRightSecondPawn();
        ReportPawn(pawn1);
        ReportPawn(pawn2);
        ReportPawn(pawn3);
        ReportPawn(pawn4);
    }

    private static void ReportPawn(garterexPawn pawn)
    {
        if(!pawn.IsBattleAlive && !pawn.IsBattleDead)
            return;
        Dictionary<garterexPawn, garterexPawnComponent_Analytics.DataWrapper> dic = pawn.AnalyticsComp.DataDic;
        string pawnName = pawn.GetPawnName();
        foreach(var item in dic)
        {
            garterexPawn other = item.Key;
            if(pawn.Id == other.Id)
                continue;
            
            float finalFactor = (float) item.Value.ReceiveDamage / 10000f;
            int hpScore = (int) (finalFactor * 100);
            float finalFactor2 = (float) item.Value.MakeDamage / 10000f;
            int hpScore2 = (int) (finalFactor2 * 100);
            hpScore = Mathf.Clamp(hpScore, 0, 200);
            hpScore2 = Mathf.Clamp(hpScore2, 0, 100);
            int hpDelta = hpScore - hpScore2;
            GameAnalytics.NewDesignEvent("pawnPoint:" + pawnName, hpDelta);
            Debug.Log($"pawn analytics event:\n {pawnName} : {hpDelta}p\n" + $"{hpScore} - {hpScore2}");
        }
    }

    public static void ReportSessionLength(int roundIndex, int combatTimeSec)
    {
        string sessionCase;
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
