// Stand-in for the engine's scene loading: a scene is a name; a load finishes on the player loop's next frame and
// destroys the root objects not kept by DontDestroyOnLoad.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene { name = "" };
        static readonly List<(string name, AsyncOperation op)> s_Loads = new List<(string, AsyncOperation)>();
        static bool s_Hooked;

        public static Scene GetActiveScene() => s_Active;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!s_Hooked) { s_Hooked = true; EngineLoop.onRender += Step; }
            var op = new AsyncOperation();
            s_Loads.Add((sceneName, op));
            return op;
        }

        static void Step()
        {
            var loads = s_Loads.ToArray();
            s_Loads.Clear();
            foreach (var load in loads)
            {
                foreach (var go in GameObject.Roots()) if (!go.m_DontDestroy) go.DestroyNow();
                s_Active = new Scene { name = load.name };
                load.op.Complete();
            }
        }
    }
}
