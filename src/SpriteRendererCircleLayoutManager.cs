/*
 * Arranges the active objects from a list evenly on a circle around an anchor and glides them
 * there. Update rebuilds the active list every frame, and when its membership or order changes it
 * recomputes targetPositions. One long-running coroutine moves each object toward the target with
 * the same index. The needsArrangement flag lets setters and enable events ask that coroutine to
 * recompute on its next pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteRendererCircleLayoutManager : MonoBehaviour
{
    [Header("Layout Settings")]
    public List<GameObject> targetObjects;
    public Transform anchorPoint;
    public float moveSpeed = 5f;
    public float radius = 5f;
    
    [Header("UI Settings")]
    [Tooltip("Enable for UI elements (multiplies speed by 1000x)")]
    public bool isUI = true;
    
    private Coroutine movementCoroutine;
    private List<GameObject> activeObjects = new List<GameObject>();
    private List<GameObject> previousActiveObjects = new List<GameObject>();
    private bool needsArrangement = false;
    /// <summary>
    /// Kept in step with activeObjects, so target i belongs to object i.
    /// </summary>
    private Vector3[] targetPositions;

    void Start()
    {
        UpdateActiveObjects();
        if (activeObjects.Count > 0)
        {
            CalculateTargetPositions();
            StartMovementCoroutine();
        }
    }

    /// <summary>
    /// OnEnable runs before Start, while activeObjects is still empty, so the first start comes
    /// from Start. Later re-enables restart movement here.
    /// </summary>
    void OnEnable()
    {
        // Restart movement when component is enabled
        if (activeObjects != null && activeObjects.Count > 0)
        {
            needsArrangement = true;
            StartMovementCoroutine();
        }
    }

    void Update()
    {
        // Check for changes in active objects
        if (UpdateActiveObjects())
        {
            needsArrangement = true;
            
            // Start movement only if we have active objects and no running coroutine
            if (activeObjects.Count > 0 && movementCoroutine == null)
            {
                // Started only when no loop is running. movementCoroutine becomes null only
                // through StopMovement, so a running loop is not restarted here.
                StartMovementCoroutine();
            }
        }
    }

    bool UpdateActiveObjects()
    {
        // Create new list of active objects
        activeObjects.Clear();
        // Only activeSelf is checked, so an object whose parent is inactive still counts as
        // active.
        foreach (GameObject obj in targetObjects)
        {
            if (obj != null && obj.activeSelf)
            {
                activeObjects.Add(obj);
            }
        }

        // Check if the active objects configuration has changed
        bool changed = HasActiveObjectsChanged();
        if (changed)
        {
            previousActiveObjects.Clear();
            previousActiveObjects.AddRange(activeObjects);
            CalculateTargetPositions();
        }
        
        return changed;
    }

    bool HasActiveObjectsChanged()
    {
        // The comparison is order-sensitive, so the same objects in a new order count as a change
        // and get new slots.
        if (previousActiveObjects.Count != activeObjects.Count)
            return true;

        for (int i = 0; i < activeObjects.Count; i++)
        {
            if (activeObjects[i] != previousActiveObjects[i])
                return true;
        }

        return false;
    }

    void CalculateTargetPositions()
    {
        if (activeObjects.Count == 0 || anchorPoint == null)
        {
            // Without an anchor the target array is empty, and the move loop touches no object.
            targetPositions = new Vector3[0];
            return;
        }

        targetPositions = new Vector3[activeObjects.Count];
        // For example, 4 objects give 90° steps and offsets of (r,0), (0,r), (−r,0) and (0,−r)
        // from the anchor. Slot 0 always sits on the anchor's +X side.
        float angleStep = 360f / activeObjects.Count;

        for (int i = 0; i < activeObjects.Count; i++)
        {
            float angle = i * angleStep * Mathf.Deg2Rad;
            // The targets copy the anchor's position at calculation time and lie in the XY plane.
            // Moving the anchor later has no effect until the next recalculation.
            targetPositions[i] = anchorPoint.position + new Vector3(
                Mathf.Cos(angle) * radius,
                Mathf.Sin(angle) * radius,
                0f
            );
        }
    }

    void StartMovementCoroutine()
    {
        if (movementCoroutine != null)
        {
            StopCoroutine(movementCoroutine);
        }
        movementCoroutine = StartCoroutine(MoveObjectsSmoothly());
    }

    IEnumerator MoveObjectsSmoothly()
    {
        while (true)
        {
            // Check if we need to calculate new arrangement
            if (needsArrangement)
            {
                needsArrangement = false;
                if (activeObjects.Count > 0)
                {
                    CalculateTargetPositions();
                }
            }

            bool allObjectsAtTarget = true;
            
            // Calculate actual move speed (multiply by 1000 for UI elements)
            float actualMoveSpeed = isUI ? moveSpeed * 1000f : moveSpeed;
            
            // Move objects smoothly towards target positions
            for (int i = 0; i < activeObjects.Count && i < targetPositions.Length; i++)
            {
                GameObject obj = activeObjects[i];
                if (obj == null) continue;

                Vector3 targetPos = targetPositions[i];
                float distance = Vector3.Distance(obj.transform.position, targetPos);

                // Objects within 0.01 units of their target are left in place and count as
                // arrived.
                if (distance > 0.01f)
                {
                    obj.transform.position = Vector3.MoveTowards(
                        obj.transform.position,
                        targetPos,
                        actualMoveSpeed * Time.deltaTime
                    );
                    allObjectsAtTarget = false;
                }
            }

            // If all objects are at their targets and no new arrangement needed, wait a bit before checking again
            if (allObjectsAtTarget && !needsArrangement)
            {
                // Once every object has arrived, the loop checks ten times a second instead of
                // every frame.
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return null; // Continue the loop in the next frame
            }
        }
    }

    public void ForceArrangement()
    {
        UpdateActiveObjects();
        needsArrangement = true;
        if (activeObjects.Count > 0)
        {
            StartMovementCoroutine();
        }
    }

    public void StopMovement()
    {
        if (movementCoroutine != null)
        {
            StopCoroutine(movementCoroutine);
            movementCoroutine = null;
        }
    }

    public void SetRadius(float newRadius)
    {
        radius = newRadius;
        // This takes effect on the coroutine's next pass. If no loop is running, nothing picks it
        // up until the active list changes or ForceArrangement is called.
        needsArrangement = true;
    }

    public void SetMoveSpeed(float newSpeed)
    {
        // Speeds below 0.1 are raised to 0.1, so this setter never brings movement to a halt.
        moveSpeed = Mathf.Max(0.1f, newSpeed);
    }

    void OnDisable()
    {
        StopMovement();
    }

    void OnDestroy()
    {
        StopMovement();
    }

    // Visualize the circle in the editor
    void OnDrawGizmosSelected()
    {
        if (anchorPoint != null)
        {
            Gizmos.color = Color.yellow;
            
            // Draw circle
            float angleStep = 10f;
            Vector3 prevPos = anchorPoint.position + new Vector3(radius, 0f, 0f);
            
            // Steps of 10° from the starting point at 0° give 36 segments, the last of which
            // closes the circle at 360°.
            for (float angle = angleStep; angle <= 360f; angle += angleStep)
            {
                Vector3 pos = anchorPoint.position + new Vector3(
                    Mathf.Cos(angle * Mathf.Deg2Rad) * radius,
                    Mathf.Sin(angle * Mathf.Deg2Rad) * radius,
                    0f
                );
                
                Gizmos.DrawLine(prevPos, pos);
                prevPos = pos;
            }
            
            // Draw anchor point
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(anchorPoint.position, 0.1f);
        }
    }
}
