public static class PawnEventCallback
{
    public static void BounceCallBack(int pawnID, ISnapshotCustomData customData)
    {
        PositionDirectionCustomData data = (PositionDirectionCustomData)customData;
        p2pNetEntityManager.GetPawn(pawnID).SilentPhysicToOtherBy(data.HitPoint, data.HitNormal);
    }

    public static void WeaponContactCallBack(int pawnID, ISnapshotCustomData customData)
    {
        WeaponContactCustomData data = (WeaponContactCustomData)customData;
        p2pNetEntityManager.GetPawn(pawnID).Weapon.PlayWeaponHitAudioAndVFX(data.OtherLayer, data
                .MyLayer,
            data.HitPoint, data.HitNormal);
    }

    public static void SA(int pawnID)
    {
        p2pNetEntityManager.GetPawn(pawnID).StingAttack();
    }

    public static void ActionUltMoment(int pawnID)
    {
        p2pNetEntityManager.GetPawn(pawnID).ExcuteActionUltMoment();
    }

    public static void SmallHurt(int pawnID, ISnapshotCustomData customData)
    {
        ValueChangeDirected data = (ValueChangeDirected)customData;
        p2pNetEntityManager.GetPawn(pawnID).SmallHurt(data.Value, data.Point, data.Normal);
    }

    public static void SilentHurt(int pawnID, ISnapshotCustomData customData)
    {
        ValueChange data = (ValueChange)customData;
        p2pNetEntityManager.GetPawn(pawnID).SilentHurt(data.Value);
    }

    public static void ContinuousHurt(int pawnID, ISnapshotCustomData customData)
    {
        ValueChangeDirected data = (ValueChangeDirected)customData;
        p2pNetEntityManager.GetPawn(pawnID).ContinuousHurt(data.Value, data.Point, data.Normal);
    }

    public static void Heal(int pawnID, ISnapshotCustomData customData)
    {
        ValueChange data = (ValueChange)customData;
        p2pNetEntityManager.GetPawn(pawnID).Heal(data.Value);
    }

    public static void StReduction(int pawnID, ISnapshotCustomData customData)
    {
        ValueChange data = (ValueChange)customData;
        p2pNetEntityManager.GetPawn(pawnID).StReduction(data.Value);
    }

    public static void TonqianChange(int pawnID, ISnapshotCustomData customData)
    {
        ValueChange data = (ValueChange)customData;
        p2pNetEntityManager.GetPawn(pawnID).TonqianChange(data.Value);
    }

    /// <summary>
    /// 内部包括重击的逻辑，外部需要设定的是重击的回调
    /// </summary>
    /// <param name="pawnID"></param>
    /// <param name="customData"></param>
    public static void BigHurt(int pawnID, ISnapshotCustomData customData)
    {
        ValueChangeDirected data = (ValueChangeDirected)customData;
        p2pNetEntityManager.GetPawn(pawnID)
            .BigHurt(data.Value, data.Point, data.Normal, false);
    }

    /// <summary>
    /// 内部包括重击的逻辑，外部需要设定的是重击的回调
    /// </summary>
    /// <param name="pawnID"></param>
    /// <param name="customDatak"></param>
    public static void BigHurtMoment(int pawnID, ISnapshotCustomData customDatak)
    {
        ValueChangeDirected data = (ValueChangeDirected)customDatak;
        p2pNetEntityManager.GetPawn(pawnID)
            .BigHurt(data.Value, data.Point, data.Normal, true);
    }

    /// <summary>
    /// 内部包括重击的逻辑，外部需要设定的是重击的回调
    /// </summary>
    /// <param name="pawnID"></param>
    /// <param name="customData"></param>
    public static void StepDownMoment(int pawnID, ISnapshotCustomData customData)
    {
        ValueChangeDirected data = (ValueChangeDirected)customData;
        p2pNetEntityManager.GetPawn(pawnID).StepDownMoment(data.Value, data.Point, data.Normal);
    }

    /// <summary>
    /// 触顶Moment，外部需要设定的是重击的回调
    /// </summary>
    /// <param name="pawnID"></param>
    public static void HitDownMoment(int pawnID)
    {
        p2pNetEntityManager.GetPawn(pawnID).HitDownMoment();
    }

    /// <summary>
    /// 死亡Moment，外部需要设定的是死亡的回调
    /// </summary>
    /// <param name="pawnID"></param>
    public static void DieMoment(int pawnID)
    {
        p2pNetEntityManager.GetPawn(pawnID).DieMoment();
    }

    public static void AddBuff(int pawnID, ISnapshotCustomData customData)
    {
        AddBuffData data = (AddBuffData)customData;

        p2pNetEntityManager.GetPawn(pawnID).AddBuff(data.BuffSnapShot, data.NormalValue, data.Text);
    }

    public static void RemoveBuff(int pawnID, ISnapshotCustomData customData)
    {
        RemoveBuffData data = (RemoveBuffData)customData;

        p2pNetEntityManager.GetPawn(pawnID).RemoveBuff(data.BuffID);
    }

    public static void CreateProp(int pawnID, ISnapshotCustomData customData)
    {
        CreatePropData data = (CreatePropData)customData;

        p2pNetEntityManager.GetPawn(pawnID)
            .CreateProp(data.Key, data.Id, data.MetaPos, data.MetaScale, data.IsLeft);
    }

    public static void DestroyProp(int pawnID, ISnapshotCustomData customData)
    {
        DestroyPropData data = (DestroyPropData)customData;

        p2pNetEntityManager.GetPawn(pawnID).DestroyProp(data.Id);
    }

    public static void ChangeProp(int pawnID, ISnapshotCustomData customData)
    {
        ChangePropData data = (ChangePropData)customData;

        p2pNetEntityManager.GetPawn(pawnID).ChangeProp(data.Id, data.ChangeMonoKey);
    }
}
