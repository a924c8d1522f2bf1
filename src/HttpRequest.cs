using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

/// <summary>
/// Downloads a URL to a file on a worker thread. A file already there is resumed from its length (HTTP Range).
/// Progress is reported as the bytes of each chunk; completion once; errors to the error callback.
/// StartDownloadAsyn may be called again on the same object to retry.
/// </summary>
public class HttpRequest
{
    static readonly HttpClient client = new HttpClient();

    string url;
    string savePath;
    NotiData data;
    Action<NotiData> onCompleted;
    Action<NotiData, int> onProgress;
    Action<Exception> onError;

    public HttpRequest(string url, string savePath, NotiData data, Action<NotiData> onCompleted, Action<NotiData, int> onProgress, Action<Exception> onError)
    {
        this.url = url;
        this.savePath = savePath;
        this.data = data;
        this.onCompleted = onCompleted;
        this.onProgress = onProgress;
        this.onError = onError;
    }

    public void StartDownloadAsyn()
    {
        new Thread(Download) { IsBackground = true }.Start();
    }

    void Download()
    {
        try
        {
            long have = File.Exists(savePath) ? new FileInfo(savePath).Length : 0;
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (have > 0)
                request.Headers.Range = new RangeHeaderValue(have, null);
            using (var response = client.Send(request, HttpCompletionOption.ResponseHeadersRead))
            {
                if (have > 0 && response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                {
                    // the file is already whole
                    data.percent = 1;
                    onCompleted?.Invoke(data);
                    return;
                }
                response.EnsureSuccessStatusCode();
                if (response.StatusCode != HttpStatusCode.PartialContent && have > 0)
                {
                    // the server sent the whole file: start over, taking back the bytes counted before
                    onProgress?.Invoke(data, (int)-have);
                    have = 0;
                }
                long total = have + (response.Content.Headers.ContentLength ?? 0);
                var dir = Path.GetDirectoryName(savePath);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                using (var file = new FileStream(savePath, have > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                using (var stream = response.Content.ReadAsStream())
                {
                    var buffer = new byte[64 * 1024];
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, n);
                        have += n;
                        data.percent = total > 0 ? Math.Min(1f, (float)have / total) : 0;
                        onProgress?.Invoke(data, n);
                    }
                }
            }
            data.percent = 1;
            onCompleted?.Invoke(data);
        }
        catch (Exception e)
        {
            onError?.Invoke(e);
        }
    }
}
