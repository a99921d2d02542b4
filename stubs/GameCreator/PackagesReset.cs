// Stand-in engine hook: clears the Game Creator and Beautify stand-ins' static state on EngineLoop.Reset().
using GameCreator.Runtime.Common;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static partial void ResetPackages()
        {
            SingletonRegistry.ResetAll();
            SaveLoadManager.ClearSlots();
            Beautify.Universal.BeautifySettings.ResetSettings();
        }
    }
}
