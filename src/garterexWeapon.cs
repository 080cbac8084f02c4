/*
 * Drives a swinging weapon joined to a pawn. It mirrors its art and colliders to the facing side,
 * and it shows a trail and plays a whoosh when swung fast. Physical hits become gameplay: a fast
 * head hit on a damageable body applies big hurt, while resting contact applies continuous hurt.
 * Any contact at weapon speed 1 or more is sent as a WeaponContact pawn event, which
 * PawnEventCallback later replays into PlayWeaponHitAudioAndVFX.
 */
using System;
using DG.Tweening;
using P2p;
using Sirenix.OdinInspector;
using SpriteTrail;
using UnityEngine;

public class garterexWeapon : MonoBehaviour
{
    /// <summary>
    /// Amount of ContinuousHurt applied on every OnCollisionStay2D call while the head touches a
    /// damageable body.
    /// </summary>
    public const int HitStayAttackPerFrame = 10;
    /// <summary>
    /// A shared threshold with three uses. Perpendicular speed above it triggers big hurt, weapon
    /// speed above it runs the trail, and hit speed at or above it selects the large ground effect.
    /// </summary>
    public const float HitVelocityThreshold = 10f;
    public garterexPawn ConnectPawn;
    private Transform _headSocket;

    public Transform HeadSocket => _headSocket;
    private Rigidbody2D _rigidbody2D;
    private HingeJoint2D _joint;
    private Transform _colliderPart;
    private bool _isFaceLeft;
    private Transform _animatedPart;
    private Vector3 _originalAnimatedPartScale;
    private a3EffectObject _traceEmitter;
    private SpriteTrail.SpriteTrail _trail;
    private Collider2D _weaponCollider;
    

    public Rigidbody2D Rigidbody => _rigidbody2D;

    public HingeJoint2D Joint => _joint;

    public bool FaceLeftOrRight => _isFaceLeft;

    public Collider2D WeaponCollider => _weaponCollider;
    private SpriteRenderer _weaponRenderer;

    public SpriteRenderer WeaponRenderer => _weaponRenderer;

    [SerializeField]
    private a3InkSpriterMkIIIRenderer _weaponInkRenderer;

    public a3InkSpriterMkIIIRenderer WeaponInkRenderer => _weaponInkRenderer;
    private SpriteRenderer _gripRenderer;
    private Collider2D _gripCollider;

    public Collider2D GripCollider => _gripCollider;
    private Collider2D[] _allCollider;

    public Collider2D[] AllCollider => _allCollider;
    private Animator _animator;

    public Animator Animator => _animator;

    public Vector2 WeaponHeadPos
    {
        get
        {
            Transform bladeTransform = transform;
            // The point 2.5 units along the weapon's local right axis; for example, a weapon at
            // (1, 0) rotated 90 degrees gives (1, 2.5).
            return bladeTransform.position + bladeTransform.right * 2.5f;
        }
    }

    /// <summary>
    /// Invoked with the vibration strength from VelocityToDamage after each big hurt; cleared in
    /// OnDestroy.
    /// </summary>
    public Action<float> TriggerVibration;

    /// <summary>
    /// When set, collisions still send contact events and continuous hurt but never apply big hurt.
    /// </summary>
    public bool DisableBigHurt;

    private void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _joint = GetComponent<HingeJoint2D>();
        _animator = GetComponent<Animator>();

        // All lookups below use fixed child paths. If one is missing, Awake throws at the first
        // use of the null result and the later fields stay unset.
        _animatedPart = transform.Find("AnimatedPart");
        _colliderPart = transform.Find("ColliderPart");
        _originalAnimatedPartScale = _animatedPart.localScale;
        _weaponCollider = _colliderPart.Find("WeaponCollider").GetComponent<Collider2D>();
        _gripCollider = _colliderPart.Find("GripCollider").GetComponent<Collider2D>();
        _weaponRenderer = _animatedPart.Find("Weapon")
            .GetComponent<SpriteRenderer>();
        _weaponInkRenderer = _weaponRenderer.GetComponent<a3InkSpriterMkIIIRenderer>();
        _gripRenderer = _animatedPart.Find("Grip/GripRoot").GetComponent<SpriteRenderer>();
        _trail = _animatedPart.GetComponentInChildren<SpriteTrail.SpriteTrail>();
        _allCollider = _colliderPart.GetComponentsInChildren<Collider2D>();
        _headSocket = transform.Find("HeadSocket");
    }

    private void FixedUpdate()
    {
        //设置碰撞盒朝向
        var colliderScale = _colliderPart.localScale;
        // The collider part's y scale is forced to exactly 1 or -1 on every physics step, so any
        // other y scale on that object does not persist.
        _colliderPart.localScale = new Vector3(colliderScale.x, _isFaceLeft ? 1 : -1, colliderScale.z);
    }

    private void Update()
    {
        //设置动画朝向
        _animatedPart.localScale =
            new Vector3(_originalAnimatedPartScale.x, _originalAnimatedPartScale.y * (_isFaceLeft ? 1 : -1),
                _originalAnimatedPartScale.z);


        if (ConnectPawn && _trail)
        {
            // The trail runs only while the weapon's last speed is above HitVelocityThreshold. The
            // IsEmitting checks keep Start and Stop from being called again on a trail already in
            // that state.
            if (ConnectPawn.WeaponMovementProperty.LastVelocityMagnitude > HitVelocityThreshold)
            {
                if (!_trail.IsEmitting())
                {
                    _trail.StartEmitting();
                }
            }
            else
            {
                if (_trail.IsEmitting())
                {
                    _trail.StopEmitting();
                }
            }

            //添加武器在高速时的挥舞音效，要求武器在向正确的方向转，转速快而且开始挥舞特效才触发音效。
            if (_lastAngularVelocity * _rigidbody2D.angularVelocity > 0.0f &&
                Mathf.Abs(_rigidbody2D.angularVelocity) > garterexPawnComponent_Physical.WeaponSpeed * 0.5f)
            {
                // Swing time accumulates only while the spin keeps its sign and exceeds half of
                // WeaponSpeed. For example, with WeaponSpeed 100, spinning at 60 in one direction
                // for more than 0.05 s of scaled time plays one whoosh.
                _timer += TimeScaleTree.GeneralDeltaTime;
                if (_timer > NextWhooshTimeThreshold && _canPlaySwingSound)
                {
                    garterexAudio.Play("Play_Whoosh", gameObject);
                    _timer = 0f;
                    _canPlaySwingSound = false;
                }
            }

            // A reset needs a direction flip or a spin below a fifth of WeaponSpeed. Between the
            // two bounds, 20 to 50 in the example, nothing retriggers, so one continuous swing
            // plays at most one whoosh. _canPlaySwingSound starts false, so no whoosh plays until
            // a reset has run.
            if (_lastAngularVelocity * _rigidbody2D.angularVelocity < 0.0f ||
                Mathf.Abs(_rigidbody2D.angularVelocity) <
                garterexPawnComponent_Physical.WeaponSpeed * 0.2f)
            {
                garterexAudio.Stop("Play_Whoosh", gameObject, false);
                _timer = 0f;
                _canPlaySwingSound = true;
            }

            _lastAngularVelocity = _rigidbody2D.angularVelocity;
        }
    }

    private float _lastAngularVelocity;
    private const float NextWhooshTimeThreshold = 0.05f;
    private float _timer;
    private bool _canPlaySwingSound;

    /// <summary>
    /// A reused buffer for GetContacts, so collisions allocate nothing; only the first of at most
    /// two contacts is used.
    /// </summary>
    private readonly ContactPoint2D[] _contactPoint2DCaches = new ContactPoint2D[2];
    private void OnCollisionEnter2D(Collision2D otherCollision)
    {
        int count = otherCollision.GetContacts(_contactPoint2DCaches);

        if (!ConnectPawn || ConnectPawn.IsOffline || ConnectPawn.NoHit || count == 0)
            return;

        var contact = _contactPoint2DCaches[0];
        var hitPoint = contact.point;
        var hitNormal = contact.normal.normalized;
        // In Unity's Collision2D, otherCollider is the collider on this object and collider is the
        // one it struck. So otherLayer is this weapon's part and myLayer is the struck part, and
        // rigidbody is the struck body.
        var otherLayer = otherCollision.otherCollider.gameObject.layer;
        var myLayer = otherCollision.collider.gameObject.layer;
        
        // Big hurt needs this weapon's head to hit a damageable layer. It is blocked while
        // DisableBigHurt is set or while the rescale window from TestHackHandleColliderBug is
        // active.
        if (otherLayer == SRLayers.WeaponHeadCollider && myLayer == SRLayers.GetChangeAndBuff
                               && !DisableBigHurt && !_isHackHandleColliderBug)
        {
            IGetChangeAndBuff otherPawn = otherCollision.rigidbody.GetComponent<IGetChangeAndBuff>();
            float v = garterexPawn.GetPerpendicularSpeed(ConnectPawn.WeaponMovementProperty.LastVelocity, otherPawn.LastVelocity);
            if (v > HitVelocityThreshold)
            {
                int force = garterexPawn.VelocityToDamage(v, out var vibrationStrength); 
                otherPawn.ApplyChange(ChangeType.WeaponBigHurt, force,
                    hitPoint, hitNormal);
                // Mp gain uses integer division, so force 23 gives 4 and force 4 gives 0.
                ConnectPawn.AddMp(force / 5);

                PlayerAttackAnimation();

                ConnectPawn.AnalyticsComp.SendBigHurt++;
                //Notify the Parent GamepadController to Vibrate Once.
                TriggerVibration?.Invoke(vibrationStrength);
            }
        }

        // Sent whether or not damage was applied. The event stores the two layers in pawnId and
        // weaponType, which WeaponContactCallBack passes back as layer arguments.
        if (ConnectPawn.WeaponMovementProperty.LastVelocityMagnitude >= 1.0f)
        {
            WeaponContactCustomData customData = new WeaponContactCustomData() 
            {
                pawnId = otherCollision.otherCollider.gameObject.layer,
                weaponType = otherCollision.collider.gameObject.layer,
                Position = hitPoint,
                Velocity = hitNormal
            };

            garterexEventManager.SendPawnEvent(ConnectPawn, PawnEventType.WeaponContact, customData);
        }
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        int count = other.GetContacts(_contactPoint2DCaches);
        if (!ConnectPawn || ConnectPawn.IsOffline || ConnectPawn.NoHit || count == 0)
            return;

        var hitPoint = _contactPoint2DCaches[0].point;
        var hitNormal = _contactPoint2DCaches[0].normal;

        var otherLayer = other.otherCollider.gameObject.layer;
        var myLayer = other.collider.gameObject.layer;

        // Uses the same guard and layer reading as OnCollisionEnter2D but requires no speed, so
        // resting head contact deals damage on every stay callback.
        if (otherLayer == SRLayers.WeaponHeadCollider && myLayer == SRLayers.GetChangeAndBuff)
        {
            IGetChangeAndBuff otherPawn = other.rigidbody.GetComponent<IGetChangeAndBuff>();
            //如果对方没死并且是同阵营，那么免疫伤害
            if (ConnectPawn.IsBattleAlive && ConnectPawn.Team == otherPawn.Team)
            {
                // The skip requires both that this weapon's own pawn is IsBattleAlive and that the
                // teams are equal; in every other case 10 ContinuousHurt is applied.
                return;
            }
            otherPawn.ApplyChange(ChangeType.ContinuousHurt, HitStayAttackPerFrame,
                hitPoint, hitNormal);
        }
    }

    /// <summary>
    /// The previous effect is stopped first so only one WeaponDrop effect is tracked. The new one
    /// spawns at the weapon collider's bounds centre, parented to this weapon so it follows the
    /// swing.
    /// </summary>
    private void PlayerAttackAnimation()
    { 
        //Show WeaponDrop VFX
        EndOfVFX();
        _traceEmitter = a3EffectPool.Spawn("WeaponDrop", _weaponCollider.bounds.center,
            _weaponCollider.transform.rotation, transform);
    }

    public void EndOfVFX()
    {
        if (_traceEmitter)
        {
            // Stop(true) also stops child particle systems; dropping the reference makes a later
            // call do nothing.
            _traceEmitter.ParticleSystem.Stop(true);
            _traceEmitter = null;
        }
    }

    /// <summary>
    /// Writes the same scales FixedUpdate and Update write, so the new facing shows immediately
    /// instead of on the next frame.
    /// </summary>
    public void SetFace(bool isFaceLeft)
    {
        _isFaceLeft = isFaceLeft;
        var colliderScale = _colliderPart.localScale;
        _colliderPart.localScale = new Vector3(colliderScale.x, _isFaceLeft ? 1 : -1, colliderScale.z);
        _animatedPart.localScale =
            new Vector3(_originalAnimatedPartScale.x, _originalAnimatedPartScale.y * (_isFaceLeft ? 1 : -1),
                _originalAnimatedPartScale.z);
    }

    public void SetSkin(bool isP1)
    {
        var color = isP1 ? a3GlobalSetting.Instance.P1Color : a3GlobalSetting.Instance.P2Color;
        _gripRenderer.GetComponent<a3InkSpriterMkIIIRenderer>().SetMultiplier(color);
    }

    public void AfterMatchStart()
    {
    }

    #region Art Design Tool Functions

    /// <summary>
    /// Editor tool that moves the weapon collider to positive local x and resets its rotation and
    /// scale. The grip sits at x -0.5 with a box offset of 0.5 and size 1 by 0.2, so the box spans
    /// x from -0.5 to 0.5. A capsule is removed, but an existing box is not, so each run adds
    /// another BoxCollider2D.
    /// </summary>
    [ContextMenu("Apply Collider")]
    private void ApplyCollider()
    {
        _animatedPart = transform.Find("AnimatedPart");

        var colliderPart = transform.Find("ColliderPart");
        colliderPart.localRotation = Quaternion.identity;
        var weaponCollider = transform.Find("ColliderPart/WeaponCollider");
        Vector2 position = weaponCollider.localPosition;
        position.x = Mathf.Abs(position.x);
        weaponCollider.localPosition = position;
        weaponCollider.localRotation = Quaternion.identity;
        weaponCollider.localScale = Vector3.one;

        //握把要保持向右
        var gripCollider = transform.Find("ColliderPart/GripCollider");
        gripCollider.localPosition = new Vector3(-0.5f, 0f, 0f);
        gripCollider.localRotation = Quaternion.identity;
        gripCollider.localScale = Vector3.one;

        var capsule = gripCollider.GetComponent<CapsuleCollider2D>();
        if (capsule)
        {
            DestroyImmediate(capsule);
        }

        var box = gripCollider.gameObject.AddComponent<BoxCollider2D>();
        box.offset = new Vector2(0.5f, 0f);
        box.size = new Vector2(1f, 0.2f);
    }

    /// <summary>
    /// Clones the Grip object together with its children and parents the copy under Grip as
    /// GripRoot, the path Awake reads.
    /// </summary>
    [ContextMenu("Create Grip Root")]
    private void CreateGroupRoot()
    {
        _animatedPart = transform.Find("AnimatedPart");

        var gripArt = _animatedPart.Find("Grip");

        var newGripRoot = Instantiate(gripArt.gameObject);
        newGripRoot.name = "GripRoot";
        newGripRoot.transform.parent = gripArt;
    }

    public void UpdateSkin()
    {
        // Requires ConnectPawn and its Presentation; every garterexSimpleSkin below this object
        // gets the same skin index.
        var simpleSkins = GetComponentsInChildren<garterexSimpleSkin>();
        foreach (var skin in simpleSkins)
        {
            skin.Set(ConnectPawn.Presentation.CurrentSkinIndex);
        }
    }

    public void SetShiverRatio(bool isLowHealth)
    {
        _animator.SetFloat("ShiverRatio", isLowHealth ? 1 : 0);
    }

    /// <summary>
    /// True from TestHackHandleColliderBug until its scale tween completes; OnCollisionEnter2D
    /// skips big hurt in the meantime.
    /// </summary>
    private bool _isHackHandleColliderBug;

    [Button("Test HackHandleColliderBug")]
    public void TestHackHandleColliderBug()
    {
        _isHackHandleColliderBug = true;
        var colliderPart = _colliderPart.transform;
        // The collider part collapses to zero scale and tweens back to one over 0.2 s of
        // General-scaled time, stepped in the fixed update.
        colliderPart.localScale = Vector3.zero;
        TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, colliderPart, new Vector3(1f, 1f, 1f), 0.2f).SetUpdate(UpdateType.Fixed).OnComplete(EndHackHandleColliderBug);
    }

    private void EndHackHandleColliderBug()
    {
        _isHackHandleColliderBug = false;
    }

    /// <summary>
    /// Picks a sound by the surface struck, each with a minimum speed. The own head needs 4 on
    /// Ground or Hud and 2 on a head or grip; the own grip needs 3.5 on anything. The RTPC is set
    /// before Play, so a head hitting ground at 3.9 plays nothing.
    /// </summary>
    public static void PlayWeaponHitSound(int otherLayer, int myLayer, float hitSpeed, GameObject gameObject)
    {
        if (otherLayer == SRLayers.WeaponHeadCollider)
        {
            if (myLayer == SRLayers.Ground || myLayer == SRLayers.Hud)
            {
                if (hitSpeed >= 4)
                {
                    garterexAudio.SetRTPC("WeaponHitSpeed", hitSpeed, gameObject);
                    garterexAudio.Play("Play_Hit_Ground", gameObject);
                }
            }
            else if (myLayer == SRLayers.WeaponHeadCollider)
            {
                if (hitSpeed >= 2)
                {
                    garterexAudio.SetRTPC("WeaponHitSpeed", hitSpeed, gameObject);
                    garterexAudio.Play("Play_Hit_Metal", gameObject);
                }
            }
            else if (myLayer == SRLayers.WeaponGripCollider)
            {
                if (hitSpeed >= 2)
                {
                    garterexAudio.SetRTPC("WeaponHitSpeed", hitSpeed, gameObject);
                    garterexAudio.Play("Play_Hit_Wood", gameObject);
                }
            }
        }
        else if (otherLayer == SRLayers.WeaponGripCollider)
        {
            if (hitSpeed >= 3.5f)
            {
                garterexAudio.SetRTPC("WeaponHitSpeed", hitSpeed, gameObject);
                garterexAudio.Play("Play_Hit_Ground", gameObject);
            }
        }
    }

    /// <summary>
    /// The head gives the large effect at HitVelocityThreshold or more and the small one from 1 up
    /// to that; the grip gives only the small one from 1. LookRotation uses the 2D normal, with z
    /// 0, as the effect's forward direction.
    /// </summary>
    public static void ShowWeaponHitVFX(int otherLayer, int myLayer, float hitSpeed,
        Vector2 hitPoint, Vector2 hitNormal)
    {
        if (otherLayer == SRLayers.WeaponHeadCollider)
        {
            if (hitSpeed >= HitVelocityThreshold)
            {
                a3EffectPool.Spawn("GetGround", hitPoint, Quaternion.LookRotation(hitNormal));
            }
            else if (hitSpeed >= 1.0f)
            {
                a3EffectPool.Spawn("GetGroundSmall", hitPoint, Quaternion.LookRotation(hitNormal));
            }
        }
        else if (otherLayer == SRLayers.WeaponGripCollider)
        {
            if (hitSpeed >= 1.0f)
            {
                a3EffectPool.Spawn("GetGroundSmall", hitPoint, Quaternion.LookRotation(hitNormal));
            }
        }
    }

    /// <summary>
    /// 播放武器撞击特效
    /// </summary>
    /// <param name="otherLayer"></param>
    /// <param name="myLayer"></param>
    /// <param name="hitPoint"></param>
    /// <param name="hitNormal"></param>
    public void PlayWeaponHitAudioAndVFX(int otherLayer, int myLayer, Vector3 hitPoint, Vector2 hitNormal)
    {
        // Runs when a WeaponContact event is replayed. The event carries no speed, so both
        // thresholds use this weapon's current speed at replay time, not its speed at contact.
        MovementProperty weaponMovement = ConnectPawn.WeaponMovementProperty;
        ShowWeaponHitVFX(otherLayer, myLayer, weaponMovement.LastVelocityMagnitude, hitPoint, hitNormal);
        PlayWeaponHitSound(otherLayer, myLayer, weaponMovement.LastVelocityMagnitude, gameObject);
    }

    #endregion

    private void OnDestroy()
    {
        TriggerVibration = null;
    }
}
