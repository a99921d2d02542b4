/*
 * Keeps a BoxCollider2D the same size as its RectTransform's rect. It does this once in Start and
 * then checks every frame, resizing only when the rect size has changed since the last check. Only
 * the size is copied, and the collider's offset is left as it is.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(BoxCollider2D))]
public class AutoScaleBoxCollider : MonoBehaviour
{
    private RectTransform rectTransform;
    private BoxCollider2D boxCollider;
    private Vector2 lastSize;
    
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        boxCollider = GetComponent<BoxCollider2D>();
        UpdateColliderSize();
        
        if (rectTransform != null)
        {
            // This sets the baseline after the first sync, so Update does not resize again when
            // nothing has changed.
            lastSize = rectTransform.rect.size;
        }
    }
    
    void Update()
    {
        if (rectTransform != null)
        {
            Vector2 currentSize = rectTransform.rect.size;
            if (currentSize != lastSize)
            {
                UpdateColliderSize();
                lastSize = currentSize;
            }
        }
    }
    
    void UpdateColliderSize()
    {
        if (rectTransform != null && boxCollider != null)
        {
            boxCollider.size = rectTransform.rect.size;
        }
    }
}
