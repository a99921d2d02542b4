/*
 * Groups the Blackjack sound clips into one serializable set and plays them through a single
 * shared sound-effect source. BlackjackAudio registers the first instance to awaken as a static
 * access point and adds a source to its own object if none is assigned. Every clip goes through
 * Play, which skips null clips, sets the pitch to a random value or to 1, and plays the clip once
 * at the current effect volume. The helper methods just pick a clip from the set, and PlayDelayed
 * waits in a coroutine before calling Play.
 */
using UnityEngine;

namespace Blackjack
{
    /// <summary>
    /// SFX library for Blackjack.
    /// </summary>
    [System.Serializable]
    public class BlackjackSFX
    {
        [Header("Card Sounds")]
        public AudioClip CardDeal;
        public AudioClip CardFlip;
        public AudioClip CardShuffle;
        
        [Header("Chip Sounds")]
        public AudioClip ChipPlace;
        public AudioClip ChipStack;
        public AudioClip ChipsWin;
        public AudioClip ChipsLose;
        
        [Header("Game Sounds")]
        public AudioClip ButtonClick;
        public AudioClip RoundStart;
        public AudioClip PlayerWin;
        public AudioClip PlayerLose;
        
        // Optional extras
        public AudioClip Blackjack;
        public AudioClip Bust;
        public AudioClip Push;
        
        [Header("Tournament")]
        public AudioClip Eliminated;
        public AudioClip TournamentWin;
        public AudioClip TournamentLose;
        public AudioClip BetIncrease;
    }

    /// <summary>
    /// Main audio manager for Blackjack.
    /// Handles SFX and music playback.
    /// </summary>
    public class BlackjackAudio : MonoBehaviour
    {
        [SerializeField] private BlackjackSFX _sfx;
        [SerializeField] private AudioSource _sfxSource;
        [SerializeField] private AudioSource _musicSource;
        [Header("Settings")]
        [SerializeField, Range(0, 1)] private float _sfxVolume = 1f;
        [SerializeField, Range(0, 1)] private float _musicVolume = 0.5f;
        
        [SerializeField] private bool _randomizePitch = true;
        /// <summary>
        /// x is the lowest pitch and y the highest that Play may pick when randomizing.
        /// </summary>
        [SerializeField] private Vector2 _pitchRange = new Vector2(0.95f, 1.05f);
        
        private static BlackjackAudio _instance;
        public static BlackjackAudio Instance => _instance;
        
        public BlackjackSFX SFX => _sfx;
        
        private void Awake()
        {
            // While a registered instance exists, later instances are not stored in Instance, but
            // they still play sounds on their own.
            if (_instance == null)
            {
                _instance = this;
            }
            
            if (_sfxSource == null)
            {
                // The source is added at runtime only when none is assigned, and playOnAwake is
                // turned off so it stays silent until Play is called.
                _sfxSource = gameObject.AddComponent<AudioSource>();
                _sfxSource.playOnAwake = false;
            }
        }
        
        /// <summary>
        /// Play a sound effect.
        /// </summary>
        public void Play(AudioClip clip)
        {
            if (clip == null || _sfxSource == null)
                return;
            
            if (_randomizePitch)
            {
                // Pitch belongs to the shared source, so each call resets it before playing. With
                // the default 0.95 to 1.05, each sound gets a pitch in that span.
                _sfxSource.pitch = Random.Range(_pitchRange.x, _pitchRange.y);
            }
            else
            {
                _sfxSource.pitch = 1f;
            }
            
            // PlayOneShot lets clips overlap on one source, and _sfxVolume scales each clip's
            // volume.
            _sfxSource.PlayOneShot(clip, _sfxVolume);
        }
        
        /// <summary>
        /// Play a sound effect after a delay.
        /// </summary>
        public void PlayDelayed(AudioClip clip, float delay)
        {
            if (clip == null)
                return;
            
            // The coroutine runs on this component, so the sound is dropped if the object is
            // disabled or destroyed before the delay ends.
            StartCoroutine(PlayDelayedRoutine(clip, delay));
        }
        
        private System.Collections.IEnumerator PlayDelayedRoutine(AudioClip clip, float delay)
        {
            yield return new WaitForSeconds(delay);
            Play(clip);
        }
        
        // === Convenience Methods ===
        
        public void PlayCardDeal() => Play(_sfx?.CardDeal);
        /// <summary>
        /// Each helper passes null when no clip set is assigned, and Play then ignores it.
        /// </summary>
        public void PlayCardFlip() => Play(_sfx?.CardFlip);
        public void PlayChipPlace() => Play(_sfx?.ChipPlace);
        public void PlayChipsWin() => Play(_sfx?.ChipsWin);
        public void PlayChipsLose() => Play(_sfx?.ChipsLose);
        public void PlayButtonClick() => Play(_sfx?.ButtonClick);
        public void PlayBlackjack() => Play(_sfx?.Blackjack);
        public void PlayBust() => Play(_sfx?.Bust);
        public void PlayPush() => Play(_sfx?.Push);
        public void PlayEliminated() => Play(_sfx?.Eliminated);
        public void PlayTournamentWin() => Play(_sfx?.TournamentWin);
        public void PlayTournamentLose() => Play(_sfx?.TournamentLose);
        public void PlayBetIncrease() => Play(_sfx?.BetIncrease);
        
        // === Volume Control ===
        
        public void SetSFXVolume(float volume)
        {
            // The volume is only stored here and takes effect from the next Play call, because it
            // is passed with each shot.
            _sfxVolume = Mathf.Clamp01(volume);
        }
        
        public void SetMusicVolume(float volume)
        {
            // The value is clamped to the range 0 to 1, so 1.4 becomes 1. It is then applied to
            // the music source if one is assigned.
            _musicVolume = Mathf.Clamp01(volume);
            if (_musicSource != null)
            {
                _musicSource.volume = _musicVolume;
            }
        }
    }
}
