/*
 * Destroys every child GameObject of this transform, walking the child indices from the last down
 * to zero.
 */
using UnityEngine;

public class SafeDestroyChildren : MonoBehaviour
{
    public void DestroyAllChildren()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform child = transform.GetChild(i);
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
