using UnityEngine;

/// <summary>
/// Swings the light back and forth between minAngle and maxAngle, picking a new random speed every
/// cycle.
/// </summary>
public class ConcertLightSwing : MonoBehaviour
{
    [Header("Rotation Settings")]
    [SerializeField] private float minAngle = -45f;
    [SerializeField] private float maxAngle = 45f;
    [SerializeField] private float swingSpeed = 1f;
    
    [Header("Easing")]
    [SerializeField] private bool useEasing = true;
    [SerializeField] private AnimationCurve easingCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    
    [Header("Randomization")]
    [SerializeField] private float speedVariation = 0.2f;
    [SerializeField] private bool randomizeStartPhase = true;
    
    private float currentPhase = 0f;
    private float currentSpeedMultiplier = 1f;
    
    void Start()
    {
        if (randomizeStartPhase)
        {
            currentPhase = Random.value;
        }
        
        RandomizeSpeed();
    }
    
    void Update()
    {
        // Advance the swing phase (0 to 1)
        currentPhase += Time.deltaTime * swingSpeed * currentSpeedMultiplier;
        
        // When we complete a full swing cycle, reset and randomize again
        if (currentPhase >= 1f)
        {
            // Subtracting 1 instead of resetting to zero keeps the overshoot, so frame-rate
            // hiccups do not cause a visible jump.
            currentPhase -= 1f;
            RandomizeSpeed();
        }
        
        // Convert the linear 0-1 phase to a back-and-forth 0-1-0 motion
        float normalizedPosition = PingPong01(currentPhase);
        
        // Apply easing if enabled
        float easedPosition = useEasing ? easingCurve.Evaluate(normalizedPosition) : normalizedPosition;
        
        // Map the eased position to our angle range
        float currentAngle = Mathf.Lerp(minAngle, maxAngle, easedPosition);
        
        // Apply the rotation
        transform.localRotation = Quaternion.Euler(0f, 0f, currentAngle);
    }
    
    // Converts a linear 0-1 value to a 0-1-0 triangle wave
    private float PingPong01(float t)
    {
        // t = 0 and t = 1 give 0 and t = 0.5 gives 1, so one phase cycle is a full out-and-back
        // swing.
        return 1f - Mathf.Abs((2f * t) - 1f);
    }
    
    // Randomize the speed for the next cycle
    private void RandomizeSpeed()
    {
        if (speedVariation > 0f)
        {
            // With variation 0.2 the multiplier falls between 0.8 and 1.2; a variation of 1 or
            // more can stop or reverse the phase.
            currentSpeedMultiplier = 1f + Random.Range(-speedVariation, speedVariation);
        }
    }
}
