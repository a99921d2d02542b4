using UnityEngine;
using System.Linq;

public class RandomChildEnabler : MonoBehaviour
{
    [Header("Activation Settings")]
    [Tooltip("Number of children to enable when invoked")]
    public int numberOfChildrenToEnable = 3;
    
    [Tooltip("Set this to true to disable all children before enabling random ones")]
    public bool disableAllFirst = true;
    /// <summary>
    /// A count above the number of children is capped at that number, and a negative count becomes
    /// 0.
    /// </summary>
    public void EnableRandomChildren()
    {
        // Get all child transforms
        var childTransforms = new System.Collections.Generic.List<Transform>();
        foreach (Transform child in transform)
        {
            childTransforms.Add(child);
        }
        
        // Validate we have children and enough to enable
        if (childTransforms.Count == 0)
        {
            Debug.LogWarning("No children found to enable!");
            return;
        }
        
        // Clamp the number of children to enable to the actual number available
        int toEnable = Mathf.Clamp(numberOfChildrenToEnable, 0, childTransforms.Count);
        
        // Optionally disable all children first
        if (disableAllFirst)
        {
            foreach (Transform child in childTransforms)
            {
                child.gameObject.SetActive(false);
            }
        }
        
        // Select random children and enable them
        var selectedChildren = childTransforms
            .OrderBy(x => Random.value) // Randomize order
            .Take(toEnable) // Take the number we need
            .ToList();
            
        foreach (Transform child in selectedChildren)
        {
            child.gameObject.SetActive(true);
        }
    }
}
