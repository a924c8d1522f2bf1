/*
 * Checks the UI layer against the booted program with a 1280x720 screen and a main camera set up
 * by Root. The tests cover UIRoot screen adaptation, bundle-backed loading through UIResouse with
 * its reference counts, and the MyUnity helpers for lookup, layers, coordinate mapping and grey
 * materials. They also cover radial layout, particle scaling, fps reporting, mouse dragging, and
 * world-anchored overhead, follow and off-screen arrow components. UI positions put the screen
 * centre at the origin, with Unit converting world units at z 0. Several tests change Screen,
 * Input or camera state, so each starts from Root and some finish by calling it again.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Common;
using Game.Comp;
using SceneBase.SceneObjects;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    /// <summary>The booted program's UI root (1280x720 screen, reference 1280x720) and a main camera at (0,0,-10) facing +z
    /// (a new one when a scene load took the host's).</summary>
    static UIRoot Root()
    {
        TestEnv.Boot();
        Screen.width = 1280; Screen.height = 720;
        // A scene load can leave no main camera, so one is created and tagged for Camera.main to
        // find.
        if (Camera.main == null) new GameObject("uiTestCamera") { tag = "MainCamera" }.AddComponent<Camera>();
        Camera.main.transform.position = new Vector3(0, 0, -10);
        Camera.main.transform.rotation = Quaternion.identity;
        // One frame lets UIRoot pick up the screen size before anything is measured.
        EngineLoop.RunFrames(1);
        return UIRoot.Instance;
    }

    static RectTransform Ui(string name, Transform parent)
    {
        return MyUnity.CreateNewObject(name, parent).AddComponent<RectTransform>();
    }

    /// <summary>
    /// Uses a wider tolerance than SceneTests because UI positions pass through camera projection.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.05f, $"{expected} != {actual}");

    // Main camera: fov 60 at distance 10, 1280x720: one world unit is 360/(10*tan 30°) = 62.35 UI units.
    const float Unit = 62.354f;

    [Fact]
    public void UIRoot_insets_children_and_follows_the_screen()
    {
        var root = Root();
        int resized = 0;
        System.Action cb = () => resized++;
        UIRoot.ResizeCallback += cb;
        // The insets read as (left, top, right, bottom). The width is 1280-(10+30) = 1240 and the
        // height 720-(20+40) = 660. The centre moves to ((10-30)/2, (40-20)/2) = (-10,10).
        root.ScreenAdapt(new Vector4(10, 20, 30, 40));
        UIRoot.ResizeCallback -= cb;
        var pop = (RectTransform)root.popRoot;
        // The callback is subscribed for exactly one ScreenAdapt call, so one resize notification
        // is expected.
        Assert.Equal(1, resized);
        Assert.Equal(new Rect(-620, -330, 1240, 660), pop.rect);
        Assert.Equal(new Vector2(-10, 10), pop.anchoredPosition);   // centre moves by (left-right, bottom-top)/2
        root.ScreenAdapt(Vector4.zero);

        Screen.width = 1920; Screen.height = 1440;   // 4:3, width matched: 1280 wide, 960 high
        EngineLoop.RunFrames(1);
        Assert.Equal(1280f, root.uiWidth, 3);
        Assert.Equal(960f, root.uiHeight, 3);
        // The ratio is UI height over screen height: 960/1440.
        Assert.Equal(960f / 1440f, root.GetScreenRatio(), 4);
        Assert.Equal(1280f, root.popRoot.GetComponent<RectTransform>().rect.width, 3);
        // Restores the 1280x720 screen for later tests.
        Root();
    }

    /// <summary>A one-asset bundle in the data folder: a zip, the stand-in's bundle form.</summary>
    static void Bundle(string id, string asset, byte[] data)
    {
        // The id is a path under the data folder, so nested ids create folders. Each bundle holds
        // a single entry named by the asset.
        var path = GameInit.m_DataPath + id;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        using (var s = zip.CreateEntry(asset).Open()) s.Write(data);
    }

    [Fact]
    public void UIResouse_loads_panels_atlases_and_textures_with_balanced_references()
    {
        var root = Root();
        string data = GameInit.m_DataPath;
        // The panel asset describes a root RectTransform with one child named title.
        Bundle("ui/panels/uitestpanel", "UITestPanel.prefab", Encoding.UTF8.GetBytes("UITestPanel: RectTransform\n  title: RectTransform\n"));
        Bundle("ui/uitestcommon", "common.txt", Encoding.UTF8.GetBytes("x"));
        // Each line names a sprite followed by its rect; shield's x of 32 is asserted below.
        Bundle("ui/spriteatlas/uitesticons", "UITestIcons.spriteatlas", Encoding.UTF8.GetBytes("sword 0 0 32 32\nshield 32 0 32 32\n"));
        Bundle("ui/texture/uitestbg", "UITestBg.png", new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 32 });
        // Declares the panel bundle as depending on ui/uitestcommon, so loading the panel also
        // counts a reference on it.
        File.AppendAllText(data + GameConst.PrefabDependsFileName, "\nui/panels/uitestpanel:ui/uitestcommon\n");
        // Maps the texture's asset path to its bundle; GetAtlasTexture resolves through this
        // mapping.
        File.AppendAllText(data + GameConst.AbContainsAssets, "\nUI/Texture/UITestBg.png:ui/texture/uitestbg\n");
        // Init re-reads the dependency and contents files appended above.
        GI.resMgr.Init();

        var panel = UIResouse.LoadUIPrefab("UI/Panels/UITestPanel", 3, null);
        // The panel is placed under popRoot at unit scale with a 100x100 rect.
        Assert.Equal(root.popRoot, panel.transform.parent);
        Assert.Equal(Vector3.one, panel.transform.localScale);
        Assert.Equal(new Rect(-50, -50, 100, 100), ((RectTransform)panel.transform).rect);
        Assert.NotNull(panel.transform.Find("title"));
        int Refs(string id) => GI.resMgr.GetResData(id).referCount;
        Assert.Equal(1, Refs("ui/panels/uitestpanel"));
        Assert.Equal(1, Refs("ui/uitestcommon"));
        var template = (RectTransform)GI.resMgr.Load<UnityBase.Res.AbData>("ui/panels/uitestpanel").GetSubObj<GameObject>(null).transform;
        // Stretching the cached template with sizeDelta (-40,-60) makes the next instance
        // 1240x660. Instances therefore keep the template's layout instead of having it reset.
        template.anchorMin = Vector2.zero; template.anchorMax = Vector2.one; template.sizeDelta = new Vector2(-40, -60);
        var stretched = UIResouse.LoadUIPrefab("UI/Panels/UITestPanel", 3, null);
        Assert.Equal(new Rect(-620, -330, 1240, 660), ((RectTransform)stretched.transform).rect);   // the template's layout, kept
        // Each load here is paired with an unload, the second coming at the end, which is what
        // brings every count to zero.
        UIResouse.UnLoadUIPrefab("UI/Panels/UITestPanel");
        Object.Destroy(stretched);

        SpriteAtlas atlas = null;
        UIResouse.GetAtlasSprite("UITestIcons", "sword", "UI/Panels/UITestPanel", a => atlas = a);
        UIResouse.GetAtlasSprite("UITestIcons", "shield", "UI/Panels/UITestPanel", a => atlas = a);
        Assert.Equal(32f, atlas.GetSprite("shield").rect.x);
        // Two sprite requests from the same panel add a single reference to the atlas bundle.
        Assert.Equal(1, Refs("ui/spriteatlas/uitesticons"));   // one reference per panel

        Texture2D tex = null;
        UIResouse.GetAtlasTexture("UITestBg", "UI/Panels/UITestPanel", t => tex = t);
        Assert.Null(tex);                                         // textures load on a later frame
        EngineLoop.RunFrames(2);
        Assert.Equal(64, tex.width);
        Assert.Equal("UITestBg", tex.name);

        // Unloading the panel also releases everything it pulled in: the common dependency, the
        // atlas and the texture.
        UIResouse.UnLoadUIPrefab("UI/Panels/UITestPanel");
        foreach (var id in new[] { "ui/panels/uitestpanel", "ui/uitestcommon", "ui/spriteatlas/uitesticons", "ui/texture/uitestbg" })
            Assert.Equal(0, Refs(id));
        Assert.Equal(UnityBase.Res.ResState.None, GI.resMgr.GetResData("ui/panels/uitestpanel").state);
        Object.Destroy(panel);
    }

    [Fact]
    public void MyUnity_finds_layers_maps_points_and_greys()
    {
        var root = Root();
        var r = Ui("r", root.normalRoot);
        var a = Ui("a", r); var deep = Ui("deep", a); var x1 = Ui("x", deep);
        Ui("b", r); var x2 = Ui("x", r.GetChild(1));
        // The tree is r/a/deep/x and r/b/x.
        Assert.Equal(x1, MyUnity.FindChild(r, "x"));              // depth first, not the shallower b/x
        Assert.Equal(x2, MyUnity.FindChild(r.gameObject, "b/x"));
        // The layer is applied to every descendant, the deepest included; "UI" is layer 5.
        MyUnity.SetLayer(r, "UI");
        Assert.Equal(5, x2.gameObject.layer);
        Assert.Equal(5, x1.gameObject.layer);

        // With the camera at z -10 looking down +z, world (1,2,0) maps to (Unit, 2*Unit).
        Near(new Vector3(Unit, 2 * Unit), MyUnity.WorldToUIPos(new Vector3(1, 2, 0)));
        // Screen pixels have their origin at the bottom-left; the bottom-right corner (1280,0)
        // becomes (640,-360).
        Near(new Vector3(640, -360), MyUnity.ScreenToUIPos(new Vector3(1280, 0)));
        // a's 100x100 rect sits at the screen centre (640,360), spanning ±50 pixels, so an offset
        // of 49 is inside and 51 is outside.
        Assert.True(MyUnity.CheckPosInRect(a, new Vector3(640 + 49, 360 - 49)));
        Assert.False(MyUnity.CheckPosInRect(a, new Vector3(640 + 51, 360)));

        var img = a.gameObject.AddComponent<Image>();
        var own = new Material(Shader.Find("UI/Own"));
        var hidden = deep.gameObject.AddComponent<Image>();
        deep.gameObject.SetActive(false);
        var custom = x2.gameObject.AddComponent<Image>();
        custom.material = own;
        MyUnity.SetGrayShader(Shader.Find("UI/Gray"));
        // The third argument also reaches inactive children, so the image on the inactive deep
        // node turns grey. An image with its own material keeps it.
        MyUnity.SetGray(r.gameObject, true, true);
        Assert.Equal("UI/Gray", img.material.shader.name);
        Assert.Equal("UI/Gray", hidden.material.shader.name);
        Assert.Equal(own, custom.material);
        MyUnity.SetGray(r.gameObject, false, true);
        // Turning grey off puts default-material images back on defaultMaterial.
        Assert.Equal(img.defaultMaterial, img.material);
        Assert.Equal(own, custom.material);
        Object.Destroy(r.gameObject);
    }

    /// <summary>
    /// Writes a non-public instance field by reflection, so the layout's radius and angle can be
    /// set without a public setter.
    /// </summary>
    static void Set(object o, string field, object value) => o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

    [Fact]
    public void RadialLayoutGroup_places_visible_children_on_the_circle()
    {
        var root = Root();
        var g = Ui("radial", root.normalRoot);
        for (int i = 0; i < 4; i++) Ui("c" + i, g);
        var radial = g.gameObject.AddComponent<RadialLayoutGroup>();
        Set(radial, "radius", 100f);
        Set(radial, "totalAngle", 360f);
        EngineLoop.RunFrames(1);
        // Four children over 360° are 90° apart, starting on +x and running counterclockwise at
        // radius 100.
        var expected = new[] { new Vector3(100, 0), new Vector3(0, 100), new Vector3(-100, 0), new Vector3(0, -100) };
        for (int i = 0; i < 4; i++) Near(expected[i], g.GetChild(i).localPosition);
        Assert.Equal(new Vector2(0.5f, 0.5f), ((RectTransform)g.GetChild(0)).anchorMin);

        g.GetChild(1).gameObject.SetActive(false);                 // three visible: 120° apart
        EngineLoop.RunFrames(1);
        // c2 is now the second visible child, at 120°: (100 cos 120°, 100 sin 120°) = (-50, 86.6).
        Near(new Vector3(-50, 86.6f), g.GetChild(2).localPosition);
        Object.Destroy(g.gameObject);
    }

    [Fact]
    public void ParticlesScaleByAspect_and_FpsIsReportedEveryHalfSecond()
    {
        Root();
        var fx = new GameObject("fx");
        var p1 = new GameObject("p1"); p1.transform.SetParent(fx.transform); p1.AddComponent<ParticleSystem>();
        var p2 = new GameObject("p2"); p2.transform.SetParent(p1.transform); p2.AddComponent<ParticleSystem>();
        p2.transform.localScale = new Vector3(2, 2, 2);
        p2.SetActive(false);
        Screen.width = 1080; Screen.height = 1920;                   // 0.5625 against 0.5: x1.125
        fx.AddComponent<UIParticleScale>();
        var fps = new List<int>();
        FpsCompute.AddFpsChanged(f => fps.Add(f));
        fx.AddComponent<FpsCompute>().showFps = true;
        Application.targetFrameRate = 60;
        EngineLoop.RunFrames(1);
        Assert.Equal(1.125f, p1.transform.localScale.x, 4);
        // The inactive child is scaled too: its local 2 times 1.125 gives 2.25.
        Assert.Equal(2.25f, p2.transform.localScale.y, 4);
        EngineLoop.RunFrames(55);                                    // 0.02 s a frame: 50 fps, reported twice
        Assert.Equal(new[] { 50, 50 }, fps);
        Assert.Equal("fps:50", GUI.labelText);                      // drawn from OnGUI: 50 against 60 is yellow
        Assert.Equal(Color.yellow, GUI.labelStyle.normal.textColor);
        Application.targetFrameRate = -1;
        FpsCompute.RemoveFpsChanged(null);
        Object.Destroy(fx);
        Root();
    }

    [Fact]
    public void Drag_follows_the_mouse_and_Clear_puts_the_object_back()
    {
        var root = Root();
        var item = Ui("dragItem", root.normalRoot);
        // The sibling index and local position are recorded so Clear can be shown to restore them.
        item.SetSiblingIndex(0);
        item.localPosition = new Vector3(5, 6, 0);
        var drag = new UIMouseDragController();
        drag.Init();
        // Screen (740,310) is UI (100,-50) relative to the centre.
        Input.mousePosition = new Vector3(640 + 100, 360 - 50);
        // SetData moves the item under a "DragPanel" node and places it at the mouse.
        drag.SetData(item.gameObject);
        Assert.Equal("DragPanel", item.parent.name);
        Near(new Vector3(100, -50), item.localPosition);
        Input.mousePosition = new Vector3(0, 0);
        // Update follows the mouse; screen (0,0) is UI (-640,-360).
        drag.Update();
        Near(new Vector3(-640, -360), item.localPosition);
        drag.Clear();
        Assert.Equal(root.normalRoot, item.parent);
        Assert.Equal(0, item.GetSiblingIndex());
        Assert.Equal(new Vector3(5, 6, 0), item.localPosition);
        // Release removes the drag panel on the next frame but leaves the item alive.
        drag.Release();
        EngineLoop.RunFrames(1);
        Assert.Null(root.popRoot.Find("DragPanel"));
        Assert.True(item != null);
        Object.Destroy(item.gameObject);
    }

    [Fact]
    public void Overhead_arrow_and_follow_track_their_targets()
    {
        var root = Root();
        var so = GI.soMgr.GetFreeObj<SceneObject>();
        so.position = new Vector3(1, 0, 0);
        var hp = Ui("hp", root.uiFloatRoot);
        var overhead = so.AddComponent<OverheadComp>("OverheadComp");
        overhead.SetFloatUI(hp.gameObject);
        // The offset is added in world space: (1,0,0)+(0,1,0) projects to (Unit, Unit).
        overhead.SetOffset(0, 1, 0);
        var target = new GameObject("target");
        target.transform.position = new Vector3(-1, 0, 0);
        var hp2 = Ui("hp2", root.uiFloatRoot);
        var mono = hp2.gameObject.AddComponent<OverheadMonoComp>();
        mono.SetTarget(target.transform);
        mono.SetOffset(0, 2, 0);
        var follower = new GameObject("follower");
        follower.transform.position = new Vector3(0, 0, -3);
        // The follower keeps its starting offset (1,0,-3) from the target, so the target at
        // (30,5,0) puts it at (31,5,-3).
        follower.AddComponent<FollowComp>().SetTarget(target.transform);

        var arrow = Ui("arrow", root.uiFloatRoot);
        arrow.sizeDelta = new Vector2(40, 40);
        var rotate = Ui("rotate", arrow);
        var guide = so.AddComponent<ArrowGuideComp>("ArrowGuideComp");
        guide.SetArrows(arrow, rotate);
        guide.SetGuide(target.transform);

        EngineLoop.RunFrames(2);
        Near(new Vector3(Unit, Unit), hp.localPosition);
        Near(new Vector3(-Unit, 2 * Unit), hp2.localPosition);
        Assert.False(arrow.gameObject.activeSelf);                  // target on screen

        so.position = new Vector3(2, 0, 0);
        // The target lies 30 right and 5 up from the centre line, outside the view, so the arrow
        // appears.
        target.transform.position = new Vector3(30, 5, 0);           // off the right edge
        EngineLoop.RunFrames(2);
        Near(new Vector3(2 * Unit, Unit), hp.localPosition);
        Assert.Equal(new Vector3(31, 5, -3), follower.transform.position);
        Assert.True(arrow.gameObject.activeSelf);
        Assert.Equal(640 - 40 * 1.5f / (720f / 1280f), arrow.localPosition.x, 3);   // pinned inside the right edge
        Assert.Equal((1280 - 20 - 640) * 5 / 30f, arrow.localPosition.y, 2);   // the line from the centre, met at the edge less half a size
        // The inner node rotates to the direction from the screen centre to the target:
        // atan2(5,30), about 9.5°.
        Assert.Equal(Mathf.Atan2(5, 30) * Mathf.Rad2Deg, rotate.localEulerAngles.z, 1);

        target.transform.position = new Vector3(-2, 30, 0);          // off the top, left of the centre: the left edge
        EngineLoop.RunFrames(2);
        Assert.Equal(-(640 - 40 * 1.5f / (720f / 1280f)), arrow.localPosition.x, 3);
        // Pointing up and to the left puts the angle between 90° and 180°.
        Assert.InRange(rotate.localEulerAngles.z, 90f, 180f);

        // A target behind the camera still pins the arrow to the side it lies on, level, with
        // angle 0.
        target.transform.position = new Vector3(30, 0, -20);         // behind the camera and to the right: the right edge, level
        EngineLoop.RunFrames(2);
        Assert.Equal(640 - 40 * 1.5f / (720f / 1280f), arrow.localPosition.x, 3);
        Assert.Equal(0f, arrow.localPosition.y, 2);
        Assert.Equal(0f, rotate.localEulerAngles.z, 1);

        target.transform.position = new Vector3(0, 0, -20);          // behind the camera, projected mid-screen
        EngineLoop.RunFrames(2);
        Assert.True(arrow.gameObject.activeSelf);
        // Removing the components stops their per-frame updates before the objects they track are
        // destroyed.
        so.RemoveAllComponents();
        Object.Destroy(target); Object.Destroy(follower); Object.Destroy(hp.gameObject); Object.Destroy(hp2.gameObject); Object.Destroy(arrow.gameObject);
    }
}
