/*
 * Tallies the damage one pawn deals to, and takes from, each other pawn, keyed by that other pawn,
 * alongside counters that HackAwake zeroes. MakeDamage and ReceiveDamage share one DataWrapper per
 * key and create it on first use, so both totals for an opponent live in one entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class garterexPawnComponent_Analytics : MonoBehaviour
{
    public class DataWrapper
    {
        public int MakeDamage;
        public int ReceiveDamage;
    }

    /// <summary>
    /// HackAwake leaves this dictionary untouched, so its totals survive a re-awake. A first
    /// MakeDamage of 50 against pawn X creates X's entry with MakeDamage 50 and ReceiveDamage 0.
    /// </summary>
    private readonly Dictionary<garterexPawn, DataWrapper> _dataDic = new Dictionary<garterexPawn, DataWrapper>();
    public Dictionary<garterexPawn, DataWrapper> DataDic => _dataDic;

    public int Sa;
    public bool Ult;
    public int GetHitDown;
    public int GetStepDown;
    public int GetBigHurt;
    public int SendBigHurt;
    
    private garterexPawn _pawn;
    public void HackAwake(garterexPawn pawn)
    {
        _pawn = pawn;
        Sa = 0;
        Ult = false;
        GetHitDown = 0;
        GetStepDown = 0;
        GetBigHurt = 0;
        SendBigHurt = 0;
    }
    public void MakeDamage(garterexPawn pawn, int damage)
    {
        if (!_dataDic.TryGetValue(pawn, out var wrapper))
        {
            wrapper = new DataWrapper();
            _dataDic.Add(pawn, wrapper);
        }

        wrapper.MakeDamage += damage;
    }

    public void ReceiveDamage(garterexPawn pawn, int damage)
    {
        if (!_dataDic.TryGetValue(pawn, out var wrapper))
        {
            wrapper = new DataWrapper();
            _dataDic.Add(pawn, wrapper);
        }

        wrapper.ReceiveDamage += damage;
    }
}
