using System;
using DG.Tweening;
using UnityEngine;

public class garterexDiceHead : MonoBehaviour
{
    public Transform Cube;
    public Transform[] Number;


    public ParticleSystem DiceFire;
    public bool ShowFire;
    public float Radius = 0.5f;

    private int _yellowOrRed;
    private int _myColor;

    public State CurrentState;
    public enum State
    {
        I,
        II,
        III,
        IV,
        V,
        VI,
        Rotating,
        Crazy
    }

    /// <summary>
    /// Base spin in degrees per second on each axis. In the spinning states the y and z parts are
    /// scaled by the sine and cosine of elapsed time.
    /// </summary>
    public Vector3 RotateSpeed = new Vector3(120f,180f,180f);
    private Vector3 _rotateSpeed;
    private Vector3 _originalScale;
    private void Start()
    {
        // The cube's scale at Start becomes the resting scale that DoPerfectScale tweens back to.
        _originalScale = Cube.transform.localScale;
    }


    private void Update()
    {
        // Needs a parent transform, because its local scale is read every frame.
        transform.localScale = transform.parent.localScale;

        switch (CurrentState)
        {
            case State.I:
                Cube.transform.localEulerAngles = new Vector3(0, 0,0);
                break;
            case State.II:
                Cube.transform.localEulerAngles = new Vector3(-90, 0,0);
                break;
            case State.III:
                Cube.transform.localEulerAngles = new Vector3(0,-90,0);
                break;
            case State.IV:
                Cube.transform.localEulerAngles = new Vector3(0,90,0);
                break;
            case State.V:
                Cube.transform.localEulerAngles = new Vector3(0,90,90);
                break;
            case State.VI:
                Cube.transform.localEulerAngles = new Vector3(0,180,90);
                break;
            case State.Rotating:
                // Spin on y and z swings with time. At t = 0, y is 0 and z is the full 180. Near t
                // = 1.57, y is 180 and z is close to 0. x stays at 120.
                var sin = Mathf.Sin(TimeScaleTree.GeneralTimeSinceLoad);
                var cos = Mathf.Cos(TimeScaleTree.GeneralTimeSinceLoad);
                _rotateSpeed =new Vector3(RotateSpeed.x,RotateSpeed.y * sin,RotateSpeed.z * cos);
                Cube.transform.Rotate(_rotateSpeed * TimeScaleTree.GeneralDeltaTime, Space.Self);
                break;
            case State.Crazy:
                var sinCrazy = Mathf.Sin(TimeScaleTree.GeneralTimeSinceLoad);
                var cosCrazy = Mathf.Cos(TimeScaleTree.GeneralTimeSinceLoad);
                _rotateSpeed =new Vector3(RotateSpeed.x,RotateSpeed.y * sinCrazy,RotateSpeed.z * cosCrazy);
                // Crazy uses the same axis pattern six times faster, for example 720 instead of
                // 120 degrees per second on x.
                Cube.transform.Rotate(_rotateSpeed * TimeScaleTree.GeneralDeltaTime * 6f, Space.Self);
                break;
            default:
                // A value outside the listed states throws, so the fire check below is not reached
                // that frame.
                throw new ArgumentOutOfRangeException();
        }

        if (ShowFire)
        {
            // The isStopped and isPlaying checks stop Play and Stop being issued again every
            // frame. The true argument also covers child systems.
            if (DiceFire.isStopped)
                DiceFire.Play(true);
        }
        else
        {
            if (DiceFire.isPlaying)
                DiceFire.Stop(true);
        }
    }

    private Tweener _tween;

    public void DoPerfectScale()
    {
        // Kills a running tween and resets the scale first, so repeated calls restart the pop
        // instead of stacking tweens.
        if (null != _tween && _tween.IsActive())
        {
            _tween.Kill();
            _tween = null;
            Cube.transform.localScale = _originalScale;
        }

        // Jumps to twice unit scale, not twice the resting scale. It then eases in cubic back to
        // _originalScale over 0.33 on the General time scale.
        Cube.transform.localScale = Vector3.one * 2.0f;
        _tween = TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, Cube.transform, _originalScale, 0.33f)
                                 .SetEase(Ease.InCubic);
    }

    [ContextMenu("Hex")]
    private void HexTrans()
    {
        for (int i = 0; i < Number.Length; i++)
        {
            // Element i is turned i × 60° about x, so i = 3 faces 180°. It is then centred and
            // pushed back Radius along its own forward, which places the elements on a ring.
            Number[i].transform.localEulerAngles = Vector3.right * i * 60;
            Number[i].transform.localPosition = Vector3.zero;
            Number[i].transform.position -= Number[i].transform.forward * Radius;
        }
    }

    [ContextMenu("Cube")]
    private void CubeTrans()
    {
        for (int i = 0; i < Number.Length; i++)
        {
            // Indices 0, 1, 5 and 4 step round x by 90°, and 2 and 3 turn ±90° about y, which
            // gives six cube faces. Higher indices keep their current rotation but are still moved
            // below.
            switch (i)
            {
                case 0:
                    Number[i].transform.localEulerAngles = Vector3.right * 0;
                    break;
                case 1:
                    Number[i].transform.localEulerAngles = Vector3.right * 90;
                    break;
                case 5:
                    Number[i].transform.localEulerAngles = Vector3.right * 180;
                    break;
                case 4:
                    Number[i].transform.localEulerAngles = Vector3.right * 270;
                    break;
                case 2:
                    Number[i].transform.localEulerAngles = Vector3.up * 90;
                    break;
                case 3:
                    Number[i].transform.localEulerAngles = Vector3.up * -90;
                    break;
                default:
                    break;
            }

            Number[i].transform.localPosition = Vector3.zero;
            Number[i].transform.position -= Number[i].transform.forward * Radius;
        }
    }
}
