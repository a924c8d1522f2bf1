/*
 * Tests for the animation wrappers and the character animation components, run on a simulated
 * engine loop where each frame advances 0.02 s. The Animation-based AniObject gets its body from
 * the scene pool by URL and reports playback through its evtCtrl. The vertex variant forwards
 * calls to a GPUAnimationCustomPlayer found in its body. FightAnimator, BossPatrolComp and LookAt
 * are added to plain GameObjects and checked through the Animator or Animation they drive.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Scene.Ani;
using Game.Scene.VertexAni;
using UnityEngine;
using Xunit;
using AniObject = Game.Scene.Ani.AnimationObject;
using VertexObject = Game.Scene.VertexAni.AnimationObject;

public class AnimTests
{
    /// <summary>
    /// Builds a bare clip that carries only a name and a length; the timing assertions below divide
    /// that length by the playback speed.
    /// </summary>
    static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, length = length };

    [Fact]
    public void AnimationObject_plays_ends_reverses_and_replays_a_buffered_play()
    {
        TestEnv.Boot();
        // The object comes from the scene manager's pool, and Init runs before any listener is
        // attached to its evtCtrl.
        var so = GI.soMgr.GetFreeObj<AniObject>();
        so.Init();
        var got = new List<(AniEvent e, AniEventData d)>();
        // Each listener captures its own loop variable, so every recorded entry pairs the event
        // that fired with the AniEventData cast from the callback value.
        foreach (AniEvent e in new[] { AniEvent.AE_ANIMATION_START, AniEvent.AE_ANIMATION_END, AniEvent.AE_NO_ANIMATION, AniEvent.AE_ANIMATION_POST_PLAY })
            so.evtCtrl.On((int)e, (v, p) => got.Add((e, (AniEventData)v)));
        so.PlayLoopAnimation("walk", 0f);   // no body yet: kept until it attaches

        var body = new GameObject("aniBody");
        var anim = body.AddComponent<Animation>();
        anim.AddClip(Clip("walk", 1f), "walk");
        anim.AddClip(Clip("atk", 0.5f), "atk");
        anim.clip = anim.GetClip("walk");
        // needRecycleRes is set and the body is parked in the pool under the same key before
        // SetModelUrl, so that URL resolves to this GameObject and no load happens.
        so.needRecycleRes = true;
        GI.soMgr.RecycleSceneGo("test/aniBody", body);
        so.SetModelUrl("test/aniBody");
        // Two frames let the body attach and the buffered walk replay; the first event then
        // reports an empty previous name.
        EngineLoop.RunFrames(2);
        Assert.True(anim["walk"].enabled);
        Assert.Equal(("", "walk"), (got[0].d.preAnimName, got[0].d.nowAnimName));

        got.Clear();
        so.PlayOnceAnimation("atk", 0f, false, 2f);
        Assert.Equal((AniEvent.AE_ANIMATION_START, "walk", "atk"), (got[0].e, got[0].d.preAnimName, got[0].d.nowAnimName));
        // At speed 2 the 0.5 s atk clip lasts 0.25 s; 11 frames of 0.02 s reach only 0.22 s, so
        // atk still plays and no end event has fired.
        EngineLoop.RunFrames(11);
        Assert.True(anim["atk"].enabled && !anim["walk"].enabled);
        Assert.DoesNotContain(got, g => g.e == AniEvent.AE_ANIMATION_END);
        EngineLoop.RunFrames(3);   // 0.5 s at speed 2
        // After 14 frames (0.28 s) the clip has passed 0.25 s and is disabled, and the end event
        // still names walk as the animation before atk.
        Assert.False(anim["atk"].enabled);
        var end = got.Last();
        Assert.Equal((AniEvent.AE_ANIMATION_END, "walk", "atk"), (end.e, end.d.preAnimName, end.d.nowAnimName));
        EngineLoop.RunFrames(3);
        Assert.Single(got, g => g.e == AniEvent.AE_ANIMATION_END);   // once, not on every tick

        got.Clear();
        // An unknown name raises AE_NO_ANIMATION carrying the requested name instead of throwing.
        so.PlayAnimation("nope", 0f);
        Assert.Equal((AniEvent.AE_NO_ANIMATION, "nope"), (got[0].e, got[0].d.nowAnimName));

        so.PlayLoopAnimation("walk", 0f, false, 1.5f);
        // The speed argument becomes the speed of the looping clip's state.
        Assert.Equal(1.5f, anim["walk"].speed);
        got.Clear();
        // Reversing atk fires AE_ANIMATION_POST_PLAY with walk as the previous animation.
        so.PlayBackAnimation("atk", 0f);
        var post = got.Single(g => g.e == AniEvent.AE_ANIMATION_POST_PLAY).d;
        Assert.Equal(("walk", "atk"), (post.preAnimName, post.nowAnimName));
        EngineLoop.RunFrames(5);
        // Reverse play starts at the clip end: 0.5 s minus 5 frames of 0.02 s at speed 1 leaves
        // 0.4.
        Assert.Equal(0.4f, anim["atk"].time, 3);
        // While reversed the reported speed is negative, so its sign carries the direction.
        Assert.Equal(-1f, so.animComp.GetPlayAnimationSpeed());
        so.animComp.SetPlayAnimationSpeed(2f);   // faster, still in reverse
        EngineLoop.RunFrames(5);
        // At speed 2 the next five frames cover 0.2 s of clip: 0.4 − 0.2 = 0.2.
        Assert.Equal(0.2f, anim["atk"].time, 3);

        so.PauseAnimation();
        Assert.False(so.IsAnimationPlay());
        // Frames that run while paused must not move atk's time, which the check after
        // ContinueAnimation confirms.
        EngineLoop.RunFrames(3);
        so.ContinueAnimation();   // the reversed atk goes on where it paused
        Assert.True(so.IsAnimationPlay() && anim["atk"].enabled && !anim["walk"].enabled);
        Assert.Equal(0.2f, anim["atk"].time, 3);
    }

    /// <summary>
    /// Builds a body with walk and atk clips and parks it in the pool under url, so a later
    /// SetModelUrl with that url picks it up; the returned Animation lets the test read clip
    /// states.
    /// </summary>
    static Animation Body(string url)
    {
        var body = new GameObject(url);
        var anim = body.AddComponent<Animation>();
        anim.AddClip(Clip("walk", 1f), "walk");
        anim.AddClip(Clip("atk", 0.5f), "atk");
        GI.soMgr.RecycleSceneGo(url, body);
        return anim;
    }

    [Fact]
    public void AnimationComp_replays_a_buffered_play_once_forward_and_starts_clean_from_the_pool()
    {
        TestEnv.Boot();
        var so = GI.soMgr.GetFreeObj<AniObject>();
        so.Init();
        so.needRecycleRes = true;
        so.PlayBackAnimation("atk", 0f);   // no body yet: both kept, the later one wins
        so.PlayLoopAnimation("walk", 0f);
        var anim = Body("test/aniBody1");
        so.SetModelUrl("test/aniBody1");
        // Only the last buffered call replays: the reverse atk is dropped, and walk plays forward
        // at speed 1.
        EngineLoop.RunFrames(2);
        Assert.True(anim["walk"].enabled);
        Assert.Equal((1f, 1f), (anim["walk"].speed, so.animComp.GetPlayAnimationSpeed()));   // forward

        // The body is attached, so this plays at once and leaves nothing buffered for the body
        // swap below.
        so.PlayLoopAnimation("atk", 0f);
        var anim2 = Body("test/aniBody2");
        so.SetModelUrl("test/aniBody2");   // a later body change replays nothing stale
        EngineLoop.RunFrames(2);
        // animName survives the body change, and walk is not replayed on the new body.
        Assert.Equal("atk", so.animName);
        Assert.False(anim2["walk"].enabled);

        var comp = so.animComp;
        so.PlayBackAnimation("walk", 0f);
        comp.SetPlayAnimationSpeed(2f);
        // The object is recycled with reverse play and speed 2 still set; the pool then hands the
        // same component to the next object.
        GI.soMgr.RecycleObj(so);
        var so2 = GI.soMgr.GetFreeObj<AniObject>();
        so2.Init();
        Assert.Same(comp, so2.animComp);
        Assert.Equal(1f, comp.GetPlayAnimationSpeed());   // no reverse or speed left from the last owner
        GI.soMgr.RecycleObj(so2);
    }

    [Fact]
    public void VertexAnimationObject_forwards_to_the_player_in_its_body()
    {
        TestEnv.Boot();
        var body = new GameObject("gpuBody");
        // The player sits on a child of the body; SetModelUrl finds it there and sets its
        // animObject to this object.
        var player = new GameObject("mesh").AddComponent<GPUAnimationCustomPlayer>();
        player.transform.SetParent(body.transform);
        player.clips = new[] { Clip("idle", 1f), Clip("atk", 0.5f) };
        var so = GI.soMgr.GetFreeObj<VertexObject>();
        so.needRecycleRes = true;
        GI.soMgr.RecycleSceneGo("test/gpuBody", body);
        so.SetModelUrl("test/gpuBody");
        Assert.Same(so, player.animObject);

        so.PlayOnceAnimation("atk");
        Assert.Equal("atk", so.animName);
        // 0.6 s outlasts the 0.5 s atk clip, so the player stops on its own.
        EngineLoop.RunSeconds(0.6f);
        Assert.False(player.isPlaying);
        so.PlayLoopAnimation("idle", 0.1f, true, 2f);
        EngineLoop.RunFrames(10);
        // Ten frames of 0.02 s at speed 2 advance idle by 0.4 s; the pause holds that time, and
        // ten more frames after ContinueAnimation reach 0.8.
        Assert.Equal(0.4f, player.time, 3);
        so.PauseAnimation();
        EngineLoop.RunFrames(10);
        Assert.Equal(0.4f, player.time, 3);
        so.ContinueAnimation();
        EngineLoop.RunFrames(10);
        Assert.Equal(0.8f, player.time, 3);
        // ExsitAnimation checks against the clip names given to the player.
        Assert.True(so.ExsitAnimation("atk"));
        Assert.False(so.ExsitAnimation("run"));
        GI.soMgr.RecycleObj(so);
    }

    [Fact]
    public void FightAnimator_picks_the_lower_run_by_the_stick_angle_to_the_node()
    {
        TestEnv.Boot();
        var go = new GameObject("fighter");
        var animator = go.AddComponent<Animator>();
        var fa = go.AddComponent<FightAnimator>();
        var node = new GameObject("node").transform;
        // The node's facing decides what counts as forward for the stick; the second argument is
        // null here.
        fa.SetRoleInfo(node, null);
        EngineLoop.RunFrames(1);
        // Stick input is read relative to the node: up gives run, right run_right, down run_back,
        // left run_left, a 45° diagonal still gives run, and no input gives idle on layer 1.
        foreach (var (x, y, want) in new[] { (0f, 1f, "run"), (1f, 0f, "run_right"), (0f, -1f, "run_back"), (-1f, 0f, "run_left"), (1f, 1f, "run"), (0f, 0f, "idle") })
        {
            node.localEulerAngles = new Vector3(0, 0, 0);
            fa.Move(x, y);
            Assert.True(animator.GetCurrentAnimatorStateInfo(1).IsName(want), want);
        }
        node.localEulerAngles = new Vector3(0, 180, 0);
        fa.Move(0, 1);   // forward is behind a node facing back
        Assert.True(animator.GetCurrentAnimatorStateInfo(1).IsName("run_back"));
        // Layer 0 stays on idle while layer 1 plays the run.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("idle"));
        Object.Destroy(go); Object.Destroy(node.gameObject);
    }

    [Fact]
    public void BossPatrol_idles_5_to_9_seconds_then_attacks_for_the_clip_length()
    {
        TestEnv.Boot();
        var go = new GameObject("boss");
        var anim = go.AddComponent<Animation>();
        anim.AddClip(Clip("stand", 1f), "stand");
        anim["stand"].wrapMode = WrapMode.Loop;
        anim.AddClip(Clip("hit", 2.5f), "hit");
        var boss = go.AddComponent<BossPatrolComp>();
        boss.animNameIdle = "stand";
        boss.animNameAttack = "hit";
        EngineLoop.RunFrames(2);
        // Timing starts once stand is playing, after two frames.
        float start = Time.time;
        Assert.True(anim["stand"].enabled);
        EngineLoop.RunUntil(() => anim["hit"].enabled);
        float idle = Time.time - start, a1 = Time.time;
        // The idle wait is between 5 and 9 s, and the next check requires it to be within 0.1 s of
        // a whole number of seconds.
        Assert.InRange(idle, 4.9f, 9.1f);
        Assert.InRange(idle - Mathf.Round(idle), -0.1f, 0.1f);
        // The attack lasts the hit clip's 2.5 s: hit still plays at 2.45 s and stand is back by
        // 2.55 s.
        EngineLoop.RunSeconds(2.45f);
        Assert.True(anim["hit"].enabled);
        EngineLoop.RunSeconds(0.1f);
        Assert.True(anim["stand"].enabled && !anim["hit"].enabled);
        EngineLoop.RunUntil(() => anim["hit"].enabled);
        // From the first attack start to the second is the 2.5 s attack plus an idle as long as
        // the first one.
        Assert.InRange(Time.time - a1 - idle, 2.45f, 2.6f);
        Object.Destroy(go);
    }

    [Fact]
    public void LookAt_looks_two_units_toward_the_head_one_unit_up()
    {
        TestEnv.Boot();
        var go = new GameObject("looker");
        go.transform.position = new Vector3(1, 2, 1);
        var look = go.AddComponent<LookAt>();
        var head = new GameObject("head").transform;
        head.position = new Vector3(4, 7, 5);
        look.SetHead(head);
        EngineLoop.RunFrames(2);
        var animator = go.GetComponent<Animator>();
        Assert.Equal(1f, animator.lookAtWeight);
        // The eye is one unit above the looker, at (1,3,1); the flat direction to the head is
        // (3,0,4), length 5, unit (0.6,0,0.8), and two units of it added gives (2.2,3,2.6).
        Assert.True((animator.lookAtPosition - new Vector3(2.2f, 3f, 2.6f)).magnitude < 1e-4f);
        Object.Destroy(go); Object.Destroy(head.gameObject);
    }
}
