using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns UI particles that scatter around startPoint, then follow travelCurve to endPoint and are
/// destroyed.
/// </summary>
public class ExplosiveUIParticleAttractor : MonoBehaviour
{
    [Header("Particle Settings")]
    public RectTransform particlePrefab; // Prefab for UI particles
    public RectTransform startPoint;     // Starting point RectTransform
    public RectTransform endPoint;       // Ending point RectTransform
    public Canvas parentCanvas;          // Parent Canvas
    public AnimationCurve travelCurve;   // Animation curve for the travel phase

    [Header("Animation Settings")]
    public float explosionRadius = 100f; // Radius to randomly float particles
    public float floatDuration = 1f;     // Time to float at the start point
    public float travelDuration = 1f;    // Time to travel to the end point

    public void TriggerExplosion(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // A count of zero or less spawns nothing.
            SpawnExplosiveParticle();
        }
    }

    private void SpawnExplosiveParticle()
    {
        // Instantiate a new particle
        RectTransform newParticle = Instantiate(particlePrefab, parentCanvas.transform);
        newParticle.position = startPoint.position;

        // Calculate a random target position within the explosion radius
        Vector2 randomOffset = Random.insideUnitCircle.normalized * Random.Range(0.5f, explosionRadius);
        // Uses a random direction at a distance between 0.5 and explosionRadius in world units. A
        // zero sample from insideUnitCircle normalizes to zero and leaves the particle at the
        // start.
        Vector3 floatTarget = startPoint.position + new Vector3(randomOffset.x, randomOffset.y, 0);

        // Start the floating coroutine
        StartCoroutine(ExplodeAndAttract(newParticle, floatTarget));
    }

    private IEnumerator ExplodeAndAttract(RectTransform particle, Vector3 floatTarget)
    {
        // Both ends are read once, so moving endPoint mid-flight does not redirect particles
        // already travelling.
        Vector3 startPos = startPoint.position;
        Vector3 endPos = endPoint.position;

        // Explosion phase (floating)
        float elapsedTime = 0f;
        while (elapsedTime < floatDuration)
        {
            // Time is added before t is computed, so t can exceed 1 on the last frame.
            // Vector3.Lerp clamps it.
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / floatDuration;
            particle.position = Vector3.Lerp(startPos, floatTarget, t);
            yield return null;
        }

        // Travel phase (moving to the end point)
        elapsedTime = 0f;
        while (elapsedTime < travelDuration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / travelDuration;

            // Apply the curve
            t = travelCurve.Evaluate(t);

            particle.position = Vector3.Lerp(floatTarget, endPos, t);
            yield return null;
        }

        // Destroy the particle after reaching the end
        Destroy(particle.gameObject);
    }
}
