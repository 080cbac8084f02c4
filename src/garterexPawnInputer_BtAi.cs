/*
 * Drives one pawn from a Panda behaviour tree instead of a human device: SetAI compiles the hero's
 * tree script together with a shared task library, SetPawn binds the pawn and its HUD cursor, and
 * FixedUpdate ticks the tree manually. The [Panda.Task] methods either test the battle state
 * (rival distance, height, props, skill readiness) and finish in the tick they are called, or run
 * across several ticks and write the public Pending fields. Those fields are the only path to the
 * pawn: every fixed step with a pawn set, FixedUpdate forwards their current values through
 * p2pInputEventSender, whether or not the tree ticked. Timed tasks keep their start time in
 * Task.current.item and measure it against TimeScaleTree.GeneralTimeSinceLoad.
 */
using OPS.Obfuscator.Attribute;
using Panda;
using UnityEngine;

#region Enumerates

#endregion

#region AutoCodeGen

#endregion
    
[DoNotObfuscateClass]
public class garterexPawnInputer_BtAi : MonoBehaviour
{
    /// <summary>
    /// Added and configured by SetAI; while it is null, FixedUpdate still sends the Pending inputs
    /// but never ticks a tree.
    /// </summary>
    private PandaBehaviour _pandaBt;

    private TextAsset _btAsset;

    private bool _manualDestroy;

    private garterexPawn _pawn;

    public bool P1OrP2;

    /// <summary>
    /// Input state written by the tree tasks and read by FixedUpdate; each value persists between
    /// ticks until some task overwrites it.
    /// </summary>
    public Vector2 PendingWeaponJoystick;
    public bool PendingAction0Down;
    public bool PendingAction0Stay;
    public bool PendingAction1Down;
    public bool PendingAction1Stay;

    private garterexHUDCursor _cursor;

    private Vector2 _lastStick;
    private float _lastStickWeaponAngle;

    /// <summary>
    /// Only creates the host object; SetAI and SetPawn must follow, as FixedUpdate returns early
    /// while no pawn is set.
    /// </summary>
    public static garterexPawnInputer_BtAi Create()
    {
        var pawnInputer = new GameObject("PawnInputer BtAi");
        var btai = pawnInputer.AddComponent<garterexPawnInputer_BtAi>();

        return btai;
    }

    public void Destroy()
    {
        _manualDestroy = true;

        if (_cursor)
        {
            Destroy(_cursor.gameObject);
        }

        if (_pawn != null)
        {
            // A neutral input is sent before teardown so the pawn does not keep the last joystick
            // and button state after its controller is gone.
            p2pInputEventSender.SendPawnInput(_pawn, Vector2.zero, false, false, false, false);
        }

        if (_pandaBt)
        {
            Destroy(_pandaBt);
        }

        Destroy(gameObject);
    }

    public garterexPawn Pawn
    {
        get
        {
            return _pawn;
        }
    }

    void FixedUpdate()
    {
        if (!_pawn)
        {
            return;
        }

        // A pawn out of the battle deactivates this object, which stops FixedUpdate; SetPawn
        // activates it again.
        if (!_pawn.IsBattleAlive)
        {
            gameObject.SetActive(false);
            return;
        }

        // The tree runs only while a rival exists and general time runs at full scale or faster;
        // under a scale below 1 the decisions freeze, but the last Pending values are still sent
        // below. Many tasks dereference Pawn.RivalPawn directly, so the rival check comes first.
        if (_pandaBt && _pawn.RivalPawn && TimeScaleTree.GeneralScale >= 1.0f)
        {
            _pandaBt.Tick();
        }

        p2pInputEventSender.SendPawnInput(
            _pawn,
            PendingWeaponJoystick,
            PendingAction0Down,
            PendingAction0Stay,
            PendingAction1Down,
            PendingAction1Stay);
    }

    void OnDestroy()
    {
        // The value read is discarded; only evaluating DestroyAssert on the game instance matters
        // here.
        var _ = garterexGame.Instance.DestroyAssert;
    }

    /// <summary>
    /// Can be called again to swap the hero's tree: the PandaBehaviour is created once and
    /// recompiled on each call. hero indexes PlayerPawnPackArr, so an index outside it throws.
    /// </summary>
    public void SetAI(int hero)
    {
        if (!_pandaBt)
        {
            _pandaBt = gameObject.AddComponent<PandaBehaviour>();
            // Manual ticking leaves the timing to FixedUpdate; autoReset restarts the tree after
            // it completes so it runs again on the next tick.
            _pandaBt.tickOn = BehaviourTree.UpdateOrder.Manual;
            _pandaBt.autoReset = true;
        }

        var btAsset = garterexPrefabManager.Instance.PlayerPawnPackArr[hero].Config.BtAsset;
        var aiLibAsset = garterexPrefabManager.Instance.AiLib;
        // The hero's tree script and the shared library text are compiled together as two sources.
        var s = new string[2] { btAsset.text, aiLibAsset.text };
        _pandaBt.Compile(s);
    }

    /// <summary>
    /// Any previous cursor is destroyed; with cursor false no new one is created. The activation at
    /// the end undoes the deactivation FixedUpdate applies when a pawn dies.
    /// </summary>
    public void SetPawn(garterexPawn pawn, bool cursor = true)
    {
        _pawn = pawn;
        if (_cursor)
        {
            Destroy(_cursor.gameObject);
        }

        if (cursor)
        {
            _cursor = garterexHUDManager.Instance.CreateCursor(_pawn);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Holds neutral input for Duration seconds of general time. Every tick, including the one that
    /// succeeds, clears the joystick and all four action flags. Example: started at 12.0 with
    /// Duration 0.5, a tick at 12.3 keeps running and one at 12.5 succeeds.
    /// </summary>
    [Panda.Task]
    void BtIdle(float Duration)
    {
        var t = Task.current;
        // The starting tick stores the start time in the task's item slot; later ticks of the same
        // run read it back.
        if (t.isStarting)
        {
            var idleTimer = TimeScaleTree.GeneralTimeSinceLoad;
            t.item = idleTimer;
        }

        var idleStartTime = (float)t.item;
        if (TimeScaleTree.GeneralTimeSinceLoad - idleStartTime >= Duration)
        {
            PendingWeaponJoystick = Vector2.zero;
            t.debugInfo = "";
            t.Succeed();
        }

        // Elapsed seconds are shown in the Panda inspector only while this task is being
        // inspected.
        if (Task.isInspected)
        {
            var dt = TimeScaleTree.GeneralTimeSinceLoad - idleStartTime;
            t.debugInfo = $"{dt:0.000}";
        }

        PendingWeaponJoystick = Vector2.zero;
        PendingAction0Down = false;
        PendingAction0Stay = false;
        PendingAction1Down = false;
        PendingAction1Stay = false;
    }

    /// <summary>
    /// Turns the weapon around for Duration seconds by setting the joystick perpendicular to the
    /// weapon on each running tick; on success the joystick is zeroed and the action flags are left
    /// as they are.
    /// </summary>
    [Panda.Task]
    void BtForwardSpin(float Duration)
    {
        var t = Task.current;
        var leaveCurrentState = false;
        if (t.isStarting)
        {
            var timer = TimeScaleTree.GeneralTimeSinceLoad;
            t.item = timer;
        }

        var taskStartTime = (float)t.item;
        if (TimeScaleTree.GeneralTimeSinceLoad - taskStartTime >= Duration)
        {
            PendingWeaponJoystick = Vector2.zero;
            t.debugInfo = "";
            t.Succeed();
            leaveCurrentState = true;
        }

        if (leaveCurrentState == false)
        {
            FaceToRivalRotate(true);
        }

        if (Task.isInspected)
        {
            var dt = TimeScaleTree.GeneralTimeSinceLoad - taskStartTime;
            t.debugInfo = $"{dt:0.000}";
        }
    }

    /// <summary>
    /// Same timing as BtForwardSpin, but FaceToRivalRotate(false) points the joystick along the
    /// opposite perpendicular.
    /// </summary>
    [Panda.Task]
    void BtBottomSpin(float Duration)
    {
        var t = Task.current;
        var leaveCurrentState = false;
        if (t.isStarting)
        {
            var timer = TimeScaleTree.GeneralTimeSinceLoad;
            t.item = timer;
        }

        var taskStartTime = (float)t.item;
        if (TimeScaleTree.GeneralTimeSinceLoad - taskStartTime >= Duration)
        {
            PendingWeaponJoystick = Vector2.zero;
            t.debugInfo = "";
            t.Succeed();
            leaveCurrentState = true;
        }

        if (leaveCurrentState == false)
        {
            FaceToRivalRotate(false);
        }

        if (Task.isInspected)
        {
            var dt = TimeScaleTree.GeneralTimeSinceLoad - taskStartTime;
            t.debugInfo = $"{dt:0.000}";
        }
    }

    /// <summary>
    /// Sets the joystick to the weapon's right axis turned 90 degrees about Z, with the sign chosen
    /// from the forward flag and from which side the rival's weapon is on, so a given flag gives
    /// the same turn relative to the rival on either side. Example: rival weapon to the right,
    /// forward true and a right axis of (1,0) give a −90 degree turn and a joystick of (0,−1); with
    /// the rival on the left the turn is +90, giving (0,1).
    /// </summary>
    void FaceToRivalRotate(bool forward)
    {
        if (Pawn.RivalPawn.Weapon.transform.position.x - Pawn.Weapon.transform.position.x > 0.0f)
        {
            PendingWeaponJoystick = Quaternion.AngleAxis(90 * (forward ? -1 : 1), Vector3.forward) * Pawn.Weapon.transform.right;
            PendingWeaponJoystick.Normalize();
        }
        else
        {
            PendingWeaponJoystick = Quaternion.AngleAxis(90 * (forward ? 1 : -1), Vector3.forward) * Pawn.Weapon.transform.right;
            PendingWeaponJoystick.Normalize();
        }
    }

    /// <summary>
    /// For Duration seconds, points the joystick from this pawn's center at the rival: at 0.1 units
    /// above the rival's center when aimHead is true, otherwise at the center of the rival weapon's
    /// collider bounds. Both directions are normalized, so only the angle is sent.
    /// </summary>
    [Panda.Task]
    void BtAim(float Duration, bool aimHead)
    {
        var t = Task.current;
        var leaveCurrentState = false;
        if (t.isStarting)
        {
            var timer = TimeScaleTree.GeneralTimeSinceLoad;
            t.item = timer;
        }

        var taskStartTime = (float)t.item;
        if (TimeScaleTree.GeneralTimeSinceLoad - taskStartTime >= Duration)
        {
            PendingWeaponJoystick = Vector2.zero;
            t.debugInfo = "";
            t.Succeed();
            leaveCurrentState = true;
        }

        if (leaveCurrentState == false)
        {
            var direction2Head = Pawn.RivalPawn.GetCenter() + Vector2.up * 0.1f - Pawn.GetCenter();
            var direction2Body = (Vector2)Pawn.RivalPawn.Weapon.WeaponCollider.bounds.center - Pawn.GetCenter();
            direction2Head.Normalize();
            direction2Body.Normalize();
            PendingWeaponJoystick = aimHead
                ? direction2Head
                : direction2Body;
        }

        if (Task.isInspected)
        {
            var dt = TimeScaleTree.GeneralTimeSinceLoad - taskStartTime;
            t.debugInfo = $"{dt:0.000}";
        }
    }

    /// <summary>
    /// Fails while the rival is dead; otherwise succeeds when the distance between the two pawn
    /// centers exceeds dist. Example: centers 3 apart horizontally and 4 vertically give 5, so dist
    /// 4.5 succeeds and dist 5 fails.
    /// </summary>
    [Panda.Task]
    void BtRivalDistanceGreaterThan(float dist)
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var offset = Pawn.GetCenter() - Pawn.RivalPawn.GetCenter();
        var rivalDistance = offset.magnitude;
        Task.current.Complete(rivalDistance > dist);
    }

    [Panda.Task]
    void BtRivalHorizontalDistanceGreaterThan(float dist)
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        // Only the x gap between the two transforms counts, not their centers and not height.
        var offset = (Vector2)Pawn.transform.position - (Vector2)Pawn.RivalPawn.transform.position;
        Task.current.Complete(Mathf.Abs(offset.x) > dist);
    }

    /// <summary>
    /// Succeeds when the rival's transform is within 1 unit horizontally of this weapon's
    /// HeadSocket and strictly above it; fails while the rival is dead.
    /// </summary>
    [Panda.Task]
    void BtCheckLightning()
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var rivalPos = Pawn.RivalPawn.transform.position;
        var selfPos = Pawn.Weapon.HeadSocket.transform.position;

        var sameSide = Mathf.Abs(rivalPos.x - selfPos.x) < 1.0f;
        var sameHeight = rivalPos.y > selfPos.y;

        Task.current.Complete(sameSide && sameHeight);
    }

    [Panda.Task]
    void BtHigherDiffGreaterThan(float diff)
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var rivalPos = Pawn.RivalPawn.transform.position;
        var selfPos = Pawn.transform.position;

        // The gap is absolute, so it holds whether the rival is above or below.
        var heightDiff = Mathf.Abs(rivalPos.y - selfPos.y);
        Task.current.Complete(heightDiff > diff);
    }

    /// <summary>
    /// Succeeds only when two angles are both under 90 degrees: at the rival weapon's collider
    /// center, between the rays to the rival's head point and to this pawn's head point; and at
    /// this weapon's collider center, between the same two rays' targets. Head points are the pawn
    /// centers raised by 0.1.
    /// </summary>
    [Panda.Task]
    void BtCheckKick()
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var rivalHead = Pawn.RivalPawn.GetCenter() + Vector2.up * 0.1f;
        var rivalBody = (Vector2)Pawn.RivalPawn.Weapon.WeaponCollider.bounds.center;
        var selfHead = Pawn.GetCenter() + Vector2.up * 0.1f;
        var selfBody = (Vector2)Pawn.Weapon.WeaponCollider.bounds.center;

        var dir2RivalHeadRootBody = rivalHead - rivalBody;
        var dir2SelfHeadRootBody = selfHead - rivalBody;
        var angle = Vector2.Angle(dir2RivalHeadRootBody, dir2SelfHeadRootBody);

        var dir2SelfHeadRival = rivalHead - selfBody;
        var dir2SelfBodyRival = selfHead - selfBody;
        var angle1 = Vector2.Angle(dir2SelfHeadRival, dir2SelfBodyRival);

        Task.current.Complete(angle < 90.0f && angle1 < 90.0f);
    }

    /// <summary>
    /// Unlike the other rival checks, a dead rival makes this succeed. It counts Ghost props in
    /// this pawn's PropComp whose rays to the two pawns are more than 90 degrees apart, so the prop
    /// lies roughly between them, and succeeds only when there are none. Example: a ghost at x 0
    /// with pawns at x −3 and x 3 on one height gives 180 degrees, so the task fails.
    /// </summary>
    [Panda.Task]
    void BtIsGhostBetweenZero()
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Succeed();
            return;
        }

        var rivalInObjectPathCount = 0;
        foreach (var kv in Pawn.PropComp.PropDic)
        {
            var prop = kv.Value;
            if (prop.PropTypeId == (int)PropType.Ghost)
            {
                var objectPos = prop.transform.position;
                var direction2Self = (Vector2)(Pawn.transform.position - objectPos);
                var direction2Rival = (Vector2)(Pawn.RivalPawn.transform.position - objectPos);

                if (Vector2.Angle(direction2Self, direction2Rival) > 90.0f)
                {
                    ++rivalInObjectPathCount;
                }
            }
        }

        Task.current.Complete(rivalInObjectPathCount == 0);
    }

    [Panda.Task]
    void BtIsRivalHigherThan(float dist)
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var rivalPos = Pawn.RivalPawn.transform.position;
        var selfPos = Pawn.transform.position;
        // Signed gap: with rival y 4, self y 1 and dist 3 it succeeds; for a positive dist a rival
        // below never passes.
        Task.current.Complete(rivalPos.y - selfPos.y >= dist);
    }

    [Panda.Task]
    void BtRivalDead()
    {
        // Does not fail on a dead rival; it succeeds exactly then.
        Task.current.Complete(Pawn.RivalPawn.IsBattleDead);
    }

    /// <summary>
    /// Succeeds when the rival's center, seen from the HeadSocket, is within degree of the weapon's
    /// right axis and closer than distance. Example: degree 20 and distance 5 pass a rival 3 units
    /// away and 15 degrees off the axis, but not one 25 degrees off. The two debug lines draw the
    /// cone edges in the Scene view, each as long as the current distance.
    /// </summary>
    [Panda.Task]
    void BtCheckFireRange(float degree, float distance)
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var rivalPos = (Vector3)Pawn.RivalPawn.GetCenter();
        var muzzlePos = Pawn.Weapon.HeadSocket.transform.position;
        var realDistance = Vector2.Distance(rivalPos, muzzlePos);
        var dir2Enemy = rivalPos - muzzlePos;
        var dir2Muzzle = (Vector2)Pawn.Weapon.transform.right;
        var angle = Vector2.Angle(dir2Enemy, dir2Muzzle);
        var inRange1 = angle < degree;
        var inRange2 = realDistance < distance;
        var dirLeft = Quaternion.Euler(0, 0, degree) * (Vector3)dir2Muzzle;
        var dirRight = Quaternion.Euler(0, 0, -degree) * (Vector3)dir2Muzzle;
        Debug.DrawLine(muzzlePos, muzzlePos + realDistance * dirLeft, Color.green);
        Debug.DrawLine(muzzlePos, muzzlePos + realDistance * dirRight);
        Task.current.Complete(inRange1 && inRange2);
    }

    [Panda.Task]
    void BtCheckMinoBoom()
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var rivalPos = Pawn.RivalPawn.transform.position;
        var pawnPos = Pawn.transform.position;
        // Succeeds when the rival lies within 30 degrees of this pawn's downward axis, the negated
        // transform.up, measured from this pawn's position.
        var pawnKnifeDir = -(Vector2)Pawn.transform.up;
        var fireLeft = Vector2.Angle(rivalPos - pawnPos, pawnKnifeDir) < 30.0f;
        Task.current.Complete(fireLeft);
    }

    [Panda.Task]
    void BtCheckJianRadius()
    {
        // The cast expects the Jian buff to be a garterexBuff_Jian; the result mirrors its
        // RadiusSwitch flag.
        var buffComp = (garterexBuff_Jian)Pawn.GetBuff(BuffType.Jian);
        Task.current.Complete(buffComp.RadiusSwitch);
    }

    /// <summary>
    /// Counts SmallJian props in this pawn's PropComp; num 3 with two props succeeds, and num 0 can
    /// never succeed.
    /// </summary>
    [Panda.Task]
    void BtJianCountLessThan(int num)
    {
        var count = 0;
        foreach (var kv in Pawn.PropComp.PropDic)
        {
            var prop = kv.Value;
            if (prop.PropTypeId == (int)PropType.SmallJian)
            {
                ++count;
            }
        }

        Task.current.Complete(count < num);
    }

    [Panda.Task]
    void BtHeightGreaterThan(float compare)
    {
        var pos = Pawn.transform.position;
        Task.current.Complete(pos.y > compare);
    }

    [Panda.Task]
    void BtHigherThanGod()
    {
        var pos = Pawn.transform.position;
        // The comparison is against the transform of the object returned by
        // p2pNetEntityManager.GetWanGod.
        var god = p2pNetEntityManager.GetWanGod();
        Task.current.Complete(pos.y > god.transform.position.y);
    }

    [Panda.Task]
    void BtNearCenterLine(float lineDist)
    {
        var selfPos = Pawn.transform.position;
        // Measured from world x = 0 on either side; lineDist 2 passes x −1.5 and fails x 2.
        Task.current.Complete(Mathf.Abs(selfPos.x) < lineDist);
    }

    [Panda.Task]
    void BtRivalHeightGreaterThan(float compare)
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var pos = Pawn.RivalPawn.transform.position;
        Task.current.Complete(pos.y > compare);
    }

    [Panda.Task]
    void BtHp01GreaterThan(float compare)
    {
        // Health and shield fractions are summed, so 0.4 health with 0.3 shield gives 0.7 and
        // passes compare 0.5.
        var value = Pawn.CurrentHp01 + Pawn.CurrentShield01;
        Task.current.Complete(value > compare);
    }

    [Panda.Task]
    void BtSaReady()
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var value = Pawn.Skill0.Check();
        Task.current.Complete(value);
    }
    
    [Panda.Task]
    void BtSaTwiceReady()
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        // Readiness here comes from CurrentMpTier being at least 1, not from a skill check.
        var value = Pawn.CurrentMpTier >= 1;
        Task.current.Complete(value);
    }

    [Panda.Task]
    void BtUltReady()
    {
        if (Pawn.RivalPawn.IsBattleDead)
        {
            Task.current.Fail();
            return;
        }

        var value = Pawn.Skill1.Check();
        Task.current.Complete(value);
    }

    [Panda.Task]
    void BtSt01GreaterThan(float compare)
    {
        var value = Pawn.CurrentSt01;
        Task.current.Complete(value > compare);
    }
    
    [Panda.Task]
    void BtTongQianGreaterThan(int compare)
    {
        var value = Pawn.NumericalComp.CurrentTongQian;
        Task.current.Complete(value > compare);
    }

    //看看铜钱
    [Panda.Task]
    void BtCheckTongQianAround(bool needRival)
    {
        // Counts TongQian props within 10 units of this pawn, split into those on the rival's side
        // of it (countLeft) and those on the far side (countRight); a coin at exactly the pawn's x
        // counts as right of it. With needRival true it succeeds when the rival side has at least
        // as many, with false when the far side has more, and no coin in range always fails.
        // Example: two coins toward the rival and one away succeed for true and fail for false.
        var selfPosXLeft = Pawn.RivalPawn.transform.position.x - Pawn.transform.position.x < 0.0f;
        var countLeft = 0;
        var countRight = 0;
        foreach (var kv in Pawn.PropComp.PropDic)
        {
            var prop = kv.Value;
            if (prop.PropTypeId == (int)PropType.TongQian)
            {
                //铜钱与自己的距离有多远，
                var dir = (Vector2)prop.transform.position - (Vector2)Pawn.transform.position;
                var axisXLeft = dir.x < 0.0f;
                if (dir.magnitude < 10.0f)
                {
                    if (selfPosXLeft == axisXLeft)
                    {
                        ++countLeft;
                    }
                    else
                    {
                        ++countRight;
                    }
                }
            }
        }
        
        if (countLeft == 0 && countRight == 0)
        {
            Task.current.Fail();
        }
        else if (countLeft >= countRight && needRival)
        {
            Task.current.Succeed();
        }
        else if (countLeft < countRight && !needRival)
        {
            Task.current.Succeed();
        }
        else
        {
            Task.current.Fail();
        }
    }

    /// <summary>
    /// Holds action 0 for Duration seconds: the starting tick sets Down and Stay, every later tick
    /// clears Down so the press edge lasts one tick, and Stay is cleared when the time is up.
    /// Success needs at least one tick after the start, even with Duration 0.
    /// </summary>
    [Panda.Task]
    void BtDoSa(float Duration)
    {
        var t = Task.current;
        if (t.isStarting)
        {
            var timer = TimeScaleTree.GeneralTimeSinceLoad;
            t.item = timer;
            PendingAction0Down = true;
            PendingAction0Stay = true;
        }
        else
        {
            PendingAction0Down = false;

            var taskStartTime = (float)t.item;
            if (TimeScaleTree.GeneralTimeSinceLoad - taskStartTime >= Duration)
            {
                PendingAction0Stay = false;
                t.debugInfo = "";
                t.Succeed();
            }


            if (Task.isInspected)
            {
                var dt = TimeScaleTree.GeneralTimeSinceLoad - taskStartTime;
                t.debugInfo = $"{dt:0.000}";
            }
        }
    }

    /// <summary>
    /// Taps action 1 over two ticks: pressed on the starting tick, released and succeeded on the
    /// next.
    /// </summary>
    [Panda.Task]
    void BtDoUlt()
    {
        var t = Task.current;
        if (t.isStarting)
        {
            PendingAction1Down = true;
            PendingAction1Stay = true;
        }
        else
        {
            PendingAction1Down = false;
            PendingAction1Stay = false;
            t.Succeed();
        }
    }

    [Panda.Task]
    void BtHasBuff(BuffType type)
    {
        Task.current.Complete(Pawn.HasBuff(type));
    }

    /// <summary>
    /// Succeeds only when the god object is in state PubgDown, its FrameTimer has reached 720, and
    /// this pawn is within 4 units of x = 0.
    /// </summary>
    [Panda.Task]
    void BtCheckWanGodAway()
    {
        var god = p2pNetEntityManager.GetWanGod();
        var godLeave = god.CurrentState == garterexWanGod.State.PubgDown;
        var notInFrontOf = god.FrameTimer >= 720;
        var nearToMiddle = Mathf.Abs(Pawn.transform.position.x) < 4.0f;
        Task.current.Complete(godLeave && notInFrontOf && nearToMiddle);
    }

    /// <summary>
    /// Same timing as BtIdle, but every Pending input is left untouched, so the pawn keeps doing
    /// what earlier tasks set.
    /// </summary>
    [Panda.Task]
    void BtWaitGeneralTime(float Duration)
    {
        var t = Task.current;
        if (t.isStarting)
        {
            var timer = TimeScaleTree.GeneralTimeSinceLoad;
            t.item = timer;
        }

        var taskStartTime = (float)t.item;
        if (TimeScaleTree.GeneralTimeSinceLoad - taskStartTime >= Duration)
        {
            t.debugInfo = "";
            t.Succeed();
        }

        if (Task.isInspected)
        {
            var dt = TimeScaleTree.GeneralTimeSinceLoad - taskStartTime;
            t.debugInfo = $"{dt:0.000}";
        }
    }

    //直到芙紫的buff消失
    [Panda.Task]
    void BtUntilFuziBack()
    {
        // Stays running, neither succeeding nor failing, while Skill0's Fuzi is set, and succeeds
        // once it is null; the explicit cast throws if Skill0 is not a garterexSkill_Fuzi.
        var skill = (garterexSkill_Fuzi)Pawn.Skill0;
        if (skill.Fuzi == null)
        {
            Task.current.Succeed();
        }
    }
}
