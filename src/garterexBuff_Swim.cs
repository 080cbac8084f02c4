/*
 * Turns the pawn into a swimming fish form. On awake it saves the gravity scale and the pawn and
 * weapon masses, then overrides them. It also hides the head, turns off the run animation and
 * swaps the collider. It sets InfiniteSt and NoDown, spawns a fish-head effect that matches the
 * skin, makes its camera target the UI anchor and starts a looping sound. Each step pushes the
 * weapon forward and eases the render part toward the weapon's rotation; Rewind does only the
 * easing. Destroy writes back the saved values and clears the flags.
 */
using UnityEngine;

[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_Swim : garterexBuff
{
    private const float WeaponVelocity = 5f;
    private const float PawnMass = 0.5f;
    private const float WeaponMass = 0.05f;

    private garterexPawn _pawn;
    /// <summary>
    /// These are read in OnAwakeBuff before they are overwritten and written back in OnDestroyBuff,
    /// so awake must run before destroy.
    /// </summary>
    private float _originalPawnMass;
    private float _originalWeaponMass;
    private float _originalGravityScale;

    private a3EffectObject _effectObject;

    private Animator _animator;
    private Transform _renderPart;
    private Transform _cameraTarget;
    private static readonly int ShotHash = Animator.StringToHash("Shot");
    protected override void OnAwakeBuff()
    {
        _pawn = (garterexPawn)Owner;

        _originalGravityScale = _pawn.Rigidbody.gravityScale;
        // A zero gravity scale lets the pawn float for the whole buff.
        _pawn.Rigidbody.gravityScale = 0.0f;
        
        _originalPawnMass = _pawn.Rigidbody.mass;
        _originalWeaponMass = _pawn.Weapon.Rigidbody.mass;
        _pawn.Rigidbody.mass = PawnMass;
        _pawn.Weapon.Rigidbody.mass = WeaponMass;

        _pawn.Presentation.HeadRenderer.gameObject.SetActive(false);

        _pawn.PresentComp.ShowRunAnimation = false;

        _effectObject = a3EffectPool.Spawn("FishHead", Owner.Transform.position + Vector3.up * 0.3f,
            Owner.Transform.rotation,Owner.Transform);
        foreach (var skin in _effectObject.GetComponentsInChildren<garterexSimpleSkin>())
        {
            skin.Set(_pawn.Presentation.CurrentSkinIndex);
        }

        _renderPart = _effectObject.transform.Find("RenderPart");
        // Points the render part's right axis upward at spawn. Each step then turns it toward the
        // weapon's rotation.
        _renderPart.right = Vector3.up;
        _cameraTarget = _renderPart.Find("CameraTarget");

        _animator = _effectObject.GetComponent<Animator>();

        _pawn.PhysicalComp.OnUltChangePawnCollider(true);
        _pawn.NumericalComp.InfiniteSt = true;
        _pawn.NumericalComp.NoDown = true;

        _pawn.SetUiAnchor(_cameraTarget, _effectObject.GetComponentsInChildren<Renderer>());

        garterexAudio.Play("Play_dongyu_2_loop",_pawn.gameObject);
    }

    protected override void OnGetCustomData(ISnapshotCustomData snapshotCustomData)
    {
    }
    
    /// <summary>
    /// Starts at 0, so the first step drops it to -1 and pushes at once. After that the clock goes
    /// 3, 2, 1, 0, so a push comes every third step.
    /// </summary>
    private int _aimWeaponVelocityClock;
    private const int AimWeaponVelocityClockStep = 3;
    
    protected override bool OnForwardOnce()
    {
        var weaponTrans = _pawn.Weapon.transform;

        _aimWeaponVelocityClock--;
        if(_aimWeaponVelocityClock <= 0)
        {
            _aimWeaponVelocityClock = AimWeaponVelocityClockStep;
            // Weapon velocity is set to 5 along its right axis rather than added, so the push
            // never builds up speed.
            _pawn.Weapon.Rigidbody.velocity = weaponTrans.right * WeaponVelocity;
        }


        // A lerp factor of 0.333 closes about a third of the remaining rotation each step, so the
        // render part trails the weapon smoothly.
        _renderPart.rotation = Quaternion.Lerp(_renderPart.rotation, weaponTrans.rotation, 0.333f);


        return false;
    }

    /// <summary>
    /// Only the visual easing runs during a rewind. The weapon push and its clock are left
    /// unchanged.
    /// </summary>
    public override void Rewind(ISnapshotCustomData snapshotCustomData)
    {
        var weaponTrans = _pawn.Weapon.transform;

        _renderPart.rotation = Quaternion.Lerp(_renderPart.rotation, weaponTrans.rotation, 0.333f);
    }

    protected override void OnDestroyBuff()
    {
        _pawn.PhysicalComp.OnUltChangePawnCollider(false);

        _pawn.Rigidbody.mass = _originalPawnMass;
        _pawn.Rigidbody.gravityScale = _originalGravityScale;
        _pawn.Weapon.Rigidbody.mass = _originalWeaponMass;

        _pawn.Presentation.HeadRenderer.gameObject.SetActive(true);

        _pawn.PresentComp.ShowRunAnimation = true;

        _pawn.NumericalComp.InfiniteSt = false;
        _pawn.NumericalComp.NoDown = false;
        _effectObject.Stop();
        // Clears the UI anchor set in OnAwakeBuff.
        _pawn.SetUiAnchor(null, null);

        garterexAudio.Stop("Play_dongyu_2_loop",_pawn.gameObject);
    }

    /// <summary>
    /// Fires the Shot trigger on the fish effect's animator. _animator is assigned only in
    /// OnAwakeBuff, so this must come after awake.
    /// </summary>
    public void Shot() {
        _animator.SetTrigger(ShotHash);
    }
}
