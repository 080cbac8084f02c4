/*
 * Lines the edges of this object's box collider with spikes and damages pawns that hit it.
 * BuildSpikes destroys the old spikes, takes the four corners of the collider's world bounds and
 * builds spikes along the chosen sides. TriggerNear shows spikes close to given pawns. Collision
 * callbacks apply damage on impact and keep applying it during contact.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class garterexHudSpikeGroup : MonoBehaviour
{
    /// <summary>
    /// Spikes listed here are destroyed by ClearSpikes on every rebuild.
    /// </summary>
    public List<garterexHudSpike> AllSpikes = new List<garterexHudSpike>();



    private const float SpikeSpacing = 0.18f;

    private BoxCollider2D boxCollider;

    private void Awake()
    {
        boxCollider = GetComponent<BoxCollider2D>();
    }

    private void ClearSpikes()
    {
        foreach (garterexHudSpike spike in AllSpikes)
        {
            if (spike)
            {
                // Destroy only works in play mode; DestroyImmediate lets an editor rebuild remove
                // old spikes.
                if (Application.isPlaying)
                {
                    Destroy(spike.gameObject);
                }
                else
                {
                    DestroyImmediate(spike.gameObject);
                }
            }
        }
        AllSpikes.Clear();
    }

    public void TriggerNear(List<garterexPawn> pawns, float sqrDistance)
    {
        foreach (garterexPawn pawn in pawns)
        {
            for (int i = 0; i < AllSpikes.Count; ++i)
            {
                var spike = AllSpikes[i];
                // Squared distance from the pawn's origin; cost grows as pawns times spikes.
                float dis = (spike.transform.position - pawn.transform.position).sqrMagnitude;
                if (dis <= sqrDistance)
                {
                    spike.SetShown(true);
                }
            }
        }
    }

    public void BuildSpikes(GameObject spikePrefab, bool[] sides)
    {
        ClearSpikes();

        // GetComponent is used instead of the Awake-cached collider so building also works in edit
        // mode. The bounds are a world axis-aligned box, so a rotated collider gets spikes on its
        // enclosing box.
        var bounds = GetComponent<BoxCollider2D>().bounds;

        // Corners run clockwise: top-left, top-right, bottom-right, bottom-left. Side i goes from
        // corner i to corner i+1, and side 3 (left) wraps back to corner 0.
        Vector2[] points = new Vector2[]{
            new Vector2(bounds.min.x, bounds.max.y),
            bounds.max,
            new Vector2(bounds.max.x, bounds.min.y),
            bounds.min
        };

        for (int i = 0; i < 4; ++i)
        {
            if (sides[i])
            {
                if (i == 3)
                {
                    BuildEdge(points[3], points[0], spikePrefab);
                }
                else
                {
                    BuildEdge(points[i], points[i + 1], spikePrefab);
                }
            }
        }
    }

    private void BuildEdge(Vector2 from, Vector2 to, GameObject spikePrefab)
    {
        var diff = to - from;
        float dis = diff.magnitude;
        Vector2 dir = diff.normalized;
        // The count is truncated: a 1.0 edge gives 1.0/0.18 = 5.55, so 5 spikes sit at 0.108,
        // 0.288, 0.468, 0.648 and 0.828 along it. An edge shorter than 0.18 gets none.
        int count = (int)(dis / SpikeSpacing);
        for (int i = 0; i < count; ++i)
        {
            var go = Instantiate(spikePrefab);
            go.name = i.ToString();
            go.transform.position = (Vector3)from + i * SpikeSpacing * (Vector3)dir + (SpikeSpacing * 0.6f) * (Vector3)dir;
            // Turning the edge direction 90° counter-clockwise points outward on this clockwise
            // loop. For the top edge, (1,0) becomes (0,1). A random 75° to 105° adds up to ±15° of
            // tilt.
            Vector2 dir2 = (Vector2)(Quaternion.AngleAxis(UnityEngine.Random.Range(75f, 105f), Vector3.forward) * (Vector3)dir);
            go.transform.rotation = Quaternion.LookRotation((Vector3)dir2, Vector3.back);
            go.transform.localScale = new Vector3(UnityEngine.Random.Range(0.7f, 0.4f), 1, UnityEngine.Random.Range(0.5f, 0.25f));
            go.transform.parent = transform;
            AllSpikes.Add(go.GetComponent<garterexHudSpike>());
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.layer == SRLayers.GetChangeAndBuff)
        {
            IGetChangeAndBuff getChangeAndBuff = collision.rigidbody.GetComponent<IGetChangeAndBuff>();
            // Only pawns entering at a last speed of 2 or more are hurt, with damage doubled and
            // clamped to 0..500.
            if (getChangeAndBuff as garterexPawn && getChangeAndBuff.LastVelocityMagnitude >= 2)
            {
                int hurtDamage = garterexPawn.VelocityToDamage(getChangeAndBuff.LastVelocity.magnitude, out _) * 2;
                hurtDamage = Mathf.Clamp(hurtDamage, 0, 500);
                getChangeAndBuff.ApplyChange(ChangeType.SmallHurt, hurtDamage, collision.contacts[0].point, collision.contacts[0].normal);
            }
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.collider.gameObject.layer == SRLayers.GetChangeAndBuff)
        {
            IGetChangeAndBuff getChangeAndBuff = collision.rigidbody.GetComponent<IGetChangeAndBuff>();
            if (getChangeAndBuff is garterexPawn)
            {
                // Each contact-stay callback from a pawn deals a flat 20 ContinuousHurt.
                int value = 20;
                getChangeAndBuff.ApplyChange(ChangeType.ContinuousHurt, value, collision.contacts[0].point, collision.contacts[0].normal);
            }
        }
    }
}
