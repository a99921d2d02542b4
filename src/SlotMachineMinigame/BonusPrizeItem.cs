/*
 * Drives one clickable pick-box in a bonus prize game. It holds an assigned prize and shows a
 * hidden face until Reveal swaps in a sprite, text and glow colour chosen by the prize type.
 * Pointer events set a hover flag and report clicks through OnClicked only while the box is
 * hidden, and revealing is left to whoever calls Reveal. Each frame, Update reads those flags and
 * the punch timer to ease the scale and tint, play a one-shot punch, and pulse the glow. Reset
 * returns the box to its hidden state for reuse.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace SlotMachineMinigame
{
    public class BonusPrizeItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("=== VISUALS ===")]
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private SpriteRenderer glowRenderer;
        [SerializeField] private TMP_Text prizeText;

        [Header("=== SPRITES ===")]
        [Tooltip("Sprite shown before reveal (mystery box, present, etc.)")]
        [SerializeField] private Sprite hiddenSprite;
        [Tooltip("Sprite shown for credit prizes")]
        [SerializeField] private Sprite creditSprite;
        [Tooltip("Sprite shown for extra pick")]
        [SerializeField] private Sprite extraPickSprite;
        [Tooltip("Sprite shown for game over")]
        [SerializeField] private Sprite gameOverSprite;

        [Header("=== ANIMATION ===")]
        [SerializeField] private float hoverScale = 1.1f;
        [SerializeField] private float hoverSpeed = 10f;
        [SerializeField] private float revealPunchScale = 1.3f;
        [SerializeField] private float revealPunchDuration = 0.2f;

        [Header("=== COLORS ===")]
        [SerializeField] private Color normalColor = Color.white;
        [SerializeField] private Color hoverColor = new Color(1f, 1f, 0.8f);
        [SerializeField] private Color revealedColor = new Color(0.8f, 0.8f, 0.8f);
        [SerializeField] private Color creditColor = Color.green;
        [SerializeField] private Color extraPickColor = Color.cyan;
        [SerializeField] private Color gameOverColor = Color.red;

        /// <summary>
        /// Set by AssignPrize and read by Reveal; if it is still null when Reveal runs, the box is
        /// marked revealed and punches but keeps its hidden sprite and "?" text.
        /// </summary>
        private BonusPrizeData prize;
        private bool isRevealed;
        private bool isHovered;
        private Vector3 originalScale;
        /// <summary>
        /// Seconds left in the reveal punch; Update counts it down and ignores it at zero or below.
        /// </summary>
        private float revealTimer;

        /// <summary>
        /// Raised only for clicks on an unrevealed box, passing this item so one handler can serve
        /// many boxes.
        /// </summary>
        public event System.Action<BonusPrizeItem> OnClicked;

        public BonusPrizeData Prize => prize;
        public bool IsRevealed => isRevealed;

        private void Awake()
        {
            // Taken before any animation runs, so the hover, punch and Reset scales are all
            // relative to the scene or prefab scale.
            originalScale = transform.localScale;
            if (glowRenderer != null)
                glowRenderer.enabled = false;
        }

        /// <summary>
        /// Clears the flags and timer, snaps the scale back without animating, and restores the
        /// hidden face; the assigned prize is kept, so AssignPrize must be called again to change
        /// it.
        /// </summary>
        public void Reset()
        {
            isRevealed = false;
            isHovered = false;
            revealTimer = 0f;
            // The editor also calls Reset when the component is added, before Awake has taken the
            // scale.
            if (originalScale != Vector3.zero) transform.localScale = originalScale;
            
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = hiddenSprite;
                spriteRenderer.color = normalColor;
            }
            
            if (prizeText != null)
            {
                prizeText.text = "?";
                prizeText.color = Color.white;
            }

            if (glowRenderer != null)
                glowRenderer.enabled = false;
        }

        public void AssignPrize(BonusPrizeData prizeData)
        {
            prize = prizeData;
        }

        public void Reveal()
        {
            // Makes revealing one-time until Reset, so a second call cannot restart the punch or
            // overwrite the visuals.
            if (isRevealed) return;
            isRevealed = true;

            if (prize != null)
            {
                switch (prize.Type)
                {
                    case BonusPrizeType.Credits:
                        if (spriteRenderer != null && creditSprite != null)
                            spriteRenderer.sprite = creditSprite;
                        if (prizeText != null)
                        {
                            // N0 drops decimals and adds group separators for the current culture,
                            // e.g. a Value of 1500 shows as $1,500 under en-US.
                            prizeText.text = $"${prize.Value:N0}";
                            prizeText.color = creditColor;
                        }
                        // The glow's alpha set here is replaced every frame by the pulse in
                        // Update, so only the RGB of these colours shows.
                        if (glowRenderer != null)
                        {
                            glowRenderer.enabled = true;
                            glowRenderer.color = creditColor;
                        }
                        break;
                    case BonusPrizeType.ExtraPick:
                        if (spriteRenderer != null && extraPickSprite != null)
                            spriteRenderer.sprite = extraPickSprite;
                        if (prizeText != null)
                        {
                            prizeText.text = "+1 PICK!";
                            prizeText.color = extraPickColor;
                        }
                        if (glowRenderer != null)
                        {
                            glowRenderer.enabled = true;
                            glowRenderer.color = extraPickColor;
                        }
                        break;
                    case BonusPrizeType.GameOver:
                        if (spriteRenderer != null && gameOverSprite != null)
                            spriteRenderer.sprite = gameOverSprite;
                        if (prizeText != null)
                        {
                            prizeText.text = "GAME\nOVER";
                            prizeText.color = gameOverColor;
                        }
                        if (glowRenderer != null)
                        {
                            glowRenderer.enabled = true;
                            glowRenderer.color = gameOverColor;
                        }
                        break;
                }
            }

            // Punch animation
            revealTimer = revealPunchDuration;
        }

        /// <summary>
        /// The punch writes the scale after the hover ease, so it overrides that ease while it
        /// runs, and once it ends the ease carries on from wherever the punch left the scale.
        /// </summary>
        private void Update()
        {
            // Hover scale
            Vector3 targetScale = (isHovered && !isRevealed) ? originalScale * hoverScale : originalScale;
            // Each frame closes a fraction deltaTime × hoverSpeed of the remaining gap, e.g. 0.016
            // × 10 = 16% at 60 fps.
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime * hoverSpeed);

            // Reveal punch
            if (revealTimer > 0f)
            {
                revealTimer -= Time.deltaTime;
                // t climbs from 0 to 1 as the timer runs down, so sin(tπ) rises and falls once;
                // with the defaults 1.3 and 0.2 s, at 0.1 s left t = 0.5 and the scale peaks at
                // 1.3× the original.
                float t = 1f - (revealTimer / revealPunchDuration);
                float punch = Mathf.Sin(t * Mathf.PI) * (revealPunchScale - 1f);
                transform.localScale = originalScale * (1f + punch);
            }

            // Color
            if (spriteRenderer != null && !isRevealed)
            {
                // The tint eases only while the box is hidden; after reveal the sprite keeps
                // whatever tint it had reached.
                spriteRenderer.color = Color.Lerp(spriteRenderer.color, 
                    isHovered ? hoverColor : normalColor, 
                    Time.deltaTime * hoverSpeed);
            }

            // Glow pulse
            if (glowRenderer != null && glowRenderer.enabled)
            {
                // Maps the sine into 0..1 and the alpha into 0..0.5, one full pulse every 2π/5 ≈
                // 1.26 s of game time.
                float glowPulse = (Mathf.Sin(Time.time * 5f) + 1f) * 0.5f;
                Color gc = glowRenderer.color;
                gc.a = glowPulse * 0.5f;
                glowRenderer.color = gc;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isRevealed)
            {
                OnClicked?.Invoke(this);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Ignored once revealed so a revealed box does not grow on hover; exit clears the flag
            // whatever the state.
            if (!isRevealed)
                isHovered = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isHovered = false;
        }
    }
}
