using UnityEngine;

/// <summary>
/// Zooms the target objects uniformly with the mouse wheel, clamped between minScale and maxScale.
/// </summary>
public class ScaleObjectsOnScroll : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private GameObject[] targetObjects; // Array of objects to scale

    [SerializeField]
    private float scaleStep = 1.0f;  // Amount to increment scale per scroll tick

    [SerializeField]
    private float minScale = 1.0f;   // Minimum scale (e.g., 1 = normal size)

    [SerializeField]
    private float maxScale = 10.0f;  // Maximum scale (e.g., 10 = 10x bigger)

    [SerializeField]
    private float defaultScale = 1.0f;  // Default scale to set on enable

    void OnEnable()
    {
        // Reset all objects to the default scale when this object is enabled
        ResetToDefaultScale();
    }

    void Update()
    {
        HandleMouseScroll();
    }

    private void HandleMouseScroll()
    {
        // Detect scroll input (vertical axis only)
        float scroll = Input.GetAxis("Mouse ScrollWheel");

        // Wheel input below 0.01 in magnitude is ignored.
        if (Mathf.Abs(scroll) > 0.01f) // Avoid tiny unintended scrolls
        {
            // Apply scale change to each target object
            foreach (GameObject obj in targetObjects)
            {
                if (obj != null)
                {
                    // Only the x component is read, so non-uniform starting scales become uniform
                    // after the first scroll.
                    float currentScale = obj.transform.localScale.x; // Assuming uniform scaling
                    // The change is scroll times scaleStep, e.g. a 0.1 tick with step 1 adds 0.1,
                    // then clamps to the range.
                    float newScale = Mathf.Clamp(currentScale + (scroll * scaleStep), minScale, maxScale);
                    obj.transform.localScale = new Vector3(newScale, newScale, newScale);
                }
            }
        }
    }

    private void ResetToDefaultScale()
    {
        // Reset all target objects to the default scale
        foreach (GameObject obj in targetObjects)
        {
            if (obj != null)
            {
                // The default is not clamped to the min and max range.
                obj.transform.localScale = new Vector3(defaultScale, defaultScale, defaultScale);
            }
        }
    }
}
