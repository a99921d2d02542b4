using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SlotMachineMinigame
{
    /// <summary>
    /// Single slot machine reel - handles spinning and symbol display
    /// Uses pooling for performance
    /// </summary>
    public class SlotReel : MonoBehaviour
    {
        [Header("=== REEL SETUP ===")]
        [SerializeField] private int visibleSymbols = 3; // Symbols visible at once
        [SerializeField] private float symbolSpacing = 1.5f;
        [SerializeField] private Sprite blurSprite; // For spin motion blur

        [Header("=== SPINNING ===")]
        [SerializeField] private float maxSpinSpeed = 30f;
        [SerializeField] private float spinAcceleration = 50f;
        [SerializeField] private float spinDeceleration = 15f;
        [SerializeField] private float stopBounceAmount = 0.1f;
        [SerializeField] private float stopBounceDuration = 0.15f;

        [Header("=== BLUR EFFECT ===")]
        [SerializeField] private bool useBlurDuringFastSpin = true;
        [SerializeField] private float blurThreshold = 15f; // Speed above which blur activates

        [Header("=== HIGHLIGHT ===")]
        [SerializeField] private Color highlightColor = Color.yellow;
        [SerializeField] private float highlightPulseSpeed = 5f;

        private SymbolDatabase symbolDatabase;

        // State
        private bool isSpinning;
        private bool isStopping;
        private float currentSpeed;
        private int targetStopIndex;
        private float spinPosition;

        // Symbol management
        private List<SlotSymbol> activeSymbols = new List<SlotSymbol>();
        private List<SymbolDefinition> reelStrip = new List<SymbolDefinition>();
        private Queue<SlotSymbol> symbolPool = new Queue<SlotSymbol>();

        // Properties
        public bool IsSpinning => isSpinning;
        public int VisibleSymbols => visibleSymbols;
        public float SymbolSpacing => symbolSpacing;

        /// <summary>
        /// Initialize the reel with a symbol database
        /// </summary>
        public void Initialize(SymbolDatabase database)
        {
            symbolDatabase = database;
            if (symbolDatabase == null)
            {
                Debug.LogError("[SlotReel] No SymbolDatabase assigned!");
                return;
            }

            // Build reel strip (weighted probability)
            BuildReelStrip();

            // Create initial symbols (extra for scrolling buffer)
            CreateInitialSymbols();
        }

        private void BuildReelStrip()
        {
            reelStrip.Clear();

            if (symbolDatabase == null || symbolDatabase.Symbols == null)
            {
                return;
            }

            // Create weighted strip of symbols
            foreach (var symbol in symbolDatabase.Symbols)
            {
                if (symbol == null) continue;
                // Add symbol multiple times based on weight
                for (int i = 0; i < symbol.reelWeight; i++)
                {
                    reelStrip.Add(symbol);
                }
            }

            // Shuffle the strip
            for (int i = reelStrip.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                var temp = reelStrip[i];
                reelStrip[i] = reelStrip[j];
                reelStrip[j] = temp;
            }
        }

        private void CreateInitialSymbols()
        {
            // Two extra symbols give one buffer above and one below the visible rows, so recycling
            // happens off screen.
            int bufferCount = visibleSymbols + 2; // Extra buffer for scrolling

            if (reelStrip == null || reelStrip.Count == 0)
            {
                Debug.LogWarning("[SlotReel] Reel strip is empty - check SymbolDatabase setup");
                return;
            }

            for (int i = 0; i < bufferCount; i++)
            {
                SlotSymbol symbol = GetSymbolFromPool();

                // Assign random symbol from strip
                int stripIndex = Random.Range(0, reelStrip.Count);
                symbol.SetSymbol(reelStrip[stripIndex]);

                // Position in reel - centered so the middle symbol is at local (0, 0, 0)
                float yPos = (((bufferCount - 1) / 2f) - i) * symbolSpacing;
                symbol.transform.localPosition = new Vector3(0, yPos, 0);

                activeSymbols.Add(symbol);
            }
        }

        private SlotSymbol GetSymbolFromPool()
        {
            if (symbolPool.Count > 0)
            {
                var symbol = symbolPool.Dequeue();
                symbol.gameObject.SetActive(true);
                return symbol;
            }

            // Create new symbol
            var newSymbol = new GameObject("Symbol");
            newSymbol.transform.SetParent(transform, false);

            var spriteRenderer = newSymbol.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = 1;

            var slotSymbol = newSymbol.AddComponent<SlotSymbol>();
            slotSymbol.Initialize(spriteRenderer);

            return slotSymbol;
        }

        private void ReturnSymbolToPool(SlotSymbol symbol)
        {
            symbol.gameObject.SetActive(false);
            symbol.ClearHighlight();
            symbolPool.Enqueue(symbol);
        }

        /// <summary>
        /// Start spinning the reel
        /// </summary>
        public void StartSpin()
        {
            if (isSpinning) return;
            if (reelStrip == null || reelStrip.Count == 0)
            {
                return;
            }

            isSpinning = true;
            isStopping = false;
            currentSpeed = 0f;

            // Target a random stop position
            targetStopIndex = Random.Range(0, reelStrip.Count);

            StartCoroutine(SpinRoutine());
        }

        /// <summary>
        /// Signal the reel to stop
        /// </summary>
        public void StopSpin()
        {
            if (!isSpinning) return;
            isStopping = true;
        }

        /// <summary>
        /// Get the symbols that will be visible when stopped (the target result)
        /// </summary>
        public SymbolDefinition[] GetPlannedStopSymbols()
        {
            if (reelStrip == null || reelStrip.Count == 0) return null;

            var result = new SymbolDefinition[visibleSymbols];
            for (int i = 0; i < visibleSymbols; i++)
            {
                // The planned result wraps around the strip, so a target near the end continues
                // from index 0.
                int idx = (targetStopIndex + i) % reelStrip.Count;
                result[i] = reelStrip[idx];
            }
            return result;
        }

        /// <summary>
        /// Adjust the planned stop target to differ from the avoid symbols.
        /// Searches forward from current target; if no alternative exists (e.g., single-symbol strip),
        /// produces a best-effort alternative by shifting half the strip.
        /// </summary>
        public void SetTargetDifferentFrom(SymbolDefinition[] avoidSymbols)
        {
            if (reelStrip == null || reelStrip.Count == 0 || avoidSymbols == null) return;

            int total = reelStrip.Count;
            int start = targetStopIndex;

            // Try to find an alternative target that doesn't match the avoid set
            for (int offset = 0; offset < total; offset++)
            {
                int candidate = (start + offset) % reelStrip.Count;
                bool different = true;

                for (int j = 0; j < visibleSymbols && j < avoidSymbols.Length; j++)
                {
                    int idx = (candidate + j) % reelStrip.Count;
                    var a = reelStrip[idx];
                    var b = avoidSymbols[j];

                    if (a == null || b == null) continue;

                    // If equal (or wild match), this candidate is not different
                    if (a == b || a.symbolId == b.symbolId || a.isWild || b.isWild)
                    {
                        different = false;
                        break;
                    }
                }

                if (different)
                {
                    targetStopIndex = candidate;
                    return;
                }
            }

            // Fallback: shift by half the strip length to avoid exact equality when possible
            targetStopIndex = (start + (reelStrip.Count / 2)) % reelStrip.Count;
        }

        /// <summary>
        /// Immediately stop the reel and snap symbols into place
        /// </summary>
        public void ForceStop()
        {
            // Stops the spin and bounce coroutines, so ForceStop can run mid-bounce and still
            // finish aligned.
            StopAllCoroutines();
            isSpinning = false;
            isStopping = false;
            currentSpeed = 0f;
            SnapToPosition();
        }

        private IEnumerator SpinRoutine()
        {
            // Phase 1: Accelerate
            while (currentSpeed < maxSpinSpeed)
            {
                // A stop signal during acceleration skips the remaining ramp, and the Phase 2 loop
                // is skipped too.
                if (isStopping) break;

                currentSpeed = Mathf.MoveTowards(currentSpeed, maxSpinSpeed, spinAcceleration * Time.deltaTime);
                UpdateSymbolPositions();
                yield return null;
            }

            // Phase 2: Spin at max speed until stop signal
            while (!isStopping)
            {
                UpdateSymbolPositions();
                yield return null;
            }

            // Phase 3: Decelerate
            while (currentSpeed > 1f)
            {
                currentSpeed = Mathf.MoveTowards(currentSpeed, 0f, spinDeceleration * Time.deltaTime);
                UpdateSymbolPositions();
                yield return null;
            }

            // Snap to final position
            SnapToPosition();

            // Bounce effect
            yield return StartCoroutine(StopBounce());

            isSpinning = false;
        }

        private void UpdateSymbolPositions()
        {
            if (reelStrip == null || reelStrip.Count == 0) return;

            spinPosition += currentSpeed * Time.deltaTime;

            // Calculate visible range
            float minY = -(visibleSymbols / 2f + 1f) * symbolSpacing;

            foreach (var symbol in activeSymbols)
            {
                Vector3 pos = symbol.transform.localPosition;
                pos.y -= currentSpeed * Time.deltaTime;

                // Recycle symbol when it goes off screen
                if (pos.y < minY)
                {
                    // Jumps the symbol up by the full column height (5 slots for 3 visible), so
                    // the set keeps its spacing.
                    pos.y += (visibleSymbols + 2) * symbolSpacing;

                    // Assign new random symbol
                    int newIndex = (targetStopIndex + Random.Range(0, reelStrip.Count)) % reelStrip.Count;
                    symbol.SetSymbol(reelStrip[newIndex]);
                }

                symbol.transform.localPosition = pos;

                // Apply blur based on speed
                if (useBlurDuringFastSpin && blurSprite != null)
                {
                    bool shouldBlur = currentSpeed > blurThreshold;
                    symbol.SetBlur(shouldBlur, blurSprite);
                }
            }
        }

        private void SnapToPosition()
        {
            // Align all symbols exactly to grid positions
            if (activeSymbols == null || activeSymbols.Count == 0) return;

            // Sort by Y position for deterministic layout
            activeSymbols.Sort((a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));

            // This places the top symbol one slot higher than CreateInitialSymbols does. With 3
            // visible, the five rows sit at 2, 1, 0, -1, -2 times spacing, measured with the slot
            // index counted from the top.
            float middleOffset = (visibleSymbols + 1) / 2f;
            for (int i = 0; i < activeSymbols.Count; i++)
            {
                var symbol = activeSymbols[i];
                float yPos = (middleOffset - i) * symbolSpacing;
                symbol.transform.localPosition = new Vector3(0, yPos, 0);
                symbol.SetBlur(false, null);
            }
            SetResult(GetPlannedStopSymbols());
        }

        private IEnumerator StopBounce()
        {
            // Subtle back-and-forth bounce
            float elapsed = 0f;
            float halfDuration = stopBounceDuration / 2f;

            // Captured after the snap, so the bounce is always relative to exact grid positions
            // and ends back on them.
            Vector3[] startPositions = new Vector3[activeSymbols.Count];
            for (int i = 0; i < activeSymbols.Count; i++)
            {
                startPositions[i] = activeSymbols[i].transform.localPosition;
            }

            // Down
            while (elapsed < halfDuration)
            {
                elapsed += Time.deltaTime;
                float t = elapsed / halfDuration;
                // The down phase eases out over the first half, reaching the full stopBounceAmount
                // below the rest position.
                float bounce = Mathf.Sin(t * Mathf.PI * 0.5f) * stopBounceAmount;

                for (int i = 0; i < activeSymbols.Count; i++)
                {
                    Vector3 pos = startPositions[i];
                    pos.y -= bounce;
                    activeSymbols[i].transform.localPosition = pos;
                }
                yield return null;
            }

            // Back up
            elapsed = 0f;
            while (elapsed < halfDuration)
            {
                elapsed += Time.deltaTime;
                float t = elapsed / halfDuration;
                // Linear return over the second half, ending at zero offset.
                float bounce = (1f - t) * stopBounceAmount;

                for (int i = 0; i < activeSymbols.Count; i++)
                {
                    Vector3 pos = startPositions[i];
                    pos.y -= bounce;
                    activeSymbols[i].transform.localPosition = pos;
                }
                yield return null;
            }

            // Reset to exact positions
            for (int i = 0; i < activeSymbols.Count; i++)
            {
                activeSymbols[i].transform.localPosition = startPositions[i];
            }
        }

        // Get visible symbols for result checking
        public SymbolDefinition[] GetVisibleSymbols()
        {
            SymbolDefinition[] visible = new SymbolDefinition[visibleSymbols];
            if (activeSymbols == null || activeSymbols.Count == 0) return visible;

            activeSymbols.Sort((a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));

            for (int i = 0; i < visibleSymbols; i++)
            {
                // Index 0 after the sort is the buffer above the window, so visible rows map to
                // indices 1 to visibleSymbols.
                int idx = i + 1; // skip topmost buffer
                if (idx < activeSymbols.Count && activeSymbols[idx] != null)
                    visible[i] = activeSymbols[idx].CurrentSymbol;
            }

            return visible;
        }

        // Visual effects
        public void SetMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (var symbol in activeSymbols)
            {
                if (symbol != null) symbol.SetMaterial(mat);
            }
        }

        public void HighlightSymbol(int row, Material mat)
        {
            if (row < 0 || row >= visibleSymbols) return;
            // Ensure sorted by y descending
            activeSymbols.Sort((a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));

            // Skip top-most buffer symbol
            int idx = row + 1;
            if (idx < activeSymbols.Count && activeSymbols[idx] != null)
            {
                activeSymbols[idx].SetMaterial(mat);
                activeSymbols[idx].SetHighlight(highlightColor, highlightPulseSpeed);
            }
        }

        public void ClearHighlights(Material defaultMat)
        {
            foreach (var symbol in activeSymbols)
            {
                if (symbol != null)
                {
                    symbol.ClearHighlight();
                    if (defaultMat != null) symbol.SetMaterial(defaultMat);
                }
            }
        }

        /// <summary>
        /// Force the visible symbols to match the provided array (used at reveal time).
        /// Assumes this array corresponds to the topmost visible symbols sorted by Y descending.
        /// </summary>
        public void SetResult(SymbolDefinition[] symbols)
        {
            // A shorter array is ignored completely rather than applied in part.
            if (symbols == null || symbols.Length < visibleSymbols) return;
            if (activeSymbols == null || activeSymbols.Count == 0) return;

            // Ensure sorted by Y descending (top to bottom)
            activeSymbols.Sort((a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));

            for (int i = 0; i < visibleSymbols && i + 1 < activeSymbols.Count; i++)
            {
                // Skip top-most buffer symbol (index 0)
                activeSymbols[i + 1].SetSymbol(symbols[i]);
            }
        }
    }
}
