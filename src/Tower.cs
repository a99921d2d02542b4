using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires projectiles at enemies in range, or damages everything in range at once, and draws its
/// range while hovered.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class Tower : MonoBehaviour
{
    public float fireRate = 1f;
    public float range = 5f;
    public Transform firePoint;

    public GameObject projectilePrefab; // Reference to the projectile prefab

    public LayerMask enemyLayer; // Layer for enemy detection

    public bool globalDamage; // Flag to check if the tower does global damage
    public bool targetFurthest; // Flag to target the furthest enemy

    public int projectileCount = 1; // Number of projectiles fired at once
    public float timeBetweenProjectiles = 0.2f; // Time between each projectile

    public int globalDamageAmount = 5; // Damage to apply to all enemies in range
    public GameObject globalDamagePrefab; // Prefab to instantiate for global damage effect

    private float fireCountdown = 0f; // Countdown to next shot
    private Transform target;         // Current target of the tower

    private bool isHovered = false; // Flag to track if the mouse is hovering over the tower

    private LineRenderer lineRenderer; // LineRenderer component to visualize the tower's range
    void Start()
    {
        // Get the LineRenderer component
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = 0; // Initially hide the range

        // Set line width
        lineRenderer.startWidth = 0.05f;
        lineRenderer.endWidth = 0.05f;
        lineRenderer.useWorldSpace = true;
    }

    void Update()
    {
        FindTarget();

        // The target must still have health at fire time; otherwise the countdown keeps running
        // down below zero.
        if (target != null && fireCountdown <= 0f)
        {
            Enemy enemyDamageable = target.GetComponent<Enemy>();
            if (enemyDamageable != null && enemyDamageable.CurrentHealth > 0)
            {
                if (globalDamage)
                {
                    // Apply global damage to all enemies in range
                    ApplyGlobalDamage();
                }
                else
                {
                    // Shoot a projectile towards the target
                    StartCoroutine(ShootProjectiles());
                }
                // A fireRate of 2 gives a 0.5 s gap; a fireRate of zero makes the gap infinite.
                fireCountdown = 1f / fireRate; // Reset fire countdown
            }
        }

        // Runs every frame even without a target, so the first shot fires as soon as an enemy
        // enters range.
        fireCountdown -= Time.deltaTime;
    }

    void FindTarget()
    {
        // Get all enemies in range
        Collider2D[] enemiesInRange = Physics2D.OverlapCircleAll(transform.position, range, enemyLayer);

        if (enemiesInRange.Length == 0)
        {
            target = null; // No enemies in range
            return;
        }

        Transform newTarget = null;
        // Starting at zero means any enemy at a positive distance replaces the first pick in
        // furthest mode.
        float maxDistance = 0f;

        // Iterate through all enemies in range
        foreach (Collider2D enemyCollider in enemiesInRange)
        {
            Enemy enemyDamageable = enemyCollider.GetComponent<Enemy>();

            if (enemyDamageable != null && enemyDamageable.CurrentHealth > 0)
            {
                float distanceToEnemy = Vector2.Distance(transform.position, enemyCollider.transform.position);

                // Target the furthest enemy if the flag is true
                if (targetFurthest)
                {
                    if (distanceToEnemy > maxDistance)
                    {
                        maxDistance = distanceToEnemy;
                        newTarget = enemyCollider.transform;
                    }
                }
                else
                {
                    // Otherwise, target the first valid enemy found
                    newTarget = enemyCollider.transform;
                    // "First" is the order OverlapCircleAll returns, not the enemy nearest to the
                    // tower or furthest along the path.
                    break; // Stop once we find an enemy to target
                }
            }
        }

        target = newTarget;
    }

    // Coroutine to handle sequential projectile firing
    IEnumerator ShootProjectiles()
    {
        // Collect the target enemies to fire projectiles at
        Collider2D[] enemiesInRange = Physics2D.OverlapCircleAll(transform.position, range, enemyLayer);

        // Create a new array to store the targets for the projectiles
        Transform[] targets = new Transform[projectileCount];

        // First, iterate through the enemies in range and find valid targets
        int targetIndex = target != null ? 1 : 0; // Slot 0 is kept for the current target
        foreach (Collider2D enemyCollider in enemiesInRange)
        {
            if (targetIndex >= projectileCount) break; // Stop if we have enough targets for projectiles

            Enemy enemyDamageable = enemyCollider.GetComponent<Enemy>();

            // Only assign the enemy as a target if it's valid and has health
            if (enemyDamageable != null && enemyDamageable.CurrentHealth > 0)
            {
                // Skip the current target; it is assigned separately
                if (enemyCollider.transform != target)
                {
                    targets[targetIndex] = enemyCollider.transform;
                    targetIndex++;
                }
            }
        }

        // If the original target is set, make sure to assign it as the first target
        if (target != null)
        {
            targets[0] = target; // Always start with the original target
        }

        // Now, fire the projectiles sequentially at the selected targets
        for (int i = 0; i < projectileCount; i++)
        {
            // Ensure that the target is still valid before firing
            if (targets[i] != null)
            {
                // Instantiate and fire the projectile
                GameObject projectile = Instantiate(projectilePrefab, firePoint.position, firePoint.rotation);
                Projectile projectileScript = projectile.GetComponent<Projectile>();

                // Make sure the projectile script is assigned before calling SetTarget
                if (projectileScript != null)
                {
                    projectileScript.SetTarget(targets[i]); // Set the current target for the projectile
                }

                // Wait for the specified time before firing the next projectile
                yield return new WaitForSeconds(timeBetweenProjectiles);
            }
        }
    }

    void ApplyGlobalDamage()
    {
        // Detect all enemies within range
        Collider2D[] enemiesInRange = Physics2D.OverlapCircleAll(transform.position, range, enemyLayer);

        foreach (Collider2D enemyCollider in enemiesInRange)
        {
            Enemy enemyDamageable = enemyCollider.GetComponent<Enemy>();
            if (enemyDamageable != null && enemyDamageable.CurrentHealth > 0)
            {
                // Apply damage to each enemy
                enemyDamageable.TakeDamage(globalDamageAmount);
            }
        }

        // Visual feedback (optional)
        // Instantiate a visual effect, for example, a blast at the tower's position
        if (globalDamagePrefab != null)
        {
            Instantiate(globalDamagePrefab, transform.position, Quaternion.identity);
        }
    }

    // Detect mouse hover to show the range indicator
    void OnMouseEnter()
    {
        // Global-damage towers never show a ring, but exit still clears it.
        if (!globalDamage) // Don't draw the range indicator for global damage towers
        {
            isHovered = true;
            DrawRangeRing();
        }
    }

    void OnMouseExit()
    {
        isHovered = false;
        lineRenderer.positionCount = 0; // Hide the range ring
    }

    // Function to draw the tower's range as a circular ring
    void DrawRangeRing()
    {
        int segments = 50; // Number of line segments to create the circle
        float angleStep = 360f / segments; // Angle between each segment
        float angle = 0f;

        // One extra point closes the loop, since the last one lands back at 360 degrees.
        lineRenderer.positionCount = segments + 1; // Set the number of points

        for (int i = 0; i <= segments; i++)
        {
            float x = Mathf.Cos(Mathf.Deg2Rad * angle) * range;
            float y = Mathf.Sin(Mathf.Deg2Rad * angle) * range;
            // Points are placed in world space around the tower's current position, so the ring
            // does not follow if the tower moves while hovered.
            lineRenderer.SetPosition(i, new Vector3(transform.position.x + x, transform.position.y + y, transform.position.z));

            angle += angleStep;
        }
    }
}
