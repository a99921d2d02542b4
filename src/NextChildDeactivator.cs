/*
 * Turns off the first active child in hierarchy order, one child per DeactivateNextChild call, and
 * logs a warning when every child is already inactive.
 */
using UnityEngine;

public class NextChildDeactivator : MonoBehaviour
{
    public void DeactivateNextChild()
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(false);
                return;
            }
        }
        
        Debug.LogWarning("All children are already disabled!", this);
    }
}
