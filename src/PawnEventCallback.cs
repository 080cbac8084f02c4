/*
 * Applies replayed pawn events to the pawn that p2pNetEntityManager finds by canonical index. Each
 * callback casts the untyped custom data to the one concrete payload its event carries, so a
 * payload of another type makes the cast throw. It then forwards the payload fields to the
 * matching pawn method. garterexWorldEventLogic calls these from its ordinary and moment switches;
 * callbacks without a customData parameter belong to events that carry no payload.
 */
using P2p;

public static class PawnEventCallback
{
    public static void BounceCallBack(int pawnID, ISnapshotCustomData customData)
    {
        PositionDirectionCustomData data = (PositionDirectionCustomData)customData;
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).PlayGroundHit(data.Position, data.Velocity);
    }

    public static void WeaponContactCallBack(int pawnID, ISnapshotCustomData customData)
    {
        WeaponContactCustomData data = (WeaponContactCustomData)customData;
        // pawnId and weaponType hold the two collider layers that garterexWeapon stores when it
        // sends WeaponContact, so they arrive here as PlayWeaponHitAudioAndVFX's otherLayer and
        // myLayer rather than as a pawn and a weapon type.
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).Weapon.PlayWeaponHitAudioAndVFX(data.pawnId, data
                .weaponType,
            data.Position, data.Velocity);
    }

    /// <summary>
    /// The regular action maps to skill slot 0 and ActionUltMoment to slot 1; neither carries a
    /// payload.
    /// </summary>
    public static void SA(int pawnID)
    {
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).ActivateSkill0();
    }

    public static void ActionUltMoment(int pawnID)
    {
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).ActivateSkill1();
    }

    public static void SmallHurt(int pawnID, ISnapshotCustomData customData)
    {
        // Hurt amount plus hit point and direction. SmallHurt, ContinuousHurt, BigHurt and the
        // directed moments use this payload, while SilentHurt, Heal, StReduction and
        // TongQianChange use the value-only ValueChange.
        ValueChangeDirected data = (ValueChangeDirected)customData;
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).GetSmallHurt(data.Value, data.Position, data.Velocity);
    }

    public static void SilentHurt(int pawnID, ISnapshotCustomData customData)
    {
        ValueChange data = (ValueChange)customData;
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).GetSilentHurt(data.Value);
    }

    public static void ContinuousHurt(int pawnID, ISnapshotCustomData customData)
    {
        ValueChangeDirected data = (ValueChangeDirected)customData;
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).GetContinuousHurt(data.Value, data.Position, data.Velocity);
    }

    public static void Heal(int pawnID, ISnapshotCustomData customData)
    {
        ValueChange data = (ValueChange)customData;
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).GetHeal(data.Value);
    }

    public static void StReduction(int pawnID, ISnapshotCustomData customData)
    {
        ValueChange data = (ValueChange)customData;
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).ReduceSt(data.Value);
    }

    public static void TongQianChange(int pawnID, ISnapshotCustomData customData)
    {
        ValueChange data = (ValueChange)customData;
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).ChangeTongQian(data.Value);
    }

    /// <summary>
    /// 内部包括重击的逻辑，外部需要设定的是重击的回调
    /// </summary>
    /// <param name="pawnID"></param>
    /// <param name="customData"></param>
    public static void BigHurt(int pawnID, ISnapshotCustomData customData)
    {
        ValueChangeDirected data = (ValueChangeDirected)customData;
        // Identical to BigHurtMoment except for the last argument, false here and true there; that
        // flag is the only difference between the ordinary event and the moment.
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID)
            .GetBigHurt(data.Value, data.Position, data.Velocity, false);
    }

    /// <summary>
    /// 内部包括重击的逻辑，外部需要设定的是重击的回调
    /// </summary>
    /// <param name="pawnID"></param>
    /// <param name="customData"></param>
    public static void BigHurtMoment(int pawnID, ISnapshotCustomData customData)
    {
        ValueChangeDirected data = (ValueChangeDirected)customData;
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID)
            .GetBigHurt(data.Value, data.Position, data.Velocity, true);
    }

    /// <summary>
    /// 内部包括重击的逻辑，外部需要设定的是重击的回调
    /// </summary>
    /// <param name="pawnID"></param>
    /// <param name="customData"></param>
    public static void StepDownMoment(int pawnID, ISnapshotCustomData customData)
    {
        ValueChangeDirected data = (ValueChangeDirected)customData;
        // Uses the same directed payload as the hurt callbacks but routes it to GetStepDown.
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).GetStepDown(data.Value, data.Position, data.Velocity);
    }

    /// <summary>
    /// 触顶Moment，外部需要设定的是重击的回调
    /// </summary>
    /// <param name="pawnID"></param>
    public static void HitDownMoment(int pawnID)
    {
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).GetHitDown();
    }

    /// <summary>
    /// 死亡Moment，外部需要设定的是死亡的回调
    /// </summary>
    /// <param name="pawnID"></param>
    public static void DieMoment(int pawnID)
    {
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).Die();
    }

    public static void AddBuff(int pawnID, ISnapshotCustomData customData)
    {
        AddBuffData data = (AddBuffData)customData;

        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).ApplyAddBuff(data.type, data.SourceInstanceID, data.syncData);
    }

    public static void RemoveBuff(int pawnID, ISnapshotCustomData customData)
    {
        RemoveBuffData data = (RemoveBuffData)customData;

        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).ApplyRemoveBuff(data.type);
    }

    public static void CreateProp(int pawnID, ISnapshotCustomData customData)
    {
        CreatePropData data = (CreatePropData)customData;

        // Prop events go through the pawn given by pawnID. CreateProp passes type, id, position,
        // height and sync data, while DestroyProp and ChangeProp address an existing prop by id.
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID)
            .ApplyCreateProp(data.type, data.propId, data.pos, data.height, data.syncData);
    }

    public static void DestroyProp(int pawnID, ISnapshotCustomData customData)
    {
        DestroyPropData data = (DestroyPropData)customData;

        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).ApplyDestroyProp(data.id);
    }

    public static void ChangeProp(int pawnID, ISnapshotCustomData customData)
    {
        ChangePropData data = (ChangePropData)customData;

        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnID).ApplyPropEvent(data.propId, data.syncData);
    }
}
