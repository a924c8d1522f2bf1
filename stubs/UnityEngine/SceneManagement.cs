// Stand-in for the engine's scene loading: a scene is a name; a load finishes on the player loop's next frame and
// destroys the root objects not kept by DontDestroyOnLoad.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static bool s_Hooked;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!s_Hooked) { s_Hooked = true; EngineLoop.onRender += Step; }
            var op = new AsyncOperation();
            s_Loads.Add(op);
            return op;
        }

        static void Step()
        {
            var loads = s_Loads.ToArray();
            s_Loads.Clear();
            foreach (var load in loads)
            {
                foreach (var go in GameObject.Roots()) if (!go.m_DontDestroy) go.DestroyNow();
                load.Complete();
            }
        }
    }
}
