using UnityEngine;
using System.Collections;

namespace ValvoFen
{
    public class SpriteFadeOut : MonoBehaviour
    {
        public float duration = 2f; // Duration of the fade out effect
        private SpriteRenderer spriteRenderer;
        /// <summary>
        /// 125/255 ≈ 0.49, so each fade starts at about half opacity.
        /// </summary>
        private float initialAlpha = 125f / 255f; // Initial alpha value
        private float targetAlpha;
        private float fadeSpeed;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                Debug.LogError("SpriteRenderer component not found on the GameObject.");
            }
        }

        /// <summary>
        /// Every enable resets the alpha and restarts the fade.
        /// </summary>
        void OnEnable()
        {
            SetInitialAlpha();
            StartCoroutine(FadeOut());
        }

        // Sets the initial alpha value of the sprite
        void SetInitialAlpha()
        {
            if (spriteRenderer != null)
            {
                Color spriteColor = spriteRenderer.color;
                spriteColor.a = initialAlpha;
                spriteRenderer.color = spriteColor;
            }
        }

        // Coroutine to handle the fade out effect
        IEnumerator FadeOut()
        {
            float elapsedTime = 0f;
            Color spriteColor = spriteRenderer.color;

            // With a duration of 0 or less the loop is skipped and alpha jumps straight to the
            // target.
            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                // targetAlpha keeps its default 0, so this fades to fully transparent; Lerp clamps
                // the overshoot on the last frame.
                float newAlpha = Mathf.Lerp(initialAlpha, targetAlpha, elapsedTime / duration);
                spriteColor.a = newAlpha;
                spriteRenderer.color = spriteColor;
                yield return null;
            }

            // Ensure the final alpha is set to the target value
            spriteColor.a = targetAlpha;
            spriteRenderer.color = spriteColor;
        }
    }
}
