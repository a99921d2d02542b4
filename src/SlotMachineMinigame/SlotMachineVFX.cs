/*
 * Drives the slot machine's win effects: a pooled shower of falling coins, a pulsing celebration
 * glow sprite and a fading blur overlay over the reels. Awake fills a pool of 50 hidden coins,
 * Start hooks handlers onto the machine's spin and win events, and Update then moves the coins and
 * the glow every frame. Each win handler picks a coin count, tint and glow duration by tier; coins
 * move from the pool queue into the active list and back again when their lifetime runs out. Spin
 * start and spin end each stop any running blur fade before starting their own, so only one fade
 * writes the overlay at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SlotMachineMinigame
{
    /// <summary>
    /// Simple visual effects for slot machine
    /// Falling coins, blur overlay, sprite-based lighting effects
    /// Perfect for small demos/minigames
    /// </summary>
    public class SlotMachineVFX : MonoBehaviour
    {
        [Header("=== REFERENCES ===")]
        [SerializeField] private SlotMachine slotMachine;
        /// <summary>
        /// SpawnCoin picks one entry at random for each coin; when this is null or empty, neither
        /// sprite nor tint is assigned.
        /// </summary>
        [SerializeField] private Sprite[] coinSprites; // Array of coin sprites for variety
        /// <summary>
        /// If unset, coins start 5 units above this object's position instead.
        /// </summary>
        [SerializeField] private Transform coinSpawnArea;

        [Header("=== LIGHT EFFECTS (Sprite-Based) ===")]
        [Tooltip("Assign a SpriteRenderer with a soft glow/radial gradient sprite")]
        [SerializeField] private SpriteRenderer celebrationGlow;

        [Header("=== COIN SHOWER ===")]
        [SerializeField] private bool enableCoinShower = true;
        /// <summary>
        /// Coin counts per tier; each shower is spread over half a second, so 20 coins come about
        /// 0.025 s apart.
        /// </summary>
        [SerializeField] private int coinsPerWin = 20;
        [SerializeField] private int coinsPerBigWin = 50;
        [SerializeField] private int coinsPerJackpot = 100;
        /// <summary>
        /// Total horizontal spread centered on the spawn point: 10 gives offsets from -5 to +5.
        /// </summary>
        [SerializeField] private float coinSpawnWidth = 10f;
        /// <summary>
        /// Vertical fall in units per second, shared by every coin; the per-coin velocity only adds
        /// sideways drift.
        /// </summary>
        [SerializeField] private float coinFallSpeed = 5f;
        /// <summary>
        /// Upper bound in degrees per second; each coin gets a random spin between minus and plus
        /// this value.
        /// </summary>
        [SerializeField] private float coinRotationSpeed = 360f;
        /// <summary>
        /// Seconds a coin lives; the last 30% of that time is a fade to transparent.
        /// </summary>
        [SerializeField] private float coinLifetime = 3f;

        [Header("=== SPIN BLUR ===")]
        [SerializeField] private SpriteRenderer reelBlurOverlay;

        [Header("=== GLOW COLORS ===")]
        [SerializeField] private Color normalWinGlow = Color.yellow;
        [SerializeField] private Color bigWinGlow = Color.magenta;
        [SerializeField] private Color jackpotGlow = Color.cyan;

        /// <summary>
        /// Angular rate fed to Mathf.Sin with Time.time; 5 gives a full pulse about every 1.26
        /// seconds.
        /// </summary>
        [SerializeField] private float lightPulseSpeed = 5f;
        [SerializeField] private float glowAlphaMin = 0.3f;
        [SerializeField] private float glowAlphaMax = 0.8f;
        /// <summary>
        /// Alpha change per second for the reel overlay; 5 takes it from 0 to 0.5 in about 0.1 s.
        /// </summary>
        [SerializeField] private float blurFadeSpeed = 5f;

        // Object pools
        private Queue<GameObject> coinPool = new Queue<GameObject>();
        /// <summary>
        /// Coins currently falling; UpdateCoins removes an entry in the same step that puts its
        /// GameObject back into coinPool.
        /// </summary>
        private List<FallingCoin> activeCoins = new List<FallingCoin>();

        // State
        private bool isCelebrating = false;
        /// <summary>
        /// Seconds of pulsing left; a new win overwrites it rather than adding to it.
        /// </summary>
        private float celebrationTimer = 0f;
        /// <summary>
        /// Handle to the running blur fade, so the next spin event can stop it before starting its
        /// own.
        /// </summary>
        private Coroutine blurFadeCoroutine;

        /// <summary>
        /// Per-coin motion state; a fresh one is built on each spawn, while the GameObject itself
        /// is reused from the pool.
        /// </summary>
        private class FallingCoin
        {
            public GameObject gameObject;
            public Vector2 velocity;
            public float rotationSpeed;
            public float lifetime;
            public float timer;
        }

        /// <summary>
        /// Prebuilds 50 coins so early showers need no new objects; the pool still grows when a
        /// bigger shower drains it.
        /// </summary>
        private void Awake()
        {
            // Create coin pool
            for (int i = 0; i < 50; i++)
            {
                GameObject coin = CreateCoin();
                coin.SetActive(false);
                coinPool.Enqueue(coin);
            }
        }

        private void Start()
        {
            // Subscribe to machine events
            if (slotMachine != null)
            {
                slotMachine.OnSpinStarted.AddListener(OnSpinStarted);
                slotMachine.OnSpinEnded.AddListener(OnSpinEnded);
                slotMachine.OnWin.AddListener(OnWin);
                slotMachine.OnBigWin.AddListener(OnBigWin);
                slotMachine.OnJackpot.AddListener(OnJackpot);
            }

            // Initialize glow
            if (celebrationGlow != null)
            {
                // The glow starts fully transparent and stays that way until a win starts a
                // celebration.
                Color c = celebrationGlow.color;
                c.a = 0f;
                celebrationGlow.color = c;
            }
        }

        private void Update()
        {
            UpdateCoins();
            UpdateCelebrationLight();
        }

        private void OnSpinStarted()
        {
            // Fade in blur overlay effect
            if (reelBlurOverlay != null)
            {
                // Stopping the previous fade first keeps fade-in and fade-out from both writing
                // the overlay alpha in the same frame.
                if (blurFadeCoroutine != null) StopCoroutine(blurFadeCoroutine);
                blurFadeCoroutine = StartCoroutine(FadeBlurIn());
            }
        }

        private void OnSpinEnded()
        {
            // Fade out blur overlay effect
            if (reelBlurOverlay != null)
            {
                if (blurFadeCoroutine != null) StopCoroutine(blurFadeCoroutine);
                blurFadeCoroutine = StartCoroutine(FadeBlurOut());
            }
        }

        /// <summary>
        /// Tiers differ only in coin count, tint and celebration length, which is 1, 2 and 3
        /// seconds here.
        /// </summary>
        private void OnWin(int amount)
        {
            if (enableCoinShower)
            {
                SpawnCoinShower(coinsPerWin, normalWinGlow);
            }
            StartCelebration(1f, normalWinGlow);
        }

        private void OnBigWin(int amount)
        {
            if (enableCoinShower)
            {
                SpawnCoinShower(coinsPerBigWin, bigWinGlow);
            }
            StartCelebration(2f, bigWinGlow);
        }

        private void OnJackpot(int amount)
        {
            if (enableCoinShower)
            {
                SpawnCoinShower(coinsPerJackpot, jackpotGlow);
            }
            StartCelebration(3f, jackpotGlow);
        }

        private void SpawnCoinShower(int count, Color tint)
        {
            // A shower always lasts half a second whatever the count; several showers can run at
            // once as separate coroutines.
            StartCoroutine(SpawnCoinsOverTime(count, tint, 0.5f));
        }

        private IEnumerator SpawnCoinsOverTime(int count, Color tint, float duration)
        {
            // With count 0 the float division gives infinity, but the loop below never runs, so
            // nothing spawns.
            float delay = duration / count;
            for (int i = 0; i < count; i++)
            {
                SpawnCoin(tint);
                yield return new WaitForSeconds(delay);
            }
        }

        private void SpawnCoin(Color tint)
        {
            GameObject coin;
            // Reuse a pooled coin if there is one; otherwise create a new one, which joins the
            // pool when it expires, so the pool grows to the peak number of coins in flight.
            if (coinPool.Count > 0)
            {
                coin = coinPool.Dequeue();
                coin.SetActive(true);
            }
            else
            {
                coin = CreateCoin();
            }

            // Position at spawn area with random X offset
            Vector3 spawnPos = coinSpawnArea != null ? coinSpawnArea.position : transform.position + Vector3.up * 5f;
            spawnPos.x += Random.Range(-coinSpawnWidth / 2f, coinSpawnWidth / 2f);
            coin.transform.position = spawnPos;

            // Setup falling coin
            FallingCoin fallingCoin = new FallingCoin
            {
                gameObject = coin,
                velocity = new Vector2(Random.Range(-1f, 1f), 0f),
                rotationSpeed = Random.Range(-coinRotationSpeed, coinRotationSpeed),
                lifetime = coinLifetime,
                timer = 0f
            };

            // Set random sprite and tint
            SpriteRenderer sr = coin.GetComponent<SpriteRenderer>();
            // Setting color to the tint also resets alpha to the tint's alpha, undoing the fade a
            // reused coin went through.
            if (sr != null && coinSprites != null && coinSprites.Length > 0)
            {
                sr.sprite = coinSprites[Random.Range(0, coinSprites.Length)];
                sr.color = tint; // Tint the coin with glow color
            }

            // Appended last; CreateBurstAt relies on this to find the coin it has just spawned.
            activeCoins.Add(fallingCoin);
        }

        private GameObject CreateCoin()
        {
            // New coins have no sprite until SpawnCoin assigns one.
            GameObject coin = new GameObject("Coin");
            coin.transform.SetParent(transform);

            SpriteRenderer sr = coin.AddComponent<SpriteRenderer>();
            // Draws above reel symbols, which SlotReel creates with sorting order 1, when both
            // share a sorting layer.
            sr.sortingOrder = 100;
            // Will be set when spawned

            return coin;
        }

        private void UpdateCoins()
        {
            // Walks backward so RemoveAt(i) never shifts an entry that has not been visited yet.
            for (int i = activeCoins.Count - 1; i >= 0; i--)
            {
                FallingCoin coin = activeCoins[i];
                coin.timer += Time.deltaTime;

                // Update position
                Vector3 pos = coin.gameObject.transform.position;
                pos.x += coin.velocity.x * Time.deltaTime;
                // Horizontal drift comes from the coin's own velocity.x, while the fall uses the
                // shared coinFallSpeed; velocity.y is not read.
                pos.y -= coinFallSpeed * Time.deltaTime;
                coin.gameObject.transform.position = pos;

                // Rotate
                coin.gameObject.transform.Rotate(0, 0, coin.rotationSpeed * Time.deltaTime);

                // Fade out near end of lifetime
                SpriteRenderer sr = coin.gameObject.GetComponent<SpriteRenderer>();
                if (sr != null && coin.timer > coin.lifetime * 0.7f)
                {
                    // Maps the last 30% of life to 0..1: with lifetime 3 the fade starts at 2.1 s,
                    // and at 2.55 s progress is 0.45/0.9 = 0.5, giving alpha 0.5.
                    float fadeProgress = (coin.timer - coin.lifetime * 0.7f) / (coin.lifetime * 0.3f);
                    Color c = sr.color;
                    c.a = 1f - fadeProgress;
                    sr.color = c;
                }

                // Check if should destroy
                if (coin.timer >= coin.lifetime)
                {
                    // Expired coins are hidden and requeued rather than destroyed.
                    coin.gameObject.SetActive(false);
                    coinPool.Enqueue(coin.gameObject);
                    activeCoins.RemoveAt(i);
                }
            }
        }

        private void StartCelebration(float duration, Color color)
        {
            isCelebrating = true;
            celebrationTimer = duration;

            // Set celebration glow color
            if (celebrationGlow != null)
            {
                // Preserve alpha, change color
                color.a = celebrationGlow.color.a;
                // Only the hue changes here; UpdateCelebrationLight sets the alpha every frame.
                celebrationGlow.color = color;
            }
        }

        private void UpdateCelebrationLight()
        {
            if (celebrationGlow == null)
                return;

            // Outside a celebration, alpha eases toward 0 by a factor of deltaTime*3 each frame,
            // about 5% per frame at 60 fps, so it shrinks smoothly rather than snapping off.
            Color c = celebrationGlow.color;

            // Handle celebration glow
            if (isCelebrating)
            {
                celebrationTimer -= Time.deltaTime;
                // The frame on which the timer runs out still uses the pulse; the fade starts on
                // the next frame.
                if (celebrationTimer <= 0f)
                {
                    isCelebrating = false;
                }

                // Pulse glow alpha
                float pulse = (Mathf.Sin(Time.time * lightPulseSpeed) + 1f) / 2f;
                c.a = Mathf.Lerp(glowAlphaMin, glowAlphaMax, pulse);
            }
            else
            {
                // Fade out glow
                c.a = Mathf.Lerp(c.a, 0f, Time.deltaTime * 3f);
            }

            celebrationGlow.color = c;
        }

        private IEnumerator FadeBlurIn()
        {
            if (reelBlurOverlay == null)
                yield break;

            // Start transparent, then fade up to half opacity
            Color c = reelBlurOverlay.color;
            // Every fade-in restarts from transparent, even if a fade-out was only half done.
            c.a = 0f;
            reelBlurOverlay.color = c;
            reelBlurOverlay.enabled = true;

            // Alpha may overshoot 0.5 by up to one frame's step before the loop exits.
            while (c.a < 0.5f)
            {
                c.a += Time.deltaTime * blurFadeSpeed;
                reelBlurOverlay.color = c;
                yield return null;
            }
        }

        private IEnumerator FadeBlurOut()
        {
            if (reelBlurOverlay == null)
                yield break;

            Color c = reelBlurOverlay.color;
            // Starts from whatever alpha the overlay has; a fade still running is stopped first.
            while (c.a > 0f)
            {
                c.a -= Time.deltaTime * blurFadeSpeed;
                reelBlurOverlay.color = c;
                yield return null;
            }

            // Disabled only after a completed fade; if a spin start stops this coroutine first,
            // the overlay stays enabled.
            reelBlurOverlay.enabled = false;
        }

        #region Public Methods
        /// <summary>
        /// Create a burst effect at a specific position
        /// </summary>
        public void CreateBurstAt(Vector3 position, Color color, int count = 10)
        {
            // All coins of a burst spawn in the same frame, unlike the timed shower.
            for (int i = 0; i < count; i++)
            {
                SpawnCoin(color);
                // Move spawned coin to burst position
                if (activeCoins.Count > 0)
                {
                    // SpawnCoin always appends, so the last entry is the coin just spawned.
                    FallingCoin coin = activeCoins[activeCoins.Count - 1];
                    coin.gameObject.transform.position = position;
                    // Only the x component is used by UpdateCoins, so the coins spread sideways
                    // while falling at coinFallSpeed.
                    coin.velocity = Random.insideUnitCircle * 3f; // Burst outward
                }
            }
        }
        #endregion
    }
}
