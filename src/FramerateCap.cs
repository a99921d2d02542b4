/*
 * Picks how frame pacing is set. With vsync on, frames follow the display's refresh. With it off,
 * vsync is cleared and Application.targetFrameRate takes the field's value. SetFrameRate runs in
 * Awake, again in Start, and whenever ToggleVSync or an inspector edit during play calls it.
 * SetTargetFrameRate only stores the rate while vsync is on, so the rate applies once vsync is
 * turned off.
 */
using UnityEngine;

public class FramerateCap : MonoBehaviour
{
    [Header("Framerate Settings")]
    [Tooltip("Target framerate (set to 60 for 60 FPS cap)")]
    public int targetFrameRate = 60;
    
    [Tooltip("Enable VSync (overrides target framerate on desktop)")]
    public bool enableVSync = false;
    
    void Awake()
    {
        SetFrameRate();
    }
    
    void Start()
    {
        SetFrameRate();
    }
    
    void SetFrameRate()
    {
        if (enableVSync)
        {
            QualitySettings.vSyncCount = 1;
            Debug.Log("VSync enabled - framerate synced to display refresh rate");
        }
        else
        {
            // vSyncCount has to be zero here, since Unity ignores targetFrameRate while vsync is
            // on.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = targetFrameRate;
            Debug.Log($"VSync disabled - target framerate set to {targetFrameRate} FPS");
        }
    }
    
    // Method to change framerate at runtime if needed
    public void SetTargetFrameRate(int newTargetFPS)
    {
        targetFrameRate = newTargetFPS;
        if (!enableVSync)
        {
            Application.targetFrameRate = targetFrameRate;
            Debug.Log($"Target framerate changed to {targetFrameRate} FPS");
        }
    }
    
    // Method to toggle VSync
    public void ToggleVSync(bool enable)
    {
        enableVSync = enable;
        SetFrameRate();
    }
    
    // For testing in editor
    void OnValidate()
    {
        if (Application.isPlaying)
        {
            SetFrameRate();
        }
    }
}
