// Stand-in for Unity's UnityEngine.EventSystems: EventSystem (current), pointer event data and raycast results.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system; the first enabled one is <see cref="current"/>.</summary>
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
            set
            {
                enabledSystems.Remove(value);
                if (value != null) enabledSystems.Insert(0, value);
            }
        }

        private void OnEnable() { if (!enabledSystems.Contains(this)) enabledSystems.Add(this); }
        private void OnDisable() { enabledSystems.Remove(this); }

        internal static void ResetAll() { enabledSystems.Clear(); }
    }

    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    /// <summary>A pointer event: the screen position and which button, Left unless set.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public InputButton button { get; set; } = InputButton.Left;
    }

    /// <summary>One hit of a UI raycast.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
