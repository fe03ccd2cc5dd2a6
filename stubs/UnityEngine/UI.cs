// Stand-in for the Unity engine's UI: assets (Sprite, Texture2D, Material, Font), CanvasGroup, UnityEngine.Events,
// UnityEngine.EventSystems (pointer handlers) and UnityEngine.UI (Graphic with a real VertexHelper mesh and mesh effects,
// Image, Text with a fixed per-character metric, Button, Slider, InputField, Outline, LayoutElement).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity UI rendering. A Graphic whose colour, material or sprite changes, or that is
    /// enabled, is marked dirty. RebuildDirty then rebuilds the meshes of the active dirty graphics
    /// through a VertexHelper, passes each mesh to the enabled IMeshModifier components on the same
    /// object, and stores the resulting triangle list in m_mesh. Text lays out one quad per visible
    /// character with the fixed font advance, and Shadow and Outline add tinted, offset copies
    /// beneath the mesh.
    /// </summary>
    public class Texture : Object
    {
        public int width = 1, height = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        // A quad over the rectangle, in units around the pivot.
        public Bounds bounds => new Bounds(new Vector3((0.5f - pivot.x / rect.width) * rect.width, (0.5f - pivot.y / rect.height) * rect.height) / pixelsPerUnit, new Vector3(rect.width, rect.height) / pixelsPerUnit);
        // A quad over the rectangle, or the polygon given to OverrideGeometry (in pixels of the rectangle).
        Vector2[] m_polygon;
        ushort[] m_triangles;
        public Vector2[] vertices => Array.ConvertAll(m_polygon ?? new[] { new Vector2(0, rect.height), new Vector2(rect.width, rect.height), Vector2.zero, new Vector2(rect.width, 0) }, p => (p - pivot) / pixelsPerUnit);
        public Vector2[] uv => Array.ConvertAll(m_polygon ?? new[] { new Vector2(0, rect.height), new Vector2(rect.width, rect.height), Vector2.zero, new Vector2(rect.width, 0) }, p => new Vector2(p.x / rect.width, p.y / rect.height));
        public ushort[] triangles => m_triangles ?? new ushort[] { 0, 1, 3, 3, 2, 0 };
        public void OverrideGeometry(Vector2[] vertices, ushort[] triangles) { m_polygon = vertices; m_triangles = triangles; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        // pivot is normalised (0..1) as in Unity; kept in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, m_name = texture != null ? texture.name : "" };
    }

    public class Material : Object { }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public struct CharacterInfo
    {
        public int advance;
    }

    /// <summary>A font with a fixed metric: every character advances half the font size. As in Unity, a character's
    /// info is found only once it was requested at that size and style.</summary>
    public class Font : Object
    {
        public int fontSize = 14;
        readonly HashSet<(char, int, FontStyle)> m_requested = new HashSet<(char, int, FontStyle)>();
        internal static int Advance(char c, int size) => c == '\n' ? 0 : Mathf.RoundToInt(size * 0.5f);
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { foreach (char c in characters) m_requested.Add((c, size, style)); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) => GetCharacterInfo(ch, out info, size, FontStyle.Normal);
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            bool found = m_requested.Contains((ch, size, style));
            info = new CharacterInfo { advance = found ? Advance(ch, size) : 0 };
            return found;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public struct UIVertex
    {
        public Vector3 position, normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public static UIVertex simpleVert => new UIVertex { color = Color.white, normal = new Vector3(0, 0, -1), tangent = new Vector4(1, 0, 0, -1) };
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_calls = new List<Delegate>();
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => m_calls.Add(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in m_calls.ToList()) a(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public class PointerEventData { }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_verts = new List<UIVertex>();
        readonly List<int> m_indices = new List<int>();
        public int currentVertCount => m_verts.Count;
        public void Clear() { m_verts.Clear(); m_indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_verts[i];
        public void SetUIVertex(UIVertex vertex, int i) => m_verts[i] = vertex;
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position; v.color = color; v.uv0 = uv0;
            m_verts.Add(v);
        }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_indices.Add(idx0); m_indices.Add(idx1); m_indices.Add(idx2); }
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices) { int s = m_verts.Count; m_verts.AddRange(verts); m_indices.AddRange(indices.Select(i => i + s)); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) { int s = m_verts.Count; m_verts.AddRange(verts); m_indices.AddRange(Enumerable.Range(s, verts.Count)); }
        /// <summary>The mesh as a triangle list: three vertices per triangle.</summary>
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(m_indices.Select(i => m_verts[i])); }
    }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    public abstract class Graphic : UIBehaviour
    {
        internal static readonly HashSet<Graphic> s_dirty = new HashSet<Graphic>();
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public bool raycastTarget = true;
        // The vertices of the last mesh built for this graphic, after its mesh effects.
        internal readonly List<UIVertex> m_mesh = new List<UIVertex>();

        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { set { m_Material = value; SetVerticesDirty(); } }
        public RectTransform rectTransform => (RectTransform)transform;

        public virtual void SetVerticesDirty() => s_dirty.Add(this);
        protected override void OnEnable() => SetVerticesDirty();

        // A quad over the rectangle.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        // The canvas update at the end of a frame: the mesh is built and handed to the mesh effects on the object.
        internal static void RebuildDirty()
        {
            foreach (Graphic g in s_dirty.ToList())
            {
                if (g != null && !g.gameObject.activeInHierarchy) continue;
                s_dirty.Remove(g);
                if (g == null) continue;
                var vh = new VertexHelper();
                g.OnPopulateMesh(vh);
                foreach (Component c in g.gameObject.GetComponents<Component>())
                    if (c is IMeshModifier m && (!(c is Behaviour b) || b.enabled)) m.ModifyMesh(vh);
                vh.GetUIVertexStream(g.m_mesh);
            }
        }
    }

    /// <summary>
    /// Image draws the plain Graphic quad whatever its sprite and type. Unity builds sliced, tiled
    /// and filled meshes from the sprite.
    /// </summary>
    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        public Type type = Type.Simple;
        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetVerticesDirty(); } }
        public Sprite overrideSprite => m_Sprite;
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";
        public Font font;
        public int fontSize = 14, resizeTextMaxSize = 40;
        public bool supportRichText = true, resizeTextForBestFit;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;

        public virtual string text { get => m_Text; set { if (m_Text == value) return; m_Text = value ?? ""; SetVerticesDirty(); } }

        string Visible => supportRichText ? System.Text.RegularExpressions.Regex.Replace(m_Text, "</?(b|i|size|color|material|quad)(=[^>]*)?>", "") : m_Text;

        // The text's lines: wrapped at the rectangle's width when horizontalOverflow is Wrap.
        List<string> Lines()
        {
            float width = horizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : float.MaxValue;
            var lines = new List<string>();
            foreach (string para in Visible.Split('\n'))
            {
                string line = "";
                foreach (char c in para)
                {
                    if (line.Length > 0 && Width(line + c) > width) { lines.Add(line); line = ""; }
                    line += c;
                }
                lines.Add(line);
            }
            return lines;
        }
        float Width(string s) => s.Sum(c => (float)Font.Advance(c, fontSize));

        public float preferredWidth => Visible.Split('\n').Max(Width);
        public float preferredHeight => Lines().Count * fontSize * 1.2f;

        // A quad per visible character, laid out line by line from the top left of the rectangle.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            float y = r.yMax, h = fontSize * 1.2f;
            foreach (string line in Lines())
            {
                float x = r.xMin;
                foreach (char c in line)
                {
                    float a = Font.Advance(c, fontSize);
                    if (!char.IsWhiteSpace(c))
                    {
                        int s = vh.currentVertCount;
                        vh.AddVert(new Vector3(x, y - h), color, new Vector2(0, 0));
                        vh.AddVert(new Vector3(x, y), color, new Vector2(0, 1));
                        vh.AddVert(new Vector3(x + a, y), color, new Vector2(1, 1));
                        vh.AddVert(new Vector3(x + a, y - h), color, new Vector2(1, 0));
                        vh.AddTriangle(s, s + 1, s + 2);
                        vh.AddTriangle(s + 2, s + 3, s);
                    }
                    x += a;
                }
                y -= h;
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        Graphic graphic => GetComponent<Graphic>();
        protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    // Adds a copy of the mesh under it, moved by effectDistance and tinted with effectColor.
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public bool useGraphicAlpha = true;

        protected void ApplyShadow(List<UIVertex> verts, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex v = verts[i];
                verts.Add(v);
                v.position += new Vector3(x, y);
                Color32 c = effectColor;
                if (useGraphicAlpha) c.a = (byte)(c.a * verts[i].color.a / 255);
                v.color = c;
                verts[i] = v;
            }
        }

        public override void ModifyMesh(VertexHelper vh) => Apply(vh, new[] { effectDistance });

        protected void Apply(VertexHelper vh, Vector2[] offsets)
        {
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            int n = verts.Count;
            foreach (Vector2 d in offsets) ApplyShadow(verts, verts.Count - n, verts.Count, d.x, d.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }

    // Four shadows, one at each diagonal.
    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            float x = effectDistance.x, y = effectDistance.y;
            Apply(vh, new[] { new Vector2(x, y), new Vector2(x, -y), new Vector2(-x, y), new Vector2(-x, -y) });
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public Graphic targetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image => targetGraphic as Image;
    }

    /// <summary>
    /// This button has no onClick event and takes no pointer input, unlike Unity's, which raises
    /// onClick when clicked.
    /// </summary>
    public class Button : Selectable { }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value, m_MinValue, m_MaxValue = 1f;
        public float value
        {
            get => m_Value;
            set
            {
                // Only clamps. Unity's Slider also rounds when whole numbers are set, updates its
                // visuals and raises onValueChanged.
                m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        /// <summary>
        /// Only stores the string. Unity's InputField also applies its character limit and content
        /// type and raises onValueChanged.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight = -1;
    }
}
