// Stand-in for Unity's QualitySettings: the vSyncCount setting, kept only (reset to 0 by EngineLoop.Reset).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }
}
