/*
 * Draws a pile of UI chip images under this object and animates changes to it, plus short flights
 * of loose chips to or from a world point. SetCount caps the count at the visible maximum. It then
 * either rebuilds the pile at once or runs one coroutine that adds or removes chips one at a time,
 * each waiting for its own slide-in or fade-out. The pile lives in _chipObjects, filled only by
 * CreateChip, while chips taken off it and flight chips sit in _looseChips until destroyed.
 * OnDisable stops every coroutine, destroys those loose chips and fires flight callbacks that had
 * not yet run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Blackjack
{
    /// <summary>
    /// Visual chip stack - sprite-based display that scales with chip count.
    /// Displays a vertical stack of chips that grows/shrinks with chip amount.
    /// </summary>
    public class ChipStack : MonoBehaviour
    {
        [Header("Sprites")]
        [SerializeField] private Sprite _chipSprite;
        
        [Header("Settings")]
        [SerializeField] private int _maxVisibleChips = 10;
        /// <summary>
        /// Vertical step between stacked chips; chip i sits at y = i * offset, so with 4 the tenth
        /// chip (index 9) is at 36.
        /// </summary>
        [SerializeField] private float _chipOffset = 4f;
        [SerializeField] private Vector2 _chipSize = new Vector2(32f, 32f);
        [SerializeField] private Color _chipColor = new Color(0.9f, 0.2f, 0.2f);
        
        [Header("Animation")]
        [SerializeField] private float _stackAnimDuration = 0.2f;
        /// <summary>
        /// Length of a whole flight; later flight chips run ahead within it rather than lengthening
        /// it.
        /// </summary>
        [SerializeField] private float _flyDuration = 0.4f;
        
        private RectTransform _rect;
        private List<GameObject> _chipObjects = new List<GameObject>();
        private int _currentCount;
        /// <summary>
        /// The one running add/remove sequence; cleared when it finishes and stopped by each new
        /// SetCount, so a new count replaces the old sequence instead of running beside it.
        /// </summary>
        private Coroutine _currentAnimation;
        // Chips off _chipObjects still on screen (flying, or fading out) and the flights' onComplete:
        // a disable stops their coroutines, so OnDisable finishes them.
        private List<GameObject> _looseChips = new List<GameObject>();
        private System.Action _flightsComplete;

        private void Awake()
        {
            _rect = GetComponent<RectTransform>();
        }

        private void OnDisable()
        {
            if (_currentAnimation != null)
            {
                StopCoroutine(_currentAnimation);
                _currentAnimation = null;
            }
            // Stops the flights and chip animations too, so nothing moves or destroys the loose
            // chips after they are cleaned up below, and no stopped flight reaches its own
            // onComplete call.
            StopAllCoroutines();
            foreach (var chip in _looseChips)
            {
                if (chip != null)
                    Destroy(chip);
            }
            _looseChips.Clear();
            // Copied and cleared before the call, so the field no longer holds these callbacks
            // while they run and they cannot fire a second time.
            var flightsComplete = _flightsComplete;
            _flightsComplete = null;
            flightsComplete?.Invoke();
        }

        /// <summary>
        /// Sets the pile to count chips, drawing at most _maxVisibleChips of them; a running
        /// sequence is stopped first, so an animated change starts from whatever chips that
        /// sequence had already added or removed.
        /// </summary>
        public void SetCount(int count, bool animate = true)
        {
            int visualCount = Mathf.Min(count, _maxVisibleChips);
            
            // Stop any existing animation first
            if (_currentAnimation != null)
            {
                StopCoroutine(_currentAnimation);
                _currentAnimation = null;
            }
            
            // Unity cannot start a coroutine on an inactive object, so an inactive stack is
            // rebuilt at once even when animate is true.
            if (animate && gameObject.activeInHierarchy)
            {
                _currentAnimation = StartCoroutine(AnimateToCount(visualCount));
            }
            else
            {
                SetCountImmediate(visualCount);
            }
            
            _currentCount = count;
        }

        /// <summary>
        /// Destroys the whole pile and builds visualCount fresh chips at their resting spots with
        /// no animation; chips already moved to _looseChips are not touched here.
        /// </summary>
        private void SetCountImmediate(int visualCount)
        {
            // Cancel any running animation
            if (_currentAnimation != null)
            {
                StopCoroutine(_currentAnimation);
                _currentAnimation = null;
            }

            // Clear existing chips
            foreach (var chip in _chipObjects)
            {
                if (chip != null)
                    Destroy(chip);
            }
            _chipObjects.Clear();

            // Create new chips
            for (int i = 0; i < visualCount; i++)
            {
                CreateChip(i);
            }
        }

        /// <summary>
        /// Diffs against the chips already drawn, not against _currentCount: going from 2 to 5
        /// creates chips 2, 3 and 4 in turn, each finishing its drop-in before the next is made.
        /// </summary>
        private System.Collections.IEnumerator AnimateToCount(int targetCount)
        {
            int currentCount = _chipObjects.Count;

            if (targetCount > currentCount)
            {
                // Adding chips - animate from top with stagger
                for (int i = currentCount; i < targetCount; i++)
                {
                    var chip = CreateChip(i);
                    if (chip != null)
                    {
                        yield return StartCoroutine(AnimateChipIn(chip, i));
                    }
                }
            }
            else if (targetCount < currentCount)
            {
                // Removing chips - animate out from top
                for (int i = currentCount - 1; i >= targetCount; i--)
                {
                    if (i < _chipObjects.Count && _chipObjects[i] != null)
                    {
                        var chip = _chipObjects[i];
                        // The chip leaves the pile before fading and stays in _looseChips for the
                        // fade, so an OnDisable mid-fade still destroys it.
                        _chipObjects.RemoveAt(i);
                        _looseChips.Add(chip);
                        yield return StartCoroutine(AnimateChipOut(chip));
                        _looseChips.Remove(chip);
                    }
                }
            }
            
            _currentAnimation = null;
        }

        /// <summary>
        /// Creates chip index at its resting spot and appends it to _chipObjects itself; later
        /// chips are later children, so they draw over the ones below.
        /// </summary>
        private GameObject CreateChip(int index)
        {
            var chipGO = new GameObject($"Chip_{index}");
            chipGO.transform.SetParent(transform, false);

            var rt = chipGO.AddComponent<RectTransform>();
            rt.sizeDelta = _chipSize;
            rt.anchoredPosition = new Vector2(0, index * _chipOffset);

            var image = chipGO.AddComponent<Image>();
            if (_chipSprite != null)
            {
                // Sprite mode
                image.sprite = _chipSprite;
                // White leaves the sprite's own colours untinted; without a sprite the plain image
                // shows _chipColor instead.
                image.color = Color.white;
            }
            else
            {
                // Fallback: color mode
                image.color = _chipColor;
            }

            // Add drop shadow
            var shadow = chipGO.AddComponent<Shadow>();
            shadow.effectColor = new Color(0, 0, 0, 0.3f);
            shadow.effectDistance = new Vector2(1, -1);

            _chipObjects.Add(chipGO);
            return chipGO;
        }

        /// <summary>
        /// Drops a fresh chip in from 50 units above its slot with a bouncing ease, while its alpha
        /// rises twice as fast as its movement.
        /// </summary>
        private System.Collections.IEnumerator AnimateChipIn(GameObject chip, int index)
        {
            if (chip == null) yield break;
            
            var rect = chip.GetComponent<RectTransform>();
            var image = chip.GetComponent<Image>();
            if (rect == null || image == null) yield break;
            
            var targetPos = new Vector2(0, index * _chipOffset);
            var startPos = targetPos + Vector2.up * 50f;

            rect.anchoredPosition = startPos;
            var targetColor = image.color;
            image.color = new Color(targetColor.r, targetColor.g, targetColor.b, 0);

            float elapsed = 0f;
            while (elapsed < _stackAnimDuration)
            {
                // Safety check: chip may have been destroyed during animation
                if (chip == null || rect == null) yield break;
                
                elapsed += Time.deltaTime;
                float t = EaseOutBounce(elapsed / _stackAnimDuration);

                rect.anchoredPosition = Vector2.Lerp(startPos, targetPos, t);
                
                if (image != null)
                {
                    // Color.Lerp clamps its factor, so with the default 0.2 s duration the chip is
                    // fully opaque after 0.1 s and stays so.
                    image.color = Color.Lerp(
                        new Color(targetColor.r, targetColor.g, targetColor.b, 0),
                        targetColor,
                        elapsed / (_stackAnimDuration * 0.5f)
                    );
                }

                yield return null;
            }

            // Final state
            if (rect != null)
                rect.anchoredPosition = targetPos;
            if (image != null)
                image.color = targetColor;
        }

        /// <summary>
        /// Slides a chip 30 units up while fading it linearly to transparent, then destroys it; a
        /// chip lacking its RectTransform or Image is destroyed at once.
        /// </summary>
        private System.Collections.IEnumerator AnimateChipOut(GameObject chip)
        {
            if (chip == null) yield break;
            
            var rect = chip.GetComponent<RectTransform>();
            var image = chip.GetComponent<Image>();
            
            if (rect == null || image == null)
            {
                if (chip != null)
                    Destroy(chip);
                yield break;
            }

            var startPos = rect.anchoredPosition;
            var endPos = startPos + Vector2.up * 30f;
            var startColor = image.color;

            float elapsed = 0f;
            while (elapsed < _stackAnimDuration)
            {
                // Safety check
                if (chip == null || rect == null) yield break;
                
                elapsed += Time.deltaTime;
                float t = elapsed / _stackAnimDuration;

                rect.anchoredPosition = Vector2.Lerp(startPos, endPos, t);
                image.color = new Color(startColor.r, startColor.g, startColor.b, 1 - t);
                yield return null;
            }

            if (chip != null)
                Destroy(chip);
        }

        /// <summary>
        /// Starts a flight from the stack's origin to worldTarget and returns at once; onComplete
        /// runs when the flight ends or, if this object is disabled first, from OnDisable.
        /// </summary>
        public void AnimateChipsTo(Vector2 worldTarget, int count, System.Action onComplete = null)
        {
            StartCoroutine(FlyChipsTo(worldTarget, count, onComplete));
        }

        private System.Collections.IEnumerator FlyChipsTo(Vector2 worldTarget, int count, System.Action onComplete)
        {
            Vector2 localTarget = transform.InverseTransformPoint(worldTarget);
            var flyingChips = new List<GameObject>();

            // At most three chips fly whatever the count, and a count of zero still waits the full
            // duration before calling onComplete.
            for (int i = 0; i < Mathf.Min(count, 3); i++)
            {
                var chip = new GameObject("FlyingChip");
                chip.transform.SetParent(transform, false);
                
                var rt = chip.AddComponent<RectTransform>();
                rt.sizeDelta = _chipSize;
                rt.anchoredPosition = Vector2.zero;
                
                var img = chip.AddComponent<Image>();
                img.sprite = _chipSprite;
                img.color = _chipSprite != null ? Color.white : _chipColor;

                flyingChips.Add(chip);
            }
            _looseChips.AddRange(flyingChips);
            // Registering the callback lets OnDisable call it if this coroutine is stopped; it is
            // removed again just before the normal call below.
            _flightsComplete += onComplete;

            float elapsed = 0f;
            while (elapsed < _flyDuration)
            {
                elapsed += Time.deltaTime;
                float t = EaseOutQuad(elapsed / _flyDuration);

                for (int i = 0; i < flyingChips.Count; i++)
                {
                    if (flyingChips[i] == null) continue;
                    
                    var rect = flyingChips[i].GetComponent<RectTransform>();
                    if (rect == null) continue;
                    
                    // Each later chip is 0.1 further along: at eased progress 0.8 the third chip
                    // (i = 2) has already landed.
                    float chipT = t + (i * 0.1f);
                    chipT = Mathf.Clamp01(chipT);
                    
                    var pos = Vector2.Lerp(Vector2.zero, localTarget, chipT);
                    // Adds a hump that is 0 at both ends and peaks 50 units up halfway along.
                    pos.y += Mathf.Sin(chipT * Mathf.PI) * 50f; // Arc
                    rect.anchoredPosition = pos;
                    rect.localRotation = Quaternion.Euler(0, 0, chipT * 360f);
                }

                yield return null;
            }

            foreach (var chip in flyingChips)
            {
                if (chip != null)
                    Destroy(chip);
            }
            // Removes only this flight's chips, since other flights may be running and tracking
            // theirs in the same list.
            _looseChips.RemoveAll(flyingChips.Contains);
            _flightsComplete -= onComplete;

            onComplete?.Invoke();
        }

        public void AnimateChipsFrom(Vector2 worldSource, int count, System.Action onComplete = null)
        {
            StartCoroutine(FlyChipsFrom(worldSource, count, onComplete));
        }

        private System.Collections.IEnumerator FlyChipsFrom(Vector2 worldSource, int count, System.Action onComplete)
        {
            Vector2 localSource = transform.InverseTransformPoint(worldSource);
            var flyingChips = new List<GameObject>();

            for (int i = 0; i < Mathf.Min(count, 3); i++)
            {
                var chip = new GameObject("FlyingChip");
                chip.transform.SetParent(transform, false);
                
                var rt = chip.AddComponent<RectTransform>();
                rt.sizeDelta = _chipSize;
                // These chips start at the source point and end at the stack's origin, and the
                // spin below unwinds from a full turn back to zero.
                rt.anchoredPosition = localSource;
                
                var img = chip.AddComponent<Image>();
                img.sprite = _chipSprite;
                img.color = _chipSprite != null ? Color.white : _chipColor;

                flyingChips.Add(chip);
            }
            _looseChips.AddRange(flyingChips);
            _flightsComplete += onComplete;

            float elapsed = 0f;
            while (elapsed < _flyDuration)
            {
                elapsed += Time.deltaTime;
                float t = EaseOutQuad(elapsed / _flyDuration);

                for (int i = 0; i < flyingChips.Count; i++)
                {
                    if (flyingChips[i] == null) continue;
                    
                    var rect = flyingChips[i].GetComponent<RectTransform>();
                    if (rect == null) continue;
                    
                    float chipT = Mathf.Clamp01(t + (i * 0.1f));
                    var pos = Vector2.Lerp(localSource, Vector2.zero, chipT);
                    pos.y += Mathf.Sin(chipT * Mathf.PI) * 50f;
                    rect.anchoredPosition = pos;
                    rect.localRotation = Quaternion.Euler(0, 0, (1 - chipT) * 360f);
                }

                yield return null;
            }

            foreach (var chip in flyingChips)
            {
                if (chip != null)
                    Destroy(chip);
            }
            _looseChips.RemoveAll(flyingChips.Contains);
            _flightsComplete -= onComplete;

            onComplete?.Invoke();
        }

        /// <summary>
        /// Piecewise bounce curve from 0 at t = 0 to 1 at t = 1; at t = 1 the last branch gives
        /// 7.5625 × (1 − 2.625/2.75)² + 0.984375 = 0.015625 + 0.984375 = 1.
        /// </summary>
        private float EaseOutBounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            else if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            else if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            else
            {
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            }
        }

        /// <summary>
        /// Fast start, slow finish: t = 0.5 gives 0.75.
        /// </summary>
        private float EaseOutQuad(float t)
        {
            return 1 - (1 - t) * (1 - t);
        }
    }
}
