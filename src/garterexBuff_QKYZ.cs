/*
 * Dice-head frenzy. Awake puts the weapon's dice head in its Crazy state with fire shown, and
 * destroy sets it back to Rotating without fire. While the pawn holds TongQian, each throw spends
 * one and fires a TongQianDart prop from the weapon collider's centre along the weapon's local X.
 */
using UnityEngine;

// 快快有钱
[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_QKYZ : garterexBuff {
    [System.NonSerialized]
    public int DropIntervalFrames = 20;
    private int m_DropCounter;

    private garterexDiceHead m_DiceHead;
    private garterexPawn m_Pawn;

    protected override void OnAwakeBuff() {
        this.m_Pawn = (garterexPawn)(this.Owner);
        this.m_DiceHead = this.m_Pawn.Weapon.GetComponentInChildren<garterexDiceHead>();
        this.m_DiceHead.CurrentState = garterexDiceHead.State.Crazy;
        this.m_DiceHead.ShowFire = true;
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
    }

    protected override bool OnForwardOnce() {
        // The counter starts at 0, so the first frame with coins throws at once, and after that a
        // throw comes every 20 frames. With no coins the counter is reset to 40, so when coins
        // return the first throw comes on the 41st frame.
        if (this.m_Pawn.CurrentTongQian > 0) {
            // 如果有铜钱
            if (this.m_DropCounter == 0) {
                this.m_DropCounter = this.DropIntervalFrames;

                // 扣除铜钱
                this.m_Pawn.GetChange(ChangeType.TongQianChange, -1, Vector2.zero, Vector2.zero);

                // 生成投掷物
                this.ThrowDart();
            }
            this.m_DropCounter--;
        } else {
            this.m_DropCounter = this.DropIntervalFrames * 2;
        }
        return false;
    }

    protected override void OnDestroyBuff() {
        this.m_DiceHead.CurrentState = garterexDiceHead.State.Rotating;
        this.m_DiceHead.ShowFire = false;
    }

    private void ThrowDart() {
        Vector3 shootPos = this.m_Pawn.Weapon.WeaponCollider.bounds.center;
        Quaternion shootRot = EvroVel.Tool.Utility.getQuatByVector2((Vector2)this.m_Pawn.Weapon.transform.right);
        this.m_Pawn.CreateProp(PropType.TongQianDart, shootPos, shootRot.eulerAngles.z, null);
    }
}
