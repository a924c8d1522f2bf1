/*
 * Runs the host's boot network flow end to end against a local CdnServer. Each test puts files on
 * the server in the layout the client reads, builds an app pointing at the server with
 * TestEnv.MakeApp, and runs it with TestEnv.RunHost, whose returned log is searched for progress,
 * failure text and lines printed by lua. The server's request log shows what was fetched, and the
 * app's data and persist folders are checked after each run. A test runs the host several times on
 * one app root, so later runs see the files and prefs left by earlier ones.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Xunit;

/// <summary>The boot's network jobs, each run through the example against a CdnServer on a free 127.0.0.1 port:
/// hot update, part package, the Android APK version check.</summary>
public class NetTests
{
    /// <summary>
    /// Builds one list line: path, lowercase hex MD5 of the bytes and byte count, separated by bars
    /// and ended by a newline.
    /// </summary>
    static string Line(string name, byte[] b) => $"{name}|{Convert.ToHexString(MD5.HashData(b)).ToLowerInvariant()}|{b.Length}\n";
    /// <summary>
    /// The shipped LuaInit.lua; tests append lines to it so the log shows which copy actually ran.
    /// </summary>
    static string Shipped => File.ReadAllText(Path.Combine(TestEnv.SrcDir, "StreamingAssets", "lua", "lua1", "LuaInit.lua"));

    static byte[] Zip(Action<ZipArchive> fill)
    {
        var ms = new MemoryStream();
        // leaveOpen keeps the MemoryStream usable after the archive is disposed, and disposing
        // first writes the zip's central directory, so ToArray returns a complete archive.
        using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true)) fill(z);
        return ms.ToArray();
    }
    static void Add(ZipArchive z, string name, byte[] b) { using var s = z.CreateEntry(name).Open(); s.Write(b); }

    /// <summary>The server's update_all/ gets these files and a files.txt (path|md5|size) listing them.</summary>
    static void Update(CdnServer cdn, params (string path, string text)[] files)
    {
        string list = "";
        foreach (var (p, t) in files) { var b = Encoding.UTF8.GetBytes(t); cdn.Put("update_all/" + p, b); list += Line(p, b); }
        cdn.Put("update_all/files.txt", list);
    }

    [Fact]
    public void HotUpdate_FetchesChangedAndNew_ThenNoUpdate_ThenServerDown_AlwaysStarts()
    {
        using var cdn = new CdnServer();
        // LuaInit.lua changes and Extra.lua is new. The first run must write both and copy the
        // server's files.txt as the local one.
        Update(cdn, ("lua/lua1/LuaInit.lua", Shipped + "\nprint('[lua] updated')\n"), ("lua/lua1/Extra.lua", "return 42\n"));
        var root = TestEnv.MakeApp(cdn.Url);
        var data = Path.Combine(root, "1.clientData");
        var run = TestEnv.RunHost(root, 150);
        Assert.Contains("[host] progress 100", run);
        Assert.Contains("[lua] updated", run);
        Assert.Equal("return 42\n", File.ReadAllText(Path.Combine(data, "lua/lua1/Extra.lua")));
        Assert.Equal(File.ReadAllText(Path.Combine(cdn.Dir, "update_all/files.txt")), File.ReadAllText(Path.Combine(data, "files.txt")));

        // On a second run with nothing changed, the no-update text must appear, the updated script
        // must still run from data, and no lua file may be requested.
        cdn.Log.Clear();
        run = TestEnv.RunHost(root, 150);
        Assert.Contains("不需要更新", run);
        Assert.Contains("[lua] updated", run);
        Assert.DoesNotContain(cdn.Log, p => p.StartsWith("/update_all/lua/"));

        // a changed entry with no size column is fetched; a listed file missing on the server fails the update, and the game starts
        cdn.Put("update_all/lua/lua1/Extra.lua", "return 43\n");
        // Keeps LuaInit's unchanged line, gives Extra.lua a line holding only "changed" with no
        // size, and lists Gone.lua without ever putting it on the server.
        var luaInit = File.ReadAllLines(Path.Combine(cdn.Dir, "update_all/files.txt"))[0];
        cdn.Put("update_all/files.txt", luaInit + "\nlua/lua1/Extra.lua|changed\n" + Line("lua/lua1/Gone.lua", new byte[1]));
        run = TestEnv.RunHost(root, 150);
        Assert.Equal("return 43\n", File.ReadAllText(Path.Combine(data, "lua/lua1/Extra.lua")));
        Assert.Contains("[host] progress 100 更新失败", run);
        Assert.Contains("[lua] updated", run);

        // With the server down the update fails outright, yet the game must still start from the
        // files already in data.
        cdn.Dispose();
        run = TestEnv.RunHost(root, 150);
        Assert.Contains("[host] progress 100 更新失败", run);
        Assert.Contains("[lua] updated", run);
    }

    [Fact]
    public void PartPackage_ResumesCutDownload_MovesFilesIntoData_RaisesEvents()
    {
        // CutOnce breaks the first transfer of the zip. The "from" entry in the log shows the
        // retry resumed at half the zip's length instead of starting over.
        using var cdn = new CdnServer { CutOnce = "/part/partresources.zip" };
        Update(cdn, ("lua/lua1/LuaInit.lua", Shipped + $"\nevtMgr:On({EventDefine.PartPackageOK}, function() print('[lua] OK') end)"
            + $"\nevtMgr:On({EventDefine.PartPackageMoveEnd}, function() print('[lua] MoveEnd') end)\n"));
        // 300000 seeded random bytes keep the zip large and hard to compress, so the cut falls
        // inside the data.
        var big = new byte[300000];
        new Random(1).NextBytes(big);
        var zip = Zip(z => { Add(z, "partresources/res/big.bin", big); Add(z, "partresources/lua/lua1/Part.lua", Encoding.UTF8.GetBytes("return 1")); });
        cdn.Put("part/partresources.zip", zip);
        // zipfiles.txt lists the package in the same path|md5|size format as files.txt.
        cdn.Put("part/zipfiles.txt", Line("partresources.zip", zip));
        var root = TestEnv.MakeApp(cdn.Url);
        var data = Path.Combine(root, "1.clientData");

        var run = TestEnv.RunHost(root, 300); // the retry comes 3 s after the cut
        Assert.Contains($"/part/partresources.zip from {zip.Length / 2}", cdn.Log);
        int ok = run.IndexOf("[lua] OK");
        // OK must be printed, and MoveEnd only after it.
        Assert.True(ok > 0 && run.IndexOf("[lua] MoveEnd") > ok, run);
        Assert.Equal(big, File.ReadAllBytes(Path.Combine(data, "res/big.bin")));
        Assert.True(File.Exists(Path.Combine(data, "lua/lua1/Part.lua")));
        // The entries under partresources/ must land directly in data, with neither the extracted
        // folder nor the zip left behind, and the PartPackage pref saved in persist.
        Assert.False(Directory.Exists(Path.Combine(data, "partresources")) || File.Exists(Path.Combine(data, "partresources.zip")));
        Assert.Contains("PartPackage=i%3A1", File.ReadAllLines(Path.Combine(root, "persist", "PlayerPrefs.txt")));
    }

    [Fact]
    public void Android_NewerVersionInstallsChannelApk_ElseExtractsFromApkAssets()
    {
        using var cdn = new CdnServer();
        var root = TestEnv.MakeApp(cdn.Url);
        string assets = Path.Combine(root, "app", "Assets"), apk = Path.Combine(root, "game.apk"), persist = Path.Combine(root, "persist");
        // Builds game.apk as a zip holding StreamingAssets under assets/ and Resources under
        // assets/bin/Data/Resources/; the runs pass it as --dataPath.
        File.WriteAllBytes(apk, Zip(z =>
        {
            foreach (var (dir, prefix) in new[] { ("StreamingAssets", "assets/"), ("Resources", "assets/bin/Data/Resources/") })
                foreach (var f in Directory.GetFiles(Path.Combine(assets, dir), "*", SearchOption.AllDirectories))
                    Add(z, prefix + Path.GetRelativePath(Path.Combine(assets, dir), f), File.ReadAllBytes(f));
        }));
        var newApk = new byte[100000];
        new Random(2).NextBytes(newApk);
        cdn.Put("apk/new.apk", newApk);
        // Version.txt holds the version on its first line and then channel=url lines; the download
        // expected here is the main channel's url.
        var channels = $"\nother={cdn.Url}apk/other.apk\nmain={cdn.Url}apk/new.apk\n";

        // 1.0.1 counts as newer: the APK is saved into persist and installed through
        // currentActivity, and the lua boot never runs.
        cdn.Put("apk/Version.txt", "1.0.1" + channels);
        var run = TestEnv.RunHost(root, 250, "--platform", "Android", "--dataPath", apk);
        Assert.Contains($"currentActivity.Call InstallAPK({persist}/new.apk)", run);
        Assert.Equal(newApk, File.ReadAllBytes(Path.Combine(persist, "new.apk")));
        Assert.DoesNotContain("LuaInit done", run);

        cdn.Log.Clear();   // the next start installs the APK it downloaded, kept by the PlayerPrefs saved at quit
        run = TestEnv.RunHost(root, 150, "--platform", "Android", "--dataPath", apk);
        Assert.Contains($"currentActivity.Call InstallAPK({persist}/new.apk)", run);
        Assert.DoesNotContain(cdn.Log, p => p.StartsWith("/apk/new.apk"));

        // 1.0.0 is not newer, so nothing is installed. The app unpacks StreamingAssets from the
        // APK into persist, lua files and files.txt included, and leaves the Resources entries
        // under bin behind.
        cdn.Put("apk/Version.txt", "1.0.0" + channels);
        run = TestEnv.RunHost(root, 150, "--platform", "Android", "--dataPath", apk);
        Assert.DoesNotContain("InstallAPK", run);
        Assert.Contains("[lua] LuaInit done", run);
        Assert.True(File.Exists(Path.Combine(persist, "lua/lua1/LuaInit.lua")) && File.Exists(Path.Combine(persist, "files.txt")));
        Assert.False(Directory.Exists(Path.Combine(persist, "bin")));
    }
}
