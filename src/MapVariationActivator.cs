/*
 * Switches on every descendant whose name begins with the prefix. Awake walks the hierarchy once
 * and keeps the matches, so later renamed or added objects are missed. Each OnEnable reactivates
 * any that were turned off.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class MapVariationActivator : MonoBehaviour
{
    private const string Prefix = "Map_Variation";

    private readonly List<GameObject> _variations = new List<GameObject>();

    /// <summary>
    /// Only descendants are tested, not this object itself.
    /// </summary>
    private void Awake()
    {
        // Recursively find all descendants whose name starts with our prefix
        foreach (Transform child in transform)
            FindVariationsRecursive(child);
    }

    private void OnEnable()
    {
        // Activate them
        foreach (var go in _variations)
        {
            if (go != null && !go.activeSelf)
                go.SetActive(true);
        }
    }

    private void FindVariationsRecursive(Transform node)
    {
        if (node.name.StartsWith(Prefix))
            _variations.Add(node.gameObject);

        foreach (Transform child in node)
            FindVariationsRecursive(child);
    }
}
