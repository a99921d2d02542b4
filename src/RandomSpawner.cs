/*
 * Instantiates a random prefab at a random spawn point, then waits a random time between
 * minSpawnTime and maxSpawnTime before the next, while the component stays enabled. OnEnable
 * starts the loop and OnDisable stops it. spawnCoroutine records whether it is running, so
 * StartSpawning never starts a second one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomSpawner : MonoBehaviour
{
    public List<GameObject> prefabsToSpawn;
    public List<Transform> spawnPositions;
    public float minSpawnTime = 1f;
    public float maxSpawnTime = 2f;
    public Transform parentObject;
    private Coroutine spawnCoroutine;

    private void OnEnable()
    {
        StartSpawning();
    }

    private void OnDisable()
    {
        StopSpawning();
    }

    private void StartSpawning()
    {
        if (spawnCoroutine == null)
        {
            spawnCoroutine = StartCoroutine(SpawnRoutine());
        }
    }

    private void StopSpawning()
    {
        if (spawnCoroutine != null)
        {
            StopCoroutine(spawnCoroutine);
            spawnCoroutine = null;
        }
    }

    private IEnumerator SpawnRoutine()
    {
        while (true)
        {
            SpawnRandomObject();
            // Float Random.Range includes both ends; with 1 and 2, waits run from 1 to 2 seconds.
            yield return new WaitForSeconds(Random.Range(minSpawnTime, maxSpawnTime));
        }
    }

    private void SpawnRandomObject()
    {
        // Empty lists only log; the loop keeps waiting and trying again.
        if (prefabsToSpawn.Count == 0 || spawnPositions.Count == 0)
        {
            Debug.LogWarning("No prefabs or spawn positions available to spawn.");
            return;
        }

        int randomPrefabIndex = Random.Range(0, prefabsToSpawn.Count);
        int randomPositionIndex = Random.Range(0, spawnPositions.Count);

        GameObject spawnedObject = Instantiate(prefabsToSpawn[randomPrefabIndex], spawnPositions[randomPositionIndex].position, Quaternion.identity);

        if (parentObject != null)
        {
            // SetParent keeps the world position it was spawned at.
            spawnedObject.transform.SetParent(parentObject);
        }
    }
}
