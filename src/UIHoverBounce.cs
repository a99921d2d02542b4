using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Adds a hover bounce effect to a UI element (RectTransform).
/// Plays a spring-damped overshoot animation on mouse enter/exit. Runs in unscaled
/// time so the effect stays visible even when Time.timeScale is 0 on a paused menu.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class UIHoverBounce : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public enum BounceType
    {
        Scale,
        Vertical,
        Horizontal
    }

    [Header("Bounce Settings")]
    [SerializeField] private BounceType bounceType = BounceType.Scale;

    [Tooltip("Scale: multiplier (1.08 = 8% bigger). Position: offset in pixels.")]
    [SerializeField] private float bounceAmount = 1.08f;

    [Tooltip("How fast the bounce animation plays (higher = snappier)")]
    [SerializeField] private float speed = 12f;

    [Tooltip("Bounciness of the animation (0 = no overshoot, 1 = very bouncy)")]
    [Range(0f, 1f)]
    [SerializeField] private float bounciness = 0.3f;

    private RectTransform rectTransform;
    private Vector3 originalScale;
    private Vector2 originalPosition;

    // value = 1 (rest) → bounceAmount (hovered) for scale, 0 (rest) → bounceAmount (hovered) for positions
    private float targetValue;
    private float currentValue;
    private float velocity;
    private bool isAnimating;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        originalScale = rectTransform.localScale;
        originalPosition = rectTransform.anchoredPosition;

        currentValue = GetRestValue();
        targetValue = currentValue;
    }

    private void OnEnable()
    {
        // Re-enabling starts at rest, so a bounce cut off mid-flight does not resume.
        currentValue = GetRestValue();
        targetValue = currentValue;
        velocity = 0f;
        isAnimating = false;
        ApplyValue(currentValue);
    }

    private void OnDisable()
    {
        // OnDisable can run before Awake has assigned rectTransform, so it is checked first.
        if (rectTransform != null)
        {
            rectTransform.localScale = originalScale;
            rectTransform.anchoredPosition = originalPosition;
        }

        velocity = 0f;
        isAnimating = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        targetValue = bounceAmount;
        isAnimating = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        targetValue = GetRestValue();
        isAnimating = true;
    }

    private void Update()
    {
        if (!isAnimating)
        {
            return;
        }

        // Bounciness 0 keeps 50% of velocity per 60 Hz frame and 1 keeps 90%, so higher
        // bounciness damps less; the default 0.3 keeps 62%.
        float damping = 0.5f + (bounciness * 0.4f);
        float springForce = (targetValue - currentValue) * speed;
        // Speed acts as spring stiffness: each frame pulls harder the further the value is from
        // the target.
        velocity += springForce * Time.unscaledDeltaTime;
        // Scaling the exponent by unscaledDeltaTime * 60 makes damping per second the same at any
        // frame rate; at 30 fps 0.62 is applied as 0.62^2 ≈ 0.38.
        velocity *= Mathf.Pow(damping, Time.unscaledDeltaTime * 60f);
        // Velocity is a step per 60 Hz frame, so it is scaled by the frame's length to move at the
        // same pace at any frame rate.
        currentValue += velocity * Time.unscaledDeltaTime * 60f;

        ApplyValue(currentValue);

        // The animation stops only when both position and velocity are near rest, so an overshoot
        // that passes the target at speed keeps playing.
        if (Mathf.Abs(targetValue - currentValue) < 0.001f
            && Mathf.Abs(velocity) < 0.001f)
        {
            // Snapping to the exact target stops float drift from leaving the element slightly off
            // its resting size or place.
            currentValue = targetValue;
            ApplyValue(currentValue);
            velocity = 0f;
            isAnimating = false;
        }
    }

    private float GetRestValue()
    {
        // Scale rests at 1 (multiplier), positions rest at 0 (offset)
        return bounceType == BounceType.Scale ? 1f : 0f;
    }

    private void ApplyValue(float value)
    {
        switch (bounceType)
        {
            case BounceType.Scale:
                rectTransform.localScale = originalScale * value;
                break;

            case BounceType.Vertical:
                rectTransform.anchoredPosition = originalPosition + new Vector2(0f, value);
                break;

            case BounceType.Horizontal:
                rectTransform.anchoredPosition = originalPosition + new Vector2(value, 0f);
                break;
        }
    }

    /// <summary>
    /// Call this if other code moves the element while bouncing — it rebases the animation
    /// onto the new resting transform instead of yanking back to the old one.
    /// </summary>
    public void RefreshOriginalTransform()
    {
        float offsetFromRest = currentValue - GetRestValue();

        if (bounceType == BounceType.Scale)
        {
            // In Scale mode currentValue is never zero unless bounceAmount is 0, and then this
            // division gives infinity or NaN.
            originalScale = rectTransform.localScale / currentValue;
        }
        else
        {
            // Subtracting the live offset keeps the bounce going around the new resting point
            // instead of jumping back.
            originalPosition = rectTransform.anchoredPosition - GetOffsetVector(offsetFromRest);
        }
    }

    private Vector2 GetOffsetVector(float value)
    {
        return bounceType == BounceType.Horizontal
            ? new Vector2(value, 0f)
            : new Vector2(0f, value);
    }

    /// <summary>
    /// Immediately snap back to the resting transform state (no animation).
    /// </summary>
    public void ResetImmediate()
    {
        currentValue = GetRestValue();
        targetValue = currentValue;
        velocity = 0f;
        isAnimating = false;
        ApplyValue(currentValue);
    }
}
