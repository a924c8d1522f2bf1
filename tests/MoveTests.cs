/*
 * Tests the movement components on pooled SceneObjects under the simulated loop, where 50 frames
 * make one second: walking a path or a direct target, rotating in fixed time or at a fixed rate,
 * orbiting a target, homing on a moving one, parabolic arcs that land on a collider, and a Bézier
 * path that lerps pitch. Each test recycles its objects to the pool at the end.
 */
using System.Collections.Generic;
using Game.Comp;
using SceneBase.SceneObjects;
using UnityEngine;
using Xunit;
using static SceneTests;

public class MoveTests
{
    /// <summary>
    /// Takes a pooled SceneObject and resets its id, position and rotation, since pooled objects
    /// can keep these from earlier use.
    /// </summary>
    static SceneObject NewSo(int id, Vector3 pos)
    {
        var so = GI.soMgr.GetFreeObj<SceneObject>();
        so.id = id; so.position = pos; so.eulerAngles = Vector3.zero;
        return so;
    }

    [Fact]
    public void WalkFollowsPathAtConstantSpeedFacingEachSegment()
    {
        TestEnv.Boot();
        var so = NewSo(7001, Vector3.zero);
        var walk = so.AddComponent<WalkComponent>("WalkComponent");
        var ends = new List<(int, bool)>();
        float t0 = Time.time;
        walk.SetData(new List<Vector3> { Vector3.zero, new Vector3(3, 0, 0), new Vector3(3, 0, 4) }, 3.5f, (id, ok) => ends.Add((id, ok)));
        EngineLoop.RunFrames(50);                                // 7 units in 3.5 s: 2 u/s
        // After 50 frames (1 s) at 2 u/s the object is 2 units along the 3-unit first leg, facing
        // +x.
        Near(new Vector3(2, 0, 0), so.position);
        Near(new Vector3(1, 0, 0), so.forward);
        EngineLoop.RunUntil(() => ends.Count > 0, 400);
        Assert.Equal(new[] { (7001, true) }, ends);
        Assert.InRange(Time.time - t0, 3.5f, 3.5f + 0.05f);     // at most a frame lost per segment
        Near(new Vector3(3, 0, 4), so.position);
        // It finishes on the second leg, so it faces +z.
        Near(new Vector3(0, 0, 1), so.forward);

        // AddMovePt takes x and z; the path runs from (3,0,4) to (3,0,0), 4 units.
        walk.ReadyMove(); walk.AddMovePt(3, 4); walk.AddMovePt(3, 0);
        walk.StartMove(1f, (id, ok) => ends.Add((id, ok)));
        EngineLoop.RunFrames(25);
        // StartMove's 1 s is the total time, so the speed is 4 u/s, and 25 frames (0.5 s) reach
        // (3,0,2).
        Near(new Vector3(3, 0, 2), so.position);
        walk.MoveEnd();
        // MoveEnd stops the move early and reports false through the callback.
        Assert.Equal((7001, false), ends[1]);
        EngineLoop.RunFrames(5);
        Near(new Vector3(3, 0, 2), so.position);

        // Three units from (3,0,2) to (3,0,5) in 3 s; the callback reports true on arrival.
        walk.MoveDirectlyTo(new Vector3(3, 0, 5), 3f, (id, ok) => ends.Add((id, ok)));
        EngineLoop.RunUntil(() => ends.Count > 2, 100);
        Near(new Vector3(3, 0, 5), so.position);
        Assert.Equal((7001, true), ends[2]);

        walk.SetData(new List<Vector3> { Vector3.zero }, 1f);
        // A one-point path does not start a move.
        Assert.False(walk.isRun);
        walk.SetData(new List<Vector3> { Vector3.zero, Vector3.one }, 0f);
        EngineLoop.RunFrames(3);
        // A zero time does not start a move either, and the object stays put.
        Assert.False(walk.isRun);
        Near(new Vector3(3, 0, 5), so.position);
        GI.soMgr.RecycleObj(so);
    }

    [Fact]
    public void RotateTurnsInFixedTimeAndFixedSpeedRotateAtFixedRate()
    {
        TestEnv.Boot();
        var so = NewSo(7002, Vector3.zero);
        var rc = so.AddComponent<RotateComponent>("RotateComponent");
        rc.SetForward(new Vector3(1, 3, 0));                     // flattened to +x, 0.04 s
        EngineLoop.RunFrames(1);
        // One frame is 0.02 s, half of the 0.04 s turn, so the forward is 45° between +z and +x.
        Near(new Vector3(Mathf.Sqrt(0.5f), 0, Mathf.Sqrt(0.5f)), so.forward);
        EngineLoop.RunFrames(2);
        Near(new Vector3(1, 0, 0), so.forward);
        Assert.False(rc.isRun);
        rc.SetForward(new Vector3(0, 0, 1));
        rc.SetRotateTime(0.2f);
        EngineLoop.RunFrames(5);                                  // half way: 45°
        Near(new Vector3(Mathf.Sqrt(0.5f), 0, Mathf.Sqrt(0.5f)), so.forward);
        so.RemoveComponent("RotateComponent");

        var fs = so.AddComponent<FixedSpeedRotateComp>("FixedSpeedRotateComp");
        so.forward = new Vector3(0, 0, 1);
        fs.SetForward(new Vector3(-1, 0, 0));                    // 90° at 1000°/s: 0.09 s
        EngineLoop.RunFrames(2);
        // Two frames are 0.04 s; at 1000°/s that is 40°.
        Assert.Equal(40f, Quaternion.Angle(Quaternion.identity, so.rotation), 1);
        EngineLoop.RunFrames(2);
        Assert.True(fs.isRun);
        EngineLoop.RunFrames(1);
        // 90° needs 0.09 s, 4.5 frames, so the turn is still running after 4 frames and done after
        // 5.
        Assert.False(fs.isRun);
        Near(new Vector3(-1, 0, 0), so.forward);
        fs.SetForward(new Vector3(-1, 0, 0.01f));                // about 0.6°: skipped
        Assert.False(fs.isRun);
        GI.soMgr.RecycleObj(so);
    }

    [Fact]
    public void RotateAroundOrbitsAtRadiusAndSpeedWithOffsetUntilStopped()
    {
        TestEnv.Boot();
        var target = NewSo(7003, new Vector3(10, 0, 10));
        var so = NewSo(7004, new Vector3(15, 0, 10));
        var ra = so.AddComponent<RotateAroundComponent>("RotateAroundComponent");
        // Radius 5 around the target at 90°/s.
        ra.SetAroundTarget(target.transform, 5, 90);
        ra.SetOffset(0, 2, 0);
        EngineLoop.RunFrames(30);                                 // past the 0.5 s ease-in
        float Angle() => Mathf.Atan2(so.position.z - 10, so.position.x - 10) * Mathf.Rad2Deg;
        float a0 = Angle();
        EngineLoop.RunFrames(10);                                 // 90°/s: 18° clockwise from above
        // The atan2(z, x) angle falls as the object moves clockwise seen from above: 10 frames ×
        // 0.02 s × 90°/s = 18°.
        Assert.Equal(a0 - 18f, Angle(), 2);
        var flat = so.position - target.position; flat.y = 0;
        Assert.Equal(5f, flat.magnitude, 3);
        // The height is the target's 0 plus the offset's 2.
        Assert.Equal(2f, so.position.y, 3);
        ra.StopAround();
        var at = so.position;
        EngineLoop.RunFrames(5);
        // After StopAround the position holds.
        Near(at, so.position);

        target.position = new Vector3(10, 3, 10);                 // a raised target: the orbit stays level at its height
        ra.SetAroundTarget(target.transform, 5, 90);
        EngineLoop.RunFrames(40);
        flat = so.position - target.position; flat.y = 0;
        Assert.Equal(5f, flat.magnitude, 3);
        // The orbit height is the target's 3 plus the offset's 2, which gives 5.
        Assert.Equal(5f, so.position.y, 3);
        GI.soMgr.RecycleObj(so); GI.soMgr.RecycleObj(target);
    }

    [Fact]
    public void CurveMoveHomesOnMovingTarget()
    {
        TestEnv.Boot();
        var target = NewSo(7005, new Vector3(10, 0, 0));
        var so = NewSo(7006, Vector3.zero);
        var cm = so.AddComponent<CurveMoveComp>("CurveMoveComp");
        float dist = -1; int doneId = 0;
        cm.MoveTo(target.transform, 10, 30, (id, ok) => { doneId = id; dist = Vector3.Distance(so.position, target.position); });
        EngineLoop.RunFrames(1);                                  // yaw 90° to the target + 30°, 0.2 units
        // The target lies along +x, which is yaw 90°, and the 30° offset makes 120°; one frame at
        // speed 10 moves 0.2 units along that heading.
        Assert.Equal(120f, so.eulerAngles.y, 2);
        Near(new Vector3(0.2f * Mathf.Sin(120 * Mathf.Deg2Rad), 0, 0.2f * Mathf.Cos(120 * Mathf.Deg2Rad)), so.position);
        // The target starts walking away, so the mover must keep turning toward it.
        target.AddComponent<WalkComponent>("WalkComponent").MoveByDirection(new Vector3(10, 0, 10), 2f);
        EngineLoop.RunUntil(() => doneId != 0, 500);
        Assert.Equal(7006, doneId);
        Assert.InRange(dist, 0f, 0.5f);
        // The callback runs within 0.5 units of the target, after the target has moved off its
        // start.
        Assert.True(target.position.z > 0.5f);
        GI.soMgr.RecycleObj(so); GI.soMgr.RecycleObj(target);
    }

    [Fact]
    public void ParabolaArcsLandOnGroundAndCallBack()
    {
        TestEnv.Boot();
        var ground = new GameObject("ground");
        var box = ground.AddComponent<BoxCollider>();
        box.size = new Vector3(100, 1, 100); box.center = new Vector3(0, -0.5f, 0);  // top at y = 0
        var so = NewSo(7007, new Vector3(0, 2, 0));
        var pm = so.AddComponent<ParabolaMoveComp>("ParabolaMoveComp");
        int done = 0;
        pm.MoveTo(new Vector3(10, 0, 0), 3, 2, (id, ok) => done++);   // sine arc: peak 2 + 3
        Near(new Vector3(1, 0, 0), so.forward);
        EngineLoop.RunFrames(50);
        // The move takes 2 s; after 50 frames (1 s) the object is halfway across at x = 5 and at
        // the peak, y = 5.
        Near(new Vector3(5, 5, 0), so.position, 0.01f);
        EngineLoop.RunUntil(() => done > 0, 100);
        Assert.InRange(so.position.x, 10f, 10.11f);
        Assert.InRange(so.position.y, -0.16f, 0.01f);              // the last frame may overshoot by one step

        so.position = new Vector3(0, 2, 0);                        // a raised target point: the same 10 units across
        pm.MoveTo(new Vector3(10, 5, 0), 3, 2, (id, ok) => done++);
        EngineLoop.RunFrames(50);
        // Half the time again puts it at x = 5 and y = 5.
        Near(new Vector3(5, 5, 0), so.position, 0.01f);
        EngineLoop.RunUntil(() => done > 1, 100);
        so.position = new Vector3(0, 2, 0);                        // no move time: MOVE_SPEED, 1 unit a second
        pm.MoveTo(new Vector3(2, 0, 0), 3, callBack: (id, ok) => done++);
        EngineLoop.RunFrames(50);
        // 2 units at 1 u/s take 2 s, so at 1 s the object is at x = 1 and at the peak.
        Near(new Vector3(1, 5, 0), so.position, 0.01f);
        EngineLoop.RunUntil(() => done > 2, 100);
        Object.DestroyImmediate(ground);

        so.position = Vector3.zero;
        var pm2 = so.AddComponent<ParabolaMoveComp2>("ParabolaMoveComp2");
        float total = pm2.MoveTo(new Vector3(10, 0, 0), 5, -10, (id, ok) => done++);
        Assert.Equal(2f, total, 4);                               // up 1 s, down 1 s
        EngineLoop.RunFrames(25);
        // Horizontal speed is 5 u/s and vertical starts at 10: at 0.5 s, x = 2.5 and y = 10·0.5 −
        // 5·0.25 = 3.75.
        Near(new Vector3(2.5f, 3.75f, 0), so.position, 0.01f);
        Assert.True(so.forward.x > 0.6f && so.forward.y > 0.6f);  // rising at 45°
        EngineLoop.RunUntil(() => done > 3, 100);
        Near(new Vector3(10, 0, 0), so.position);
        GI.soMgr.RecycleObj(so);
    }

    [Fact]
    public void PathCompFollowsBezierLerpsPitchAndEndsOnce()
    {
        TestEnv.Boot();
        var so = NewSo(7008, Vector3.zero);
        var pc = so.AddComponent<PathComp>("PathComp");
        int ends = 0;
        // A quadratic Bézier with control point (5,10,0) over 1 s, tilting toward pitch 30; the
        // end callback gets the param 1, so ends counts its calls.
        pc.Start(new[] { Vector3.zero, new Vector3(5, 10, 0), new Vector3(10, 0, 0) }, 30, 1, p => ends += (int)p, 1);
        EngineLoop.RunFrames(25);
        // At t = 0.5 the curve gives 0.5·(5,10,0) + 0.25·(10,0,0) = (5,5,0), and the pitch is
        // halfway to 30.
        Near(new Vector3(5, 5, 0), so.position);
        Assert.Equal(15f, so.eulerAngles.x, 2);
        EngineLoop.RunFrames(35);
        // The 35 extra frames go past the end, yet the callback has run only once.
        Assert.Equal(1, ends);
        Near(new Vector3(10, 0, 0), so.position);
        Assert.Equal(30f, so.eulerAngles.x, 2);

        so.eulerAngles = new Vector3(-10, 0, 0);                  // reads back 350: tilts up the short way
        pc.Start(new[] { Vector3.zero, new Vector3(10, 0, 0) }, 30, 1);
        EngineLoop.RunFrames(25);
        // From −10 toward 30, halfway is 10.
        Assert.Equal(10f, so.eulerAngles.x, 2);
        GI.soMgr.RecycleObj(so);
    }
}
