/*
 * Drives one physics-based fighter that carries a jointed weapon, from creation through bench,
 * battle and death, and supports rewinding to a recorded state. Awake adds and wires the component
 * set; Init or InitOffline then configures the fighter and builds the weapon; PlaceOnBench or
 * SpawnToBattle moves it into a game state. Each step runs PreSimulate, Simulate and PostSimulate
 * in that order, and ApplySnapshot restores recorded state between steps. Incoming hits and buff
 * requests go through GetChange and AddBuff, which only send pawn events through
 * garterexEventManager. The Get*Hurt, GetStepDown, GetHitDown and Die methods then apply the
 * numbers, effects and audio for those events. The private mGameState field gates most of these
 * paths.
 */
using System;
using System.Collections.Generic;
using EvroVel.Tool;
using DG.Tweening;
using DG.Tweening.Core;
using P2p;
using Sirenix.OdinInspector;
using UnityEngine;

public class garterexPawn : MonoBehaviour, IGetChangeAndBuff
{
    /// <summary>
    /// Keeps state between calls, so each SetInput or SetWeaponJoystick call works from the
    /// previous result until ResetWeaponRotateDir clears it.
    /// </summary>
    private readonly WeaponRotateDirCalculator mWeaponRotDirCalc = new WeaponRotateDirCalculator();
    private garterexSkill mSkill0;
    private garterexSkill mSkill1;
    public bool UltFinish;
    public bool UseFixPosForCamera;

    /// <summary>
    /// Public list of buff names, set from outside this class.
    /// </summary>
    public List<string> ReadOnlyBuffNameList = new List<string>();
    /// <summary>
    /// When true, Die does not spawn dead-part props, and the flag is also passed to the physical
    /// component's Die.
    /// </summary>
    public bool NoStuffAfterDead;
    /// <summary>
    /// The opponent pawn. Every damage method writes analytics on it, so it must be assigned before
    /// any hurt is applied.
    /// </summary>
    [HideInInspector] public garterexPawn RivalPawn;
    public Action<garterexPawn> OnDie;

    /// <summary>
    /// Speed threshold; the bounce and ground-hit code compares against the literal 2f, which has
    /// the same value.
    /// </summary>
    public const float MinVelocityMagnitudeForGetMp = 2f;
    /// <summary>
    /// Blend weight used in OnCollisionEnter2D: the incoming direction is pulled one third of the
    /// way toward the surface normal before it is reflected, so bounces come off steeper than a
    /// mirror reflection.
    /// </summary>
    public const float BounceDampK01 = 0.33333f;

    #region 持久化

    /// <summary>
    /// Identity data sent across the network. InstanceId decides the side and team, and
    /// UseFirstSkin picks the skin index in Init.
    /// </summary>
    public garterexPawn.CreateData Data;
    /// <summary>
    /// Index into garterexPrefabManager.PlayerPawnPackArr, used to fetch the role config and the
    /// display name.
    /// </summary>
    public int Id;

    #endregion

    #region 寻找到的子物体

    #region 角色

    [Header("Child Reference")] public Transform Mouth;
    public Transform Hands;
    public Transform HeadIconSocket;
    public Transform Hat;
    public Transform Head;
    public Transform Body;

    /// <summary>
    /// Fills the child references from fixed hierarchy paths. If the prefab layout changes, Find
    /// returns null and later code such as GetUiAnchorPosition, Die and CreateWeapon will fail.
    /// </summary>
    [ContextMenu("SetupInEditor")]
    public void SetupInEditor()
    {
        Mouth = transform.Find("SortingGroup/Presentation/Pawn/Head/Mouth");
        Hands = transform.Find("SortingGroup/WeaponSocket");
        HeadIconSocket = transform.Find("HeadIconSocket");
        Hat = transform.Find("SortingGroup/Presentation/Pawn/Hat");
        Head = transform.Find("SortingGroup/Presentation/Pawn/Head");
        Body = transform.Find("SortingGroup/Presentation/Pawn/Body");
    }

    #endregion

    #region 引用

    private Rigidbody2D mRigidbody;
    private a3PawnPresentation mPresentation;
    [NonSerialized] public GameObject WeaponPrefab;
    private garterexWeapon mWeapon;
    private garterexPawnComponent_Physical mCompPhysical;
    private garterexPawnComponent_Numerical mCompNumerical;
    private garterexPawnComponent_Buff mCompBuff;
    private garterexPawnComponent_Present mCompPresent;
    private garterexPawnComponent_Prop mCompProp;
    private garterexPawnComponent_Random mCompRandom;
    private garterexPawnComponent_Analytics mCompAnalytics;

    #endregion

    #region 角色上的 可快照物体

    public Action<garterexPawn> OnSkill0Activated;
    public Action<garterexPawn> OnSkill1Activated;

    #endregion

    #endregion

    #region 游戏状态

    public enum GameState
    {
        Default,
        Offline,
        OnBench,
        BattleAlive,
        BattleDead
    }

    public enum StState
    {
        Normal,
        Overworked,
        Down
    }

    /// <summary>
    /// Set to Default in Awake. It then becomes Offline through InitOffline, OnBench through
    /// PlaceOnBench, BattleAlive through SpawnToBattle, and BattleDead through Die. Damage, buffs
    /// and skill input are accepted only in BattleAlive.
    /// </summary>
    private GameState mGameState;

    #endregion

    #region 与Input相关

    /// <summary>
    /// Result of the rotation calculator for the current joystick, read by other code through
    /// WeaponRotateDir.
    /// </summary>
    [Header("Input")] private int mWeaponRotateDir;
    /// <summary>
    /// Pending input fields hold the last values given to SetInput. HandleSkillInput reads them
    /// during PreSimulate, so input applies on the next step and not when it is received.
    /// </summary>
    private Vector2 mPendingWeaponJoystick;
    private bool mPendingAction0Down;
    private bool mPendingAction0Stay;
    private bool mPendingAction1Down;
    private bool mPendingAction1Stay;
    /// <summary>
    /// Copy of the action0 stay flag from the last HandleSkillInput call, updated even when the
    /// pawn is not alive.
    /// </summary>
    private bool mUsingAction0Stay;

    #endregion

    #region Debug

    public bool ShowBuffLog;

    #endregion

    #region 控制器相关


    /// <summary>
    /// NoHurt makes GetChange return at once, before any event is sent. NoHit is only stored and
    /// exposed here.
    /// </summary>
    private bool mNoHit;
    private bool mNoHurt;
    /// <summary>
    /// Checked in HandleSkillInput; SpawnToBattle sets it to true.
    /// </summary>
    private bool mReceiveInput;

    #endregion

    #region 杂项

    /// <summary>
    /// Set by Destroy and not read again here.
    /// </summary>
    private bool mDestroyed;
    /// <summary>
    /// Ensures OnBorn and the skills' OnPawnBorn run once, on the first PreSimulate while offline
    /// or battle-alive.
    /// </summary>
    private bool mBorn;

    #endregion

    #region 从顶向下的依赖关系

    #region 特性

    /// <summary>
    /// Optional UI anchor and renderers. When unset, the getters fall back to a point above the
    /// head and to the presentation's renderers.
    /// </summary>
    private Transform mUiAnchor;
    private Renderer[] mUiRenderers;

    #endregion

    #region 访问器

    #region 正向

    public garterexSkill Skill0 { get => mSkill0; set => mSkill0 = value; }
    public garterexSkill Skill1 { get => mSkill1; set => mSkill1 = value; }

    /// <summary>
    /// InstanceIds 0 and 1 count as the left side and the Left team; any other id is the right
    /// side. This flag picks the weapon angle, facing, skin and which network slot the pawn fills.
    /// </summary>
    public bool LeftOrRight => Data.InstanceId == 0 || Data.InstanceId == 1;
    public int InstanceId => Data.InstanceId;

    /// <summary>
    /// Stamina state is held by the numerical component. The private setter lets GetStepDown and
    /// GetHitDown force Down.
    /// </summary>
    public StState CurrentStState { get => mCompNumerical.CurrentStState; private set => mCompNumerical.CurrentStState = value; }

    public float StOverworkedRatio => mCompNumerical.StOverworkedRatio;

    #endregion

    public MovementProperty MovementProperty => mCompPhysical.PawnMovementProperty;
    public MovementProperty WeaponMovementProperty => mCompPhysical.WeaponMovementProperty;
    public a3PawnPresentation Presentation => mPresentation;
    public garterexWeapon Weapon => mWeapon;

    public garterexPawnComponent_Physical PhysicalComp => mCompPhysical;

    public garterexPawnComponent_Numerical NumericalComp => mCompNumerical;

    public garterexPawnComponent_Buff BuffComp => mCompBuff;

    public garterexPawnComponent_Present PresentComp => mCompPresent;

    public garterexPawnComponent_Prop PropComp => mCompProp;

    public garterexPawnComponent_Random RandomComp => mCompRandom;

    public garterexPawnComponent_Analytics AnalyticsComp => mCompAnalytics;


    #endregion


    #region Buff

    /// <summary>
    /// Returns the active buff of that type from the buff component, or null when none is present,
    /// which HasBuff relies on.
    /// </summary>
    public garterexBuff GetBuff(BuffType a)
    {
        return mCompBuff.QueryByType(a);
    }

    public bool HasBuff(BuffType a)
    {
        return mCompBuff.QueryByType(a) != null;
    }

    #endregion

    #region 游戏状态访问器

    public GameState CurrentGameState => mGameState;

    public bool IsBattleAlive => mGameState == GameState.BattleAlive;

    public bool IsOnBench => mGameState == GameState.OnBench;

    public bool IsBattleDead => mGameState == GameState.BattleDead;

    public bool IsOffline => mGameState == GameState.Offline;

    #endregion

    #region 与Input相关

    public int WeaponRotateDir => mWeaponRotateDir;

    public Vector2 PendingWeaponJoystick => mPendingWeaponJoystick;

    public bool PendingAction0Down => mPendingAction0Down;

    public bool PendingAction0Stay => mPendingAction0Stay;

    public bool PendingAction1Down => mPendingAction1Down;

    public bool PendingAction1Stay => mPendingAction1Stay;

    public bool UsingAction0Stay => mUsingAction0Stay;

    #endregion

    #region 控制器相关

    public bool NoHit { get => mNoHit; set => mNoHit = value; }
    public bool NoHurt { get => mNoHurt; set => mNoHurt = value; }
    public bool ReceiveInput { get => mReceiveInput; set => mReceiveInput = value; }

    #endregion

    #region 数值

    public int CurrentHp => mCompNumerical.CurrentHp;
    public int CurrentShield => mCompNumerical.CurrentShield;
    public float CurrentHp01 => mCompNumerical.CurrentHp01;
    public float CurrentShield01 => mCompNumerical.CurrentShield01;
    public float CurrentSt01 => mCompNumerical.CurrentSt01;
    public int CurrentSt => mCompNumerical.CurrentSt;
    public float CurrentUlt01 => mCompNumerical.CurrentUlt01;
    public int CurrentMpTier => mCompNumerical.CurrentMpTier;
    public float CurrentMpMargin01 => mCompNumerical.CurrentMpMargin01;

    public int CurrentMp => mCompNumerical.CurrentMp;

    #region Mp

    public int[] MpTiers => mCompNumerical.MpTiers;

    #endregion

    #region Ult

    public int CurrentUlt => mCompNumerical.CurrentUlt;

    #endregion


    public int CurrentTongQian => mCompNumerical.CurrentTongQian;

    public bool IsWorking => mCompNumerical.IsWorking;

    public int CurrentUltEffectTier => mCompNumerical.CurrentUltEffectTier;

    public float CurrentUltEffectMargin01 => mCompNumerical.CurrentUltEffectMargin01;

    public bool EnableUltEffect => mCompNumerical.EnableUltEffect;

    #endregion

    #endregion

    #region 生命周期

    /// <summary>
    /// Adds the components in a fixed order, then gives each one a reference to this pawn. The
    /// rigidbody stays unsimulated and the presentation hidden until a later Init, InitOffline or
    /// spawn call turns them on. Components are added in code rather than placed on the prefab, so
    /// each instance gets a fresh set.
    /// </summary>
    private void Awake()
    {
        mRigidbody = GetComponent<Rigidbody2D>();
        mPresentation = GetComponentInChildren<a3PawnPresentation>();
        mCompPhysical = gameObject.AddComponent<garterexPawnComponent_Physical>();
        mCompNumerical = gameObject.AddComponent<garterexPawnComponent_Numerical>();
        mCompBuff = gameObject.AddComponent<garterexPawnComponent_Buff>();
        mCompPresent = gameObject.AddComponent<garterexPawnComponent_Present>();
        mCompProp = gameObject.AddComponent<garterexPawnComponent_Prop>();
        mCompRandom = gameObject.AddComponent<garterexPawnComponent_Random>();
        mCompAnalytics = gameObject.AddComponent<garterexPawnComponent_Analytics>();

        mCompPhysical.HackAwake(this);
        mCompNumerical.HackAwake(this);
        mCompBuff.HackAwake(this);
        mCompPresent.Init(this);
        mCompProp.Init(this);
        mCompRandom.Init(this);
        mCompAnalytics.HackAwake(this);

        mGameState = GameState.Default;
        mRigidbody.simulated = false;
        mPresentation.gameObject.SetActive(false);
    }

    private void Update()
    {
        // The present component is a plain update target here; it gets no Unity Update of its own
        // through this class.
        mCompPresent.Update();
    }

    public static bool IgnorePropertyChange = false;

    private void FixedUpdate()
    {
        // Offline pawns are not stepped by Pre/Post Simulate, so the weapon's downward motion is
        // driven here every physics step.
        if (IsOffline)
        {
            mCompPhysical.ManualUpdateWeaponDown();
        }
    }

    /// <summary>
    /// x and y are the velocity range that VelocityToDamage clamps to, and z and w are the damage
    /// range it maps onto. GetBigHurt also uses z and w to turn damage into a 0 to 1 intensity.
    /// </summary>
    public static readonly Vector4 Velocity2DamagePara = new Vector4(10, 30, 1000, 2500);

    /// <summary>
    /// Handles bounces off ground, weapons, props and other hittable bodies. The handler returns
    /// early while the general time scale is below 1, such as during slow-motion moments, and for
    /// offline pawns, so neither gets bounce velocity or step-down checks.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D a)
    {
        if (TimeScaleTree.GeneralScale < 1f)
        {
            return;
        }

        if (IsOffline)
        {
            return;
        }

        var collider = a.collider.gameObject;
        bool ifHit;

        // Layers not in this list, such as plain pawn bodies, produce no bounce.
        ifHit = collider.layer == SRLayers.Ground;
        ifHit = ifHit || collider.layer == SRLayers.WeaponHeadCollider;
        ifHit = ifHit || collider.layer == SRLayers.WeaponGripCollider;
        ifHit = ifHit || collider.layer == SRLayers.GetChangeAndBuff;
        ifHit = ifHit || collider.layer == SRLayers.Prop0;
        ifHit = ifHit || collider.layer == SRLayers.Prop1;
        if (!ifHit)
        {
            return;
        }

        // Uses the speed recorded by the movement property before this collision; the rigidbody's
        // current velocity may already have been changed by the solver.
        var v = MovementProperty.LastVelocityMagnitude;
        if (v > 2f)
        {
            if (a.contacts.Length == 0)
            {
                return;
            }

            var c = a.contacts[0];
            var contactAngle = Vector2.Angle(Vector2.up, c.normal);
            // An angle of 60 or less means the contact normal points mostly upward, so the pawn
            // landed on top of something. Only then is the velocity replaced by a damped
            // reflection that keeps the incoming speed.
            if (contactAngle <= 60f)
            {
                var dir = Vector2.Lerp(MovementProperty.LastVelocity.normalized, -c.normal, BounceDampK01);
                var v3 = Vector2.Reflect(dir, c.normal) * v;

                // Scales the rebound from 0.9 at no overwork down to 0.5 at full overwork; for
                // example, a ratio of 0.5 gives a factor of 0.7.
                v3 *= EvroVel.Tool.Utility.ValueMapping(StOverworkedRatio, 0f, 1f, 0.9f, 0.5f);

                mRigidbody.velocity = v3;
            }

            if (collider.layer == SRLayers.GetChangeAndBuff)
            {
                // Any contact with a normal less than 89 degrees from up counts as stepping on the
                // other body, which sends it a StepDown change.
                if (contactAngle <= 89)
                {
                    IGetChangeAndBuff cb = a.rigidbody.GetComponent<IGetChangeAndBuff>();

                    // Same-team contacts while alive return here, which also skips the Bounce
                    // event below.
                    if (IsBattleAlive && Team == cb.Team)
                    {
                        return;
                    }

                    cb.ApplyChange(ChangeType.StepDown, 0, c.point, Vector2.up);
                }
            }

            // The Velocity field carries the contact normal, not a velocity.
            garterexEventManager.SendPawnEvent(this, PawnEventType.Bounce, new PositionDirectionCustomData
            {
                Position = c.point,
                Velocity = c.normal,
            });
        }
    }

    /// <summary>
    /// The argument selects the starting angle: 45 degrees for the left side and 135 for the right.
    /// The weapon is spawned at the hands, and its joint is linked to this rigidbody with the Hands
    /// local offset as anchor. A second call logs an error and keeps the first weapon.
    /// </summary>
    private void CreateWeapon(bool a)
    {
        if (mWeapon)
        {
            Debug.LogError(name + "  weapon 已存在");
            return;
        }

        var rot = a ? 45 : 135;

        var o = Instantiate(WeaponPrefab);
        mWeapon = o.GetComponent<garterexWeapon>();
        mWeapon.ConnectPawn = this;
        SetWeaponTransform(rot);

        mWeapon.Joint.connectedBody = mRigidbody;
        mWeapon.Joint.connectedAnchor = new Vector2(Hands.localPosition.x, Hands.localPosition.y);
        mWeapon.UpdateSkin();
    }

    private void SetWeaponTransform(float rotZ)
    {
        mWeapon.transform.position = Hands.transform.position;
        mWeapon.transform.rotation = Quaternion.Euler(0, 0, rotZ);
    }

    /// <summary>
    /// Skills are optional; missing ones are skipped.
    /// </summary>
    private void SetupSkills()
    {
        if (Skill0)
        {
            Skill0.Setup(this);
        }

        if (Skill1)
        {
            Skill1.Setup(this);
        }
    }


    public void UpdatePresentation()
    {
    }

    /// <summary>
    /// Moves both bodies to one point and zeroes all velocity. The movement properties are then
    /// re-seeded, so the next LastVelocity is not computed from the jump in position.
    /// </summary>
    private void ResetPosition(Vector3 worldPos)
    {
        transform.position = worldPos;
        Weapon.transform.position = worldPos;

        mRigidbody.velocity = Vector3.zero;
        Weapon.Rigidbody.velocity = Vector3.zero;
        Weapon.Rigidbody.angularVelocity = 0;

        MovementProperty.ReevaluateVelocity(worldPos);
        WeaponMovementProperty.ReevaluateVelocity(mWeapon.WeaponHeadPos);
    }

    /// <summary>
    /// Tears down in order: presentation, props, buffs, then the weapon after its tweens are killed
    /// and its effects cleared, then the skill components and this object. Calling it again is
    /// guarded only by the null checks on the weapon and skills.
    /// </summary>
    public void Destroy()
    {
        mDestroyed = true;
        mCompPresent.Destroy();
        mCompProp.DestroyAll();
        mCompBuff.TerminateAllBuff();
        if (mWeapon)
        {
            mWeapon.transform.DOKill();
            var cs = mWeapon.GetComponentsInChildren<a3EffectObject>(true);
            foreach (var c in cs)
            {
                c.Clear();
            }

            Destroy(mWeapon.gameObject);
        }

        if (Skill0)
        {
            Destroy(Skill0);
        }

        if (Skill1)
        {
            Destroy(Skill1);
        }

        transform.DOKill();
        if (this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        bool assert = garterexGame.Instance.DestroyAssert;
    }

    #endregion

    /// <summary>
    /// Uses the team's waiting socket 0 or 1 by the isLeft argument, not by InstanceId. Physics
    /// stays off here, so the pawn only sits at that position. The weapon must already exist from
    /// Init.
    /// </summary>
    public void PlaceOnBench(bool isLeft)
    {
        mPresentation.gameObject.SetActive(true);
        var wp = garterexGame.Instance.BattleView.GetTeamPack(Team);
        var targetInstanceId = isLeft ? 0 : 1;
        var spawnPos = wp.WaitingPosSocket[targetInstanceId];
        Vector2 worldPos = spawnPos.position;
        transform.position = worldPos;
        mWeapon.transform.position = worldPos;
        mGameState = GameState.OnBench;
    }

    /// <summary>
    /// Requires Init to have run, since the weapon and Data are used. Numbers are reset and the
    /// pawn is moved to the team spawn socket with zero velocity. It registers with the HUD and the
    /// network slot for its side, then becomes BattleAlive and plays the scale-in animation.
    /// </summary>
    public void SpawnToBattle(bool isLeft)
    {
        ReceiveInput = true;
        mPresentation.gameObject.SetActive(true);
        mWeapon.gameObject.SetActive(true);

        var wp = garterexGame.Instance.BattleView.GetTeamPack(Team);

        mCompPresent.CreateEffects();
        mCompNumerical.ResetProp();


        Weapon.SetFace(!LeftOrRight);
        Weapon.SetSkin(LeftOrRight);

        // 先激活skill 再激活 碰触区
        SetupSkills();
        Rigidbody.simulated = true;
        var worldPos = wp.SpawnSocket.position;
        ResetPosition(worldPos);

        garterexHudSpikeController.Instance.Target.Add(this);

        if (LeftOrRight)
        {
            p2pNetEntityManager.GetWanGod().P1Pawn = this;
        }
        else
        {
            p2pNetEntityManager.GetWanGod().P2Pawn = this;
        }

        mGameState = GameState.BattleAlive;

        PlayBornAnimation();
    }

    /// <summary>
    /// First phase of one step. It runs the one-time born logic, advances physics and numbers, and
    /// expires buffs (each removal is sent as an event), handles input, then advances props. The
    /// born block calls both skills without a null check, so both must be set for offline or alive
    /// pawns.
    /// </summary>
    public void PreSimulate()
    {
        if (IsOffline || IsBattleAlive)
        {
            if (!mBorn)
            {
                mBorn = true;
                OnBorn();

                mSkill0.OnPawnBorn();
                mSkill1.OnPawnBorn();
            }
        }

        mCompPhysical.OnMomentForward();
        mCompNumerical.OnMomentForward();
        if (IsBattleAlive)
        {
            mCompBuff.OnMomentForwardFrame().ForEach(RemoveBuff);
        }

        HandleSkillInput();
        mCompProp.GeneralForwardOnce();
    }

    /// <summary>
    /// Middle phase: props move first, then the movement properties are updated, between
    /// PreSimulate and PostSimulate.
    /// </summary>
    public void Simulate()
    {
        mCompProp.MomentForwardOnce();
        mCompPhysical.OnMomentForwardMovementProperty();
    }

    /// <summary>
    /// Final phase: buff per-step logic runs only while alive, and props run their after-simulate
    /// work in every state.
    /// </summary>
    public void PostSimulate()
    {
        if (IsBattleAlive)
        {
            mCompBuff.OnMomentForwardOnce();
        }

        mCompProp.GeneralAfterSimulate();
    }

    /// <summary>
    /// Restores only the parts the snapshot flags as present. Alive state covers physics, numbers,
    /// Skill0's cooldown timer and buffs; the weapon pose is restored for alive or dead pawns;
    /// props and the random index are restored when included. Skill1 has no state restored here.
    /// </summary>
    public void ApplySnapshot(PawnSnapshot a)
    {
        if (a.IsBattleAlive)
        {
            mCompPhysical.RewindAlive(a.AliveSnapshot);
            mCompNumerical.RewindAliveProperty(a.AliveSnapshot);
            if (mSkill0)
            {
                mSkill0.CdFrameTimer = a.AliveSnapshot.SkillCDTimer;
            }

            mCompBuff.Rewind(a.BuffList);
        }

        if (a.IsBattleAliveOrDead)
        {
            mCompPhysical.RewindWeaponPosRotXY(a.Weapon);
        }

        if (a.HasPropList)
        {
            mCompProp.Rewind(a.PropList);
        }

        if (a.HasRandomIndex)
        {
            mCompRandom.SetIndex(a.RandomIndex);
        }
    }


    /// <summary>
    /// Shield absorbs first, and the return value is the hp actually lost. With shield 20 and a hit
    /// of 50, the shield is cleared, 30 goes to ReceiveShieldAffected, and the return is the hp
    /// drop that call causes. With shield 20 and a hit of 10, the shield drops to 10 and the return
    /// is 0.
    /// </summary>
    private int TakeDamage(int a)
    {
        var temp = a;
        if (temp > mCompNumerical.CurrentShield)
        {
            temp -= mCompNumerical.CurrentShield;
            mCompNumerical.ResetShield();
            var hpBefore = mCompNumerical.CurrentHp;
            mCompNumerical.ReceiveShieldAffected(temp);
            var hpAfter = mCompNumerical.CurrentHp;
            temp = hpBefore - hpAfter;
        }
        else
        {
            mCompNumerical.UpdateShield(-temp);
            temp = 0;
        }

        return temp;
    }

    private void AddShield(int a)
    {
        mCompNumerical.UpdateShield(a);
    }


    public void AddMp(int a)
    {
        mCompNumerical.UpdateMp(a);
    }

    public void ResetMp()
    {
        mCompNumerical.ConsumeMp();
    }

    public void AddUlt(int a)
    {
        mCompNumerical.UpdateUlt(a);
    }

    public void AddTongQian(int a)
    {
        mCompNumerical.UpdateTongQian(a);
    }

    /// <summary>
    /// Only requests creation; the prop appears later through ApplyCreateProp.
    /// </summary>
    public void CreateProp(PropType a, Vector2 b, float c, ISnapshotCustomData d)
    {
        mCompProp.RequestCreateProp(a, b, c, d);
    }

    /// <summary>
    /// Gives half a second of input lock and born effect, then knocks back whatever is around the
    /// spawn point.
    /// </summary>
    private void OnBorn()
    {
        AddBuff(BuffType.IgnoreInput, 0.5f);
        AddBuff(BuffType.BornEffect, 0.5f);

        garterexHitBackExplosion.HitBackAround(this);
    }

    /// <summary>
    /// Both pawn and weapon start at zero scale and grow to full size over 0.3 seconds after a 0.1
    /// second delay, on the fixed update, using the general time scale.
    /// </summary>
    public void PlayBornAnimation()
    {
        a3EffectPool.Spawn("BornExplosion", transform.position, Quaternion.identity);

        // weapon
        var trans = Weapon.transform;
        trans.localScale = Vector3.zero;
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, trans, Vector3.one, 0.3f).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).SetDelay(0.1f);

        // pawn
        transform.localScale = Vector3.zero;
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, transform, Vector3.one, 0.3f).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).SetDelay(0.1f);
    }


    /// <summary>
    /// Stores the raw input for the next HandleSkillInput and recomputes the rotation direction
    /// from the weapon's current right vector. Unlike SetWeaponJoystick, this assumes the weapon
    /// exists.
    /// </summary>
    public void SetInput(Vector2 joystick, bool action0Down, bool action0Stay, bool action1Down, bool action1Stay)
    {
        mPendingWeaponJoystick = joystick;
        mPendingAction0Down = action0Down;
        mPendingAction0Stay = action0Stay;
        mPendingAction1Down = action1Down;
        mPendingAction1Stay = action1Stay;

        mWeaponRotateDir = mWeaponRotDirCalc.Update(Weapon.transform.right, mPendingWeaponJoystick);
    }

    /// <summary>
    /// Local独有的 传入目标方向
    /// </summary>
    /// <param name="dir">希望到达的方向</param>
    public void SetWeaponJoystick(Vector2 dir)
    {
        mPendingWeaponJoystick = dir;
        if (mWeapon)
        {
            mWeaponRotateDir = mWeaponRotDirCalc.Update(Weapon.transform.right, mPendingWeaponJoystick);
        }
    }


    /// <summary>
    /// Skill0 triggers on the down edge when its cost type is Once, and on the held flag for any
    /// other cost type. Skill1 triggers only on the down edge. A passing Check only sends an action
    /// event. Cooldowns advance every step, whatever the state or input.
    /// </summary>
    private void HandleSkillInput()
    {
        var skill0Down = mPendingAction0Down;
        var skill0Stay = mPendingAction0Stay;
        var skill1Down = mPendingAction1Down;

        mUsingAction0Stay = skill0Stay;

        if (IsBattleAlive && ReceiveInput)
        {
            if (Skill0)
            {
                if ((Skill0.CurrentCostType == garterexSkill.CostType.Once ? skill0Down : skill0Stay))
                {
                    if (Skill0.Check())
                    {
                        garterexEventManager.SendPawnEvent(this, PawnEventType.ActionSa, null);
                    }
                }
            }

            if (Skill1)
            {
                if (skill1Down)
                {
                    if (Skill1.Check())
                    {
                        garterexEventManager.SendPawnEvent(this, PawnEventType.ActionUltMoment, null);
                    }
                }
            }
        }

        if (Skill0)
        {
            Skill0.ForwardOnceCd();
        }

        if (Skill1)
        {
            Skill1.ForwardOnceCd();
        }
    }

    /// <summary>
    /// Must run after Data and Id are set, as Create does. It applies the role config, skin and
    /// facing, builds the weapon, then hides pawn and weapon until PlaceOnBench or SpawnToBattle.
    /// The components are set up last, so they see the created weapon.
    /// </summary>
    public void Init()
    {
        var roleCfg = garterexPrefabManager.Instance.PlayerPawnPackArr[Id].Config;
        if (roleCfg)
        {
            roleCfg.Apply(this);
        }

        mPresentation.ApplySkin(Data.UseFirstSkin ? 0 : 1);
        mPresentation.RotatePawn(!LeftOrRight, false);

        CreateWeapon(LeftOrRight);

        mPresentation.gameObject.SetActive(false);
        mWeapon.gameObject.SetActive(false);

        mCompPhysical.Setup();
        mCompNumerical.Setup();
        mCompBuff.Setup();
        mCompPresent.OnStart();
        mCompRandom.GenerateRandomArr();
    }

    /// <summary>
    /// Sets up a pawn outside battle, such as a preview. The weapon is optional, and enablePawn
    /// also controls the weapon's physics. Because FixedUpdate then calls ManualUpdateWeaponDown,
    /// enableWeapon should be true for pawns left in Offline.
    /// </summary>
    public void InitOffline(bool isLeft, Vector3 pos, bool useFirstSkin, bool enablePawn, bool enableWeapon)
    {
        mPresentation.gameObject.SetActive(true);
        var roleCfg = garterexPrefabManager.Instance.PlayerPawnPackArr[Id].Config;
        if (roleCfg)
        {
            roleCfg.Apply(this);
        }

        mPresentation.ApplySkin(useFirstSkin ? 0 : 1);
        transform.position = pos;
        mPresentation.RotatePawn(!isLeft, false);

        mRigidbody.simulated = enablePawn;
        if (enableWeapon)
        {
            CreateWeapon(isLeft);
            mWeapon.Rigidbody.simulated = enablePawn;
        }

        mGameState = GameState.Offline;
    }

    /// <summary>
    /// When a is zero, returns the length of b. Otherwise it subtracts b's projection onto a from
    /// a. For a = (3, 4) and b = (1, 0), the projection is (0.36, 0.48), the result is (2.64,
    /// 3.52), and the return is 4.4.
    /// </summary>
    public static float GetPerpendicularSpeed(Vector2 a, Vector2 b)
    {
        Vector2 result;

        // last vel 为零 取输入
        if (a == Vector2.zero)
        {
            result = b;
        }
        else
        {
            var projection = Vector3.Project(b, a);
            result = a - (Vector2) projection;
        }

        return result.magnitude;
    }

    /// <summary>
    /// Clamps speed to [10, 30], remaps it to 0 to 1 (returned as ratio), cubes it, then spreads
    /// that over 1000 to 2500. For speed 20 with a linear remap, the ratio is 0.5, the cube is
    /// 0.125, and the damage is 1000 + 1500 × 0.125 = 1187 after truncation. Speeds of 10 or less
    /// give 1000.
    /// </summary>
    public static int VelocityToDamage(float a, out float ratio)
    {
        var temp = Mathf.Clamp(a, Velocity2DamagePara.x, Velocity2DamagePara.y);
        temp = temp.ValueMapping(Velocity2DamagePara.x, Velocity2DamagePara.y, 0, 1);
        ratio = temp;
        temp = Mathf.Pow(temp, 3);

        temp = Velocity2DamagePara.z + (Velocity2DamagePara.w - Velocity2DamagePara.z) * temp;

        return (int) temp;
    }

    /// <summary>
    /// Instantiates the prefab for data.TypeId and stores data. Init is not called here.
    /// </summary>
    public static garterexPawn Create(CreateData data)
    {
        var pawn = CreateByTypeId(data.TypeId);
        pawn.Data = data;
        return pawn;
    }

    public static garterexPawn CreateByTypeId(int typeId)
    {
        var prefab = garterexPrefabManager.Instance.PlayerPawnPackArr[typeId].Pawn;
        var instance = Instantiate(prefab.gameObject);
        var pawn = instance.GetComponent<garterexPawn>();

        return pawn;
    }


    public void SetUiAnchor(Transform trans, Renderer[] renderers)
    {
        mUiAnchor = trans;
        mUiRenderers = renderers;
    }

    /// <summary>
    /// 应该减少Ui对Pawn的依赖，故提供此方法
    /// </summary>
    public Vector3 GetUiAnchorPosition()
    {
        if (mUiAnchor)
        {
            return mUiAnchor.position;
        }
        else
        {
            return Head.position + 0.375f * Vector3.up;
        }
    }

    public Renderer[] GetUiRenderers()
    {
        if (mUiRenderers != null)
        {
            return mUiRenderers;
        }

        return mPresentation.AllRenderer;
    }

    /// <summary>
    /// The effect faces along b. The bounce sound and its speed parameter are used only above speed
    /// 2, so slow touches just play the effect and animation.
    /// </summary>
    public void PlayGroundHit(Vector2 a, Vector2 b)
    {
        a3EffectPool.Spawn("GetGround", a, Quaternion.LookRotation(b));
        Presentation.Animator.SetTrigger("QBounce");

        var v = MovementProperty.LastVelocityMagnitude;
        if (v > 2f)
        {
            garterexAudio.SetRTPC("PawnBounceSpeed", v, gameObject);
            garterexAudio.Play("Play_Hit_PawnGround", gameObject);
        }
    }

    /// <summary>
    /// Pays the cost before activating, then notifies listeners and counts the use for analytics.
    /// </summary>
    public void ActivateSkill0()
    {
        Skill0.Cost();
        Skill0.Activate();
        OnSkill0Activated?.Invoke(this);
        mCompAnalytics.Sa++;
    }

    /// <summary>
    /// Pays the cost now, but activation is deferred: the moment director receives ActivateUlt as a
    /// callback. UltFinish is set before that callback runs.
    /// </summary>
    public void ActivateSkill1()
    {
        Skill1.Cost();
        garterexMomentDirector.Instance.PlayUlt(this, ActivateUlt);
        UltFinish = true;
        mCompAnalytics.Ult = true;
    }

    /// <summary>
    /// Hurt handlers share one pattern: actual hp lost, not the raw hit, feeds ult gain and both
    /// pawns' analytics. They differ only in effects and audio. Damage fully absorbed by shield
    /// gives no ult.
    /// </summary>
    public void GetSmallHurt(int a, Vector2 b, Vector2 c)
    {
        int dmg = TakeDamage(a);
        AddUlt((int) (dmg * garterexPawnComponent_Numerical.Hp2UltIncrease));
        mCompAnalytics.ReceiveDamage(RivalPawn, dmg);
        RivalPawn.AnalyticsComp.MakeDamage(this, dmg);
        Presentation.Animator.SetTrigger("QBounceHead");
        a3EffectPool.Spawn("HurtEffectOneShotSmall", b, Quaternion.LookRotation(c), transform);

        garterexAudio.Play("Play_Hit_Small", gameObject);
        garterexAudio.Play("Play_Hit_Small_Blood", gameObject);
    }

    public void GetSilentHurt(int a)
    {
        int temp = TakeDamage(a);
        AddUlt((int) (temp * garterexPawnComponent_Numerical.Hp2UltIncrease));
        mCompAnalytics.ReceiveDamage(RivalPawn, temp);
        RivalPawn.AnalyticsComp.MakeDamage(this, temp);
        Vector2 pos = mPresentation.BodyRenderer.bounds.center;
        var dir = (Vector2) Vector3.up;
        a3EffectPool.Spawn("HurtEffectOneShotSmall", pos, Quaternion.LookRotation(dir), transform);
    }

    public void GetContinuousHurt(int a, Vector2 b, Vector2 c)
    {
        int temp = TakeDamage(a);
        AddUlt((int) (temp * garterexPawnComponent_Numerical.Hp2UltIncrease));
        mCompAnalytics.ReceiveDamage(RivalPawn, temp);
        RivalPawn.AnalyticsComp.MakeDamage(this, temp);
        mCompPresent.PlayHurtEffect(b, c);
    }

    public void GetHeal(int a)
    {
        AddShield(a);
        Vector2 pos = mPresentation.BodyRenderer.bounds.center;
        Quaternion rot = Quaternion.identity;
        a3EffectPool.Spawn("HealEffect", pos, rot, transform);
        garterexAudio.Play("Play_Heal", gameObject);
    }

    /// <summary>
    /// Clamped to the range 0 to MaxSt, so a negative amount raises stamina but never above the
    /// cap.
    /// </summary>
    public void ReduceSt(int a)
    {
        mCompNumerical.CurrentSt = Mathf.Clamp(mCompNumerical.CurrentSt - a, 0, mCompNumerical.MaxSt);
    }

    /// <summary>
    /// Negative changes update the count silently; only gains spawn the coin effect on the weapon
    /// collider and play audio.
    /// </summary>
    public void ChangeTongQian(int a)
    {
        AddTongQian(a);
        if (a > 0)
        {
            var effectTransform = mWeapon.WeaponCollider.transform;
            a3EffectPool.Spawn("AddTongQianEffect", effectTransform.position, Quaternion.identity, effectTransform);

            garterexAudio.Play("Play_BuHu_CoinGet", gameObject);
        }
    }

    /// <summary>
    /// When d is true, the raw hit sets the big-hurt moment's intensity: 1750 maps to 0.5, and
    /// values outside 1000 to 2500 are clamped. The raw hit, not the hp lost, is also fed into
    /// combo protection.
    /// </summary>
    public void GetBigHurt(int a, Vector2 b, Vector2 c, bool d)
    {
        int temp = TakeDamage(a);
        AddUlt((int) (temp * garterexPawnComponent_Numerical.Hp2UltIncrease));
        mCompAnalytics.ReceiveDamage(RivalPawn, temp);
        RivalPawn.AnalyticsComp.MakeDamage(this, temp);
        Presentation.Animator.SetTrigger("QBounceHead");
        a3EffectPool.Spawn("HurtEffectOneShot", b, Quaternion.LookRotation(c), transform);
        garterexAudio.Play("Play_Hit_Big", gameObject);
        garterexAudio.Play("Play_Hit_Blood", gameObject);

        if (d)
        {
            float bigHurtRatio01 = (a * 1f).ValueMapping(Velocity2DamagePara.z, Velocity2DamagePara.w, 0, 1);
            bigHurtRatio01 = Mathf.Clamp01(bigHurtRatio01);
            garterexMomentDirector.Instance.PlayBigHurt(this, bigHurtRatio01);
        }

        mCompNumerical.IncreaseByComboProtection(a);
        mCompAnalytics.GetBigHurt++;
    }

    /// <summary>
    /// Forces Down and empties stamina, then hands off to the moment director. The value and dir
    /// arguments are not used.
    /// </summary>
    public void GetStepDown(float value, Vector2 pos, Vector2 dir)
    {
        CurrentStState = StState.Down;
        mCompNumerical.CurrentSt = 0;
        Presentation.Animator.SetTrigger("QBounceHead");
        a3EffectPool.Spawn("ToDownStep", pos, Quaternion.identity, transform);
        garterexAudio.Play("Play_Sound_Down", gameObject);
        garterexMomentDirector.Instance.PlayDown(this, null);
        mCompAnalytics.GetStepDown++;
    }

    public void GetHitDown()
    {
        CurrentStState = StState.Down;
        mCompNumerical.CurrentSt = 0;
        Presentation.Animator.SetTrigger("QBounceHead");
        a3EffectPool.Spawn("ToDownAttack", mPresentation.BodyRenderer.bounds.center, Quaternion.identity, transform);
        garterexAudio.Play("Play_Sound_Down", gameObject);
        garterexMomentDirector.Instance.PlayDown(this, null);
        mCompAnalytics.GetHitDown++;
    }

    /// <summary>
    /// A second call while already dead logs an error and does nothing. Otherwise physics stops,
    /// buffs end, components switch to their dead state, OnDie fires, and head, body and (if
    /// visible) hat pieces are spawned as props before the death moment plays.
    /// </summary>
    public void Die()
    {
        if (IsBattleDead)
        {
            Debug.LogError("IsBattleDead EcDieMoment");
            return;
        }

        a3EffectPool.Spawn("HurtEffectDie", Presentation.HeadRenderer.transform.position, Quaternion.identity, transform);
        garterexAudio.Play("Play_Hit_Dead_Blood", gameObject);

        mGameState = GameState.BattleDead;
        mRigidbody.simulated = false;

        mCompPhysical.Die(NoStuffAfterDead);
        mCompBuff.TerminateAllBuff();
        mCompPresent.Die();
        mCompNumerical.Die();
        OnDie?.Invoke(this);

        if (Hat.gameObject.activeSelf)
        {
            CreateDeadPart(PawnPartType.Hat);
        }

        CreateDeadPart(PawnPartType.Head);
        CreateDeadPart(PawnPartType.Body);

        garterexMomentDirector.Instance.PlayDie(this, null);
    }

    private void CreateDeadPart(PawnPartType a)
    {
        if (NoStuffAfterDead)
        {
            return;
        }

        garterexProp_DeadPart.CreateDataStruct b;
        b = new garterexProp_DeadPart.CreateDataStruct
        {
            PartType = a,
        };
        CreateProp(PropType.DeadPart, Vector2.zero, 0f, b);
    }

    /// <summary>
    /// Buff and prop Apply methods carry out events after they are delivered, while AddBuff,
    /// RemoveBuff and CreateProp only send or request them. Adding is ignored unless alive; removal
    /// always goes through.
    /// </summary>
    public void ApplyAddBuff(int a, int b, ISnapshotCustomData c)
    {
        if (!IsBattleAlive)
        {
            return;
        }

        mCompBuff.AddBuff(a, b, c);
    }

    public void ApplyRemoveBuff(int a)
    {
        mCompBuff.RemoveBuff(a);
    }


    /// <summary>
    /// 预生成还是必要的 不然xxId同步会不一致
    /// </summary>
    public void ApplyCreateProp(int a, int b, Vector2 c, float d, ISnapshotCustomData e)
    {
        // Skills and buffs are told after the prop component has created it, so they see the new
        // prop; both skills must be set.
        var result = mCompProp.CreateProp(a, b, c, d, e);

        mSkill0.OnPropCreated(result);
        mSkill1.OnPropCreated(result);

        mCompBuff.OnPropCreated(result);
    }

    public void ApplyDestroyProp(int a)
    {
        mCompProp.DestroyProp(a);
    }

    public void ApplyPropEvent(int a, ISnapshotCustomData b)
    {
        mCompProp.ChangeProp(a, b);
    }


    /// <summary>
    /// Turns a change request into pawn events and does not change hp directly. A hit that would
    /// bring hp plus shield to 0 or below sends DieMoment plus the matching hurt event and stops. A
    /// RealBigHurt on that path sends only DieMoment. Otherwise, overwork may turn the hit into a
    /// hit-down. Big hits pass through combo protection first.
    /// </summary>
    public void GetChange(ChangeType type, int damage, Vector2 pos, Vector2 dir)
    {
        if (mNoHurt)
        {
            return;
        }

        if (!IsBattleAlive)
        {
            Debug.LogFormat("{0} is not alive, ignore change of {1}", name, type);
            return;
        }

        // A WeaponBigHurt arriving while the 0.2 second buff from a previous one is active is
        // dropped entirely.
        if (HasBuff(BuffType.IgnoreWeaponBigHurt) && type == ChangeType.WeaponBigHurt)
        {
            return;
        }

        if (type == ChangeType.WeaponBigHurt || type == ChangeType.BigHurt)
        {
            var tempDmg = damage;
            damage = mCompNumerical.DecreaseByComboProtection(damage);
            Debug.LogFormat("ComboProtect: {0} -> {1}  (protection:{2}  multiplier:{3})  {4}",
                tempDmg,
                damage,
                mCompNumerical.ComboProtection01,
                1f * damage / tempDmg,
                type
            );
        }

        ValueChangeDirected ValueChangeDirectedBoxing()
        {
            return new ValueChangeDirected
            {
                Value = damage,
                Position = pos,
                Velocity = dir.normalized
            };
        }

        ValueChange ValueChangeBoxing()
        {
            return new ValueChange
            {
                Value = damage,
            };
        }

        if (type == ChangeType.BigHurt
            || type == ChangeType.WeaponBigHurt
            || type == ChangeType.RealBigHurt
            || type == ChangeType.SmallHurt
            || type == ChangeType.SilentHurt
            || type == ChangeType.ContinuousHurt
           )
        {
            if ((CurrentHp + CurrentShield) - damage <= 0)
            {
                garterexEventManager.SendPawnEvent(this, PawnEventType.DieMoment, null);

                if (type == ChangeType.BigHurt || type == ChangeType.WeaponBigHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.BigHurt, ValueChangeDirectedBoxing());
                }

                if (type == ChangeType.SmallHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.SmallHurt, ValueChangeDirectedBoxing());
                }

                if (type == ChangeType.SilentHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.SilentHurt, ValueChangeBoxing());
                }

                if (type == ChangeType.ContinuousHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.ContinuousHurt, ValueChangeDirectedBoxing());
                }

                return;
            }

            // 如果是大伤害 给模型添加特定buff 持续一个cd，下一次大伤害的伤害 或直接无效 或按比例无效
            if (type == ChangeType.WeaponBigHurt)
            {
                AddBuff(BuffType.IgnoreWeaponBigHurt, 0.2f);
            }

            bool hitDown = false;
            if (CurrentStState == StState.Overworked)
            {
                if (type == ChangeType.BigHurt || type == ChangeType.WeaponBigHurt || type == ChangeType.RealBigHurt || type == ChangeType.SmallHurt)
                {
                    // Hit-down threshold falls from 30 at no overwork to 0 at full overwork, and
                    // is halved while working. With a ratio of 0.5 the threshold is 15, or 7.5
                    // when working, so a hit of 10 knocks down only in the working case. Silent
                    // and continuous hurts never knock down.
                    var temp = StOverworkedRatio.ValueMapping(0f, 1, 30f, 0f);
                    temp *= mCompNumerical.IsWorking ? 0.5f : 1f;
                    hitDown = (damage > temp);
                }
            }

            if (hitDown && !mCompNumerical.NoDown)
            {
                garterexEventManager.SendPawnEvent(this, PawnEventType.HitDownMoment, null);
                if (type == ChangeType.BigHurt || type == ChangeType.WeaponBigHurt || type == ChangeType.RealBigHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.BigHurt, ValueChangeDirectedBoxing());
                }

                if (type == ChangeType.SmallHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.SmallHurt, ValueChangeDirectedBoxing());
                }
            }
            else
            {
                if (type == ChangeType.BigHurt || type == ChangeType.WeaponBigHurt || type == ChangeType.RealBigHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.BigHurtMoment, ValueChangeDirectedBoxing());
                }

                if (type == ChangeType.SmallHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.SmallHurt, ValueChangeDirectedBoxing());
                }

                if (type == ChangeType.SilentHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.SilentHurt, ValueChangeBoxing());
                }

                if (type == ChangeType.ContinuousHurt)
                {
                    garterexEventManager.SendPawnEvent(this, PawnEventType.ContinuousHurt, ValueChangeDirectedBoxing());
                }
            }
        }
        else if (type == ChangeType.StepDown)
        {
            // Step-down is sent only when not already Down and NoDown is off; otherwise a StepDown
            // does nothing.
            if (CurrentStState != StState.Down && !mCompNumerical.NoDown)
            {
                garterexEventManager.SendPawnEvent(this, PawnEventType.StepDownMoment, ValueChangeDirectedBoxing());
                return;
            }
        }
        else if (type == ChangeType.Heal)
        {
            garterexEventManager.SendPawnEvent(this, PawnEventType.Heal, ValueChangeBoxing());
        }
        else if (type == ChangeType.StReduction)
        {
            garterexEventManager.SendPawnEvent(this, PawnEventType.StReduction, ValueChangeBoxing());
        }
        else if (type == ChangeType.TongQianChange)
        {
            garterexEventManager.SendPawnEvent(this, PawnEventType.TongQianChange, ValueChangeBoxing());
        }
    }

    /// <summary>
    /// A point below the body renderer's origin counts as body, and a point above the head
    /// renderer's origin counts as head. Between the two origins, it goes to whichever origin is
    /// nearer in local y; ties go to head.
    /// </summary>
    public PawnPartType GetHitPart(Vector2 a)
    {
        var bodyTs = mPresentation.BodyRenderer.transform;
        var headTs = mPresentation.HeadRenderer.transform;

        var bodyPos = bodyTs.InverseTransformPoint(a);
        var headPos = headTs.InverseTransformPoint(a);
        if (bodyPos.y < 0)
        {
            return PawnPartType.Body;
        }

        if (headPos.y > 0)
        {
            return PawnPartType.Head;
        }

        if (Mathf.Abs(bodyPos.y) < Mathf.Abs(headPos.y))
        {
            return PawnPartType.Body;
        }

        return PawnPartType.Head;
    }

    public Vector2 GetCenter()
    {
        return mPresentation.BodyRenderer.bounds.center;
    }

    #region HitBox

    public Transform Transform => transform;
    public Rigidbody2D Rigidbody => mRigidbody;

    #endregion

    #region HurtBox

    public Rigidbody2D WeaponRigidbody => mWeapon.Rigidbody;
    public Vector2 LastVelocity => MovementProperty.LastVelocity;
    public float LastVelocityMagnitude => MovementProperty.LastVelocityMagnitude;

    /// <summary>
    /// Derived from InstanceId through LeftOrRight, so team and side always agree.
    /// </summary>
    public garterexPlayer.TeamType Team => LeftOrRight ? garterexPlayer.TeamType.Left : garterexPlayer.TeamType.Right;

    #endregion

    #region IGetChangeAndBuff

    public void ApplyChange(ChangeType a, int b, Vector2 c, Vector2 d) => GetChange(a, b, c, d);

    public void ApplyBuff(BuffType a, float b, ISnapshotCustomData c = null) => AddBuff(a, b, c);

    public void OnBuffChanged(int a)
    {
    }

    public Vector2 GetPosition() => GetCenter();

    /// <summary>
    /// Ignored with an error unless alive. The lifetime in seconds is converted to fixed steps and
    /// stored in SourceInstanceID; for example, 0.5 seconds at a 0.02 second step gives 25. A
    /// lifetime of 0 or less logs an error and is still sent with that field left unset.
    /// </summary>
    public void AddBuff(BuffType a, float b, ISnapshotCustomData c = null)
    {
        if (!IsBattleAlive)
        {
            Debug.LogError(" alive = false, get buff 被忽略 " + a);
            return;
        }

        var buffType = (int) a;
        var data = new AddBuffData()
        {
            type = buffType,
        };

        if (b > 0)
        {
            data.SourceInstanceID = (int) (b / Time.fixedDeltaTime);
        }
        else
        {
            Debug.LogError("lifeTime 不应该 <= 0 ");
        }

        data.syncData = c;


        garterexEventManager.SendPawnEvent(this, PawnEventType.AddBuff, data);
    }

    public void RemoveBuff(int a)
    {
        RemoveBuffData data = new RemoveBuffData
        {
            type = a,
        };


        garterexEventManager.SendPawnEvent(this, PawnEventType.RemoveBuff, data);
    }

    #endregion

    public string GetPawnName()
    {
        return garterexPrefabManager.Instance.GetPawnName(Id);
    }

    public void ResetWeaponRotateDir()
    {
        mWeaponRotDirCalc.Reset();
    }

    #region 碎片方法

    /// <summary>
    /// Callback given to the moment director by ActivateSkill1; it runs once the ult presentation
    /// reaches its activation point.
    /// </summary>
    private void ActivateUlt()
    {
        Skill1.Activate();
        OnSkill1Activated?.Invoke(this);
    }

    #endregion

    #region 碎片类

    [Serializable]
    public struct CreateData
    {
        public int InstanceId => _instanceId;

        public int TypeId => _typeId;

        public bool UseFirstSkin => _useFirstSkin;

        public int Level => _level;

        public int RandomSeed => _randomSeed;

        private int _instanceId;
        private int _typeId;
        private bool _useFirstSkin;
        private int _level;
        private int _randomSeed;

        /// <summary>
        /// The seed comes from Random.Range with integer bounds, so it is 0 to 31.
        /// </summary>
        public CreateData(int instanceId, int typeId, bool useFirstSkin, int level)
        {
            _instanceId = instanceId;
            _typeId = typeId;
            _useFirstSkin = useFirstSkin;
            _level = level;
            _randomSeed = UnityEngine.Random.Range(0, 32);
        }

        /// <summary>
        /// Field order and ranges must match Deserialize exactly: level is written in the range 0
        /// to 3 and seed in 0 to 32. Values outside these ranges are not checked here.
        /// </summary>
        public void Serialize(BytePacket a)
        {
            a.Write(_instanceId);
            a.WriteuInt32int(_typeId);
            a.WriteBool(_useFirstSkin);
            a.WriteInt(_level, 0, 3);
            a.WriteInt(_randomSeed, 0, 32);
        }

        public void Deserialize(BytePacket a)
        {
            _instanceId = a.ReadInt();
            _typeId = a.ReaduInt32int();
            _useFirstSkin = a.ReadBool();
            _level = a.ReadInt(0, 3);
            _randomSeed = a.ReadInt(0, 32);
        }
    }

    #endregion
}
