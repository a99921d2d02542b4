/*
 * Shows one reel symbol through a SpriteRenderer handed in by Initialize, which must run first or
 * the setters do nothing. The definition's sprite is remembered so SetBlur can swap in a blur
 * sprite and later restore it, and a highlight tints the renderer from Update until it is cleared.
 */
using UnityEngine;

namespace SlotMachineMinigame
{
    /// <summary>
    /// Individual symbol displayed on a slot reel
    /// </summary>
    public class SlotSymbol : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private SymbolDefinition currentSymbol;
        /// <summary>
        /// Sprite of the current definition, kept while a blur sprite is on screen.
        /// </summary>
        private Sprite originalSprite;

        private bool isBlurred = false;
        private bool isHighlighted = false;
        private Color highlightColor;
        private float pulseSpeed;
        private float highlightTimer;

        public SymbolDefinition CurrentSymbol => currentSymbol;

        public void Initialize(SpriteRenderer renderer)
        {
            spriteRenderer = renderer;
        }

        public void SetSymbol(SymbolDefinition symbol)
        {
            currentSymbol = symbol;
            if (symbol != null && spriteRenderer != null)
            {
                originalSprite = symbol.sprite;
                // While blurred, only the stored sprite changes; it appears once blur is turned
                // off.
                if (!isBlurred)
                {
                    spriteRenderer.sprite = originalSprite;
                }
            }
        }

        public void SetMaterial(Material mat)
        {
            if (spriteRenderer != null && mat != null)
            {
                spriteRenderer.material = mat;
            }
        }

        public void SetBlur(bool blur, Sprite blurSprite)
        {
            if (spriteRenderer == null) return;

            isBlurred = blur;

            // Blurring with a null sprite still sets the flag, so SetSymbol keeps the shown sprite
            // until blur is turned off.
            if (blur && blurSprite != null)
            {
                spriteRenderer.sprite = blurSprite;
            }
            else if (!blur && originalSprite != null)
            {
                spriteRenderer.sprite = originalSprite;
            }
        }

        public void SetHighlight(Color color, float pSpeed)
        {
            isHighlighted = true;
            highlightColor = color;
            pulseSpeed = pSpeed;
            highlightTimer = 0f;
        }

        public void ClearHighlight()
        {
            isHighlighted = false;
            if (spriteRenderer != null)
            {
                // Resets the tint to white, removing whatever partial highlight color Update last
                // applied.
                spriteRenderer.color = Color.white;
            }
        }

        private void Update()
        {
            if (isHighlighted && spriteRenderer != null)
            {
                highlightTimer += Time.deltaTime * pulseSpeed;
                float pulse = (Mathf.Sin(highlightTimer) + 1f) / 2f;
                // The lerp factor stays within 0..0.5, so the color swings from white to halfway
                // toward highlightColor; a speed of 5 gives a period near 1.26 s.
                spriteRenderer.color = Color.Lerp(Color.white, highlightColor, pulse * 0.5f);
            }
        }
    }
}
