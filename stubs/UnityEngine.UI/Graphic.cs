// Stand-in for Unity's UGUI (UnityEngine.UI): Graphic, Image and the legacy Text; they keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>A visible UI element: its colour and whether raycasts can hit it.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest Canvas on this object or above it.</summary>
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public class Image : Graphic
    {
        public enum Type { Simple = 0, Filled = 3 }

        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; } = Type.Simple;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    /// <summary>The legacy UI text; null is stored as an empty string.</summary>
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
