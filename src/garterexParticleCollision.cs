/*
 * Treats each visible particle of the attached ParticleSystem as a 2D circle. The circles are used
 * both for overlap queries against colliders and for drawing yellow gizmos.
 */
using System.Collections.Generic;
using UnityEngine;

public class garterexParticleCollision : MonoBehaviour
{
    private const float RadiusScale = 0.35f;

    private ParticleSystem particles;
    private ParticleSystem.Particle[] particleBuffer;

    private void Awake()
    {
        particles = GetComponent<ParticleSystem>();
        // Only the first 100 live particles are examined, because GetParticles fills at most the
        // buffer length.
        particleBuffer = new ParticleSystem.Particle[100];
    }

    /// <summary>
    /// Returns the shared hitColliders list, which is cleared and refilled on every call, so
    /// callers must copy it to keep the results. A collider touched by several particles appears
    /// once for each particle.
    /// </summary>
    public List<Collider2D> GetCollidersFromTree(int layerMask)
    {
        hitColliders.Clear();
        ForEachParticleCircle((pos, size) =>
        {
            // Each circle reports at most 10 colliders, the length of overlapBuffer. Entries at or
            // past hits are left over from earlier queries, so they are skipped.
            var hits = Physics2D.OverlapCircleNonAlloc(pos, size, overlapBuffer, layerMask);
            for (var j = 0; j < overlapBuffer.Length; j++)
            {
                if (j >= hits)
                {
                    continue;
                }

                hitColliders.Add(overlapBuffer[j]);
            }
        });
        return hitColliders;
    }

    private void OnDrawGizmos()
    {
        // Awake may not have run in the editor, so the component and the buffer are fetched here
        // when missing.
        if (!particles)
        {
            particles = GetComponent<ParticleSystem>();
        }

        if (particleBuffer == null)
        {
            particleBuffer = new ParticleSystem.Particle[100];
        }

        ForEachParticleCircle((pos, size) =>
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(pos, size);
        });
    }

    private void ForEachParticleCircle(System.Action<Vector2, float> action)
    {
        var count = particles.GetParticles(particleBuffer);
        for (var i = 0; i < count; i++)
        {
            var particle = particleBuffer[i];
            if (!TryGetParticleCircle(particle, out var pos, out var size))
            {
                continue;
            }

            action.Invoke(pos, size);
        }
    }

    private bool TryGetParticleCircle(ParticleSystem.Particle particle, out Vector2 center, out float radius)
    {
        center = Vector2.zero;
        radius = 0;
        var size = particle.GetCurrentSize(particles);
        if (size < 0.1f)
        {
            return false;
        }

        if (particle.GetCurrentColor(particles).a < 0.5f)
        {
            return false;
        }

        // For example, a particle of size 2 gets a radius of 0.7.
        radius = size * RadiusScale;
        center = particle.position;
        // Local-space positions are offset by the transform position only, ignoring its rotation
        // and scale.
        if (particles.main.simulationSpace == ParticleSystemSimulationSpace.Local)
        {
            center += (Vector2)transform.position;
        }

        return true;
    }

    private readonly List<Collider2D> hitColliders = new List<Collider2D>();
    private readonly Collider2D[] overlapBuffer = new Collider2D[10];
}
