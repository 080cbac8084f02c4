/*
 * Drives a pawn's body collider and weapon rigidbody each step. While the pawn is battle-alive,
 * OnMomentForward tilts the body collider for the stamina state, then either steers the weapon
 * toward the joystick angle or lets it coast, turns it to face the rival and caps its spin; when
 * the pawn is dead, the weapon only drops. OnMomentForwardMovementProperty separately linecasts
 * along the weapon and the grip and counts consecutive steps that hit another weapon-layer
 * collider, calling TestHackHandleColliderBug at 30. HackAwake must run first, since it finds the
 * colliders and creates both MovementProperty objects.
 */
using P2p;
using UnityEngine;

public class garterexPawnComponent_Physical : MonoBehaviour
{
    [HideInInspector]
    [Range(0, 1)]
    public float WeaponInertiaK01 = 0.666f;
    public float WeaponSpeedDamp01;

    /// <summary>
    /// Static, so the single speed of 720 degrees per second applies to every pawn.
    /// </summary>
    [System.NonSerialized]
    public static float WeaponSpeed = 720;

    private MovementProperty _pawnMovementProperty;
    public MovementProperty PawnMovementProperty => _pawnMovementProperty;
    private MovementProperty _weaponMovementProperty;
    public MovementProperty WeaponMovementProperty => _weaponMovementProperty;

    private a3Collider _pawnCollider;
    private CapsuleCollider2D _pawnBodyCollider;

    /// <summary>
    /// Consecutive steps in which Detect found a hit on the weapon line and on the grip line; a
    /// clear step resets each counter.
    /// </summary>
    private int _hackWeaponHeadColliderFrameTimer;
    private int _hackPawnWeaponColliderFrameTimer;
    private const int HowManyFrameHack = 30;

    private garterexPawn _pawn;
    public void HackAwake(garterexPawn pawn)
    {
        _pawn = pawn;
        _pawnCollider = _pawn.GetComponentInChildren<a3Collider>();
        _pawnBodyCollider = _pawnCollider.GetComponent<CapsuleCollider2D>();
        _pawnMovementProperty = new MovementProperty();
        _weaponMovementProperty = new MovementProperty();
    }

    public void Setup()
    {
    }

    public void OnMomentForward()
    {
        if (_pawn.IsBattleAlive)
        {
            StandByStateRotationRefresh();
            MomentRotateWeapon();
        }
        else if (_pawn.IsBattleDead)
        {
            MomentDieWeapon();
        }
    }

    public void OnMomentForwardMovementProperty()
    {
        if (_pawn.IsBattleAlive)
        {
            MomentRotateWeaponVerticalAffected(true);
        }
        else if (_pawn.IsBattleDead)
        {
            MomentRotateWeaponVerticalAffected(false);
        }
    }
    
    public void Die(bool hideWeapon)
    {
        _pawnCollider.gameObject.SetActive(false);
        if (hideWeapon)
        {
            _pawn.Weapon.gameObject.SetActive(false);
        }
        else
        {
            _pawn.Weapon.Joint.enabled = false;
        }
    }

    /// <summary>
    /// Sets the transform as well as the rigidbody, so both agree at once. The movement property is
    /// re-seeded with the snapshot's velocity at the weapon head.
    /// </summary>
    public void RewindWeaponPosRotXY(PawnWeaponSnapshot snapshot)
    {
        // A missing pawn or weapon only logs and skips the rewind.
        if (!_pawn || !_pawn.Weapon)
        {
            Debug.Log("unknown exception protection: " + _pawn + " " + (_pawn ? _pawn.Weapon : null));
            return;
        }

        var r = _pawn.Weapon.Rigidbody;
        r.transform.SetPositionAndRotation(snapshot.Position, Quaternion.Euler(0, 0, snapshot.Rotation));
        r.position = snapshot.Position;
        r.rotation = snapshot.Rotation;
        r.velocity = snapshot.Velocity;
        r.angularVelocity = snapshot.AngularVelocity;
        _pawn.Weapon.SetFace(snapshot.FaceLeftOrRight);
        _pawn.WeaponMovementProperty.RecordVelocity(snapshot.MoveVelocity, _pawn.Weapon.WeaponHeadPos);

        if (p2pWorldClient.Instance.DrawServerState)
        {
            var dir = Quaternion.Euler(0, 0, snapshot.Rotation) * Vector2.right;
            Debug.DrawLine(snapshot.Position, snapshot.Position + (Vector2)dir * 3, Color.green,
                p2pWorldClient.Instance.ServerStateDuration);
        }
    }
    
    /// <summary>
    /// Restores the body's position and velocity and the pending joystick; the weapon pose is
    /// restored separately by RewindWeaponPosRotXY.
    /// </summary>
    public void RewindAlive(PawnAliveSnapshot snapshot)
    {
        _pawn.transform.position = snapshot.Position;
        _pawn.Rigidbody.position = snapshot.Position;
        _pawn.Rigidbody.velocity = snapshot.Velocity;
        _pawn.MovementProperty.RecordVelocity(snapshot.MoveVelocity, _pawn.transform.position);

        _pawn.SetWeaponJoystick(snapshot.PendingWeaponJoystick);
        
        if (p2pWorldClient.Instance.DrawServerState)
        {
            p2pWorldClient.DrawLine(snapshot.Position, Vector2.one, Color.yellow, p2pWorldClient.Instance.ServerStateDuration);
        }
    }
    
    private void StandByStateRotationRefresh()
    {
        var stState = _pawn.NumericalComp.CurrentStState;
        if (stState == garterexPawn.StState.Normal)
        {
            _pawnCollider.transform.eulerAngles = Vector3.zero;
        }
        else if (stState == garterexPawn.StState.Overworked)
        {
            _pawnCollider.transform.eulerAngles = Vector3.zero;
        }
        else if (stState == garterexPawn.StState.Down)
        {
            // Down lays the body collider on its side: -90° about z when FaceLeftOrRight is true,
            // +90° otherwise.
            _pawnCollider.transform.eulerAngles = (_pawn.Presentation.FaceLeftOrRight ? -1 : 1) * 90 * Vector3.forward;
        }

        // Recaptures the body's velocity on every alive step, whatever the state.
        _pawnMovementProperty.RecaptureVelocity(_pawn.transform.position);
    }

    private void MomentRotateWeapon()
    {
        var weapon = _pawn.Weapon;
        var rotateDir = _pawn.WeaponRotateDir;
        var dir = _pawn.PendingWeaponJoystick;
        // Active steering needs input enabled, a stick beyond 0.1 magnitude (0.01 squared), a
        // non-zero rotation direction and a pawn not Down; otherwise the weapon coasts.
        var controllerAvailable = _pawn.ReceiveInput && dir.sqrMagnitude > 0.01f && rotateDir != 0 &&
                                  _pawn.CurrentStState != garterexPawn.StState.Down;
        if (controllerAvailable)
        {
            MomentRotateWeaponActive(rotateDir, dir);
        }
        else
        {
            MomentRotateWeaponInertia();
        }

        // While not Down, the weapon faces the rival's head horizontally; when Down it keeps its
        // last facing.
        if (_pawn.CurrentStState != garterexPawn.StState.Down && _pawn.RivalPawn)
        {
            var toRival = _pawn.RivalPawn.Presentation.HeadRenderer.transform.position - _pawn.transform.position;
            weapon.SetFace(toRival.x < 0);
            weapon.SetFace(toRival.x < 0);
        }
        
        _weaponMovementProperty.RecaptureVelocity(_pawn.Weapon.WeaponHeadPos);
        // Spin is capped to ±1024 degrees per second after either steering or coasting.
        weapon.Rigidbody.angularVelocity = Mathf.Clamp(weapon.Rigidbody.angularVelocity, -1024, 1024);
    }

    /// <summary>
    /// Sets the angular velocity directly. Speed ramps with the angle gap up to 60°. Within 15° the
    /// weapon turns the short way toward the stick; beyond that it turns in rotateDir. A 30° gap
    /// with rotateDir 1 and no damp gives rate 0.5, so 720 × 0.5 = 360 degrees per second.
    /// Overworked scales this further by the overworked ratio remapped onto 0.9..0.7.
    /// </summary>
    private void MomentRotateWeaponActive(int rotateDir, Vector2 dir)
    {
        var weapon = _pawn.Weapon;
        var cos = Vector2.Angle(Vector2.right, dir);
        if (dir.y < 0)
        {
            cos = 360f - cos;
        }

        var r = -Mathf.DeltaAngle(cos, weapon.Rigidbody.rotation);
        var absR = Mathf.Abs(r);
        var rate = Mathf.Clamp01(absR / 60f);
        var to = Mathf.Sign(r);
        if (absR < 15)
        {
            to = Mathf.Sign(r);
        }
        else
        {
            to = rotateDir;
        }

        weapon.Rigidbody.angularVelocity = to * WeaponSpeed * (1 - WeaponSpeedDamp01) * rate;
        if (_pawn.CurrentStState == garterexPawn.StState.Overworked)
        {
            weapon.Rigidbody.angularVelocity *= EvroVel.Tool.Utility.Remap(_pawn.StOverworkedRatio, 0, 1, 0.9f, 0.7f);
        }
    }
    
    /// <summary>
    /// Without input the spin decays by WeaponInertiaK01 each step (0.666 turns 300 into about
    /// 200), and a small downward force is applied.
    /// </summary>
    private void MomentRotateWeaponInertia()
    {
        var weapon = _pawn.Weapon;
        weapon.Rigidbody.angularVelocity *= WeaponInertiaK01;
        weapon.Rigidbody.AddForce(Vector2.down);
    }

    private void MomentDieWeapon()
    {
        var weapon = _pawn.Weapon;
        weapon.Rigidbody.AddForce(Vector2.down);
        _weaponMovementProperty.RecaptureVelocity(weapon.WeaponHeadPos);
        weapon.Rigidbody.angularVelocity = Mathf.Clamp(weapon.Rigidbody.angularVelocity, -1024, 1024);
    }
    
    /// <summary>
    /// Linecasts from the weapon origin to the far end of the grip box, and, when checkGripCollider
    /// is set, from the weapon origin to the hands. Each step with a hit counts up, logs past 15
    /// and at 30 calls TestHackHandleColliderBug and restarts; any clear step resets the count.
    /// Dead pawns skip the check toward the hands.
    /// </summary>
    private void MomentRotateWeaponVerticalAffected(bool checkGripCollider)
    {
        var gripCollider = (BoxCollider2D)_pawn.Weapon.GripCollider;
        var gripColliderTransform = gripCollider.transform;
        var center = (Vector2)_pawn.Weapon.transform.position;
        var length = (Vector2)gripColliderTransform.position + (Vector2)gripColliderTransform.right * gripCollider.size.x;
        var hands = (Vector2)_pawn.Hands.position;
        // debug
        if (_pawn.Weapon.WeaponCollider.enabled && _pawn.Weapon.WeaponCollider.gameObject.activeSelf)
        {
            Debug.DrawLine(center, length, Color.yellow);    
            var detectHit = Detect(center, length);
            if (detectHit)
            {
                _hackWeaponHeadColliderFrameTimer++;
                var parent = detectHit.transform.parent;
                if (_hackWeaponHeadColliderFrameTimer > 15)
                {
                    Debug.LogFormat("weapon head collider bug: {0} {1}/{2} {3}", _pawn.gameObject.name,
                        parent ? parent.name : "", detectHit.name, _hackWeaponHeadColliderFrameTimer);
                }
                // The equality fires once per streak because the counter restarts right after.
                if (_hackWeaponHeadColliderFrameTimer == HowManyFrameHack)
                {
                    Debug.LogError("_hackWeaponHeadColliderFrameTimer == HowManyFrameHack : " + _pawn.gameObject.name);
                    _pawn.Weapon.TestHackHandleColliderBug();
                    _hackWeaponHeadColliderFrameTimer = 0;
                }
            }
            else
            {
                _hackWeaponHeadColliderFrameTimer = 0;
            }
        }

        if (checkGripCollider && _pawn.Weapon.GripCollider.enabled && _pawn.Weapon.GripCollider.gameObject.activeSelf)
        {
            Debug.DrawLine(center, hands, Color.white);
            var detectHitFromGrip = Detect(center, hands);
            if (detectHitFromGrip)
            {
                _hackPawnWeaponColliderFrameTimer++;
                var parent = detectHitFromGrip.transform.parent;
                if (_hackPawnWeaponColliderFrameTimer > 15)
                {
                    Debug.LogFormat("pawn weapon collider bug: {0} {1}/{2} {3}", _pawn.gameObject.name,
                        parent ? parent.name : "", detectHitFromGrip.name, _hackPawnWeaponColliderFrameTimer);
                }
                if (_hackPawnWeaponColliderFrameTimer == HowManyFrameHack)
                {
                    Debug.LogError("_hackPawnWeaponColliderFrameTimer == HowManyFrameHack : " + _pawn.gameObject.name);
                    _pawn.Weapon.TestHackHandleColliderBug();
                    _hackPawnWeaponColliderFrameTimer = 0;
                }
            }
            else
            {
                _hackPawnWeaponColliderFrameTimer = 0;
            }
        }
    }

    public void ManualUpdateWeaponDown()
    {
        if (_pawn.Weapon)
        {
            // Two thirds of the unit downward force used while coasting.
            _pawn.Weapon.Rigidbody.AddForce(Vector2.down * 0.6666f);
        }
    }

    public void ManualLateUpdateWeaponDown()
    {
    }

    /// <summary>
    /// Ult uses a taller capsule raised by 0.25; otherwise the capsule is 0.75 high and centred on
    /// the origin.
    /// </summary>
    public void OnUltChangePawnCollider(bool ult)
    {
        if (ult)
        {
            _pawnBodyCollider.offset = new Vector2(0, 0.25f);
            _pawnBodyCollider.size = new Vector2(0.5f, 1); 
        }
        else
        {
            _pawnBodyCollider.offset = new Vector2(0, 0);
            _pawnBodyCollider.size = new Vector2(0.5f, 0.75f);    
        }
    }

    public void SetPawnBodyCollider(bool b)
    {
        _pawnBodyCollider.enabled = b;
    }

    public void SetGravity(bool enable)
    {
        _pawn.Rigidbody.gravityScale = enable ? 1 : 0;
        _pawn.Weapon.Rigidbody.gravityScale = enable ? 1 : 0;
    }

    /// <summary>
    /// Holds five hits, so Detect sees only the first five hits the linecast reports.
    /// </summary>
    private readonly RaycastHit2D[] _detectResult = new RaycastHit2D[5];

    /// <summary>
    /// Returns the first hit that is a non-trigger collider on the weapon-grip or weapon-head layer
    /// and is not this pawn's own weapon, grip or body collider; returns null if none qualifies.
    /// </summary>
    private Collider2D Detect(Vector2 center, Vector2 length)
    {
        var count = Physics2D.LinecastNonAlloc(center, length, _detectResult);
        for (int i = 0; i < count; i++)
        {
            var other = _detectResult[i];
            if (other.collider.isTrigger)
            {
                continue;
            }

            if (other.collider == _pawn.Weapon.WeaponCollider || other.collider == _pawn.Weapon.GripCollider
                || other.collider == _pawnBodyCollider)
            {
                continue;
            }

            var otherLayer = other.collider.gameObject.layer;
            if (otherLayer != SRLayers.WeaponGripCollider && otherLayer != SRLayers.WeaponHeadCollider)
            {
                continue;
            }

            return other.collider;
        }

        return null;
    }
}
