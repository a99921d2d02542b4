/*
 * Plays clips through one AudioSource like a radio, with songs in a shuffled or fixed order and a
 * random talk clip between them. OnEnable builds the order and starts a song. Update notices when
 * the source has stopped and starts the talk-break coroutine, which advances the index and plays
 * the next song. isInTalkBreak and isFading gate both Update and the volume setters. Every manual
 * skip stops all coroutines and clears both flags first, so no earlier sequence keeps running
 * alongside it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RadioSimulator : MonoBehaviour
{
    [Header("Playlist")]
    [SerializeField] private List<AudioClip> songs = new List<AudioClip>();
    [SerializeField] private bool shufflePlaylist = true;

    [Header("Talk Breaks")]
    [SerializeField] private List<AudioClip> talkBreaks = new List<AudioClip>();
    [SerializeField] private float pauseBeforeTalk = 1.0f;
    [SerializeField] private float pauseAfterTalk = 1.0f;

    [Header("Volume")]
    [Range(0f, 1f)][SerializeField] private float songVolume = 1f;
    [Range(0f, 1f)][SerializeField] private float talkVolume = 1f;

    public float SongVolume
    {
        get => songVolume;
        // The value is clamped to 0..1. During a talk break or a fade it is only stored, and it is
        // applied at the next song start.
        set
        {
            songVolume = Mathf.Clamp01(value);
            // Only apply volume change if we're not in a talk break or fading
            if (!isInTalkBreak && !isFading)
            {
                audioSource.volume = songVolume;
            }
        }
    }

    public float TalkVolume
    {
        get => talkVolume;
        set
        {
            talkVolume = Mathf.Clamp01(value);
            // Only apply volume change if we are currently playing talk audio and not fading
            if (isInTalkBreak && !isFading)
            {
                audioSource.volume = talkVolume;
            }
        }
    }

    [Header("Radio Behavior")]
    [SerializeField] private bool startAtRandomTime = true;
    [Range(0f, 1f)][SerializeField] private float randomStartMaxProgress = 0.8f;
    [SerializeField] private bool loopPlaylist = true;
    [SerializeField] private float fadeDuration = 0.5f;

    [Header("Optional Effects")]
    [SerializeField] private bool fadeOnSongChange = false;

    private AudioSource audioSource;
    /// <summary>
    /// Holds indices into songs, and currentIndex is a position in this list, not in songs.
    /// </summary>
    private List<int> playOrder = new List<int>();
    private int currentIndex = 0;
    private bool isFading = false;
    private bool isInTalkBreak = false;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // Looping must be off, because the end of a song is detected by isPlaying turning false.
        audioSource.loop = false;
    }

    private void OnEnable()
    {
        if (songs.Count == 0)
        {
            Debug.LogWarning($"[RadioSimulator] No songs in playlist on {gameObject.name}");
            return;
        }

        BuildPlayOrder();
        PlayCurrentSong(startAtRandomTime);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        audioSource.Stop();
        isFading = false;
        isInTalkBreak = false;
    }

    private void Update()
    {
        if (songs.Count == 0) return;

        // Only check for talk breaks if we're not already in one
        if (isInTalkBreak)
        {
            return;
        }

        // Check if current song finished playing
        if (!audioSource.isPlaying && !isFading)
        {
            // The coroutine sets isInTalkBreak before its first yield, so the next frame returns
            // early and no second break starts.
            StartCoroutine(TalkBreakSequence());
        }
    }

    private void BuildPlayOrder()
    {
        playOrder.Clear();

        // Add all song indices to play order
        for (int i = 0; i < songs.Count; i++)
            playOrder.Add(i);

        // Shuffle existing play order
        if (shufflePlaylist)
            ShuffleList(playOrder);

        currentIndex = 0;
    }

    private void ShuffleList(List<int> list)
    {
        // Fisher–Yates shuffle. The integer Range excludes its upper bound, so i + 1 lets an
        // element stay where it is.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int randomIndex = Random.Range(0, i + 1);
            // Swap the elements
            (list[i], list[randomIndex]) = (list[randomIndex], list[i]);
        }
    }

    private void PlayCurrentSong(bool randomStart, int skipped = 0)
    {
        // Null clips are skipped at most once per entry, so an all-null playlist plays nothing.
        AudioClip currentSong = songs[playOrder[currentIndex]];

        if (currentSong == null)
        {
            Debug.LogWarning($"[RadioSimulator] Null clip at index {playOrder[currentIndex]}");
            // Skip to next song if clip is null
            AdvanceIndex();
            if (skipped + 1 < playOrder.Count) PlayCurrentSong(false, skipped + 1);
            return;
        }

        // Set the clip
        audioSource.clip = currentSong;

        // Set start time
        if (randomStart && currentSong.length > 1f)
        {
            // For example, a 200 s song with 0.8 starts somewhere in 0–160 s. Clips of 1 s or less
            // always start at 0.
            float maxStartTime = currentSong.length * randomStartMaxProgress;
            audioSource.time = Random.Range(0f, maxStartTime);
        }
        else
        {
            audioSource.time = 0f;
        }

        // Set initial volume
        if (fadeOnSongChange)
        {
            audioSource.volume = 0f;
            StartCoroutine(FadeIn(songVolume));
        }
        else
        {
            audioSource.volume = songVolume;
        }

        audioSource.Play();
    }

    private IEnumerator TalkBreakSequence()
    {
        isInTalkBreak = true;

        // Pause after song
        yield return new WaitForSeconds(pauseBeforeTalk);

        // Play random talk break if available
        if (talkBreaks.Count > 0)
        {
            AudioClip talkClip = talkBreaks[Random.Range(0, talkBreaks.Count)];

            if (talkClip != null)
            {
                audioSource.clip = talkClip;
                audioSource.time = 0f;
                audioSource.volume = talkVolume;
                audioSource.Play();
                // Waits for the talk clip to finish before the after-talk pause. A null talk clip
                // skips both the clip and that pause.
                yield return new WaitWhile(() => audioSource.isPlaying);

                // Pause after talk
                yield return new WaitForSeconds(pauseAfterTalk);
            }
        }

        // Move to next song
        AdvanceIndex();
        isInTalkBreak = false;
        PlayCurrentSong(false);
    }

    private void AdvanceIndex()
    {
        currentIndex++;

        if (currentIndex >= playOrder.Count)
        {
            if (loopPlaylist)
            {
                // Rebuilding resets currentIndex to 0 and reshuffles when shuffle is on, so each
                // pass through the playlist can use a new order.
                BuildPlayOrder(); // Reshuffle if shuffle is on
            }
            else
            {
                // Without looping the index stays on the last entry, so that song plays again
                // after each later talk break.
                currentIndex = playOrder.Count - 1; // Stay at last song
            }
        }
    }

    public void NextSong()
    {
        StopAllCoroutines();
        isInTalkBreak = false;
        isFading = false;
        AdvanceIndex();
        PlayCurrentSong(false);
    }

    public void PreviousSong()
    {
        StopAllCoroutines();
        isInTalkBreak = false;
        isFading = false;
        currentIndex--;
        // Going back from the first entry wraps around to the last one.
        if (currentIndex < 0)
            currentIndex = playOrder.Count - 1;
        PlayCurrentSong(false);
    }

    public void SetStation(int songIndex)
    {
        if (songIndex >= 0 && songIndex < songs.Count)
        {
            StopAllCoroutines();
            isInTalkBreak = false;
            isFading = false;

            // Find the song in our play order
            int orderIndex = playOrder.IndexOf(songIndex);
            // songIndex refers to the songs list and is mapped to its position in the play order.
            // If it is not found, currentIndex is unchanged and the current entry is replayed.
            if (orderIndex >= 0)
                currentIndex = orderIndex;

            PlayCurrentSong(startAtRandomTime);
        }
    }

    private IEnumerator FadeIn(float targetVolume)
    {
        isFading = true;
        float elapsed = 0f;

        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            // With fadeDuration 0.5 and a target of 0.8, the volume is 0.4 after 0.25 s. A
            // duration of 0 skips the loop, and the target is set at once.
            audioSource.volume = Mathf.Lerp(0f, targetVolume, elapsed / fadeDuration);
            yield return null;
        }

        audioSource.volume = targetVolume;
        isFading = false;
    }

    public AudioClip CurrentSong => songs.Count > 0 ? songs[playOrder[currentIndex]] : null;
    public int CurrentSongIndex => playOrder[currentIndex];
    /// <summary>
    /// Gives the fraction 0..1 of whichever clip is loaded, which during a talk break is the talk
    /// clip.
    /// </summary>
    public float SongProgress => audioSource.clip != null ? audioSource.time / audioSource.clip.length : 0f;
    public bool IsPlayingTalkBreak => isInTalkBreak;
}
