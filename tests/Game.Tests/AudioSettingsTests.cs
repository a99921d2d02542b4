/*
 * Each test builds its component on an inactive GameObject after EngineLoop.Reset, sets private
 * fields by name with EngineLoop.SetField, and only then activates it, so start-up code sees the
 * test's values. Game time moves only when the test calls EngineLoop.Step or Run, which puts song
 * ends, fades and easing at known seconds. Results are read from what the components drive: the
 * AudioSource, the Volume, the log and the static frame settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

public class AudioSettingsTests
{
    /// <summary>
    /// The int cast truncates seconds × frequency, so at the default 1000 Hz a 2 s song has 2000
    /// samples and a 0.5 s talk has 500. Data is written only when sample is given, with sample i
    /// set to sample(i).
    /// </summary>
    static AudioClip Clip(string name, float seconds, Func<int, float> sample = null, int frequency = 1000)
    {
        int n = (int)(seconds * frequency);
        var clip = AudioClip.Create(name, n, 1, frequency, false);
        if (sample != null)
        {
            var data = new float[n];
            for (int i = 0; i < n; i++) data[i] = sample(i);
            clip.SetData(data, 0);
        }
        return clip;
    }

    /// <summary>
    /// A LogType.Warning with text "x" is stored as "Warning: x", the form the radio test matches
    /// against.
    /// </summary>
    static List<string> Logs()
    {
        var logs = new List<string>();
        Application.logMessageReceived += (message, stack, type) => logs.Add(type + ": " + message);
        return logs;
    }

    /// <summary>
    /// Both pauses are set to 0.25 s before the caller's fields are applied, so a pair passed in
    /// fields overrides them.
    /// </summary>
    static (RadioSimulator radio, AudioSource source) Radio(List<AudioClip> songs, List<AudioClip> talks, params (string field, object value)[] fields)
    {
        var go = new GameObject("Radio");
        go.SetActive(false);
        var radio = go.AddComponent<RadioSimulator>();
        EngineLoop.SetField(radio, "songs", songs);
        EngineLoop.SetField(radio, "talkBreaks", talks);
        EngineLoop.SetField(radio, "pauseBeforeTalk", 0.25f);
        EngineLoop.SetField(radio, "pauseAfterTalk", 0.25f);
        foreach (var (field, value) in fields) EngineLoop.SetField(radio, field, value);
        go.SetActive(true);
        return (radio, go.GetComponent<AudioSource>());
    }

    /// <summary>
    /// The Runs add up on one clock, so the second check falls at 3.3 s, 0.3 s into B. While the
    /// talk plays, TalkVolume changes source.volume at once, but the SongVolume set at that moment
    /// first shows when B starts.
    /// </summary>
    [Fact]
    public void RadioPlaysSongsWithTalkBreaksBetweenAndSwitchesOnNextPreviousAndStation()
    {
        EngineLoop.Reset();
        AudioClip a = Clip("A", 2f), b = Clip("B", 2f), c = Clip("C", 2f), talk = Clip("Talk", 0.5f);
        var (radio, source) = Radio(new List<AudioClip> { a, b, c }, new List<AudioClip> { talk },
            ("shufflePlaylist", false), ("startAtRandomTime", false), ("songVolume", 0.6f), ("talkVolume", 0.9f));

        Assert.Same(a, source.clip);
        Assert.True(source.isPlaying);
        Assert.Equal(0.6f, source.volume);

        EngineLoop.Run(2.5f); // A ends at 2 s, 0.25 s pause, then the talk
        Assert.True(radio.IsPlayingTalkBreak);
        Assert.Same(talk, source.clip);
        Assert.Equal(0.9f, source.volume);
        radio.TalkVolume = 0.5f; // applies to the talk playing now
        radio.SongVolume = 0.4f; // kept for the next song
        Assert.Equal(0.5f, source.volume);

        EngineLoop.Run(0.8f); // talk ends at 2.75 s, 0.25 s pause, then B
        Assert.False(radio.IsPlayingTalkBreak);
        Assert.Same(b, source.clip);
        Assert.Equal(0.4f, source.volume);

        radio.NextSong();
        Assert.Same(c, source.clip);
        radio.PreviousSong();
        Assert.Same(b, source.clip);
        // SetStation(0) jumps by index straight to A and restarts it from time 0.
        radio.SetStation(0);
        Assert.Same(a, source.clip);
        Assert.Equal(0f, source.time);
        Assert.True(source.isPlaying);
    }

    /// <summary>
    /// InitState(7) makes whatever the radio draws from UnityEngine.Random repeat, so the shuffle
    /// and the start time are the same on every run. The fade from 0 is partway after 0.25 s and
    /// reaches the full 0.8 by 0.75 s.
    /// </summary>
    [Fact]
    public void RadioShufflesStartsAtRandomFadesInAndWithoutLoopStaysOnLastSong()
    {
        EngineLoop.Reset();
        UnityEngine.Random.InitState(7);
        AudioClip a = Clip("A", 2f), b = Clip("B", 2f);
        var (radio, source) = Radio(new List<AudioClip> { a, b }, new List<AudioClip>(),
            ("loopPlaylist", false), ("fadeOnSongChange", true), ("songVolume", 0.8f));

        AudioClip first = source.clip;
        Assert.True(source.time > 0f && source.time <= 1.6f); // random start within 80 % of the song
        Assert.Equal(0f, source.volume);
        EngineLoop.Run(0.25f);
        Assert.InRange(source.volume, 0.3f, 0.5f);
        EngineLoop.Run(0.5f);
        Assert.Equal(0.8f, source.volume);

        radio.NextSong();
        AudioClip last = source.clip;
        Assert.NotSame(first, last);
        // A skipped-to song starts at 0, even though the first song started at a random time.
        Assert.Equal(0f, source.time);
        radio.NextSong(); // past the end without looping: the last song again
        Assert.Same(last, source.clip);
        EngineLoop.Run(2.5f); // the last song ends, a pause, then it plays once more
        Assert.Same(last, source.clip);
        Assert.True(source.isPlaying);
    }

    /// <summary>
    /// The all-null list must log exactly those two warnings, one per index, by the time activation
    /// returns. In the last list, A ends with looping off and the radio moves onto the null entry
    /// at index 1, which warns and leaves the source stopped.
    /// </summary>
    [Fact]
    public void RadioReportsEmptyPlaylistAndSkipsNullClipsWithoutEndlessRecursion()
    {
        EngineLoop.Reset();
        var logs = Logs();
        var (_, emptySource) = Radio(new List<AudioClip>(), new List<AudioClip>());
        EngineLoop.Run(0.5f);
        Assert.Contains("Warning: [RadioSimulator] No songs in playlist on Radio", logs);
        Assert.False(emptySource.isPlaying);

        logs.Clear();
        var (_, nullSource) = Radio(new List<AudioClip> { null, null }, new List<AudioClip>(), ("shufflePlaylist", false));
        Assert.Equal(new[] { "Warning: [RadioSimulator] Null clip at index 0", "Warning: [RadioSimulator] Null clip at index 1" }, logs);
        Assert.False(nullSource.isPlaying);
        EngineLoop.Run(0.5f); // the talk-break cycle tries again and still finds nothing to play
        Assert.False(nullSource.isPlaying);

        logs.Clear();
        AudioClip a = Clip("A", 0.5f);
        var (_, source) = Radio(new List<AudioClip> { a, null }, new List<AudioClip>(), ("shufflePlaylist", false), ("loopPlaylist", false));
        EngineLoop.Run(1f); // A ends; the last entry is null and the radio stays there
        Assert.Contains("Warning: [RadioSimulator] Null clip at index 1", logs);
        Assert.False(source.isPlaying);
    }

    // A full-scale sine exactly on spectrum bin 8 (1024-frame FFT at 8192 Hz): with a rectangular
    // window that bin reads 0.5 and the others 0.
    static (AudioReactiveVolumeWeight reactive, AudioSource source, Volume volume) Reactive(params (string field, object value)[] fields)
    {
        // Looping keeps the 2 s sine playing however long a test runs.
        var source = new GameObject("Music").AddComponent<AudioSource>();
        source.clip = Clip("Sine", 2f, i => Mathf.Sin(2f * Mathf.PI * 8 * i / 1024f), 8192);
        source.loop = true;
        source.Play();
        var volume = new GameObject("Global Volume").AddComponent<Volume>();
        volume.weight = 0f;
        var go = new GameObject("Reactive");
        go.SetActive(false);
        var reactive = go.AddComponent<AudioReactiveVolumeWeight>();
        EngineLoop.SetField(reactive, "audioSource", source);
        EngineLoop.SetField(reactive, "globalVolume", volume);
        EngineLoop.SetField(reactive, "fftWindow", FFTWindow.Rectangular);
        EngineLoop.SetField(reactive, "minWeight", 0.2f);
        EngineLoop.SetField(reactive, "maxWeight", 0.8f);
        foreach (var (field, value) in fields) EngineLoop.SetField(reactive, field, value);
        go.SetActive(true);
        return (reactive, source, volume);
    }

    /// <summary>
    /// The band level of 0.5 is also the midpoint of minWeight 0.2 and maxWeight 0.8, and the
    /// weight reaches it within 2 s. A stopped source leaves the weight where it was.
    /// </summary>
    [Fact]
    public void VolumeWeightEasesToTheAveragedBandLevelAndHoldsWhenTheSourceStops()
    {
        EngineLoop.Reset();
        var (_, source, volume) = Reactive(("sensitivity", 64f)); // band 0..63: 0.5 / 64 * 64 = 0.5

        EngineLoop.Step();
        Assert.InRange(volume.weight, 0.01f, 0.1f); // eased: dt * smoothing of the way to 0.5
        EngineLoop.Run(2f);
        Assert.Equal(0.5f, volume.weight, 3);

        source.Stop();
        EngineLoop.Run(0.5f);
        Assert.Equal(0.5f, volume.weight, 3);
    }

    /// <summary>
    /// Equal low and high indices make a band of one bin, and the asserted 0.2 shows that the
    /// result is a finite number.
    /// </summary>
    [Fact]
    public void VolumeWeightOfAOneBinBandIsThatBinNotNaNAndCanBeInverted()
    {
        EngineLoop.Reset();
        var (_, _, volume) = Reactive(("lowFreqIndex", 8), ("highFreqIndex", 8), ("sensitivity", 2f), ("invertResponse", true));

        EngineLoop.Run(2f);
        Assert.Equal(0.2f, volume.weight, 3); // bin 8 reads 0.5 * 2 = full, inverted: minWeight
    }

    /// <summary>
    /// While VSync is on, SetTargetFrameRate only keeps the value. Application.targetFrameRate
    /// stays at 30 until VSync goes off, and then the kept 120 applies. With VSync off, a new rate
    /// such as 45 applies at once.
    /// </summary>
    [Fact]
    public void FramerateCapSetsTargetOrVSyncAtStartAndOnRequest()
    {
        EngineLoop.Reset();
        var go = new GameObject("Framerate");
        go.SetActive(false);
        var cap = go.AddComponent<FramerateCap>();
        cap.targetFrameRate = 30;
        go.SetActive(true);
        EngineLoop.Step();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);

        cap.ToggleVSync(true);
        Assert.Equal(1, QualitySettings.vSyncCount);
        cap.SetTargetFrameRate(120); // kept until VSync is off again
        Assert.Equal(30, Application.targetFrameRate);

        cap.ToggleVSync(false);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(120, Application.targetFrameRate);
        cap.SetTargetFrameRate(45);
        Assert.Equal(45, Application.targetFrameRate);
    }
}
