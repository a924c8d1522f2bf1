using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
    [Fact]
    public void StartExtractsOnceThenSkips_AndStopsWithoutGameVals()
    {
        var root = TestEnv.MakeApp($"http://127.0.0.1:{TestEnv.FreePort()}/");
        var first = TestEnv.RunHost(root);
        Assert.Contains("开始解包文件", first);
        Assert.Contains("更新失败", first);
        Assert.True(File.Exists(Path.Combine(root, "1.clientData", "files.txt")));
        Assert.True(File.Exists(Path.Combine(root, "1.clientData", "lua", "lua1", "LuaInit.lua")));

        var second = TestEnv.RunHost(root);
        Assert.DoesNotContain("开始解包文件", second);
        Assert.Contains("更新失败", second);

        File.Delete(Path.Combine(root, "app", "Assets", "StreamingAssets", "GameVals.txt"));
        var third = TestEnv.RunHost(root, 20);
        Assert.Contains("Invalid path in RawDataProvider", third);
        Assert.DoesNotContain("更新失败", third);
    }

    [Fact]
    public void StartFeedsPanelAndJoinsEveryManager()
    {
        TestEnv.Boot();
        Assert.Equal("100", GameObject.Find("lblPrg").GetComponent<Text>().text);
        Assert.Equal(1f, GameObject.Find("imgPrg").GetComponent<Image>().fillAmount, 3);
        Assert.NotNull(GI.timerMgr); Assert.NotNull(GI.evtMgr); Assert.NotNull(GI.resMgr); Assert.NotNull(GI.util);
        Assert.NotNull(GI.soMgr); Assert.NotNull(GI.sceneMgr); Assert.NotNull(GI.netMgr); Assert.NotNull(GI.soundMgr);
        Assert.NotNull(GI.luaMgr); Assert.NotNull(GI.adMgr); Assert.NotNull(GI.platformMgr); Assert.NotNull(GI.notificationMgr);
        int ticks = 0;
        var key = GI.timerMgr.DoFrameLoop(1, (o, t) => ticks++);
        EngineLoop.RunFrames(3);
        GI.timerMgr.ClearTimer(key);
        Assert.Equal(3, ticks);
    }
}
