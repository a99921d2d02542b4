using UnityEngine;

/// <summary>
/// Lets the player drag this object with the mouse, keeping it inside the parent sprite's world
/// bounds.
/// </summary>
public class DragInsideParent : MonoBehaviour
{
    public float dragSpeed = 1f;  // The speed at which the object can be dragged
    private Camera mainCamera;
    private bool isDragging = false;
    private Vector3 offset;
    private Bounds parentBounds;
    private ParticleSystem smokeParticleSystem; // The particle system that will be played when dragging
    private GameObject dragActiveObject; // Reference to the drag_active object

    void Start()
    {
        mainCamera = Camera.main;

        // Get the parent object's bounds (considering only the x and y axis)
        if (transform.parent != null && transform.parent.GetComponent<SpriteRenderer>() != null)
        {
            // Bounds are captured once in Start, so moving or resizing the parent later leaves the
            // old limits in place.
            parentBounds = transform.parent.GetComponent<SpriteRenderer>().bounds;
        }
        else
        {
            // Without a parent sprite, parentBounds stays default (zero size at the origin) and
            // dragging clamps to the origin.
            Debug.LogError("No valid parent SpriteRenderer found.");
        }

        // Find the smoke particle system (if it exists)
        smokeParticleSystem = transform.Find("smoke")?.GetComponent<ParticleSystem>();

        // Find the drag_active object (if it exists)
        dragActiveObject = transform.Find("drag_active")?.gameObject;

        // Ensure drag_active is initially disabled
        if (dragActiveObject != null)
        {
            dragActiveObject.SetActive(false);
        }

        // Ensure the particle system is initially not playing
        if (smokeParticleSystem != null)
        {
            smokeParticleSystem.Stop(); // Ensure it's stopped if assigned
        }
    }

    void OnMouseDown()
    {
        isDragging = true;
        Vector3 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // The offset keeps the grab point under the cursor instead of snapping the pivot to it.
        offset = transform.position - mousePosition;

        // Play the smoke particle effect when dragging starts (if it exists)
        if (smokeParticleSystem != null)
        {
            smokeParticleSystem.Play();
        }

        // Enable the drag_active object when dragging starts
        if (dragActiveObject != null)
        {
            dragActiveObject.SetActive(true);
        }
    }

    void OnMouseDrag()
    {
        if (isDragging)
        {
            // Get the mouse position and calculate the new position
            Vector3 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            // Lerp with Time.deltaTime * dragSpeed makes the object trail the cursor; e.g. at 60
            // fps and dragSpeed 1 it closes about 1/60 of the gap each frame.
            Vector3 targetPosition = mousePosition + offset;

            // Smoothly lerp to the target position
            Vector3 smoothedPosition = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * dragSpeed);

            // Clamp the smoothed position within the parent's bounds
            smoothedPosition = ClampPositionToBounds(smoothedPosition, parentBounds);

            // Update the position of the transform
            transform.position = smoothedPosition;
        }
    }

    void OnMouseUp()
    {
        isDragging = false;

        // Stop the smoke particle effect when dragging ends (if it exists)
        if (smokeParticleSystem != null)
        {
            smokeParticleSystem.Stop();
        }

        // Disable the drag_active object when dragging ends
        if (dragActiveObject != null)
        {
            dragActiveObject.SetActive(false);
        }
    }

    // Function to clamp the position to be inside the bounds of the parent sprite renderer
    private Vector3 ClampPositionToBounds(Vector3 position, Bounds bounds)
    {
        Vector3 clampedPosition = position;

        // Clamp the x and y position only
        clampedPosition.x = Mathf.Clamp(position.x, bounds.min.x, bounds.max.x);
        // Only x and y are clamped; z keeps the smoothed value.
        clampedPosition.y = Mathf.Clamp(position.y, bounds.min.y, bounds.max.y);

        return clampedPosition;
    }
}
