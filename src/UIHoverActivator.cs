using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// When hovering over a UI element, activates one GameObject
/// and deactivates another; otherwise does the opposite.
/// Optionally can be disabled when a specific GameObject is active.
/// Uses mouse movement detection for efficiency.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class UIHoverActivator : MonoBehaviour
{
    [Header("UI Settings")]
    [Tooltip("The UI Image (or any Graphic) you want to hover over.")]
    [SerializeField] private Graphic uiTargetGraphic;

    [Tooltip("GraphicRaycaster for this Canvas (auto-assigned if null).")]
    [SerializeField] private GraphicRaycaster graphicRaycaster;

    [Tooltip("EventSystem in your scene (auto-assigned if null).")]
    [SerializeField] private EventSystem eventSystem;

    [Header("Activation Settings")]
    [Tooltip("Activate this when hovering.")]
    [SerializeField] private GameObject targetGO;
    
    [Tooltip("Activate this when not hovering.")]
    [SerializeField] private GameObject oppositeTargetGO;

    [Header("Conditional Disable (Optional)")]
    [Tooltip("Enable this feature to disable hover logic when a specific GameObject is active.")]
    [SerializeField] private bool enableConditionalDisable = false;
    
    [Tooltip("When this GameObject is enabled, the hover logic will not run.")]
    [SerializeField] private GameObject disablerGameObject;
    
    // Cached values
    private PointerEventData cachedPointerEventData;
    private readonly List<RaycastResult> raycastResults = new List<RaycastResult>();
    
    // State tracking
    private bool isCurrentlyHovering = false;
    private Vector3 lastMousePosition;
    /// <summary>
    /// Measured in screen pixels; a value of 0 makes every Update run a raycast.
    /// </summary>
    private float mouseMovementThreshold = 1f; // Minimum distance to trigger raycast check

    void Awake()
    {
        if (graphicRaycaster == null)
            graphicRaycaster = GetComponent<GraphicRaycaster>();
        if (eventSystem == null)
            eventSystem = EventSystem.current;
            
        if (uiTargetGraphic == null)
            Debug.LogError("UIHoverActivator: uiTargetGraphic is not assigned!", this);
        if (targetGO == null && oppositeTargetGO == null)
            Debug.LogWarning("UIHoverActivator: neither targetGO nor oppositeTargetGO assigned.", this);
        if (enableConditionalDisable && disablerGameObject == null)
            Debug.LogWarning("UIHoverActivator: enableConditionalDisable is true but disablerGameObject is not assigned!", this);
            
        // Cache PointerEventData to avoid recreation
        if (eventSystem != null)
            cachedPointerEventData = new PointerEventData(eventSystem);
            
        lastMousePosition = Input.mousePosition;
    }

    void Update()
    {
        // Check if hover logic should be disabled
        if (ShouldDisableHoverLogic()) 
            return;

        Vector3 currentMousePosition = Input.mousePosition;
        
        // Only check for hover if mouse has moved enough
        if (Vector3.Distance(currentMousePosition, lastMousePosition) < mouseMovementThreshold) 
            return;

        lastMousePosition = currentMousePosition;
        CheckHover();
    }
    
    bool ShouldDisableHoverLogic()
    {
        if (!enableConditionalDisable) 
            return false;
        if (disablerGameObject == null) 
            return false;
            
        return disablerGameObject.activeInHierarchy;
    }

    void CheckHover()
    {
        // Bail out if missing references
        if (cachedPointerEventData == null || eventSystem == null || graphicRaycaster == null)
            return;

        // Reuse cached PointerEventData - update position only
        cachedPointerEventData.position = Input.mousePosition;

        // Reuse cached list to avoid allocation
        raycastResults.Clear();
        // Only graphics on this Canvas's raycaster are hit; any raycast-target graphic hit counts,
        // even behind others.
        graphicRaycaster.Raycast(cachedPointerEventData, raycastResults);

        // Check if target graphic is in the results
        bool hovering = false;
        for (int i = 0; i < raycastResults.Count; i++)
        {
            // Needs an exact object match, so hitting a child graphic of the target does not count
            // as hovering.
            if (raycastResults[i].gameObject == uiTargetGraphic.gameObject)
            {
                hovering = true;
                break;
            }
        }

        // Only update states if hover state changed
        if (hovering != isCurrentlyHovering)
        {
            isCurrentlyHovering = hovering;
            UpdateGameObjectStates(hovering);
        }
    }
    
    void UpdateGameObjectStates(bool isHovering)
    {
        // The activeSelf checks avoid redundant SetActive calls that would fire enable or disable
        // callbacks.
        if (isHovering)
        {
            // When hovering: activate target, deactivate opposite target
            if (targetGO != null && !targetGO.activeSelf)
                targetGO.SetActive(true);
            
            if (oppositeTargetGO != null && oppositeTargetGO.activeSelf)
                oppositeTargetGO.SetActive(false);
        }
        else
        {
            // When not hovering: deactivate target, activate opposite target
            if (targetGO != null && targetGO.activeSelf)
                targetGO.SetActive(false);
            
            if (oppositeTargetGO != null && !oppositeTargetGO.activeSelf)
                oppositeTargetGO.SetActive(true);
        }
    }
    
    // Optional: Public method to manually trigger hover check (useful for UI events)
    public void ForceHoverCheck()
    {
        CheckHover();
    }
    
    // Optional: Public method to get current hover state
    public bool IsCurrentlyHovering()
    {
        return isCurrentlyHovering;
    }
    
    // Optional: Allow runtime configuration of mouse threshold
    public void SetMouseMovementThreshold(float threshold)
    {
        mouseMovementThreshold = Mathf.Max(0f, threshold);
    }
    
    // Optional: Public method to enable/disable the feature at runtime
    public void SetConditionalDisableEnabled(bool enabled)
    {
        enableConditionalDisable = enabled;
    }
    
    // Optional: Public method to change the disabler object at runtime
    public void SetDisablerGameObject(GameObject go)
    {
        disablerGameObject = go;
    }
}
