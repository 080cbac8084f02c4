/*
 * Charges up and then bursts a radial knockback. Explode can parent this object to the owner pawn,
 * and it stores the owner and the affect flag before starting the routine. While charging, the
 * routine pushes bodies within ChargingRadius outward every frame. The burst over ExplosionRadius
 * gives pawns other than the owner an input lock and a hitback buff, and overwrites other bodies'
 * velocity. After 2 s of general time the object destroys itself. HitBackAround runs a similar
 * instant burst around a pawn, with no charge, effects or self-destruction.
 */
using System.Collections;
using UnityEngine;

public class garterexHitBackExplosion : MonoBehaviour
{
    private static readonly float MinForce = 5;
    private static readonly float MaxForce = 15;
    private static readonly float ExplosionRadius = 5;

    /// <summary>
    /// When false, the effects and the timing still run but no force, buff or velocity is applied.
    /// </summary>
    private bool affectOthers = true;
    [System.NonSerialized]
    public float ChargingForce = 9;
    [System.NonSerialized]
    public float ChargingRadius = 3;

    private garterexPawn owner;

    public ParticleSystem ChargingEffect;

    public ParticleSystem ChangeOverEffect;

    [ContextMenu("Do")]
    private void DoTest()
    {
        // Editor context-menu test: charges for 5 s with no owner, so every pawn in range is hit.
        Explode(5, null, true);
    }

    public void Explode(float chargeDuration, garterexPawn ownerPawn, bool affect)
    {
        if (ownerPawn)
        {
            // Parenting keeps the charge centered on the owner while it moves.
            transform.parent = ownerPawn.transform;
        }
        owner = ownerPawn;
        affectOthers = affect;
        StartCoroutine(ExplodeRoutine(chargeDuration));
    }

    private IEnumerator ExplodeRoutine(float chargeDuration)
    {
        ChargingEffect.Play(true);
        float t0 = TimeScaleTree.GeneralTimeSinceLoad;
        // Elapsed time uses the TimeScaleTree general clock, so the charge length follows that
        // time scale.
        while (TimeScaleTree.GeneralTimeSinceLoad - t0 < chargeDuration)
        {
            if (affectOthers)
            {
                var cols = Physics2D.OverlapCircleAll(transform.position, ChargingRadius, 279297);

                foreach (Collider2D col in cols)
                {
                    Vector2 diff = (Vector2)(col.transform.position - transform.position);
                    if (col.attachedRigidbody)
                    {
                        // Force is added every frame, a continuous push away from the center. A
                        // collider exactly at the center gets a zero direction and no push.
                        col.attachedRigidbody.AddForce(diff.normalized * ChargingForce);
                    }
                }
            }

            yield return null;
        }

        if (affectOthers)
        {
            var cols = Physics2D.OverlapCircleAll(transform.position, ExplosionRadius, 279297);

            foreach (Collider2D col in cols)
            {
                Vector2 diff = (Vector2)(col.transform.position - transform.position);
                float dis = diff.magnitude;
                // Only the sign of the horizontal offset survives, so the direction is always (±1,
                // 1) normalized, 45° up and away. Mathf.Sign returns 1 for 0, so a collider
                // directly above or below is sent right.
                diff.y = 1;
                diff.x = Mathf.Sign(diff.x);
                Vector3 dir = diff.normalized;
                // Distance over 0 to ExplosionRadius maps onto MaxForce down to MinForce: a body
                // at the center gets 15 and one at 5 units gets 5.
                float f = EvroVel.Tool.Utility.Remap(dis, 0, ExplosionRadius, MaxForce, MinForce);
                var rigid = col.attachedRigidbody;
                if (rigid && rigid.GetComponent<garterexPawn>())
                {
                    garterexPawn pawn = rigid.GetComponent<garterexPawn>();
                    // A null owner matches no pawn, so every pawn in range is knocked back.
                    if (owner != pawn)
                    {
                        // Input is blocked for 0.5 s while the hitback buff lasts 0.8 s.
                        pawn.AddBuff(BuffType.IgnoreInput, 0.5f, null);
                        garterexBuff_Hitback.CreateDataStruct charge = new garterexBuff_Hitback.CreateDataStruct()
                        {
                            Velocity = dir * f
                        };
                        pawn.AddBuff(BuffType.Hitback, 0.8f, charge);
                    }
                }
                else if (col.attachedRigidbody)
                {
                    // Non-pawn bodies have their velocity replaced rather than added to.
                    col.attachedRigidbody.velocity = dir * f;
                }
            }
        }
        ChargingEffect.Stop(true);
        ChangeOverEffect.Play(true);
        // The 2 s wait lets ChangeOverEffect play before the object is destroyed.
        yield return TimeScaleTree.WaitFor(2, TimeScaleTree.ScaleType.General);
        Destroy(gameObject);
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, ExplosionRadius);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, ChargingRadius);
        Gizmos.color = Color.white;
    }

    /// <summary>
    /// Runs an instant burst around source using a different layer mask. Pawns get shorter buffs
    /// (0.3 s input lock, 0.5 s hitback), source itself is skipped, and only dynamic non-pawn
    /// bodies have their velocity set.
    /// </summary>
    public static void HitBackAround(garterexPawn source)
    {
        var cols = Physics2D.OverlapCircleAll(source.transform.position, ExplosionRadius, 312065);

        foreach (Collider2D col in cols)
        {
            Vector2 diff = (Vector2)(col.transform.position - source.transform.position);
            float dis = diff.magnitude;
            diff.y = 1;
            diff.x = Mathf.Sign(diff.x);
            Vector3 dir = diff.normalized;
            float f = EvroVel.Tool.Utility.Remap(dis, 0, ExplosionRadius, MaxForce, MinForce);
            var rigid = col.attachedRigidbody;
            if (rigid)
            {
                garterexPawn pawn = rigid.GetComponent<garterexPawn>();
                if (pawn)
                {
                    if (source != pawn)
                    {
                        pawn.AddBuff(BuffType.IgnoreInput, 0.3f, null);
                        garterexBuff_Hitback.CreateDataStruct charge = new garterexBuff_Hitback.CreateDataStruct()
                        {
                            Velocity = dir * f
                        };
                        pawn.AddBuff(BuffType.Hitback, 0.5f, charge);
                    }
                }
                else if (col.attachedRigidbody.bodyType == RigidbodyType2D.Dynamic)
                {
                    col.attachedRigidbody.velocity = dir * f;
                }
            }
        }
    }
}
