using UnityEngine;

/// <summary>
/// Manages global uniforms for the Fake Global Illumination shader.
/// Uses the named property system: _Global_PropertyName
/// </summary>
[ExecuteAlways]
public class FakeGIManager : MonoBehaviour
{
    // --- Fake GI Properties ---
    
    [Header("Global Toggle")]
    public bool enableGI = true;

    /// <summary>
    /// Values pushed as shader globals, so they affect every material that reads these names.
    /// </summary>
    [Header("Fake Global Illumination")]
    [Range(0f, 2f)] public float giIntensity = 1.08f;
    [Range(0.01f, 0.35f)] public float giSampleDistance = 0.25f;
    [Range(0.1f, 2f)] public float giBlurSoftness = 1.2f;
    [Range(0.02f, 0.25f)] public float edgeWidth = 0.04f;
    [Range(0f, 3f)] public float colorSaturation = 2f;

    [Range(0f, 2f)] public float brightness = 1.6f;
    public Color giTint = Color.white;

    // --- Rim Light Properties ---

    [Header("Rim Light Style")]
    [Range(0.2f, 4f)] public float rimFalloff = 1.0f; // How much to drop off facing lights
    [Range(1f, 8f)] public float rimSoftness = 1.6f;    // Softness of the rim transition

    // --- Shader Global Property IDs ---

    // Fake GI Names
    private static readonly int _GIEnabled = Shader.PropertyToID("_Global_GIEnabled");
    private static readonly int _GIIntensity = Shader.PropertyToID("_Global_GIIntensity");
    /// <summary>
    /// The Inspector names differ from the shader names here: giSampleDistance goes to
    /// _Global_GIBlurRadius and giBlurSoftness to _Global_GIBlurAmount.
    /// </summary>
    private static readonly int _GIBlurRadius = Shader.PropertyToID("_Global_GIBlurRadius");
    private static readonly int _GIBlurAmount = Shader.PropertyToID("_Global_GIBlurAmount");
    private static readonly int _GIEdgeWidth = Shader.PropertyToID("_Global_GIEdgeWidth");
    private static readonly int _GISaturation = Shader.PropertyToID("_Global_GISaturation");
    private static readonly int _GIBrightness = Shader.PropertyToID("_Global_GIBrightness");
    private static readonly int _GITint = Shader.PropertyToID("_Global_GITint");

    // Rim Light Names
    private static readonly int _RimPower = Shader.PropertyToID("_Global_RimPower");
    private static readonly int _RimSoftness = Shader.PropertyToID("_Global_RimSoftness");

    private void OnEnable() => ApplySettings();
    /// <summary>
    /// With ExecuteAlways this also runs in edit mode, so Inspector edits show in the Scene view
    /// without entering play mode.
    /// </summary>
    private void OnValidate() => ApplySettings();

    private void Update() 
    {
    }

    /// <summary>
    /// Pushes all global settings to the shader.
    /// </summary>
    public void ApplySettings()
    {
        // 1. Push Fake GI Configs (Named Globals)
        Shader.SetGlobalFloat(_GIEnabled, enableGI ? 1f : 0f);
        Shader.SetGlobalFloat(_GIIntensity, giIntensity);
        Shader.SetGlobalFloat(_GIBlurRadius, giSampleDistance);
        Shader.SetGlobalFloat(_GIBlurAmount, giBlurSoftness);
        Shader.SetGlobalFloat(_GIEdgeWidth, edgeWidth);
        Shader.SetGlobalFloat(_GISaturation, colorSaturation);
        Shader.SetGlobalFloat(_GIBrightness, brightness);
        Shader.SetGlobalColor(_GITint, giTint);

        // 2. Push Rim Light Configs
        Shader.SetGlobalFloat(_RimPower, rimFalloff);
        Shader.SetGlobalFloat(_RimSoftness, rimSoftness);
    }

    /// <summary>
    /// Force a refresh of the GI configuration (useful when modifying at runtime)
    /// </summary>
    public void RefreshGI() => ApplySettings();
}
