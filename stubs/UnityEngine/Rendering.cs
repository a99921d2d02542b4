// Stand-in for Unity's rendering types: Texture, Texture2D, Sprite, Shader, Material, Renderer, SpriteRenderer, LineRenderer; they keep state and draw nothing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    /// <summary>A rectangle of a texture. pivot is in pixels of the rect; bounds are local units.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is normalised (0..1) over the rect, as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (pixelsPerUnit <= 0f) pixelsPerUnit = 100f;
            var s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            return s;
        }

        /// <summary>Local bounds: the rect's size in units, placed so the pivot is the origin. z size 0.2 as Unity reports for sprites.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
                Vector2 centre = new Vector2((rect.width * 0.5f - pivot.x) / pixelsPerUnit,
                                             (rect.height * 0.5f - pivot.y) / pixelsPerUnit);
                return new Bounds(new Vector3(centre.x, centre.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, float> s_GlobalFloats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Color> s_GlobalColors = new Dictionary<int, Color>();

        /// <summary>Stable id per property name for the whole process (never reset: scripts keep ids in static fields).</summary>
        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id))
                {
                    id = s_Ids.Count + 1;
                    s_Ids[name] = id;
                }
                return id;
            }
        }

        /// <summary>There are no shader assets: any name gives a shader object of that name.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out Shader s) || s == null)
            {
                s = new Shader { name = name };
                s_Shaders[name] = s;
            }
            return s;
        }

        public static void SetGlobalFloat(int nameID, float value) => s_GlobalFloats[nameID] = value;
        public static float GetGlobalFloat(string name) => GetGlobalFloat(PropertyToID(name));
        public static float GetGlobalFloat(int nameID) => s_GlobalFloats.TryGetValue(nameID, out float v) ? v : 0f;

        public static void SetGlobalColor(int nameID, Color value) => s_GlobalColors[nameID] = value;
        public static Color GetGlobalColor(string name) => GetGlobalColor(PropertyToID(name));
        public static Color GetGlobalColor(int nameID) => s_GlobalColors.TryGetValue(nameID, out Color c) ? c : Color.clear;

        internal static void ResetGlobals()
        {
            s_GlobalFloats.Clear();
            s_GlobalColors.Clear();
            s_Shaders.Clear();
        }
    }

    /// <summary>Holds float, color and texture-offset properties by id.</summary>
    public class Material : Object
    {
        private static readonly int s_Color = Shader.PropertyToID("_Color");

        private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        /// <summary>A copy of source's shader and properties.</summary>
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
            m_Offsets = new Dictionary<int, Vector2>(source.m_Offsets);
        }

        /// <summary>Instantiate(material) gives an independent copy with the same name.</summary>
        internal override Object CloneAsset() => new Material(this);

        /// <summary>The "_Color" property; white until set (the sprite shaders' default tint).</summary>
        public Color color
        {
            get => m_Colors.TryGetValue(s_Color, out Color c) ? c : Color.white;
            set => m_Colors[s_Color] = value;
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Floats.TryGetValue(nameID, out float v) ? v : 0f;

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value) => m_Offsets[nameID] = value;
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => m_Offsets.TryGetValue(nameID, out Vector2 v) ? v : Vector2.zero;
    }

    /// <summary>
    /// A Component with enabled, a material and sorting. material hands out a per-renderer copy of
    /// sharedMaterial made on first access (then sharedMaterial is that copy, as in Unity).
    /// </summary>
    public class Renderer : Component
    {
        // Which renderer each instanced material belongs to (kept outside the fields so a cloned
        // renderer does not think it owns its original's copy).
        private static readonly ConditionalWeakTable<Material, Renderer> s_InstanceOwner = new ConditionalWeakTable<Material, Renderer>();

        private Material m_Material;
        private bool m_MaterialAssigned;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>The material a fresh renderer of this kind uses; none for a plain Renderer.</summary>
        internal virtual Material CreateDefaultMaterial() => null;

        private Material Current
        {
            get
            {
                if (!m_MaterialAssigned)
                {
                    m_Material = CreateDefaultMaterial();
                    m_MaterialAssigned = true;
                }
                return m_Material;
            }
        }

        public Material sharedMaterial
        {
            get => Current;
            set { m_Material = value; m_MaterialAssigned = true; }
        }

        public Material material
        {
            get
            {
                Material current = Current;
                if (current == null) return null;
                if (s_InstanceOwner.TryGetValue(current, out Renderer owner) && ReferenceEquals(owner, this))
                    return current;
                var copy = new Material(current) { name = current.name + " (Instance)" };
                s_InstanceOwner.AddOrUpdate(copy, this);
                m_Material = copy;
                return copy;
            }
            set { m_Material = value; m_MaterialAssigned = true; }
        }

        /// <summary>World bounds; a plain renderer has none, so a point at its position.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>The world AABB of local bounds taken through the transform chain (its 8 corners).</summary>
        internal Bounds WorldBoundsOf(Bounds local)
        {
            Vector3 mn = local.min, mx = local.max;
            Bounds result = default;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z);
                Vector3 w = transform.TransformPoint(corner);
                if (i == 0) result = new Bounds(w, Vector3.zero);
                else result.Encapsulate(w);
            }
            return result;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Material CreateDefaultMaterial() => new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };

        /// <summary>The world AABB of the sprite's local bounds; a point at the position without a sprite.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                return WorldBoundsOf(sprite.bounds);
            }
        }
    }

    /// <summary>Keeps its positions and widths; draws nothing.</summary>
    public class LineRenderer : Renderer
    {
        private List<Vector3> m_Positions = new List<Vector3>();

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;

        /// <summary>Growing adds points at the origin, shrinking drops the last ones.</summary>
        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                if (value < 0) value = 0;
                while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "LineRenderer.SetPosition index out of bounds");
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "LineRenderer.GetPosition index out of bounds");
            return m_Positions[index];
        }
    }

    public static partial class EngineLoop
    {
        static partial void ResetRendering()
        {
            Shader.ResetGlobals();
            QualitySettings.vSyncCount = 0;
        }
    }
}
