/*
 * Cycles through this object's direct children, showing one randomly chosen child at a time. A
 * coroutine started in OnEnable and stopped in OnDisable picks a child at once and then again
 * after every interval.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Utility/Cinema Sprite Changer")]
public class CinemaSpriteChanger : MonoBehaviour
{
    [Tooltip("Time interval in seconds between random activations. Must be > 0.")]
    [Min(0.01f)]
    public float activationInterval = 1f;

    private Coroutine activatorCoroutine;

    private void Awake()
    {
        // [Min] only guards Inspector edits, so a value set from code is caught here. Turning the
        // component off in Awake keeps OnEnable from starting the loop.
        if (activationInterval <= 0f)
        {
            Debug.LogWarning("[CinemaSpriteChanger] activationInterval must be > 0. Disabling component.", this);
            enabled = false;
        }
    }

    private void OnEnable()
    {
        activatorCoroutine = StartCoroutine(ActivateLoop());
    }

    private void OnDisable()
    {
        if (activatorCoroutine != null)
        {
            StopCoroutine(activatorCoroutine);
            activatorCoroutine = null;
        }
    }

    private IEnumerator ActivateLoop()
    {
        while (true)
        {
            ActivateRandomChild();
            // The interval is read again on each pass, so a change made through
            // SetActivationInterval applies from the next wait.
            yield return new WaitForSeconds(activationInterval);
        }
    }

    public void ActivateRandomChild()
    {
        int childCount = transform.childCount;
        if (childCount == 0)
            return;

        // The integer Range excludes its upper bound, so 3 children give 0, 1 or 2. The same child
        // can be picked twice in a row.
        int randomIndex = Random.Range(0, childCount);

        for (int i = 0; i < childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == randomIndex);
        }
    }

    public void SetActivationInterval(float newInterval)
    {
        if (newInterval <= 0f)
        {
            Debug.LogWarning($"[{nameof(CinemaSpriteChanger)}] newInterval must be > 0. Keeping previous value ({activationInterval}s).", this);
            return;
        }
        activationInterval = newInterval;
    }
}
