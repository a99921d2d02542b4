/*
 * Plays looping background music on one source, switching tracks with a fade-out then fade-in, and
 * plays one-shot or looping effects on child AudioSources taken from a queue. Awake registers the
 * first instance as the static Instance and fills the pool; any later copy destroys its
 * GameObject. An effect source moves from the queue into activeSfx when played, and Update puts it
 * back once it stops playing, so callers never return sources themselves. Effect volume is read
 * when a sound starts, so changing it affects later sounds only, while SetMusicVolume applies to
 * the music source at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SlotMachineMinigame
{
    /// <summary>
    /// Audio manager for slot machine sound effects and music.
    /// Supports pooled sound effects and music crossfades.
    /// </summary>
    public class SlotMachineAudio : MonoBehaviour
    {
        [Header("=== AUDIO SOURCES ===")]
        [SerializeField] private AudioSource musicSource;
        [SerializeField] private AudioSource sfxSource;
        /// <summary>
        /// Starting number of pooled sources; the pool grows past this when all are busy and never
        /// shrinks.
        /// </summary>
        [SerializeField] private int sfxPoolSize = 10;

        [Header("=== MUSIC ===")]
        [SerializeField] private AudioClip backgroundMusic;
        [SerializeField] private AudioClip bonusMusic;
        [SerializeField] private AudioClip freeSpinsMusic;
        [SerializeField] private float musicVolume = 0.5f;
        /// <summary>
        /// Total crossfade time in seconds, split evenly: with 1, the old track fades out over 0.5
        /// s and the new one fades in over 0.5 s.
        /// </summary>
        [SerializeField] private float musicFadeDuration = 1f;

        [Header("=== SOUND EFFECTS ===")]
        [SerializeField] private AudioClip spinStartSound;
        [SerializeField] private AudioClip reelSpinningSound;
        [SerializeField] private AudioClip reelStopSound;
        [SerializeField] private AudioClip winSound;
        [SerializeField] private AudioClip bigWinSound;
        [SerializeField] private AudioClip jackpotSound;
        [SerializeField] private AudioClip bonusTriggerSound;
        [SerializeField] private AudioClip coinSound;
        [SerializeField] private AudioClip buttonSound;

        [Header("=== WIN JINGLES ===")]
        [Tooltip("Different jingles for different win sizes")]
        [SerializeField] private AudioClip[] winJingles;

        [SerializeField] private float sfxVolume = 1f;

        private Queue<AudioSource> sfxPool = new Queue<AudioSource>();
        /// <summary>
        /// Sources currently handed out; Update scans this list to reclaim the ones that have
        /// finished.
        /// </summary>
        private List<AudioSource> activeSfx = new List<AudioSource>();
        /// <summary>
        /// Running crossfade, kept so a new track request can stop it before starting another.
        /// </summary>
        private Coroutine musicFadeCoroutine;
        /// <summary>
        /// The reel loop's source, kept so only one runs at a time and so it can be stopped later.
        /// </summary>
        private AudioSource reelSpinningSource;

        public static SlotMachineAudio Instance { get; private set; }

        private void Awake()
        {
            // A second instance removes its whole GameObject and skips pool setup, leaving the
            // first as Instance.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            InitializeSfxPool();
        }

        private void Start()
        {
            // Passes crossfade true, but PlayMusic fades only when musicSource is already playing,
            // so a silent source starts the track directly at musicVolume.
            PlayMusic(backgroundMusic, true);
        }

        private void Update()
        {
            // Cleanup finished SFX sources
            for (int i = activeSfx.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt can drop the current entry without skipping
                // the next one. Any stopped source, including a looping one halted by
                // StopLoopingSfx, is reclaimed here on the next frame.
                if (!activeSfx[i].isPlaying)
                {
                    ReturnToPool(activeSfx[i]);
                    activeSfx.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Initializes the SFX audio source pool.
        /// </summary>
        private void InitializeSfxPool()
        {
            for (int i = 0; i < sfxPoolSize; i++)
            {
                AudioSource source = CreateSfxSource();
                sfxPool.Enqueue(source);
            }
        }

        /// <summary>
        /// Creates a new SFX audio source.
        /// </summary>
        private AudioSource CreateSfxSource()
        {
            // Each source lives on its own child GameObject and stays inactive until GetFromPool
            // hands it out.
            GameObject obj = new GameObject("SFX_Source");
            obj.transform.SetParent(transform);
            AudioSource source = obj.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.volume = sfxVolume;
            obj.SetActive(false);
            return source;
        }

        /// <summary>
        /// Gets an audio source from the pool.
        /// </summary>
        private AudioSource GetFromPool()
        {
            AudioSource source;
            if (sfxPool.Count > 0)
            {
                source = sfxPool.Dequeue();
            }
            else
            {
                // With the queue empty a new source is made instead of taking a playing one; it
                // joins the queue when returned, enlarging the pool.
                source = CreateSfxSource();
            }
            source.gameObject.SetActive(true);
            // Tracking the source here is what lets Update return it once playback ends.
            activeSfx.Add(source);
            return source;
        }

        /// <summary>
        /// Returns an audio source to the pool.
        /// </summary>
        private void ReturnToPool(AudioSource source)
        {
            // Clip is cleared and the object deactivated; PlaySfx and PlayLoopingSfx each set
            // volume and pitch again before the next play.
            source.Stop();
            source.clip = null;
            source.gameObject.SetActive(false);
            sfxPool.Enqueue(source);
        }

        /// <summary>
        /// Plays background music with optional crossfade.
        /// </summary>
        public void PlayMusic(AudioClip clip, bool crossfade = true)
        {
            if (musicSource == null || clip == null) return;

            // Fades only when something is audible now; otherwise the new clip replaces the old
            // one at once with looping on.
            if (crossfade && musicSource.isPlaying)
            {
                // Stopping an unfinished fade keeps two coroutines from writing volume together;
                // the new fade starts from whatever volume the old one reached.
                if (musicFadeCoroutine != null)
                    StopCoroutine(musicFadeCoroutine);

                musicFadeCoroutine = StartCoroutine(CrossfadeMusic(clip));
            }
            else
            {
                musicSource.clip = clip;
                musicSource.volume = musicVolume;
                musicSource.loop = true;
                musicSource.Play();
            }
        }

        /// <summary>
        /// Crossfades to a new music track.
        /// </summary>
        private IEnumerator CrossfadeMusic(AudioClip newClip)
        {
            // Starts from the current volume, not musicVolume, so an interrupted fade continues
            // downward from where it stopped.
            float startVolume = musicSource.volume;
            float elapsed = 0f;

            // Fade out
            while (elapsed < musicFadeDuration / 2)
            {
                elapsed += Time.deltaTime;
                // Lerp clamps its factor to 1, so a frame that overshoots the half duration lands
                // exactly on 0. If musicFadeDuration is 0, both loops are skipped and the clip
                // switches at once.
                musicSource.volume = Mathf.Lerp(startVolume, 0f, elapsed / (musicFadeDuration / 2));
                yield return null;
            }

            // Switch clip
            musicSource.Stop();
            // The loop flag is not set here, so the new clip keeps whatever loop setting
            // musicSource already had.
            musicSource.clip = newClip;
            musicSource.Play();

            // Fade in
            elapsed = 0f;
            while (elapsed < musicFadeDuration / 2)
            {
                elapsed += Time.deltaTime;
                // musicVolume is read every frame, so a SetMusicVolume call during the fade-in
                // changes its target.
                musicSource.volume = Mathf.Lerp(0f, musicVolume, elapsed / (musicFadeDuration / 2));
                yield return null;
            }

            // Sets the exact target after the last frame, whatever the final step reached.
            musicSource.volume = musicVolume;
        }

        /// <summary>
        /// Plays bonus music.
        /// </summary>
        public void PlayBonusMusic()
        {
            if (bonusMusic != null)
                PlayMusic(bonusMusic, true);
        }

        /// <summary>
        /// Plays free spins music.
        /// </summary>
        public void PlayFreeSpinsMusic()
        {
            if (freeSpinsMusic != null)
                PlayMusic(freeSpinsMusic, true);
        }

        /// <summary>
        /// Returns to normal background music.
        /// </summary>
        public void PlayNormalMusic()
        {
            if (backgroundMusic != null)
                PlayMusic(backgroundMusic, true);
        }

        /// <summary>
        /// Sets music volume.
        /// </summary>
        public void SetMusicVolume(float volume)
        {
            // Clamped to 0..1: 1.4 becomes 1 and -0.2 becomes 0. A running crossfade overwrites
            // the source volume on its next frame.
            musicVolume = Mathf.Clamp01(volume);
            if (musicSource != null)
                musicSource.volume = musicVolume;
        }

        /// <summary>
        /// Plays a sound effect.
        /// </summary>
        public void PlaySfx(AudioClip clip, float volumeMultiplier = 1f, float pitchVariation = 0f)
        {
            if (clip == null) return;

            AudioSource source = GetFromPool();
            source.clip = clip;
            // With sfxVolume 1 and multiplier 0.5, the source plays at 0.5.
            source.volume = sfxVolume * volumeMultiplier;
            // Pitch is spread evenly around 1: a variation of 0.05 gives a pitch between 0.95 and
            // 1.05, and 0 gives exactly 1.
            source.pitch = 1f + Random.Range(-pitchVariation, pitchVariation);
            source.Play();
        }

        /// <summary>
        /// Plays a sound effect that loops.
        /// </summary>
        public AudioSource PlayLoopingSfx(AudioClip clip, float volumeMultiplier = 1f)
        {
            if (clip == null) return null;

            AudioSource source = GetFromPool();
            source.clip = clip;
            source.volume = sfxVolume * volumeMultiplier;
            source.loop = true;
            source.pitch = 1f; // A pooled source may keep a varied pitch from its last sound
            source.Play();
            // The caller keeps this source to stop it later; it stays in activeSfx for as long as
            // it loops.
            return source;
        }

        /// <summary>
        /// Stops a looping sound effect.
        /// </summary>
        public void StopLoopingSfx(AudioSource source)
        {
            if (source != null)
            {
                // Only stops playback; Update sees isPlaying false and returns the source to the
                // pool next frame, after which it may be reused for another sound. Clearing loop
                // keeps a later PlaySfx on this source from repeating.
                source.loop = false;
                source.Stop();
            }
        }

        // === CONVENIENCE METHODS ===

        public void PlaySpinStart()
        {
            PlaySfx(spinStartSound, 1f, 0f);
        }

        public void PlayReelStop()
        {
            PlaySfx(reelStopSound, 1f, 0.05f);
        }

        public void PlayWin()
        {
            PlaySfx(winSound, 1f, 0f);
        }

        public void PlayBigWin()
        {
            PlaySfx(bigWinSound, 1f, 0f);
        }

        public void PlayJackpot()
        {
            PlaySfx(jackpotSound, 1f, 0f);
        }

        public void PlayBonusTrigger()
        {
            PlaySfx(bonusTriggerSound, 1f, 0f);
        }

        public void PlayCoin()
        {
            // Coins play at half volume with a pitch between 0.9 and 1.1.
            PlaySfx(coinSound, 0.5f, 0.1f);
        }

        public void PlayButton()
        {
            PlaySfx(buttonSound, 0.8f, 0f);
        }

        /// <summary>
        /// Plays a win jingle based on win tier.
        /// </summary>
        public void PlayWinJingle(int winTier)
        {
            if (winJingles == null || winJingles.Length == 0) return;

            // Tiers outside the array are clamped: with three jingles, tier 5 plays index 2 and
            // tier -1 plays index 0.
            int index = Mathf.Clamp(winTier, 0, winJingles.Length - 1);
            PlaySfx(winJingles[index], 1f, 0f);
        }

        /// <summary>
        /// Sets SFX volume.
        /// </summary>
        public void SetSfxVolume(float volume)
        {
            // Only later PlaySfx and PlayLoopingSfx calls use the new value; sources already
            // playing keep their volume.
            sfxVolume = Mathf.Clamp01(volume);
        }

        /// <summary>
        /// Starts the reel spinning sound.
        /// </summary>
        public void StartReelSpinSound()
        {
            // The null check keeps a repeated call from starting a second loop while one is
            // running.
            if (reelSpinningSource == null && reelSpinningSound != null)
            {
                // Plays at 30 percent of sfxVolume.
                reelSpinningSource = PlayLoopingSfx(reelSpinningSound, 0.3f);
            }
        }

        /// <summary>
        /// Stops the reel spinning sound.
        /// </summary>
        public void StopReelSpinSound()
        {
            if (reelSpinningSource != null)
            {
                StopLoopingSfx(reelSpinningSource);
                // Cleared so the next StartReelSpinSound can start a fresh loop.
                reelSpinningSource = null;
            }
        }
    }
}
