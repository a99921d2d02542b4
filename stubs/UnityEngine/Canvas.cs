// Stand-in for Unity's UI Canvas, RenderMode and CanvasGroup (UnityEngine namespace).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>A UI canvas. An overlay root canvas covers the screen, so its world units are screen pixels.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
    }

    /// <summary>Groups UI elements: alpha, and whether they can be used and hit by raycasts.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        /// <summary>False when an enabled CanvasGroup on t or above it has the given flag off.</summary>
        internal static bool AllowAll(Transform t, Func<CanvasGroup, bool> flag)
        {
            for (; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !flag(group)) return false;
            return true;
        }
    }
}
