using UnityEngine;

/// <summary>
/// Moves the object toward the mouse position, optionally kept inside a polygon and turned toward a
/// target.
/// </summary>
public class SmoothFollowCursor : MonoBehaviour
{
    [Header("Follow Settings")]
    [Tooltip("Speed at which the object follows the cursor")]
    public float smoothSpeed = 5f;

    [Tooltip("Z-distance from the camera to the object in world units")]
    public float zDistanceFromCamera = 10f;

    [Header("Boundary Settings")]
    [Tooltip("Enable this to restrict movement within a specific shape")]
    public bool restrictToBounds = false;

    [Tooltip("PolygonCollider2D defining the allowed movement area")]
    public PolygonCollider2D boundaryCollider;

    [Header("Rotation Settings")]
    [Tooltip("Enable rotation towards a target (e.g., enemy)")]
    public bool enableRotation = false;

    [Tooltip("Target GameObject to rotate towards (e.g., enemy)")]
    public Transform rotationTarget;

    [Tooltip("Axis to rotate around (Z for 2D, Y for 3D top-down)")]
    public RotationAxis rotationAxis = RotationAxis.Z;

    [Tooltip("Offset angle in degrees (useful for adjusting sword orientation)")]
    public float rotationOffset = 0f;

    [Tooltip("Strength/speed of rotation (0-1 for smooth, higher for faster)")]
    [Range(0f, 20f)]
    public float rotationStrength = 5f;

    public enum RotationAxis
    {
        Z,  // For 2D games (rotates around Z axis)
        Y   // For 3D top-down games (rotates around Y axis)
    }

    private Vector3 targetPosition;
    private bool isFollowing = false;

    void OnEnable()
    {
        // Initialize position when component is enabled
        targetPosition = transform.position;
        isFollowing = true;
    }

    void OnDisable()
    {
        // Stop following when component is disabled
        isFollowing = false;
    }

    void Update()
    {
        if (!isFollowing)
            return;

        // Get mouse position in screen space
        Vector3 mousePosition = Input.mousePosition;
        // ScreenToWorldPoint uses z as the distance in front of the camera; with z = 0 a
        // perspective camera would return its own position.
        mousePosition.z = zDistanceFromCamera;

        // Convert screen position to world position
        targetPosition = Camera.main.ScreenToWorldPoint(mousePosition);

        // Check if boundary restrictions are enabled
        if (restrictToBounds && boundaryCollider != null)
        {
            // The clamp only applies while the cursor lies outside the polygon.
            if (!IsPointInsideCollider(targetPosition))
            {
                // Find the closest point on the collider to the target position
                targetPosition = GetClosestPointInsideCollider(targetPosition);
            }
        }

        // Smoothly move to target position
        transform.position = Vector3.Lerp(transform.position, targetPosition, smoothSpeed * Time.deltaTime);

        // Rotate towards target if enabled
        if (enableRotation && rotationTarget != null)
        {
            RotateTowardsTarget();
        }
    }

    /// <summary>
    /// Rotate the sword/object towards the specified target (e.g., enemy)
    /// </summary>
    private void RotateTowardsTarget()
    {
        // Calculate direction to target
        Vector3 directionToTarget = rotationTarget.position - transform.position;

        // Skips near-zero directions, where Atan2 or LookRotation would give an arbitrary angle.
        if (directionToTarget.sqrMagnitude < 0.001f)
            return;

        Quaternion targetRotation;

        if (rotationAxis == RotationAxis.Z)
        {
            // 2D rotation around Z axis
            float angle = Mathf.Atan2(directionToTarget.y, directionToTarget.x) * Mathf.Rad2Deg;
            angle += rotationOffset;
            targetRotation = Quaternion.Euler(0, 0, angle);
        }
        else
        {
            // 3D rotation around Y axis (for top-down games)
            directionToTarget.y = 0; // Keep horizontal
            directionToTarget.Normalize();
            targetRotation = Quaternion.LookRotation(directionToTarget);

            // Apply offset for Y rotation
            targetRotation *= Quaternion.Euler(0, rotationOffset, 0);
        }

        // Smoothly rotate towards the target
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationStrength * Time.deltaTime);
    }

    /// <summary>
    /// Check if a point is inside the PolygonCollider2D
    /// </summary>
    private bool IsPointInsideCollider(Vector3 position)
    {
        // Convert 3D position to 2D vector for collider check
        Vector2 point2D = new Vector2(position.x, position.y);
        return boundaryCollider.OverlapPoint(point2D);
    }

    /// <summary>
    /// Get the closest point inside the collider to the given position
    /// </summary>
    private Vector3 GetClosestPointInsideCollider(Vector3 position)
    {
        Vector2 point2D = new Vector2(position.x, position.y);
        // ClosestPoint returns a point on the collider's edge, so the clamped position sits on the
        // boundary.
        Vector2 closestPoint2D = boundaryCollider.ClosestPoint(point2D);

        // Return as 3D vector keeping the original Z position
        return new Vector3(closestPoint2D.x, closestPoint2D.y, position.z);
    }

    /// <summary>
    /// Call this method to stop following the cursor
    /// </summary>
    public void StopFollowing()
    {
        // Re-enabling the component also sets following back on.
        isFollowing = false;
    }

    /// <summary>
    /// Call this method to start following the cursor
    /// </summary>
    public void StartFollowing()
    {
        isFollowing = true;
    }

    /// <summary>
    /// Set a new rotation target (e.g., a new enemy)
    /// </summary>
    public void SetRotationTarget(Transform newTarget)
    {
        rotationTarget = newTarget;
    }

    /// <summary>
    /// Enable or disable rotation
    /// </summary>
    public void SetRotationEnabled(bool enabled)
    {
        enableRotation = enabled;
    }
}
