using System.Collections;
using UnityEngine;

/// <summary>
/// Grows sizeDelta from startSize to endSize over resizeDuration, starting over on each enable.
/// </summary>
public class RectResize : MonoBehaviour
{
    [Header("Resize Settings")]
    [Tooltip("The starting size of the RectTransform.")]
    public Vector2 startSize = new Vector2(100, 100);

    [Tooltip("The ending size of the RectTransform.")]
    public Vector2 endSize = new Vector2(200, 200);

    [Tooltip("The duration (in seconds) to resize from start to end.")]
    public float resizeDuration = 2f;

    private RectTransform rectTransform;

    // Called when the GameObject is first initialized
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            Debug.LogError("RectResize script requires a RectTransform component!");
        }
    }

    // Called when the GameObject is enabled
    private void OnEnable()
    {
        rectTransform.sizeDelta = startSize; // Set the RectTransform to the start size
        // Each enable starts a fresh pass from startSize; a pass still running from before is
        // stopped, since disabling only the component does not stop it.
        StopAllCoroutines();
        StartCoroutine(ResizeRoutine());     // Begin resizing
    }

    // Coroutine for handling RectTransform resizing
    private IEnumerator ResizeRoutine()
    {
        float elapsedTime = 0f;

        // With a resizeDuration of zero or less the loop is skipped and the size jumps straight to
        // endSize.
        while (elapsedTime < resizeDuration)
        {
            // Lerp sizeDelta to interpolate the size over time
            rectTransform.sizeDelta = Vector2.Lerp(startSize, endSize, elapsedTime / resizeDuration);

            elapsedTime += Time.deltaTime;
            yield return null; // Wait until the next frame
        }

        // Ensure the RectTransform is exactly at the end size
        rectTransform.sizeDelta = endSize;
    }
}
