/*
 * Runs the hinged weapon held by the LeiHou child pawn, whose spin is set each step by the pawn
 * through Rigidbody. It stays alive until the pawn's Destroy sets Over, which GeneralAfterSimulate
 * reports. While its head collider touches an enemy body it applies ContinuousHurt of 10 on every
 * physics step the contact lasts, and snapshots carry position, rotation and velocity.
 */
using P2p;
using UnityEngine;

public class garterexProp_LeiHouChildWeapon : garterexProp
{
    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 P;
        public float Rz;
        public Vector2 V;

        public void ReadFrom(BytePacket bytePacket)
        {
            P = bytePacket.ReadVector2();
            Rz = bytePacket.ReadFloat();
            V = bytePacket.ReadVector2();
        }

        public void WriteTo(BytePacket bytePacket)
        {
            bytePacket.WriteVector2(P);
            bytePacket.Write(Rz);
            bytePacket.WriteVector2(V);
        }
    }

    public Collider2D WeaponHeadCollider;
    /// <summary>
    /// Reset to false in Setup and set by the owning pawn's Destroy.
    /// </summary>
    public bool Over;

    private Rigidbody2D rigidbody2D;
    /// <summary>
    /// Point 2.5 units along the weapon's local right axis, also drawn as a red debug line.
    /// </summary>
    private HingeJoint2D joint2D;Vector2 WeaponHeadPos
    {
        get
        {
            var tt = transform;
            Vector2 wp = tt.position + tt.right * 2.5f;
            Debug.DrawLine(tt.position,wp, Color.red);
            return wp;
        }
    }
    public Rigidbody2D Rigidbody => rigidbody2D;

    public HingeJoint2D Joint => joint2D;

    private readonly ContactPoint2D[] contactPoint2Ds = new ContactPoint2D[2];
    
    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        joint2D = GetComponent<HingeJoint2D>();
    }

    protected override void Setup()
    {
        Over = false;
    }

    public override void GeneralForwardOnce()
    {
    }

    public override void Destroy()
    {
        Destroy(gameObject);
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            P = transform.position,
            Rz = transform.eulerAngles.z,
            V = rigidbody2D.velocity,
        };
    }

    public override void Rewind(ISnapshotCustomData a)
    {
        var data = (SyncDataStruct) a;
        transform.position = data.P;
        transform.eulerAngles = new Vector3(0f, 0f, data.Rz);
        rigidbody2D.velocity = data.V;
    }

    public override bool GeneralAfterSimulate()
    {
        return Over;
    }

    /// <summary>
    /// OnCollisionStay2D runs every physics step the contact persists, so damage accumulates; at 10
    /// per step a body with 3000 hp goes below zero after 301 steps.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.GetContacts(contactPoint2Ds)==0) return;
        
        var position= contactPoint2Ds[0].point;
        var normal= contactPoint2Ds[0].normal;

        // otherCollider is this weapon's own collider, so the layer check limits damage to the
        // head rather than any other part.
        var oGameObject = collision.otherCollider.gameObject;
        var tGameObject = collision.collider.gameObject;
        var oLayer = oGameObject.layer;
        var tLayer = tGameObject.layer;
        
        if (oLayer == SRLayers.WeaponHeadCollider && tLayer == SRLayers.GetChangeAndBuff)
        {
            var g = collision.rigidbody.GetComponent<IGetChangeAndBuff>();
            // Same-team bodies take no damage.
            if (Owner.Team == g.Team) return;

            g.ApplyChange(ChangeType.ContinuousHurt, 10, position, normal);
        }
        
    }
}
