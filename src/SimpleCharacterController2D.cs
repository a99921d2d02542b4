/*
 * Moves a Rigidbody2D sideways from raw horizontal input and tilts it toward the direction of
 * travel. Update reads input and picks a target tilt; FixedUpdate sets horizontal velocity,
 * keeping the vertical velocity, and eases rotation toward that tilt.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class SimpleCharacterController2D : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 5f;
    public float rotationAngle = 15f;
    public float rotationSmoothness = 5f;

    private Rigidbody2D rb;
    private float moveInput;
    private Quaternion targetRotation;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // Physics rotation is frozen so only the Lerp in FixedUpdate sets the tilt.
        rb.freezeRotation = true;
    }

    void Update()
    {
        // Get horizontal input
        moveInput = Input.GetAxisRaw("Horizontal");

        // Calculate target rotation (tilt left/right)
        if (moveInput != 0)
        {
            // Input of 1 with rotationAngle 15 gives -15 degrees, leaning clockwise toward the
            // right.
            float angle = -moveInput * rotationAngle;
            targetRotation = Quaternion.Euler(0, 0, angle);
        }
        else
        {
            targetRotation = Quaternion.Euler(0, 0, 0); // Return to upright
        }
    }

    void FixedUpdate()
    {
        // Apply horizontal movement
        rb.linearVelocity = new Vector2(moveInput * moveSpeed, rb.linearVelocity.y);

        // Smoothly rotate toward target rotation
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.fixedDeltaTime * rotationSmoothness);
    }
}
