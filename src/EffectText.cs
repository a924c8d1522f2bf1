/*
 * Extends the UI Text component so that custom <t=...> tags in the text add shadow, outline,
 * gradient and underline effects to the glyphs they enclose. The text setter and Start pass the
 * raw string through TextInterpreter. It strips the custom tags, leaves the rest in m_Text for the
 * base generator, and records each tag's character range twice: as an index into the stripped
 * string, and as a count that also skips rich text markup and whitespace. OnPopulateMesh lets the
 * generator build glyph quads and picks which index set matches them. Each tag then rewrites or
 * appends vertices in the generator's list, and the result is copied into the VertexHelper in
 * groups of four, so every effect adds whole quads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// 文本控件
/// 支持一段文字添加多种效果，支持图片图集，如阴影，顶点渐变，自定义图片id显示等
/// </summary>
[AddComponentMenu("UI/EffectText")]
public class EffectText : Text
{
    /// <summary>
    /// The text interpreter
    /// </summary>
    private TextInterpreter m_textInterpreter = new TextInterpreter();

    /// <summary>
    /// The m temporary vertices
    /// </summary>
    private UIVertex[] m_TempVerts;

    /// <summary>
    /// Initializes a new instance of the <see cref="EffectText"/> class.
    /// </summary>
    protected EffectText()
    {
        // Reads the base Text's private m_TempVerts by reflection. The base constructor has
        // already run, so the field is set, and because arrays are reference types this field and
        // the base class share one buffer. OnPopulateMesh and ApplyUnderlineEffect fill its slots
        // 0 to 3.
        m_TempVerts = (typeof(Text).GetField("m_TempVerts", (BindingFlags.NonPublic | BindingFlags.Instance)).GetValue(this)) as UIVertex[];
    }

    /// <summary>
    /// The _text
    /// </summary>
    [SerializeField, TextArea(3, 10)]
    private string _text = string.Empty;

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    /// <value>The text.</value>
    public override string text
    {
        // _text keeps the raw string with its custom tags, while m_Text, which the base generator
        // draws, gets the parsed string, and each parse refreshes finalVertCount. Setting the same
        // non-empty string again returns without parsing or dirtying anything.
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null clears like empty text. Clearing text that is already empty, both parsed and
                // stored, skips parsing.
                value = string.Empty;
                if (string.IsNullOrEmpty(m_Text) && string.IsNullOrEmpty(_text))
                {
                    return;
                }
                // Parsing the empty string also releases the old tags and sets finalVertCount to
                // zero.
                m_Text = m_textInterpreter.Parse(value, out finalVertCount);

                SetVerticesDirty();
            }
            else if (_text != value)
            {
                m_Text = m_textInterpreter.Parse(value, out finalVertCount);

                SetVerticesDirty();
                SetLayoutDirty();
            }
            // Stored after parsing, so the comparison above sees the previous raw string.
            _text = value;
        }
        get
        {
            // Returns the raw string with its tags, not the parsed m_Text that is drawn.
            return _text;
        }
    }

    /// <summary>
    /// The m final vertex count
    /// </summary>
    private int finalVertCount;

    /// <summary>
    /// Starts this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Rich text is forced on because the skipping count built by ReplaceRichText treats color,
        // size, b and i tags as markup that yields no glyph.
        alignByGeometry = false;
        supportRichText = true;
        // A value set in the Inspector reaches the serialized _text without the setter, so it is
        // parsed here.
        m_Text = m_textInterpreter.Parse(_text, out finalVertCount);
        SetVerticesDirty();
        SetLayoutDirty();
    }

    /// <summary>
    /// Called when [destroy].
    /// </summary>
    protected override void OnDestroy()
    {
        // Returns the tag objects to their pools before the base teardown.
        m_textInterpreter.Clear();

        base.OnDestroy();
    }

    /// <summary>
    /// Called when [populate mesh].
    /// </summary>
    /// <param name="toFill">To fill.</param>
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        // Without a font there is nothing to generate, and the mesh is left as it was.
        if (font == null)
        {
            return;
        }

        m_DisableFontTextureRebuiltCallback = true;

        var extents = rectTransform.rect.size;
        var settings = GetGenerationSettings(extents);
        // The generator works on m_Text, so t tags never reach it. Its vertices are scaled by
        // unitsPerPixel only when they are copied out at the end, so effect offsets such as shadow
        // x or underline h are in the generator's units.
        cachedTextGenerator.PopulateWithErrors(m_Text, settings, gameObject);

        var verts = cachedTextGenerator.verts;
        // Example: with pixelsPerUnit 2, a vertex at x 40 ends up at x 20.
        var unitsPerPixel = 1 / pixelsPerUnit;
        var vertCount = verts.Count;

        // With no glyph quads the mesh is emptied and no tag runs, so tag ranges are never read
        // against an empty list.
        if (vertCount <= 0)
        {
            toFill.Clear();
            return;
        }

        // Tag ranges are character indexes, so the first glyph vertex is index * 4.
        // Gradients run first, so the glyph copies that other effects append carry their colours.
        // Shadows run last, because a shadow turns the glyph slots into the shadow and appends the
        // glyph after them.
        var tags = m_textInterpreter.tags.OrderBy(t => t.type == TagType.Gradient ? 0 : t.type == TagType.Shadow ? 2 : 1).ToList();
        if (tags.Count > 0)
        {
            //是否多了换行标志
            bool hasNewLineTag = UseRichTextMode(vertCount);
            // list and verts are the same object, so the vertices that effects add or overwrite
            // here are the ones the copy loop below reads.
            var list = verts as List<UIVertex>;
            // Otherwise tags run in parse order. Each one reads only the first vertCount glyph
            // vertices, never copies appended by an earlier tag.
            for (int i = 0; i < tags.Count; i++)
            {
                var tag = tags[i];
                // Each case casts to the class whose type property returns that TagType. ToTag
                // builds only these four classes.
                switch (tag.type)
                {
                    case TagType.Shadow:
                        ApplyShadowEffect(tag as Shadow, list, vertCount, hasNewLineTag);
                        break;
                    case TagType.Outline:
                        ApplyOutlineEffect(tag as Outline, list, vertCount, hasNewLineTag);
                        break;
                    case TagType.Gradient:
                        ApplyGradientEffect(tag as Gradient, list, vertCount, hasNewLineTag);
                        break;
                    case TagType.Underline:
                        ApplyUnderlineEffect(tag as Underline, list, vertCount, hasNewLineTag);
                        break;
                }
            }
        }

        // Re-read so that the copy loop also covers the quads the effects appended after the
        // glyphs.
        vertCount = verts.Count;
        var rect = rectTransform.rect;
        var anchorPivot = GetTextAnchorPivot(alignment);
        var textAnchorPivot = Vector2.zero;
        // Picks the rect corner the alignment anchors to. The right edge is used only when the
        // pivot x is 1, and the bottom only when the pivot y is 0. Example: pivot (1, 0) gives
        // (xMax, yMin), and pivot (0.5, 0.5) gives (xMin, yMax).
        textAnchorPivot.x = anchorPivot.x == 1 ? rect.xMax : rect.xMin;
        textAnchorPivot.y = anchorPivot.y == 0 ? rect.yMin : rect.yMax;
        // The distance between that corner and its pixel-snapped position. When it is non-zero,
        // every vertex is shifted by it so the text lands on whole pixels.
        var roundingOffset = PixelAdjustPoint(textAnchorPivot) - textAnchorPivot;

        toFill.Clear();
        if (roundingOffset != Vector2.zero)
        {
            for (int i = 0; i < vertCount; ++i)
            {
                // i & 3 is the slot within the current quad. On slot 3 the four gathered vertices
                // go in as one quad, so vertices short of a full quad at the end are never added.
                int tempVertsIndex = i & 3;
                m_TempVerts[tempVertsIndex] = verts[i];
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                m_TempVerts[tempVertsIndex].position.x += roundingOffset.x;
                m_TempVerts[tempVertsIndex].position.y += roundingOffset.y;
                if (tempVertsIndex == 3)
                    toFill.AddUIVertexQuad(m_TempVerts);
            }
        }
        else
        {
            for (int i = 0; i < vertCount; ++i)
            {
                int tempVertsIndex = i & 3;
                m_TempVerts[tempVertsIndex] = verts[i];
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                if (tempVertsIndex == 3)
                    toFill.AddUIVertexQuad(m_TempVerts);
            }
        }

        m_DisableFontTextureRebuiltCallback = false;
    }

    /// <summary>
    /// Applies the shadow effect.
    /// </summary>
    /// <param name="verts">The verts.</param>
    /// <param name="tag">The tag.</param>
    private void ApplyShadowEffect(Shadow tag, List<UIVertex> verts, int vertCount, bool useRichMode)
    {
        // Tag ends are inclusive character indexes, hence end * 4 + 4. The cap at vertCount keeps
        // the loop inside the glyph vertices. Example: characters 2 to 4 give vertices 8 up to but
        // not including 20.
        int start = tag.GetStart(useRichMode) * 4;
        int end = Mathf.Min(tag.GetEnd(useRichMode) * 4 + 4, vertCount);
        // A range that starts past the last glyph vertex is dropped. Equal start and end make the
        // loop run zero times.
        if (end < start)
        {
            return;
        }
        // Grows the capacity once, up front, before the Add calls below.
        int capacity = verts.Count + ((end - start) * 4);
        if (verts.Capacity < capacity)
        {
            verts.Capacity = capacity;
        }
        UIVertex item;
        for (int i = start; i < end; i++)
        {
            item = verts[i];
            verts.Add(item);
            Vector3 position = item.position;
            position.x = position.x + tag.x;
            position.y = position.y + tag.y;
            item.position = position;
            Color color = tag.c;
            // Glyph alpha is a byte, so dividing by 255 scales the tag alpha into the glyph's
            // fade. Example: tag alpha 1 and glyph alpha 128 give about 0.5.
            color.a = color.a * verts[i].color.a / 255f;
            item.color = color;
            verts[i] = item;
        }
    }

    /// <summary>
    /// Applies the outline effect.
    /// </summary>
    /// <param name="verts">The verts.</param>
    /// <param name="tag">The tag.</param>
    private void ApplyOutlineEffect(Outline tag, List<UIVertex> verts, int vertCount, bool useRichMode)
    {
        // Uses the same inclusive range and cap as ApplyShadowEffect.
        int start = tag.GetStart(useRichMode) * 4;
        int end = Mathf.Min(tag.GetEnd(useRichMode) * 4 + 4, vertCount);
        if (end < start)
        {
            return;
        }
        int capacity = verts.Count + (((end - start) * 4) * 5);
        if (verts.Capacity < capacity)
        {
            verts.Capacity = capacity;
        }
        UIVertex item;
        // The two loops give four offsets in this order: (-x,-y), (-x,+y), (+x,-y), (+x,+y). Each
        // is appended as a full copy of the range in the outline colour. Unlike the shadow, the
        // glyph slots keep the glyphs.
        for (int i = -1; i <= 1; i += 2)
        {
            for (int j = -1; j <= 1; j += 2)
            {
                for (int k = start; k < end; k++)
                {
                    item = verts[k];
                    Vector3 position = item.position;
                    position.x += tag.x * i;
                    position.y += tag.y * j;
                    item.position = position;
                    Color color = tag.c;
                    color.a = color.a * verts[k].color.a / 255f;
                    item.color = color;
                    verts.Add(item);
                }
            }
        }
        // Appends the glyphs once more after the four outline copies, so they come last in the
        // list. This reads the glyph slots, which this method left unchanged.
        for (int j = start; j < end; j++)
        {
            verts.Add(verts[j]);
        }
    }

    /// <summary>
    /// Applies the gradient effect.
    /// </summary>
    /// <param name="verts">The verts.</param>
    /// <param name="tag">The tag.</param>
    private void ApplyGradientEffect(Gradient tag, List<UIVertex> verts, int vertCount, bool useRichMode)
    {
        int start = tag.GetStart(useRichMode) * 4;
        int end = Mathf.Min(tag.GetEnd(useRichMode) * 4 + 4, vertCount);
        if (end < start)
        {
            return;
        }
        float minPos = float.MaxValue;
        float maxPos = float.MinValue;
        // The projection axis is (-x, y). With the defaults x 0 and y -1 it is (0, -1), so the
        // highest vertex has the lowest projection and takes c1: white at the top, fading to black
        // at the bottom.
        Vector2 dir = new Vector2(-tag.x, tag.y);
        // The first pass finds the span of projections over the whole range, so one gradient
        // stretches across all the tagged glyphs rather than across each glyph.
        for (int j = start; j < end; j++)
        {
            float dot = Vector3.Dot(verts[j].position, dir);
            if (dot > maxPos)
            {
                maxPos = dot;
            }
            if (dot < minPos)
            {
                minPos = dot;
            }
        }
        float height = maxPos - minPos;
        for (int j = start; j < end; j++)
        {
            UIVertex item = verts[j];
            // t runs from 0 at the smallest projection to 1 at the largest. Example: vertices at y
            // 10 and -10 on axis (0, -1) project to -10 and 10, height 20, so y 10 gets c1 and y
            // -10 gets c2.
            item.color = Color32.Lerp(tag.c1, tag.c2, (Vector3.Dot(item.position, dir) - minPos) / height);
            verts[j] = item;
        }
    }

    /// <summary>
    /// The underline text
    /// </summary>
    static private TextGenerator underlineGenerator = new TextGenerator();

    /// <summary>
    /// Applies the underline effect.
    /// </summary>
    /// <param name="verts">The verts.</param>
    /// <param name="tag">The tag.</param>
    private void ApplyUnderlineEffect(Underline tag, List<UIVertex> verts, int vertCount, bool useRichMode)
    {
        int start = tag.GetStart(useRichMode) * 4;
        int end = Mathf.Min(tag.GetEnd(useRichMode) * 4 + 4, vertCount);
        // An empty range (e.g. only spaces, or cut off) has no quad to draw the bar under.
        if (end <= start)
        {
            return;
        }
        int capacity = verts.Count + ((end - start) * 4);
        if (verts.Capacity < capacity)
        {
            verts.Capacity = capacity;
        }
        var extents = rectTransform.rect.size;
        var settings = GetGenerationSettings(extents);

        // Lays out a single underscore with the same settings to borrow its texture coordinates.
        // The generator is static, so every EffectText shares it.
        underlineGenerator.Populate("_", settings);
        underlineGenerator.Invalidate();
        var underlineVerts = underlineGenerator.verts;

        // All four corners take the midpoint of slots 0 and 2. The bar therefore samples one point
        // inside the underscore glyph rather than its outline, tinted by tag.c.
        Vector2 uv = (underlineVerts[0].uv0 + underlineVerts[2].uv0) / 2;
        for (int i = 0; i < 4; i++)
        {
            UIVertex item = underlineVerts[i];
            item.uv0 = uv;
            underlineVerts[i] = item;
        }

        // A quad whose bottom lies more than half the font size from the line's first quad counts
        // as a new line. Example: font size 20 gives a tolerance of 10.
        float verticalTolerance = fontSize * 0.5f;
        // The code treats slot 3 of a quad as its left-bottom corner and slot 2 as its
        // right-bottom corner. vert holds the first quad of the line being underlined.
        UIVertex vert = verts[start + 3];
        float minYPos = vert.position.y;
        float maxYPos = verts[start].position.y;
        var underlinePositions = new Vector3[4];
        UIVertex corner;

        // j visits slot 2 of each quad in the range. A bar is emitted when a quad starts a new
        // line, covering the line before it, and at the last quad.
        for (int j = start + 2; j <= end - 2; j += 4)
        {
            corner = verts[j];
            bool newLine = Mathf.Abs(corner.position.y - vert.position.y) > verticalTolerance;
            if (newLine || j == (end - 2))
            {
                // On a line break the bar ends at the previous quad, the last one on its line. At
                // the final quad of the same line it ends at that quad.
                int barEnd = (newLine || j != (end - 2)) ? (j - 4) : j;
                corner = verts[barEnd];
                minYPos = Mathf.Min(minYPos, corner.position.y);
                maxYPos = Mathf.Max(maxYPos, verts[barEnd - 1].position.y);
                // The bar hangs below the lowest bottom on the line, from minYPos down to minYPos
                // - h, and spans from the left of the first quad to the right of the last.
                // Example: lowest bottom 0 and h 2 give a bar from y 0 to y -2.
                var sPos = new Vector2(vert.position.x, (minYPos - tag.h));

                underlinePositions[0] = sPos + new Vector2(0, tag.h);
                underlinePositions[1] = underlinePositions[0] + new Vector3(corner.position.x - vert.position.x, 0);
                underlinePositions[2] = sPos + new Vector2(corner.position.x - vert.position.x, 0);
                underlinePositions[3] = sPos;

                for (int k = 0; k < 4; k++)
                {
                    m_TempVerts[k] = underlineVerts[k];
                    m_TempVerts[k].color = tag.c;
                    m_TempVerts[k].position = underlinePositions[k];
                    verts.Add(m_TempVerts[k]);
                }
                // After a bar, the current quad opens the next line, and its bottom resets the
                // lowest point.
                vert = verts[j + 1];
                minYPos = vert.position.y;
                if (newLine && (j == (end - 2)))
                {
                    // When the last quad itself starts a new line, stepping back four makes the
                    // loop visit it again. That pass finds no break and emits the last line's bar.
                    // Example: two quads on two lines, end 8: j 6 emits line one's bar and steps
                    // back, then j 6 again emits line two's bar.
                    j -= 4;
                }
            }
            else
            {
                minYPos = Mathf.Min(minYPos, corner.position.y);
                maxYPos = Mathf.Max(maxYPos, verts[j - 1].position.y);
            }
        }
    }

    /// <summary>
    /// Uses the right text generator mode.
    /// </summary>
    /// <returns><c>true</c> if using right text generator mode otherwise, <c>false</c>.</returns>
    /// <param name="vertCount">The vertex count.</param>
    private bool UseRichTextMode(int vertCount)
    {
        // If the generator made exactly the quads Parse counted while skipping markup and
        // whitespace, raw indexes are chosen only when there are more vertices than four per
        // visible character.
        if (vertCount == finalVertCount)
        {
            return vertCount > this.cachedTextGenerator.characterCountVisible * 4;
        }

        // Otherwise it measures the text. Raw indexes are used when the preferred width exceeds
        // sizeDelta with horizontal overflow off, or when the wrapped preferred height does not
        // fit with vertical overflow off. Text that fits uses the skipping counts.
        var setting = GetGenerationSettings(Vector2.zero);
        if (this.cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, setting) / pixelsPerUnit < this.rectTransform.sizeDelta.x || horizontalOverflow == HorizontalWrapMode.Overflow)
        {
            setting = GetGenerationSettings(new Vector2(this.rectTransform.rect.size.x, 0.0f));
            return !(((this.cachedTextGeneratorForLayout.GetPreferredHeight(this.m_Text, setting) / this.pixelsPerUnit) < this.rectTransform.sizeDelta.y) || verticalOverflow == VerticalWrapMode.Overflow);
        }

        return true;
    }

    /// <summary>
    /// Replaces the rich text.
    /// </summary>
    /// <returns>The rich text.</returns>
    /// <param name="str">The string.</param>
    private static string ReplaceRichText(string str)
    {
        // Strips color, size, b and i markup and every newline, tab, carriage return and space,
        // leaving the characters the skipping index set counts. Example: "<b>a b</b>\n" becomes
        // "ab", length 2.
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }
        // The lazy match cuts each opening color tag at its own closing bracket.
        str = Regex.Replace(str, "<color=(.+?)>", "");
        str = str.Replace("</color>", "");

        str = Regex.Replace(str, "<size=(.+?)>", "");
        str = str.Replace("</size>", "");

        str = str.Replace("<b>", "");
        str = str.Replace("</b>", "");

        str = str.Replace("<i>", "");
        str = str.Replace("</i>", "");

        str = str.Replace("\n", "");
        str = str.Replace("\t", "");
        str = str.Replace("\r", "");
        str = str.Replace(" ", "");
        return str;
    }

    /// <summary>
    /// 自定义富文本解释器
    /// </summary>
    private class TextInterpreter
    {
        /// <summary>
        /// The open
        /// </summary>
        private static readonly List<InterpretInfo> open = new List<InterpretInfo>();
        /// <summary>
        /// The tag reg
        /// </summary>
        private static readonly Regex TagReg = new Regex(@"</*t[^>]*>");

        /// <summary>
        /// The text builder
        /// </summary>
        private static StringBuilder s_TextBuilder = new StringBuilder();

        /// <summary>
        /// The close
        /// </summary>
        private List<Tag> close;

        /// <summary>
        /// The tag suffix
        /// </summary>
        private const string TagSuffix = "</t>";
        /// <summary>
        /// The pool
        /// </summary>
        private static ObjectPool<InterpretInfo> pool = new ObjectPool<InterpretInfo>(null, null);

        /// <summary>
        /// Gets the tags.
        /// </summary>
        /// <value>The tags.</value>
        public List<Tag> tags
        {
            // Returns the list itself, which Parse fills and Clear empties.
            get { return close; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextInterpreter"/> class.
        /// </summary>
        public TextInterpreter()
        {
            close = new List<Tag>();
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Releases each tag through the Pool of its own class, then empties the list. Parse
            // calls this first, so the tags from an earlier parse are released before new ones are
            // made.
            if (close.Count > 0)
            {
                for (int i = 0, size = close.Count; i < size; i++)
                {
                    var tag = close[i];
                    switch (tag.type)
                    {
                        case TagType.Shadow:
                            Pool<Shadow>.Release(tag as Shadow);
                            break;
                        case TagType.Outline:
                            Pool<Outline>.Release(tag as Outline);
                            break;
                        case TagType.Gradient:
                            Pool<Gradient>.Release(tag as Gradient);
                            break;
                        case TagType.Underline:
                            Pool<Underline>.Release(tag as Underline);
                            break;
                    }
                }
                close.Clear();
            }
        }

        /// <summary>
        /// Parses the specified input text.
        /// </summary>
        /// <returns>The specified output text</returns>
        /// <param name="inputText">The input text.</param>
        public string Parse(string inputText, out int finalVertCount)
        {
            // The builder, the open stack and the InterpretInfo pool are static and shared by
            // every TextInterpreter. Parse resets the builder and the stack before it starts.
            s_TextBuilder.Remove(0, s_TextBuilder.Length);
            Clear();
            open.Clear();
            var beginIndex = 0;
            // TagReg matches opening t tags and the closing </t>, and all other markup stays in
            // the text. Example: "ab<t=u>cd</t>e" yields "abcde" with one underline over
            // characters 2 to 3 in both index sets.
            var tagMatch = TagReg.Match(inputText);
            var restext = "";
            int size = 0;
            while (tagMatch.Success)
            {
                restext = inputText.Substring(beginIndex, tagMatch.Index - beginIndex);
                s_TextBuilder.Append(restext);
                beginIndex = tagMatch.Index + tagMatch.Length;
                // size counts the text characters so far, skipping markup and whitespace, which
                // gives the second index set.
                size += ReplaceRichText(restext).Length;
                if (tagMatch.Value == TagSuffix)
                {
                    // A closing tag pairs with the most recent open tag, so t tags nest. A closing
                    // tag with nothing open is dropped.
                    if (open.Count > 0)
                    {
                        var info = open[open.Count - 1];
                        open.RemoveAt(open.Count - 1);
                        // end is inclusive: the last character before the closing tag. A tag
                        // around no text ends before it starts and is discarded.
                        info.end = s_TextBuilder.Length - 1;
                        info.end_NotRichMode = size - 1;
                        if (info.end >= info.start)
                        {
                            var tag = info.ToTag();
                            // ToTag returns null for markup it does not build, such as an unknown
                            // type letter, and that markup is then ignored.
                            if (tag != null)
                            {
                                close.Add(tag);
                            }
                        }
                        info.Reset();
                        pool.Release(info);
                    }
                    tagMatch = tagMatch.NextMatch();
                    continue;
                }
                // Any other match opens a tag at the current builder length and count. Its
                // parameters are read only when it closes.
                var openInfo = pool.Get();
                openInfo.tagMatch = tagMatch;
                openInfo.start = s_TextBuilder.Length;
                openInfo.start_NotRichMode = size;
                open.Add(openInfo);
                tagMatch = tagMatch.NextMatch();
            }

            // Tags still open here have no closing tag and are discarded without producing a Tag.
            if (open.Count > 0)
            {
                for (int i = 0, size2 = open.Count; i < size2; i++)
                {
                    open[i].Reset();
                    pool.Release(open[i]);
                }
                open.Clear();
            }
            restext = inputText.Substring(beginIndex, inputText.Length - beginIndex);
            s_TextBuilder.Append(restext);
            size += ReplaceRichText(restext).Length;
            // Four vertices per counted character, the figure UseRichTextMode compares against.
            // Example: "abcde" gives 20.
            finalVertCount = size * 4;
            return s_TextBuilder.ToString();
        }

        /// <summary>
        /// 解释信息
        /// </summary>
        private class InterpretInfo
        {
            /// <summary>
            /// The tag reg
            /// </summary>
            static readonly Regex TagReg = new Regex(@"<t=([^>\s]+)([^>]*)>");
            /// <summary>
            /// The item reg
            /// </summary>
            static readonly Regex ItemReg = new Regex(@"(\w+)=([^\s]+)");

            /// <summary>
            /// The tag match
            /// </summary>
            public Match tagMatch;
            /// <summary>
            /// The start
            /// </summary>
            public int start;
            /// <summary>
            /// The end
            /// </summary>
            public int end;

            /// <summary>
            /// The start
            /// </summary>
            public int start_NotRichMode;
            /// <summary>
            /// The end
            /// </summary>
            public int end_NotRichMode;

            /// <summary>
            /// Resets this instance.
            /// </summary>
            public void Reset()
            {
                // Only the match is cleared, because the index fields are overwritten when the
                // object is reused.
                tagMatch = null;
            }

            /// <summary>
            /// Toes the tag.
            /// </summary>
            /// <returns>The tag.</returns>
            public Tag ToTag()
            {
                Tag tag = null;
                // Group 1 is the type name and group 2 the rest of the tag, read as name=value
                // pairs. Example: "<t=s c=#FF0000 x=2 y=-2>" makes a red Shadow offset by 2 and
                // -2.
                var match = TagReg.Match(tagMatch.Value);
                if (match.Success)
                {
                    var typeName = match.Groups[1].Value;
                    // A type beginning with # yields no tag.
                    if (!typeName.StartsWith("#"))
                    {
                        var matches = ItemReg.Matches(match.Groups[2].Value);
                        switch (typeName)
                        {
                            case "s":
                                tag = Pool<Shadow>.Get();
                                break;
                            case "o":
                                tag = Pool<Outline>.Get();
                                break;
                            case "g":
                                tag = Pool<Gradient>.Get();
                                break;
                            case "u":
                                tag = Pool<Underline>.Get();
                                break;
                        }
                        if (tag != null)
                        {
                            tag.start = this.start;
                            tag.end = this.end;
                            tag.start_NotRichMode = this.start_NotRichMode;
                            tag.end_NotRichMode = this.end_NotRichMode;
                            // Parameters apply in order, so a repeated name keeps its last value.
                            // Names the tag class does not handle are ignored.
                            for (int i = 0; i < matches.Count; i++)
                            {
                                var name = matches[i].Groups[1].Value;
                                var value = matches[i].Groups[2].Value;
                                tag.SetValue(name, value);
                            }
                        }
                    }
                }
                return tag;
            }
        }
    }

    /// <summary>
    /// Type
    /// </summary>
    private enum TagType
    {
        /// <summary>
        /// None is what the base Tag reports, and the effect and release switches have no case for
        /// it.
        /// </summary>
        None,
        Shadow,
        Outline,
        Gradient,
        Underline,
    }

    /// <summary>
    /// 标记
    /// </summary>
    private abstract class Tag
    {
        /// <summary>
        /// The start
        /// </summary>
        public int start;
        /// <summary>
        /// The end
        /// </summary>
        public int end;
        /// <summary>
        /// The start
        /// </summary>
        public int start_NotRichMode;
        /// <summary>
        /// The end
        /// </summary>
        public int end_NotRichMode;

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public abstract void SetValue(string name, string value);

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public virtual TagType type
        {
            get { return TagType.None; }
        }

        /// <summary>
        /// Picks the raw index into the parsed string or the count that skips markup and
        /// whitespace, as chosen by UseRichTextMode.
        /// </summary>
        public int GetStart(bool useRichMode)
        {
            return useRichMode ? start : start_NotRichMode;
        }

        public int GetEnd(bool useRichMode)
        {
            return useRichMode ? end : end_NotRichMode;
        }
    }

    /// <summary>
    /// 阴影
    /// </summary>
    private class Shadow : Tag
    {
        /// <summary>
        /// The c
        /// </summary>
        public Color c = Color.black;
        /// <summary>
        /// The x
        /// </summary>
        public float x = 1;
        /// <summary>
        /// The y
        /// </summary>
        public float y = -1;

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override TagType type
        {
            get
            {
                return TagType.Shadow;
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public override void SetValue(string name, string value)
        {
            // If x or y fails to parse, float.TryParse sets it to 0 rather than keeping the
            // default.
            switch (name)
            {
                case "c":
                    ColorUtility.TryParseHtmlString(value, out c);
                    break;
                case "x":
                    float.TryParse(value, out x);
                    break;
                case "y":
                    float.TryParse(value, out y);
                    break;
            }
        }
    }

    /// <summary>
    /// 轮廓
    /// </summary>
    private class Outline : Shadow
    {
        /// <summary>
        /// Outline reuses Shadow's colour, offsets and parameter names. Only its type differs,
        /// which routes it to ApplyOutlineEffect.
        /// </summary>
        public override TagType type
        {
            get
            {
                return TagType.Outline;
            }
        }
    }

    /// <summary>
    /// 渐变
    /// </summary>
    private class Gradient : Tag
    {
        /// <summary>
        /// The c
        /// </summary>
        public Color c1 = Color.white;
        /// <summary>
        /// The c
        /// </summary>
        public Color c2 = Color.black;
        /// <summary>
        /// The x
        /// </summary>
        public float x;
        /// <summary>
        /// The y
        /// </summary>
        public float y = -1;

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override TagType type
        {
            get
            {
                return TagType.Gradient;
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public override void SetValue(string name, string value)
        {
            // x and y set the projection axis that ApplyGradientEffect uses, and c1 and c2 its end
            // colours.
            switch (name)
            {
                case "c1":
                    ColorUtility.TryParseHtmlString(value, out c1);
                    break;
                case "c2":
                    ColorUtility.TryParseHtmlString(value, out c2);
                    break;
                case "x":
                    float.TryParse(value, out x);
                    break;
                case "y":
                    float.TryParse(value, out y);
                    break;
            }
        }
    }

    /// <summary>
    /// 下划线
    /// </summary>
    private class Underline : Tag
    {
        /// <summary>
        /// The color
        /// </summary>
        public Color c = Color.white;
        /// <summary>
        /// The height
        /// </summary>
        public float h = 2;

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override TagType type
        {
            get
            {
                return TagType.Underline;
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public override void SetValue(string name, string value)
        {
            // h is the bar's thickness below the glyphs, in generator units. An unparsable h
            // becomes 0.
            switch (name)
            {
                case "c":
                    ColorUtility.TryParseHtmlString(value, out c);
                    break;
                case "h":
                    float.TryParse(value, out h);
                    break;
            }
        }
    }
}
