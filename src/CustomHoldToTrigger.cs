using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// Shakes a UI element for a fixed two-second hold and then activates its first child; releasing
/// early cancels and restores the position.
/// </summary>
public class CustomHoldToTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private const float holdTime = 2f; // Total time to hold for triggering
    [SerializeField] private float maxShakeAmount = 10f; // Maximum shake distance in pixels for UI
    [SerializeField] private GameObject holdingIndicator; // Optional holding indicator

    private Coroutine holdCoroutine;
    private RectTransform rectTransform;
    private Vector3 initialPosition;
    private bool isHeld;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>(); // Get the RectTransform component
        // Stored once in Awake, so moving the element later makes every reset snap back to this
        // original spot.
        initialPosition = rectTransform.anchoredPosition; // Store the initial anchored position

        if (transform.childCount < 1)
        {
            Debug.LogError("This script requires at least one child GameObject.");
        }

        if (holdingIndicator != null)
        {
            holdingIndicator.SetActive(false); // Ensure the indicator is initially hidden
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A second pointer-down during a hold is ignored, so a new hold needs the first one to
        // finish or be released.
        if (holdCoroutine == null) // Ensure only one holding process runs at a time
        {
            isHeld = true;

            if (holdingIndicator != null)
            {
                holdingIndicator.SetActive(true); // Show indicator
            }

            holdCoroutine = StartCoroutine(HoldRoutine());
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isHeld = false;

        if (holdingIndicator != null)
        {
            holdingIndicator.SetActive(false); // Hide indicator
        }

        if (holdCoroutine != null)
        {
            StopCoroutine(holdCoroutine);
            ResetPosition();
            holdCoroutine = null;
        }
    }

    private IEnumerator HoldRoutine()
    {
        float elapsedTime = 0f;

        // Wait for hold duration
        while (elapsedTime < holdTime)
        {
            if (!isHeld)
            {
                ResetPosition(); // Reset if released before time is complete
                yield break;
            }

            // Apply shaking effect relative to the initial position
            elapsedTime += Time.deltaTime;
            // Shake radius grows linearly with hold progress, e.g. at 1s of 2s with max 10 it is 5
            // pixels.
            float shakeAmount = Mathf.Lerp(0, maxShakeAmount, elapsedTime / holdTime);
            rectTransform.anchoredPosition = initialPosition + (Vector3)Random.insideUnitCircle * shakeAmount;

            yield return null;
        }

        // Activate the first child
        if (transform.childCount > 0)
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }

        // Cleanup and reset
        if (holdingIndicator != null)
        {
            holdingIndicator.SetActive(false); // Ensure indicator is hidden
        }

        ResetPosition();
        // Cleared here so that the next OnPointerDown can start a new hold after a completed
        // trigger.
        holdCoroutine = null;
    }

    private void ResetPosition()
    {
        // Reset to the initial position
        rectTransform.anchoredPosition = initialPosition;
    }
}
