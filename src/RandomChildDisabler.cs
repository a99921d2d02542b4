using System.Collections.Generic;
using UnityEngine;

public class RandomChildDisabler : MonoBehaviour
{
    [ContextMenu("Disable Random Children Until Five")]
    public void DisableRandomChildrenUntilFive()
    {
        // Stage 1: collect the currently enabled children.
        List<GameObject> activeChildren = new List<GameObject>();

        foreach (Transform child in transform)
        {
            // activeSelf counts children that are hidden only by an inactive parent.
            if (child.gameObject.activeSelf)
            {
                activeChildren.Add(child.gameObject);
            }
        }

        // If there are five or fewer, there is nothing to disable.
        if (activeChildren.Count <= 5)
        {
            Debug.Log("Five or fewer enabled children remain; skipping disable.");
            return;
        }

        // Stage 2: randomly disable until five remain.
        while (activeChildren.Count > 5)
        {
            int randomIndex = Random.Range(0, activeChildren.Count);
            activeChildren[randomIndex].SetActive(false);
            activeChildren.RemoveAt(randomIndex);
        }

        Debug.Log("Disabled random children until five remained.");
    }
}
