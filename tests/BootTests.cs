/*
 * Runs the packaged host three times on one app root to check boot across runs: the first start
 * extracts data into 1.clientData and, with nothing serving the update URL on a free port, logs an
 * update failure yet still starts Lua and reaches full progress. The second start skips
 * extraction. Deleting GameVals.txt makes boot stop before the update step.
 */
using System.IO;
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
        Assert.Contains("[lua] LuaInit done", first);   // GameStart made and joined GI's managers, then booted Lua
        Assert.Contains("[host] progress 100", first);
        Assert.True(File.Exists(Path.Combine(root, "1.clientData", "files.txt")));
        Assert.True(File.Exists(Path.Combine(root, "1.clientData", "lua", "lua1", "LuaInit.lua")));

        var second = TestEnv.RunHost(root);
        Assert.DoesNotContain("开始解包文件", second);
        Assert.Contains("[lua] LuaInit done", second);

        File.Delete(Path.Combine(root, "app", "Assets", "StreamingAssets", "GameVals.txt"));
        var third = TestEnv.RunHost(root, 20);
        Assert.Contains("Invalid path in RawDataProvider", third);
        Assert.DoesNotContain("更新失败", third);
    }
}
