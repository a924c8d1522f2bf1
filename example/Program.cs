// The host: plays the engine's part. It sets Application's paths and platform from the command line, builds the
// objects the GameInit scene holds, and runs the player loop's frames.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static void Configure(string dataPath, string persistentDataPath, RuntimePlatform platform)
    {
        // GetFullPath resolves a relative path against the current directory, and TrimEnd drops
        // any trailing '/', so "src/" run from /work becomes "/work/src".
        Application.dataPath = Path.GetFullPath(dataPath).TrimEnd('/');
        Application.persistentDataPath = Path.GetFullPath(persistentDataPath).TrimEnd('/');
        Application.platform = platform;
    }

    /// <summary>The GameInit scene: the cameras, UIRoot (Canvas, CanvasScaler, its root nodes and the EventSystem), and GameInit.</summary>
    public static GameObject BuildScene()
    {
        var cameraGo = new GameObject("UICamera");
        var uiCamera = cameraGo.AddComponent<Camera>();
        uiCamera.orthographic = true;
        var mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        mainCamera.AddComponent<Camera>();

        var rootGo = new GameObject("UIRoot", typeof(RectTransform));
        // Components added to an inactive object get their Awake only when it is activated, so
        // UIRoot's Awake waits until all five root fields and the EventSystem are in place.
        rootGo.SetActive(false);
        var canvas = rootGo.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = uiCamera;
        var scaler = rootGo.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // ScaleWithScreenSize sizes the UI against a 1280x720 layout, whatever the window size.
        scaler.referenceResolution = new Vector2(1280, 720);
        var uiRoot = rootGo.AddComponent<UIRoot>();
        uiRoot.uiFloatRoot = Node("uiFloatRoot", rootGo.transform);
        uiRoot.lowRoot = Node("lowRoot", rootGo.transform);
        uiRoot.normalRoot = Node("normalRoot", rootGo.transform);
        uiRoot.popRoot = Node("popRoot", rootGo.transform);
        uiRoot.tipsRoot = Node("tipsRoot", rootGo.transform);
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem)).transform.SetParent(rootGo.transform, false);
        rootGo.SetActive(true);

        var gameInit = new GameObject("GameInit");
        // GameInit is created after UIRoot is active, so its Awake already finds the cameras and
        // UI roots in the scene.
        gameInit.AddComponent<GameInit>();
        return gameInit;
    }

    /// <summary>
    /// Anchors spanning 0 to 1 with a zero sizeDelta make each root stretch over its whole parent.
    /// </summary>
    static Transform Node(string name, Transform parent)
    {
        var rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        rt.SetParent(parent, false);
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        return rt;
    }

    public static int Main(string[] args)
    {
        string dataPath = "src", persistent = ".persistent";
        var platform = RuntimePlatform.LinuxPlayer;
        int frames = 300;
        // Options come as name-value pairs; a lone trailing argument is skipped, an unknown name
        // exits with code 2, and a bad platform or frame count makes Enum.Parse or int.Parse
        // throw.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--dataPath": dataPath = args[i + 1]; break;
                case "--persistentDataPath": persistent = args[i + 1]; break;
                case "--platform": platform = Enum.Parse<RuntimePlatform>(args[i + 1]); break;
                case "--frames": frames = int.Parse(args[i + 1]); break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        Configure(dataPath, persistent, platform);
        BuildScene();
        // frames keep the engine's pace: each one takes its time step of wall-clock time
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 1; i <= frames; i++)
        {
            EngineLoop.Step();
            // Frame i is due at i frame times from the start: with a frameTime of 0.02 s, frame 3
            // is due at 60 ms, so at 45 ms elapsed it sleeps 15 ms; a late frame does not sleep.
            var ahead = (int)(i * EngineLoop.frameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
        Application.Quit();
        var lblPrg = GameObject.Find("lblPrg"); // the progress panel's last state, for whoever reads the output
        // Prints the progress label and message text in one line.
        if (lblPrg != null) Console.WriteLine($"[host] progress {lblPrg.GetComponent<Text>().text} {GameObject.Find("lblMsg").GetComponent<Text>().text}");
        return 0;
    }
}
