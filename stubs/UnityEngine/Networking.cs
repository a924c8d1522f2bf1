// Stand-in for the engine's web requests (UnityWebRequest, DownloadHandlerBuffer, WWW): real HTTP GETs through HttpClient
// on a worker thread, file:// and jar:file://<apk>!/<entry> read from disk; completion is seen on the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public class UploadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest
    {
        public const string kHttpVerbGET = "GET";
        static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler;
        }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            WebLoader.Start(op, Fetch, () => isDone = true);
            return op;
        }

        void Fetch()
        {
            try
            {
                if (WebLoader.TryReadLocal(url, out var bytes)) { responseCode = 200; downloadHandler.data = bytes; return; }
                using var cts = timeout > 0 ? new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new System.Threading.CancellationTokenSource();
                using var response = s_Client.Send(new HttpRequestMessage(new HttpMethod(method), url), cts.Token);
                responseCode = (long)response.StatusCode;
                var body = response.Content.ReadAsByteArrayAsync(cts.Token).GetAwaiter().GetResult();
                if (responseCode >= 400) { isHttpError = true; error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}"; }
                else if (downloadHandler != null) downloadHandler.data = body;
            }
            catch (OperationCanceledException) { isNetworkError = true; error = "Request timeout"; }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                isNetworkError = true; error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
        }
    }

    /// <summary>Runs a request on a worker thread and completes its operation on the player loop's next frame after it ends.</summary>
    static class WebLoader
    {
        static readonly List<(AsyncOperation op, Task task, Action done)> s_Pending = new List<(AsyncOperation, Task, Action)>();
        static bool s_Hooked;

        internal static void Start(AsyncOperation op, Action work, Action done)
        {
            if (!s_Hooked) { s_Hooked = true; EngineLoop.onEarlyUpdate += Poll; }
            lock (s_Pending) s_Pending.Add((op, Task.Run(work), done));
        }
        static void Poll()
        {
            (AsyncOperation op, Task task, Action done)[] ready;
            lock (s_Pending) { ready = s_Pending.FindAll(p => p.task.IsCompleted).ToArray(); s_Pending.RemoveAll(p => p.task.IsCompleted); }
            foreach (var p in ready) { p.done(); p.op.Complete(); }
        }

        /// <summary>file:///path and jar:file:///apk!/entry (an APK is a zip) are read from disk.</summary>
        internal static bool TryReadLocal(string url, out byte[] bytes)
        {
            bytes = null;
            if (url.StartsWith("jar:file://"))
            {
                var path = url.Substring("jar:file://".Length);
                int bang = path.IndexOf("!/");
                using var zip = ZipFile.OpenRead(path.Substring(0, bang));
                var entry = zip.GetEntry(path.Substring(bang + 2).Split('?')[0]) ?? throw new FileNotFoundException(url);
                using var s = entry.Open(); using var ms = new MemoryStream(); s.CopyTo(ms);
                bytes = ms.ToArray();
                return true;
            }
            if (url.StartsWith("file://")) { bytes = File.ReadAllBytes(new Uri(url).LocalPath); return true; }
            return false;
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest m_Request;
        readonly UnityWebRequestAsyncOperation m_Op;
        public WWW(string url) { m_Request = UnityWebRequest.Get(url); m_Op = m_Request.SendWebRequest(); }
        public bool isDone => m_Op.isDone;
        public string text => m_Request.downloadHandler.text ?? "";
        public byte[] bytes => m_Request.downloadHandler.data ?? new byte[0];
        public override bool keepWaiting => !isDone;
    }
}
