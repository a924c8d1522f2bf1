/*
 * Drives trigger, material and damage-flash components frame by frame. Spawn builds registered
 * ModelObjects whose bodies come from the GameObject pool. Trigger components sit along x at
 * height 500; the main role is moved through them by Go, and the events they raise are collected
 * from GI.evtMgr or a scene object's evtCtrl. ModelMatComp is checked for layering extra materials
 * around a renderer's saved originals a frame later. DamageFilterComp is checked for setting,
 * fading and clearing rim properties over time.
 */
using System.Collections.Generic;
using Game.Comp;
using SceneBase.SceneObjects;
using UnityBase.Event;
using UnityEngine;
using Xunit;

public class TriggerTests
{
    // A pooled scene object whose main body is the given object (taken through the manager's GameObject pool).
    internal static T Spawn<T>(int id, GameObject body) where T : ModelObject, new()
    {
        var so = GI.soMgr.GetFreeObj<T>();
        so.id = id;
        so.needRecycleRes = true;
        // The url includes the id, so each spawned object gets its own pooled body.
        GI.soMgr.RecycleSceneGo("test/body" + id, body);
        so.SetModelUrl("test/body" + id);
        // Registration makes the object findable by id, which the id-carrying events rely on.
        GI.soMgr.AddObjToList(so);
        return so;
    }

    static GameObject Body(string name, Vector3 pos, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.position = pos;
        return go;
    }

    /// <summary>
    /// The renderer sits on a child with two shared materials, so components must find renderers
    /// below the model's root.
    /// </summary>
    static GameObject MatBody(out Renderer r, Material a, Material b)
    {
        var go = new GameObject("model");
        r = new GameObject("mesh").AddComponent<MeshRenderer>();
        r.transform.SetParent(go.transform);
        r.sharedMaterials = new[] { a, b };
        return go;
    }

    [Fact]
    public void Triggers_report_the_main_role_bodies_and_bullet_hits()
    {
        TestEnv.Boot();
        var got = new List<(int id, object v)>();
        var ids = new[] { EventEnum.SCENE_MONSTER_TRIGGER_ENTER, EventEnum.SCENE_MONSTER_TRIGGER_EXIT, EventEnum.SCENE_MONSTER_GEN_TRIGGER,
            PbProto.EvtEnum.CLIENT_ENTER_CHAPTER_TASK_TRIGGER, PbProto.EvtEnum.CLIENT_EXIT_CHAPTER_TASK_TRIGGER, PbProto.EvtEnum.CLIENT_COMPLETE_CHAPTER_TASK_TRIGGER,
            EventEnum.SO_CS_GRID1001, EventEnum.SO_CS_GRID1002 };
        var cbs = new EvtCallback[ids.Length];
        // Copying ids[i] into a local gives each callback its own event id instead of sharing the
        // loop variable. The callbacks are kept so Off can remove the same delegates.
        for (int i = 0; i < ids.Length; i++) { int id = ids[i]; cbs[i] = (v, p) => got.Add((id, v)); }
        // The first six events go through the global manager; the two grid events (ids[6], ids[7])
        // are raised on the trap object's own evtCtrl.
        for (int i = 0; i < 6; i++) GI.evtMgr.On(ids[i], cbs[i]);

        var role = Spawn<ModelObject>(901, Body("role", Vector3.zero));
        role.AddUComp<CharacterController>();
        // The role starts at z 50, clear of the triggers, which all lie on z 0.
        role.position = new Vector3(0, 500, 50);
        GI.soMgr.mainRole = role;
        var trapSo = Spawn<ModelObject>(902, Body("trap", Vector3.zero));
        trapSo.evtCtrl.On(ids[6], cbs[6]);
        trapSo.evtCtrl.On(ids[7], cbs[7]);
        var monster = Spawn<ModelObject>(903, Body("monster", Vector3.zero));
        monster.mainBody.AddComponent<SphereCollider>();
        monster.position = new Vector3(80, 500, 50);
        var creature = Spawn<ModelObject>(904, Body("creature", Vector3.zero));
        creature.mainBody.AddComponent<BoxCollider>();
        creature.layer = 9;
        creature.position = new Vector3(100, 500, 0);
        // Ground on layer 8 sits below the layer-9 creature, so moving the bullet down can
        // separate creature hits from ground hits.
        var ground = Body("ground", new Vector3(100, 497, 0), 8);
        ground.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);

        int c2m = 0; Vector3? barrierHit = null; var bulletHits = new List<int>(); int groundHits = 0;
        // A trigger at the origin with radius 1 is hit once when the role reaches (0,500,0).
        new GameObject("c2m").AddComponent<Col2MainRoleComp>().Init(new Vector3(0, 500, 0), 1f);
        Object.FindObjectOfType<Col2MainRoleComp>().SetCallback(() => c2m++);
        new GameObject("gen").AddComponent<GenMonsterTriggerComp>().Init(7, 0.5f, new Vector3(20, 500, 0), 2f, 2f);
        new GameObject("task").AddComponent<TaskChapterTriggerComp>().Init(8, 0.2f, new Vector3(40, 500, 0), 1f);
        var barrierGo = Body("barrier", new Vector3(60, 500, 0));
        barrierGo.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        var barrier = barrierGo.AddComponent<BarrierColliderComp>();
        barrier.Init();
        barrier.SetCallback(p => barrierHit = p);
        new GameObject("trapTrigger").AddComponent<TrapTriggerComp>().Init(trapSo, new Vector3(80, 500, 0), 1f);
        var bullet = new GameObject("bullet").AddComponent<BulletColliderComp>();
        bullet.transform.position = new Vector3(100, 500, 5);
        bullet.Init(0.5f, 0, 0, 0);
        bullet.SetCallback(id => bulletHits.Add(id), () => groundHits++);

        // Moves the role at height 500, then runs frames so the physics triggers see the new
        // position.
        void Go(float x, float z, int frames) { role.position = new Vector3(x, 500, z); EngineLoop.RunFrames(frames); }
        Go(0, 0, 2);
        Assert.Equal(1, c2m);
        Go(20, 0, 2);
        Assert.Equal(new[] { (ids[0], (object)7) }, got);
        // After half a second inside, leaving reports SCENE_MONSTER_GEN_TRIGGER with 7 instead of
        // an exit, and the "gen" object is gone.
        EngineLoop.RunSeconds(0.5f);
        Go(20, 50, 2);
        Assert.Equal(new[] { (ids[0], (object)7), (ids[2], 7) }, got);   // generated, removed: no exit
        Assert.Null(GameObject.Find("gen"));
        got.Clear();
        // The task trigger at x 40 reports enter and exit, then enter again. Staying 15 frames
        // inside adds the complete event.
        Go(40, 0, 2); Go(40, 50, 2); Go(40, 0, 15);
        Assert.Equal(new[] { (ids[3], (object)8), (ids[4], 8), (ids[3], 8), (ids[5], 8) }, got);
        // x 61.2 is just past the barrier box's +x face at 61. The callback receives a hit point,
        // asserted to within 1e-4.
        Go(61.2f, 0, 2);
        Assert.True((barrierHit.Value - new Vector3(60.7f, 500, 0)).magnitude < 1e-4f);
        // Parks the role away from every trigger before the monster and bullet checks.
        Go(0, 50, 1);

        got.Clear();
        // The monster entering and leaving the trap at x 80 raises GRID1001 and then GRID1002 on
        // the trap object, each carrying the monster's id 903.
        monster.position = new Vector3(80, 500, 0); EngineLoop.RunFrames(2);
        monster.position = new Vector3(80, 500, 50); EngineLoop.RunFrames(2);
        Assert.Equal(new[] { (ids[6], (object)903), (ids[7], 903) }, got);
        // The bullet moves onto the creature at (100,500,0) and reports its id 904. It then drops
        // to the layer-8 ground at y 497, which fires the ground callback once.
        bullet.transform.position = new Vector3(100, 500, 0); EngineLoop.RunFrames(2);
        bullet.transform.position = new Vector3(100, 497, 0); EngineLoop.RunFrames(2);
        Assert.Equal(new[] { 904 }, bulletHits);
        Assert.Equal(1, groundHits);

        for (int i = 0; i < 6; i++) GI.evtMgr.Off(ids[i], cbs[i]);
        GI.soMgr.mainRole = null;
        foreach (var so in new[] { role, trapSo, monster, creature }) GI.soMgr.RemoveObjFromList(so);
        // Destroy completes on the following frame, which the final RunFrames provides.
        foreach (var n in new[] { "c2m", "task", "barrier", "trapTrigger", "bullet", "ground" }) Object.Destroy(GameObject.Find(n));
        EngineLoop.RunFrames(1);
    }

    [Fact]
    public void ModelMatComp_layers_front_and_behind_materials_on_the_next_frame()
    {
        TestEnv.Boot();
        // The materials have no shader and are named only so the order assertions are readable.
        Material A = new Material((Shader)null) { name = "A" }, B = new Material((Shader)null) { name = "B" };
        Material X = new Material((Shader)null) { name = "X" }, Y = new Material((Shader)null) { name = "Y" };
        var so = GI.soMgr.GetFreeObj<ModelObject>();
        object setUp = null;
        so.evtCtrl.On(EvtEnum.CS_MODEL_MAT_SET_UP, (v, p) => setUp = v);
        var mmc = so.AddComponent<ModelMatComp>("ModelMatComp");
        so.needRecycleRes = true;
        GI.soMgr.RecycleSceneGo("test/matBody", MatBody(out var r, A, B));
        so.SetModelUrl("test/matBody");   // the attach event makes it save the originals
        Assert.Same(mmc, setUp);
        // The saved originals are looked up by renderer and compared against later arrays.
        var orig = mmc.originMats[r];

        // A material added with true goes in front of the originals; without it, it goes behind.
        mmc.AddMat(r, "x", X, true);
        mmc.AddMat(r, "y", Y);
        // AddMat changes nothing immediately; the arrays are rebuilt on a later frame.
        Assert.Equal(orig, r.sharedMaterials);
        EngineLoop.RunFrames(2);
        Assert.Equal(new[] { X, orig[0], orig[1], Y }, r.sharedMaterials);
        mmc.RemoveMat(r, "x");
        mmc.RemoveMat(r, "y");
        EngineLoop.RunFrames(2);
        // Removing both extras restores exactly the original array.
        Assert.Equal(orig, r.sharedMaterials);
    }

    [Fact]
    public void DamageFilter_sets_the_rim_fades_it_and_clears_it()
    {
        TestEnv.Boot();
        var so = GI.soMgr.GetFreeObj<ModelObject>();
        so.needRecycleRes = true;
        GI.soMgr.RecycleSceneGo("test/flashBody", MatBody(out var r, new Material((Shader)null), new Material((Shader)null)));
        so.SetModelUrl("test/flashBody");
        var df = so.AddComponent<DamageFilterComp>("DamageFilterComp");
        // The same material instances are read afterwards, so property changes show through this
        // array.
        var mats = r.sharedMaterials;

        // Start applies the rim at once: red colour and power 2 on every material.
        df.Start(1f, Color.red, 5f, 2f, true);
        foreach (var m in mats) { Assert.Equal(Color.red, m.GetColor("_RimColor")); Assert.Equal(2f, m.GetFloat("_RimPower")); }
        EngineLoop.RunSeconds(0.5f);
        // Half a second in, the power is near 1, half of its starting 2.
        Assert.InRange(mats[1].GetFloat("_RimPower"), 0.9f, 1.1f);
        EngineLoop.RunSeconds(0.6f);
        // Past a second, every material is back to a black rim with power 0.
        foreach (var m in mats) { Assert.Equal(Color.black, m.GetColor("_RimColor")); Assert.Equal(0f, m.GetFloat("_RimPower")); }
    }
}
