using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Activates one of a fixed list of scene objects rather than instantiating; objects are reused by
/// toggling their active state.
/// </summary>
public class OffscreenSpawner : MonoBehaviour
{
    [Header("Spawnables")]
    [SerializeField] private List<GameObject> spawnables = new List<GameObject>();

    [Header("Spawn Rules")]
    [SerializeField] private bool onlyOneActive = true; // Toggle this in Inspector

    [Header("Collision Check")]
    [SerializeField] private Collider2D exclusionZone;

    public GameObject SpawnRandom()
    {
        if (spawnables.Count == 0) return null;

        // If onlyOneActive is enabled, check if any prefab is still active
        if (onlyOneActive && IsAnySpawnableActive())
            return null;

        // Get inactive spawnables not in exclusion zone
        List<GameObject> validSpawnables = spawnables.FindAll(
            s => s != null && !s.activeInHierarchy && !IsInExclusionZone(s)
        );

        // Null is returned both when nothing is free and when every free object sits in the zone;
        // callers cannot tell them apart.
        if (validSpawnables.Count == 0) return null;

        // Pick a random valid spawnable and activate it
        GameObject chosen = validSpawnables[Random.Range(0, validSpawnables.Count)];
        chosen.SetActive(true);
        return chosen;
    }

    /// <summary>
    /// Check if any of the spawnables are currently active.
    /// </summary>
    private bool IsAnySpawnableActive()
    {
        foreach (var spawnable in spawnables)
        {
            if (spawnable != null && spawnable.activeInHierarchy)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Check if the spawnable overlaps the ExclusionZone.
    /// </summary>
    private bool IsInExclusionZone(GameObject spawnable)
    {
        if (exclusionZone == null) return false;

        Collider2D col = spawnable.GetComponent<Collider2D>();
        if (col == null)
        {
            // If no collider, treat spawnable as a point
            return exclusionZone.OverlapPoint(spawnable.transform.position);
        }

        // Collider bounds of a disabled collider, or of one on an inactive object, are empty, so
        // both are switched on just long enough to read them and then put back as they were.
        bool wasActive = spawnable.activeSelf;
        bool wasEnabled = col.enabled;
        spawnable.SetActive(true);
        col.enabled = true;
        // This is an axis-aligned box test, so it can report overlap where the exact shapes do not
        // touch.
        bool overlaps = exclusionZone.bounds.Intersects(col.bounds);
        col.enabled = wasEnabled;
        spawnable.SetActive(wasActive);

        return overlaps;
    }

    // For testing via context menu
    [ContextMenu("Test Spawn")]
    public void TestSpawn()
    {
        SpawnRandom();
    }
}
