/*
 * Draws one Card on a UI object and animates it. Setup stores the card and sprite set, then shows
 * the front or back from the card's IsFaceUp flag. The front prefers a full card sprite and
 * otherwise draws rank and suit text over the base sprite; the back uses a back sprite, or a
 * tinted base with a faint suit pattern. Reveal, AnimateDealFrom, AnimateWin and AnimateDiscard
 * each start a coroutine that moves, scales or fades the RectTransform and CanvasGroup frame by
 * frame, and the discard ends by destroying the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Blackjack
{
    /// <summary>
    /// Visual representation of a single card with sprite support
    /// </summary>
    public class CardVisual : MonoBehaviour
    {
        /// <summary>
        /// Unassigned entries are found or added at runtime; the two labels are created only when
        /// first needed.
        /// </summary>
        [Header("Components (auto-created if empty)")]
        [SerializeField] private Image _cardImage;
        [SerializeField] private TMP_Text _cornerText;
        [SerializeField] private TMP_Text _centerText;
        [SerializeField] private CanvasGroup _canvasGroup;

        [Header("Fallback Colors")]
        [SerializeField] private Color _redColor = new Color(0.85f, 0.1f, 0.1f);
        [SerializeField] private Color _blackColor = Color.black;
        [SerializeField] private Color _cardBackColor = new Color(0.15f, 0.25f, 0.5f);

        private RectTransform _rect;
        private Card _card;
        private bool _useSprites;
        private CardSpriteSet _spriteSet;
        private bool _isShowingFront; // Tracks whether the front is shown, or a flip to it under way

        public Card Card => _card;

        /// <summary>
        /// Caches the RectTransform; each animation starter returns early while it is null.
        /// </summary>
        private void Awake()
        {
            _rect = GetComponent<RectTransform>();
            EnsureComponents();
        }

        private void OnDisable()
        {
            // Ends any deal, flip, pulse or discard coroutine this component started once the
            // object is disabled.
            StopAllCoroutines();
        }

        /// <summary>
        /// Safety: ensures components exist even if the prefab lacked them.
        /// </summary>
        private void EnsureComponents()
        {
            if (_rect == null)
            {
                _rect = GetComponent<RectTransform>();
            }

            // Looks on this object first and adds a component only if none exists, so a prefab's
            // own CanvasGroup and Image are reused.
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            if (_canvasGroup == null)
            {
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            if (_cardImage == null)
            {
                _cardImage = GetComponent<Image>();
            }
            if (_cardImage == null)
            {
                _cardImage = gameObject.AddComponent<Image>();
            }
        }

        public void Setup(Card card, CardSpriteSet spriteSet)
        {
            _card = card;
            _spriteSet = spriteSet;
            // Sprite mode needs a set holding all 52 card images; with fewer, the front is drawn
            // procedurally even if a back sprite exists.
            _useSprites = spriteSet != null && spriteSet.HasSprites;

            // Ensure components exist before we touch them.
            EnsureComponents();

            // Shows the final face at once with no animation; Reveal is the path that flips.
            if (card.IsFaceUp)
            {
                ShowFront();
            }
            else
            {
                ShowBack();
            }
        }

        private void ShowFront()
        {
            _isShowingFront = true;

            // Try to use full card sprite first (preferred for colorful playing cards)
            if (_useSprites && _spriteSet.TryGetCardSprite(_card, out var cardSprite))
            {
                // White leaves the sprite untinted. The labels are hidden because the image
                // already shows rank and suit.
                _cardImage.sprite = cardSprite;
                _cardImage.color = Color.white;
                if (_cornerText != null) _cornerText.gameObject.SetActive(false);
                if (_centerText != null) _centerText.gameObject.SetActive(false);
            }
            else
            {
                // Fallback: base card + programmatic value/text
                if (_spriteSet != null && _spriteSet.CardBase != null)
                    _cardImage.sprite = _spriteSet.CardBase;
                // Reset to white because ShowBack may have tinted the image with the back color.
                _cardImage.color = Color.white;
                SetupProceduralFront();
            }
        }

        private void ShowBack()
        {
            _isShowingFront = false;

            // The back sprite is used only in full-sprite mode. Otherwise the base sprite is
            // tinted with the back color; with no base, the image keeps its current sprite and
            // only takes the color.
            if (_useSprites && _spriteSet != null && _spriteSet.CardBack != null)
            {
                _cardImage.sprite = _spriteSet.CardBack;
                _cardImage.color = Color.white;
            }
            else if (_spriteSet != null && _spriteSet.CardBase != null)
            {
                _cardImage.sprite = _spriteSet.CardBase;
                _cardImage.color = _cardBackColor;
            }
            else
            {
                _cardImage.color = _cardBackColor;
            }

            // Clear corner and center texts when showing back
            if (_cornerText != null) _cornerText.gameObject.SetActive(false);
            if (_centerText != null) _centerText.gameObject.SetActive(false);

            // Back pattern as a light center label if no card back sprite is available
            if (!_useSprites || _spriteSet == null || _spriteSet.CardBack == null)
            {
                // The pattern is drawn exactly when the back-sprite branch above was not taken.
                CreateBackPattern();
            }
        }

        private void SetupProceduralFront()
        {
            // Hearts and Diamonds take the red color, all other suits the black one.
            bool isRed = _card.Suit == Suit.Hearts || _card.Suit == Suit.Diamonds;
            Color textColor = isRed ? _redColor : _blackColor;

            // Number ranks print their enum's integer value.
            string valueText = _card.Rank switch
            {
                Rank.Ace => "A",
                Rank.Jack => "J",
                Rank.Queen => "Q",
                Rank.King => "K",
                _ => ((int)_card.Rank).ToString()
            };

            string suitText = _card.Suit switch
            {
                Suit.Hearts => "♥",
                Suit.Diamonds => "♦",
                Suit.Clubs => "♣",
                Suit.Spades => "♠",
                _ => ""
            };

            // Corner value and suit vertically stacked
            if (_cornerText == null)
            {
                // Pivot equals the top-left anchor, so (4, -4) places this 25-by-40 label 4 units
                // in from the left and 4 down from the top.
                _cornerText = CreateTextElement("Corner", 
                    new Vector2(0, 1), new Vector2(0, 1), 
                    new Vector2(4, -4), new Vector2(25, 40),
                    14f, TextAlignmentOptions.TopLeft);
            }
            _cornerText.gameObject.SetActive(true);
            // Value sits above suit, for example "K" on one line and "♠" below it.
            _cornerText.text = $"{valueText}\n{suitText}";
            _cornerText.color = textColor;

            // Large center suit
            if (_centerText == null)
            {
                _centerText = CreateTextElement("Center",
                    new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
                    Vector2.zero, new Vector2(50, 50),
                    32f, TextAlignmentOptions.Center);
            }
            _centerText.gameObject.SetActive(true);
            // Font size is set again because CreateBackPattern may have made this label first, at
            // 18pt.
            _centerText.fontSize = 32f;
            _centerText.text = suitText;
            _centerText.color = textColor;
        }

        private void CreateBackPattern()
        {
            if (_centerText == null)
            {
                // The one center label serves the back at 18pt and the front at 32pt.
                _centerText = CreateTextElement("Center",
                    new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
                    Vector2.zero, new Vector2(50, 50),
                    18f, TextAlignmentOptions.Center);
            }

            _centerText.gameObject.SetActive(true);
            _centerText.text = "♠♥\n♦♣";
            // White at 20% opacity, so the pattern reads faintly over the back color.
            _centerText.color = new Color(1f, 1f, 1f, 0.2f);
        }

        private TMP_Text CreateTextElement(string name, 
            Vector2 anchorMin, Vector2 anchorMax, 
            Vector2 anchoredPos, Vector2 size,
            float fontSize, TextAlignmentOptions alignment)
        {
            var go = new GameObject(name);
            // Passing false keeps the label's local position and scale rather than preserving its
            // world position.
            go.transform.SetParent(transform, false);
            
            var rect = go.AddComponent<RectTransform>();
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            // Using the min anchor as pivot makes anchoredPosition an offset from that anchor
            // point.
            rect.pivot = anchorMin;
            rect.anchoredPosition = anchoredPos;
            rect.sizeDelta = size;

            var tmp = go.AddComponent<TextMeshProUGUI>();
            tmp.fontSize = fontSize;
            tmp.alignment = alignment;
            // The labels ignore raycasts, so clicks reach the card image beneath.
            tmp.raycastTarget = false;
            return tmp;
        }

        public void Reveal()
        {
            // Does nothing until Setup has supplied a card.
            if (_card == null) return;
            
            // Don't trigger animation if already showing front
            if (_isShowingFront) return;
            
            // The data turns face up at once; the image follows only midway through the flip. The
            // flip counts as showing the front, so a second Reveal starts no second flip.
            _card.IsFaceUp = true;
            _isShowingFront = true;
            StartCoroutine(FlipAnimation());
        }

        /// <summary>
        /// Squeezes the width to zero over 0.25s, swaps the image to the front at its narrowest,
        /// then widens back over another 0.25s, so a full flip takes about 0.5s. Only X is scaled,
        /// relative to the scale at the start.
        /// </summary>
        private IEnumerator FlipAnimation()
        {
            if (_rect == null) yield break;

            float duration = 0.25f;
            float elapsed = 0f;

            Vector3 originalScale = _rect.localScale;
            
            while (elapsed < duration)
            {
                // Each loop stops quietly if the RectTransform is destroyed mid-animation.
                if (_rect == null) yield break;
                
                elapsed += Time.deltaTime;
                // t can pass 1 on the last frame; Mathf.Lerp clamps it, so the width stays at zero
                // instead of going negative.
                float t = elapsed / duration;
                float scaleX = Mathf.Lerp(1f, 0f, t);
                _rect.localScale = new Vector3(scaleX * originalScale.x, originalScale.y, originalScale.z);
                yield return null;
            }

            ShowFront();

            elapsed = 0f;
            while (elapsed < duration)
            {
                if (_rect == null) yield break;
                
                elapsed += Time.deltaTime;
                float t = elapsed / duration;
                float scaleX = Mathf.Lerp(0f, 1f, t);
                _rect.localScale = new Vector3(scaleX * originalScale.x, originalScale.y, originalScale.z);
                yield return null;
            }

            // Restores the exact starting scale, since the last frame's step may not land on it.
            if (_rect != null)
                _rect.localScale = originalScale;
        }

        /// <summary>
        /// Deal animation: card flies from deck position to target position
        /// </summary>
        public void AnimateDealFrom(Vector2 fromPosition, float duration = 0.35f)
        {
            if (_rect == null) return;
            StartCoroutine(DealAnimation(fromPosition, duration));
        }

        private IEnumerator DealAnimation(Vector2 fromPos, float duration)
        {
            if (_rect == null) yield break;

            // The card's current layout position becomes the destination; it then jumps to fromPos
            // and travels back.
            Vector2 targetPos = _rect.anchoredPosition;
            _rect.anchoredPosition = fromPos;
            
            if (_canvasGroup != null) _canvasGroup.alpha = 0f;
            
            float elapsed = 0f;
            while (elapsed < duration)
            {
                if (_rect == null) yield break;
                
                elapsed += Time.deltaTime;
                // EaseOutBack rises past 1 late in the curve (about 1.05 at progress 0.8).
                // Vector2.Lerp clamps it, so the card reaches the target slightly early and holds
                // there.
                float t = EaseOutBack(elapsed / duration);
                _rect.anchoredPosition = Vector2.Lerp(fromPos, targetPos, t);
                
                if (_canvasGroup != null)
                    _canvasGroup.alpha = Mathf.Lerp(0f, 1f, elapsed / (duration * 0.5f));
                
                // Slight rotation during flight
                float rot = Mathf.Lerp(15f, 0f, t);
                // The tilt starts at 15 degrees and follows the same eased progress down to level.
                _rect.localRotation = Quaternion.Euler(0f, 0f, rot);
                
                yield return null;
            }

            if (_rect != null)
            {
                // Snaps to the exact end pose whatever the last frame's step was.
                _rect.anchoredPosition = targetPos;
                _rect.localRotation = Quaternion.identity;
            }
            if (_canvasGroup != null) _canvasGroup.alpha = 1f;
        }

        /// <summary>
        /// Win effect: card pulses
        /// </summary>
        public void AnimateWin()
        {
            if (_rect == null) return;
            StartCoroutine(WinPulse());
        }

        /// <summary>
        /// Grows to 115% over 0.2s and shrinks back over another 0.2s, both halves eased out and
        /// multiplied onto the scale held at the start.
        /// </summary>
        private IEnumerator WinPulse()
        {
            if (_rect == null) yield break;

            Vector3 originalScale = _rect.localScale;
            float duration = 0.2f;

            // Pump up
            float elapsed = 0f;
            while (elapsed < duration)
            {
                if (_rect == null) yield break;
                
                elapsed += Time.deltaTime;
                float t = elapsed / duration;
                float scale = Mathf.Lerp(1f, 1.15f, EaseOutQuad(t));
                _rect.localScale = originalScale * scale;
                yield return null;
            }

            // Back down
            elapsed = 0f;
            while (elapsed < duration)
            {
                if (_rect == null) yield break;
                
                elapsed += Time.deltaTime;
                float t = elapsed / duration;
                float scale = Mathf.Lerp(1.15f, 1f, EaseOutQuad(t));
                _rect.localScale = originalScale * scale;
                yield return null;
            }

            if (_rect != null)
                _rect.localScale = originalScale;
        }

        /// <summary>
        /// Discard animation: card slides off screen
        /// </summary>
        public void AnimateDiscard(Vector2 direction, float duration = 0.3f)
        {
            // With no RectTransform there is nothing to slide, so the card is removed at once.
            if (_rect == null)
            {
                Destroy(gameObject);
                return;
            }
            StartCoroutine(DiscardAnimation(direction, duration));
        }

        private IEnumerator DiscardAnimation(Vector2 dir, float duration)
        {
            if (_rect == null)
            {
                Destroy(gameObject);
                yield break;
            }

            Vector2 startPos = _rect.anchoredPosition;
            // The end point is 500 units along dir: (1, 0) moves the card 500 to the right, and
            // longer vectors carry it further.
            Vector2 endPos = startPos + dir * 500f;
            
            float elapsed = 0f;
            while (elapsed < duration)
            {
                if (_rect == null) break;
                
                elapsed += Time.deltaTime;
                // Ease-in starts slow and speeds up toward the end; fade and tilt follow the same
                // curve.
                float t = EaseInQuad(elapsed / duration);
                _rect.anchoredPosition = Vector2.Lerp(startPos, endPos, t);
                
                if (_canvasGroup != null)
                    _canvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
                
                // Tilts up to 45 degrees, with the sign of dir.x choosing which way it turns.
                _rect.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(0f, 45f * Mathf.Sign(dir.x), t));
                yield return null;
            }
            // The break above also leads here, so losing the RectTransform mid-slide still removes
            // the object.
            Destroy(gameObject);
        }

        // Easing functions
        private float EaseOutBack(float t)
        {
            // Back-ease constants: the curve gives 0 at t=0 and 1 at t=1. At t=0.8 it gives 1 −
            // 0.0216 + 0.0681 ≈ 1.05.
            float c1 = 1.70158f;
            float c3 = c1 + 1f;
            return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
        }

        private float EaseOutQuad(float t)
        {
            // Fast start, slow finish: t=0.5 gives 0.75.
            return 1f - (1f - t) * (1f - t);
        }

        private float EaseInQuad(float t)
        {
            // Slow start, fast finish: t=0.5 gives 0.25.
            return t * t;
        }
    }
}
