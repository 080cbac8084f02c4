/*
 * Runs a thrown seed that flies with its spawn velocity, stays within the map's horizontal bounds,
 * and on reaching ground height ends and plants a LuoBoMine where it landed. Setup reads velocity
 * from CreateData, and GeneralForwardOnce clamps x and sets GenOver once y is at or below -5.6.
 * Destroy plays a speed-dependent sound, detaches and stops its trailing effect, removes that
 * effect half a second later, spawns an explosion and asks the owner to create the mine. Snapshots
 * carry position and velocity.
 */
using System;
using EvroVel.Tool;
using P2p;
using UnityEngine;

public class garterexProp_LuoBoSeed : garterexProp
{
    [NonSerialized]
    public int Damage = 1000;

    [NonSerialized] public float Ratio01 = 1f;

    public struct CreateDataStruct : ISnapshotCustomData
    {
        public Vector2 Velocity;

        public void ReadFrom(BytePacket bytePacket)
        {
            Velocity = bytePacket.ReadVector2();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(Velocity);
        }
    }

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 P;
        public Vector2 V;

        public void ReadFrom(BytePacket bytePacket)
        {
            P = bytePacket.ReadVector2();
            V = bytePacket.ReadVector2();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(P);
            bytePacket.WriteVector2(V);
        }
    }

    private readonly Collider2D[] colliders = new Collider2D[2];

    private const float MaxLifeTime = 5f;
    public ParticleSystem DelayDestroyEffect;

    private Rigidbody2D rigidbody2D;
    private Collider2D collider2D;

    private Vector2 spawnPosition;

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        collider2D = GetComponentInChildren<Collider2D>();
    }

    protected override void Setup()
    {
        var setupData = (CreateDataStruct) CreateData;
        rigidbody2D.velocity = setupData.Velocity;
        spawnPosition = transform.position;
    }

    private bool GenOver;

    private const float MapHalfSize = 12.5f;
    private const float MapPositionY = -5.6f;

    public override void GeneralForwardOnce()
    {
        var p = (Vector2) transform.position;
        // Example: x = 13 is pulled back to 12.5; the seed can never leave -12.5 to 12.5
        // horizontally.
        p.x = Mathf.Clamp(p.x, -MapHalfSize, MapHalfSize);
        transform.position = p;
        // GenOver is only raised here and in DestroyThis; GeneralAfterSimulate reports it.
        if (p.y <= MapPositionY) GenOver = true;
    }

    public override void Destroy()
    {
        // Sound is set before removal so it reads the seed's current speed.
        AudioAfterDestroy();

        // Detached so the effect can finish fading after the seed is gone.
        DelayDestroyEffect.transform.parent = null;
        DelayDestroyEffect.Stop(true);
        TimeScaleDOTween.DelayedCall(TimeScaleTree.ScaleType.General, 0.5f, DestroyAllParticles);

        Destroy(gameObject);


        // The local reads the landing position; destruction is deferred to the end of the frame,
        // so the transform is still readable.
        var spawnPosition = transform.position;
        a3EffectPool.Spawn("ExplosionBrown", spawnPosition, Quaternion.identity);
        // The mine is placed at the landing x on ground height -5.6, with rotation 0 and no create
        // data.
        Owner.CreateProp(PropType.LuoBoMine, new Vector2(spawnPosition.x, MapPositionY * 1f), 0f, null);
    }

    private void AudioAfterDestroy()
    {
        var velocityMagnitude = rigidbody2D.velocity.magnitude;
        garterexAudio.SetRTPC("LuoBoSeedSpeed", velocityMagnitude, gameObject);
        garterexAudio.Play("Play_LuoBo_1", gameObject);
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            P = transform.position,
            V = rigidbody2D.velocity,
        };
    }

    public override void Rewind(ISnapshotCustomData a)
    {
        var data = (SyncDataStruct) a;
        transform.position = data.P;
        rigidbody2D.velocity = data.V;
    }

    public override bool GeneralAfterSimulate()
    {
        return GenOver;
    }

    /// <summary>
    /// Raises GenOver so the next GeneralAfterSimulate ends the seed.
    /// </summary>
    private void DestroyThis()
    {
        GenOver = true;
    }

    private void DestroyAllParticles()
    {
        Destroy(DelayDestroyEffect.gameObject);
    }
}
