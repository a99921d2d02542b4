/*
 * Runs a Unity slot machine. Spin checks the cost against a balance parsed from a text field. The
 * SpinSequence coroutine then deducts the cost, starts every reel, stops them left to right with
 * pauses, copies the visible symbols into a reel-by-row grid, scores paylines and scatters, checks
 * scatter and bonus triggers, pays the total and picks a sound and event tier. The grid, the
 * per-spin win list and total, and the spinning, free-spin and bonus flags are state that the
 * coroutines and public methods read in turn. Free spins cost nothing, multiply that spin's win
 * and chain the next spin. Auto spin chains both from the end of SpinSequence and from a polling
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace SlotMachineMinigame
{
    /// <summary>
    /// Main slot machine controller - manages spinning, betting, wins, and bonus features.
    /// 
    /// SETUP REQUIREMENTS:
    /// - Create SymbolDatabase asset with your symbols defined
    /// - Create WinLine assets for each payline (or use auto-generated ones)
    /// - Assign reels in order from left to right
    /// - Connect UI elements for balance, bet, and win display
    /// </summary>
    public class SlotMachine : MonoBehaviour
    {
        [Header("=== MACHINE SETUP ===")]
        [SerializeField] private SlotReel[] reels;
        /// <summary>
        /// Passed to every reel in InitializeReels, and read for WildMultiplier in EvaluateLine and
        /// for the symbol list in CheckScatterWins.
        /// </summary>
        [SerializeField] private SymbolDatabase symbolDatabase;

        [Header("=== PLAYER BALANCE ===")]
        [Tooltip("Balance is read directly from this TMP text field - just put a number in it")]
        [SerializeField] private TMP_Text balanceText;
        [SerializeField] private TMP_Text betText;
        [SerializeField] private TMP_Text winText;
        
        /// <summary>Reads the current balance from the text field (strips non-numeric characters)</summary>
        private int PlayerBalanceInternal
        {
            // The text is the only store of the balance. The regex keeps digits and minus signs
            // only, so "$1,250" parses as 1250 and "-5 credits" as -5. Text that is empty, like
            // "1-2", or too large for an int fails TryParse and reads as 0.
            get
            {
                if (balanceText == null) return 0;
                string numericText = Regex.Replace(balanceText.text, @"[^\d-]", "");
                if (int.TryParse(numericText, out int result))
                    return result;
                return 0;
            }
            set
            {
                // Writes the bare integer, so any currency sign or grouping typed into the field
                // is replaced on the first write.
                if (balanceText != null)
                    balanceText.text = value.ToString();
            }
        }
        
        /// <summary>
        /// Composite format string: the literal "$" precedes the N0 number, so a bet of 1000 shows
        /// as "Bet: $1,000" with the current culture's group separator.
        /// </summary>
        [SerializeField] private string betFormat = "Bet: ${0:N0}";
        [SerializeField] private string winFormat = "WIN: ${0:N0}";
        
        [Header("=== BETTING ===")]
        [SerializeField] private int[] betAmounts = { 1, 5, 10, 25, 50, 100 };
        /// <summary>
        /// Index into betAmounts. The bet buttons clamp it to the array, and CurrentBet falls back
        /// to 1 when it is out of range.
        /// </summary>
        [SerializeField] private int currentBetIndex = 0;

        [Header("=== WIN LINES ===")]
        [SerializeField] private WinLine[] winLines;
        [Tooltip("GameObjects to show for each win line (index matches winLines array)")]
        [SerializeField] private GameObject[] winLineDisplayObjects;
        [SerializeField] private float winLineDisplayTime = 1.5f;

        [Header("=== TIMING ===")]
        [SerializeField] private float reelStopDelay = 0.3f;
        [SerializeField] private float winCelebrationDelay = 0.5f;
        [SerializeField] private float autoSpinDelay = 1f;

        [Header("=== SYMBOL MATERIALS (Global) ===")]
        [Tooltip("Default material for all symbols")]
        [SerializeField] private Material defaultSymbolMaterial;
        [Tooltip("Material applied to symbols while reels are spinning")]
        [SerializeField] private Material spinningSymbolMaterial;
        [Tooltip("Material applied to winning symbols")]
        [SerializeField] private Material winningSymbolMaterial;

        [Header("=== RIGGING ===")]
        [Tooltip("0 = fair, 1 = always lose. At 0.2, there's a 20% chance to force no win")]
        [Range(0f, 1f)]
        [SerializeField] private float noWinChance = 0f;
        
        /// <summary>
        /// Set in Spin just before the coroutine starts. SpinSequence reads it to steer reel 1 and
        /// to skip CheckBonusFeatures for this spin.
        /// </summary>
        private bool forceNoWin = false;

        [Header("=== BONUS FEATURES ===")]
        [SerializeField] private int scattersForFreeSpins = 3;
        [SerializeField] private int freeSpinsAwarded = 10;
        /// <summary>
        /// Applied once to the whole spin total, line and scatter wins together, on a spin that
        /// used a free spin.
        /// </summary>
        [SerializeField] private int freeSpinsMultiplier = 2;
        [SerializeField] private int bonusSymbolsForPickGame = 3;

        [Header("=== FREE SPINS UI ===")]
        [Tooltip("Parent object containing all free spin UI - hidden when not in free spins")]
        [SerializeField] private GameObject freeSpinsPanel;
        [SerializeField] private TMP_Text freeSpinsRemainingText;
        [Tooltip("Additional object to enable during free spins (e.g. background effect)")]
        [SerializeField] private GameObject freeSpinsBackground;

        [Header("=== CONTROLS ===")]
        [Tooltip("Button to disable while spinning (e.g. Leave button)")]
        [SerializeField] private UnityEngine.UI.Button leaveButton;

        [Header("=== AUDIO ===")]
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip spinSound;
        [SerializeField] private AudioClip reelStopSound;
        [SerializeField] private AudioClip winSound;
        [SerializeField] private AudioClip bigWinSound;
        [SerializeField] private AudioClip jackpotSound;
        [SerializeField] private AudioClip bonusTriggeredSound;
        [SerializeField] private AudioClip buttonClickSound;

        [Header("=== EVENTS ===")]
        public UnityEvent OnSpinStarted;
        public UnityEvent OnSpinEnded;
        public UnityEvent<int> OnWin;
        public UnityEvent<int> OnBigWin;
        public UnityEvent<int> OnJackpot;
        public UnityEvent OnFreeSpinsTriggered;
        public UnityEvent OnBonusGameTriggered;
        public UnityEvent OnBalanceChanged;

        [SerializeField] private bool allowSpaceToSpin = true;

        // State
        private int currentWin;
        /// <summary>
        /// Reset at spin start, added to by EvaluateWins and CheckScatterWins, then multiplied on
        /// free spins. UpdateUI shows it, so the win text stays up until the next spin clears it.
        /// </summary>
        private int totalWinThisSpin;
        private bool isSpinning;
        private bool autoSpinEnabled;
        private int freeSpinsRemaining;
        private bool inBonusGame;
        private float nextAutoSpinTime; // autoSpinDelay after the last spin that ended in auto spin
        private Coroutine autoSpinCoroutine;
        private Coroutine winLineDisplayCoroutine;
        /// <summary>
        /// Holds payline results only; scatter pays go straight into the total, so DisplayWinLines
        /// never shows them.
        /// </summary>
        private List<WinResult> currentWins = new List<WinResult>();

        // Results grid
        private SymbolDefinition[,] reelResults;

        // ============================================
        // PROPERTIES
        // ============================================
        
        public int PlayerBalance => PlayerBalanceInternal;
        /// <summary>
        /// With the default amounts and index 2 this returns 10. An empty array or an index past
        /// the end gives 1.
        /// </summary>
        public int CurrentBet => betAmounts != null && betAmounts.Length > 0 && currentBetIndex < betAmounts.Length 
            ? betAmounts[currentBetIndex] 
            : 1;
        public bool IsSpinning => isSpinning;
        public bool AutoSpinEnabled => autoSpinEnabled;
        public int FreeSpinsRemaining => freeSpinsRemaining;
        /// <summary>
        /// Because a spin consumes its free spin up front, this is already false during the last
        /// free spin.
        /// </summary>
        public bool InFreeSpins => freeSpinsRemaining > 0;
        public bool InBonusGame => inBonusGame;
        public Material DefaultSymbolMaterial => defaultSymbolMaterial;
        public Material SpinningSymbolMaterial => spinningSymbolMaterial;
        public Material WinningSymbolMaterial => winningSymbolMaterial;

        // ============================================
        // INITIALIZATION
        // ============================================
        private void Awake()
        {
            // Initialize results grid based on actual reel config
            if (reels != null && reels.Length > 0 && reels[0] != null)
            {
                // Rows come from the first reel's VisibleSymbols; GatherResults copies at most
                // that many symbols from each reel.
                reelResults = new SymbolDefinition[reels.Length, reels[0].VisibleSymbols];
            }
            else
            {
                // An empty grid makes the scatter and bonus loops run zero times.
                reelResults = new SymbolDefinition[0, 0];
            }
        }

        private void Start()
        {
            // Order: the text fields are drawn first, then the reels get the database and default
            // material, win line objects are hidden and the leave button is enabled.
            UpdateUI();
            UpdateFreeSpinsUI();
            InitializeReels();
            HideAllWinLineDisplays();
            SetLeaveButtonInteractable(true);
        }
        
        private void Update()
        {
            if (allowSpaceToSpin && Input.GetKeyDown(KeyCode.Space))
            {
                // Goes through Spin, so the same spinning, bonus and balance guards apply to the
                // key.
                Spin();
            }
        }

        private void InitializeReels()
        {
            if (reels == null) return;
            
            foreach (var reel in reels)
            {
                if (reel != null)
                {
                    // Initialize runs before SetMaterial so the reel has its symbols before the
                    // default material is applied.
                    reel.Initialize(symbolDatabase);
                    // Set default material on all symbols
                    reel.SetMaterial(defaultSymbolMaterial);
                }
            }
        }

        // ============================================
        // SPIN LOGIC
        // ============================================

        public void Spin()
        {
            // Both guards also drop the free-spin chain calls made while a spin runs or a bonus
            // game is open; EndBonusGame restarts that chain.
            if (isSpinning) return;
            if (inBonusGame) return;
            if (reels == null || reels.Length == 0)
            {
                Debug.LogError("[SlotMachine] No reels assigned!");
                return;
            }

            // With free spins left the spin costs 0. Otherwise it costs the current bet, e.g. 25.
            int cost = freeSpinsRemaining > 0 ? 0 : CurrentBet;
            
            // A balance of 20 against a cost of 25 refuses the spin with no state changed.
            if (PlayerBalanceInternal < cost)
            {
                Debug.Log("[SlotMachine] Not enough balance to spin!");
                return;
            }

            // Roll for forced loss
            forceNoWin = UnityEngine.Random.value < noWinChance;
            // StartCoroutine runs SpinSequence up to its first yield before returning, so
            // isSpinning is already true when Spin returns.
            StartCoroutine(SpinSequence(cost));
        }

        private IEnumerator SpinSequence(int cost)
        {
            isSpinning = true;
            // Captured before the decrement below, so the last free spin still gets
            // freeSpinsMultiplier.
            bool freeSpin = freeSpinsRemaining > 0;
            totalWinThisSpin = 0;
            currentWins.Clear();
            // The leave button stays disabled from here until the results are paid.
            SetLeaveButtonInteractable(false);

            // Deduct cost
            PlayerBalanceInternal -= cost;
            
            // Use free spin
            if (freeSpinsRemaining > 0)
            {
                // The free spin is consumed up front; freeSpin keeps this spin's own multiplier.
                freeSpinsRemaining--;
                UpdateFreeSpinsUI();
            }

            // Drawn after the decrement and total reset: the win text is blanked and the bet text
            // shows "FREE SPIN!" only if spins remain.
            UpdateUI();
            // Stops the previous spin's cycling win-line coroutine so it cannot highlight symbols
            // on spinning reels.
            ClearWinDisplay();

            OnSpinStarted?.Invoke();
            PlaySound(spinSound);

            // Start all reels spinning
            if (spinningSymbolMaterial != null)
                SetAllSymbolsMaterial(spinningSymbolMaterial);

            foreach (var reel in reels)
            {
                if (reel != null)
                    reel.StartSpin();
            }

            // If forcing loss, set up the target symbols
            if (forceNoWin && reels.Length >= 2 && reels[0] != null && reels[1] != null)
            {
                // Get what reel 0's position is targeting, then make reel 1 NOT target that
                // This creates an immediate "near miss" feel rather than changing mid-stream
                
                var reel0Symbols = reels[0].GetPlannedStopSymbols();
                
                // Reel 1 is steered only when reel 0 reports its planned stop symbols.
                if (reel0Symbols != null)
                {
                    // Tell reel 1 to stop on a different symbol at each visible position
                    reels[1].SetTargetDifferentFrom(reel0Symbols);
                }
            }

            // Stop reels one by one
            yield return new WaitForSeconds(0.5f); // Minimum spin time

            // Reels stop strictly left to right, each waiting for the one before it.
            for (int i = 0; i < reels.Length; i++)
            {
                if (reels[i] != null)
                {
                    reels[i].StopSpin();
                    
                    // Wait for reel to physically stop (with timeout safeguard)
                    float timeout = 3f;
                    float elapsed = 0f;
                    while (reels[i].IsSpinning && elapsed < timeout)
                    {
                        elapsed += Time.deltaTime;
                        yield return null;
                    }
                    
                    // Each reel drops the spinning material as soon as it stops, not after all
                    // reels stop.
                    if (defaultSymbolMaterial != null)
                        reels[i].SetMaterial(defaultSymbolMaterial);
                    
                    PlaySound(reelStopSound);
                }

                // No pause after the last reel: five reels at 0.3 add four pauses, 1.2 seconds,
                // besides the 0.5 minimum and the stop waits.
                if (i < reels.Length - 1)
                    yield return new WaitForSeconds(reelStopDelay);
            }

            // Wait for all reels to fully stop
            yield return new WaitForSeconds(winCelebrationDelay);

            // Gather results
            GatherResults();

            // Evaluate wins
            EvaluateWins();

            // Check for bonus features (skip if rigged to lose)
            if (!forceNoWin)
                CheckBonusFeatures();

            // Apply wins
            if (totalWinThisSpin > 0)
            {
                // Apply free spin multiplier
                if (freeSpin)
                    totalWinThisSpin *= freeSpinsMultiplier;

                // Paid after the multiplier: a 40 total on a free spin with multiplier 2 adds 80.
                PlayerBalanceInternal += totalWinThisSpin;
                
                // Play win sound and fire events based on win tier
                int multiplier = CurrentBet > 0 ? totalWinThisSpin / CurrentBet : 0;
                
                if (multiplier >= 50)
                {
                    PlaySound(jackpotSound);
                    OnJackpot?.Invoke(totalWinThisSpin);
                }
                else if (multiplier >= 10)
                {
                    PlaySound(bigWinSound);
                    OnBigWin?.Invoke(totalWinThisSpin);
                }
                else
                {
                    PlaySound(winSound);
                    OnWin?.Invoke(totalWinThisSpin);
                }

                // Display winning lines
                if (currentWins.Count > 0)
                {
                    // Only payline wins start the display; a scatter-only win pays without showing
                    // any line.
                    winLineDisplayCoroutine = StartCoroutine(DisplayWinLines());
                }
            }

            UpdateUI();
            // isSpinning is cleared before the chaining below so the chained Spin call passes its
            // guard. nextAutoSpinTime holds the polling routine back for autoSpinDelay.
            isSpinning = false;
            if (autoSpinEnabled) nextAutoSpinTime = Time.time + autoSpinDelay;
            SetLeaveButtonInteractable(true);

            OnSpinEnded?.Invoke();
            OnBalanceChanged?.Invoke();

            // Auto spin continues
            if (autoSpinEnabled && PlayerBalanceInternal >= CurrentBet)
            {
                // autoSpinEnabled is checked again because ToggleAutoSpin may turn it off during
                // the wait.
                yield return new WaitForSeconds(autoSpinDelay);
                if (autoSpinEnabled) Spin();
            }
            else if (freeSpinsRemaining > 0)
            {
                // Free spins chain whether or not auto spin is on. Spin drops the call while a
                // bonus game is open.
                yield return new WaitForSeconds(autoSpinDelay);
                Spin();
            }
            
            // Update free spins UI in case we just used our last spin
            UpdateFreeSpinsUI();
        }

        /// <summary>
        /// Started by ToggleAutoSpin only when no spin is running; if toggled on mid-spin, the end
        /// of SpinSequence carries auto spin on instead. The loop ends by itself once
        /// autoSpinEnabled is false.
        /// </summary>
        private IEnumerator AutoSpinRoutine()
        {
            while (autoSpinEnabled)
            {
                // Polls every 0.1s and spins only when idle and autoSpinDelay after the last auto
                // spin, alongside the chaining done at the end of SpinSequence.
                if (!isSpinning && PlayerBalanceInternal >= CurrentBet && Time.time >= nextAutoSpinTime)
                {
                    Spin();
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        // ============================================
        // WIN EVALUATION
        // ============================================

        private void GatherResults()
        {
            // Copies each reel's visible symbols into its column. A null reel's column keeps
            // whatever it held before, since the grid is never cleared.
            if (reels == null) return;
            
            for (int r = 0; r < reels.Length; r++)
            {
                if (reels[r] == null) continue;
                
                var reelSymbols = reels[r].GetVisibleSymbols();
                // Stops at the shorter of the reel's symbol array and the grid's row count.
                for (int p = 0; p < reelSymbols.Length && p < reelResults.GetLength(1); p++)
                {
                    reelResults[r, p] = reelSymbols[p];
                }
            }
        }

        /// <summary>
        /// Each non-null line result is both listed for display and added to the spin total;
        /// scatter pay is added after all lines.
        /// </summary>
        private void EvaluateWins()
        {
            if (winLines == null) return;
            
            foreach (var winLine in winLines)
            {
                if (winLine == null) continue;
                
                var result = EvaluateLine(winLine);
                if (result != null)
                {
                    currentWins.Add(result);
                    totalWinThisSpin += result.WinAmount;
                }
            }
            
            // Check scatter wins (anywhere on screen)
            CheckScatterWins();
        }

        /// <summary>
        /// Example: line symbols W, A, W, A, B with A's minMatchCount 3 give matchSymbol A,
        /// matchCount 4 and wildCount 2. With WildMultiplier 2 the multiplier is 4, and the win is
        /// A's payout for 4 times the bet times 4.
        /// </summary>
        private WinResult EvaluateLine(WinLine line)
        {
            if (line == null || !line.IsValidForReelCount(reels.Length)) return null;
            
            // Get symbols along this line
            var lineSymbols = new SymbolDefinition[reels.Length];
            for (int r = 0; r < reels.Length; r++)
            {
                int pos = line.positions[r];
                // A position outside the grid leaves that entry null, which ends the left-to-right
                // count at that reel.
                if (pos >= 0 && pos < reelResults.GetLength(1))
                {
                    lineSymbols[r] = reelResults[r, pos];
                }
            }

            // Find the first non-wild symbol to match against
            SymbolDefinition matchSymbol = null;
            // Takes the first non-wild symbol anywhere on the line, so W, B, A matches against B.
            foreach (var sym in lineSymbols)
            {
                if (sym != null && !sym.isWild)
                {
                    matchSymbol = sym;
                    break;
                }
            }

            // Lines of only wilds or nulls pay nothing.
            if (matchSymbol == null) return null; // All wilds

            // Count consecutive matches from left
            int matchCount = 0;
            int wildCount = 0;
            
            for (int i = 0; i < lineSymbols.Length; i++)
            {
                var sym = lineSymbols[i];
                if (sym == null) break;
                
                if (sym.isWild)
                {
                    matchCount++;
                    wildCount++;
                }
                else if (sym == matchSymbol || sym.symbolId == matchSymbol.symbolId)
                {
                    matchCount++;
                }
                else
                {
                    break; // No match, stop counting
                }
            }

            // Check if meets minimum match count
            int requiredMatches = matchSymbol.minMatchCount;
            // A run shorter than the matched symbol's minMatchCount pays nothing and returns null.
            if (matchCount >= requiredMatches)
            {
                int baseWin = matchSymbol.GetPayout(matchCount);
                
                // Apply wild multiplier if wilds were involved
                int multiplier = 1;
                if (wildCount > 0 && symbolDatabase.WildMultiplier > 1)
                {
                    // The multiplier grows per wild in the run: WildMultiplier 3 with 2 wilds
                    // gives 9.
                    multiplier = Mathf.RoundToInt(Mathf.Pow(symbolDatabase.WildMultiplier, wildCount));
                }
                
                // Payouts are per unit of the current bet, so the same line pays five times as
                // much at bet 5 as at bet 1.
                int totalWin = baseWin * CurrentBet * multiplier;

                return new WinResult
                {
                    Line = line,
                    Symbol = matchSymbol,
                    MatchCount = matchCount,
                    WildCount = wildCount,
                    BaseWin = baseWin,
                    Multiplier = multiplier,
                    WinAmount = totalWin
                };
            }

            return null;
        }

        /// <summary>
        /// Each scatter symbol in the database is counted by reference across every grid cell, with
        /// no payline involved. If the count reaches its minMatchCount, its payout for that count
        /// times the bet is added to the total with no WinResult.
        /// </summary>
        private void CheckScatterWins()
        {
            if (symbolDatabase == null) return;
            
            foreach (var symbol in symbolDatabase.Symbols)
            {
                if (symbol == null || !symbol.isScatter) continue;

                int count = 0;
                // Count scatters across ALL positions
                for (int r = 0; r < reelResults.GetLength(0); r++)
                {
                    for (int p = 0; p < reelResults.GetLength(1); p++)
                    {
                        if (reelResults[r, p] == symbol)
                            count++;
                    }
                }

                if (count >= symbol.minMatchCount)
                {
                    int scatterWin = symbol.GetPayout(count) * CurrentBet;
                    totalWinThisSpin += scatterWin;
                }
            }
        }

        // ============================================
        // BONUS FEATURES
        // ============================================

        private void CheckBonusFeatures()
        {
            // These counts lump all scatter-flagged symbols together, unlike the per-symbol count
            // in CheckScatterWins. Two of one scatter and one of another make 3 here and can
            // trigger free spins even though neither pays on its own.
            int scatterCount = 0;
            int bonusCount = 0;

            for (int r = 0; r < reelResults.GetLength(0); r++)
            {
                for (int p = 0; p < reelResults.GetLength(1); p++)
                {
                    var symbol = reelResults[r, p];
                    if (symbol == null) continue;
                    
                    if (symbol.isScatter) scatterCount++;
                    if (symbol.isBonus) bonusCount++;
                }
            }

            // Free spins trigger
            if (scatterCount >= scattersForFreeSpins)
            {
                // Adds to the spins already left, so a retrigger during free spins stacks.
                TriggerFreeSpins(freeSpinsAwarded);
            }

            // Bonus game trigger
            if (bonusCount >= bonusSymbolsForPickGame)
            {
                TriggerBonusGame();
            }
        }

        private void TriggerFreeSpins(int spins)
        {
            freeSpinsRemaining += spins;
            PlaySound(bonusTriggeredSound);
            OnFreeSpinsTriggered?.Invoke();
            UpdateFreeSpinsUI();
        }

        /// <summary>
        /// GetPersistentEventCount counts only listeners assigned in the Inspector. Listeners added
        /// from code with AddListener do not count, and with none assigned in the Inspector the
        /// bonus game is skipped.
        /// </summary>
        private void TriggerBonusGame()
        {
            // Skip if no listeners attached to bonus event
            if (OnBonusGameTriggered == null || OnBonusGameTriggered.GetPersistentEventCount() == 0)
            {
                Debug.Log("[SlotMachine] Bonus symbols appeared but no bonus game handler assigned - skipping");
                return;
            }
            
            // While set, Spin refuses every call, including the free-spin chain, until
            // EndBonusGame clears it.
            inBonusGame = true;
            PlaySound(bonusTriggeredSound);
            OnBonusGameTriggered?.Invoke();
            // Your bonus game system handles the rest and should call EndBonusGame() when done
        }

        /// <summary>Call this from your bonus game when it's complete</summary>
        public void EndBonusGame()
        {
            // Called by the bonus handler; any free spins left resume here with a new Spin.
            inBonusGame = false;
            // The free spin chained while the bonus game blocked spinning goes on now.
            if (freeSpinsRemaining > 0) Spin();
        }

        // ============================================
        // WIN LINE DISPLAY
        // ============================================

        private IEnumerator DisplayWinLines()
        {
            // A single win is shown once. Two or more cycle without end, each for
            // winLineDisplayTime, until ClearWinDisplay stops the coroutine at the next spin.
            do
            {
                foreach (var win in currentWins)
                {
                    ShowWinLine(win);
                    HighlightWinningSymbols(win);
                    yield return new WaitForSeconds(winLineDisplayTime);
                    HideAllWinLineDisplays();
                    ClearSymbolHighlights();
                }
            } while (currentWins.Count > 1); // Loop if multiple wins
        }

        private void ShowWinLine(WinResult win)
        {
            if (win == null || win.Line == null) return;
            if (winLines == null || winLineDisplayObjects == null) return;
            
            // Finds the line by reference in winLines; its index selects the matching display
            // object.
            int lineIndex = System.Array.IndexOf(winLines, win.Line);
            if (lineIndex >= 0 && lineIndex < winLineDisplayObjects.Length && winLineDisplayObjects[lineIndex] != null)
            {
                winLineDisplayObjects[lineIndex].SetActive(true);
            }
        }

        private void HideAllWinLineDisplays()
        {
            if (winLineDisplayObjects == null) return;
            
            foreach (var obj in winLineDisplayObjects)
            {
                if (obj != null) obj.SetActive(false);
            }
        }

        private void HighlightWinningSymbols(WinResult win)
        {
            if (win == null || win.Line == null || win.Line.positions == null) return;
            if (reels == null) return;
            
            // Only highlight the matching symbols
            for (int r = 0; r < win.MatchCount && r < reels.Length && r < win.Line.positions.Length; r++)
            {
                int pos = win.Line.positions[r];
                if (reels[r] != null)
                {
                    reels[r].HighlightSymbol(pos, winningSymbolMaterial);
                }
            }
        }

        private void ClearSymbolHighlights()
        {
            if (reels == null) return;
            
            foreach (var reel in reels)
            {
                if (reel != null)
                    reel.ClearHighlights(defaultSymbolMaterial);
            }
        }
        
        /// <summary>
        /// Called at spin start, so the previous spin's display never overlaps the new spin.
        /// </summary>
        private void ClearWinDisplay()
        {
            if (winLineDisplayCoroutine != null)
            {
                StopCoroutine(winLineDisplayCoroutine);
                winLineDisplayCoroutine = null;
            }
            HideAllWinLineDisplays();
            ClearSymbolHighlights();
        }

        private void SetAllSymbolsMaterial(Material mat)
        {
            if (mat == null || reels == null) return;
            
            foreach (var reel in reels)
            {
                if (reel != null)
                    reel.SetMaterial(mat);
            }
        }

        // ============================================
        // UI UPDATES
        // ============================================

        private void UpdateUI()
        {
            if (betText != null)
            {
                // While free spins remain, the bet amount is replaced by a fixed label.
                string text = InFreeSpins 
                    ? $"FREE SPIN!" 
                    : string.Format(betFormat, CurrentBet);
                betText.text = text;
            }

            if (winText != null)
            {
                // A total of 1500 shows as "WIN: $1,500" with the default format; a zero total
                // blanks the field.
                winText.text = totalWinThisSpin > 0 
                    ? string.Format(winFormat, totalWinThisSpin) 
                    : "";
            }

            // Balance is updated directly via PlayerBalanceInternal setter
        }
        
        private void UpdateFreeSpinsUI()
        {
            // The panel, background and counter all follow the same remaining-spins check.
            bool showing = freeSpinsRemaining > 0;
            
            if (freeSpinsPanel != null)
            {
                freeSpinsPanel.SetActive(showing);
            }
            
            if (freeSpinsBackground != null)
            {
                freeSpinsBackground.SetActive(showing);
            }
            
            if (freeSpinsRemainingText != null)
            {
                if (showing)
                    freeSpinsRemainingText.text = freeSpinsRemaining.ToString();
                else
                    freeSpinsRemainingText.text = "";
            }
        }

        // ============================================
        // UTILITY
        // ============================================
        
        private void SetLeaveButtonInteractable(bool interactable)
        {
            if (leaveButton != null)
            {
                leaveButton.interactable = interactable;
            }
        }
        
        public void IncreaseBet()
        {
            // Bet changes are refused mid-spin, which keeps CurrentBet fixed between cost, payout
            // and tier. The index stops at the last amount.
            if (isSpinning) return;
            PlayButtonSound();
            currentBetIndex = Mathf.Min(currentBetIndex + 1, betAmounts.Length - 1);
            UpdateUI();
        }

        public void DecreaseBet()
        {
            if (isSpinning) return;
            PlayButtonSound();
            currentBetIndex = Mathf.Max(currentBetIndex - 1, 0);
            UpdateUI();
        }

        public void MaxBet()
        {
            if (isSpinning) return;
            PlayButtonSound();
            currentBetIndex = betAmounts.Length - 1;
            UpdateUI();
        }

        /// <summary>
        /// Not guarded by isSpinning, unlike the bet buttons; turning it off also stops the polling
        /// coroutine.
        /// </summary>
        public void ToggleAutoSpin()
        {
            PlayButtonSound();
            autoSpinEnabled = !autoSpinEnabled;
            
            if (autoSpinEnabled && !isSpinning)
            {
                autoSpinCoroutine = StartCoroutine(AutoSpinRoutine());
            }
            else if (!autoSpinEnabled && autoSpinCoroutine != null)
            {
                StopCoroutine(autoSpinCoroutine);
                autoSpinCoroutine = null;
            }
        }

        /// <summary>Call this from cashout or earnings receiver to add money to balance</summary>
        public void AddCredits(int amount)
        {
            // The amount is added as given, negative values included, and written back to the text
            // field.
            PlayerBalanceInternal += amount;
            UpdateUI();
            OnBalanceChanged?.Invoke();
        }
        
        /// <summary>Cash out and return total credits for earnings event</summary>
        public int CashOut()
        {
            // Returns the balance parsed from the text, then zeroes the field.
            int winnings = PlayerBalanceInternal;
            PlayerBalanceInternal = 0;
            UpdateUI();
            OnBalanceChanged?.Invoke();
            return winnings;
        }
        
        /// <summary>Returns true if player can safely leave the machine</summary>
        public bool CanLeave()
        {
            return !isSpinning;
        }

        private void PlaySound(AudioClip clip)
        {
            if (audioSource != null && clip != null)
            {
                // PlayOneShot lets clips overlap, so reel stops and win sounds can play together.
                audioSource.PlayOneShot(clip);
            }
        }
        
        private void PlayButtonSound()
        {
            PlaySound(buttonClickSound);
        }
    }
}
