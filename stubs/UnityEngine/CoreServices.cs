// Stand-in for Unity's services (Debug, Application, Screen, Input, Gizmos, JsonUtility, SceneManager) and inspector attributes: plain, set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum LogType { Error, Warning = 2, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace = "")
        {
            Console.WriteLine(type == LogType.Log ? message : $"{type}: {message}");
            Application.Raise(message, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        /// <summary>
        /// The context object is ignored in this stub. In Unity it links the console message to
        /// that object, and the LogError overload below ignores it in the same way.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// This is always true in this stub, unlike Unity, where it is false while the editor is
        /// not in play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>A folder the host may set; by default a temp folder, created as Unity's always exists.</summary>
        public static string persistentDataPath { get; set; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-standin-data")).FullName;

        /// <summary>
        /// This stub only logs the address, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"OpenURL: {url}");

        internal static void Raise(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);

        internal static void ResetState()
        {
            logMessageReceived = null;
            targetFrameRate = -1;
        }
    }

    public enum FullScreenMode { FullScreenWindow = 1, Windowed = 3 }

    public static class Screen
    {
        /// <summary>
        /// The size starts at a fixed 1920 by 1080 and changes only through SetResolution, unlike
        /// Unity, which reports the real window size.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
            fullScreenMode = mode;
        }

        internal static void ResetState() => SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
    }

    public enum KeyCode { Space = 32 }

    /// <summary>Input as the host sets it: keys, mouse buttons, axes and the mouse position.</summary>
    public static class Input
    {
        static readonly Dictionary<KeyCode, (bool down, int frame)> keys = new Dictionary<KeyCode, (bool, int)>();
        static readonly Dictionary<int, (bool down, int frame)> buttons = new Dictionary<int, (bool, int)>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool down) => Set(keys, key, down);
        public static void SetMouseButton(int button, bool down) => Set(buttons, button, down);
        public static void SetAxis(string axis, float value) => axes[axis] = value;

        static void Set<TKey>(Dictionary<TKey, (bool down, int frame)> map, TKey key, bool down)
        {
            map.TryGetValue(key, out var state);
            if (state.down != down) map[key] = (down, Time.frameCount + 1);
        }

        public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var s) && s.down && s.frame == Time.frameCount;
        public static bool GetMouseButton(int button) => buttons.TryGetValue(button, out var s) && s.down;
        public static float GetAxis(string axis) => axes.TryGetValue(axis, out var v) ? v : 0f;
        /// <summary>
        /// This stub returns exactly what GetAxis returns. In Unity, GetAxis smooths keyboard and
        /// joystick axes and GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string axis) => GetAxis(axis);

        internal static void ResetState()
        {
            keys.Clear();
            buttons.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>Editor drawing: draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    /// <summary>Hands on to System.Text.Json with public fields, as Unity's serializer sees them.</summary>
    public static class JsonUtility
    {
        static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = pretty,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers = { info => { for (int i = info.Properties.Count - 1; i >= 0; i--) if (!(info.Properties[i].AttributeProvider is FieldInfo)) info.Properties.RemoveAt(i); } }
            }
        };

        public static string ToJson(object obj, bool prettyPrint) => JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }

    public enum InspectorSort { ByName }
    public enum InspectorSortDirection { Ascending }
    [AttributeUsage(AttributeTargets.Enum)] public sealed class InspectorOrderAttribute : Attribute { public InspectorOrderAttribute(InspectorSort mode, InspectorSortDirection direction) { } }

    public class UnityException : Exception { }

    /// <summary>AddComponent adds these types first.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>Loading a scene destroys every root object not kept by DontDestroyOnLoad, then raises sceneLoaded, where the host builds the scene.</summary>
    public static class SceneManager
    {
        static readonly List<string> buildScenes = new List<string>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            int index = buildScenes.IndexOf(sceneName);
            // An unknown name is added as a new build scene and loaded, unlike Unity, which logs
            // an error for a scene missing from the build settings and loads nothing.
            if (index < 0) { buildScenes.Add(sceneName); index = buildScenes.Count - 1; }
            Load(sceneName, index);
        }

        /// <summary>
        /// An index past the end is filled with generated names and then loaded, unlike Unity,
        /// which logs an error for an index outside the build settings.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            while (buildScenes.Count <= sceneBuildIndex) buildScenes.Add("Scene" + buildScenes.Count);
            Load(buildScenes[sceneBuildIndex], sceneBuildIndex);
        }

        /// <summary>
        /// Loading runs at once here: old objects are destroyed and sceneLoaded is raised before
        /// LoadScene returns, whereas Unity completes the load in the next frame.
        /// </summary>
        static void Load(string sceneName, int index)
        {
            foreach (var go in EngineLoop.RootObjects())
                if (!go.dontDestroyOnLoad) EngineLoop.DestroyNow(go);
            active = new Scene { name = sceneName, buildIndex = index };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void ResetState()
        {
            buildScenes.Clear();
            buildScenes.Add("Main");
            active = new Scene { name = "Main", buildIndex = 0 };
            sceneLoaded = null;
        }

        static SceneManager() => ResetState();
    }
}
