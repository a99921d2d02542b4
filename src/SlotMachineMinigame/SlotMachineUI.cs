/*
 * Connects the on-screen buttons to the slot machine's commands and answers its win events with
 * visual effects. Every frame it polls the machine's state to set which buttons can be pressed,
 * the spin and auto-spin labels and colors, and the free-spin counter. Win, big-win and jackpot
 * events play particles and count the amount up in bigWinText; the two larger events also show a
 * banner that hides itself and shake a transform. Each timed effect keeps its coroutine handle, so
 * a new event stops the previous run of the same effect before starting again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SlotMachineMinigame
{
    /// <summary>
    /// UI controller for the slot machine.
    /// Handles button interactions and visual feedback.
    /// </summary>
    public class SlotMachineUI : MonoBehaviour
    {
        [Header("=== REFERENCES ===")]
        [SerializeField] private SlotMachine slotMachine;

        [Header("=== BUTTONS ===")]
        [SerializeField] private Button spinButton;
        [SerializeField] private Button maxBetButton;
        [SerializeField] private Button increaseBetButton;
        [SerializeField] private Button decreaseBetButton;
        [SerializeField] private Button autoSpinButton;

        [Header("=== BUTTON VISUALS ===")]
        [SerializeField] private TMP_Text spinButtonText;
        [SerializeField] private TMP_Text autoSpinButtonText;
        [SerializeField] private Color spinButtonNormalColor = Color.green;
        [SerializeField] private Color spinButtonDisabledColor = Color.gray;
        [SerializeField] private Color autoSpinActiveColor = Color.yellow;
        [SerializeField] private Image spinButtonImage;

        [Header("=== WIN DISPLAY ===")]
        [SerializeField] private TMP_Text bigWinText;
        [SerializeField] private GameObject bigWinPanel;
        [SerializeField] private ParticleSystem winParticles;
        [SerializeField] private ParticleSystem bigWinParticles;
        [SerializeField] private ParticleSystem jackpotParticles;

        [Header("=== WIN COUNTER ANIMATION ===")]
        [SerializeField] private float winCountDuration = 1.5f;
        /// <summary>
        /// Maps time progress 0..1 to the share 0..1 of the amount shown.
        /// </summary>
        [SerializeField] private AnimationCurve winCountCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        [Header("=== SCREEN SHAKE ===")]
        [SerializeField] private Transform shakeTarget;
        /// <summary>
        /// Largest offset, in local units, at the start of a shake; it shrinks to 0 over the
        /// duration.
        /// </summary>
        [SerializeField] private float shakeIntensity = 5f;
        [SerializeField] private float shakeDuration = 0.3f;

        [Header("=== FREE SPINS INDICATOR ===")]
        [SerializeField] private GameObject freeSpinsIndicator;
        [SerializeField] private TMP_Text freeSpinsCountText;

        private Coroutine winCountCoroutine;
        private Coroutine shakeCoroutine;
        private Coroutine hideBigWinCoroutine;
        /// <summary>
        /// Rest position of the shake target; every shake offsets from it and returns to it.
        /// </summary>
        private Vector3 originalShakePosition;

        private void Awake()
        {
            if (shakeTarget != null)
            {
                // Captured before any shake moves the target, so it holds the resting position.
                originalShakePosition = shakeTarget.localPosition;
            }

            if (bigWinPanel != null)
            {
                // The banner starts hidden and appears only through ShowBigWinDisplay.
                bigWinPanel.SetActive(false);
            }
        }

        private void Start()
        {
            // Setup button listeners
            if (spinButton != null)
            {
                spinButton.onClick.AddListener(OnSpinClicked);
            }

            if (maxBetButton != null)
            {
                // Bet buttons call the machine directly, with no handler in this class.
                maxBetButton.onClick.AddListener(slotMachine.MaxBet);
            }

            if (increaseBetButton != null)
            {
                increaseBetButton.onClick.AddListener(slotMachine.IncreaseBet);
            }

            if (decreaseBetButton != null)
            {
                decreaseBetButton.onClick.AddListener(slotMachine.DecreaseBet);
            }

            if (autoSpinButton != null)
            {
                autoSpinButton.onClick.AddListener(OnAutoSpinClicked);
            }

            // Subscribe to slot machine events
            if (slotMachine != null)
            {
                // OnSpinStarted and OnSpinEnded are subscribed, but their handlers are empty.
                slotMachine.OnSpinStarted.AddListener(OnSpinStarted);
                slotMachine.OnSpinEnded.AddListener(OnSpinEnded);
                slotMachine.OnWin.AddListener(OnWin);
                slotMachine.OnBigWin.AddListener(OnBigWin);
                slotMachine.OnJackpot.AddListener(OnJackpot);
            }
        }

        private void Update()
        {
            // Polling each frame keeps the controls in step with the machine without an event for
            // every state change.
            UpdateButtonStates();
            UpdateFreeSpinsIndicator();
        }

        /// <summary>
        /// Updates button enabled/disabled states based on game state.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (slotMachine == null) return;

            // Spinning always blocks; otherwise the balance must cover the bet unless free spins
            // are active. With balance 40 and bet 50 the button is disabled in normal play but not
            // during free spins.
            bool canSpin = !slotMachine.IsSpinning &&
                          (slotMachine.PlayerBalance >= slotMachine.CurrentBet || slotMachine.InFreeSpins);

            if (spinButton != null)
            {
                spinButton.interactable = canSpin;
            }

            if (spinButtonImage != null)
            {
                spinButtonImage.color = canSpin ? spinButtonNormalColor : spinButtonDisabledColor;
            }

            if (spinButtonText != null)
            {
                // The free-spin label takes priority, so it shows even while a free spin is
                // running.
                if (slotMachine.InFreeSpins)
                {
                    spinButtonText.text = "FREE SPIN!";
                }
                else if (slotMachine.IsSpinning)
                {
                    spinButtonText.text = "SPINNING...";
                }
                else
                {
                    spinButtonText.text = "SPIN";
                }
            }

            // Bet buttons are disabled during spins and free spins
            bool canChangeBet = !slotMachine.IsSpinning && !slotMachine.InFreeSpins;

            if (maxBetButton != null)
                maxBetButton.interactable = canChangeBet;
            if (increaseBetButton != null)
                increaseBetButton.interactable = canChangeBet;
            if (decreaseBetButton != null)
                decreaseBetButton.interactable = canChangeBet;

            // Auto spin button feedback
            if (autoSpinButtonText != null)
            {
                // Label and tint follow AutoSpinEnabled each frame, whatever toggled it.
                autoSpinButtonText.text = slotMachine.AutoSpinEnabled ? "STOP AUTO" : "AUTO SPIN";
            }

            if (autoSpinButton != null && autoSpinButton.targetGraphic != null)
            {
                autoSpinButton.targetGraphic.color = slotMachine.AutoSpinEnabled ? autoSpinActiveColor : Color.white;
            }
        }

        /// <summary>
        /// Updates free spins indicator.
        /// </summary>
        private void UpdateFreeSpinsIndicator()
        {
            if (slotMachine == null) return;

            bool showFreeSpins = slotMachine.InFreeSpins;

            // SetActive is called only when the state changes, not every frame.
            if (freeSpinsIndicator != null && freeSpinsIndicator.activeSelf != showFreeSpins)
            {
                freeSpinsIndicator.SetActive(showFreeSpins);
            }

            // The count is written only while free spins run; the last text stays once the
            // indicator hides.
            if (freeSpinsCountText != null && showFreeSpins)
            {
                freeSpinsCountText.text = $"Free Spins: {slotMachine.FreeSpinsRemaining}";
            }
        }

        /// <summary>
        /// Called when spin button is clicked.
        /// </summary>
        private void OnSpinClicked()
        {
            // With no machine assigned, the click does nothing.
            slotMachine?.Spin();
        }

        /// <summary>
        /// Called when auto spin button is clicked.
        /// </summary>
        private void OnAutoSpinClicked()
        {
            slotMachine?.ToggleAutoSpin();
        }

        /// <summary>
        /// Called when a spin starts.
        /// </summary>
        private void OnSpinStarted()
        {
        }

        /// <summary>
        /// Called when a spin ends.
        /// </summary>
        private void OnSpinEnded()
        {
        }

        /// <summary>
        /// Called when a win is achieved.
        /// </summary>
        private void OnWin(int amount)
        {
            if (winParticles != null)
            {
                winParticles.Play();
            }

            // A plain win shows no banner, yet the count is still written into bigWinText under
            // whatever first line it holds.
            AnimateWinCount(amount);
        }

        /// <summary>
        /// Called when a big win occurs.
        /// </summary>
        private void OnBigWin(int amount)
        {
            // The banner text is written before AnimateWinCount so the count routine reads "BIG
            // WIN!" as its message line.
            ShowBigWinDisplay(amount, "BIG WIN!");

            if (bigWinParticles != null)
            {
                bigWinParticles.Play();
            }

            TriggerScreenShake(shakeDuration, shakeIntensity);
            AnimateWinCount(amount);
        }

        /// <summary>
        /// Called when jackpot is won.
        /// </summary>
        private void OnJackpot(int amount)
        {
            ShowBigWinDisplay(amount, "🎰 JACKPOT! 🎰");

            if (jackpotParticles != null)
            {
                jackpotParticles.Play();
            }

            // A jackpot shakes twice as long and half again as hard: with the defaults, 0.6 s at
            // strength 7.5.
            TriggerScreenShake(shakeDuration * 2, shakeIntensity * 1.5f);
            AnimateWinCount(amount);
        }

        /// <summary>
        /// Shows the big win display panel.
        /// </summary>
        private void ShowBigWinDisplay(int amount, string message)
        {
            if (bigWinPanel == null) return;

            bigWinPanel.SetActive(true);

            if (bigWinText != null)
            {
                // N0 adds group separators and drops decimals, so 12500 shows as "$12,500" in an
                // English culture.
                bigWinText.text = $"{message}\n${amount:N0}";
            }

            // Auto-hide after delay, counted from the latest big win
            if (hideBigWinCoroutine != null) StopCoroutine(hideBigWinCoroutine);
            // Restarting the timer keeps the banner up for 3 s after the latest big win rather
            // than the first.
            hideBigWinCoroutine = StartCoroutine(HideBigWinAfterDelay(3f));
        }

        /// <summary>
        /// Hides the big win display after a delay.
        /// </summary>
        private IEnumerator HideBigWinAfterDelay(float delay)
        {
            // WaitForSeconds counts scaled time, so Time.timeScale stretches or shortens the wait.
            yield return new WaitForSeconds(delay);
            if (bigWinPanel != null)
            {
                bigWinPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Animates a number counting up for win display.
        /// </summary>
        private void AnimateWinCount(int targetAmount)
        {
            if (winCountCoroutine != null)
            {
                // Only one count runs; a new win stops the old one mid-count and starts again from
                // 0.
                StopCoroutine(winCountCoroutine);
            }
            winCountCoroutine = StartCoroutine(WinCountRoutine(targetAmount));
        }

        /// <summary>
        /// Coroutine for counting up win amount.
        /// </summary>
        private IEnumerator WinCountRoutine(int targetAmount)
        {
            // Without the text there is nothing to count into, so the coroutine ends at once.
            if (bigWinText == null) yield break;

            // The banner's message line stays and the counted amount is written under it.
            string message = bigWinText.text.Split('\n')[0];
            float elapsed = 0f;
            int currentAmount = 0;

            // If winCountDuration is 0, the loop never runs and the text keeps its previous
            // amount.
            while (elapsed < winCountDuration)
            {
                elapsed += Time.deltaTime;
                float progress = elapsed / winCountDuration;
                float curveProgress = winCountCurve.Evaluate(progress);

                // With target 1000 and duration 1.5, at 0.75 s progress is 0.5 and the default
                // ease-in-out curve gives 0.5, so $500 is shown. On the last frame elapsed is at
                // or past the duration.
                currentAmount = Mathf.RoundToInt(targetAmount * curveProgress);
                bigWinText.text = $"{message}\n${currentAmount:N0}";

                yield return null;
            }
        }

        /// <summary>
        /// Triggers screen shake effect.
        /// </summary>
        private void TriggerScreenShake(float duration, float intensity)
        {
            if (shakeTarget == null) return;

            // An interrupted shake puts the target back at rest first, so a replacement with zero
            // duration still leaves no offset behind.
            if (shakeCoroutine != null)
            {
                StopCoroutine(shakeCoroutine);
                shakeTarget.localPosition = originalShakePosition;
            }
            shakeCoroutine = StartCoroutine(ScreenShakeRoutine(duration, intensity));
        }

        /// <summary>
        /// Screen shake coroutine.
        /// </summary>
        private IEnumerator ScreenShakeRoutine(float duration, float intensity)
        {
            float elapsed = 0f;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // Strength falls linearly to 0: intensity 5 over 0.3 s gives 2.5 at 0.15 s.
                float strength = (1f - elapsed / duration) * intensity;

                // The offset is a random point in a circle of that radius, in x and y only; z
                // stays at rest.
                Vector2 randomOffset = Random.insideUnitCircle * strength;
                shakeTarget.localPosition = originalShakePosition + new Vector3(randomOffset.x, randomOffset.y, 0f);

                yield return null;
            }

            // The final reset removes the last frame's offset.
            shakeTarget.localPosition = originalShakePosition;
        }
    }
}
