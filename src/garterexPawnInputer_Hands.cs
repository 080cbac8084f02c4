/*
 * Feeds one physical input device to one pawn. Each fixed step it anchors the device's stick at
 * the pawn center, sends the normalized stick and the Sa and Ult button states through
 * p2pInputEventSender, and scales the HUD cursor distance by the stick length. SetPawn also routes
 * the weapon's TriggerVibration event back to the device.
 */
using System.Collections;
using OPS.Obfuscator.Attribute;
using EvroVel.Tool;
using UnityEngine;

#region Enumerates

#endregion

#region AutoCodeGen

#endregion

public class garterexPawnInputer_Hands : MonoBehaviour
{
    private garterexInputDevice _inputDevice;

    private bool _manualDestroy;

    private garterexPawn _pawn;

    private garterexHUDCursor _cursor;

    private Vector2 _lastStick;
    private float _lastStickWeaponAngle;

    public static garterexPawnInputer_Hands Create(garterexInputDevice inputDevice)
    {
        var pawnInputer = new GameObject($"PawnInputer device{inputDevice.Id}");
        var handsInputer = pawnInputer.AddComponent<garterexPawnInputer_Hands>();
        handsInputer._inputDevice = inputDevice;
        return handsInputer;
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
            _pawn.Weapon.TriggerVibration -= VibrateHand;
            p2pInputEventSender.SendPawnInput(_pawn, Vector2.zero, false, false, false, false);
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

    // Start is called before the first frame update
    void Start()
    {
    }

    void FixedUpdate()
    {
        if (!_pawn)
        {
            return;
        }

        // The origin is refreshed every step, before the stick is read, so it follows the moving
        // pawn.
        _inputDevice.StickOrigin = _pawn.GetCenter();

        p2pInputEventSender.SendPawnInput(
            _pawn,
            _inputDevice.Stick.normalized,
            _inputDevice.OnSa,
            _inputDevice.OnSaStay,
            _inputDevice.OnUlt,
            _inputDevice.OnUltStay);

        // The length comes from the raw stick, before normalizing, and is passed to Utility.Remap
        // with source range 0 to 1280 and target range 1 to 18. _cursor exists here because
        // SetPawn, the only setter of _pawn, always creates one.
        var length = _inputDevice.Stick.magnitude;
        _cursor.DistanceToPawnMultiplier = Utility.Remap(length, 0.0f, 1280.0f, 1.0f, 18.0f);
    }

    void OnDestroy()
    {
        var _ = garterexGame.Instance.DestroyAssert;
    }

    /// <summary>
    /// Unsubscribes from the old weapon before subscribing to the new one, so the previous pawn no
    /// longer vibrates this device; Destroy unsubscribes the same way.
    /// </summary>
    public void SetPawn(garterexPawn pawn)
    {
        if (_pawn != null)
        {
            _pawn.Weapon.TriggerVibration -= VibrateHand;
        }
        _pawn = pawn;
        _pawn.Weapon.TriggerVibration += VibrateHand;
        if (_cursor)
        {
            Destroy(_cursor.gameObject);
        }
        _cursor = garterexHUDManager.Instance.CreateCursor(_pawn);
    }

    /// <summary>
    /// Waits 0.1 seconds of scaled time before passing the duration to the device.
    /// </summary>
    IEnumerator Vibrating(float Duration)
    {
        yield return new WaitForSeconds(0.1f);
        _inputDevice.Vibrate(Duration);
    }

    void VibrateHand(float duration)
    {
        StartCoroutine(Vibrating(duration));
    }
}
