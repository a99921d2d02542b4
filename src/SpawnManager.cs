/*
 * Runs a timed wave: a name string picks which enemy prefabs spawn, a per-frame coroutine spawns
 * each type on its own interval, and each enemy is created under poolParent with this path's
 * waypoints. StartGameWithEnemyTypesFromName clears any previous run before starting; after
 * gameDuration seconds every coroutine stops and all children of poolParent are destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnManager : MonoBehaviour
{
    [Header("Enemy Prefabs")]
    public GameObject[] enemyPrefabs;

    [Header("Spawn Points and Waypoints")]
    public Transform spawnPoint;
    public Transform[] waypoints;
    
    [Header("Game Settings")]
    public Transform poolParent;
    public float spawnDelay = 0.5f;
    public float baseSpawnInterval = 3f;

    public float gameDuration = 60f;
    private float gameTimer;
    private bool isSpawning;

    private Dictionary<int, float> nextSpawnTimes;
    private List<int> activeEnemyTypes;
    /// <summary>
    /// How many times each type appears in the name; that many enemies spawn per batch, and a count
    /// above one halves the interval.
    /// </summary>
    private Dictionary<int, int> enemySpawnMultiplier;
    private float pendingSpawnInterval;

    void Start()
    {
        nextSpawnTimes = new Dictionary<int, float>();
    }

    public void InvokeChangeBaseSpawnInterval(float newInterval, float delay)
    {
        // One pending value is shared, so a second call before the first delay ends makes both
        // invocations apply the later interval.
        pendingSpawnInterval = newInterval;
        Invoke("ManualChangeBaseSpawnInterval", delay);
    }

    void ManualChangeBaseSpawnInterval()
    {
        baseSpawnInterval = pendingSpawnInterval;
        Debug.Log("Base Spawn Interval changed to: " + baseSpawnInterval);
    }

    public void ChangeBaseSpawnInterval(float newInterval)
    {
        baseSpawnInterval = newInterval;
        Debug.Log("Base Spawn Interval changed to: " + baseSpawnInterval);
    }

    public void StartGameWithEnemyTypesFromName(string gameObjectName)
    {
        StopAllCoroutines();
        CleanUpEnemies();

        activeEnemyTypes = ParseEnemyTypesFromName(gameObjectName);

        gameTimer = 0f;
        isSpawning = true;
        StartCoroutine(SpawnEnemiesRoutine());
    }

    private List<int> ParseEnemyTypesFromName(string name)
    {
        List<int> enemyTypes = new List<int>();
        // Parts that are not integers or are outside enemyPrefabs are ignored, e.g. Level_0_2_0
        // gives types 0, 2, 0 with type 0 counted twice.
        string[] parts = name.Split('_');
        enemySpawnMultiplier = new Dictionary<int, int>();
        nextSpawnTimes.Clear();

        for (int i = 0; i < parts.Length; i++)
        {
            int enemyType;
            if (int.TryParse(parts[i], out enemyType) && enemyType >= 0 && enemyType < enemyPrefabs.Length)
            {
                enemyTypes.Add(enemyType);

                if (!enemySpawnMultiplier.ContainsKey(enemyType))
                {
                    enemySpawnMultiplier[enemyType] = 1;
                }
                else
                {
                    enemySpawnMultiplier[enemyType]++;
                }

                float spawnInterval = baseSpawnInterval * (i + 1);
                if (enemySpawnMultiplier[enemyType] > 1)
                {
                    spawnInterval /= 2f;
                }

                // Every type starts due at time zero, so all of them spawn on the first frame.
                nextSpawnTimes[enemyType] = 0f;
            }
        }
        return enemyTypes;
    }

    private IEnumerator SpawnEnemiesRoutine()
    {
        while (isSpawning)
        {
            if (gameTimer >= gameDuration)
            {
                StopSpawning();
                yield break;
            }

            foreach (int enemyType in activeEnemyTypes)
            {
                // The interval uses the type's first position in the list: with base 3, types 0,
                // 2, 0 give type 0 every 1.5 seconds with two enemies and type 2 every 6.
                float interval = baseSpawnInterval * (activeEnemyTypes.IndexOf(enemyType) + 1);
                if (enemySpawnMultiplier[enemyType] > 1)
                {
                    interval /= 2f;
                }

                // A repeated entry of a type sees its time already pushed forward, so with a
                // positive interval it does not spawn a second batch in the same frame.
                if (gameTimer >= nextSpawnTimes[enemyType])
                {
                    StartCoroutine(SpawnWithDelay(enemyType, enemySpawnMultiplier[enemyType]));
                    nextSpawnTimes[enemyType] = gameTimer + interval;
                }
            }

            yield return null;
            // Time is added after the yield, so the first pass runs with gameTimer at zero.
            gameTimer += Time.deltaTime;
        }
    }

    private IEnumerator SpawnWithDelay(int enemyType, int multiplier)
    {
        for (int i = 0; i < multiplier; i++)
        {
            GameObject newEnemy = Instantiate(enemyPrefabs[enemyType], spawnPoint.position, Quaternion.identity, poolParent);
            Enemy enemyScript = newEnemy.GetComponent<Enemy>();
            enemyScript.spawnManager = this;
            enemyScript.waypoints = waypoints;
            enemyScript.ResetEnemy();

            if (i < multiplier - 1)
            {
                yield return new WaitForSeconds(spawnDelay);
            }
        }
    }

    void StopSpawning()
    {
        isSpawning = false;
        StopAllCoroutines();
        CleanUpEnemies();
        Debug.Log("Game over! Spawning has stopped.");
    }

    private void CleanUpEnemies()
    {
        foreach (Transform child in poolParent)
        {
            Destroy(child.gameObject);
        }
    }
}
