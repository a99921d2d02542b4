/*
 * Serializable name, prefab and count entry; count defaults to one.
 */
using System;
using UnityEngine;

[Serializable]
public class DicePrefab {
    public string name;
    public GameObject prefab;
    public int count = 1;
}
