/*
 * Draws a faded aim marker beside one pawn. Each frame it reads the pawn's pending weapon joystick
 * and fades in only while the stick is pushed and the pawn is alive. It places the trail at a
 * fixed distance along the last aim direction and tints it by team. The world aim point goes
 * through the battle camera's viewport into the HUD camera's world space, so both singletons must
 * exist. SetPawn has to be called before Start, because refreshPos reads the pawn directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class garterexHUDCursor : MonoBehaviour
{
    private garterexPawn pawn;

    /// <summary>
    /// Holds the last non-zero stick direction, so on release the cursor fades out where it was
    /// instead of jumping to the pawn's center.
    /// </summary>
    private Vector2 aimDirection;

    private const float VisibleAlpha = 0.4f;

    public float DistanceToPawn = 0.6f;
    public float DistanceToPawnMultiplier = 1f;

    public Color Color1P;
    public Color Color2P;

    public RectTransform TrailTransform;
    public CanvasGroup CanvasGroup;
    public Image Image;


    private void Awake()
    {
        // Starts invisible; refreshPos raises alpha toward VisibleAlpha.
        CanvasGroup.alpha = 0;
    }

    private void Start()
    {
        refreshPos();
        transform.localScale = Vector3.one;
    }

    private void Update()
    {
        if (pawn)
        {
            refreshPos();
            if (pawn.Team == 0)
            {
                Image.color = Color1P;
            }
            else
            {
                Image.color = Color2P;
            }
        }
    }

    private void refreshPos()
    {
        float targetAlpha;
        if (pawn.PendingWeaponJoystick == Vector2.zero || !pawn.IsBattleAlive)
        {
            targetAlpha = 0;
        }
        else
        {
            targetAlpha = VisibleAlpha;
            aimDirection = pawn.PendingWeaponJoystick;
        }
        // Moves at 2 alpha per second of general time, so a fade from 0 to 0.4 takes 0.2 s.
        CanvasGroup.alpha = Mathf.MoveTowards(CanvasGroup.alpha, targetAlpha, 2 * TimeScaleTree.GeneralDeltaTime);
        Vector2 aimPoint = pawn.GetCenter() + aimDirection * (DistanceToPawn * DistanceToPawnMultiplier);
        Vector3 viewportPoint = garterexBattleCamera.Instance.WorldToViewportPoint(aimPoint);
        Vector3 worldPoint = garterexHUDManager.Instance.ViewportToWorldPoint(viewportPoint);
        TrailTransform.position = worldPoint;
        // The aim direction turned 90° about z becomes the up vector, which leaves the trail's
        // right axis pointing along the aim.
        Vector3 trailUp = Quaternion.AngleAxis(90f, Vector3.forward) * aimDirection;
        TrailTransform.rotation = Quaternion.LookRotation(Vector3.forward, trailUp);
        float angleToWeapon = Vector2.Angle(TrailTransform.right, pawn.Weapon.transform.right);
        // Angle 0° gives scale 1, 90° gives 1.5 and 180° gives 2, so the trail stretches as the
        // weapon lags behind the aim.
        float trailScaleY = Mathf.Lerp(1f, 2f, angleToWeapon / 180f);
        TrailTransform.localScale = new Vector3(1.5f, trailScaleY, 1f);
    }

    public void SetPawn(garterexPawn targetPawn)
    {
        pawn = targetPawn;
    }
}
