using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITextTests
{
    static readonly Color32 Red = new Color32(255, 0, 0, 255), Blue = new Color32(0, 0, 255, 255);

    /// <summary>A label size 300x40, font size 20 (glyphs 10x20), upper left; one frame runs Start and the rebuild.</summary>
    static T Label<T>(string text, float height = 40f) where T : Text
    {
        TestEnv.Boot();
        var t = new GameObject("label").AddComponent<T>();
        t.rectTransform.sizeDelta = new Vector2(300f, height);
        t.fontSize = 20;
        t.alignment = TextAnchor.UpperLeft;
        t.text = text;
        EngineLoop.RunFrames(1);
        return t;
    }

    static List<UIVertex> Mesh(Graphic g, string text = null)
    {
        if (text != null) { ((Text)g).text = text; EngineLoop.RunFrames(1); }
        var list = new List<UIVertex>();
        var v = new UIVertex();
        for (int i = 0; i < g.mesh.currentVertCount; i++) { g.mesh.PopulateUIVertex(ref v, i); list.Add(v); }
        return list;
    }

    [Fact]
    public void EffectText_draws_shadow_outline_gradient_underline()
    {
        var t = Label<EffectText>("a<t=s c=#FF0000 x=1 y=-1>bc</t>d");
        var m = Mesh(t);
        Assert.Equal(4, t.cachedTextGenerator.characterCountVisible);   // "abcd"
        Assert.Equal(24, m.Count);                                      // 4 glyphs + copies of b, c drawn over their shadows
        for (int i = 4; i < 12; i++)
        {
            Assert.Equal(Red, m[i].color);
            Assert.Equal(m[i + 12].position + new Vector3(1f, -1f), m[i].position);
        }
        Assert.Equal(new Color32(255, 255, 255, 255), m[20].color);

        // nested outline around a gradient, then an underline: g recolours b, o adds 4 copies + glyphs of a and b, u one quad
        m = Mesh(t, "<t=o c=#00FF00 x=1 y=1>a<t=g c1=#FF0000 c2=#0000FF x=-1 y=-1>b</t></t><t=u c=#FFFF00 h=2>cd</t>");
        Assert.Equal(16 + 40 + 4, m.Count);
        for (int i = 0; i < 8; i++) Assert.Equal(m[i].position - new Vector3(1f, 1f), m[16 + i].position);
        Assert.Equal(new Color32(0, 255, 0, 255), m[16].color);
        // gradient along (1,-1) over b (10x20): top-left c1, bottom-right c2, bottom-left two thirds
        Assert.Equal(Red, m[4].color);
        Assert.Equal(Blue, m[6].color);
        Assert.Equal(Color32.Lerp(Red, Blue, 2f / 3f), m[7].color);
        var ul = m.GetRange(56, 4);
        Assert.Equal(new Color32(255, 255, 0, 255), ul[0].color);
        Assert.Equal(new Vector3(m[11].position.x, m[11].position.y), ul[0].position);   // from c's bottom left
        Assert.Equal(m[14].position.x, ul[2].position.x);                                 // to d's right
        Assert.Equal(m[11].position.y - 2f, ul[2].position.y);

        // a gradient around a shadow colours the glyph, not its shadow; an outline around a shadow copies the glyph
        m = Mesh(t, "<t=g c1=#FF0000 c2=#FF0000><t=s c=#0000FF>a</t></t><t=o c=#00FF00 x=1 y=1><t=s>b</t></t>");
        Assert.Equal(8 + 16 + 4 + 8, m.Count);
        Assert.Equal((Blue, Red), (m[0].color, m[28].color));
        Assert.Equal(m[32].position - new Vector3(1f, 1f), m[8].position);
        Assert.Equal(((Color32)Color.white, m[32].position), (m[24].color, m[24].position));
        m = Mesh(t, "<t=g c1=#FF0000 c2=#FF0000><t=o>a</t></t>");     // the glyph drawn over the outline keeps the gradient
        Assert.Equal(Red, m[20].color);
    }

    [Fact]
    public void EmojiHrefText_draws_emoji_from_the_sheet()
    {
        var t = Label<EmojiHrefText>("hi<t=2 name=smile>", 30f);
        var m = Mesh(t);
        Assert.Equal(12, m.Count);
        Assert.Equal(30f, m[8].position.y - m[11].position.y);
        // smile: frame 5 on a 4x4 sheet -> cell (1,1); uv size 30/32/4; frame count 1 -> +10 on v
        float u = 0.25f, v = 0.25f, s = 30f / 32f / 4f;
        Assert.Equal(new Vector2(u, v + s + 10f), m[8].uv0);
        Assert.Equal(new Vector2(u + s, v + 10f), m[10].uv0);

        t.adjustEmojiSize = true;   // capped to 30 * 0.9 - 1
        EngineLoop.RunFrames(1);
        m = Mesh(t);
        Assert.Equal(26f, m[8].position.y - m[11].position.y, 3);
        Assert.Equal(26f, m[9].position.x - m[8].position.x, 3);
    }

    [Fact]
    public void EmojiHrefText_link_is_underlined_and_clicked_by_its_box()
    {
        var t = Label<EmojiHrefText>("go <t=1 a=42 b=shop> now");
        string clicked = null;
        t.onHrefClick = s => clicked = s;
        var m = Mesh(t);
        Assert.Equal(9 * 4 + 4, m.Count);
        var ul = m.GetRange(36, 4);
        Assert.Equal((Color32)t.color, ul[0].color);
        Assert.Equal(m[8].position.x, ul[0].position.x);     // under "shop": from s's left
        Assert.Equal(m[22].position.x, ul[1].position.x);    // to p's right
        Assert.Equal(m[11].position.y - 2f, ul[3].position.y);

        IPointerClickHandler h = t;
        h.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left, position = m[0].position + new Vector3(1f, -1f) });
        Assert.Null(clicked);                                 // on "go"
        h.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left, position = m[8].position + new Vector3(15f, -5f) });
        Assert.Equal("42", clicked);
    }

    [Fact]
    public void Markup_errors_keep_the_text_once()
    {
        var t = Label<EffectText>("a<t=s>b<t=o>c");                  // unclosed tags: no effect, text once
        Assert.Equal(3, t.cachedTextGenerator.characterCountVisible);
        Assert.Equal(12, Mesh(t).Count);
        var m = Mesh(t, "a<t=z c=#FF0000>b</t><t=#00FF00>c</t>");     // unknown types: nothing
        Assert.Equal(12, m.Count);
        Assert.All(m, v => Assert.Equal(new Color32(255, 255, 255, 255), v.color));

        Assert.Equal(8, Mesh(t, "ab<t=u> </t>").Count);           // an underline over a trailing space only: nothing to draw
        t.text = null;                                               // null clears like empty text
        EngineLoop.RunFrames(1);
        Assert.Equal(("", 0), (t.text, Mesh(t).Count));

        var e = Label<EmojiHrefText>("<t=2 name=nope >");                // unknown emoji: the tag stays as text
        Assert.Equal(14 * 4, Mesh(e).Count);
    }
}
