/*
 * A singleton that survives scene loads and plays a vignetting "blink" through Beautify. A second
 * instance destroys its own GameObject in Awake. StartVignettingBlink ramps vignettingBlink from 0
 * to 1 over one second, holds it for one second, then ramps it back to 0. Calls are not guarded
 * against each other, so overlapping blinks all write the value each frame.
 */
using UnityEngine;
using System.Collections;
using Beautify.Universal;
using UnityEngine.Rendering;
public class VignettingBlinkManager : MonoBehaviour
{
    public static VignettingBlinkManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void StartVignettingBlink()
    {
        StartCoroutine(BlinkVignetting());
    }

    private IEnumerator BlinkVignetting()
    {
        float duration = 1f;
        
        // Yielding the nested coroutine waits until the ramp has finished before the hold starts.
        yield return StartCoroutine(ChangeVignetting(0f, 1f, duration));
        
        yield return new WaitForSeconds(1f);
        
        yield return StartCoroutine(ChangeVignetting(1f, 0f, duration));
    }

    private IEnumerator ChangeVignetting(float from, float to, float duration)
    {
        float elapsed = 0f;
        
        while (elapsed < duration)
        {
            // The value is computed before elapsed advances, so the first frame writes exactly
            // from.
            float current = Mathf.Lerp(from, to, elapsed / duration);
            BeautifySettings.settings.vignettingBlink.Override(current);
            elapsed += Time.deltaTime;
            yield return null;
        }
        
        // The loop stops before reaching 1, so this last write makes sure the value ends exactly
        // at to.
        BeautifySettings.settings.vignettingBlink.Override(to);
    }
}
