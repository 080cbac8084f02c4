/*
 * Runs a buried mine that grows over 480 simulation steps, pops out when the opposing pawn comes
 * near, and explodes with distance-weighted area damage when destroyed. GeneralForwardOnce
 * advances aliveTime and alivePercentage while isInitialized is true; after Out it counts fall
 * steps instead, and either limit sets GenOver. Update maps alivePercentage to the visual and
 * blast scales. GetSyncData and Rewind carry position and percentage. Destroy detaches the
 * particle effects, removes them one second later and deals damage in AudioAfterDestroy.
 */
using System;
using EvroVel.Tool;
using P2p;
using UnityEngine;
using Utility = EvroVel.Tool.Utility;

public class garterexProp_LuoBoMine : garterexProp
{
    /// <summary>
    /// Sampled with 0 at the edge of the blast radius and 1 at its centre.
    /// </summary>
    public AnimationCurve DistanceMultiplierCurve01 = new AnimationCurve();

    public SpriteRenderer LeavesRenderer;
    public ParticleSystem LeavesExplodeEffect;

    public SpriteRenderer BodyRenderer;
    public ParticleSystem BodyExplodeEffect;
    public ParticleSystem BodyTrail;

    public Transform ExplodePoint;

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 P;
        public int Percentage;

        public void ReadFrom(BytePacket bytePacket)
        {
            P = bytePacket.ReadVector2();
            // Percentage is packed within 0 to 100, matching WriteTo.
            Percentage = bytePacket.ReadInt(0, 100);
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(P);
            bytePacket.WriteInt(Percentage, 0, 100);
        }
    }

    /// <summary>
    /// Shared by all mines; each Setup pushes its leaves 0.05 further along z than the previous
    /// mine's.
    /// </summary>
    private static int FinalIndex = 0;
    /// <summary>
    /// True from Setup until Out, choosing the growing branch or the falling branch in
    /// GeneralForwardOnce.
    /// </summary>
    private bool isInitialized;

    private Rigidbody2D rigidbody2D;
    private Collider2D collider2D;
    private Transform animatedPart;
    private Animator animator;
    private Transform explodePart;

    private const float SmallScale = 0.6f;
    private const float BigScale = 3f;
    
    private const float SmallScaleDamage = 0.6f;
    private const float BigScaleDamage = 3f;

    private const float PCDamageMin = 800f;
    private const float PCDamageMax = 1600f;

    private const float PlayerDamageMax = 800f;
    private const float PlayerDamageMin = 800f;

    private int alivePercentage;
    /// <summary>
    /// Steps to reach full size and end; TimeArrange is the steps before the mine can pop,
    /// MaxFallAlive the steps it lives after popping.
    /// </summary>
    private const int MaxAlive = 480;
    private const int TimeArrange = 30;
    private int aliveTime;
    private const int MaxFallAlive = 20;
    private int fallAliveTime;
    private const float OutVelocityY = 12f;

    private bool GenOver;

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        collider2D = GetComponentInChildren<Collider2D>(true);
        animatedPart = transform.Find("AnimatedPart");
        animator = animatedPart.GetComponent<Animator>();
        explodePart = transform.Find("ExplodePart");
        alivePercentage = 0;
    }

    private void Update()
    {
        // Example: alivePercentage 50 gives a body scale of 1.8 and an explode part scale of 3.6,
        // twice the blast radius.
        animatedPart.localScale = Vector3.one * Mathf.Lerp(SmallScale, BigScale, alivePercentage / 100f);
        explodePart.localScale = Vector3.one * 2 * Mathf.Lerp(SmallScaleDamage, BigScaleDamage, alivePercentage / 100f);
    }

    protected override void Setup()
    {
        var leavesSkin = LeavesExplodeEffect.GetComponent<garterexSimpleSkin>();
        leavesSkin.Set(Owner.Presentation.CurrentSkinIndex);
        LeavesRenderer.transform.Translate(0f, 0f, FinalIndex * 0.05f);
        FinalIndex++;
        LeavesRenderer.flipX = UnityEngine.Random.value > 0.5f;
        isInitialized = true;
    }

    public override void GeneralForwardOnce()
    {
        if (isInitialized)
        {
            aliveTime++;

            // Integer percentage: aliveTime 240 gives 50, 480 gives 100 and sets GenOver.
            alivePercentage = (int) (100f * aliveTime / MaxAlive);

            if (aliveTime == MaxAlive) GenOver = true;

            if (aliveTime >= TimeArrange)
            {
                // Looks up the active pawn for the opposite of Owner.LeftOrRight.
                var anotherPlayer = p2pNetEntityManager.GetActivePawnByTeam(!Owner.LeftOrRight);
                if (anotherPlayer)
                {
                    var scaleFactor = Mathf.Lerp(SmallScale, BigScale, alivePercentage / 100f);
                    var anotherPlayerPosition = anotherPlayer.transform.position;
                    // Pops when that pawn is below y = 0 and horizontally within 0.8 times the
                    // current scale; at 50 percent that is 1.44 units.
                    var isAboveGround = anotherPlayerPosition.y < 0f;
                    var isOpenInRange = Mathf.Abs(transform.position.x - anotherPlayerPosition.x) < .8f * scaleFactor;
                    var needOut = isAboveGround && isOpenInRange;
                    if (needOut)
                    {
                        Out();
                        return;
                    }
                }
            }
        }
        else
        {
            // After Out the mine lives 20 more steps.
            fallAliveTime++;
            if (fallAliveTime == MaxFallAlive) GenOver = true;
        }
    }

    public override void Destroy()
    {
        BodyExplodeEffect.Play(true);

        LeavesExplodeEffect.Play(true);

        // Detaching lets the particles keep playing after the mine's GameObject is destroyed.
        BodyExplodeEffect.transform.parent = null;
        LeavesExplodeEffect.transform.parent = null;
        BodyTrail.transform.transform.parent = null;

        TimeScaleDOTween.DelayedCall(TimeScaleTree.ScaleType.General, 1f, DestroyAllParticles);

        Destroy(gameObject);

        // Object.Destroy is deferred to the end of the frame, so the damage pass can still read
        // the transform and ExplodePoint.
        AudioAfterDestroy();
    }

    private void AudioAfterDestroy()
    {
        garterexAudio.SetRTPC("LuoBoMinePercentage", alivePercentage, gameObject);
        garterexAudio.Play("Play_LuoBo_3", gameObject);

        // Same radius the explode part shows, so the visual blast matches the damage area.
        var radius = Mathf.Lerp(SmallScaleDamage, BigScaleDamage, alivePercentage / 100f);
        Vector2 center = ExplodePoint.position;
        // Hits are capped by the length of the three-slot shared colliders array.
        var count = Physics2D.OverlapCircleNonAlloc(center, radius, colliders, 256);
        Utility.DrawCircle(center, radius, Color.cyan, 2f);
        for (var i = 0; i < count; i++)
        {
            var target = colliders[i].attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            var targetCenter = target.Rigidbody.worldCenterOfMass;
            var distance = Vector2.Distance(targetCenter, center);
            Debug.DrawLine(targetCenter, center, Color.yellow, 2f);
            // Example: a target 1 unit from the centre of a 2-unit blast samples the curve at 0.5.
            var multiplier = DistanceMultiplierCurve01.Evaluate(Mathf.Clamp01(1f - distance / radius));
            // At 50 percent, maxDamage is 1200 and minDamage 800; with a multiplier of 0.5 the
            // damage is 1000, halved to 500 for the owner's team.
            var maxDamage = (int) Mathf.Lerp(PCDamageMin, PCDamageMax, alivePercentage / 100f);
            var minDamage = (int) Mathf.Lerp(PlayerDamageMin, PlayerDamageMax, alivePercentage / 100f);
            var damage = (int) Mathf.Lerp(minDamage, maxDamage, multiplier);
            if (target.Team == Owner.Team)
            {
                damage = (int) (0.5f * damage);
            }

            var direction = (Vector2) transform.position - targetCenter;
            // Reported hit point lies a tenth of the way from the target's centre of mass toward
            // the mine.
            target.ApplyChange(ChangeType.SmallHurt, damage, targetCenter + direction * 0.1f, direction);
        }
    }

    /// <summary>
    /// Static overlap buffer shared by every mine.
    /// </summary>
    private static readonly Collider2D[] colliders = new Collider2D[3];

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            P = transform.position,
            Percentage = alivePercentage,
        };
    }

    public override void Rewind(ISnapshotCustomData a)
    {
        var data = (SyncDataStruct) a;
        transform.position = data.P;
        alivePercentage = data.Percentage;
    }

    public override bool GeneralAfterSimulate()
    {
        return GenOver;
    }

    /// <summary>
    /// Switches the mine from its growing state to a falling one: collider off, dynamic body with
    /// upward speed 12 and gravity scale 2, and the Out animation; GeneralForwardOnce then counts
    /// fall steps.
    /// </summary>
    private void Out()
    {
        isInitialized = false;
        collider2D.enabled = false;

        LeavesExplodeEffect.Play(true);

        // Out
        rigidbody2D.velocity = Vector2.up * (int) Mathf.Lerp(OutVelocityY, OutVelocityY, 1f - alivePercentage / 100f);
        rigidbody2D.isKinematic = false;
        rigidbody2D.gravityScale = 2f;
        animator.SetTrigger("Out");

        // Effects
        a3EffectPool.Spawn("ExplosionBrown", transform.position, Quaternion.identity);
        // Sound
        garterexAudio.SetRTPC("LuoBoMinePercentage", alivePercentage, gameObject);
        garterexAudio.Play("Play_LuoBo_2", gameObject);
    }

    private void DestroyAllParticles()
    {
        Destroy(LeavesExplodeEffect.gameObject);
        Destroy(BodyExplodeEffect.gameObject);
        Destroy(BodyTrail.gameObject);
    }
}
