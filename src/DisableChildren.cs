using UnityEngine;

public class DisableChildren : MonoBehaviour
{
    public void DisableAllChildren()
    {
        // Loop through all child objects and disable them
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }
}
