/*
 * Holds at most one active buff per integer type id and drives those buffs each step. AddBuff
 * creates a buff by reflection from the class registered for its type; on a repeat it settles the
 * clash by the type's conflict rule. OnMomentForwardFrame ticks every buff and returns the ids
 * whose ForwardOnce reported true, leaving removal to a caller via RemoveBuff, since the
 * dictionary cannot change while it is being enumerated. Rewind only restores data into buffs that
 * already exist.
 */
using System;
using System.Collections.Generic;
using P2p;
using UnityEngine;

public class garterexPawnComponent_Buff : MonoBehaviour
{
    private Dictionary<int, garterexBuff> _buffDic = new Dictionary<int, garterexBuff>();
    public Dictionary<int, garterexBuff> BuffDic => _buffDic;

    private IGetChangeAndBuff _pawn;
    public void HackAwake(IGetChangeAndBuff pawn)
    {
        _pawn = pawn;
    }

    public void Setup()
    {
    }

    /// <summary>
    /// Reused across steps: OnMomentForwardFrame returns this same instance, so its contents are
    /// cleared on the next call.
    /// </summary>
    private readonly List<int> _toBeRemoved = new List<int>();
    public List<int> OnMomentForwardFrame()
    {
        _toBeRemoved.Clear();
        foreach (var kv in _buffDic)
        {
            if (kv.Value.ForwardOnce())
            {
                _toBeRemoved.Add(kv.Key);
            }
        }

        return _toBeRemoved;
    }

    public void OnMomentForwardOnce()
    {
        foreach (var kv in _buffDic)
        {
            kv.Value.OnMomentForwardOnce();
        }
    }

    public void AddBuff(int type, int lifeFrame, ISnapshotCustomData data)
    {
        _buffDic.TryGetValue(type, out var existingBuff);
        if (existingBuff == null)
        {
            // The new buff is added to the dictionary before AwakeBuff runs, so it is already
            // registered under its id when awakened; its custom data is applied last.
            var newBuff = Activator.CreateInstance(StaticBuffData.GetBuffClassType((BuffType)type)) as garterexBuff;
            newBuff.BuffTypeId = type;
            _buffDic.Add(type, newBuff);
            newBuff.SetLifeFrame(lifeFrame);
            newBuff.AwakeBuff(_pawn);
            newBuff.SetCustomData(data);
        }
        else
        {
            var solution = StaticBuffData.GetConflictSolution((BuffType)type);
            switch (solution)
            {
                // Keeps the existing instance and its state and only resets its life and data;
                // AwakeBuff is not run again.
                case garterexBuff.ConflictSolution.ReplaceExist:
                    existingBuff.SetLifeFrame(lifeFrame);
                    existingBuff.SetCustomData(data);
                    break;
                case garterexBuff.ConflictSolution.DiscardSelf:
                    break;
                default:
                    // Any conflict rule other than these two throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public void RemoveBuff(int type)
    {
        if (_buffDic.TryGetValue(type, out var buff))
        {
            buff.DestroyBuff();
            _buffDic.Remove(type);
        }
        else
        {
            Debug.LogError("要移除一个 buff， 但是找不到 : " + type);
        }
    }

    public void TerminateAllBuff()
    {
        foreach (var kv in _buffDic)
        {
            kv.Value.DestroyBuff();
        }
        
        // The clear comes after the loop because removing entries inside a foreach over the
        // dictionary would throw.
        _buffDic.Clear();
    }

    public garterexBuff QueryByType(BuffType type)
    {
        var id = (int)type;
        if (_buffDic.TryGetValue(id, out var buff))
        {
            return buff;
        }
        else
        {
            return null;
        }
    }

    public void OnMomentForward()
    {

    }

    public void OnPropCreated(garterexProp prop)
    {
        foreach (var kv in _buffDic)
        {
            kv.Value.OnPropCreated(prop);
        }
    }

    public void Rewind(PawnBuffListSnapshot snapshot)
    {
        foreach (var buffSnapshot in snapshot.BuffList)
        {
            if (_buffDic.TryGetValue(buffSnapshot.Type, out var buff))
            {
                buff.Rewind(buffSnapshot.Data);
            }
            else
            {
                Debug.Log("找不到这个 type id 的 type " + (BuffType)buffSnapshot.Type);
            }
        }
    }

    private void OnDrawGizmos()
    {
        foreach (var kv in _buffDic)
        {
            kv.Value.DrawGizmos();
        }
    }
}
