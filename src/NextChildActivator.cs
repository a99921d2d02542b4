/*
 * Turns on the first inactive child in hierarchy order, one child per ActivateNextChild call, and
 * logs a warning when every child is already active.
 */
using UnityEngine;

public class NextChildActivator : MonoBehaviour
{
    public void ActivateNextChild()
    {
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(true);
                return;
            }
        }
        
        Debug.LogWarning("All children are already active!", this);
    }
}
