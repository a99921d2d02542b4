// Stand-in for Beautify (Beautify.Universal): the settings as a plain object holding its parameters.
using UnityEngine.Rendering;

namespace Beautify.Universal
{
    public class Beautify
    {
        public ClampedFloatParameter vignettingBlink = new ClampedFloatParameter(0f, 0f, 1f);
    }

    public static class BeautifySettings
    {
        private static Beautify _settings;

        public static Beautify settings => _settings ??= new Beautify();

        internal static void ResetSettings() => _settings = null;
    }
}
