/*
 * Drives one path-following enemy: it moves through its waypoints each frame, takes damage, and
 * runs timed freeze, slow, poison and stealth effects as coroutines. Every visual state is written
 * as float properties on a per-renderer material fetched lazily by AssignMaterialIfNeeded.
 * ResetEnemy must run before use so health, speed and the effect flags start from known values;
 * SpawnManager calls it after setting waypoints. Death and reaching the last waypoint both end in
 * destroying the GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Enemy : MonoBehaviour
{
    [Header("Enemy Stats")]
    public int maxHealth = 10;         // Maximum health of the enemy
    /// <summary>
    /// Read by towers and damaging areas through CurrentHealth; a hit larger than the remaining
    /// health leaves it negative.
    /// </summary>
    private int currentHealth;         // Current health of the enemy, updated at runtime

    [Header("Movement")]
    public float movementSpeed = 2f;   // Movement speed along the path
    public Transform[] waypoints;      // Array of waypoints to move between
    private int currentWaypointIndex = 0; // Current waypoint index

    private Material enemyMaterial;
    private bool isDead = false;
    /// <summary>
    /// The three effect coroutines are kept so that reapplying an effect can stop the running one
    /// and start its timer over.
    /// </summary>
    private Coroutine poisonCoroutine;
    private Coroutine freezeCoroutine;
    private Coroutine slowCoroutine;
    private bool isPoisoned = false;
    private bool isFrozen = false;
    private bool isSlowed = false;

    [Header("On Death Handling")]
    public GameObject deathPrefab;      // Prefab to spawn on death

    [Header("On End of Path Handling")]
    public GameObject endOfPathPrefab;  // Prefab to spawn at the end of path
    public int endOfPathPrefabAmount = 1; // Number of prefabs to spawn at the end of path

    [HideInInspector]
    public SpawnManager spawnManager;

    [Header("Special Abilities")]
    public bool Immune; // Immune to freezes and slows
    public bool NoPoison; // Not affected by poison damage
    public bool Stealth; // Goes back and forth between translucent and normal
    public bool Speedster; // Skips every other waypoint
    private bool isStealthActive = false;

    /// <summary>
    /// Speed captured by ResetEnemy; freeze and slow compute movementSpeed from it, so two
    /// overlapping effects do not multiply together.
    /// </summary>
    private float originalSpeed;
    private const float SlowedSpeedFactor = 0.5f; // Share of originalSpeed kept while slowed

    public int CurrentHealth
    {
        get { return currentHealth; }
    }
    
    void Start()
    {
        ResetEnemy();
        if (Stealth)
        {
            StartCoroutine(StealthRoutine());
        }
    }

    void Update()
    {
        if (!isDead)
        {
            MoveAlongPath();
        }
    }

    void MoveAlongPath()
    {
        if (currentWaypointIndex < waypoints.Length)
        {
            Vector2 targetPosition = waypoints[currentWaypointIndex].position;
            Vector2 movementDirection = targetPosition - (Vector2)transform.position;

            // MoveTowards never overshoots the waypoint, so a large step lands exactly on it.
            transform.position = Vector2.MoveTowards(transform.position, targetPosition, movementSpeed * Time.deltaTime);

            // The zero check skips Atan2 when already on the waypoint, keeping the last facing
            // instead of snapping to angle 0.
            if (movementDirection != Vector2.zero)
            {
                float angle = Mathf.Atan2(movementDirection.y, movementDirection.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0f, 0f, angle);
            }

            if (Vector2.Distance(transform.position, targetPosition) < 0.1f)
            {
                // A Speedster visits 0, 2, 4 of five waypoints and 0, 2, 3 of four: it never skips the
                // last one.
                if (Speedster && currentWaypointIndex < waypoints.Length - 1)
                {
                    currentWaypointIndex = Mathf.Min(currentWaypointIndex + 2, waypoints.Length - 1); // Skip every other waypoint if Speedster
                }
                else
                {
                    currentWaypointIndex++;
                }
                
                if (currentWaypointIndex >= waypoints.Length)
                {
                    ReachEndOfPath();
                }
            }
        }
    }

    void ReachEndOfPath() // Called when the enemy reaches the end of the path
    {
        if (endOfPathPrefab != null)
        {
            // An amount of zero or less spawns nothing; the enemy is destroyed either way.
            for (int i = 0; i < endOfPathPrefabAmount; i++)
            {
                Instantiate(endOfPathPrefab, transform.position, Quaternion.identity);
            }
        }

        DestroyEnemy();
    }

    public void TakeDamage(int damage)
    {
        // Hits are dropped entirely while dead or during the visible stealth half of the cycle,
        // including poison ticks and area damage.
        if (isDead || isStealthActive) return;
       
        currentHealth -= damage;
        UpdateMaterialBasedOnHealth();
        StartCoroutine(ApplyHitEffect());

        // ApplyDeathEffect sets isDead before its first yield, so any later hit returns early and
        // the death sequence starts only once.
        if (currentHealth <= 0)
        {
            StartCoroutine(ApplyDeathEffect());
        }
    }

    public void ApplyFrozenEffect()
    {
        if (Immune) return;
        // Stopping the running freeze skips its restore code; the new coroutine sets the flag and
        // speed again and runs a fresh 2 seconds.
        if (isFrozen) StopCoroutine(freezeCoroutine);
        freezeCoroutine = StartCoroutine(ApplyFreezeEffect(2f));
    }

    public void ApplySlowEffect()
    {
        if (Immune) return;
        if (isSlowed) StopCoroutine(slowCoroutine);
        slowCoroutine = StartCoroutine(ApplySlowEffect(3f));
    }

    public void ApplyPoisonEffect()
    {
        if (NoPoison) return;
        if (isPoisoned) StopCoroutine(poisonCoroutine);
        // Five ticks of 1 damage: the first lands immediately, the rest one second apart.
        poisonCoroutine = StartCoroutine(ApplyPoisonEffectCoroutine(5f, 1));
    }
    
    private IEnumerator StealthRoutine()
        {
            while (!isDead)
            {
                // Alternates one second at alpha 0.6 and immune to damage with one second fully
                // visible, until death.
                isStealthActive = true; // Start full stealth
                SetMaterialAlpha(0.6f);
                yield return new WaitForSeconds(1f);

                isStealthActive = false; // End stealth and restore visibility
                SetMaterialAlpha(1f);
                yield return new WaitForSeconds(1f);
            }
        }

    private void SetMaterialAlpha(float alphaValue)
    {
        AssignMaterialIfNeeded();
        if (enemyMaterial != null)
        {
            Color color = enemyMaterial.color;
            color.a = alphaValue;
            enemyMaterial.color = color;
        }
    }

    public void ResetEnemy()
    {
        isDead = false;
        currentHealth = maxHealth;
        currentWaypointIndex = 0;

        AssignMaterialIfNeeded();
        if (enemyMaterial != null)
        {
            // Every shader property driven by an effect is zeroed so no hit, fade, freeze, slow or
            // poison look remains.
            enemyMaterial.SetFloat("_HitEffectBlend", 0f);
            enemyMaterial.SetFloat("_FadeAmount", 0f);
            enemyMaterial.SetFloat("_GradBlend", 0f);
            enemyMaterial.SetFloat("_PinchUvAmount", 0f);
            enemyMaterial.SetFloat("_OutlineAlpha", 0f); // Reset outline effect for poison
        }

        UpdateMaterialBasedOnHealth();

        // Whatever movementSpeed holds at this point becomes the reference for freeze and slow.
        originalSpeed = movementSpeed;
        movementSpeed = originalSpeed;

        // Running effect coroutines are stopped before the flags are cleared, so none of them can
        // restore speed or material later.
        if (poisonCoroutine != null) StopCoroutine(poisonCoroutine);
        if (freezeCoroutine != null) StopCoroutine(freezeCoroutine);
        if (slowCoroutine != null) StopCoroutine(slowCoroutine);

        isPoisoned = false;
        isFrozen = false;
        isSlowed = false;
    }

    void DestroyEnemy()
    {
        Destroy(gameObject);
    }

    private IEnumerator ApplyHitEffect()
    {
        AssignMaterialIfNeeded();
        // Flashes the hit blend for 0.2 seconds; overlapping hits each start their own flash and
        // the earliest reset clears it.
        enemyMaterial.SetFloat("_HitEffectBlend", 0.03f);
        yield return new WaitForSeconds(0.2f);
        enemyMaterial.SetFloat("_HitEffectBlend", 0f);
    }

    private IEnumerator ApplyDeathEffect()
    {
        isDead = true;
        SpawnDeathEffect();

        float fadeAmount = 0f;
        // Fade rises by frame time, so it reaches 1 after about one second whatever the frame
        // rate; only then is the object destroyed.
        while (fadeAmount < 1f)
        {
            AssignMaterialIfNeeded();
            fadeAmount += Time.deltaTime;
            enemyMaterial.SetFloat("_FadeAmount", fadeAmount);
            yield return null;
        }

        DestroyEnemy();
    }

    void SpawnDeathEffect()
    {
        if (deathPrefab != null)
        {
            Instantiate(deathPrefab, transform.position, Quaternion.identity);
        }
    }

    private IEnumerator ApplyFreezeEffect(float freezeDuration)
    {
        isFrozen = true;
        AssignMaterialIfNeeded();
        enemyMaterial.SetFloat("_GradBlend", 0.6f);
        // When one of freeze and slow ends, the speed falls back to the other's while it lasts.
        movementSpeed = 0f;

        yield return new WaitForSeconds(freezeDuration);

        movementSpeed = isSlowed ? originalSpeed * SlowedSpeedFactor : originalSpeed;
        enemyMaterial.SetFloat("_GradBlend", 0f);
        isFrozen = false;
    }

    private IEnumerator ApplySlowEffect(float slowDuration)
    {
        isSlowed = true;
        AssignMaterialIfNeeded();
        enemyMaterial.SetFloat("_PinchUvAmount", 0.05f);
        // A running freeze keeps the enemy stopped; otherwise the speed is halved, e.g. 2 becomes
        // 1.
        movementSpeed = isFrozen ? 0f : originalSpeed * SlowedSpeedFactor;

        yield return new WaitForSeconds(slowDuration);

        movementSpeed = isFrozen ? 0f : originalSpeed;
        enemyMaterial.SetFloat("_PinchUvAmount", 0f);
        isSlowed = false;
    }

    private IEnumerator ApplyPoisonEffectCoroutine(float poisonDuration, int damagePerTick)
    {
        isPoisoned = true;
        AssignMaterialIfNeeded();
        enemyMaterial.SetFloat("_OutlineAlpha", 1f);

        float poisonTimer = 0f;
        while (poisonTimer < poisonDuration)
        {
            TakeDamage(damagePerTick);
            // The timer counts ticks in whole seconds, matching the one-second wait below.
            poisonTimer += 1;
            yield return new WaitForSeconds(1f);
        }

        enemyMaterial.SetFloat("_OutlineAlpha", 0f);
        poisonCoroutine = null;
        isPoisoned = false;
    }

    private void UpdateMaterialBasedOnHealth()
    {
        AssignMaterialIfNeeded();

        if (enemyMaterial == null)
        {
            Debug.LogError("Enemy material is not assigned!");
            return;
        }

        // Shine width grows as health drops: with maxHealth 10 and 7 left, 1 - 0.7 gives 0.3; at
        // full health 0 is raised to the 0.06 floor.
        float healthRatio = (float)currentHealth / maxHealth;
        float minShine = 0.06f;
        float shineWidthValue = Mathf.Max(1f - healthRatio, minShine);

        // Update the shader property "_ShineWidth"
        enemyMaterial.SetFloat("_ShineWidth", shineWidthValue);
    }
    
    /// <summary>
    /// Caches the renderer's material on first use; without a SpriteRenderer it stays null and is
    /// looked up again on every call.
    /// </summary>
    private void AssignMaterialIfNeeded()
    {
        if (enemyMaterial == null)
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                enemyMaterial = spriteRenderer.material; // Assigns a new instance of the material
            }
        }
    }
}
