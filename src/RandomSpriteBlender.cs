/*
 * While enabled, repeatedly fades every direct child that has a SpriteRenderer toward a new random
 * alpha over blendDuration, then waits a random delay between minDelay and maxDelay. The RGB
 * colour of each sprite is kept, and only alpha changes.
 */
using System.Collections;
using UnityEngine;

public class RandomSpriteBlender : MonoBehaviour
{
    public float blendDuration = 1f;
    public float minDelay = 0.5f;
    public float maxDelay = 2f;
    private Coroutine blendCoroutine;

    void OnEnable()
    {
        // The null check keeps a second enable from starting a second loop while one is stored.
        if (blendCoroutine == null)
        {
            blendCoroutine = StartCoroutine(BlendChildren());
        }
    }

    void OnDisable()
    {
        if (blendCoroutine != null)
        {
            StopCoroutine(blendCoroutine);
            blendCoroutine = null;
        }
    }

    IEnumerator BlendChildren()
    {
        while (true)
        {
            foreach (Transform child in transform)
            {
                SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    float randomAlpha = Random.Range(0f, 1f);
                    // The per-sprite fades are not tracked. If the delay is shorter than
                    // blendDuration, two fades on one sprite run together, each from its own start
                    // colour, and the one that writes last in a frame sets the colour.
                    StartCoroutine(BlendSprite(spriteRenderer, randomAlpha));
                }
            }

            float delay = Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(delay);
        }
    }

    IEnumerator BlendSprite(SpriteRenderer spriteRenderer, float targetAlpha)
    {
        Color originalColor = spriteRenderer.color;
        Color targetColor = new Color(originalColor.r, originalColor.g, originalColor.b, targetAlpha);
        float elapsed = 0f;

        // A blendDuration of zero or less skips the loop and sets the target colour straight away.
        while (elapsed < blendDuration)
        {
            elapsed += Time.deltaTime;
            spriteRenderer.color = Color.Lerp(originalColor, targetColor, elapsed / blendDuration);
            yield return null;
        }

        spriteRenderer.color = targetColor;
    }
}
