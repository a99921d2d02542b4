using System.Collections.Generic;
using UnityEngine;

public class DisableGameObjectsInspector : MonoBehaviour
{
    // List of GameObjects to disable, editable in the Inspector
    [SerializeField]
    private List<GameObject> gameObjectsList = new List<GameObject>();

    // Method to disable all GameObjects in the list
    public void DisableAllGameObjects()
    {
        foreach (GameObject obj in gameObjectsList)
        {
            if (obj != null)
            {
                obj.SetActive(false);
            }
        }
        // The list is emptied, so calling this a second time has no effect.
        gameObjectsList.Clear();
    }

    // Method to disable all GameObjects in the list after a delay
    // Usage: InvokeDisableAll(5);
    public void InvokeDisableAll(float delay)
    {
        // Invoke looks up the method by name, so renaming DisableAllGameObjects breaks this call.
        Invoke("DisableAllGameObjects", delay);
    }
}
