/*
 * Drives a post-processing Volume's blend weight from how loud one band of an AudioSource's
 * spectrum is. Each frame while the source plays, AnalyzeAudio averages the chosen FFT bins,
 * scales the average into 0..1, can invert it, and maps it into minWeight..maxWeight. Update then
 * eases the applied weight toward that target.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class AudioReactiveVolumeWeight : MonoBehaviour
{
    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    
    [Header("Volume")]
    [SerializeField] private Volume globalVolume;
    
    [SerializeField] private int sampleSize = 512;
    [SerializeField] private FFTWindow fftWindow = FFTWindow.Blackman;
    [Header("Frequency Range")]
    [SerializeField] private int lowFreqIndex = 0;
    [SerializeField] private int highFreqIndex = 64;
    
    [Header("Response")]
    [SerializeField] private float sensitivity = 100f;
    [SerializeField] private float smoothing = 5f;
    [SerializeField] private float minWeight = 0f;
    [SerializeField] private float maxWeight = 1f;
    
    [SerializeField] private bool invertResponse = false;

    private float[] samples;
    private float currentWeight;

    void Awake()
    {
        // The buffer is sized once here, so changing sampleSize after Awake has no effect on it.
        samples = new float[sampleSize];
    }

    void Update()
    {
        if (audioSource == null || globalVolume == null)
            return;

        // While the source is stopped, the volume keeps whatever weight it last had.
        if (!audioSource.isPlaying)
            return;

        float targetWeight = AnalyzeAudio();
        // Lerp clamps its factor, so each frame closes a fixed share of the gap: at 60 fps with
        // smoothing 5 the factor is about 0.083, and once deltaTime times smoothing reaches 1 the
        // weight jumps straight to the target.
        currentWeight = Mathf.Lerp(currentWeight, targetWeight, Time.deltaTime * smoothing);
        globalVolume.weight = currentWeight;
    }

    float AnalyzeAudio()
    {
        audioSource.GetSpectrumData(samples, 0, fftWindow);

        float sum = 0f;
        // With the defaults (0, 64, 512) the band is bins 0 to 63. If highFreqIndex is at or below
        // lowFreqIndex, the band shrinks to the single bin start.
        int start = Mathf.Clamp(lowFreqIndex, 0, sampleSize - 1);
        // The band holds at least bin start, so the divisor below is never zero.
        int end = Mathf.Clamp(highFreqIndex, start + 1, sampleSize);

        for (int i = start; i < end; i++)
        {
            sum += samples[i];
        }

        float average = sum / (end - start);
        // For example, an average of 0.005 with sensitivity 100 gives 0.5.
        float normalized = Mathf.Clamp01(average * sensitivity);

        if (invertResponse)
        {
            normalized = 1f - normalized;
        }

        return Mathf.Lerp(minWeight, maxWeight, normalized);
    }
}
