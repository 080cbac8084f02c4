/*
 * Rolls the dice weapon to a number from 1 to 6 carried in the creation data, then launches that
 * many TongQian coin props, one every 0.3 seconds of General-scaled time. A coroutine on the pawn
 * paces the sequence and only raises flags. OnForwardOnce acts on those flags: it spawns a coin
 * when _spawnProp is set and ends the buff once _cancel is set. MP recovery is paused for the
 * buff's life. On destroy the dice head returns to Rotating, or to Crazy when the pawn is alive
 * and has QKYZ.
 */
using System.Collections;
using EvroVel.Tool;
using P2p;
using UnityEngine;

[ConflictSolutionAttribute(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_DiceGacha : garterexBuff
{
    public struct CreateDataStruct : ISnapshotCustomData
    {
        public int GachaNumber;

        public void ReadFrom(BytePacket bytePacket)
        {
            // Bounded to 1..6 when packed.
            GachaNumber = bytePacket.ReadInt(1, 6);
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteInt(GachaNumber, 1, 6);
        }
    }

    private CreateDataStruct _createData;

    private bool _cancel;

    private garterexDiceHead _diceHead;

    private garterexPawn _parentPawn;

    [System.NonSerialized]
    public float UpSpeed;

    private bool _spawnProp;

    protected override void OnAwakeBuff()
    {
        _parentPawn = (garterexPawn) Owner;
        _diceHead = _parentPawn.Weapon.GetComponentInChildren<garterexDiceHead>();
        _cancel = false;
        _parentPawn.NumericalComp.PauseMpRecovery = true;
    }

    protected override void OnGetCustomData(ISnapshotCustomData data)
    {
        _createData = (CreateDataStruct) data;
        // Uses _parentPawn, so AwakeBuff must have run before the creation data arrives.
        _parentPawn.StartCoroutine(DoRest());
    }

    protected override bool OnForwardOnce()
    {
        if (_cancel)
        {
            return true;
        }

        if (_spawnProp)
        {
            SpawnProp();
            _spawnProp = false;
        }

        return false;
    }

    protected override void OnDestroyBuff()
    {
        if (_parentPawn.IsBattleAlive && _parentPawn.HasBuff(BuffType.QKYZ))
        {
            _diceHead.CurrentState = garterexDiceHead.State.Crazy;
        }
        else
        {
            _diceHead.CurrentState = garterexDiceHead.State.Rotating;
        }

        _parentPawn.NumericalComp.PauseMpRecovery = false;
    }

    private IEnumerator DoRest()
    {
        a3EffectPool.Spawn("DiceGacha",
            _parentPawn.Weapon.WeaponRenderer.bounds.center, Quaternion.identity);

        // Numbers 1..6 select State values 0..5.
        _diceHead.CurrentState = (garterexDiceHead.State)(_createData.GachaNumber - 1);
        _diceHead.DoPerfectScale();

        yield return TimeScaleTree.WaitFor(0.3f, TimeScaleTree.ScaleType.General);

        for (int i = 0; i < _createData.GachaNumber; i++)
        {
            // Only a flag is set here; the coin is created in the next OnForwardOnce.
            _spawnProp = true;
            yield return TimeScaleTree.WaitFor(0.3f, TimeScaleTree.ScaleType.General);
        }

        {
            yield return TimeScaleTree.WaitFor(0.05f, TimeScaleTree.ScaleType.General);
        }

        _cancel = true;
    }

    [System.NonSerialized]
    public Vector2 NumberRange = new Vector2(0.9f, 1.2f);

    /// <summary>
    /// Starts outside -10..10, so the first roll is kept.
    /// </summary>
    private int _lastX = -1 - 10;

    private void SpawnProp()
    {
        garterexProp_TongQian.CreateDataStruct data = new garterexProp_TongQian.CreateDataStruct();
        float y = garterexGame.Instance.BattleView.GetTeamPack(_parentPawn.Team)
            .AssistSocket.position.y;

        int x = _parentPawn.RandomComp.Range(-10, 10);
        // Rerolls until x differs from the previous coin's x, so two coins in a row do not share a
        // column.
        while (_lastX == x)
        {
            x = _parentPawn.RandomComp.Range(-10, 10);
        }

        _lastX = x;

        Vector2 coinPos = new Vector2(x, y);

        // UpSpeed sets the launch speed straight up.
        Vector2 direction = Vector2.up * UpSpeed;

        data.LaunchVelocity = direction;
        _parentPawn.CreateProp(PropType.TongQian, coinPos, 0f, data);
    }
}
