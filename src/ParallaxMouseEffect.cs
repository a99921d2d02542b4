using UnityEngine;

/// <summary>
/// Offsets the local position from startPosition by how far the mouse is from screen centre. By
/// default it moves against the mouse, and with it when reversed.
/// </summary>
public class ParallaxMouseEffect : MonoBehaviour
{
    [Header("Parallax Settings")]
    [Tooltip("Strength of the parallax effect. Higher values = more movement.")]
    [Range(0f, 100f)]
    public float parallaxStrength = 0.5f;

    [Tooltip("Enable for UI elements (multiplies effect by 1000x)")]
    public bool isUI = false;

    [Tooltip("Reverse the parallax direction")]
    public bool reversed = false;

    /// <summary>
    /// Captured in Start. Call UpdateStartPosition after moving the object, or it snaps back on the
    /// next frame.
    /// </summary>
    private Vector3 startPosition;
    private Camera mainCamera;

    void Start()
    {
        // Storing the initial position of the GameObject
        startPosition = transform.localPosition;
        mainCamera = Camera.main;

        if (mainCamera == null)
        {
            Debug.LogError("ParallaxMouseEffect on " + gameObject.name + ": No main camera found! Please tag your camera as 'MainCamera'.");
            enabled = false;
        }
    }

    void Update()
    {
        if (mainCamera == null) return;

        // Getting the mouse position relative to the viewport (0 to 1)
        Vector3 mouseViewportPosition = mainCamera.ScreenToViewportPoint(Input.mousePosition);

        // Calculate offset from center (-0.5 to 0.5)
        Vector2 mouseOffset = new Vector2(
            mouseViewportPosition.x - 0.5f,
            mouseViewportPosition.y - 0.5f
        );

        // Apply strength multiplier
        float strengthMultiplier = isUI ? parallaxStrength * 1000f : parallaxStrength;
        float directionMultiplier = reversed ? 1f : -1f;

        // For example, with the mouse at the right edge and strength 0.5, x is -0.25, or -250 with
        // isUI. The same mouse offset on y moves half as far.
        Vector2 parallaxOffset = new Vector2(
            directionMultiplier * mouseOffset.x * strengthMultiplier,
            directionMultiplier * mouseOffset.y * strengthMultiplier * 0.5f // Reduce vertical movement
        );

        // Applying transformation
        transform.localPosition = startPosition + new Vector3(parallaxOffset.x, parallaxOffset.y, 0);
    }

    /// <summary>
    /// Reset the parallax position to the initial position
    /// </summary>
    public void ResetToStartPosition()
    {
        transform.localPosition = startPosition;
    }

    /// <summary>
    /// Update the starting position to the current position
    /// </summary>
    public void UpdateStartPosition()
    {
        startPosition = transform.localPosition;
    }

    void OnDrawGizmosSelected()
    {
        if (Application.isPlaying)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(startPosition, 0.1f);
        }
    }
}
