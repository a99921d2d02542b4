// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro, TextAlignmentOptions and TMPro_EventManager.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Center = 514 }

    /// <summary>A TMP text; setting a different text raises TMPro_EventManager.TEXT_CHANGED_EVENT with this object.</summary>
    public class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value) return;
                m_text = value;
                TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
            }
        }

        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    /// <summary>A list of listeners; adding one already present does nothing.</summary>
    public class FastAction<A>
    {
        private readonly List<Action<A>> listeners = new List<Action<A>>();

        public void Add(Action<A> rhs) { if (!listeners.Contains(rhs)) listeners.Add(rhs); }
        public void Remove(Action<A> rhs) { listeners.Remove(rhs); }
        public void Call(A a) { foreach (var listener in listeners.ToArray()) listener(a); }

        internal void Clear() { listeners.Clear(); }
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }
}
