/*
 * Handles the presentation and win bookkeeping around a free-spins round that the slot machine
 * starts. Awake subscribes to the machine's trigger and spin-ended events, and OnDestroy removes
 * the same handlers. A trigger either starts a round, showing an intro before the round UI, or,
 * while a round is running, shows a retrigger banner. After each spin in a round the win is
 * derived from the balance change and the counters are refreshed. Once the machine reports no
 * spins left, an outro shows the total before OnFreeSpinsEnd fires; this class only reads the spin
 * count.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace SlotMachineMinigame
{
    /// <summary>
    /// Handles Free Spins feature with 2x multiplier mode.
    /// Triggers award additional spins with boosted wins.
    /// </summary>
    public class FreeSpinsFeature : MonoBehaviour
    {
        [Header("=== REFERENCES ===")]
        [SerializeField] private SlotMachine slotMachine;

        [Header("=== UI ===")]
        [SerializeField] private GameObject freeSpinsPanel;
        [SerializeField] private TMP_Text freeSpinsCountText;
        [SerializeField] private TMP_Text freeSpinsTotalWinText;
        [SerializeField] private TMP_Text multiplierText;
        [SerializeField] private GameObject freeSpinsIndicator;

        [Header("=== INTRO ANIMATION ===")]
        [SerializeField] private GameObject introPanel;
        [SerializeField] private float introDisplayTime = 3f;
        [SerializeField] private TMP_Text introText;

        [Header("=== OUTRO ANIMATION ===")]
        [SerializeField] private GameObject outroPanel;
        [SerializeField] private float outroDisplayTime = 4f;
        [SerializeField] private TMP_Text outroTotalWinText;

        [Header("=== AUDIO ===")]
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip freeSpinsTriggeredSound;
        [SerializeField] private AudioClip freeSpinsEndSound;
        [SerializeField] private AudioClip freeSpinSpinSound;

        [Header("=== EVENTS ===")]
        public UnityEvent OnFreeSpinsStart;
        public UnityEvent OnFreeSpinsEnd;

        // Runtime
        private bool inFreeSpins;
        /// <summary>
        /// Sum of positive balance gains since the round began; subtracting it in OnSpinEnded makes
        /// each spin's gain count once.
        /// </summary>
        private int freeSpinsTotalWin;
        /// <summary>
        /// Balance captured when the round begins, which every win is measured against.
        /// </summary>
        private int startingBalance;

        public bool InFreeSpins => inFreeSpins;

        private void Awake()
        {
            // Hide UI initially
            if (freeSpinsPanel != null) freeSpinsPanel.SetActive(false);
            if (introPanel != null) introPanel.SetActive(false);
            if (outroPanel != null) outroPanel.SetActive(false);
            if (freeSpinsIndicator != null) freeSpinsIndicator.SetActive(false);

            // Listen for free spins trigger
            if (slotMachine != null)
            {
                // Listeners are added only if slotMachine is assigned; OnDestroy removes the same
                // pair.
                slotMachine.OnFreeSpinsTriggered.AddListener(OnFreeSpinsTriggered);
                slotMachine.OnSpinEnded.AddListener(OnSpinEnded);
            }
        }

        private void OnDestroy()
        {
            if (slotMachine != null)
            {
                slotMachine.OnFreeSpinsTriggered.RemoveListener(OnFreeSpinsTriggered);
                slotMachine.OnSpinEnded.RemoveListener(OnSpinEnded);
            }
        }

        private void OnFreeSpinsTriggered()
        {
            // A trigger during a running round keeps the balance baseline and the running total;
            // it only shows the banner and refreshes the counters.
            if (inFreeSpins)
            {
                // Retrigger! Add more spins
                StartCoroutine(ShowRetrigger());
            }
            else
            {
                StartCoroutine(StartFreeSpins());
            }
        }

        private IEnumerator StartFreeSpins()
        {
            // Set before the first yield, so it takes effect in the trigger's own frame and spins
            // that end while the intro shows are already counted.
            inFreeSpins = true;
            startingBalance = slotMachine.PlayerBalance;
            freeSpinsTotalWin = 0;

            // Play trigger sound
            PlaySound(freeSpinsTriggeredSound);

            // Show intro
            if (introPanel != null)
            {
                introPanel.SetActive(true);
                if (introText != null)
                {
                    introText.text = $"🎰 FREE SPINS! 🎰\n\n{slotMachine.FreeSpinsRemaining} Free Spins\nwith 2x Multiplier!";
                }
                // The round UI and OnFreeSpinsStart wait for this delay, and happen at once if
                // introPanel is unassigned.
                yield return new WaitForSeconds(introDisplayTime);
                introPanel.SetActive(false);
            }

            // Show free spins UI
            if (freeSpinsPanel != null) freeSpinsPanel.SetActive(true);
            if (freeSpinsIndicator != null) freeSpinsIndicator.SetActive(true);
            UpdateUI();

            OnFreeSpinsStart?.Invoke();
        }

        private IEnumerator ShowRetrigger()
        {
            PlaySound(freeSpinsTriggeredSound);

            if (introPanel != null)
            {
                introPanel.SetActive(true);
                if (introText != null)
                {
                    introText.text = $"🔄 RETRIGGER! 🔄\n\n+{10} More Free Spins!";
                }
                yield return new WaitForSeconds(2f);
                introPanel.SetActive(false);
            }

            UpdateUI();
        }

        private void OnSpinEnded()
        {
            if (!inFreeSpins) return;

            // Calculate total won
            int currentBalance = slotMachine.PlayerBalance;
            // Example: with a baseline of 1000 and 50 won so far, a balance of 1080 gives 1080 −
            // 1000 − 50 = 30, so the total becomes 80; a balance of 1040 gives −10, which adds
            // nothing.
            int won = currentBalance - startingBalance - freeSpinsTotalWin;
            if (won > 0)
            {
                freeSpinsTotalWin += won;
            }

            UpdateUI();

            // Check if free spins ended
            if (slotMachine.FreeSpinsRemaining <= 0)
            {
                StartCoroutine(EndFreeSpins());
            }
        }

        private IEnumerator EndFreeSpins()
        {
            // Cleared before any yield, so later spin-ended events are ignored and a trigger
            // during the outro starts a fresh round rather than a retrigger.
            inFreeSpins = false;

            // Hide free spins UI
            if (freeSpinsPanel != null) freeSpinsPanel.SetActive(false);
            if (freeSpinsIndicator != null) freeSpinsIndicator.SetActive(false);

            PlaySound(freeSpinsEndSound);

            // Show outro
            if (outroPanel != null)
            {
                outroPanel.SetActive(true);
                if (outroTotalWinText != null)
                {
                    outroTotalWinText.text = $"🎊 FREE SPINS COMPLETE! 🎊\n\nTotal Won:\n${freeSpinsTotalWin:N0}";
                }
                // OnFreeSpinsEnd fires only after this wait, or at once if outroPanel is
                // unassigned.
                yield return new WaitForSeconds(outroDisplayTime);
                outroPanel.SetActive(false);
            }

            OnFreeSpinsEnd?.Invoke();
        }

        private void UpdateUI()
        {
            if (freeSpinsCountText != null)
            {
                freeSpinsCountText.text = $"Free Spins: {slotMachine.FreeSpinsRemaining}";
            }

            if (freeSpinsTotalWinText != null)
            {
                freeSpinsTotalWinText.text = $"Won: ${freeSpinsTotalWin:N0}";
            }

            if (multiplierText != null)
            {
                multiplierText.text = "2x MULTIPLIER!";
            }
        }

        /// <summary>
        /// Either the source or the clip may be unassigned, and the sound is then skipped.
        /// </summary>
        private void PlaySound(AudioClip clip)
        {
            if (audioSource != null && clip != null)
                audioSource.PlayOneShot(clip);
        }
    }
}
