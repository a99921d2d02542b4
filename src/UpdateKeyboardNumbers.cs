using UnityEngine;
using TMPro;

public class UpdateKeyboardNumbers : MonoBehaviour
{

    /// <summary>
    /// Numbers TMP texts named exactly "keyboardnumber" from 1 in hierarchy order. Inactive
    /// children are skipped, but inactive texts inside active children still get numbers.
    /// </summary>
    public void UpdateNumbers()
    {
        int counter = 1;

        // Iterate through each child in the parent folder.
        foreach (Transform child in transform)
        {
            // If the GameObject is active (enabled).
            if (child.gameObject.activeSelf)
            {
                // Get the children of the active GameObject.
                TextMeshProUGUI[] tmps = child.GetComponentsInChildren<TextMeshProUGUI>(true);
                foreach (TextMeshProUGUI tmp in tmps)
                {
                    if (tmp.name == "keyboardnumber")
                    {
                        tmp.text = counter.ToString();
                        counter++;
                    }
                }
            }
        }
    }
}
