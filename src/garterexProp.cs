/*
 * Base class for networked props. Init stores the instance id, type id, creation data and owning
 * pawn, then calls the subclass's Setup, so Setup can rely on all of them. Subclasses step in
 * GeneralForwardOnce, report completion from GeneralAfterSimulate, and save and restore their
 * state through GetSyncData and Rewind. TriggerChange hands change data to the owner's prop
 * component, and subclasses handle such data in GetChange.
 */
using UnityEngine;

public abstract class garterexProp : MonoBehaviour
{
    protected garterexPawn Owner;
    private int _propInstanceId;
    public int PropInstanceId { get { return _propInstanceId; } }
    public int PropTypeId { get; set; }
    private ISnapshotCustomData _createData;
    protected ISnapshotCustomData CreateData { get { return _createData; } }

    public void Init(int propInstanceId, int propTypeId, ISnapshotCustomData createData, garterexPawn owner)
    {
        _propInstanceId = propInstanceId;
        PropTypeId = propTypeId;
        _createData = createData;
        Owner = owner;
        Setup();
    }

    protected abstract void Setup();

    public abstract void GeneralForwardOnce();
    public virtual void MomentForwardOnce()
    {
        
    }

    public garterexPawn GetOwner()
    {
        return Owner;
    }

    public abstract void Destroy();
    public abstract ISnapshotCustomData GetSyncData();
    public virtual void GetChange(ISnapshotCustomData cd)
    {
        
    }
    public abstract void Rewind(ISnapshotCustomData customData);

    public abstract bool GeneralAfterSimulate();

    protected void TriggerChange(ISnapshotCustomData cd)
    {
        Owner.PropComp.RequestChangeProp(this._propInstanceId, PropTypeId, cd);
    } 
}
