/*
 * Tests for the UnityBase framework as GameStart wires it into GI: event dispatch order and
 * re-entrancy, fetch providers, player-loop timers, object pools, entity retain counts, LZMA
 * packing, binary string reading, MD5 helpers, singletons, Loom's main-thread queue, GameVals
 * parsing, resource configs, and bundle loading with dependencies and reference counts. Most tests
 * call TestEnv.Boot first and then drive time with EngineLoop at 0.02 s a frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Game.Res;
using UnityBase;
using UnityBase.ECS;
using UnityBase.Event;
using UnityBase.ObjPool;
using UnityBase.Res;
using UnityBase.Util;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    // The framework as the program joins it: GameStart's GI.InstMgrs/GI.Init fill UB and GI.
    static void Up() => TestEnv.Boot();

    [Fact]
    public void EventsRunByPriorityWithOnceAndOffDuringDispatch()
    {
        Up();
        var log = new List<string>();
        EvtCallback a = (v, p) => log.Add("a" + v + p), c = (v, p) => log.Add("c");
        // b removes c during the dispatch, so c, which has the same priority as a, never gets its
        // turn.
        EvtCallback b = (v, p) => { log.Add("b"); GI.evtMgr.Off(90001, c); };
        GI.evtMgr.On(90001, a, "!", 5);
        GI.evtMgr.On(90001, b, null, 0);
        GI.evtMgr.On(90001, c, null, 5);
        GI.evtMgr.Once(90001, (v, p) => log.Add("once"), null, 1);
        GI.evtMgr.On(90001, a, "?", -10);   // already there: keeps its slot, takes the new param
        GI.evtMgr.Event(90001, 1);
        GI.evtMgr.Event(90001, 2);
        // Lower priority values run first: b at 0, the once listener at 1, then a at 5 with its
        // new '?' param; c is gone before its turn, and the once listener does not run in the
        // second event.
        Assert.Equal(new[] { "b", "once", "a1?", "b", "a2?" }, log);

        // A listener put back in the pool is handed out again live: the next dispatch's cleanup must keep it.
        GI.evtMgr.Off(90001, a);
        GI.evtMgr.Off(90001, b);
        log.Clear();
        EvtData reused = GI.evtMgr.On(90002, c);
        // The EvtData handed back can be a pooled one that an earlier Off cleared; once it is live
        // again, isClear must be false.
        Assert.False(reused.isClear);
        GI.evtMgr.Once(90002, (v, p) => log.Add("once"));
        GI.evtMgr.Event(90002);
        GI.evtMgr.Event(90002);
        Assert.Equal(new[] { "c", "once", "c" }, log);
        GI.evtMgr.Off(90002, c);

        // A listener adding a lower-priority one runs once; a once-listener dispatching again leaves the outer dispatch whole.
        log.Clear();
        EvtCallback low = (v, p) => log.Add("low");
        GI.evtMgr.On(90004, (v, p) => { log.Add("add"); GI.evtMgr.On(90004, low); }, null, 5);
        GI.evtMgr.On(90004, c, null, 9);
        GI.evtMgr.Event(90004);
        GI.evtMgr.Event(90004);
        GI.evtMgr.On(90005, c);
        GI.evtMgr.Once(90005, (v, p) => { log.Add("once"); GI.evtMgr.Event(90005); }, null, 1);
        GI.evtMgr.On(90005, low, null, 2);
        GI.evtMgr.Event(90005);
        // Trace: the first 90004 dispatch logs add and c, because low has the default priority,
        // which sorts ahead of 5, and joins only from the next dispatch (low, add, c). In 90005, c
        // runs, the once listener runs and dispatches again (c, low), and then the outer dispatch
        // goes on to low.
        Assert.Equal(new[] { "add", "c", "low", "add", "c", "c", "once", "c", "low", "low" }, log);
    }

    [Fact]
    public void FetchReturnsTheProvidersValue()
    {
        Up();
        GI.evtMgr.OnFetch(90003, (v, p) => (int)v + (int)p, 1);
        // The provider gets the fetch argument as v and the registered 1 as p: 41 + 1 = 42.
        Assert.Equal(42, GI.evtMgr.Fetch(90003, 41));
        GI.evtMgr.OnFetch(90003, (v, p) => "again", null);   // a repeat replaces the provider
        Assert.Equal("again", GI.evtMgr.Fetch(90003));
        GI.evtMgr.OffFetch(90003);
        // Once the provider is removed, Fetch gives null.
        Assert.Null(GI.evtMgr.Fetch(90003, 1));
    }

    [Fact]
    public void TimersRunOnThePlayerLoop()
    {
        Up();
        var t = GI.timerMgr;
        int once = 0, loop = 0, frames = 0;
        t.DoOnce(0.1f, (a, dt) => once++);
        object key = t.DoLoop(0.03f, (a, dt) => loop++, null, 0, false);
        t.DoFrameLoop(2, (a, dt) => frames++);
        object frameKey = t.DoFrameLoop(2, (a, dt) => frames += 100, null, 0, false);
        t.ClearUpdateTimer(frameKey);
        EngineLoop.RunFrames(10);                        // 0.2 s
        // In 0.2 s the 0.1 s one-shot fires once, the 0.03 s loop (not run at start) fires 6
        // times, the every-2-frames loop fires 5 times, and the cleared frame loop adds nothing.
        Assert.Equal((1, 6, 5), (once, loop, frames));
        t.ParseUpdateTimer(key, true);
        EngineLoop.RunFrames(10);
        Assert.Equal(6, loop);
        t.ParseUpdateTimer(key, false);                  // paused time is not counted: next at +0.01 s
        EngineLoop.RunFrames(3);
        // The sixth fire was due at 0.18 s, so the next is 0.01 s after resuming; three frames
        // (0.06 s) reach +0.01 and +0.04, which gives 8.
        Assert.Equal(8, loop);
        t.ClearUpdateTimer(key);
        EngineLoop.RunFrames(10);
        Assert.Equal((1, 8), (once, loop));

        // Covering a method again with a new delegate and priority keeps one timer, which a clear takes out whole (the
        // later timers run on); a 0 interval loop runs once a frame; DoFrameNext from a timer callback waits a frame.
        int ticks = 0, zero = 0, next = 0;
        void Tick(object a, float dt) => ticks++;
        void Zero(object a, float dt) { if (++zero == 10) t.ClearUpdateTimerFunc(Zero); }
        t.DoFrameLoop(1, Tick);
        t.DoFrameLoop(1, Tick, null, 0, true, false, 5);
        t.DoLoop(0, Zero, null, 0, true, false, 9);
        t.DoFrameOnce(1, (a, dt) => t.DoFrameNext((b, d) => next++));
        EngineLoop.RunFrames(1);
        // After one frame the two Tick registrations have ticked once in total, Zero has run once,
        // and DoFrameNext queued from the frame-1 callback has not run yet.
        Assert.Equal((1, 1, 0), (ticks, zero, next));
        t.ClearUpdateTimerFunc(Tick);
        EngineLoop.RunFrames(2);
        t.ClearUpdateTimerFunc(Zero);
        EngineLoop.RunFrames(2);
        // Tick stays at 1 after its clear; Zero ran once per frame to 3 before its clear; the
        // deferred callback ran on the next frame.
        Assert.Equal((1, 3, 1), (ticks, zero, next));
    }

    /// <summary>
    /// Counts pool hooks: uses goes up on each hand-out, resets on each recycle the pool accepts.
    /// </summary>
    class Counted : RecyclableObj
    {
        public int uses, resets;
        public override void OnRecycleUse() => uses++;
        public override void ResetData() => resets++;
    }

    [Fact]
    public void PoolHandsOutRecycledObjectsOnce()
    {
        Up();
        var first = GI.objPool.GetObj<Counted>();
        first.Dispose();
        first.Dispose();                                 // a second recycle is ignored
        var again = GI.objPool.GetObj<Counted>();
        var fresh = (Counted)GI.objPool.GetObj(typeof(Counted));
        Assert.Same(first, again);
        Assert.NotSame(first, fresh);
        // again was handed out twice (uses 2) but recycled only once, because the second Dispose
        // was ignored (resets 1).
        Assert.Equal((2, 1), (again.uses, again.resets));
        var con = new ObjCon<List<int>>();
        var list = con.GetObj();
        con.RecycleObj(list);
        // The recycled list comes back first; after that the empty container makes a new one.
        Assert.Same(list, con.GetObj());
        Assert.NotNull(con.GetObj());
    }

    class Entity : IEntity { public override string ToString() => "E1"; }

    [Fact]
    public void RetainAndReleaseRejectRepeatsAndStrangers()
    {
        var rc = new SafeAERC(new Entity());
        rc.Retain("x");
        rc.Retain("y");
        var e = Assert.Throws<EntityIsAlreadyRetainedByOwnerException>(() => rc.Retain("x"));
        Assert.Contains("'x' cannot retain E1!", e.Message);
        rc.Release("x");
        Assert.Throws<EntityIsNotRetainedByOwnerException>(() => rc.Release("x"));
        // A repeated retain by one owner and a release by a non-owner both throw without changing
        // the count: two retains minus one release leaves 1.
        Assert.Equal(1, rc.retainCount);
    }

    [Fact]
    public void LzmaRoundTrip()
    {
        var data = Encoding.UTF8.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("资源 resource ", 500)));
        var packed = new Compresser().CompressBytes(data);
        Assert.Equal(0x5D, packed[0]);                   // lc=3 lp=0 pb=2, then the dictionary size
        // After one properties byte and four dictionary-size bytes, offset 5 holds the
        // uncompressed length as an Int64.
        Assert.Equal(data.Length, BitConverter.ToInt64(packed, 5));
        Assert.True(packed.Length < data.Length / 10);
        Assert.Equal(data, new Compresser().Decompress(packed));
        // Empty input round-trips to an empty array.
        Assert.Empty(new Compresser().Decompress(new Compresser().CompressBytes(new byte[0])));
    }

    [Fact]
    public void BReaderReadsLengthPrefixedUtf8()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        var s1 = Encoding.UTF8.GetBytes("名字");
        w.Write((byte)s1.Length); w.Write(s1);
        var s2 = Encoding.UTF8.GetBytes(new string('x', 300));
        w.Write((short)s2.Length); w.Write(s2);
        w.Write((byte)0);
        ms.Position = 0;
        // The strings are UTF-8 even though ASCII is passed as the encoding; ReadStr takes a
        // one-byte length, ReadStr16 a two-byte one, and a zero length reads as an empty string.
        var r = new BReader(ms, Encoding.ASCII);
        Assert.Equal("名字", r.ReadStr());
        Assert.Equal(new string('x', 300), r.ReadStr16());
        Assert.Equal("", r.ReadStr());
    }

    [Fact]
    public void Md5OfTextAndFile()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.md5ByStr("abc"));
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "资源");
        Assert.Equal(MD5Helper.md5ByStr("资源"), MD5Helper.md5ByFile(path));
        File.Delete(path);
        // A missing file is reported as a plain Exception whose message starts with md5file()
        // fail.
        Assert.StartsWith("md5file() fail", Assert.Throws<Exception>(() => MD5Helper.md5ByFile(path)).Message);
    }

    class CountedSingleton : MonoSingleton<CountedSingleton> { public int inits; public override void Init() => inits++; }

    /// <summary>
    /// The first access to instance creates the singleton and runs Init once.
    /// </summary>
    [Fact]
    public void SingletonMadeOnFirstUseInitialisesOnce() => Assert.Equal(1, CountedSingleton.instance.inits);

    [Fact]
    public void LoomRunsWorkerResultsOnTheMainThread()
    {
        Loom.Initialize();
        if (Loom.Current == null) new GameObject("Loom").AddComponent<Loom>();
        int main = Environment.CurrentManagedThreadId, worker = 0, ranOn = 0, late = 0, frame = 0;
        var done = new ManualResetEventSlim();
        Loom.Current.RunAsync(() =>
        {
            worker = Environment.CurrentManagedThreadId;
            Loom.Current.QueueOnMainThread(() => ranOn = Environment.CurrentManagedThreadId);
            done.Set();
        });
        Assert.True(done.Wait(5000));
        // Work queued from the worker waits for the main loop, so nothing has run before a frame.
        Assert.Equal(0, ranOn);
        Loom.Current.QueueOnMainThread(() => late++, 0.1f);
        Loom.Current.QueueOnMainThreadWaitFrame(() => frame++, 3);
        EngineLoop.RunFrames(1);
        // After one frame the worker's callback has run on the main thread, while the 0.1 s
        // delayed call and the 3-frame wait are still pending.
        Assert.Equal((main, 0, 0), (ranOn, late, frame));
        Assert.NotEqual(main, worker);
        EngineLoop.RunFrames(6);
        // By seven frames (0.14 s) both the delayed call and the frame-wait call have run exactly
        // once.
        Assert.Equal((1, 1), (late, frame));
    }

    [Fact]
    public void GameValsParseKeyValueLines()
    {
        string[] keys = { "android_cdn_root", "part_url", "abtest", "gm" };
        // Current values are saved so the finally block can write them back.
        var old = Array.ConvertAll(keys, GameConst.GetGameVals);
        var errors = new List<string>();
        Application.LogCallback onLog = (m, st, t) => { if (t == LogType.Error) errors.Add(m); };
        Application.logMessageReceived += onLog;
        try
        {
            // The input mixes CRLF and LF endings, a value that contains '=', a line with no '=',
            // an empty line and a key given twice.
            GameConst.SetGameVals("android_cdn_root=http://localhost:8000/\r\npart_url=part/\nfw_x=b=c\nnot a pair\n\nabtest=true\ngm=True\nfw_y=1\nfw_y=2");
            // partresourcesUrl is android_cdn_root followed by part_url.
            Assert.Equal("http://localhost:8000/part/", GameConst.partresourcesUrl);
            // Only the first '=' splits, the last of duplicate keys wins, and an unknown key gives
            // null.
            Assert.Equal(("b=c", "2", null), (GameConst.GetGameVals("fw_x"), GameConst.GetGameVals("fw_y"), GameConst.GetGameVals("fw_none")));
            Assert.True(GameConst.OpenABTest);
            Assert.False(GameConst.OpenGM);
            Assert.Contains(errors, m => m.Contains("unvalid line: not a pair"));
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            var sb = new StringBuilder();
            for (int i = 0; i < keys.Length; i++) sb.Append(keys[i]).Append('=').Append(old[i]).Append('\n');
            GameConst.SetGameVals(sb.ToString());
        }
    }

    [Fact]
    public void ResourceConfigsTakeUrlAndExtensionAndLoadTheSyncOnes()
    {
        Up();
        var ctrl = new ResCfgCtrl();
        string id = "fw/icon";
        // id is passed by ref; for icon.b.png only the text after the last dot, png, becomes the
        // extension.
        ctrl.SetResCfg(ref id, "ui/fw/icon.b.png", true);
        Assert.Equal(("ui/fw/icon.b.png", "png"), (ctrl.GetResCfg(id).url, ctrl.GetResCfg(id).ext));
        Assert.Equal("png", ctrl.GetResCfg("http://localhost/a.jpg").ext);
        // A config made from a bare id keeps the id as its url and has no extension.
        Assert.Equal(("fw/plain", null), (ctrl.GetResCfg("fw/plain").url, ctrl.GetResCfg("fw/plain").ext));
        string id2 = "fw/other.txt";
        ctrl.SetResCfg(ref id2, null, true);
        // With a null url the extension comes from the id.
        Assert.Equal("txt", ctrl.GetResCfg(id2).ext);

        var progress = new List<(int, int)>();
        bool ended = false;
        ctrl.InitSyncCfgs(() => ended = true, (done, total) => progress.Add((done, total)));
        // InitSyncCfgs returns before its callbacks run.
        Assert.False(ended);                             // missing ones load on a later frame
        EngineLoop.RunFrames(2);
        Assert.True(ended);
        // Two configs report progress as (done, total) after each one, and the end callback runs
        // after the last.
        Assert.Equal(new[] { (1, 2), (2, 2) }, progress);
    }

    [Fact]
    public void BundlesLoadWithTheirDependsAndUnloadAtZeroReferences()
    {
        Up();
        // A unique temp folder keeps runs from sharing files.
        var dir = Path.Combine(Path.GetTempPath(), "fw-res-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "ui"));
        // Each bundle here is a zip archive whose entry names are the asset paths inside it.
        void Bundle(string name, params (string file, string text)[] files)
        {
            using var zip = ZipFile.Open(Path.Combine(dir, name), ZipArchiveMode.Create);
            foreach (var f in files) using (var w = new StreamWriter(zip.CreateEntry(f.file).Open())) w.Write(f.text);
        }
        Bundle("ui/panel", ("assets/ui/Panel.prefab", "Panel\n  lblTitle: RectTransform\n"), ("assets/ui/names.txt", "x"));
        Bundle("ui/common", ("assets/ui/Common.txt", "common"));
        // The depends file holds bundle:dependency lines, and the contains file maps an asset path
        // to its bundle.
        File.WriteAllText(Path.Combine(dir, GameConst.PrefabDependsFileName), "ui/panel:ui/common\n");
        File.WriteAllText(Path.Combine(dir, GameConst.AbContainsAssets), "UI/Texture/Names.txt:ui/panel\n");
        var (platform, persistent, resMgr) = (Application.platform, Application.persistentDataPath, UB.resMgr);
        try
        {
            Application.platform = RuntimePlatform.Android;   // the data folder is then persistentDataPath
            Application.persistentDataPath = dir;
            var res = new GResMgr();
            UB.resMgr = res;
            res.Init();
            var panel = res.Load<AbData>("ui/panel");
            var common = (AbData)res.GetResData("ui/common");
            // Loading panel also loads common, its listed dependency, so both are ready at once.
            Assert.True(panel.isReady && common.isReady);
            Assert.Equal("common", common.GetSubObj<TextAsset>().text);
            var prefab = panel.GetSubObj<GameObject>("Panel");
            Assert.Null(GameObject.Find("lblTitle"));       // a prefab is not in the scene
            var go = UnityEngine.Object.Instantiate(prefab);
            Assert.NotNull(go.transform.Find("lblTitle").GetComponent<RectTransform>());
            Assert.Equal(new[] { "ui/common" }, res.GetDepends(panel));
            // Asset lookup ignores case, and the asset name is the file name without its folder or
            // extension.
            Assert.Equal(("ui/panel", "Names"), (res.GetAbAssetNode("ui/texture/names.txt").bundleUrl, res.GetAbAssetNode("UI/Texture/Names.txt").assetName));
            Assert.Null(res.GetAbAssetNode("ui/none.png"));
            Assert.True(res.loadCtrl.IsDataFileExist("ui") && !res.loadCtrl.IsDataFileExist("lua/lua1_b"));

            panel.AddResRefer();
            panel.AddResRefer();
            panel.RemoveResRefer();
            Assert.True(panel.isReady);
            panel.RemoveResRefer();
            // Two AddResRefer calls need two RemoveResRefer calls; at zero references the bundle
            // unloads and returns to ResState.None.
            Assert.Equal(ResState.None, panel.state);
            Assert.True(prefab == null && go != null);      // unloading destroys the assets, not the copies

            ResData failed = null;
            // Loading a bundle that does not exist reaches the callback a frame later with
            // ResState.Failed.
            res.Load<AbData>("ui/none", r => failed = r, true);
            EngineLoop.RunFrames(1);
            Assert.Equal(ResState.Failed, failed.state);
            UnityEngine.Object.Destroy(go);
        }
        finally
        {
            (Application.platform, Application.persistentDataPath, UB.resMgr) = (platform, persistent, resMgr);
            Directory.Delete(dir, true);
        }
    }
}
