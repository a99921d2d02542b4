/*
 * Moves a UI RectTransform with the mouse and keeps it inside a boundary rect. Awake finds the
 * parent Canvas and fills in the defaults: the boundary is the parent and the moved element is
 * this object. Update makes the element follow the cursor when no drag is in progress. The drag
 * handlers move it by the pointer while keeping the point where it was grabbed. LateUpdate then
 * pulls it back inside the boundary every frame, after all movement. Positions are worked out in
 * the local space of the moved element's parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ConstrainToParentWithMouse : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [Header("Einstellungen")]
    [Tooltip("Das Canvas Image, das als Begrenzung dient (falls leer, wird Parent verwendet)")]
    public RectTransform boundaryRect;
    
    [Tooltip("Das zu beschränkende Element (falls leer, wird dieses GameObject verwendet)")]
    public RectTransform constrainedRect;
    
    [Header("Maus-Verfolgung")]
    [Tooltip("Soll das Element der Maus folgen?")]
    public bool followMouse = true;
    
    [Tooltip("Offset von der Mausposition")]
    public Vector2 mouseOffset = Vector2.zero;
    
    [Tooltip("Smoothing für die Bewegung (0 = keine, höher = smoother)")]
    [Range(0f, 0.95f)]
    public float smoothing = 0f;
    
    private Canvas canvas;
    private RectTransform canvasRect;
    private bool isDragging = false;
    /// <summary>
    /// This is the gap between the element and the pointer, taken when a drag starts.
    /// </summary>
    private Vector2 dragOffset;
    
    void Awake()
    {
        canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            canvasRect = canvas.GetComponent<RectTransform>();
        }
        
        if (boundaryRect == null)
        {
            boundaryRect = transform.parent as RectTransform;
        }
        
        if (constrainedRect == null)
        {
            constrainedRect = GetComponent<RectTransform>();
        }
    }
    
    void Update()
    {
        if (followMouse && !isDragging)
        {
            FollowMouseCursor();
        }
    }
    
    void LateUpdate()
    {
        ConstrainToBoundary();
    }
    
    private void FollowMouseCursor()
    {
        if (canvas == null || constrainedRect == null)
            return;
        
        Vector2 mousePos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            constrainedRect.parent as RectTransform,
            Input.mousePosition,
            canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera,
            out mousePos
        );
        
        mousePos += mouseOffset;
        
        if (smoothing > 0)
        {
            // Each frame covers (1 - smoothing) of the remaining distance. For example, 0.8 closes
            // 20% per frame, so the speed depends on frame rate. The 0.95 range cap keeps the
            // factor at 0.05 or more, so the element always keeps moving.
            constrainedRect.localPosition = Vector2.Lerp(
                constrainedRect.localPosition, 
                mousePos, 
                1f - smoothing
            );
        }
        else
        {
            constrainedRect.localPosition = mousePos;
        }
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        
        Vector2 mousePos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            constrainedRect.parent as RectTransform,
            eventData.position,
            canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera,
            out mousePos
        );
        
        // Storing this gap keeps the element from jumping onto the pointer. For example, an
        // element at (100, 50) grabbed at (90, 40) keeps an offset of (10, 10) for the whole drag.
        dragOffset = constrainedRect.localPosition - new Vector3(mousePos.x, mousePos.y, 0);
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (canvas != null && constrainedRect != null)
        {
            Vector2 mousePos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                constrainedRect.parent as RectTransform,
                eventData.position,
                canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera,
                out mousePos
            );
            
            constrainedRect.localPosition = mousePos + dragOffset;
            // Clamping here keeps the position inside the boundary within the same drag event.
            // LateUpdate clamps it again later in the frame.
            ConstrainToBoundary();
        }
    }
    
    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }
    
    private void ConstrainToBoundary()
    {
        if (boundaryRect == null || constrainedRect == null)
            return;
        
        Vector3[] boundaryCorners = new Vector3[4];
        // GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
        // bottom-right, so index 0 and index 2 give the extent.
        boundaryRect.GetWorldCorners(boundaryCorners);
        
        Vector3[] rectCorners = new Vector3[4];
        constrainedRect.GetWorldCorners(rectCorners);
        
        RectTransform parentRect = constrainedRect.parent as RectTransform;
        // The corners are converted into the parent's local space so that the corrections below
        // can be added straight to localPosition.
        Vector2 localBottomLeft = parentRect.InverseTransformPoint(boundaryCorners[0]);
        Vector2 localTopRight = parentRect.InverseTransformPoint(boundaryCorners[2]);
        
        Vector2 localRectBottomLeft = parentRect.InverseTransformPoint(rectCorners[0]);
        Vector2 localRectTopRight = parentRect.InverseTransformPoint(rectCorners[2]);
        
        Vector2 currentPos = constrainedRect.localPosition;
        
        // Because of the else-if, an element wider than the boundary is only aligned to the left
        // edge. For example, a boundary spanning x -100..100 and an element whose left edge is at
        // -120 moves the element by +20.
        if (localRectBottomLeft.x < localBottomLeft.x)
        {
            currentPos.x += (localBottomLeft.x - localRectBottomLeft.x);
        }
        else if (localRectTopRight.x > localTopRight.x)
        {
            currentPos.x += (localTopRight.x - localRectTopRight.x);
        }
        
        // The Y axis follows the same rule. When the element is taller than the boundary, the
        // bottom edge is the one that gets aligned.
        if (localRectBottomLeft.y < localBottomLeft.y)
        {
            currentPos.y += (localBottomLeft.y - localRectBottomLeft.y);
        }
        else if (localRectTopRight.y > localTopRight.y)
        {
            currentPos.y += (localTopRight.y - localRectTopRight.y);
        }
        
        constrainedRect.localPosition = currentPos;
    }
    
    public void SetFollowMouse(bool follow)
    {
        followMouse = follow;
    }
    
    public void ToggleFollowMouse()
    {
        followMouse = !followMouse;
    }
    
    public void ResetToCenter()
    {
        if (constrainedRect != null && boundaryRect != null)
        {
            // A zero anchoredPosition puts the pivot on its anchor reference point, which is not
            // always the centre of the boundary. The clamp that follows still keeps the element
            // inside.
            constrainedRect.anchoredPosition = Vector2.zero;
            ConstrainToBoundary();
        }
    }
}
