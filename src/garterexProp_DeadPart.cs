/*
 * A detached hat, head or body from a pawn. Setup clones the matching owner part under this
 * object, greys its sprite and sets a bland face when those components exist, orients the blood,
 * and launches it. The launch velocity depends on the part and on the owner's LeftOrRight. Each
 * step records the velocity in MovementProperty and caps speed at 15. Collisions with the listed
 * layers bounce the part when it was moving fast enough. GeneralAfterSimulate always returns
 * false, and sync data holds position and velocity.
 */
using P2p;
using UnityEngine;

public class garterexProp_DeadPart : garterexProp
{
    #region CreateData

    public struct CreateDataStruct : ISnapshotCustomData
    {
        public PawnPartType PartType;

        public void ReadFrom(BytePacket bp)
        {
            // Packed as an integer in [0, 3]; reader and writer must use the same bounds.
            PartType = (PawnPartType) bp.ReadInt(0, 3);
        }

        public void WriteTo(BytePacket bp)
        {
            bp.WriteInt((ushort)PartType, 0, 3);
        }
    }
    #endregion

    #region SyncData

    public struct SyncDataStruct : ISnapshotCustomData
    {
        public Vector2 _Position;
        public Vector2 _Velocity;

        public void ReadFrom(BytePacket bp)
        {
            _Position = bp.ReadVector2();
            _Velocity = bp.ReadVector2();
        }

        public void WriteTo(BytePacket bp)
        {
            bp.WriteVector2(_Position);
            bp.WriteVector2(_Velocity);
        }
    }
    #endregion

    public GameObject Blood;
    public Transform CameraTarget;
    private Rigidbody2D _rigidbody2D;
    /// <summary>
    /// Keeps the velocity recorded in GeneralForwardOnce, so OnCollisionEnter2D can bounce using
    /// the pre-impact speed and direction.
    /// </summary>
    private MovementProperty _movementProperty;
    private Renderer[] _allRenderer;
    private Collider2D _col;
    /// <summary>
    /// Null until CreateParts runs from Setup.
    /// </summary>
    public Renderer[] AllRenderer { get { return _allRenderer; } }

    void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _movementProperty = new MovementProperty();
    }

    protected override void Setup()
    {
        var creData = ((CreateDataStruct)CreateData);

        switch (creData.PartType)
        {
            case PawnPartType.Hat:
                CreateParts(Owner.Hat.gameObject);
                // The hat flies straight up at 10.
                _rigidbody2D.velocity = Vector2.up * 10;
                break;
            case PawnPartType.Head:
                // The head renderer is re-enabled before cloning so the clone shows it, and the
                // clone becomes the owner's UI anchor.
                Owner.Presentation.HeadRenderer.gameObject.SetActive(true);
                CreateParts(Owner.Head.gameObject);
                BloodPose(false);

                Owner.SetUiAnchor(CameraTarget, _allRenderer);
                // LeftOrRight true gives (-6, 6) and false gives (6, 6); the body below flies the
                // opposite way, (8, 0) for true.
                _rigidbody2D.velocity = Vector2.up * 6f + 6 * (Owner.LeftOrRight ? -1 : 1) * Vector2.right;
                break;
            case PawnPartType.Body:
                CreateParts(Owner.Body.gameObject);
                BloodPose(true);
                _rigidbody2D.velocity = 8 * (Owner.LeftOrRight ? 1 : -1) * Vector2.right;
                break;
            default:
                Debug.LogError("impossible!");
                break;
        }
    }

    public override void GeneralForwardOnce()
    {
        _movementProperty.RecaptureVelocity(transform.position);
        SpeedLimit();
    }

    public override bool GeneralAfterSimulate()
    {
        SpeedLimit();
        return false;
    }

    void SpeedLimit()
    {
        // ClampMagnitude keeps the direction and caps the length, e.g. (30, 0) becomes (15, 0).
        _rigidbody2D.velocity = Vector2.ClampMagnitude(_rigidbody2D.velocity, 15);
    }

    public override void Destroy()
    {
        Destroy(this.gameObject);
    }

    public override ISnapshotCustomData GetSyncData()
    {
        return new SyncDataStruct
        {
            _Position = transform.position,
            _Velocity = _rigidbody2D.velocity
        };
    }

    public override void Rewind(ISnapshotCustomData customData)
    {
        var syncData = (SyncDataStruct) customData;
        transform.position = syncData._Position;
        _rigidbody2D.velocity = syncData._Velocity;
    }

    void CreateParts(GameObject mirror)
    {
        // Takes the mirror's world pose first, so the clone at zero local offset sits exactly
        // where the original part was.
        transform.position = mirror.transform.position;
        transform.rotation = mirror.transform.rotation;
        // 克隆
        var go = Instantiate(mirror);
        // 设置父节点
        var t = go.transform;
        t.parent = this.transform;
        t.localPosition = Vector2.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        // 单位和物件所在Layer一致
        go.layer = this.gameObject.layer;
        // 碰撞体可用
        var col = go.GetComponent<Collider2D>();
        // Only the clone's root gets this object's layer. The mirror must have a Collider2D on its
        // root, or col is null here.
        col.enabled = true;
        _col = col;

        var inkSpriter = GetComponentInChildren<a3InkSpriterMkIIIRenderer>();
        if (inkSpriter)
        {
            inkSpriter.InkShake = false;
            inkSpriter.SetMultiplier(new Color(0.6f, 0.6f, 0.6f, 0.9f));
        }
        var facePresentation = GetComponentInChildren<a3FacePresentation>();
        if (facePresentation)
        {
            facePresentation.SetFaceLayer1(a3FacePresentation.PawnFaceTypeLayer1.Bland);
        }

        // 保存组件
        _allRenderer = GetComponentsInChildren<SpriteRenderer>(true);
    }

    public void BloodPose(bool v)
    {
        // The blood x rotation is -90 for the body and 90 for the head.
        Blood.SetActive(true);
        Vector3 eulerAngles = Blood.transform.eulerAngles;
        eulerAngles.x = v ? -90 : 90;
        Blood.transform.eulerAngles = eulerAngles;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        var hitObject = coll.collider.gameObject;
        // Contacts on any other layer cause no bounce.
        if (hitObject.layer != SRLayers.Ground
            && hitObject.layer != SRLayers.WeaponHeadCollider 
            && hitObject.layer != SRLayers.WeaponGripCollider 
            && hitObject.layer != SRLayers.GetChangeAndBuff
            && hitObject.layer != SRLayers.Prop0
            && hitObject.layer != SRLayers.Prop1)
        {
            return;
        }

        Vector2 pos, nor;
        // Up to two contacts go into _crashPoints but only the first is used; a collision with no
        // contacts is ignored.
        if (coll.GetContacts(_crashPoints) > 0)
        {
            pos = _crashPoints[0].point;
            nor = _crashPoints[0].normal;
        }
        else
        {
            return;
        }

        // The incoming direction is pulled a third of the way toward -nor before reflecting, so
        // the bounce leaves closer to the normal at 80 % speed. Example: last velocity (10, 0)
        // against normal (-1, 0) gives (-8, 0).
        if (_movementProperty.LastVelocityMagnitude > 2f)
        {
            var shot = (Vector2.Reflect(Vector2.Lerp(_movementProperty.LastVelocity.normalized, -nor, 0.33333f), nor) * _movementProperty.LastVelocityMagnitude * 0.8f);
            _rigidbody2D.velocity = (Vector3)shot;
            a3EffectPool.Spawn("GetGroundSmall", (Vector3)pos, Quaternion.LookRotation(nor));
        }
    }

    /// <summary>
    /// Reused buffer, so collisions allocate no new contact array.
    /// </summary>
    readonly ContactPoint2D[] _crashPoints = new ContactPoint2D[2];
}
