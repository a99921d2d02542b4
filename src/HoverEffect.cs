using UnityEngine;

/// <summary>
/// Fades this sprite's alpha to hoverAlpha while the mouse is over its Collider2D, and back to the
/// colour captured at Start on exit.
/// </summary>
public class HoverEffect : MonoBehaviour
{
    [Header("Hover Settings")]
    [Tooltip("Reference to the GameObject that needs to be active for the effect to work")]
    public GameObject requiredActiveObject;
    
    [Header("Color Settings")]
    [Tooltip("Fade duration in seconds")]
    [Range(0.1f, 2f)]
    public float fadeDuration = 0.3f;
    
    [Tooltip("Target alpha when hovering (original alpha will be preserved)")]
    [Range(0f, 1f)]
    public float hoverAlpha = 1f;
    
    // Component references
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// OnMouseEnter/OnMouseExit only fire with a Collider2D and a camera, hence the checks that
    /// disable the component otherwise.
    /// </summary>
    private Collider2D collider2D;
    private Camera mainCamera;
    
    // State tracking
    private Color originalColor;
    private Color targetColor;
    private bool isMouseOver = false;
    private Coroutine fadeCoroutine;
    private bool isInitialized = false;
    
    void Start()
    {
        InitializeComponents();
    }
    
    void InitializeComponents()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        collider2D = GetComponent<Collider2D>();
        mainCamera = Camera.main;
        
        // Validate components
        if (spriteRenderer == null)
        {
            Debug.LogError($"HoverEffect on '{gameObject.name}': No SpriteRenderer found!", this);
            enabled = false;
            return;
        }
        
        if (collider2D == null)
        {
            Debug.LogError($"HoverEffect on '{gameObject.name}': No Collider2D found!", this);
            enabled = false;
            return;
        }
        
        if (mainCamera == null)
        {
            Debug.LogError($"HoverEffect on '{gameObject.name}': No main camera found!", this);
            enabled = false;
            return;
        }
        
        // Store original color and calculate target color with the hover alpha
        originalColor = spriteRenderer.color;
        targetColor = new Color(originalColor.r, originalColor.g, originalColor.b, hoverAlpha);
        
        isInitialized = true;
    }
    
    void OnMouseEnter()
    {
        if (!isInitialized || !IsEffectAllowed())
            return;
            
        SetHoverState(true);
    }
    
    void OnMouseExit()
    {
        // The exit always fades back; the required object only gates new highlights.
        if (!isInitialized)
            return;
            
        SetHoverState(false);
    }
    
    bool IsEffectAllowed()
    {
        // If no required object is set, always allow the effect
        if (requiredActiveObject == null)
            return true;
            
        // Check if the required object is active
        return requiredActiveObject.activeInHierarchy;
    }
    
    void SetHoverState(bool hovering)
    {
        // Repeated calls with the same state do not restart the fade.
        if (isMouseOver == hovering)
            return; // Already in the desired state
            
        isMouseOver = hovering;
        
        // Stop any existing fade
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        
        // Start new fade to target state
        Color target = isMouseOver ? targetColor : originalColor;
        fadeCoroutine = StartCoroutine(FadeTo(target));
    }
    
    System.Collections.IEnumerator FadeTo(Color target)
    {
        if (!isInitialized)
            yield break;
            
        float time = 0f;
        // Starts from the current colour, so reversing mid-fade continues smoothly instead of
        // jumping.
        Color startColor = spriteRenderer.color;
        
        while (time < fadeDuration)
        {
            // Check if we're still valid
            if (spriteRenderer == null)
                yield break;
                
            time += Time.deltaTime;
            // Progress can exceed 1 on the last frame; Color.Lerp clamps it, and the exact target
            // is set after the loop.
            float progress = time / fadeDuration;
            
            // Smooth fade using Lerp
            spriteRenderer.color = Color.Lerp(startColor, target, progress);
            
            yield return null;
        }
        
        // Ensure final color is exact
        if (spriteRenderer != null)
        {
            spriteRenderer.color = target;
        }
        
        fadeCoroutine = null;
    }
    
    // Public methods for external control
    public void SetHover(bool hovering)
    {
        if (!isInitialized)
            return;
            
        SetHoverState(hovering);
    }
    
    public void ResetToOriginal()
    {
        if (!isInitialized)
            return;
            
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        
        isMouseOver = false;
        spriteRenderer.color = originalColor;
    }
    
    public void SetHoverAlpha(float alpha)
    {
        hoverAlpha = Mathf.Clamp01(alpha);
        
        // Before initialisation only the field changes; Start then builds the target colour from
        // it.
        if (isInitialized)
        {
            // Update target color with new alpha
            targetColor = new Color(originalColor.r, originalColor.g, originalColor.b, hoverAlpha);
        }
    }
    
    // Method to check current hover state
    public bool IsHovering()
    {
        return isMouseOver;
    }
    
    void OnValidate()
    {
        // Update target color in editor when values change
        if (isInitialized && spriteRenderer != null)
        {
            targetColor = new Color(originalColor.r, originalColor.g, originalColor.b, hoverAlpha);
        }
    }
    
    /// <summary>
    /// Stopping the fade can leave the sprite partway between colours, and isMouseOver is cleared
    /// regardless.
    /// </summary>
    void OnDisable()
    {
        // Clean up when disabled
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        isMouseOver = false;
    }
}
