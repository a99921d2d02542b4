using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows each child alone for delayBetweenChildren seconds, in hierarchy order, every time the
/// object is enabled.
/// </summary>
public class CycleChildrenOnce : MonoBehaviour
{
    [Header("Cycle Settings")]
    public float delayBetweenChildren = 0.2f;
    public bool keepLastFrameEnabled = true; // Should the last frame stay visible?

    private int currentChildIndex = 0;
    private bool isCycling = false;

    private void OnEnable()
    {
        // Disabling the object stops this coroutine mid-cycle; the next enable restarts it from
        // the first child because ResetChildren sets the index to zero.
        StartCoroutine(CycleThroughChildren());
    }

    IEnumerator CycleThroughChildren()
    {
        ResetChildren(); // Reset before starting
        isCycling = true;
        
        // The count is taken once, so children added or removed during the cycle are not followed.
        int childCount = transform.childCount;

        // Go through each child once
        while (currentChildIndex < childCount)
        {
            // Disable all children first
            DisableAllChildren();
            
            // Enable the current child
            transform.GetChild(currentChildIndex).gameObject.SetActive(true);

            // Wait before moving to the next frame
            yield return new WaitForSeconds(delayBetweenChildren);

            // Move to the next child
            currentChildIndex++;
        }

        // If keepLastFrameEnabled is true, keep the last frame visible
        if (keepLastFrameEnabled && childCount > 0)
        {
            // Ensure the last child is enabled
            transform.GetChild(childCount - 1).gameObject.SetActive(true);
        }
        else
        {
            // Otherwise, disable all frames
            DisableAllChildren();
        }
        
        // Mark cycling as complete
        isCycling = false;
    }

    // Resets the index and children to their initial state
    private void ResetChildren()
    {
        // Disable all children first
        DisableAllChildren();
        
        // Reset the index to the beginning
        currentChildIndex = 0;
        isCycling = false;
    }

    private void DisableAllChildren()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }
}
