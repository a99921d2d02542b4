using UnityEngine;

/// <summary>
/// Drifts a RectTransform along moveDirection and restarts from its Awake position whenever it is
/// re-enabled.
/// </summary>
public class MoveUIObject : MonoBehaviour
{
    // The direction to move the UI object
    public Vector2 moveDirection = new Vector2(1, 0);

    // The speed of movement
    public float moveSpeed = 100f;

    private Vector3 originalPosition;
    private RectTransform rectTransform;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            // Cache the original position from the RectTransform
            originalPosition = rectTransform.anchoredPosition;
        }
        else
        {
            Debug.LogError("This script requires a RectTransform component!");
        }
    }

    // Called when the GameObject is re-enabled
    void OnEnable()
    {
        // Awake runs before the first OnEnable, so the first enable leaves the position unchanged.
        if (rectTransform != null)
        {
            // Reset to the original position
            rectTransform.anchoredPosition = originalPosition;
        }
    }

    /// <summary>
    /// The direction is normalized, so only moveSpeed sets the rate in units per second. A zero
    /// direction gives no movement.
    /// </summary>
    void Update()
    {
        if (rectTransform != null)
        {
            // Move the UI object
            rectTransform.anchoredPosition += moveDirection.normalized * moveSpeed * Time.deltaTime;
        }
    }

    // Public method to set the movement direction
    public void SetMoveDirection(Vector2 newDirection)
    {
        moveDirection = newDirection;
    }

    // Public method to set the movement speed
    public void SetMoveSpeed(float newSpeed)
    {
        moveSpeed = newSpeed;
    }
}
