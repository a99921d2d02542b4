// Stand-in for Unity's audio: AudioClip sample data, AudioSource play state and play head (advanced by the frame loop), its magnitude spectrum, and AudioListener.volume; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    /// <summary>Interleaved float samples; samples counts frames per channel.</summary>
    public class AudioClip : Object
    {
        private float[] m_Data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        /// <summary>Seconds: samples / frequency.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0) throw new ArgumentException("lengthSamples must not be negative");
            if (channels < 1) throw new ArgumentException("channels must be at least 1");
            if (frequency < 1) throw new ArgumentException("frequency must be at least 1");
            var clip = new AudioClip { name = name };
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.m_Data = new float[(long)lengthSamples * channels];
            return clip;
        }

        /// <summary>Writes interleaved data starting at frame offsetSamples (what does not fit is dropped).</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0) return false;
            int start = offsetSamples * channels;
            int n = Math.Min(data.Length, m_Data.Length - start);
            if (n > 0) Array.Copy(data, 0, m_Data, start, n);
            return true;
        }

        internal float Sample(int frame, int channel)
        {
            if (frame < 0 || frame >= samples) return 0f;
            if (channel < 0 || channel >= channels) channel = 0;
            return m_Data[(long)frame * channels + channel];
        }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>Master volume (1 by default; reset by EngineLoop.Reset).</summary>
        public static float volume { get; set; } = 1f;
    }

    /// <summary>
    /// isPlaying is true from Play until the play head (time) passes the clip's length, unless loop
    /// (then time wraps). The frame loop advances time by deltaTime * pitch. Disabling the source or
    /// deactivating its GameObject stops it; with playOnAwake and a clip it plays when enabled.
    /// PlayOneShot does not change isPlaying (as in Unity).
    /// </summary>
    public class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private float m_Time;
        private bool m_Playing;
        private float m_Volume = 1f;

        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float pitch { get; set; } = 1f;
        public float volume
        {
            get => m_Volume;
            set => m_Volume = value < 0f ? 0f : (value > 1f ? 1f : value);
        }

        /// <summary>Setting a different clip stops the source and puts the play head at 0.</summary>
        public AudioClip clip
        {
            get => m_Clip;
            set
            {
                if (ReferenceEquals(value, m_Clip)) return;
                m_Clip = value;
                m_Playing = false;
                m_Time = 0f;
            }
        }

        /// <summary>Play head in seconds, clamped to the clip's length.</summary>
        public float time
        {
            get => m_Time;
            set
            {
                float len = m_Clip != null ? m_Clip.length : 0f;
                m_Time = value < 0f ? 0f : (value > len ? len : value);
            }
        }

        public bool isPlaying => m_Playing && m_Clip != null;

        /// <summary>Starts from the current play head (so a time set before Play is kept); restarts from 0 when already playing.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            StartPlaying();
        }

        private void StartPlaying()
        {
            if (m_Clip == null) return;
            if (m_Playing) m_Time = 0f;
            if (m_Time >= m_Clip.length) m_Time = 0f;
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        /// <summary>Fires and forgets: nothing is kept and isPlaying is not changed; the host hears it through EngineLoop.OneShotPlayed.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            EngineLoop.RaiseOneShot(clip);
        }

        private void OnEnable()
        {
            if (playOnAwake && m_Clip != null) StartPlaying();
        }

        private void OnDisable()
        {
            Stop();
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying) return;
            float len = m_Clip.length;
            if (len <= 0f) { Stop(); return; }
            m_Time += deltaTime * pitch;
            if (m_Time >= len || m_Time < 0f)
            {
                if (loop)
                {
                    m_Time %= len;
                    if (m_Time < 0f) m_Time += len;
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Magnitude spectrum of the clip's samples at the play head. samples.Length (a power of two,
        /// 64..8192) bins are filled from an FFT of 2 * samples.Length frames of the channel, the
        /// window applied, each magnitude divided by the window's sum, times volume:
        /// a full-scale sine on a bin reads about 0.5 there. All zeros while not playing.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            if (samples == null) return;
            int bins = samples.Length;
            if (bins < 64 || bins > 8192 || (bins & (bins - 1)) != 0)
            {
                Debug.LogError("Length of the spectrum buffer must be a power of 2 between 64 and 8192");
                return;
            }
            Array.Clear(samples, 0, bins);
            if (!isPlaying) return;

            int n = bins * 2;
            var re = new double[n];
            var im = new double[n];
            int start = (int)(m_Time * m_Clip.frequency);
            int total = m_Clip.samples;
            double windowSum = 0;
            for (int i = 0; i < n; i++)
            {
                int frame = start + i;
                if (frame >= total) frame = loop && total > 0 ? frame % total : -1;
                double w = Window(window, i, n);
                windowSum += w;
                re[i] = m_Clip.Sample(frame, channel) * w;
            }
            Fft(re, im);
            if (windowSum <= 0) return;
            double scale = m_Volume / windowSum;
            for (int k = 0; k < bins; k++)
                samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) * scale);
        }

        private static double Window(FFTWindow window, int i, int n)
        {
            double x = n > 1 ? (double)i / (n - 1) : 0.0;
            double c = 2 * Math.PI * x;
            switch (window)
            {
                case FFTWindow.Triangle: return 1.0 - Math.Abs(2.0 * x - 1.0);
                case FFTWindow.Hamming: return 0.54 - 0.46 * Math.Cos(c);
                case FFTWindow.Hanning: return 0.5 - 0.5 * Math.Cos(c);
                case FFTWindow.Blackman: return 0.42 - 0.5 * Math.Cos(c) + 0.08 * Math.Cos(2 * c);
                case FFTWindow.BlackmanHarris: return 0.35875 - 0.48829 * Math.Cos(c) + 0.14128 * Math.Cos(2 * c) - 0.01168 * Math.Cos(3 * c);
                default: return 1.0;
            }
        }

        // In-place iterative radix-2 FFT; n is a power of two.
        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                double wr = Math.Cos(ang), wi = Math.Sin(ang);
                for (int i = 0; i < n; i += len)
                {
                    double cr = 1, ci = 0;
                    for (int k = 0; k < len / 2; k++)
                    {
                        int a = i + k, b = i + k + len / 2;
                        double tr = re[b] * cr - im[b] * ci;
                        double ti = re[b] * ci + im[b] * cr;
                        re[b] = re[a] - tr; im[b] = im[a] - ti;
                        re[a] += tr; im[a] += ti;
                        double nr = cr * wr - ci * wi;
                        ci = cr * wi + ci * wr;
                        cr = nr;
                    }
                }
            }
        }
    }

    public static partial class EngineLoop
    {
        /// <summary>The host's ear: raised with the clip of every AudioSource.PlayOneShot.</summary>
        public static event Action<AudioClip> OneShotPlayed;

        internal static void RaiseOneShot(AudioClip clip) => OneShotPlayed?.Invoke(clip);

        static partial void StepAudio(float deltaTime)
        {
            foreach (AudioSource source in FindAll<AudioSource>())
                if (source != null && source.isActiveAndEnabled) source.Advance(deltaTime);
        }

        static partial void ResetAudio()
        {
            AudioListener.volume = 1f;
            OneShotPlayed = null;
        }
    }
}
