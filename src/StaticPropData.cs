/// <summary>
/// Maps each PropType to an empty snapshot payload for three kinds of prop data: creation, sync and
/// change. Each method switches on the type and returns a default, all-zero instance of the
/// matching nested struct, boxed as ISnapshotCustomData, or null when that prop type has no payload
/// of that kind. Boxing makes a new object on every call, so callers never share an instance.
/// Several prop types share one struct: the three Arrow variants all use garterexProp_Arrow
/// structs, and the three Half variants use garterexProp_Half structs. The three switches are
/// independent, so a new PropType needs a case in each one, or it falls to the default branch.
/// </summary>
public static class StaticPropData
{
    /// <summary>
    /// Fourteen prop types get a CreateDataStruct, and the eleven cases after LuoBoSeed break with
    /// null, so a caller must treat null as "no creation payload" rather than as an error. For
    /// example, PropType.ArrowSmall yields default(garterexProp_Arrow.CreateDataStruct), while
    /// PropType.Lightning yields null here even though it has sync data.
    /// </summary>
    public static ISnapshotCustomData GetCreateData(PropType pType)
    {
        ISnapshotCustomData result = null;
        switch(pType)
        {
            case PropType.Arrow: result = default(garterexProp_Arrow.CreateDataStruct); break;
            case PropType.ArrowSmall: result = default(garterexProp_Arrow.CreateDataStruct); break;
            case PropType.ArrowLightning: result = default(garterexProp_Arrow.CreateDataStruct); break;
            case PropType.TongQian: result = default(garterexProp_TongQian.CreateDataStruct); break;
            case PropType.Fuzi: result = default(garterexProp_Fuzi.CreateDataStruct); break;
            case PropType.HalfWhite: result = default(garterexProp_Half.CreateDataStruct); break;
            case PropType.HalfBlack: result = default(garterexProp_Half.CreateDataStruct); break;
            case PropType.HalfAll: result = default(garterexProp_Half.CreateDataStruct); break;
            case PropType.LeiHouChildPawn: result = default(garterexProp_LeiHouChildPawn.CreateDataStruct); break;
            case PropType.DeadPart: result = default(garterexProp_DeadPart.CreateDataStruct); break;
            case PropType.SmallJian: result = default(garterexProp_Jian.CreateDataStruct); break;
            case PropType.BigJian: result = default(garterexProp_Jian.CreateDataStruct); break;
            case PropType.IceBlast: result = default(garterexProp_IceBlast.CreateDataStruct); break;
            case PropType.LuoBoSeed: result = default(garterexProp_LuoBoSeed.CreateDataStruct); break;
            case PropType.MinoBoom: break;
            case PropType.TongQianDart: break;
            case PropType.Lightning: break;
            case PropType.LightningChild: break;
            case PropType.LeiHouChildWeapon: break;
            case PropType.Flies: break;
            case PropType.FliesBig: break;
            case PropType.Ghost: break;
            case PropType.BackGhost: break;
            case PropType.LuoBoMine: break;
            case PropType.KickJiaoAdvance: break;
            // Only a PropType value without a case lands here, such as a new enum member or a cast
            // integer; it logs "impossible!" and the method still returns null instead of
            // throwing.
            default: UnityEngine.Debug.LogError("impossible!"); break;
        }
        return result;
    }

    /// <summary>
    /// Sync covers the most types of the three methods: every listed type except MinoBoom and
    /// KickJiaoAdvance returns a SyncDataStruct, including TongQianDart, Lightning and Ghost, which
    /// have no creation or change payload. Lightning and LightningChild share
    /// garterexProp_Lightning, and Flies and FliesBig share garterexProp_Flies.
    /// </summary>
    public static ISnapshotCustomData GetSyncData(PropType pType)
    {
        ISnapshotCustomData result = null;
        switch(pType)
        {
            case PropType.Arrow: result = default(garterexProp_Arrow.SyncDataStruct); break;
            case PropType.ArrowSmall: result = default(garterexProp_Arrow.SyncDataStruct); break;
            case PropType.ArrowLightning: result = default(garterexProp_Arrow.SyncDataStruct); break;
            case PropType.TongQian: result = default(garterexProp_TongQian.SyncDataStruct); break;
            case PropType.Fuzi: result = default(garterexProp_Fuzi.SyncDataStruct); break;
            case PropType.TongQianDart: result = default(garterexProp_TongQianDart.SyncDataStruct); break;
            case PropType.HalfWhite: result = default(garterexProp_Half.SyncDataStruct); break;
            case PropType.HalfBlack: result = default(garterexProp_Half.SyncDataStruct); break;
            case PropType.HalfAll: result = default(garterexProp_Half.SyncDataStruct); break;
            case PropType.Lightning: result = default(garterexProp_Lightning.SyncDataStruct); break;
            case PropType.LightningChild: result = default(garterexProp_Lightning.SyncDataStruct); break;
            case PropType.LeiHouChildPawn: result = default(garterexProp_LeiHouChildPawn.SyncDataStruct); break;
            case PropType.LeiHouChildWeapon: result = default(garterexProp_LeiHouChildWeapon.SyncDataStruct); break;
            case PropType.DeadPart: result = default(garterexProp_DeadPart.SyncDataStruct); break;
            case PropType.SmallJian: result = default(garterexProp_Jian.SyncDataStruct); break;
            case PropType.BigJian: result = default(garterexProp_Jian.SyncDataStruct); break;
            case PropType.Flies: result = default(garterexProp_Flies.SyncDataStruct); break;
            case PropType.FliesBig: result = default(garterexProp_Flies.SyncDataStruct); break;
            case PropType.IceBlast: result = default(garterexProp_IceBlast.SyncDataStruct); break;
            case PropType.Ghost: result = default(garterexProp_Ghost.SyncDataStruct); break;
            case PropType.BackGhost: result = default(garterexProp_BackGhost.SyncDataStruct); break;
            case PropType.LuoBoSeed: result = default(garterexProp_LuoBoSeed.SyncDataStruct); break;
            case PropType.LuoBoMine: result = default(garterexProp_LuoBoMine.SyncDataStruct); break;
            case PropType.MinoBoom: break;
            case PropType.KickJiaoAdvance: break;
            default: UnityEngine.Debug.LogError("impossible!"); break;
        }
        return result;
    }
    /// <summary>
    /// Only ten types return a ChangeDataStruct. TongQian, DeadPart, IceBlast and LuoBoSeed have
    /// creation and sync payloads but return null here, as do all types that lack a creation
    /// payload.
    /// </summary>
    public static ISnapshotCustomData GetChangeData(PropType pType)
    {
        ISnapshotCustomData result = null;
        switch(pType)
        {
            case PropType.Arrow: result = default(garterexProp_Arrow.ChangeDataStruct); break;
            case PropType.ArrowSmall: result = default(garterexProp_Arrow.ChangeDataStruct); break;
            case PropType.ArrowLightning: result = default(garterexProp_Arrow.ChangeDataStruct); break;
            case PropType.Fuzi: result = default(garterexProp_Fuzi.ChangeDataStruct); break;
            case PropType.HalfWhite: result = default(garterexProp_Half.ChangeDataStruct); break;
            case PropType.HalfBlack: result = default(garterexProp_Half.ChangeDataStruct); break;
            case PropType.HalfAll: result = default(garterexProp_Half.ChangeDataStruct); break;
            case PropType.LeiHouChildPawn: result = default(garterexProp_LeiHouChildPawn.ChangeDataStruct); break;
            case PropType.SmallJian: result = default(garterexProp_Jian.ChangeDataStruct); break;
            case PropType.BigJian: result = default(garterexProp_Jian.ChangeDataStruct); break;
            case PropType.TongQian: break;
            case PropType.MinoBoom: break;
            case PropType.TongQianDart: break;
            case PropType.Lightning: break;
            case PropType.LightningChild: break;
            case PropType.LeiHouChildWeapon: break;
            case PropType.DeadPart: break;
            case PropType.Flies: break;
            case PropType.FliesBig: break;
            case PropType.IceBlast: break;
            case PropType.Ghost: break;
            case PropType.BackGhost: break;
            case PropType.LuoBoSeed: break;
            case PropType.LuoBoMine: break;
            case PropType.KickJiaoAdvance: break;
            default: UnityEngine.Debug.LogError("impossible!"); break;
        }
        return result;
    }
}
