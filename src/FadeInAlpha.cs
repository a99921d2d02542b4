/*
 * Fades a sprite in by raising its material's _Alpha from 0 to 1 over fadeDuration seconds,
 * starting again from 0 each time the component is enabled.
 */
using UnityEngine;

public class FadeInAlpha : MonoBehaviour
{
    private float fadeDuration = 1f;
    private Material material;
    private float currentAlpha = 0f;
    private bool isFading = false;

    void Awake()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        material = spriteRenderer.material;
    }

    void OnDestroy()
    {
        // The renderer's own material instance goes with it.
        Destroy(material);
    }

    void OnEnable()
    {
        material.SetFloat("_Alpha", 0f);
        currentAlpha = 0f;
        isFading = true;
    }

    void Update()
    {
        if (isFading)
        {
            // Each frame adds its share of fadeDuration; at 1 s and 0.02 s frames, about 50 frames
            // reach 1.
            currentAlpha += Time.deltaTime / fadeDuration;
            if (currentAlpha >= 1f)
            {
                currentAlpha = 1f;
                isFading = false;
            }
            material.SetFloat("_Alpha", currentAlpha);
        }
    }
}
