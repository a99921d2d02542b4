using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Hides the character, fades in a black copy of its sprite over one second, then shows the
/// character and fades the copy out over three seconds. The Blink and Expressions children stay
/// hidden until the copy is fully black.
/// </summary>
public class CharacterIntroFade : MonoBehaviour
{
    private SpriteRenderer spriteRenderer; // SpriteRenderer of the main character
    private Transform blinkChild; // Cached "Blink" child Transform
    private Transform expressionsChild; // Cached "Expressions" child Transform
    private GameObject shadowSprite; // Shadow sprite GameObject
    private SpriteRenderer shadowRenderer; // SpriteRenderer for the shadow sprite
    private Coroutine activeCoroutine; // To track and stop existing coroutines

    void Awake()
    {
        // Cache the main SpriteRenderer
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            Debug.LogError("No SpriteRenderer found on this GameObject.");
            return;
        }
    }

    void Start()
    {
        // On first activation OnEnable has already started the sequence, so this call restarts it.
        // StartIntroSequence stops the earlier run first.
        if (gameObject.activeInHierarchy && spriteRenderer != null)
            StartIntroSequence();
    }

    void CacheChildReferences()
    {
        // Cache child references once
        if (blinkChild == null)
            blinkChild = this.transform.Find("Blink");
        if (expressionsChild == null)
            expressionsChild = this.transform.Find("Expressions");
    }

    void OnEnable()
    {
        // A null renderer means Awake found none, and IntroSequence would fail on its first line.
        if (spriteRenderer != null)
            StartIntroSequence();
    }

    void StartIntroSequence()
    {
        CacheChildReferences();

        // Stop existing coroutine if running
        if (activeCoroutine != null)
            StopCoroutine(activeCoroutine);

        // Stopping first keeps two runs from driving the same colours at once.
        activeCoroutine = StartCoroutine(IntroSequence());
    }

    void OnDisable()
    {
        // Stop the coroutine if the object is disabled
        if (activeCoroutine != null)
        {
            StopCoroutine(activeCoroutine);
            // Clearing the handle means a later start never stops a finished coroutine.
            activeCoroutine = null;
        }
    }

    IEnumerator IntroSequence()
    {
        // Ensure the main sprite starts as fully transparent
        Color mainColor = spriteRenderer.color;
        // The colour is kept in a local so that restoring alpha 1 later reuses the sprite's
        // original RGB.
        mainColor.a = 0f;
        spriteRenderer.color = mainColor;

        // Wait one frame to ensure all states are reset
        yield return null;

        // Disable Blink and Expressions children at the start
        if (blinkChild != null)
            blinkChild.gameObject.SetActive(false);

        if (expressionsChild != null)
            expressionsChild.gameObject.SetActive(false);

        // Create and duplicate the shadow sprite
        if (shadowSprite == null)
        {
            shadowSprite = new GameObject("ShadowSprite");
            shadowSprite.transform.SetParent(transform);
            shadowSprite.transform.localPosition = Vector3.zero;
            shadowSprite.transform.localRotation = Quaternion.identity;
            shadowSprite.transform.localScale = Vector3.one;
            shadowRenderer = shadowSprite.AddComponent<SpriteRenderer>();
        }
        else
        {
            // Ensure the shadow sprite starts as a newly activated GameObject
            shadowSprite.SetActive(true);
        }

        // Copy the main sprite and set shadow properties
        shadowRenderer.sprite = spriteRenderer.sprite;
        shadowRenderer.material = spriteRenderer.material;
        shadowRenderer.sortingLayerName = spriteRenderer.sortingLayerName;

        // Offset the shadow's sorting order by a random amount
        int randomDepth = Random.Range(8, 16);
        shadowRenderer.sortingOrder = spriteRenderer.sortingOrder + randomDepth;
        shadowRenderer.color = new Color(0, 0, 0, 0); // Start fully transparent

        // Ensure the shadow sprite is treated as newly activated every time
        shadowSprite.SetActive(false);
        shadowSprite.SetActive(true);

        // Fade in shadow over one second
        float elapsed = 0f;
        while (elapsed < 1f)
        {
            elapsed += Time.deltaTime;
            Color shadowColor = shadowRenderer.color;
            // At 0.25 s the alpha is 0.25. Clamp01 absorbs the last frame's overshoot past one
            // second.
            shadowColor.a = Mathf.Clamp01(elapsed / 1f);
            shadowRenderer.color = shadowColor;
            yield return null;
        }

        // Shadow fully opaque
        shadowRenderer.color = new Color(0, 0, 0, 1);

        // Reactivate Blink and Expressions children intentionally
        if (blinkChild != null)
            blinkChild.gameObject.SetActive(true);

        if (expressionsChild != null)
            expressionsChild.gameObject.SetActive(true);

        // Show the main sprite at full opacity
        mainColor.a = 1f;
        // The character turns fully opaque in one step while the black copy still covers it.
        spriteRenderer.color = mainColor;

        // Fade shadow gradually over three seconds
        elapsed = 0f;
        while (elapsed < 3f)
        {
            elapsed += Time.deltaTime;
            Color shadowColor = shadowRenderer.color;
            // At 1.5 s the alpha is 1 - 0.5 = 0.5.
            shadowColor.a = Mathf.Clamp01(1f - (elapsed / 3f));
            shadowRenderer.color = shadowColor;
            yield return null;
        }

        // Ensure shadow is fully transparent at the end
        shadowRenderer.color = new Color(0, 0, 0, 0);

        // Mark the shadow as inactive
        shadowSprite.SetActive(false);

        // Clear active coroutine marker
        activeCoroutine = null;
    }

    void OnDestroy()
    {
        // Cleanup shadow sprite on destruction
        if (shadowSprite != null)
            Destroy(shadowSprite);
    }
}
