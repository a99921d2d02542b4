using UnityEngine;

/// <summary>
/// Homes on a single target and applies damage, effects and optional splash when it gets within 0.1
/// units.
/// </summary>
public class Projectile : MonoBehaviour
{
    public float speed = 5f;           // Projectile speed
    public int damage = 2;             // Damage of the projectile
    public bool canFreeze = false;     // Indicates if the projectile freezes the enemy
    public bool canSlow = false;       // Indicates if the projectile slows the enemy
    public bool canPoison = false;     // Indicates if the projectile poisons the enemy
    public bool splashDamageEnabled = false; // Flag to enable or disable splash damage
    public float splashRadius = 2f;   // Radius for splash damage
    public GameObject splashVFXPrefab; // Visual effect prefab to play when the projectile hits or splash damage occurs
    private Transform target;   // The enemy or object the projectile is aiming at

    // Public LayerMask to select what layers should take damage
    public LayerMask damageableLayers;

    // Set the target for the projectile
    public void SetTarget(Transform enemy)
    {
        target = enemy;
    }

    void Update()
    {
        // Destroy the projectile if the target is no longer available
        if (target == null || !target.gameObject.activeInHierarchy)
        {
            // If the target dies before impact, the projectile vanishes without dealing damage or
            // splash.
            Destroy(gameObject);
            return;
        }

        // Rotate towards the target
        Vector2 direction = (target.position - transform.position).normalized;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0f, 0f, angle);

        // Move the projectile towards the target
        transform.position = Vector2.MoveTowards(transform.position, target.position, speed * Time.deltaTime);

        // Check if the projectile is close enough to the target to trigger the hit
        if (Vector2.Distance(transform.position, target.position) < 0.1f)
        {
            HitTarget();
        }
    }

    void HitTarget()
    {
        // Call TakeDamage on the enemy if it can take damage
        Enemy enemyDamageable = target.GetComponent<Enemy>();
        if (enemyDamageable != null)
        {
            enemyDamageable.TakeDamage(damage);

            // Apply freeze, slow, or poison effects if enabled
            if (canFreeze)
            {
                enemyDamageable.ApplyFrozenEffect();
            }
            if (canSlow)
            {
                enemyDamageable.ApplySlowEffect();
            }
            if (canPoison)
            {
                enemyDamageable.ApplyPoisonEffect();
            }
        }

        // Check for splash damage if enabled
        if (splashDamageEnabled)
        {
            DealSplashDamage();
        }

        // Destroy projectile after hitting the target
        Destroy(gameObject);
    }

    // Handle splash damage using LayerMask
    void DealSplashDamage()
    {
        // Find all colliders in the splash radius
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, splashRadius, damageableLayers);
        foreach (Collider2D collider in hitColliders)
        {
            // The direct target is excluded so it is not damaged or affected twice by the same
            // hit.
            if (collider.transform != target)
            {
                Enemy enemyDamageable = collider.GetComponent<Enemy>();
                if (enemyDamageable != null)
                {
                    // Apply damage to the enemies
                    enemyDamageable.TakeDamage(damage);

                    // Apply freeze, slow, or poison effects if enabled
                    if (canFreeze)
                    {
                        enemyDamageable.ApplyFrozenEffect();
                    }
                    if (canSlow)
                    {
                        enemyDamageable.ApplySlowEffect();
                    }
                    if (canPoison)
                    {
                        enemyDamageable.ApplyPoisonEffect();
                    }
                }
            }
        }

        // Instantiate the splash VFX at the splash center
        if (splashVFXPrefab != null)
        {
            Instantiate(splashVFXPrefab, transform.position, Quaternion.identity);
        }
    }

    // Visual representation of the splash radius in the scene
    void OnDrawGizmosSelected()
    {
        if (splashDamageEnabled)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, splashRadius);
        }
    }
}
