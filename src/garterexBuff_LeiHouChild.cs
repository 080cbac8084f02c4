/*
 * Delayed child drop. Once more than one second of general time has passed since awake, it creates
 * a LeiHouChildPawn prop and a LeiHouChildWeapon prop at the team's assist socket, and it does
 * this only once. OnPropCreated keeps each prop as it arrives. When both exist, it gives the child
 * pawn its weapon and joints the weapon to the child's hands. The first forward step that finds
 * this link made ends the buff.
 */
using UnityEngine;
// 雷候
[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_LeiHouChild : garterexBuff {
    [System.NonSerialized]
    public float BalanceWeightMagnitude = 6.66f;

    private const float SelfKeepTimeInSecond = 1;
    private float m_StartTime;

    private bool m_NextStep;

    private bool m_HasGet;
    private garterexPawn m_Pawn;

    private garterexProp_LeiHouChildPawn m_LeiHouChildPawn;
    private garterexProp_LeiHouChildWeapon m_LeiHouChildWeapon;

    #region garterexBuff Override Methods

    protected override void OnAwakeBuff() {
        this.m_Pawn = (garterexPawn)(this.Owner);
        this.m_StartTime = TimeScaleTree.GeneralTimeSinceLoad;
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
        // do nothing
    }

    protected override bool OnForwardOnce() {
        if (!this.m_NextStep && TimeScaleTree.GeneralTimeSinceLoad - this.m_StartTime > SelfKeepTimeInSecond) {
            this.DropChild();
            this.m_NextStep = true;
        }

        if (this.m_HasGet) {
            return true;
        }

        return false;
    }

    protected override void OnDestroyBuff() {
    }

    private void DropChild() {
        Vector2 weaponPos = garterexGame.Instance.BattleView.GetTeamPack(this.Owner.Team).AssistSocket.position;
        Vector2 velocity = (this.m_Pawn.LeftOrRight ? Vector2.right : Vector2.left) * (1f + this.BalanceWeightMagnitude);
        var childPawnData = new garterexProp_LeiHouChildPawn.CreateDataStruct { Velocity = velocity };
        this.m_Pawn.CreateProp(PropType.LeiHouChildPawn, weaponPos, 0f, childPawnData);
        this.m_Pawn.CreateProp(PropType.LeiHouChildWeapon, weaponPos, 0f, null);
    }

    public override void OnPropCreated(garterexProp a) {
        if (a.PropTypeId == (int)PropType.LeiHouChildPawn) {
            this.m_LeiHouChildPawn = (garterexProp_LeiHouChildPawn)a;
        }
        if (a.PropTypeId == (int)PropType.LeiHouChildWeapon) {
            this.m_LeiHouChildWeapon = (garterexProp_LeiHouChildWeapon)a;
        }

        // Unity's object truthiness: linking waits until both props have been received, in either
        // order.
        if (this.m_LeiHouChildPawn && this.m_LeiHouChildWeapon) {
            this.m_LeiHouChildPawn.Weapon = this.m_LeiHouChildWeapon;
            this.m_LeiHouChildWeapon.Joint.connectedBody = this.m_LeiHouChildPawn.Rigidbody;
            this.m_LeiHouChildWeapon.Joint.connectedAnchor = new Vector2(this.m_LeiHouChildPawn.Hands.localPosition.x, this.m_LeiHouChildPawn.Hands.localPosition.y);
            this.m_HasGet = true;
        }
    }
    #endregion
}
