/*
 * Jitters an object's local position around the base captured in Start while isShaking is set.
 * Each frame the offset comes either from smooth Perlin noise or from a fresh random point in a
 * circle, and both are scaled by shakeIntensity. StopShake puts the object back on the base. The
 * setters change intensity or speed while a shake runs.
 */
using UnityEngine;

public class CarInteriorShake : MonoBehaviour
{
    [Header("Shake Settings")]
    [SerializeField] private float shakeIntensity = 0.1f;
    [SerializeField] private float shakeSpeed = 10f;
    [SerializeField] private bool shakeOnStart = false;
    
    [Header("Shake Pattern")]
    [SerializeField] private bool usePerlinNoise = true;
    [SerializeField] private float perlinScale = 1f;

    private Vector3 originalPosition;
    private bool isShaking = false;
    private float shakeTime = 0f;

    private void Start()
    {
        originalPosition = transform.localPosition;
        
        if (shakeOnStart)
        {
            StartShake();
        }
    }

    private void Update()
    {
        if (isShaking)
        {
            // Speed scales how fast the noise is stepped through. Because StartShake resets
            // shakeTime, each shake starts from the same place in the noise.
            shakeTime += Time.deltaTime * shakeSpeed;
            
            Vector3 shakeOffset;
            
            if (usePerlinNoise)
            {
                // PerlinNoise gives about 0..1, and re-centring and doubling gives an offset
                // within about ±shakeIntensity. X and Y sample different lines of the noise, so
                // the two axes move differently.
                float x = (Mathf.PerlinNoise(shakeTime * perlinScale, 0f) - 0.5f) * 2f * shakeIntensity;
                float y = (Mathf.PerlinNoise(0f, shakeTime * perlinScale) - 0.5f) * 2f * shakeIntensity;
                shakeOffset = new Vector3(x, y, 0f);
            }
            else
            {
                // This mode ignores shakeSpeed and perlinScale and jumps to a new point within
                // radius shakeIntensity every frame.
                shakeOffset = Random.insideUnitCircle * shakeIntensity;
            }
            
            // The offset is applied to the base and not added to the last position, so the shake
            // never drifts.
            transform.localPosition = originalPosition + shakeOffset;
        }
    }

    public void StartShake()
    {
        isShaking = true;
        shakeTime = 0f;
    }

    public void StopShake()
    {
        isShaking = false;
        transform.localPosition = originalPosition;
    }

    public void SetShakeIntensity(float intensity)
    {
        shakeIntensity = intensity;
    }

    public void SetShakeSpeed(float speed)
    {
        shakeSpeed = speed;
    }

    public void SetShakeFromSpeed(float currentSpeed, float maxSpeed, float maxIntensity = 0.2f)
    {
        // For example, speed 50 with a maximum of 100 and maxIntensity 0.2 gives 0.1. Any speed at
        // or above the maximum gives the full 0.2.
        float normalizedSpeed = Mathf.Clamp01(currentSpeed / maxSpeed);
        shakeIntensity = normalizedSpeed * maxIntensity;
    }

    private void OnDisable()
    {
        // Disabling mid-shake always returns to the captured base, even when it is the origin.
        if (isShaking)
        {
            transform.localPosition = originalPosition;
        }
    }
}
