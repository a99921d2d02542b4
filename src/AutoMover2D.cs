/*
 * Moves an object on its own sine wave per axis around the position captured in Awake, and adds a
 * short shake on top. Update rebuilds the whole position every frame from initialPosition, the two
 * sines and shakeOffset, and Z always stays at its captured value. shakeOffset is the state that
 * Update shares with the coroutines. ShakeCoroutine fills it with Perlin noise that fades by a
 * curve, and StopShakeCoroutine fades it to zero over 0.2 s. shakeCoroutine holds whichever of the
 * two is running, so the public methods can stop it before starting another.
 */
using UnityEngine;

public class AutoMover2D : MonoBehaviour
{
    [Header("X-Axis Movement")]
    [SerializeField] private float xStrength = 1f;
    [SerializeField] private float xSpeed = 1f;
    [SerializeField] private float xOffset = 0f;
    
    [Header("Y-Axis Movement")]
    [SerializeField] private float yStrength = 1f;
    [SerializeField] private float ySpeed = 1f;
    [SerializeField] private float yOffset = 0f;
    
    [Header("Animation Offset")]
    [SerializeField] private float animationOffset = 0f;
    
    [Header("Shake Settings")]
    [SerializeField] private float shakeStrengthX = 0.5f;
    [SerializeField] private float shakeStrengthY = 0.5f;
    [SerializeField] private float shakeDuration = 1f;
    [SerializeField] private float shakeSpeed = 30f;
    /// <summary>
    /// The default curve goes from 1 at time 0 to 0 at time 1, so the shake fades out over its
    /// duration.
    /// </summary>
    [SerializeField] private AnimationCurve shakeFalloffCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
    
    private Vector3 initialPosition;
    private Vector3 shakeOffset = Vector3.zero;
    private bool isShaking = false;
    private float shakeTimer = 0f;
    private float currentShakeDuration;
    private Coroutine shakeCoroutine;

    void Awake()
    {
        initialPosition = transform.position;
    }

    void Update()
    {
        // Giving several instances different offsets puts their motion out of step.
        float currentTime = Time.time + animationOffset;
        
        // xOffset is added after the sine, so it moves the centre of the swing and does not change
        // its phase. With strength 1, speed 1 and offset 0, x swings ±1 around the start with a
        // period of 2π, about 6.28 s.
        float xPosition = Mathf.Sin(currentTime * xSpeed) * xStrength + xOffset;
        float yPosition = Mathf.Sin(currentTime * ySpeed) * yStrength + yOffset;
        
        // Any other change made to this transform's X or Y is overwritten on the next Update.
        transform.position = new Vector3(
            initialPosition.x + xPosition + shakeOffset.x,
            initialPosition.y + yPosition + shakeOffset.y,
            initialPosition.z
        );
    }

    /// <summary>
    /// Startet den Shake-Effekt mit den Inspector-Einstellungen.
    /// </summary>
    [ContextMenu("Start Shake")]
    public void StartShake()
    {
        StartShake(shakeStrengthX, shakeStrengthY, shakeDuration, shakeSpeed);
    }

    /// <summary>
    /// Startet den Shake-Effekt mit custom Parametern.
    /// </summary>
    public void StartShake(float strengthX, float strengthY, float duration, float speed = 30f)
    {
        // Stoppe vorherigen Shake falls vorhanden
        if (shakeCoroutine != null)
        {
            // This stops either a running shake or a running stop-fade without clearing
            // shakeOffset. The new coroutine overwrites the offset on its first step.
            StopCoroutine(shakeCoroutine);
        }
        
        // StartCoroutine runs the body up to its first yield at once, so isShaking is already true
        // when this returns.
        shakeCoroutine = StartCoroutine(ShakeCoroutine(strengthX, strengthY, duration, speed));
    }

    /// <summary>
    /// Stoppt den Shake-Effekt sofort.
    /// </summary>
    [ContextMenu("Stop Shake")]
    public void StopShake()
    {
        if (shakeCoroutine != null)
        {
            StopCoroutine(shakeCoroutine);
            shakeCoroutine = null;
        }
        
        // When no shake is active, nothing is started and the offset stays where it is.
        if (isShaking)
        {
            shakeCoroutine = StartCoroutine(StopShakeCoroutine());
        }
    }

    private System.Collections.IEnumerator ShakeCoroutine(float strengthX, float strengthY, float duration, float speed)
    {
        isShaking = true;
        shakeTimer = 0f;
        currentShakeDuration = duration;

        // A duration of zero or less skips the loop, so the offset is cleared at once and nothing
        // divides by the duration.
        while (shakeTimer < duration)
        {
            shakeTimer += Time.deltaTime;
            
            // Berechne den aktuellen Falloff-Faktor (1.0 am Anfang, 0.0 am Ende)
            float normalizedTime = shakeTimer / duration;
            float falloff = shakeFalloffCurve.Evaluate(normalizedTime);
            
            // Berechne die Shake-Stärke basierend auf Falloff
            float currentStrengthX = strengthX * falloff;
            float currentStrengthY = strengthY * falloff;
            
            // Generiere Perlin-Noise-basierten Shake
            float noiseTime = Time.time * speed;
            // PerlinNoise gives about 0..1. Subtracting 0.5 and doubling gives about -1..1, which
            // is then scaled: for example, noise 0.75 gives 0.5 times the current strength. X
            // samples along a row and Y along a column, so the two axes move differently.
            float xShake = (Mathf.PerlinNoise(noiseTime, 0f) - 0.5f) * 2f * currentStrengthX;
            float yShake = (Mathf.PerlinNoise(0f, noiseTime) - 0.5f) * 2f * currentStrengthY;
            
            shakeOffset = new Vector3(xShake, yShake, 0f);
            
            yield return null;
        }
        
        // Shake beendet - Reset auf 0
        shakeOffset = Vector3.zero;
        isShaking = false;
        shakeCoroutine = null;
    }

    private System.Collections.IEnumerator StopShakeCoroutine()
    {
        Vector3 startOffset = shakeOffset;
        // The fade starts from whatever offset the shake had when it was stopped.
        float stopDuration = 0.2f; // Sanftes Ausblenden
        float stopTimer = 0f;

        while (stopTimer < stopDuration)
        {
            stopTimer += Time.deltaTime;
            float t = stopTimer / stopDuration;
            // On the last frame t can go past 1, and Vector3.Lerp clamps it.
            shakeOffset = Vector3.Lerp(startOffset, Vector3.zero, t);
            yield return null;
        }

        shakeOffset = Vector3.zero;
        isShaking = false;
        shakeCoroutine = null;
    }

    /// <summary>
    /// Reset der aktuellen Basis-Position (ohne Sine-Wave-Bewegung).
    /// </summary>
    [ContextMenu("Reset Initial Position")]
    public void ResetInitialPosition()
    {
        // This takes transform.position as it is now, which already includes this frame's sine and
        // shake displacement, so later motion centres on that point.
        initialPosition = transform.position;
    }

    // Setter-Methoden für Laufzeit-Anpassungen
    public void SetXMovement(float strength, float speed, float offset = 0f)
    {
        xStrength = strength;
        xSpeed = speed;
        xOffset = offset;
    }

    public void SetYMovement(float strength, float speed, float offset = 0f)
    {
        yStrength = strength;
        ySpeed = speed;
        yOffset = offset;
    }

    public void SetAnimationOffset(float offset)
    {
        animationOffset = offset;
    }

    public void SetShakeParameters(float strengthX, float strengthY, float duration, float speed = 30f)
    {
        shakeStrengthX = strengthX;
        shakeStrengthY = strengthY;
        shakeDuration = duration;
        shakeSpeed = speed;
    }

    // Getter für Debug und andere Klassen
    public bool IsShaking => isShaking;
    
    /// <summary>
    /// Runs from 0 to about 1 while ShakeCoroutine runs, for example 0.5 at timer 0.5 of 1 s.
    /// During a stop-fade isShaking is still true but shakeTimer no longer advances, so the value
    /// stays where the shake was cut off.
    /// </summary>
    public float ShakeProgress
    {
        get
        {
            if (!isShaking) return 0f;
            return shakeTimer / currentShakeDuration;
        }
    }
}
