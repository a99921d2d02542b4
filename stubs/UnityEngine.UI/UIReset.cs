// Stand-in engine hook: resets the UI stand-ins' static state (EventSystem.current, TMP text-changed listeners) on EngineLoop.Reset.
namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static partial void ResetUI()
        {
            EventSystems.EventSystem.ResetAll();
            TMPro.TMPro_EventManager.TEXT_CHANGED_EVENT.Clear();
        }
    }
}
