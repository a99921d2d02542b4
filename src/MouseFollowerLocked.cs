using UnityEngine;

/// <summary>
/// Places this UI element at the mouse position in the parent canvas's local space. Either axis can
/// be held at its locked value.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class MouseFollowerLocked : MonoBehaviour
{
    [Header("Movement Settings")]
    [Tooltip("Lock movement on the X axis")]
    [SerializeField] private bool lockXAxis = false;

    [Tooltip("Lock movement on the Y axis")]
    [SerializeField] private bool lockYAxis = false;

    [Header("Optional Settings")]
    [Tooltip("If enabled, uses smooth interpolation instead of instant following")]
    [SerializeField] private bool useSmoothFollow = false;

    [Tooltip("Speed of smooth following (only used if Smooth Follow is enabled)")]
    [SerializeField] private float smoothSpeed = 10f;

    // Private references
    private RectTransform rectTransform;
    private Canvas canvas;
    private Camera uiCamera;

    /// <summary>
    /// Holds the values used for locked axes. It is set from the starting anchored position and
    /// refreshed each time an axis is locked at runtime.
    /// </summary>
    private Vector2 lockedPosition;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            Debug.LogError("MouseFollowerLocked: No Canvas found in parent hierarchy!");
            // Returning here leaves canvas null, so Update does nothing for the life of the
            // component.
            return;
        }

        // Determine which camera to use based on canvas render mode
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            uiCamera = null; // Screen space overlay doesn't need a camera
        }
        else if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            uiCamera = canvas.worldCamera;
            if (uiCamera == null)
            {
                Debug.LogWarning("MouseFollowerLocked: Canvas is in Camera mode but no camera assigned!");
            }
        }
        else if (canvas.renderMode == RenderMode.WorldSpace)
        {
            // A world-space canvas with no assigned camera falls back to the main camera.
            uiCamera = canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
        }

        lockedPosition = rectTransform.anchoredPosition;
    }

    private void Update()
    {
        // Safety check
        if (canvas == null || rectTransform == null)
        {
            return;
        }

        // Calculate the mouse position in the canvas's local space
        Vector2 localMousePosition;

        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // For Screen Space Overlay, don't pass a camera
            Vector2 screenPos = Input.mousePosition;
            RectTransform canvasRect = canvas.transform as RectTransform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvasRect,
                screenPos,
                null,
                out localMousePosition
            );
        }
        else
        {
            // For Camera or World Space modes, use the camera
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvas.transform as RectTransform,
                Input.mousePosition,
                uiCamera,
                out localMousePosition
            );
        }

        // A locked axis keeps lockedPosition and a free axis takes the mouse value.
        Vector2 targetPosition = new Vector2(
            lockXAxis ? lockedPosition.x : localMousePosition.x,
            lockYAxis ? lockedPosition.y : localMousePosition.y
        );

        // Apply the position
        if (useSmoothFollow)
        {
            // The Lerp factor is clamped to 1. At smoothSpeed 10 and 60 fps it covers about 0.17
            // of the remaining distance per frame, and it snaps at frame times of 0.1 s or more.
            rectTransform.anchoredPosition = Vector2.Lerp(
                rectTransform.anchoredPosition,
                targetPosition,
                smoothSpeed * Time.deltaTime
            );
        }
        else
        {
            rectTransform.anchoredPosition = targetPosition;
        }
    }

    /// <summary>
    /// Enable or disable X axis locking at runtime
    /// </summary>
    public void SetLockX(bool locked)
    {
        lockXAxis = locked;
        if (locked)
        {
            // Locking captures the current position, so the element stays put instead of jumping
            // back to where it started.
            lockedPosition.x = rectTransform.anchoredPosition.x;
        }
    }

    /// <summary>
    /// Enable or disable Y axis locking at runtime
    /// </summary>
    public void SetLockY(bool locked)
    {
        lockYAxis = locked;
        if (locked)
        {
            lockedPosition.y = rectTransform.anchoredPosition.y;
        }
    }

    /// <summary>
    /// Set both locks at runtime
    /// </summary>
    public void SetLocks(bool lockX, bool lockY)
    {
        SetLockX(lockX);
        SetLockY(lockY);
    }

    /// <summary>
    /// Check if X axis is locked
    /// </summary>
    public bool IsXLocked => lockXAxis;

    /// <summary>
    /// Check if Y axis is locked
    /// </summary>
    public bool IsYLocked => lockYAxis;
}
