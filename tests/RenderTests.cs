/*
 * Drives render and input components through the host engine's recorded blits and draws, its gizmo
 * log and its settable Input. Objects made with New are destroyed in Dispose. BootScene boots the
 * game, moves the MainCamera tag from the booted cameras to a fresh camera at x 5000 and logs
 * chosen GI.evtMgr ids; Dispose gives those cameras their tag back. Press sets mouse, button and
 * touches and runs exactly one frame. Blit chains are checked by walking a RenderTexture's draws
 * back from the camera target through each material's _BlurTex.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RenderTests : System.IDisposable
{
    readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// Holds the cameras whose MainCamera tag BootScene took; it stays empty in tests that never
    /// boot.
    /// </summary>
    Camera[] mains = new Camera[0];

    /// <summary>Objects of a test go when it ends; the booted scene's main cameras get their tag back.</summary>
    GameObject New(string name, int layer = 0) { var go = new GameObject(name) { layer = layer }; made.Add(go); return go; }
    public void Dispose()
    {
        foreach (var go in made) Object.DestroyImmediate(go);
        foreach (var c in mains) c.tag = "MainCamera";
    }

    static void Near(Vector3 want, Vector3 got, float eps = 1e-3f) => Assert.True((want - got).magnitude < eps, $"want {want} got {got}");

    /// <summary>
    /// A Standard material of one colour, used to tell drawn renderers apart.
    /// </summary>
    static Material Mat(Color c) { var m = new Material(Shader.Find("Standard")); m.color = c; return m; }

    [Fact]
    public void PostEffect_OutlineGreyAndScreenGrey()
    {
        var camGo = New("cam");
        // The object stays inactive while the effect is added and its three shaders are set, so
        // the component is enabled only once they are all present.
        camGo.SetActive(false);
        var cam = camGo.AddComponent<Camera>();
        cam.targetTexture = new RenderTexture(Screen.width, Screen.height, 0);
        var fx = camGo.AddComponent<PostEffectMeldevoBuffer>();
        fx.shader = Shader.Find("Custom/PostEffectMeldevoBuffer");
        fx.outlineShader = Shader.Find("Custom/Outline");
        fx.grayShader = Shader.Find("Custom/Gray");
        camGo.SetActive(true);
        var box = New("box");
        box.AddComponent<MeshRenderer>().sharedMaterial = Mat(Color.red);
        var part = New("part");
        part.transform.SetParent(box.transform);
        part.AddComponent<MeshRenderer>().sharedMaterial = Mat(Color.blue);

        fx.SetOutline(box);
        EngineLoop.RunFrames(1);
        // destination = composite (pass 2) of the camera image with the outline (pass 1: mask + blur of the mask, pass 0).
        var composite = cam.targetTexture.draws.Single();
        Assert.Equal((2, "cam", 3f), (composite.pass, composite.source.name, composite.material.GetFloat("_OutlineStrength")));
        // The outline texture comes from one pass 1 draw of the half-width mask. The _BlurTex of
        // that draw comes from the pass 0 blur with offsets (1,0,0,0).
        var outline = ((RenderTexture)composite.material.GetTexture("_BlurTex")).draws.Single();
        var mask = (RenderTexture)outline.source;
        Assert.Equal((1, Screen.width >> 1), (outline.pass, mask.width));
        var blur = ((RenderTexture)outline.material.GetTexture("_BlurTex")).draws.Single();
        Assert.Equal(0, blur.pass);
        Assert.Equal(new Vector4(1, 0, 0, 0), blur.material.GetVector("_offsets"));
        // The mask draws the target and its child in hierarchy order, both in the yellow outline
        // colour.
        Assert.Equal(new[] { "box", "part" }, mask.draws.Select(d => d.renderer.name));
        Assert.All(mask.draws, d => Assert.Equal(new Color(1, 1, 0), d.material.GetColor("_OutlineCol")));

        fx.SetOutline(box, (int)PostEffectMeldevoBuffer.PostEffectType.Grey);
        EngineLoop.RunFrames(1);
        // destination = pass 4 over pass 3 (mask with the camera image); the mask holds the objects in their own materials.
        var grey = cam.targetTexture.draws.Single();
        Assert.Equal((4, 1f, (Texture)mask), (grey.pass, grey.material.GetFloat("_GrayFactor"), grey.material.GetTexture("_BlurTex")));
        var pass3 = ((RenderTexture)grey.source).draws.Single();
        Assert.Equal((3, (Texture)mask, "cam"), (pass3.pass, pass3.source, pass3.material.GetTexture("_BlurTex").name));
        // Unlike the outline mask, the grey mask keeps each renderer's own colour: the box red,
        // the part blue.
        Assert.Equal(new[] { Color.red, Color.blue }, mask.draws.Select(d => d.material.color));

        foreach (var target in new[] { null, box })                  // screen grey, with or without a target
        {
            fx.SetOutline(target, (int)PostEffectMeldevoBuffer.PostEffectType.ScrrenGray);
            EngineLoop.RunFrames(1);
            // Screen grey is one Custom/Gray draw of the camera image with factor 1, whether or
            // not a target is given.
            var screen = cam.targetTexture.draws.Single();
            Assert.Equal(("cam", "Custom/Gray", 1f), (screen.source.name, screen.material.shader.name, screen.material.GetFloat("_GrayFactor")));
        }
    }

    [Fact]
    public void Lines_SineWave3DAndBezierFollower()
    {
        var head = New("head");
        var tail = New("tail");
        tail.transform.position = new Vector3(10, 0, 0);
        var line = New("line").AddComponent<LineRenderController>();
        // Three inner points plus head and tail make 5 points. The default line is one sine period
        // of height 1 from head to tail: 0, -1, 0, 1, 0 at x 0, 2.5, 5, 7.5, 10.
        line.Head = head; line.Tail = tail; line.lineRenderInsideCount = 3;
        EngineLoop.RunFrames(1);
        var lr = line.GetComponent<LineRenderer>();
        var points = Enumerable.Range(0, lr.positionCount).Select(lr.GetPosition).ToArray();
        var want = new[] { new Vector3(0, 0, 0), new Vector3(2.5f, -1, 0), new Vector3(5, 0, 0), new Vector3(7.5f, 1, 0), new Vector3(10, 0, 0) };
        Assert.Equal(5, points.Length);
        for (int i = 0; i < 5; i++) Near(want[i], points[i]);

        // ThreeD with UpdatePos re-reads the ends each frame. With the tail at (0,0,10) the points
        // must step 2.5 along z, while x and y only have to stay within 10.
        line.typeLine = LineType.ThreeD; line.UpdatePos = true;
        tail.transform.position = new Vector3(0, 0, 10);
        EngineLoop.RunFrames(1);
        for (int i = 0; i < 5; i++)
        {
            var p = lr.GetPosition(i);
            Assert.True(Mathf.Abs(p.z - 2.5f * i) < 1e-3f && Mathf.Abs(p.x) <= 10 && Mathf.Abs(p.y) <= 10, p.ToString());
        }

        var pts = new[] { Vector3.zero, new Vector3(5, 10, 0), new Vector3(10, 0, 0) }
            .Select(p => { var t = New("cp").transform; t.position = p; return t; }).ToArray();
        var bezier = New("bezier").AddComponent<Bezier>();
        // The 50 line points match a quadratic Bezier over the three points. At mid-curve it is
        // 0.25*(0,0,0) + 0.5*(5,10,0) + 0.25*(10,0,0) = (5,5,0), and the tangent (P1-P0) + (P2-P1)
        // = (10,0,0) turns the follower's forward to +x.
        bezier.controlPoints = pts; bezier.k = 0.5f;
        EngineLoop.RunFrames(1);
        var blr = bezier.GetComponent<LineRenderer>();
        Assert.Equal(50, blr.positionCount);
        Near(new Vector3(5, 5, 0), blr.GetPosition(24));
        // The last point must be the end control point.
        Near(new Vector3(10, 0, 0), blr.GetPosition(49));
        Near(new Vector3(5, 5, 0), bezier.transform.position);
        Near(Vector3.right, bezier.transform.forward);
    }

    [Fact]
    public void SmallComps_GizmoSpinDayNightMorphDepth()
    {
        var gizmo = New("gizmo").AddComponent<DebugGizmoComp>();
        gizmo.SetColor(Color.green);
        // The four corners must come back as four green lines, the last one closing the loop to
        // the first corner.
        gizmo.DrawRect(Vector3.zero, Vector3.right, new Vector3(1, 0, 1), Vector3.forward);
        var spin = New("spin").AddComponent<AutoRotateComp>();
        spin.speed = 90;
        var camp = New("camp").AddComponent<CampDayNightComp>();
        var mats = new[] { Mat(Color.white), Mat(Color.gray) };
        foreach (var m in mats)
        {
            var child = New("house");
            child.transform.SetParent(camp.transform);
            child.AddComponent<MeshRenderer>().sharedMaterial = m;
        }
        var bubbleGo = New("bubble");
        var skin = bubbleGo.AddComponent<SkinnedMeshRenderer>();
        bubbleGo.AddComponent<AQUAS_BubbleMorph>().tTarget = 1;
        var depthCam = New("depthCam").AddComponent<Camera>();
        var aquas = depthCam.gameObject.AddComponent<AQUAS_Camera>();

        // Setting range must write _LightRange into every child material at once, before any frame
        // runs.
        camp.range = 0.7f;
        Assert.All(mats, m => Assert.Equal(0.7f, m.GetFloat("_LightRange")));
        EngineLoop.RunFrames(10);
        var drawn = Gizmos.drawn.Select(s => (s.kind, s.color, s.points[0], s.points[1])).ToArray();
        Assert.Equal(new[] { ("line", Color.green, Vector3.zero, Vector3.right), ("line", Color.green, Vector3.right, new Vector3(1, 0, 1)),
            ("line", Color.green, new Vector3(1, 0, 1), Vector3.forward), ("line", Color.green, Vector3.forward, Vector3.zero) }, drawn);
        // t = 0.2 s in the first quarter of a 2 s cycle: shape 0 rises 0 -> 50, shape 1 falls 50 -> 0.
        Assert.Equal(20f, skin.GetBlendShapeWeight(0), 2);
        Assert.Equal(30f, skin.GetBlendShapeWeight(1), 2);
        // The depth component sets Depth on its camera while enabled and None while disabled.
        Assert.Equal(DepthTextureMode.Depth, depthCam.depthTextureMode);
        aquas.enabled = false;
        Assert.Equal(DepthTextureMode.None, depthCam.depthTextureMode);
        aquas.enabled = true;
        Assert.Equal(DepthTextureMode.Depth, depthCam.depthTextureMode);
        EngineLoop.RunFrames(25);
        // t = 0.7 s, 0.2 s into the second quarter: shape 0 rises 50 -> 100, shape 1 rises 0 -> 50.
        Assert.Equal((70f, 20f), (Mathf.Round(skin.GetBlendShapeWeight(0)), Mathf.Round(skin.GetBlendShapeWeight(1))));
        EngineLoop.RunFrames(15);
        // After 50 frames in all, the 90-degree-per-second spin has turned 90 degrees: one second
        // at the 0.02 s frames the morph timings imply.
        Assert.Equal(90f, spin.transform.eulerAngles.y, 2);
    }

    /// <summary>Booted game with its own main camera far from other tests' objects, an EventSystem, and a log of the ids
    /// raised on GI.evtMgr.</summary>
    (Camera cam, List<(int id, object value)> log) BootScene(params int[] ids)
    {
        TestEnv.Boot();
        // Taking the tag from the booted main cameras leaves the fresh camera as the only
        // MainCamera, and Dispose restores it.
        mains = Object.FindObjectsOfType<Camera>().Where(c => c.CompareTag("MainCamera")).ToArray();
        foreach (var c in mains) c.tag = "Untagged";
        var cam = New("renderCam").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(5000, 0, 0);
        if (EventSystem.current == null) New("EventSystem").AddComponent<EventSystem>();
        var log = new List<(int, object)>();
        // Each foreach iteration has its own id variable, so each handler logs the id it was
        // registered for.
        foreach (var id in ids) GI.evtMgr.On(id, (v, p) => log.Add((id, v)));
        return (cam, log);
    }

    /// <summary>
    /// Omitting touches gives a mouse-only frame, and held sets the left-button state for that
    /// frame.
    /// </summary>
    static void Press(Vector3 screen, bool held, params Touch[] touches)
    {
        Input.mousePosition = screen;
        Input.SetMouseButton(0, held);
        Input.touches = touches;
        EngineLoop.RunFrames(1);
    }

    [Fact]
    public void EarthDrag_DragTurnsTapSnapsUnknownLogs()
    {
        var (cam, log) = BootScene(3006, 3008);
        var earth = New("earth");
        earth.transform.position = cam.transform.position + cam.transform.forward * 20;
        earth.AddComponent<SphereCollider>().radius = 3;
        var area = New("area");
        area.transform.SetParent(earth.transform, false);
        // region_2 sits at (2,0,-4) under area and has a collider to tap; region_1 has no
        // collider.
        var region = New("region_2");
        region.transform.SetParent(area.transform, false);
        region.transform.localPosition = new Vector3(2, 0, -4);
        region.AddComponent<BoxCollider>();
        New("region_1").transform.SetParent(area.transform, false);
        var drag = earth.AddComponent<EarthDragComp>();
        // The test expects region_1 to map to 30 degrees and region_2 to 120.
        drag.onInit(new[] { 30f, 120f });
        EngineLoop.RunFrames(1);
        var touch = new Touch { fingerId = 0 };

        var centre = cam.WorldToScreenPoint(earth.transform.position);
        Press(centre, true);   // a mouse: no touch
        Press(centre + new Vector3(5, 0, 0), true);
        Press(centre + new Vector3(5, 0, 0), false);
        // 5 px right: Mouse X 0.5, negated, times Speed 3 -> -1.5 degrees about world up; one 3006, one 3008.
        Assert.Equal(358.5f, earth.transform.eulerAngles.y, 2);
        Assert.Equal(new[] { 3006, 3008 }, log.Select(e => e.id));

        // A touch tap on region_2, two held frames on finger 0 and then a release, must turn the
        // globe to about 120 degrees within 100 frames and log the same event pair again.
        var tap = cam.WorldToScreenPoint(region.transform.position);
        Press(tap, true, touch);
        Press(tap, true, touch);
        Press(tap, false);
        EngineLoop.RunFrames(100);
        Assert.True(Mathf.Abs(earth.transform.eulerAngles.y - 120) <= 1.5f, earth.transform.eulerAngles.ToString());
        Assert.Equal(new[] { 3006, 3008, 3006, 3008 }, log.Select(e => e.id));

        var errors = new List<string>();
        Application.LogCallback onLog = (m, st, t) => { if (t == LogType.Error) errors.Add(m); };
        Application.logMessageReceived += onLog;
        // An unknown name must log an error naming it, and region_1 with false must snap to 30
        // with no frame run.
        drag.SetTargetLocation("nowhere");
        drag.SetTargetLocation("region_1", false);
        Application.logMessageReceived -= onLog;
        Assert.Contains(errors, m => m.Contains("nowhere"));
        Assert.Equal(30f, earth.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void AOWDrag_FollowsGroundAndRaisesScaleEvents()
    {
        var (cam, log) = BootScene(Game.EventType.OnClickDown, Game.EventType.OnDraging, Game.EventType.OnClickUp, Game.EventType.Scale, Game.EventType.TouchScale);
        var ahead = cam.transform.position + cam.transform.forward * 20;
        var ground = New("ground", LayerMask.NameToLayer("Ground"));
        // The ground box is 1 unit tall, so its top is at ahead.y - 5, and the unit box at -4.5
        // rests on it.
        ground.transform.position = ahead + new Vector3(0, -5.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        var unit = New("unit", LayerMask.NameToLayer("DummyCol"));
        unit.transform.position = ahead + new Vector3(0, -4.5f, 0);
        unit.AddComponent<BoxCollider>();
        var drag = New("drag").AddComponent<Game.AOWDrag>();
        EngineLoop.RunFrames(1);

        // Finds the ground point under a screen position: where the camera ray meets the plane y =
        // ahead.y - 5, the ground's top.
        Vector3 GroundAt(Vector3 screen) { var r = cam.ScreenPointToRay(screen); return r.GetPoint((ahead.y - 5 - r.origin.y) / r.direction.y); }
        var start = cam.WorldToScreenPoint(unit.transform.position);
        var moved = start + new Vector3(-40, -30, 0);
        Press(start, true);
        Press(moved, true);
        var g = GroundAt(moved);
        // While held, the unit follows the ground point under the pointer, lifted to dragHeight.
        Near(new Vector3(g.x, drag.dragHeight, g.z), unit.transform.position);
        Press(moved, false);
        // On release the unit must return to its starting place, while drag.x and drag.y keep the
        // ground x and z where it was released.
        Near(ahead + new Vector3(0, -4.5f, 0), unit.transform.position);
        Near(new Vector3(g.x, 0, g.z), new Vector3(drag.x, 0, drag.y));
        Assert.Equal(new[] { Game.EventType.OnClickDown, Game.EventType.OnDraging, Game.EventType.OnDraging, Game.EventType.OnDraging, Game.EventType.OnClickUp }, log.Select(e => e.id));

        log.Clear();
        // One scroll step must raise Scale with 0.1.
        Input.mouseScrollDelta = new Vector2(0, 1);
        EngineLoop.RunFrames(1);
        // In the two-finger pinch, the first frame sets the 100-pixel baseline and raises
        // TouchScale 0. Moving finger 0 from x 100 to 50 widens the gap to 150 and raises 50.
        Press(moved, false, new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Moved }, new Touch { fingerId = 1, position = new Vector2(200, 100), phase = TouchPhase.Stationary });
        Press(moved, false, new Touch { fingerId = 0, position = new Vector2(50, 100), phase = TouchPhase.Moved }, new Touch { fingerId = 1, position = new Vector2(200, 100), phase = TouchPhase.Stationary });
        // Clears the touches so later frames and tests see none.
        Input.touches = null;
        Assert.Equal(new (int, object)[] { (Game.EventType.Scale, 0.1f), (Game.EventType.TouchScale, 0f), (Game.EventType.TouchScale, 50f) }, log);
    }

    [Fact]
    public void Spine_PlaySetsTrackZeroAndClipTimeIsDuration()
    {
        var data = new Spine.SkeletonData();
        data.Animations.Add(new Spine.Animation("idle", 1.5f));
        data.Animations.Add(new Spine.Animation("run", 0.8f));
        var go = New("spine");
        go.AddComponent<RectTransform>();
        var graphic = go.AddComponent<SkeletonGraphic>();
        graphic.skeletonDataAsset = new SkeletonDataAsset { skeletonData = data };
        var spine = go.AddComponent<SpineController>();
        // Play must put run on track 0 with looping on, and GetClipTime must return that
        // animation's duration of 0.8.
        spine.Play("run", true);
        EngineLoop.RunFrames(1);
        var track = graphic.AnimationState.GetCurrent(0);
        Assert.Equal(("run", true), (track.Animation.Name, track.Loop));
        Assert.Equal(0.8f, spine.GetClipTime("run"));
    }
}
