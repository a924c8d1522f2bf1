using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's managers are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program once per test run as the README's start does (host scene, GameInit, GameStart, GI),
/// on a copy of src/StreamingAssets and src/Resources in a temporary folder, with the CDN root on a closed local port.</summary>
public static class TestEnv
{
    public static string SrcDir { get; } = FindSrc();
    public static string Root { get; private set; }
    static bool s_Booted;

    static string FindSrc()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return Path.Combine(d.FullName, "src");
        throw new DirectoryNotFoundException("src/Game.csproj");
    }

    /// <summary>A fresh app folder: root/app/Assets holds StreamingAssets and Resources; the data folder is root/1.clientData.</summary>
    public static string MakeApp(string cdnRoot)
    {
        var root = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        var assets = Path.Combine(root, "app", "Assets");
        Copy(Path.Combine(SrcDir, "StreamingAssets"), Path.Combine(assets, "StreamingAssets"));
        Copy(Path.Combine(SrcDir, "Resources"), Path.Combine(assets, "Resources"));
        var vals = Path.Combine(assets, "StreamingAssets", "GameVals.txt");
        File.WriteAllText(vals, File.ReadAllText(vals).Replace("http://127.0.0.1:8000/", cdnRoot));
        return root;
    }

    public static void Copy(string from, string to)
    {
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var dest = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(f, dest, true);
        }
    }

    public static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public static void Boot()
    {
        if (s_Booted) return;
        s_Booted = true;
        Root = MakeApp($"http://127.0.0.1:{FreePort()}/");
        Host.Configure(Path.Combine(Root, "app", "Assets"), Path.Combine(Root, "persist"), RuntimePlatform.LinuxPlayer);
        Host.BuildScene();
        for (int i = 0; i < 2000 && UnityEngine.Object.FindObjectOfType<GameStart>() == null; i++)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(2);
        }
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameStart>());
    }
}
