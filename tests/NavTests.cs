/*
 * Exercises the navigation components on a 40 x 40 navmesh square that every test rebuilds:
 * monster movers walking to points and chasing transforms, slot and trailing followers, a
 * four-role squad formation, forward motion at a fixed speed, path-guide markers, and the scene
 * manager's load and navmesh sampling. Scene objects come from GI.soMgr's free pool and go back
 * through Free. Several tests therefore check what a reused component instance does after its
 * previous owner was given back mid-action. Role bodies are pooled under a url first, so
 * SetModelUrl is served from the pool.
 */
using System.Linq;
using Game.Comp;
using SceneBase.Motion;
using SceneBase.SceneObjects;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static SceneTests;

public class NavTests
{
    public NavTests()
    {
        // xUnit builds a new instance for each test, so every test boots and then sets the same
        // two-triangle square.
        TestEnv.Boot();
        // The host's navmesh: a 40 x 40 square on y = 0.
        NavMesh.SetTriangulation(new[] { new Vector3(-20, 0, -20), new Vector3(20, 0, -20), new Vector3(20, 0, 20), new Vector3(-20, 0, 20) },
            new[] { 0, 1, 2, 0, 2, 3 });
    }

    /// <summary>
    /// Builds a bare body and hands it to the scene-go pool under url, so a later load of that url
    /// can take it from there. With role set it gets the 0.4-radius capsule, Animator and
    /// FightAnimator a role body carries; marker bodies get none. The object is returned so a test
    /// can inspect it after the pool hands it out.
    /// </summary>
    static GameObject Pooled(string url, bool role)
    {
        var go = new GameObject(url);
        if (role)
        {
            go.AddComponent<CapsuleCollider>().radius = 0.4f;
            go.AddComponent<Animator>();
            go.AddComponent<FightAnimator>().SetRoleInfo(go.transform, null);
        }
        GI.soMgr.RecycleSceneGo(url, go);
        return go;
    }

    // A pooled model object whose main body (capsule, animator) comes through the scene-go pool.
    static ModelObject Role(Vector3 pos)
    {
        // Exactly one body is pooled per call, and this ModelObject is meant to use it up.
        Pooled("nav/role", true);
        var mo = GI.soMgr.GetFreeObj<ModelObject>();
        mo.needRecycleRes = true;
        mo.SetModelUrl("nav/role");
        mo.position = pos;
        return mo;
    }

    static SceneObject So(Vector3 pos)
    {
        var so = GI.soMgr.GetFreeObj<SceneObject>();
        so.position = pos;
        return so;
    }

    /// <summary>
    /// Drops the height so formation checks compare only the x-z plane.
    /// </summary>
    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    /// <summary>
    /// Gives each object back to soMgr; the same instances, with their components, can come back
    /// from later GetFreeObj and AddComponent calls.
    /// </summary>
    static void Free(params SceneObject[] sos) { foreach (var so in sos) GI.soMgr.RecycleObj(so); }

    [Fact]
    public void MonsterMoveArrivesFollowsAndStops()
    {
        var so = So(Vector3.zero);
        var mv = so.AddComponent<MonsterMoveComp>("MonsterMoveComp");
        mv.speed = 5;
        // The 5 units to (4,0,3) at speed 5 take one second, so 40 frames must fall short and 60
        // must arrive.
        mv.SetDest(new Vector3(4, 0, 3));
        Assert.False(mv.IsArrive());
        EngineLoop.RunFrames(40);
        Assert.False(mv.IsArrive());
        EngineLoop.RunFrames(20);
        Assert.True(mv.IsArrive());
        Near(new Vector3(4, 0, 3), so.position);

        var target = new GameObject("target").transform;
        target.position = new Vector3(4, 0, -2);
        // SetTarget replaces the fixed destination with a chase, and a target moved mid-run must
        // still be reached.
        mv.SetTarget(target);
        EngineLoop.RunFrames(60);
        target.position = new Vector3(4, 0, -7);
        EngineLoop.RunFrames(60);
        Near(target.position, so.position);
        // Stop holds the mover in place while the target moves on; Start resumes the chase from
        // where it stopped.
        mv.Stop();
        target.position = new Vector3(-1, 0, -7);
        EngineLoop.RunFrames(20);
        Near(new Vector3(4, 0, -7), so.position);
        mv.Start();
        EngineLoop.RunFrames(60);
        Near(target.position, so.position);
        mv.Stop();                                                // a destination given while stopped is walked to on start
        mv.SetDest(new Vector3(0, 0, -7));
        mv.Start();
        EngineLoop.RunFrames(60);
        Near(new Vector3(0, 0, -7), so.position);

        // MonsterMoveComp2 must report moveType Target when the target is set after the
        // destination, and after Stop and Start it must still be at the origin 10 frames later.
        var so2 = So(Vector3.zero);
        var mv2 = so2.AddComponent<MonsterMoveComp2>("MonsterMoveComp2");
        mv2.speed = 5;
        mv2.SetDest(new Vector3(4, 0, 3));
        mv2.SetTarget(target);
        mv2.Stop();
        Assert.False(mv2.isRun);
        mv2.Start();
        EngineLoop.RunFrames(10);
        Assert.Equal(MoveType.Target, mv2.moveType);
        Near(Vector3.zero, so2.position);
        Free(so, so2);
    }

    [Fact]
    public void RoleFollowKeepsTheSlotAndReportsArrivalOnce()
    {
        var leader = new GameObject("leader").transform;
        // With the leader facing +x (yaw 90), the slot (0, 1) means 0 sideways and 1 ahead, so it
        // lands at (1, 0, 0).
        leader.eulerAngles = new Vector3(0, 90, 0);
        var role = Role(new Vector3(-9, 0, 0));
        var follow = role.AddComponent<RoleFollowComp>("RoleFollowComp");
        // Adding the follow component must turn the body's capsule into a trigger.
        Assert.True(role.mainBody.GetComponent<CapsuleCollider>().isTrigger);
        follow.speed = 2;
        follow.SetFollowTarget(leader, new Vector2(0, 1), false);
        var agent = role.GetUComp<NavMeshAgent>();
        // The role starts at (-9,0,0), 10 units from its slot. Its agent speed is scaled up by
        // that gap and settles back to the base speed 2 once it is on the slot.
        EngineLoop.RunFrames(2);
        Assert.True(agent.speed > 5.5f, "10 units off the slot: about 3x speed");
        EngineLoop.RunFrames(200);
        Near(new Vector3(1, 0, 0), role.position);
        Assert.InRange(agent.speed, 2f, 2.01f);

        int arrived = 0;
        // Moving the leader to (0,0,5) moves the slot to (1,0,5). The callback registered a frame
        // later must not fire within 10 frames, must fire on arrival, and must not fire again in
        // 20 more frames.
        leader.position = new Vector3(0, 0, 5);
        EngineLoop.RunFrames(1);
        follow.OnLeaderEndMove(() => arrived++);
        EngineLoop.RunFrames(10);
        Assert.Equal(0, arrived);
        EngineLoop.RunUntil(() => arrived > 0, 300);
        EngineLoop.RunFrames(20);
        Assert.Equal(1, arrived);
        Near(new Vector3(1, 0, 5), role.position);

        int stale = 0;   // given back while a callback waits: the next role with the same instance walks to its own slot
        follow.OnLeaderEndMove(() => stale++);
        Free(role);
        // The pool serves role2 with the same RoleFollowComp instance, and the callback still
        // pending from the freed role must never run.
        var role2 = Role(new Vector3(-5, 0, 0));
        Assert.Same(follow, role2.AddComponent<RoleFollowComp>("RoleFollowComp"));
        follow.speed = 2;
        follow.SetFollowTarget(leader, new Vector2(0, 1), false);
        EngineLoop.RunFrames(200);
        Assert.Equal(0, stale);
        Near(new Vector3(1, 0, 5), role2.position);
        Free(role2);
    }

    [Fact]
    public void RoleFollow2TrailsTheTargetAndTurnsToItsYaw()
    {
        var target = new GameObject("target").transform;
        target.eulerAngles = new Vector3(0, 90, 0);
        var carrier = So(Vector3.zero);
        var comp = carrier.AddComponent<RoleFollowComp2>("RoleFollowComp2");
        comp.Init(target, 3, 5, 2);
        var role = Role(Vector3.zero);
        // With the target at the origin facing +x, the offset (0,1,0) puts the role at (1,0,0) at
        // once, before any frame runs.
        comp.AddRole(role, new Vector3(0, 1, 0));
        Near(new Vector3(1, 0, 0), role.position);
        // With the target at (2, 1.5, 0) facing +x, the carrier must settle 3 units behind it at
        // (-1, 1.5, 0) and carry the role up to the same height.
        target.position = new Vector3(2, 1.5f, 0);
        EngineLoop.RunFrames(100);
        Near(new Vector3(-1, 1.5f, 0), carrier.position);
        Assert.Equal(1.5f, role.y, 3);
        // Each frame closes rotateSpeed * dt of the gap: 90 * (1 - 0.96^~100) is about 88.5 (with x1 it would be about 78).
        Assert.InRange(carrier.eulerAnglesY, 86f, 90f);
        carrier.eulerAnglesY = 350;                               // across 0/360: turns 20 degrees, not 340 back
        target.eulerAngles = new Vector3(0, 10, 0);
        EngineLoop.RunFrames(10);
        Assert.True(carrier.eulerAnglesY > 350 || carrier.eulerAnglesY < 10, carrier.eulerAnglesY.ToString());
        comp.RemoveRole(role);
        Free(role, carrier);
    }

    [Fact]
    public void MultiRolesFormAroundTheCentreMoveAndReturn()
    {
        var centre = So(Vector3.zero);
        // The roles are cast to SceneObject so that SetRoles and Free take the same array.
        var roles = Enumerable.Range(0, 4).Select(_ => (SceneObject)Role(Vector3.zero)).ToArray();
        var comp = centre.AddComponent<MultiRolesMoveComp>("MultiRolesMoveComp");
        comp.speed = 4;
        comp.Init(2, 3, 4);
        comp.SetRoles(roles);
        // InitPos puts role i on a radius-2 ring in 90-degree steps (+x, +z, -x, -z), facing the
        // centre; its forward is the unit vector -slot / 2.
        comp.InitPos(Vector3.zero);
        var slots = new[] { new Vector3(2, 0, 0), new Vector3(0, 0, 2), new Vector3(-2, 0, 0), new Vector3(0, 0, -2) };
        for (int i = 0; i < 4; i++)
        {
            Near(slots[i], roles[i].position);
            Near(-slots[i] / 2, roles[i].forward);
        }
        // OnMove(1, 0) walks the whole squad along +x. After OnEndMove every role must regain its
        // ring slot around the centre's new flat position.
        comp.OnMove(1, 0);
        EngineLoop.RunFrames(50);
        Assert.True(centre.x > 2, "the squad moved along +x");
        Assert.All(roles, r => Assert.True(r.x > 0));
        comp.OnEndMove();
        EngineLoop.RunFrames(100);
        for (int i = 0; i < 4; i++) Near(Flat(centre.position) + slots[i], Flat(roles[i].position));

        comp.OnMove(1, 0);   // given back while moving: the next squad with the same instance stands until it is moved
        EngineLoop.RunFrames(20);
        Free(roles);
        Free(centre);
        var centre2 = So(Vector3.zero);
        var roles2 = Enumerable.Range(0, 4).Select(_ => (SceneObject)Role(Vector3.zero)).ToArray();
        // The pool returns the same MultiRolesMoveComp. After re-init at (-10,0,5) the centre must
        // stay put for 30 frames despite the old OnMove.
        Assert.Same(comp, centre2.AddComponent<MultiRolesMoveComp>("MultiRolesMoveComp"));
        comp.speed = 4;
        comp.Init(2, 3, 4);
        comp.SetRoles(roles2);
        comp.InitPos(new Vector3(-10, 0, 5));
        EngineLoop.RunFrames(30);
        Near(new Vector3(-10, 0, 5), Flat(centre2.position));
        comp.OnMove(0, -1);                                       // the leader is the role on -z, the last one
        comp.RemoveRole(roles2[0]);                               // a role before it leaves: the leader walks on, then the squad
        EngineLoop.RunFrames(50);
        // From z 5, with the -z role at z 3, both must have moved toward -z: the leader below 1
        // and the centre below 3.
        Assert.True(roles2[3].z < 1 && centre2.z < 3, $"{roles2[3].position} {centre2.position}");
        comp.ClearAll();
        Free(roles2);
        Free(centre2);
    }

    [Fact]
    public void CharacterMoveForwardsMovesAtSpeed()
    {
        var so = So(Vector3.zero);
        var mv = so.AddComponent<CharacterMoveForwardsComp>("CharacterMoveForwardsComp");
        mv.speed = 3;
        // The direction vector has length 2, yet 50 frames must cover exactly 3 units along +z, so
        // its length does not scale the speed.
        mv.MoveForward(new Vector3(0, 0, 2));
        EngineLoop.RunFrames(5);
        var from = so.position;
        EngineLoop.RunFrames(50);
        Near(from + new Vector3(0, 0, 3), so.position);
        // After Stop the position must hold for 5 more frames.
        mv.Stop();
        EngineLoop.RunFrames(5);
        Near(from + new Vector3(0, 0, 3), so.position);
        Free(so);
    }

    [Fact]
    public void PathGuidePlacesMarkersAlongThePath()
    {
        // Eight marker bodies are pooled up front, so the markers the guide shows are these
        // objects and the test can read their positions.
        var bodies = Enumerable.Range(0, 8).Select(_ => Pooled("nav/marker", false)).ToArray();
        var so = Role(Vector3.zero);
        var guide = so.AddComponent<PathGuideComp>("PathGuideComp");
        guide.Init(2, 0.5f, "nav/marker");
        var target = new GameObject("target").transform;
        target.position = new Vector3(10, 0, 0);
        guide.SetTarget(target);
        EngineLoop.RunFrames(30);
        // Lists the x of active markers that are either on the path or parked, where parked means
        // moved out to x >= 10000 instead of being deactivated.
        float[] Xs(bool parked) => bodies.Where(b => b.activeSelf && b.transform.position.x >= 10000 == parked).Select(b => b.transform.position.x).OrderBy(x => x).ToArray();
        // One marker on the end corner, plus floor(10 / 2) every 2 units.
        Assert.Equal(new float[] { 2, 4, 6, 8, 10, 10 }, Xs(false).Select(x => Mathf.Round(x * 1000) / 1000));
        // Every visible marker must float at the requested height 0.5.
        Assert.All(bodies.Where(b => b.activeSelf && b.transform.position.x < 10000), b => Assert.Equal(0.5f, b.transform.position.y, 3));
        // With the target at 4, three markers stay on the path (2, 4 and the corner) and the other
        // three stay active but parked.
        target.position = new Vector3(4, 0, 0);
        EngineLoop.RunFrames(24);
        Assert.Equal(3, Xs(false).Length);
        Assert.Equal(3, Xs(true).Length);
        // At 0.05 units away no marker may stay on the path; Stop then deactivates all eight.
        target.position = new Vector3(0.05f, 0, 0);
        EngineLoop.RunFrames(12);
        Assert.Empty(Xs(false));
        guide.Stop();
        Assert.All(bodies, b => Assert.False(b.activeSelf));
        Free(so);
    }

    [Fact]
    public void SceneMgrLoadsTheSceneAndSamplesTheMesh()
    {
        // The host's cameras are kept for the other tests; any other root goes with the old scene.
        foreach (var cam in Object.FindObjectsOfType<Camera>()) Object.DontDestroyOnLoad(cam);
        // probe is a root of the old scene, so the load must destroy it; Unity's == on a destroyed
        // object makes probe == null true.
        var probe = new GameObject("probe");
        string loaded = null;
        GI.sceneMgr.AsyncLoadScene("Fight", n => loaded = n);
        // The callback must not run during the AsyncLoadScene call itself.
        Assert.Null(loaded);
        EngineLoop.RunUntil(() => loaded != null, 10);
        Assert.Equal("Fight", loaded);
        Assert.True(probe == null);
        // The fixed seed keeps the 20 samples repeatable, and each must lie within 1e-3 of the
        // mesh.
        Random.InitState(7);
        for (int i = 0; i < 20; i++)
        {
            var p = GI.sceneMgr.GetNavMeshRandomPos();
            Assert.True(NavMesh.SamplePosition(p, out _, 1e-3f, NavMesh.AllAreas), $"{p} on the mesh");
        }
        // A radius-10 circle around (0,0) lies inside the square, and the point must be 9 to 10
        // units from the origin.
        Assert.InRange(GI.sceneMgr.GetNavMeshRandomPosOnRange(0, 0, 10).magnitude, 9f, 10f);
        // (100,100) lies off the mesh, so the result must still be a point on the mesh.
        var far = GI.sceneMgr.GetNavMeshRandomPosOnRange(100, 100, 10);
        Assert.True(NavMesh.SamplePosition(far, out _, 1e-3f, NavMesh.AllAreas), "falls back to the whole mesh");
    }
}
