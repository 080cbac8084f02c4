/*
 * Ring of sword props that circles a pawn. Awake builds a helper root with six child transforms
 * spaced at 60 degree steps. Each forward step moves the root to the pawn, scales it toward the
 * current radius and spins it. Every 91 forward steps it fires a SmallJian prop into the first
 * free slot, and OnPropCreated fills that slot once the prop exists. SwitchRadius toggles the big
 * mode that MoveBall reads, PostBigBall fires a BigJian from the last child, and destroy removes
 * the helper root.
 */
using System;
using UnityEngine;

// 旋剑
[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_Jian : garterexBuff {
    private const int SelfKeepLeftTime = 33;
    private const float SpawnInterval = 90;
    public const int MAX_JIAN_SIZE = 6;
    private const float NormalScale = 1f;
    private const float BigScale = 3f;
    private const float RadiusChangeSpeed = 8f;
    private const float NormalRotateSpeed = 240f;
    private const float BigRotateSpeed = 120f;

    #region Surround Methods

    private float m_SpawnTimer;
    private garterexPawn m_Pawn;
    private garterexProp_Jian[] m_SurroundJian;
    private Transform m_SurroundHelper;
    private Transform[] m_SurroundChildren;
    private bool m_Big;
    private float m_NeedRadius;
    private float m_CurRadius;

    public Transform SurroundHelperRoot {
        get {
            return this.m_SurroundHelper;
        }
    }

    public Transform[] SurroundHelperChild {
        get {
            return this.m_SurroundChildren;
        }
    }

    public bool RadiusSwitch {
        get {
            return this.m_Big;
        }
    }

    protected override void OnAwakeBuff() {
        this.m_Pawn = (garterexPawn)(this.Owner);

        // set SurroundHelper
        this.m_SurroundHelper = new GameObject("Surround Helper Root").transform;

        // Only five slots track small swords; the sixth child is left for PostBigBall, which
        // always uses the last child's index.
        this.m_SurroundJian = new garterexProp_Jian[MAX_JIAN_SIZE - 1];
        this.m_SurroundChildren = new Transform[MAX_JIAN_SIZE];
        for (int i = 0; i < MAX_JIAN_SIZE; i++) {
            float x, y;
            // Child i sits at angle i * 60 degrees (0, 60 up to 300), and its rotation comes from
            // the same direction vector; its distance from the root grows with the root's scale.
            EvroVel.Tool.Utility.setXYbyAngle(out x, out y, Vector2.one, Mathf.Deg2Rad * i * 360f / (MAX_JIAN_SIZE));
            Vector2 pos = new Vector2(x, y);
            Vector2 bigPos = pos;
            // children
            this.m_SurroundChildren[i] = new GameObject("ChildBig " + i).transform;
            this.m_SurroundChildren[i].parent = this.m_SurroundHelper;
            this.m_SurroundChildren[i].localPosition = bigPos;
            this.m_SurroundChildren[i].localRotation = EvroVel.Tool.Utility.getQuatByVector2(pos);
        }

        this.m_SurroundHelper.localScale = Vector3.one * NormalScale;
        this.m_CurRadius = NormalScale;
        this.m_NeedRadius = NormalScale;

        this.m_SurroundHelper.position = this.m_Pawn.Transform.position + Vector3.up * 0.5f;
    }

    protected override void OnGetCustomData(ISnapshotCustomData customData) {
        // do nothing
    }

    protected override bool OnForwardOnce() {

        // m_SpawnTimer starts at 0, so the first spawn happens on the second step. After a spawn
        // it is set to 90 and decremented to 89, and it reaches -1 at the start of the 91st
        // following step, so spawns repeat every 91 steps.
        if (this.m_SpawnTimer < 0) {
            this.m_SpawnTimer = SpawnInterval;
            this.SpawnJian();
        }

        this.m_SpawnTimer--;

        this.MoveBall();

        return false;
    }

    public override void OnMomentForwardOnce() {
        this.MoveBall();
    }

    private void MoveBall() {
        this.m_NeedRadius = this.m_Big ? BigScale : NormalScale;
        // The radius moves at 8 units per second of general time, so switching from 1 to 3 takes
        // 0.25 s.
        this.m_CurRadius = Mathf.MoveTowards(this.m_CurRadius, this.m_NeedRadius, RadiusChangeSpeed * TimeScaleTree.GeneralFixedDeltaTime);
        this.m_SurroundHelper.localScale = Vector3.one * this.m_CurRadius;
        this.m_SurroundHelper.position = this.m_Pawn.Transform.position + Vector3.up * 0.5f;

        float rotateSpeed = this.m_Big ? BigRotateSpeed : NormalRotateSpeed;

        // Turns 240 degrees per second normally and 120 in big mode; LeftOrRight flips the sign.
        this.m_SurroundHelper.rotation = this.m_SurroundHelper.rotation * Quaternion.Euler(0, 0, rotateSpeed * TimeScaleTree.GeneralFixedDeltaTime * (m_Pawn.LeftOrRight ? -1 : 1));
    }

    protected override void OnDestroyBuff() {
        UnityEngine.Object.Destroy(this.m_SurroundHelper.gameObject);
    }

    //投掷出去一个剑
    private void SpawnJian() {
        int emptyIdx = -1;
        for (int i = 0; i < this.m_SurroundJian.Length; i++) {
            // Uses Unity's object truthiness, so a slot whose prop was destroyed counts as empty
            // again; if all five slots are filled, nothing is fired.
            if (!m_SurroundJian[i]) {
                emptyIdx = i;
                break;
            }
        }

        if (emptyIdx == -1) { return; }

        // childBig
        Transform child = this.m_SurroundChildren[emptyIdx];
        // 发射方向与child对应
        garterexProp_Jian.CreateDataStruct jianData = new garterexProp_Jian.CreateDataStruct { SlotIndex = emptyIdx };
        this.m_Pawn.CreateProp(PropType.SmallJian, this.m_SurroundHelper.position, child.eulerAngles.z, jianData);
    }

    public override void OnPropCreated(garterexProp a) {
        // 小剑
        if (a.PropTypeId == (int)PropType.SmallJian) {
            var obj = (garterexProp_Jian)a;
            // Stores the prop at the index it reports; a slot is marked used only here, not when
            // SpawnJian requests the prop.
            this.m_SurroundJian[obj.Index] = obj;
        }
    }

    // big
    public void SwitchRadius() {
        this.m_Big = !this.m_Big;
        if (this.m_Big) {
            garterexAudio.Play("Play_LiLaoYi_Fang", this.m_Pawn.gameObject);
        } else {
            garterexAudio.Play("Play_LiLaoYi_Shou", this.m_Pawn.gameObject);
        }
    }

    public void PostBigBall() {
        // 发射方向与child对应
        var childTransform = this.m_SurroundChildren[this.m_SurroundChildren.Length - 1];
        garterexProp_Jian.CreateDataStruct jianData = new garterexProp_Jian.CreateDataStruct { SlotIndex = this.m_SurroundChildren.Length - 1 };
        this.m_Pawn.CreateProp(PropType.BigJian, this.m_SurroundHelper.position, childTransform.eulerAngles.z, jianData);
        // 不同步 客户端执行
        this.m_Pawn.Presentation.Body.Find("BodyBackJian").gameObject.SetActive(false);
    }
    #endregion
}
