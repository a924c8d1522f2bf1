// Stand-in for the engine's UI text and mesh pipeline (Graphic mesh rebuild, Text, TextGenerator, VertexHelper, UIVertex,
// Font, ColorUtility; UnityEngine.Events' UnityAction): a plain monospace layout; a dirty Graphic rebuilds its mesh before rendering.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    /// <summary>
    /// Only position, colour and uv0 exist here; Unity's UIVertex also carries a normal, a tangent
    /// and uv1 to uv3.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }

    /// <summary>
    /// Only startCharIdx is filled; Unity's UILineInfo also has height, topY and leading.
    /// </summary>
    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public struct TextGenerationSettings
    {
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public TextAnchor textAnchor;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    /// <summary>
    /// A monospace layout: a glyph is size/2 wide and size high and gets one quad (TL, TR, BR, BL) with a 16x16 atlas cell
    /// by its code; spaces advance without a quad. With rich text, color/size/b/i tags are skipped and &lt;quad size= width=&gt;
    /// gives one quad size high and size*width wide. Lines wrap at words within the extents' width (Wrap), lines that do not
    /// fit the extents' height are dropped (Truncate); positions are relative to the pivot, times scaleFactor.
    /// </summary>
    public class TextGenerator
    {
        static readonly Regex s_Tag = new Regex(@"\G<(?:(color|size)=([^>]+)|(/color|/size|b|/b|i|/i)|quad([^>]*))>");
        static readonly Regex s_Attr = new Regex(@"(\w+)=([0-9.]+)");

        struct Glyph { public int index; public float w, h; public bool quad, space, newline; public char ch; public Color32 color; }
        class Line { public readonly List<Glyph> glyphs = new List<Glyph>(); public int start; public float width, height; }

        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();

        public IList<UIVertex> verts => m_Verts;
        public IList<UILineInfo> lines => m_Lines;
        public int characterCountVisible { get; private set; }

        /// <summary>
        /// Empty here, because Populate always lays the text out again.
        /// </summary>
        public void Invalidate() { }
        /// <summary>
        /// The context is ignored and no warnings are logged, while Unity reports layout errors
        /// against that object.
        /// </summary>
        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context) => Populate(str, settings);

        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear(); m_Lines.Clear();
            var ls = Layout(str ?? "", settings, true, true, out var shown);
            characterCountVisible = shown;
            float total = 0f;
            foreach (var l in ls) total += l.height * settings.lineSpacing;
            var ext = settings.generationExtents;
            var anchor = UI.Text.GetTextAnchorPivot(settings.textAnchor);
            float s = settings.scaleFactor;
            float top = (1f - settings.pivot.y) * ext.y - (ext.y - total) * (1f - anchor.y);
            foreach (var l in ls)
            {
                m_Lines.Add(new UILineInfo { startCharIdx = l.start });
                float x = -settings.pivot.x * ext.x + (ext.x - l.width) * anchor.x, bottom = top - l.height;
                foreach (var g in l.glyphs)
                {
                    if (!g.space && !g.newline)
                    {
                        float u = g.quad ? 0f : g.ch % 16 / 16f, v = g.quad ? 0f : g.ch / 16 % 16 / 16f, d = g.quad ? 1f : 1f / 16f;
                        Add(x, bottom + g.h, u, v + d, g.color, s); Add(x + g.w, bottom + g.h, u + d, v + d, g.color, s);
                        Add(x + g.w, bottom, u + d, v, g.color, s); Add(x, bottom, u, v, g.color, s);
                    }
                    x += g.w;
                }
                top -= l.height * settings.lineSpacing;
            }
            return true;
        }

        void Add(float x, float y, float u, float v, Color32 c, float s) =>
            m_Verts.Add(new UIVertex { position = new Vector3(x * s, y * s), color = c, uv0 = new Vector2(u, v) });

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float w = 0f;
            foreach (var l in Layout(str ?? "", settings, false, false, out _)) w = Mathf.Max(w, l.width);
            return w * settings.scaleFactor;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            float h = 0f;
            foreach (var l in Layout(str ?? "", settings, true, false, out _)) h += l.height * settings.lineSpacing;
            return h * settings.scaleFactor;
        }

        static List<Line> Layout(string str, TextGenerationSettings st, bool wrap, bool truncate, out int shown)
        {
            var glyphs = new List<Glyph>();
            var colors = new Stack<Color32>(); colors.Push(st.color);
            var sizes = new Stack<float>(); sizes.Push(st.fontSize);
            for (int i = 0; i < str.Length; i++)
            {
                Match m;
                if (st.richText && str[i] == '<' && (m = s_Tag.Match(str, i)).Success && ApplyTag(m, i, glyphs, colors, sizes))
                {
                    i += m.Length - 1;
                    continue;
                }
                char ch = str[i];
                if (ch == '\r') continue;
                glyphs.Add(new Glyph { index = i, ch = ch, w = ch == '\n' ? 0f : sizes.Peek() / 2f, h = sizes.Peek(), space = ch == ' ' || ch == '\t', newline = ch == '\n', color = colors.Peek() });
            }

            var ext = st.generationExtents;
            shown = str.Length;
            bool wraps = wrap && st.horizontalOverflow == HorizontalWrapMode.Wrap && ext.x > 0f;
            var result = new List<Line> { new Line() };
            foreach (var g in glyphs)
            {
                var cur = result[result.Count - 1];
                if (g.newline) { cur.glyphs.Add(g); result.Add(new Line { start = g.index + 1 }); continue; }
                if (wraps && !g.space && cur.glyphs.Count > 0 && cur.width + g.w > ext.x + 1e-3f)
                {
                    var next = new Line { start = g.index };
                    int sp = cur.glyphs.FindLastIndex(x => x.space);
                    if (sp >= 0 && sp < cur.glyphs.Count - 1)
                    {
                        next.glyphs.AddRange(cur.glyphs.GetRange(sp + 1, cur.glyphs.Count - sp - 1));
                        cur.glyphs.RemoveRange(sp + 1, cur.glyphs.Count - sp - 1);
                        next.start = next.glyphs[0].index;
                    }
                    Measure(cur); Measure(next);
                    result.Add(cur = next);
                }
                cur.glyphs.Add(g);
                cur.width += g.w;
            }
            float total = 0f;
            for (int i = 0; i < result.Count; i++)
            {
                Measure(result[i]);
                result[i].height = Mathf.Max(result[i].height, st.fontSize);
                total += result[i].height * st.lineSpacing;
                if (truncate && st.verticalOverflow == VerticalWrapMode.Truncate && ext.y > 0f && total > ext.y + 1e-3f)
                {
                    shown = result[i].start;
                    result.RemoveRange(i, result.Count - i);
                    break;
                }
            }
            return result;
        }

        /// <summary>False for a color/size tag whose value does not parse: it shows as text.</summary>
        static bool ApplyTag(Match m, int i, List<Glyph> glyphs, Stack<Color32> colors, Stack<float> sizes)
        {
            switch (m.Groups[1].Value + m.Groups[3].Value)
            {
                case "color": if (!ColorUtility.TryParseHtmlString(m.Groups[2].Value, out var c)) return false; colors.Push(c); break;
                case "size": if (!float.TryParse(m.Groups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var z)) return false; sizes.Push(z); break;
                case "/color": if (colors.Count > 1) colors.Pop(); break;
                case "/size": if (sizes.Count > 1) sizes.Pop(); break;
                case "":
                    float size = sizes.Peek(), width = 1f;
                    foreach (Match a in s_Attr.Matches(m.Groups[4].Value))
                    {
                        float.TryParse(a.Groups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f);
                        if (a.Groups[1].Value == "size") size = f; else if (a.Groups[1].Value == "width") width = f;
                    }
                    glyphs.Add(new Glyph { index = i, w = size * width, h = size, quad = true, color = colors.Peek() });
                    break;
            }
            return true;
        }

        static void Measure(Line l)
        {
            l.width = 0f; l.height = 0f;
            foreach (var g in l.glyphs) { l.width += g.w; if (!g.newline) l.height = Mathf.Max(l.height, g.h); }
        }
    }

    public static class ColorUtility
    {
        /// <summary>#RGB, #RGBA, #RRGGBB or #RRGGBBAA.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            // A string without a leading '#' fails here, so named colours such as "red" fail,
            // though Unity accepts them, both in this call and in color tags.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(System.Linq.Enumerable.Select(hex, c => new string(c, 2)));
            if (hex.Length == 6) hex += "FF";
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Verts.Count;
        public int currentIndexCount => m_Indices.Count;
        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_Verts[i];
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int s = m_Verts.Count;
            for (int i = 0; i < 4; i++) m_Verts.Add(verts[i]);
            m_Indices.AddRange(new[] { s, s + 1, s + 2, s + 2, s + 3, s });
        }
    }

    public abstract partial class Graphic
    {
        static readonly List<Graphic> s_Dirty = new List<Graphic>();
        static Graphic() { EngineLoop.onRender += RebuildDirty; }
        bool m_VertsDirty;

        /// <summary>The stand-in's read-back: the mesh of the last rebuild (OnPopulateMesh filled it).</summary>
        public VertexHelper mesh { get; } = new VertexHelper();

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); }
        /// <summary>
        /// Nothing is scheduled here, while Unity queues the graphic for a layout rebuild.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty()
        {
            if (m_VertsDirty) return;
            m_VertsDirty = true;
            s_Dirty.Add(this);
        }

        /// <summary>Before rendering, each frame: dirty active graphics fill their mesh.</summary>
        static void RebuildDirty()
        {
            var dirty = s_Dirty.ToArray();
            s_Dirty.Clear();
            foreach (var g in dirty)
            {
                g.m_VertsDirty = false;
                if (g != null && g.IsActive()) g.OnPopulateMesh(g.mesh);
            }
        }

        /// <summary>The rect as one quad of the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            var v = UIVertex.simpleVert;
            v.color = color;
            var q = new UIVertex[4];
            q[0] = v; q[0].position = new Vector3(r.xMin, r.yMax); q[1] = v; q[1].position = new Vector3(r.xMax, r.yMax);
            q[2] = v; q[2].position = new Vector3(r.xMax, r.yMin); q[3] = v; q[3].position = new Vector3(r.xMin, r.yMin);
            vh.Clear();
            vh.AddUIVertexQuad(q);
        }

        /// <summary>
        /// Returns the point unchanged; Unity snaps it to the pixel grid when the canvas is pixel
        /// perfect.
        /// </summary>
        public Vector2 PixelAdjustPoint(Vector2 point) => point;
    }

    public partial class Text
    {
        static Font s_DefaultFont;
        protected string m_Text = "";
        protected bool m_DisableFontTextureRebuiltCallback;
        private UIVertex[] m_TempVerts = new UIVertex[4];
        TextGenerator m_TextCache, m_TextCacheForLayout;

        /// <summary>A text gets the built-in font, as the editor gives a new label one.</summary>
        public Font font { get; set; } = s_DefaultFont ?? (s_DefaultFont = new Font("Arial"));
        public bool alignByGeometry { get; set; }
        /// <summary>
        /// Neither flag goes into GetGenerationSettings, so best fit never resizes text here,
        /// unlike Unity.
        /// </summary>
        public bool resizeTextForBestFit { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public TextGenerator cachedTextGenerator => m_TextCache ?? (m_TextCache = new TextGenerator());
        public TextGenerator cachedTextGeneratorForLayout => m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator());
        public float pixelsPerUnit { get { var c = canvas; return c != null ? c.scaleFactor : 1f; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            color = color, fontSize = fontSize, lineSpacing = lineSpacing, richText = supportRichText,
            scaleFactor = pixelsPerUnit, textAnchor = alignment, horizontalOverflow = horizontalOverflow,
            verticalOverflow = verticalOverflow, generationExtents = extents, pivot = rectTransform.pivot,
        };

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor) => new Vector2((int)anchor % 3 * 0.5f, 1f - (int)anchor / 3 * 0.5f);

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            if (font == null) return;
            cachedTextGenerator.PopulateWithErrors(m_Text, GetGenerationSettings(rectTransform.rect.size), gameObject);
            var verts = cachedTextGenerator.verts;
            for (int i = 0; i < verts.Count; i++)
            {
                m_TempVerts[i & 3] = verts[i];
                m_TempVerts[i & 3].position /= pixelsPerUnit;
                if ((i & 3) == 3) toFill.AddUIVertexQuad(m_TempVerts);
            }
        }
    }
}
