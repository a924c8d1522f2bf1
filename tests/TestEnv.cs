using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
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

    static string FindSrc([System.Runtime.CompilerServices.CallerFilePath] string here = "")
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(here) })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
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

    /// <summary>Runs the example in its own process as the README's start does, on MakeApp's folder; extra options
    /// follow the defaults (a later option wins). Returns stdout and stderr.</summary>
    public static string RunHost(string root, int frames = 150, params string[] extra)
    {
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in new[] { typeof(Host).Assembly.Location, "--dataPath", Path.Combine(root, "app", "Assets"), "--persistentDataPath", Path.Combine(root, "persist"), "--frames", frames.ToString() })
            psi.ArgumentList.Add(a);
        foreach (var a in extra) psi.ArgumentList.Add(a);
        using var p = Process.Start(psi);
        var output = p.StandardOutput.ReadToEndAsync();
        var errors = p.StandardError.ReadToEnd();
        Assert.True(p.WaitForExit(60000));
        Assert.Equal(0, p.ExitCode);
        return output.Result + errors;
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

/// <summary>A tiny static file server on a free 127.0.0.1 port serving Dir: GET, HTTP Range (bytes=N-), 404, 416.
/// The first GET of CutOnce sends half its body and drops the connection. Log has each request's path (and range start).</summary>
public sealed class CdnServer : IDisposable
{
    readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
    public string Dir { get; } = Directory.CreateTempSubdirectory("cdn-").FullName;
    public string Url { get; }
    public string CutOnce;
    public readonly List<string> Log = new List<string>();

    public CdnServer()
    {
        m_Listener.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)m_Listener.LocalEndpoint).Port}/";
        new System.Threading.Thread(() =>
        {
            try { while (true) { var c = m_Listener.AcceptTcpClient(); System.Threading.ThreadPool.QueueUserWorkItem(_ => Serve(c)); } }
            catch (SocketException) { } // stopped
        }) { IsBackground = true }.Start();
    }

    public void Put(string path, byte[] bytes)
    {
        var f = Path.Combine(Dir, path);
        Directory.CreateDirectory(Path.GetDirectoryName(f));
        File.WriteAllBytes(f, bytes);
    }
    public void Put(string path, string text) => Put(path, Encoding.UTF8.GetBytes(text));

    void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var first = reader.ReadLine();
            if (first == null) return;
            string path = "/" + string.Join("/", first.Split(' ')[1].Split('?')[0].Split('/', StringSplitOptions.RemoveEmptyEntries)), line;
            long from = 0;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                if (line.StartsWith("Range: bytes=", StringComparison.OrdinalIgnoreCase)) from = long.Parse(line.Substring(13).Split('-')[0]);
            lock (Log) Log.Add(from > 0 ? path + " from " + from : path);
            var file = Path.Combine(Dir, path.Substring(1));
            var all = File.Exists(file) ? File.ReadAllBytes(file) : null;
            string status = all == null ? "404 Not Found" : from > 0 && from >= all.Length ? "416 Range Not Satisfiable" : from > 0 ? "206 Partial Content" : "200 OK";
            var body = status[0] == '2' ? all.AsSpan((int)from) : Span<byte>.Empty;
            var head = $"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n"
                + (from > 0 && body.Length > 0 ? $"Content-Range: bytes {from}-{all.Length - 1}/{all.Length}\r\n" : "") + "\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            if (path == CutOnce) { CutOnce = null; body = body.Slice(0, body.Length / 2); }
            stream.Write(body);
        }
    }

    public void Dispose() => m_Listener.Stop();
}
