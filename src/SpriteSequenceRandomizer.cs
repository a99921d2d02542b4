using System.Collections;
using UnityEngine;

/// <summary>
/// Loops forever while enabled, showing one random child at a time for displayDuration seconds;
/// disabling hides all children.
/// </summary>
public class SpriteSequenceRandomizer : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float displayDuration = 0.3f;
    [SerializeField] private bool startOnEnable = true;
    
    private Transform[] childTransforms;
    private Coroutine randomizeCoroutine;
    private int currentActiveIndex = -1;

    private void Awake()
    {
        // Children are cached once here; later changes need RefreshChildCache.
        CacheChildTransforms();
    }

    private void OnEnable()
    {
        // OnEnable on the first activation runs after Awake, so the cache already exists here.
        if (startOnEnable && childTransforms != null && childTransforms.Length > 0)
        {
            StartRandomizing();
        }
    }

    private void OnDisable()
    {
        StopRandomizing();
    }

    private void OnValidate()
    {
        // Ensure displayDuration is never negative
        if (displayDuration < 0f)
        {
            displayDuration = 0f;
        }
    }

    /// <summary>
    /// Caches all child transforms for better performance
    /// </summary>
    private void CacheChildTransforms()
    {
        int childCount = transform.childCount;
        childTransforms = new Transform[childCount];
        
        for (int i = 0; i < childCount; i++)
        {
            childTransforms[i] = transform.GetChild(i);
        }
    }

    /// <summary>
    /// Starts the sprite randomization sequence
    /// </summary>
    public void StartRandomizing()
    {
        if (childTransforms == null || childTransforms.Length == 0)
        {
            CacheChildTransforms();
        }

        if (childTransforms.Length == 0)
        {
            Debug.LogWarning("SpriteSequenceRandomizer: No child objects found to randomize!", this);
            return;
        }

        // Stopping first keeps a second call from running two coroutines that toggle the same
        // children.
        StopRandomizing(); // Stop any existing coroutine first
        randomizeCoroutine = StartCoroutine(RandomizeSequence());
    }

    /// <summary>
    /// Stops the sprite randomization sequence
    /// </summary>
    public void StopRandomizing()
    {
        if (randomizeCoroutine != null)
        {
            StopCoroutine(randomizeCoroutine);
            randomizeCoroutine = null;
        }
        
        // Disable all children when stopping
        DisableAllChildren();
    }

    /// <summary>
    /// Coroutine that handles the randomization sequence
    /// </summary>
    private IEnumerator RandomizeSequence()
    {
        while (true)
        {
            // Disable current active sprite
            if (currentActiveIndex >= 0 && currentActiveIndex < childTransforms.Length)
            {
                if (childTransforms[currentActiveIndex] != null)
                {
                    childTransforms[currentActiveIndex].gameObject.SetActive(false);
                }
            }

            // Select and enable random sprite
            int randomIndex = GetRandomIndex();
            if (randomIndex >= 0 && randomIndex < childTransforms.Length)
            {
                if (childTransforms[randomIndex] != null)
                {
                    childTransforms[randomIndex].gameObject.SetActive(true);
                    currentActiveIndex = randomIndex;
                }
            }

            // Wait for the specified duration
            yield return new WaitForSeconds(displayDuration);
        }
    }

    /// <summary>
    /// Gets a random index, trying to avoid repeating the same sprite twice in a row
    /// </summary>
    private int GetRandomIndex()
    {
        // With one child, the same sprite is hidden and shown again on every step.
        if (childTransforms.Length == 1)
        {
            return 0;
        }

        int newIndex;
        int attempts = 0;
        
        // Try to get a different index than the current one
        do
        {
            newIndex = Random.Range(0, childTransforms.Length);
            attempts++;
        }
        while (newIndex == currentActiveIndex && attempts < 10);

        return newIndex;
    }

    /// <summary>
    /// Disables all child objects
    /// </summary>
    private void DisableAllChildren()
    {
        if (childTransforms == null) return;
        
        for (int i = 0; i < childTransforms.Length; i++)
        {
            if (childTransforms[i] != null)
            {
                childTransforms[i].gameObject.SetActive(false);
            }
        }
        
        currentActiveIndex = -1;
    }

    /// <summary>
    /// Manually set how long each sprite should be displayed
    /// </summary>
    public void SetDisplayDuration(float duration)
    {
        displayDuration = Mathf.Max(0f, duration);
    }

    /// <summary>
    /// Refresh the child transform cache (call this if you add/remove children at runtime)
    /// </summary>
    public void RefreshChildCache()
    {
        // Taken before StopRandomizing clears the handle, which would otherwise always read false.
        bool wasRandomizing = randomizeCoroutine != null;
        StopRandomizing();
        CacheChildTransforms();
        
        // StartCoroutine fails on an inactive object, so restart only while it is active in the
        // hierarchy.
        if (wasRandomizing && gameObject.activeInHierarchy)
        {
            StartRandomizing();
        }
    }
}
