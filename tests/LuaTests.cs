/*
 * Tests the Lua side of the game after boot: scripts reach the C# wraps for WalkComponent, the
 * event manager and the ad manager through globals set up by LuaInit, ad callbacks from another
 * thread arrive in Lua through Loom, and LuaLooper calls the global Update each frame. They also
 * check the AB-test script folder and that bad wrap calls become Lua errors naming the member
 * while the game keeps running.
 */
using System.IO;
using Game.Comp;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>Issue 4: the game's Lua boot and the six wraps, through GI.luaMgr as GameStart leaves it.</summary>
public class LuaTests
{
    [Fact]
    public void BootRunsLuaInitAndScriptsDriveTheGameThroughTheWraps()
    {
        TestEnv.Boot();
        var mgr = GI.luaMgr;
        mgr.lua.DoString(@"
            function Job()
                adEvents = {}
                local w = Game.Comp.WalkComponent.New()
                local before = w.speed
                w.speed = 2.5
                local heard
                evtMgr:On(9900, function(v, p) heard = v .. p end, '!')
                evtMgr:Event(9900, 'fired')
                evtMgr:OnFetch(9901, function(v) return v * 2 end)
                adMgr:LoadVideo('rv-lua')
                return package.loaded['lua1/LuaInit'] ~= nil, before, w.speed, heard, evtMgr:Fetch(9901, 21), w
            end
            function AdState() return adMgr:HasReady(), adEvents.OnRewardVideoPlaySuccess end
            function Update() frames = (frames or 0) + 1 end");
        // Lua numbers come back as double and the fetched integer as long, so the first five
        // results are true, 0.0, 2.5, "fired!" and 42L; the sixth is the WalkComponent itself.
        object[] r = mgr.CallFunction("Job");
        Assert.Equal(new object[] { true, 0.0, 2.5, "fired!", 42L }, r[..5]);
        Assert.Equal(2.5f, ((WalkComponent)r[5]).speed);

        // The ad SDK answers from another thread; Loom brings it back and the Lua listeners of LuaInit hear it.
        EngineLoop.RunUntil(() => (bool)mgr.CallFunction("AdState")[0]);
        mgr.lua.DoString("adMgr:ShowVideo('scene1')");
        EngineLoop.RunUntil(() => mgr.CallFunction("AdState")[1] != null);
        Assert.Equal("rv-lua", ((AnyThinkAds.Api.ATCallbackInfo)mgr.CallFunction("AdState")[1]).adunit_id);
        // After the ad has been shown, HasReady is false again.
        Assert.False((bool)mgr.CallFunction("AdState")[0]);

        // LuaLooper calls the global Update each frame; a missing function gives null.
        mgr.lua.DoString("frames = 0");
        EngineLoop.RunFrames(3);
        // Three frames give three Update calls after the counter is reset.
        Assert.Equal(new object[] { 3L }, Run(mgr, "return frames"));
        mgr.lua.DoString("Update = nil");
        Assert.Null(mgr.CallFunction("NoSuchFunction"));
    }

    [Fact]
    public void AbTestVariantIsReadFromItsOwnFolder()
    {
        TestEnv.Boot();
        string data = GI.resMgr.loadCtrl.dataPath;
        Directory.CreateDirectory(data + "lua/lua1_b");
        File.WriteAllText(data + "lua/lua1/AbProbe.lua", "return 'a'");
        File.WriteAllText(data + "lua/lua1_b/AbProbe.lua", "return 'b'");
        try
        {
            GameConst.SetGameVals("abtest=true");
            // With abtest on, a stored index of 1 makes require read from lua/lua1_b instead of
            // lua/lua1.
            GI.util.SetInt32("lua_abtest_index", 1);
            GI.luaMgr.Init();
            Assert.Equal(new object[] { "b" }, Run(GI.luaMgr, "return (require 'lua1/AbProbe')"));
        }
        finally
        {
            GameConst.SetGameVals("abtest=false");
            GI.luaMgr.Init();
        }
        // Init with abtest off leaves abTestIndex at 0 even though the stored lua_abtest_index is
        // still 1.
        Assert.Equal(0, GI.luaMgr.abTestIndex);
    }

    [Fact]
    public void WrongCallsAreLuaErrorsNamingTheMethodAndTheGameGoesOn()
    {
        TestEnv.Boot();
        var mgr = GI.luaMgr;
        // Each pcall gives false and the error text; the messages name the wrapped class and
        // member and, for type errors, the argument.
        object[] r = Run(mgr, @"
            local w = Game.Comp.WalkComponent.New()
            local _, e1 = pcall(Game.Comp.WalkComponent.New, 1)
            local _, e2 = pcall(w.AddMovePt, w, 'abc', 1)
            local _, e3 = pcall(w.MoveDirectlyTo, w, { x = 1, y = 0, z = 0 }, 2)
            local _, e4 = pcall(function() w.isRun = 1 end)
            return e1, e2, e3, e4");
        Assert.Contains("Game.Comp.WalkComponent.New", (string)r[0]);
        Assert.Contains("Game.Comp.WalkComponent.AddMovePt: bad argument #2 (number expected, got string)", (string)r[1]);
        Assert.Contains("Game.Comp.WalkComponent.MoveDirectlyTo: Object reference", (string)r[2]);
        Assert.Contains("Game.Comp.WalkComponent.isRun: bad argument #2 (boolean expected", (string)r[3]);

        // An error outside pcall reaches C# as a LuaException, and afterwards frames still advance
        // and the Lua state still evaluates.
        var e = Assert.Throws<LuaException>(() => Run(mgr, "evtMgr:Event()"));
        Assert.Contains("UnityBase.Event.EvtMgr.Event", e.Message);
        int frame = Time.frameCount;
        EngineLoop.RunFrames(2);
        Assert.Equal(frame + 2, Time.frameCount);
        Assert.Equal(new object[] { 7L }, Run(mgr, "return 3 + 4"));
    }

    /// <summary>
    /// Wraps body in a global TestChunk function, replacing the previous one, and returns its
    /// results through CallFunction.
    /// </summary>
    static object[] Run(Game.Lua.LuaMgr mgr, string body)
    {
        mgr.lua.DoString("function TestChunk() " + body + " end");
        return mgr.CallFunction("TestChunk");
    }
}
