/*
 * Startup component that prepares game resources before the game begins and reports each stage to
 * a progress UI through m_PrgExtractResEvent. On Android it first compares the server's
 * Version.txt with Application.version and may download and install a newer apk. Otherwise it
 * copies bundled resources into the writable m_DataPath on a worker thread, then writes files.txt
 * last. It then diffs that manifest against the server copy and downloads changed files one at a
 * time. DoGameStart adds GameStart and may download, unzip and spread a part-package zip.
 * totalSize, hasDownSize and m_HttpRequest are shared between these stages, and Update retries the
 * download after network errors.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// 初始化游戏管理器
/// </summary>
public class GameInit : MonoBehaviour
{

    /// <summary>
    /// Writable root for extracted and downloaded resources, and every caller appends relative
    /// names to it, so each branch ends with "/". Mobile uses persistentDataPath. The OSX editor
    /// cuts dataPath after its last '/', so "/p/Game/Assets" becomes "/p/Game//". Other platforms
    /// use a folder two levels above dataPath.
    /// </summary>
    public static string m_DataPath
    {
        get
        {
            if (Application.isMobilePlatform)
            {
                return Application.persistentDataPath + "/";
            }
            else
            {
                if (Application.platform == RuntimePlatform.OSXEditor)
                {
                    int pos = Application.dataPath.LastIndexOf('/');
                    return Application.dataPath.Substring(0, pos + 1) + "/";
                }
                else
                {
                    return Application.dataPath + "/../../1.clientData/";
                }
            }
        }
    }
    /// <summary>
    /// Set by CheckExtractResource before the extraction thread starts, and read there as the
    /// destination. OnDownloadPartPackage reassigns it, and StartDownLoad and PartPackageUnZip then
    /// use it.
    /// </summary>
    static string dataPath;
    /// <summary>
    /// Extraction source. On Android this is the apk file itself, opened as a zip; elsewhere it is
    /// AppContentPath().
    /// </summary>
    static string resPath;
    protected static bool initialize = false;
    /// <summary>
    /// Read-only bundled content location for each platform. The Android value is a jar URL inside
    /// the apk that File APIs cannot open, so ExtractResFinish reads files.txt from it with WWW,
    /// and ExtractRes opens the apk as a zip instead.
    /// </summary>
    public static string AppContentPath()
    {
        string path = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                path = "jar:file://" + Application.dataPath + "!/assets/";
                break;
            case RuntimePlatform.IPhonePlayer:
                path = Application.dataPath + "/Raw/";
                break;
            default:
                path = Application.dataPath + "/StreamingAssets/";
                break;
        }
        return path;
    }

    /// <summary>
    /// Request for the current hot-update file; it is replaced for each file in OnUpdateResource.
    /// </summary>
    HttpRequest m_HttpRequestForHot;
    /// <summary>
    /// Request used for the apk download and later for the part-package download. Update calls
    /// StartDownloadAsyn on it again after a network error.
    /// </summary>
    HttpRequest m_HttpRequest;
    /// <summary>
    /// Byte total of the current download stage. It is recomputed from the manifest sizes in
    /// OnUpdateResource and read from zipfiles.txt in OnDownloadPartPackage.
    /// </summary>
    long totalSize = 0;
    /// <summary>
    /// Bytes received so far, added with Interlocked from progress callbacks. DoGameStart resets it
    /// before the part-package stage, which then seeds it with the length of any zip already on
    /// disk.
    /// </summary>
    long hasDownSize = 0;
    /// <summary>
    /// Set when the zipfiles.txt request fails.
    /// </summary>
    bool zipfileWWWerror = false;
    /// <summary>
    /// Set by OnUpdateError and polled by the wait loop in OnUpdateResource; once it is set, the
    /// hot update stops at the file being waited on.
    /// </summary>
    bool updateFileError = false;
    /// <summary>
    /// Server zipfiles.txt line in the form "name|md5|size". OnDownloadPartPackage stores it, and
    /// StartDownLoad splits it, so StartDownLoad needs it set first.
    /// </summary>
    string zipTextContent = null;
    /// <summary>
    /// Times the part-package download and unzip. It is created in OnDownloadPartPackage, started
    /// in StartDownLoad unless downloads are paused, and stopped and cleared in PartPackageUnZip.
    /// </summary>
    Stopwatch stopWatch;
    /// <summary>
    /// Seconds accumulated by Update while a part-package network error is pending, so reconnection
    /// is checked about every three seconds.
    /// </summary>
    private float time = 0;

    PrgCtrl prgCtrl;

    /// <summary>
    /// Progress sink assigned in DoStart. It stays null until then, which is why every caller
    /// checks it.
    /// </summary>
    public GameInit.PrgExtractResEvent m_PrgExtractResEvent;

    /// <summary>
    /// Format arguments are the current and total entry counts; m_UpdateTxt below takes megabyte
    /// strings.
    /// </summary>
    public const string m_ExtractTxt = "正在解压游戏资源({0}/{1})，此过程不消耗网络流量，请稍候……";
    public const string m_UpdateTxt = "正在更新游戏资源({0}M/{1}M)，请稍候……";
    public const string m_UpdateFailTxt = "更新失败……";
    public const string m_CheckFilesTxt = "正在检查更新文件……";
    public const string m_NewVersionTxt = "正在下载最新apk，请稍候……";
    /// <summary>
    /// GameVals.txt is read synchronously when it exists as a plain file. When the path is a URL
    /// (it contains "://"), it is fetched with UnityWebRequest and DoStart runs in the completion
    /// callback. In any other case an error is logged and startup goes no further.
    /// </summary>
    void Start()
    {
        var url = Application.streamingAssetsPath + "/GameVals.txt";
        if (File.Exists(url)) // 有本地文，直接同步的方式
        {
            GameConst.SetGameVals(File.ReadAllText(url));
            DoStart();
        }
        else if (!string.IsNullOrEmpty(url) && url.Contains("://")) // 无本地文件，从服务器下载
        {
            // A buffer download handler is attached so downloadHandler.text is available in the
            // callback.
            var request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), null);
            request.SendWebRequest().completed += op =>
            {
                var uwr = op as UnityWebRequestAsyncOperation;
                if (uwr != null)
                {
                    var www = uwr.webRequest;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        GameConst.SetGameVals(www.downloadHandler.text);
                        DoStart();
                    }
                    else
                    {
                        Debug.LogError(string.Format("RawDataProvider unable to load from url {0}, result='{1}'.", www.url, www.error));
                    }
                }
                else
                {
                    Debug.LogError("RawDataProvider unable to load from unknown url.");
                }

            };
        }
        else
        {
            Debug.LogError(string.Format("Invalid path in RawDataProvider: '{0}'.", url));
        }
    }

    /// <summary>
    /// 开始逻辑
    /// </summary>
    void DoStart()
    {
        // Keeps the screen on during long extraction and downloads.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        prgCtrl = new PrgCtrl();
        prgCtrl.Show1stUi();

        // Assigned before any stage that reports progress; every report sets the message and the
        // progress value on prgCtrl.
        m_PrgExtractResEvent = (string content, float progress) =>
        {
            this.prgCtrl
            .SetPrgMsg(content)
            .SetProgress(progress, true);
        };

        // The object survives scene loads so its coroutines and download callbacks keep running.
        // Loom is initialised before the extraction thread and the HTTP callbacks queue work to
        // it.
        DontDestroyOnLoad(gameObject);  //防止销毁自己
        Loom.Initialize();

        // Only Android checks for a newer apk; other platforms go straight to extraction.
        if (Application.platform == RuntimePlatform.Android)
        {
            StartCoroutine(BeginCheckUpdate());
        }
        else
        { // 不需要更新apk
            CheckExtractResource(); //释放资源
        }
    }


    /// <summary>
    /// Version.txt holds a version "a.b.c" on its first line, followed by "channel=url" lines. A
    /// network or HTTP failure skips the version check and goes straight to extraction.
    /// </summary>
    private IEnumerator BeginCheckUpdate()
    {
        // 时间戳防止缓存
        var time = System.DateTime.Now.ToString("yyyymmddhhmmss");
        // The timestamp query parameter makes each request URL unique, so a cached Version.txt is
        // not returned.
        var url = GameConst.WebUrl + "/apk/Version.txt?v=" + time;

        Debug.Log("Check Version---->>>" + url);

        UnityWebRequest www = UnityWebRequest.Get(url);
        // Timeout in seconds.
        www.timeout = 5;
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            Debug.Log("获取最新版本号失败");
            CheckExtractResource();
        }
        else
        {
            Debug.Log(www.downloadHandler.text);

            // 读配置文件，并初始化平台
            using (StringReader reader = new StringReader(www.downloadHandler.text))
            {
                string all = reader.ReadToEnd();
                // Splitting on both CR and LF and dropping empty entries leaves no blank lines for
                // CRLF files. strs[0] must exist, or this throws.
                var strs = all.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                // Both version strings need at least three dot-separated numeric parts; fewer
                // makes the indexing throw, and int.Parse throws on non-numbers.
                var versionStr = strs[0].Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                Debug.Log("最新版本号:" + versionStr[0] + versionStr[1] + versionStr[2]);


                Debug.Log(Application.version);

                var cur_versionStr = Application.version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                Debug.Log("当前版本号:" + cur_versionStr[0] + cur_versionStr[1] + cur_versionStr[2]);
                // Compares major, then minor, then patch. For server 1.2.0 against current 1.1.9,
                // the majors are equal and 2 > 1, so a forced update starts. For 1.1.9 against
                // 1.2.0, no clause holds and the normal flow runs.
                if (int.Parse(versionStr[0]) > int.Parse(cur_versionStr[0]) ||
                    int.Parse(versionStr[0]) == int.Parse(cur_versionStr[0]) && int.Parse(versionStr[1]) > int.Parse(cur_versionStr[1]) ||
                    int.Parse(versionStr[0]) == int.Parse(cur_versionStr[0]) && int.Parse(versionStr[1]) == int.Parse(cur_versionStr[1]) && int.Parse(versionStr[2]) > int.Parse(cur_versionStr[2]))
                {
                    Debug.Log("强制更新");

                    if (m_PrgExtractResEvent != null)
                    {

                        m_PrgExtractResEvent(string.Format(m_NewVersionTxt), 0);
                    }
                    // 打包key value
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    // Starts at 1 to skip the version line. Split with a count of 2 keeps a URL
                    // that contains '=' intact, and a repeated channel key overwrites the earlier
                    // one.
                    for (int i = 1; i < strs.Length; i++)
                    {
                        var strs2 = strs[i].Split(new[] { '=' }, 2);
                        if (strs2.Length >= 2)
                        {
                            dic[strs2[0]] = strs2[1];
                        }
                        else
                        {
                            Debug.LogError("unvalid line: " + strs[i]);
                        }
                    }

                    // 下载apk
                    var channel = GameConst.GetGameVals("channel");
                    // Falls back to the "dalravel" key when GameVals has no channel. dic[channel]
                    // throws KeyNotFoundException when Version.txt lacks that key.
                    if (string.IsNullOrEmpty(channel))
                    {
                        channel = "dalravel";
                    }

                    var apkUrl = dic[channel];

                    // The local apk is named after the last URL segment and saved in m_DataPath.
                    var apkName = Path.GetFileName(apkUrl);

                    var apkData = new NotiData(m_DataPath + apkName, null);


                    Debug.Log("apk下载地址:" + apkUrl);
                    Debug.Log("本地保存地址:" + apkData.mName);

                    if (!Directory.Exists(m_DataPath))
                    {
                        Directory.CreateDirectory(m_DataPath);
                    }

                    // The PlayerPrefs key named after the apk is set only after a finished
                    // download, so a file left by an interrupted download is fetched again instead
                    // of installed.
                    if (PlayerPrefs.HasKey(apkName) && File.Exists(apkData.mName))
                    {
                        Debug.Log("本次存在最新apk文件,直接安装:" + apkData.mName);
                        // Calls InstallAPK on the current Unity activity through JNI. A failure is
                        // only logged, and startup does not continue in this branch.
                        AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                        try
                        {
                            Debug.Log("请求安装apk:" + apkData.mName);
                            jo.Call("InstallAPK", apkData.mName);

                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError("安装apk失败:" + e.ToString());
                        }


                    }
                    else
                    {
                        // Completion work is queued through Loom.Current.QueueOnMainThread.
                        // Deleting files.txt makes CheckExtractResource re-extract resources on
                        // the next launch.
                        m_HttpRequest = new HttpRequest(apkUrl, apkData.mName, apkData, (NotiData data) =>
                        {
                            Loom.Current.QueueOnMainThread(() =>
                            {
                                // 存在旧版本清单直接删除，需要比对apk包中读取的资源并更新
                                var destPath = m_DataPath + "files.txt";
                                if (File.Exists(destPath))
                                {
                                    File.Delete(destPath);
                                }

                                Debug.Log("apk下载完成:" + data.mName);


                                PlayerPrefs.SetInt(apkName, 1);
                                // 打开apk文件
                                AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                                try
                                {
                                    Debug.Log("请求安装apk:" + data.mName);
                                    jo.Call("InstallAPK", data.mName);

                                }
                                catch (System.Exception e)
                                {

                                    Debug.LogError("安装apk失败:" + e.ToString());
                                }
                            });
                        }, (NotiData data, int i) =>
                        {
                            // countPartPackage is shared with the part-package progress. Starting
                            // at -1, the first report comes after 12 callbacks and later ones
                            // every 11 (reset to 0, then reported when it exceeds 10).
                            if (m_PrgExtractResEvent != null)
                            {
                                Interlocked.Increment(ref countPartPackage);
                                if (countPartPackage > 10)
                                {
                                    countPartPackage = 0;
                                    Loom.Current.QueueOnMainThread(() =>
                                    {
                                        m_PrgExtractResEvent(m_NewVersionTxt, data.percent);
                                    });
                                }

                            }
                        }, OnErrorDownloadPartPackageFunc);
                        // Errors go to OnErrorDownloadPartPackageFunc, which sets
                        // PartPackageNetError, so Update restarts m_HttpRequest, which here holds
                        // the apk request.
                        m_HttpRequest.StartDownloadAsyn();
                    }


                }
                else
                {
                    Debug.Log("正常流程,可不更新apk");
                    // The apk is current; data is cleared if the stored client version differs,
                    // and then extraction is checked.
                    CheckClintVersion();
                }

            }

        }
    }

    /// <summary>
    /// When Application.version differs from the saved ClientVersion on mobile, the whole data
    /// directory is deleted and PartPackage is reset, so extraction and the part-package download
    /// run again. The finally block still reaches CheckExtractResource if the delete throws.
    /// </summary>
    private void CheckClintVersion()
    {
        try
        {
            // 检查包内的版本是不是老版本
            Debug.Log("与本地版本号是否不一致：" + (Application.version != PlayerPrefs.GetString("ClientVersion", "")).ToString());
            if (Application.version != PlayerPrefs.GetString("ClientVersion", ""))
            {
                if (Application.isMobilePlatform && Directory.Exists(m_DataPath))
                {
                    PlayerPrefs.SetInt("PartPackage", 0);
                    Directory.Delete(m_DataPath, true);// 删除本地资源
                }
            }
        }
        finally
        {
            CheckExtractResource(); //释放资源
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void CheckExtractResource()
    {
        // Extraction is skipped when lua/ and files.txt exist, or in the editor. files.txt is
        // written only after extraction completes (ExtractResFinish), so an interrupted extraction
        // leaves no files.txt and is repeated.
        if ((
            Directory.Exists(m_DataPath) &&
            Directory.Exists(m_DataPath + "lua/") &&
            File.Exists(m_DataPath + "files.txt"))
            ||
            Application.isEditor)
        {
            CheckUpdateResource();
        }
        else
        {

            // ClientVersion is recorded here, which is what CheckClintVersion compares against on
            // later launches.
            PlayerPrefs.SetString("ClientVersion", Application.version);
            PlayerPrefs.Save();

            dataPath = m_DataPath;
            resPath = AppContentPath();
            if (Application.platform == RuntimePlatform.Android)
            {
                resPath = Application.dataPath;
            }

            // Extraction runs on its own thread. ExtractResRun catches any exception, logs it and
            // quits the application on the main thread.
            Thread tExtract = new Thread(new ThreadStart(ExtractResRun));
            tExtract.Start();
        }
    }

    void ExtractResRun()
    {
        try
        {
            ExtractRes(resPath, dataPath);
        }
        catch (System.Exception e)
        {
            Loom.Current.QueueOnMainThread(() =>
            {
                Debug.LogError("Extract Package Faild:" + e.StackTrace);
                Debug.LogException(e);
                Application.Quit();
            });
        }

    }

    void ExtractRes(string resPath, string dataPath)
    {


        Stopwatch watch = new Stopwatch();
        watch.Start();


        if (Application.platform == RuntimePlatform.Android)
        {

            // Every apk entry increments curCount, skipped ones included, so the progress reaches
            // totalCount. Only files containing "assets/" are copied, excluding "assets/bin" and
            // files.txt. For example, "assets/lua/main.lua" is written to dataPath +
            // "/lua/main.lua".
            using (ZipFile zf = new ZipFile(resPath))
            {
                int totalCount = (int)zf.Count;

                int curCount = 0;
                byte[] buffer = new byte[4096];
                var e = zf.GetEnumerator();
                while (e.MoveNext())
                {
                    curCount++;
                    var entry = e.Current as ZipEntry;
                    if (entry != null && entry.IsFile
                            && entry.Name.Contains("assets/")
                            && !entry.Name.Contains("assets/bin")
                            && !entry.Name.EndsWith("files.txt", StringComparison.InvariantCultureIgnoreCase)
                            )
                    {
                        string entryFilePath = dataPath + "/" + entry.Name.Replace("assets/", "");

                        var dir = Path.GetDirectoryName(entryFilePath);
                        // Progress is queued to the main-thread queue; the lambda captures the
                        // curCount variable, not a copy of it.
                        Loom.Current.QueueOnMainThread(() =>
                        {
                            if (m_PrgExtractResEvent != null)
                            {
                                m_PrgExtractResEvent(string.Format(m_ExtractTxt, curCount, totalCount), (float)curCount / (float)totalCount);
                            }
                        });
                        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }

                        // Any existing copy is removed before the entry is written.
                        if (File.Exists(entryFilePath))
                        {
                            File.Delete(entryFilePath);
                        }

                        // Entry bytes are streamed through the 4096-byte buffer shared by all
                        // entries.
                        using (var sw = File.Create(entryFilePath))
                        using (var input = zf.GetInputStream(entry))
                        {
                            StreamUtils.Copy(input, sw, buffer);
                        }

                    }
                }
            }
        }

        else
        {
            Debug.Log("开始解包文件:>" + resPath);
            // Non-Android platforms copy every file under resPath recursively. The destination is
            // built by replacing resPath with dataPath in the file path, and files.txt is left for
            // ExtractResFinish.
            string[] files = Directory.GetFiles(resPath, "*.*", SearchOption.AllDirectories);

            int totalCount = files.Length;

            int curCount = 0;
            foreach (var v in files)
            {
                curCount++;
                if (!v.EndsWith("files.txt"))
                {
                    byte[] resByte = File.ReadAllBytes(v);
                    string destAppDataPath = v.Replace(resPath, dataPath);

                    Loom.Current.QueueOnMainThread(() =>
                    {

                        if (m_PrgExtractResEvent != null)
                        {
                            m_PrgExtractResEvent(string.Format(m_ExtractTxt, curCount, totalCount), (float)curCount / (float)totalCount);
                        }
                    });

                    var dir = Path.GetDirectoryName(destAppDataPath);
                    if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    File.WriteAllBytes(destAppDataPath, resByte);
                }
            }
        }

        watch.Stop();

        Debug.Log("解包耗时:" + watch.ElapsedMilliseconds);

        // StartCoroutine is a main-thread Unity call, so the finish step is queued back from the
        // extraction thread.
        Loom.Current.QueueOnMainThread(() =>
        {
            if (m_PrgExtractResEvent != null)
            {
                
                m_PrgExtractResEvent("", 1);
            }
            StartCoroutine(ExtractResFinish());
        });

    }

    /// <summary>
    /// Writes the bundled files.txt into m_DataPath after all other files, which marks extraction
    /// as complete, then starts the update check.
    /// </summary>
    private IEnumerator ExtractResFinish()
    {
        string filesFromStreamingAssetsPath = AppContentPath() + "files.txt";

        Debug.Log(filesFromStreamingAssetsPath);
        string outfile = m_DataPath + "files.txt";
        Debug.Log(outfile);

        if (File.Exists(outfile))
        {
            File.Delete(outfile);
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            // The Android content path is a jar URL, so it is read with WWW rather than File.
            WWW www = new WWW(filesFromStreamingAssetsPath);

            yield return www;

            if (www.isDone)
            {
                // 取到数据后一定要写到出残文件夹或文件
                Debug.Log("ExtractResFinish files content: " + www.text);
                File.WriteAllBytes(outfile, www.bytes);
            }
            yield return 0;
        }
        else
        {
            File.Copy(filesFromStreamingAssetsPath, outfile, true);
        }

        // Waits for the end of the frame before starting the hot-update coroutine.
        yield return new WaitForEndOfFrame();

        CheckUpdateResource();
    }

    /// <summary>
    /// 检查更新资源
    /// </summary>
    void CheckUpdateResource()
    {
        StartCoroutine(OnUpdateResource());
    }

    /// <summary>
    /// Compares the local files.txt with the server's update_all/files.txt and downloads every file
    /// whose md5 is new or changed. It starts the game directly when UpdateMode is off, when the
    /// list cannot be fetched, or when both manifests are identical.
    /// </summary>
    IEnumerator OnUpdateResource()
    {
        if (!GameConst.UpdateMode)
        {
            DoGameStart();
            Debug.Log(string.Format("<color=red>编辑器不进行热更</color>"));
            yield break;
        }


        string dataPath = m_DataPath;
        string url = GameConst.WebUrl + "update_all/";
        // The timestamp query keeps the file list from being served from a cache.
        var time = System.DateTime.Now.ToString("yyyymmddhhmmss");
        string listUrl = url + "files.txt?v=" + time;

        Debug.LogWarning("LoadUpdate---->>>" + listUrl);
        UnityWebRequest www = UnityWebRequest.Get(listUrl);
        www.timeout = 5;
        yield return www.SendWebRequest();

        // OnUpdateFailed still calls DoGameStart, so the game continues with its local files.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            // 更新失败文件看路径
            OnUpdateFailed(listUrl);
            yield break;
        }

        if (!Directory.Exists(dataPath))
        {
            Directory.CreateDirectory(dataPath);
        }

        Debug.LogWarning("LoadUpdate---->>>" + listUrl + " success");

        // The local files.txt must exist here. Identical text means nothing changed.
        string localFilesText = File.ReadAllText(dataPath + "files.txt", Encoding.UTF8);
        Debug.Log(localFilesText);
        if (localFilesText == www.downloadHandler.text)
        {
            OnNotUpdate();
            yield break;
        }

        if (m_PrgExtractResEvent != null)
        {
            m_PrgExtractResEvent(m_CheckFilesTxt, 0);
        }

        // Each line has the form "name|md5" with an optional "|size". Splitting on '\n' alone
        // leaves '\r' at the end of a line, and Trim removes it. Duplicate names make Add throw,
        // and a line without '|' makes keyValue[1] throw.
        string[] localFiles = localFilesText.Split('\n');
        Dictionary<string, string> allFileMD5Dict = new Dictionary<string, string>();
        for (int i = 0; i < localFiles.Length; i++)
        {
            if (string.IsNullOrEmpty(localFiles[i])) continue;
            string[] keyValue = localFiles[i].Split('|');
            allFileMD5Dict.Add(keyValue[0].Trim(), keyValue[1].Trim()); //filename md5
        }

        string filesText = www.downloadHandler.text;
        string[] files = filesText.Split('\n');

        Dictionary<string, string> filesDict = new Dictionary<string, string>();
        Dictionary<string, long> sizeFileDict = new Dictionary<string, long>();
        for (int i = 0; i < files.Length; i++)
        {
            if (string.IsNullOrEmpty(files[i])) continue;
            string[] keyValue = files[i].Split('|');
            filesDict.Add(keyValue[0].Trim(), keyValue[1].Trim()); //filename md5

            // The size column is optional; files without it count as 0 toward totalSize.
            if (keyValue.Length > 2)
            {
                sizeFileDict.Add(keyValue[0].Trim(), System.Convert.ToInt64(keyValue[2].Trim())); //filename size
            }
        }

        // Working copy of the server manifest in which each pending file's md5 is replaced by 0;
        // "lua/a.lua|abc|120" becomes "lua/a.lua|0|120" until that file arrives. It is saved after
        // every download, so after an interruption the unfinished files mismatch next time and are
        // fetched again, while finished ones match.
        var filesText_bak = filesText;

        totalSize = 0;
        Dictionary<string, string> downloadFilesDict = new Dictionary<string, string>();
        foreach (string key in filesDict.Keys)
        {
            // Files that are new or whose md5 differs are queued; names present only in the local
            // list are left alone.
            if (!allFileMD5Dict.ContainsKey(key) || allFileMD5Dict[key] != filesDict[key])
            {
                filesText_bak = filesText_bak.Replace(key + "|" + filesDict[key], key + "|0");
                string destFile = (dataPath + key).Trim();
                string destDir = Path.GetDirectoryName(destFile);
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }
                downloadFilesDict.Add(key, destFile);

                // The old copy is removed before the download. For names ending in "lzma", the
                // name without its last 5 characters is removed too, so "x.ab.lzma" also deletes
                // "x.ab".
                if (File.Exists(destFile))
                {
                    File.Delete(destFile);
                }
                if (destFile.EndsWith("lzma", StringComparison.InvariantCultureIgnoreCase))
                {
                    File.Delete(destFile.Substring(0, destFile.Length - 5));
                }


                long size;
                sizeFileDict.TryGetValue(key, out size);
                totalSize += size;
            }
        }
        Debug.Log("total size " + totalSize);

        // ugly work to load complete thew downloaded ab file
        yield return new WaitForSeconds(0.2f);

        Stopwatch watch = new Stopwatch();
        watch.Start();

        // Downloads run one at a time: each request starts, then the loop polls IsDownOK every
        // frame until OnUpdateCompleted records the key. An error aborts through OnUpdateFailed.
        int count = 0;
        foreach (var item in downloadFilesDict)
        {

            // The md5 as the query value changes the URL whenever the content changes.
            string fileUrl = url + item.Key + "?v=" + filesDict[item.Key];

            Debug.Log("downloading>>" + item.Value);
            var data = new NotiData(item.Key, null);
            // The NotiData name is the manifest key, which OnUpdateCompleted stores and IsDownOK
            // looks up.
            m_HttpRequestForHot = new HttpRequest(fileUrl, item.Value, data, OnUpdateCompleted, OnUpdateing, OnUpdateError);
            m_HttpRequestForHot.StartDownloadAsyn();

            while (!IsDownOK(item.Key))
            {
                if (updateFileError)
                {
                    OnUpdateFailed(fileUrl);
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }

            // Restores the real md5 for the finished file and saves the partial manifest to disk.
            filesText_bak = filesText_bak.Replace(item.Key + "|0", item.Key + "|" + filesDict[item.Key]);

            File.WriteAllText(dataPath + "files.txt", filesText_bak);

            if (item.Value.EndsWith("lzma", StringComparison.InvariantCultureIgnoreCase))
            {
                Debug.Log("lzma解压热更的文件" + item.Value);
            }

            count++;
        }
        yield return new WaitForEndOfFrame();
        if (m_PrgExtractResEvent != null)
        {
            
            m_PrgExtractResEvent("", 1);
        }
        // After all downloads, the exact server bytes replace the working copy.
        File.WriteAllBytes(dataPath + "files.txt", www.downloadHandler.data);
        yield return new WaitForSeconds(0.2f);

        watch.Stop();

        Debug.Log("热更耗时:" + watch.ElapsedMilliseconds);
        DoGameStart();
    }


    /// <summary>
    /// Keys of finished hot-update files; both the writer and the reader take a lock on it.
    /// </summary>
    private List<string> downloadFiles = new List<string>();
    /// <summary>
    /// Shows the failure text at full progress and still enters the game.
    /// </summary>
    void OnUpdateFailed(string file)
    {
        Debug.LogError("更新失败!>" + file);
        if (m_PrgExtractResEvent != null)
        {
            m_PrgExtractResEvent(m_UpdateFailTxt, 1);
        }
        DoGameStart();
    }

    /// <summary>
    /// Called when the local and server manifests match; fills the bar and enters the game.
    /// </summary>
    void OnNotUpdate()
    {
        Debug.LogError("不需要更新");
        if (m_PrgExtractResEvent != null)
        {
            
            m_PrgExtractResEvent("", 1);
        }
        DoGameStart();
        return;
    }



    /// <summary>
    /// Polled every frame by OnUpdateResource to see whether a key has finished.
    /// </summary>
    bool IsDownOK(string file)
    {
        lock (downloadFiles) return downloadFiles.Contains(file);
    }

    void OnUpdateCompleted(NotiData data)
    {
        lock (downloadFiles) downloadFiles.Add(data.mName);
        Debug.Log("OnUpdateCompleted:      " + data.mName);
    }

    /// <summary>
    /// 下载进度
    /// </summary>
    /// <param name="data"></param>
    /// <param name="loadlength"></param>
    void OnUpdateing(NotiData data, int loadlength)
    {
        // For example, 3145728 of 10485760 bytes is shown as "3.0M/10.0M" with progress 0.3.
        Interlocked.Add(ref hasDownSize, loadlength);
        if (m_PrgExtractResEvent != null)
        {
            Loom.Current.QueueOnMainThread(() =>
            {
                m_PrgExtractResEvent(string.Format(m_UpdateTxt, (hasDownSize / 1024.0 / 1024.0).ToString("0.0"), (totalSize / 1024.0 / 1024.0).ToString("0.0")), (float)hasDownSize / (float)totalSize);
            });
        }
    }

    /// <summary>
    /// Only sets the flag; OnUpdateResource reacts to it on its next poll.
    /// </summary>
    void OnUpdateError(Exception e)
    {
        Debug.LogError(e);
        updateFileError = true;
    }


    #region 游戏进入后的处理


    /// <summary>
    /// 游戏进入的过程
    /// </summary>
    public void DoGameStart()
    {
        // GameStart is added before the part-package check, so the game starts while the part
        // package may still be downloading.
        gameObject.AddComponent<GameStart>();
        if (!GameConst.UpdateMode) // 本地资源模式，跳过
        {
            Debug.Log(string.Format("<color=red>编辑器不开启分包下载</color>"));
            return;
        }

        // PartPackage is 1 only after PartPackageUnZip finishes; a missing key reads as 0, so the
        // download starts.
        GameConst.PartPackageIsDone = PlayerPrefs.GetInt("PartPackage", 0) == 1;
        if (PlayerPrefs.GetInt("PartPackage") <= 0) // 是不是需要分包下载
        {
            Debug.Log("开始分包下载");
            hasDownSize = 0;
            StartCoroutine(OnDownloadPartPackage());
        }
    }

    #region 分包下载

    /// <summary>
    /// zipfiles.txt holds "name|md5|size". When the server md5 differs from the stored one, an
    /// existing zip is deleted and the local list is rewritten. The length of any zip already on
    /// disk seeds hasDownSize, and a zip whose length equals the size unzips without downloading.
    /// </summary>
    IEnumerator OnDownloadPartPackage()
    {
        dataPath = m_DataPath;
        var localMd5 = "";
        if (File.Exists(dataPath + "zipfiles.txt"))
        {
            string[] localFilesTxt = File.ReadAllText(dataPath + "zipfiles.txt", Encoding.UTF8).Split('|');
            localMd5 = localFilesTxt[1].Trim();
        }

        var url = GameConst.partresourcesUrl + "zipfiles.txt";
        UnityWebRequest www = UnityWebRequest.Get(url);
        www.timeout = 5;
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            // Only the flag and a log entry mark the failure; this coroutine makes no retry.
            zipfileWWWerror = true;
            Debug.LogError(www.error);
            yield break;
        }

        // Only trailing '\n' is trimmed here; the fields are trimmed where they are used.
        zipTextContent = www.downloadHandler.text.TrimEnd('\n');
        string[] zipText = zipTextContent.Split('|');
        Debug.Log("zipText" + zipTextContent);

        string destPersistentDataPath = dataPath + zipText[0].Trim();

        // With stored md5 "aaa", server md5 "bbb" and the zip present, the zip is deleted. On a
        // first run the stored md5 is empty, so an existing zip is kept.
        if (!zipText[1].Trim().Equals(localMd5) && !localMd5.Equals("") && File.Exists(destPersistentDataPath))
        {
            // 错误文件的删除
            File.Delete(destPersistentDataPath);
        }


        if (localMd5.Equals("") || !zipText[1].Trim().Equals(localMd5))
        {
            StreamWriter sw = new StreamWriter(m_DataPath + "zipfiles.txt", false);  //创建写入流
            sw.WriteLine(zipTextContent.TrimEnd('\n'));
            sw.Close();
        }

        if (File.Exists(destPersistentDataPath))
        {
            var fileInfo = new FileInfo(destPersistentDataPath);
            hasDownSize = fileInfo.Length;
        }


        totalSize = Convert.ToInt64(zipText[2].Trim());//进行zip文件的下载

        Debug.Log("totalSize" + totalSize / 1024 / 1024);
        stopWatch = new Stopwatch();

        // Compares the bytes already on disk with the manifest size.
        if (totalSize == hasDownSize)
        {
            stopWatch.Start();
            Debug.Log(string.Format("<color=green>分包下载完成</color>"));
            GameConst.PartPackageIsDone = true;
            GI.evtMgr.Event(EventDefine.PartPackageOK);

            // 拆包解压
            PartPackageUnZip();
            yield break;
        }

        StartDownLoad();
    }


    /// <summary>
    /// Needs zipTextContent, dataPath and stopWatch set by OnDownloadPartPackage. The request is
    /// created inside Loom.Current.RunAsync, and m_HttpRequest is assigned there, so the Update
    /// retry restarts this same request.
    /// </summary>
    public void StartDownLoad()
    {
        if (!GameConst.AsyncDownloadPause)
        {
            stopWatch.Start();
        }

        // The NotiData carries the whole manifest line and the data path.
        NotiData note = new NotiData(zipTextContent, dataPath);

        string[] zipText = zipTextContent.Split('|');
        string fileUrl = GameConst.partresourcesUrl + zipText[0].Trim();
        Debug.Log("<color=#ff0000>开始下载分包:</color>" + fileUrl);

        string dest = dataPath + zipText[0].Trim();

        Loom.Current.RunAsync(() =>
        {
            m_HttpRequest = new HttpRequest(fileUrl, dest, note, OnDownloadPartPackageCompleted, OnDownloadPartPackageProFunc, OnErrorDownloadPartPackageFunc);
            m_HttpRequest.StartDownloadAsyn();

        });

    }

    /// <summary>
    /// Unzips only when the received count equals totalSize exactly. A larger count logs an error,
    /// and a smaller one returns without doing anything.
    /// </summary>
    void OnDownloadPartPackageCompleted(NotiData data)
    {

        if (hasDownSize > totalSize) //数据回报有误
        {
            Debug.LogError(string.Format("分包下载量{0}大于总大小{1}", hasDownSize, totalSize));
            return;
        }
        else if (hasDownSize == totalSize)
        {
            Debug.Log(string.Format("<color=green>分包下载完成</color>"));
            GameConst.PartPackageIsDone = true;
            GI.evtMgr.Event(EventDefine.PartPackageOK);
        }
        else
        {
            return;
        }
        PartPackageUnZip();  //拆包

    }



    /// <summary>
    /// Shared with the apk progress throttle. Starting at -1, the first progress event fires after
    /// 52 callbacks, then every 51 after the reset to 0.
    /// </summary>
    private int countPartPackage = -1;
    void OnDownloadPartPackageProFunc(NotiData data, int i)
    {

        Interlocked.Increment(ref countPartPackage);
        Interlocked.Add(ref hasDownSize, Convert.ToInt64(i));

        if (countPartPackage > 50)
        {
            countPartPackage = 0;
            Loom.Current.QueueOnMainThread(() =>
            {

                // Progress events are sent only below the total; completion is signalled by
                // OnDownloadPartPackageCompleted.
                if (hasDownSize < totalSize)
                {
                    float data_size_percent = hasDownSize * 1.0f / totalSize;
                    GI.evtMgr.Event(EventDefine.PartPkgProgress, data_size_percent);
                }
            });
        }

    }

    /// <summary>
    /// The flag is set through the main-thread queue; Update polls it to retry.
    /// </summary>
    void OnErrorDownloadPartPackageFunc(Exception e)
    {
        Debug.LogError(e);
        Loom.Current.QueueOnMainThread(() =>
        {
            GameConst.PartPackageNetError = true;
        });

    }

    /// <summary>
    /// 分包下载解压
    /// </summary>
    public void PartPackageUnZip()
    {
        // On a worker, partresources.zip is unzipped into dataPath without its trailing '/', so
        // the zip is expected to hold a top-level partresources folder. Each file is then moved up
        // one level, and a target that already exists is kept. If UnzipFile fails, nothing else
        // runs and PartPackage stays 0.
        Loom.Current.RunAsync(() =>
        {
            string fullZipFilePath = dataPath + "partresources.zip";
            string gameContentPath = dataPath + "partresources/";
            if (!Directory.Exists(gameContentPath))
            {
                Directory.CreateDirectory(gameContentPath);
            }
            bool success = ZipUtility.UnzipFile(fullZipFilePath, dataPath.Substring(0, dataPath.LastIndexOf('/')), null, null);
            if (success)
            {
                string[] files = Directory.GetFiles(dataPath + "partresources", "*.*", SearchOption.AllDirectories);//找到partresources目录及其子目录下的所有文件
                foreach (string path in files)
                {
                    // Backslashes become '/' so the Replace and LastIndexOf('/') work on Windows
                    // paths; "/d/partresources/lua/a.lua" becomes "/d/lua/a.lua".
                    string srcPath = path.Replace("\\", "/").Replace("partresources/", "");
                    string destDir = srcPath.Substring(0, srcPath.LastIndexOf("/"));
                    //创建子目录
                    if (!Directory.Exists(destDir))
                    {
                        Directory.CreateDirectory(destDir);
                    }
                    if (!File.Exists(srcPath))
                    {
                        File.Move(path, srcPath);//把剪切，目录最后为文件名
                        if (srcPath.EndsWith("lzma", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Debug.Log("有压缩文件");
                        }
                    }
                }
                Loom.Current.QueueOnMainThread(() =>
                {

                    // Marks the part package as done so DoGameStart skips it later; PlayerPrefs
                    // calls are made here on the main thread.
                    PlayerPrefs.SetInt("PartPackage", 1);
                    if (stopWatch != null)
                    {
                        stopWatch.Stop();

                        // 保存持久数据
                        var downloadtime = System.Convert.ToSingle(stopWatch.ElapsedMilliseconds) / 1000f + PlayerPrefs.GetFloat("PartPackageTime", 0);
                        Debug.Log("分包下载解压耗时：" + downloadtime);
                        PlayerPrefs.DeleteKey("PartPackageTime");


                        stopWatch = null;
                    }
                    PlayerPrefs.Save();
                    //拆完包以后，立马删除持久区的partresources文件夹和partresources.zip
                    if (Directory.Exists(dataPath + "partresources"))
                    {
                        // Files that were not moved, because the target already existed, are
                        // removed here together with the folder.
                        Directory.Delete(dataPath + "partresources", true);
                    }
                    if (File.Exists(dataPath + "partresources.zip"))
                    {
                        File.Delete(dataPath + "partresources.zip");
                    }
                    Debug.Log(string.Format("Move file完成,设置完成标识为{0}", PlayerPrefs.GetInt("PartPackage")));
                    // Raised only after the move and the cleanup are finished.
                    GI.evtMgr.Event(EventDefine.PartPackageMoveEnd);
                });
            }
        });
    }

    void Update()
    {
        // While a part-package network error is pending, reachability is checked about every 3
        // seconds. The download restarts only when a network is reachable, and the timer is reset
        // at each check.
        if (GameConst.PartPackageNetError)
        {
            time += Time.deltaTime;
            if (time > 3)
            {
                Debug.Log("time " + time);
                time = 0;
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    GameConst.PartPackageNetError = false;
                    m_HttpRequest.StartDownloadAsyn();
                }
                else
                {
                    Debug.Log("当前没有联网，请您先联网后再进行操作！");
                }
            }
        }
    }



    #endregion



    #endregion

    # region 快捷进度条

    /// <summary>
    /// Progress callback: a message and a fraction from 0 to 1, where 1 means the stage is
    /// complete.
    /// </summary>
    public delegate void PrgExtractResEvent(string content, float progress);


    #endregion
    /// <summary>
    /// Only logs; the object normally lives for the whole session because of DontDestroyOnLoad.
    /// </summary>
    void OnDestroy()
    {
        Debug.Log("~GameInit was destroyed");
    }
}
