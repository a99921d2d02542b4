/*
 * Deals periodic damage to every Enemy inside a 2D trigger for a limited time. Trigger enter and
 * exit callbacks keep the enemiesInArea list, a coroutine started in Start walks it once per
 * tickRate seconds, and the object destroys itself after duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamagingArea : MonoBehaviour
{
    [Header("Damage over Time")]
    [Tooltip("Damage dealt each tick to enemies within the area.")]
    public int damagePerTick = 1; 
    [Tooltip("Time in seconds between damage ticks.")]
    public float tickRate = 1f;         

    [Tooltip("Total lifetime of the damaging area in seconds.")]
    public float duration = 5f;         

    /// <summary>
    /// Holds one entry per collider of an enemy currently inside; entries of destroyed or dead
    /// enemies are dropped during the next tick.
    /// </summary>
    private List<Enemy> enemiesInArea = new List<Enemy>();
    private Coroutine damageCoroutine;

    void Start()
    {
        // A duration of zero or less leaves the area in place until something else destroys it.
        if (duration > 0)
        {
            Destroy(gameObject, duration);
        }

        damageCoroutine = StartCoroutine(DamageOverTime());
    }

    private IEnumerator DamageOverTime()
    {
        while (true)
        {
            // Walking backwards lets RemoveAt drop an entry without shifting the indices still to
            // be visited.
            for (int i = enemiesInArea.Count - 1; i >= 0; i--)
            {
                Enemy enemy = enemiesInArea[i];

                if (enemy == null || enemy.CurrentHealth <= 0)
                {
                    enemiesInArea.RemoveAt(i);
                    continue;
                }
                // An enemy listed once per collider inside takes one hit a tick, at its first entry.
                if (enemiesInArea.IndexOf(enemy) < i) continue;

                enemy.TakeDamage(damagePerTick);
            }

            yield return new WaitForSeconds(tickRate);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Enemy enemy = other.GetComponent<Enemy>();
        if (enemy != null)
        {
            // Enter is not checked for duplicates: an enemy with two colliders is listed twice, so
            // it stays listed until both have left.
            enemiesInArea.Add(enemy);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        Enemy enemy = other.GetComponent<Enemy>();
        if (enemy != null)
        {
            enemiesInArea.Remove(enemy);
        }
    }

    void OnDestroy()
    {
        if (damageCoroutine != null)
        {
            StopCoroutine(damageCoroutine);
        }
    }
}
