using UnityEngine;

/// <summary>
/// Spins about the local z axis at rotationSpeed degrees per second, independent of frame rate.
/// </summary>
public class RotateUI : MonoBehaviour
{
    // The speed of rotation in degrees per second
    public float rotationSpeed = 100f;

    // Direction of rotation (true for clockwise, false for counterclockwise)
    public bool clockwise = true;

    void Update()
    {
        // Calculate the rotation angle for this frame
        float direction = clockwise ? -1f : 1f; // Clockwise is negative, counterclockwise is positive
        transform.Rotate(0, 0, direction * rotationSpeed * Time.deltaTime);
    }
}
