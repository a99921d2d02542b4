using UnityEngine;

public class EnableChildren : MonoBehaviour
{
    public void EnableAllChildren()
    {
        // Loop through all child objects and Enable them
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }
    }
}
