using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls an Image's fill amount over a specified duration, cycling continuously.
/// When progress reaches 100%, it resets and continues filling in a loop.
/// </summary>
public class UIFillController : MonoBehaviour
{
    public float fillDuration = 60f;

    [Header("Fill Settings")]
    public Image uiImage;

    private float elapsedTime = 0f;
    private bool isValidated = false;

    /// <summary>
    /// Initialize component and start the fill cycle.
    /// </summary>
    private void Awake()
    {
        ValidateSetup();
        elapsedTime = 0f;
    }

    /// <summary>
    /// Reset and start the fill cycle when component is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (!isValidated)
        {
            ValidateSetup();
        }
        elapsedTime = 0f;
    }

    /// <summary>
    /// Update fill amount each frame based on elapsed time.
    /// When elapsed time reaches fillDuration, reset to cycle again.
    /// </summary>
    private void Update()
    {
        // A zero duration would divide by zero below. OnValidate turns negative durations into
        // zero.
        if (!isValidated || fillDuration <= 0f)
        {
            return;
        }

        // Advance elapsed time
        elapsedTime += Time.deltaTime;

        // Check if we've completed a cycle and need to reset
        if (elapsedTime >= fillDuration)
        {
            // The modulo keeps the overshoot. With a 60 s duration, 60.5 s wraps to 0.5 s rather
            // than 0.
            elapsedTime = elapsedTime % fillDuration; // Wrap around for continuous cycling
        }

        // Calculate normalized fill amount (0 to 1)
        float normalizedFill = Mathf.Clamp01(elapsedTime / fillDuration);

        // Update the image fill amount
        uiImage.fillAmount = normalizedFill;
    }

    /// <summary>
    /// Validate that the UI Image component is properly configured.
    /// </summary>
    private void ValidateSetup()
    {
        // Auto-detect Image component if not assigned
        if (uiImage == null)
        {
            uiImage = GetComponent<Image>();
        }

        // Error if no Image component found
        if (uiImage == null)
        {
            Debug.LogError(
                $"UIFillController on '{gameObject.name}': No Image component found. " +
                "Please assign an Image component.",
                this);
            isValidated = false;
            return;
        }

        // Warn if image type is not set to Filled
        if (uiImage.type != Image.Type.Filled)
        {
            // This is only a warning, and setup still counts as valid.
            Debug.LogWarning(
                $"UIFillController on '{gameObject.name}': Image type is not set to 'Filled'. " +
                "Fill amount may not work as expected.",
                this);
        }

        isValidated = true;
    }

    /// <summary>
    /// Reset the fill cycle manually (useful for external control).
    /// </summary>
    public void ResetProgress()
    {
        elapsedTime = 0f;
        if (isValidated)
        {
            uiImage.fillAmount = 0f;
        }
    }

    /// <summary>
    /// Manually set progress value (0-1) for external control.
    /// </summary>
    public void SetProgress(float normalizedProgress)
    {
        normalizedProgress = Mathf.Clamp01(normalizedProgress);
        // A progress of 0.25 with a 60 s duration gives an elapsed time of 15 s.
        elapsedTime = normalizedProgress * fillDuration;

        if (isValidated)
        {
            uiImage.fillAmount = normalizedProgress;
        }
    }

    /// <summary>
    /// Get current fill progress as normalized value (0-1).
    /// </summary>
    public float GetProgress()
    {
        return fillDuration > 0f ? Mathf.Clamp01(elapsedTime / fillDuration) : 0f;
    }

    /// <summary>
    /// Pause the fill animation.
    /// </summary>
    public void SetPaused(bool paused)
    {
        // Re-enabling runs OnEnable, which resets elapsedTime, so the progress is kept across it.
        float kept = elapsedTime;
        enabled = !paused;
        elapsedTime = kept;
    }

    /// <summary>
    /// Check if a full cycle has completed.
    /// </summary>
    public bool IsComplete()
    {
        // Update wraps elapsedTime below fillDuration, so this is true only after SetProgress(1)
        // until the next frame, or while fillDuration is 0.
        return elapsedTime >= fillDuration;
    }

    /// <summary>
    /// Editor validation.
    /// </summary>
    private void OnValidate()
    {
        if (fillDuration < 0f)
        {
            fillDuration = 0f;
        }

        if (Application.isPlaying)
        {
            // Update stays idle until the next OnEnable runs ValidateSetup again.
            isValidated = false; // Re-validate at runtime
        }
    }
}
