/*
 * Charges a bow while the owner holds the action, then fires when the buff is destroyed. Each step
 * raises the bow's Ratio01 by 1/60, up to 1, so a full draw takes 60 steps. Releasing the action
 * or being knocked down ends the buff. On destroy the draw amount sets the arrow speed, and if a
 * BowAdvance buff is present a five-arrow fan is fired instead of one arrow. Ratio01 is saved and
 * restored through GetSyncData and Rewind.
 */
using P2p;
using UnityEngine;

[ConflictSolutionAttribute(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_Bow : garterexBuff
{
    /// <summary>
    /// Arrow speed at full draw; _minFastness is the speed at zero draw.
    /// </summary>
    private const float _maxFastness = 30f;

    private const float _minFastness = 10f;

    /// <summary>
    /// Added once per step. The clamp below keeps longer holds at 1.
    /// </summary>
    private const float _frameToSeconds = 1f / 60f;

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public float Ratio01;

        public void ReadFrom(BytePacket bytePacket)
        {
            Ratio01 = bytePacket.ReadFloat();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.Write(Ratio01);
        }
    }

    private garterexBow _ftgBow;

    private garterexPawn _parentPawn;

    protected override void OnAwakeBuff()
    {
        _parentPawn = (garterexPawn) Owner;
        _ftgBow = _parentPawn.Weapon.GetComponentInChildren<garterexBow>();
        _ftgBow.Ratio01 = 0f;
        // The charge sound variant depends on BowAdvance. OnDestroyBuff checks the same buff to
        // stop the matching sound.
        if (_parentPawn.HasBuff(BuffType.BowAdvance))
        {
            garterexAudio.Play(
                "Play_HuangLaoBing_XuLi2", _parentPawn.gameObject);
        }
        else
        {
            garterexAudio.Play(
                "Play_HuangLaoBing_XuLi1", _parentPawn.gameObject);
        }
    }

    protected override void OnGetCustomData(ISnapshotCustomData data)
    {
    }

    protected override bool OnForwardOnce()
    {
        _ftgBow.Ratio01 += _frameToSeconds;
        _ftgBow.Ratio01 = Mathf.Clamp01(_ftgBow.Ratio01);
        if (!_parentPawn.UsingAction0Stay || _parentPawn.CurrentStState == garterexPawn.StState.Down
        )
        {
            return true;
        }

        return false;
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            Ratio01 = _ftgBow.Ratio01
        };
    }

    public override void Rewind(ISnapshotCustomData syncData)
    {
        SyncDataStruct data = (SyncDataStruct) syncData;
        _ftgBow.Ratio01 = data.Ratio01;
    }

    protected override void OnDestroyBuff()
    {
        // Speed scales with the draw: Ratio01 0.5 gives 20, and full draw gives 30.
        float fastness = Mathf.Lerp(_minFastness, _maxFastness, _ftgBow.Ratio01);

        if (_parentPawn.HasBuff(BuffType.BowAdvance))
        {
            garterexAudio.Stop(
                "Play_HuangLaoBing_XuLi2", _parentPawn.gameObject, false);
        }
        else
        {
            garterexAudio.Stop(
                "Play_HuangLaoBing_XuLi1", _parentPawn.gameObject, false);
        }

        // The fan spans -20 to 20 degrees in 10-degree steps. Only the middle shot is a full
        // Arrow; the other four are ArrowSmall.
        if (_parentPawn.HasBuff(BuffType.BowAdvance))
        {
            SpawnArrow(-20f, fastness, true, _ftgBow.Ratio01);
            SpawnArrow(-10f, fastness, true, _ftgBow.Ratio01);
            SpawnArrow(0, fastness, false, _ftgBow.Ratio01);
            SpawnArrow(10f, fastness, true, _ftgBow.Ratio01);
            SpawnArrow(20f, fastness, true, _ftgBow.Ratio01);
        }
        else
        {
            SpawnArrow(0, fastness, false, _ftgBow.Ratio01);
        }

        // Reset so the bow shows no draw after firing.
        _ftgBow.Ratio01 = 0f;
    }

    private void SpawnArrow(float degree, float fastness, bool isDoArrow, float ratio01)
    {
        var weapon = _parentPawn.Weapon;
        Vector3 axis = weapon.transform.forward;
        // Rotates the weapon's right vector about its forward axis. Degree 0 fires straight along
        // the weapon, and 10 tilts the shot by 10 degrees.
        Vector3 arrowDir = Quaternion.AngleAxis(degree, axis) * weapon.transform.right;
        // The same rotation is applied to the weapon's orientation, so the prop is created facing
        // along its tilted direction.
        Quaternion rightQ = Quaternion.AngleAxis(degree, axis) * weapon.transform.rotation;
        Vector3 arrowVelocity = arrowDir * fastness;
        garterexProp_Arrow.CreateDataStruct data = new garterexProp_Arrow.CreateDataStruct
        {
            _Ratio01 = ratio01,
            _Velocity = arrowVelocity
        };

        var propType = isDoArrow ? PropType.ArrowSmall : PropType.Arrow;

        _parentPawn.CreateProp(
            propType,
            weapon.HeadSocket.position,
            rightQ.eulerAngles.z,
            data);
    }
}
