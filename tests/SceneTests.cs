/*
 * Exercises the scene-object layer through the booted manager GI.soMgr. Each test calls
 * TestEnv.Boot, takes pooled objects with GetFreeObj and hands them back with RecycleObj, so later
 * tests draw from the same pool. The tests cover position, facing, scale-derived sizes and
 * parenting. They also cover the id registry, whose rect and circle queries depend on a rebuild
 * that runs inside a frame, and frame components ticked by EngineLoop.RunFrames at their own
 * rates. Finally they cover the GameObject pool, keyed by model url, that ModelObject bodies come
 * from and return to.
 */
using System.Collections.Generic;
using System.Linq;
using SceneBase.Components;
using SceneBase.SceneObjects;
using UnityEngine;
using Xunit;

public class SceneTests
{
    /// <summary>
    /// Compares by distance under eps rather than by exact equality, because rotations through
    /// Euler angles and trigonometry leave float residue.
    /// </summary>
    internal static void Near(Vector3 want, Vector3 got, float eps = 1e-3f) =>
        Assert.True((want - got).magnitude < eps, $"want {want} got {got}");

    [Fact]
    public void SceneObjectPlacesTurnsScalesAndRaisesBodyAttached()
    {
        TestEnv.Boot();
        var so = GI.soMgr.GetFreeObj<SceneObject>();
        so.SetPos(1, 2, 3);
        // A yaw of 90° turns Unity's +z forward onto +x.
        so.eulerAngles = new Vector3(0, 90, 0);
        Near(new Vector3(1, 0, 0), so.forward);
        so.dir = Mathf.PI / 2;                       // server angle: counterclockwise from +x
        Near(new Vector3(0, 0, 1), so.forward);
        // Reading dir back gives the same radians to four places, so the setter and getter agree
        // for this angle.
        Assert.Equal(Mathf.PI / 2, so.dir, 4);
        so.SetForward(new Vector3(-1, 5, 0));         // the y part is replaced by forwardY (0)
        Near(new Vector3(-1, 0, 0), so.forward);

        // Every real value is the config value times scaleXYZ 2. Radius 1.5 becomes 3 and size
        // (1,2,3) becomes (2,4,6). The centre stays zero until cfgCenter (0,1,0) makes it (0,2,0).
        so.scaleXYZ = 2; so.radius = 1.5f; so.SetCfgSize(1, 2, 3);
        Assert.Equal(3f, so.realRadius);
        Near(new Vector3(2, 4, 6), so.realSize);
        Near(Vector3.zero, so.realCenter);
        so.cfgCenter = new Vector3(0, 1, 0);
        Near(new Vector3(0, 2, 0), so.realCenter);
        // The box lies on the ground plane, so its y axis is world z. It spans realRadius around
        // the position: x 1±3 gives -2..4, and z 3±3 gives 0..6.
        var box = so.aabb;
        Assert.Equal((-2f, 4f, 0f, 6f), (box.xMin, box.xMax, box.yMin, box.yMax));

        var parent = GI.soMgr.GetFreeObj<SceneObject>();
        parent.SetPos(10, 0, 0); parent.eulerAngles = new Vector3(0, 90, 0); parent.scaleXYZ = 2;
        so.SetParentSo(parent, false);
        // The parent is at (10,0,0), yawed 90° and scaled 2. Local +z therefore becomes world +x
        // and one unit becomes two, giving x 10+2 = 12.
        so.SetLocalPos(0, 0, 1);
        Near(new Vector3(12, 0, 0), so.position);

        var mo = GI.soMgr.GetFreeObj<ModelObject>();
        object got = null;
        // Event 1001 on the object's own evtCtrl receives the object itself as its value once
        // SetModelUrl has attached the body.
        mo.evtCtrl.On(1001, (v, a) => got = v);
        // Putting a GameObject in the pool under this url first lets SetModelUrl take that
        // instance instead of loading one.
        GI.soMgr.RecycleSceneGo("test/body", new GameObject("body"));
        mo.needRecycleRes = true;
        mo.Init();
        mo.SetModelUrl("test/body");
        Assert.Same(mo, got);
        Assert.Equal("body", mo.mainBody.name);
        // The pooled body is reparented under the model object's transform.
        Assert.Same(mo.transform, mo.mainBody.transform.parent);
        // Returning all three objects to the pool leaves it usable for the next test.
        foreach (var o in new[] { so, parent, mo }) GI.soMgr.RecycleObj(o);
    }

    [Fact]
    public void RegistryFindsRefusesRecyclesAndQueriesFollowMovingObjects()
    {
        TestEnv.Boot();
        var errors = new List<string>();
        // Error-level log messages are collected so the rejection of an id-less object can be
        // asserted; the handler is removed in finally.
        Application.LogCallback onLog = (m, st, t) => { if (t == LogType.Error) errors.Add(m); };
        Application.logMessageReceived += onLog;
        var sos = new List<SceneObject>();
        try
        {
            var pos = new[] { new Vector3(1, 0, 1), new Vector3(5, 0, 5), new Vector3(-20, 0, 0) };
            for (int i = 0; i < 3; i++)
            {
                var so = GI.soMgr.GetFreeObj<SceneObject>();
                // Ids 9101..9103 are unique here. The third object sits at x -20, far from the
                // other two.
                so.id = 9101 + i; so.position = pos[i]; so.radius = 0.5f;
                GI.soMgr.AddObjToList(so); sos.Add(so);
            }
            // A fresh pooled object has an id that AddObjToList refuses, so it logs the error and
            // the registry count does not change.
            var zero = GI.soMgr.GetFreeObj<SceneObject>();
            int count = GI.soMgr.objCount;
            GI.soMgr.AddObjToList(zero);
            Assert.Equal(count, GI.soMgr.objCount);
            Assert.Contains("SoMgr.AddObjToList-error:id<=0", errors);
            GI.soMgr.RecycleObj(zero);

            Assert.Same(sos[1], GI.soMgr.GetObj(9102));
            Assert.Same(sos[1], GI.soMgr.GetObjByRenderObj(sos[1].renderObject));
            // The rect covers x 0..6 and z 0..6, which holds (1,1) and (5,5) but not (-20,0).
            // Results are sorted because the query order is not asserted.
            Assert.Equal(new[] { 9101, 9102 }, GI.soMgr.GetObjsInRect(0, 6, 0, 6).OrderBy(i => i));
            Assert.Equal(new[] { 9103 }, GI.soMgr.GetObjsInCircle(-20, 0, 1));

            // A new scene's tree starts empty; the late-update rebuild fills it on the next frame.
            GI.soMgr.OnSceneLoaded(-100, 100, -100, 100);
            // Straight after OnSceneLoaded the query finds nothing, even though the objects are
            // still registered.
            Assert.Empty(GI.soMgr.GetObjsInRect(0, 6, 0, 6));
            EngineLoop.RunFrames(1);
            Assert.Equal(new[] { 9101, 9102 }, GI.soMgr.GetObjsInRect(0, 6, 0, 6).OrderBy(i => i));
            // Moving 9101 out of the rect is only seen by the queries after the next frame's
            // rebuild.
            sos[0].position = new Vector3(50, 0, -50);
            EngineLoop.RunFrames(1);
            Assert.Equal(new[] { 9102 }, GI.soMgr.GetObjsInRect(0, 6, 0, 6));
            Assert.Equal(new[] { 9101 }, GI.soMgr.GetObjsInCircle(50, -50, 1));

            var gone = sos[2];
            // Removing by id clears the object's id to 0 and returns it to the pool, which the
            // following GetFreeObj proves by handing back the same instance.
            GI.soMgr.RemoveObjFromList(9103); sos.RemoveAt(2);
            Assert.Null(GI.soMgr.GetObj(9103));
            Assert.Equal(0, gone.id);
            Assert.Same(gone, GI.soMgr.GetFreeObj<SceneObject>());   // back in the pool
            gone.visible = false;                                     // its new render node hides
            Assert.False(gone.renderObject.activeSelf);
            GI.soMgr.RecycleObj(gone);
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            // Unregistering in finally keeps a failed assertion from leaving ids 9101..9103
            // registered for other tests.
            foreach (var so in sos) GI.soMgr.RemoveObjFromList(so);
        }
    }

    /// <summary>
    /// Shared by both component classes, so each ticking component appends its name; the test
    /// clears it before use.
    /// </summary>
    static readonly List<string> s_Ticks = new List<string>();
    class EveryFrameComp : FrameComponent { public EveryFrameComp() { priority = 5; } public override void Update() => s_Ticks.Add(compName); }
    class SecondFrameComp : FrameComponent { public SecondFrameComp() { priority = 1; frameRate = 2; } public override void Update() => s_Ticks.Add(compName); }

    [Fact]
    public void FrameComponentsTickByRateInPriorityOrderUntilRemoved()
    {
        TestEnv.Boot();
        s_Ticks.Clear();
        var so = GI.soMgr.GetFreeObj<SceneObject>();
        so.AddComponent<EveryFrameComp>("a");
        so.AddComponent<SecondFrameComp>("b");
        // GetAddComponent returns the component already registered under "a" instead of adding a
        // second one.
        Assert.Same(so.GetComponent("a"), so.GetAddComponent<EveryFrameComp>("a"));
        EngineLoop.RunFrames(4);
        // Over four frames "a" ticks every frame and "b" ticks every second frame (frames 1 and
        // 3). When both tick, "a", with priority 5, runs before "b", with priority 1.
        Assert.Equal(new[] { "a", "b", "a", "a", "b", "a" }, s_Ticks);
        so.RemoveComponent("a");
        Assert.Null(so.GetComponent("a"));
        EngineLoop.RunFrames(2);
        // With "a" removed, two more frames add a single "b".
        Assert.Equal(new[] { "a", "b", "a", "a", "b", "a", "b" }, s_Ticks);
        GI.soMgr.RecycleObj(so);                      // recycling removes the rest
        EngineLoop.RunFrames(2);
        // Recycling the object stops "b" as well, so further frames add nothing.
        Assert.Equal(7, s_Ticks.Count);
    }

    [Fact]
    public void GameObjectPoolReturnsRecycledBodies()
    {
        TestEnv.Boot();
        // An empty url and an unknown url both yield null.
        Assert.Null(GI.soMgr.GetSceneGo(""));
        Assert.Null(GI.soMgr.GetSceneGo("test/none"));
        var mo = GI.soMgr.GetFreeObj<ModelObject>();
        var body = new GameObject("tree");
        // RecycleSceneGo deactivates the body it stores.
        GI.soMgr.RecycleSceneGo("test/tree", body);
        Assert.False(body.activeSelf);
        mo.needRecycleRes = true;
        mo.Init();
        mo.SetModelUrl("test/tree");
        Assert.Same(body, mo.mainBody);
        Assert.True(body.activeSelf);
        GI.soMgr.RecycleObj(mo);                      // the body goes back to the pool, inactive
        Assert.False(body.activeSelf);
        // The pool hands each stored body out once and reactivates it, so a second request for the
        // same url gets null.
        Assert.Same(body, GI.soMgr.GetSceneGo("test/tree"));
        Assert.True(body.activeSelf);
        Assert.Null(GI.soMgr.GetSceneGo("test/tree"));
    }
}
