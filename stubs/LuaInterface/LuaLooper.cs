// Stands in for ToLua's LuaLooper: drives the Lua side from the player loop.
using UnityEngine;

namespace LuaInterface
{
    /// <summary>Each frame calls the scripts' global Update(deltaTime, unscaledDeltaTime) if they define one, then steps Lua's GC.</summary>
    public class LuaLooper : MonoBehaviour
    {
        public LuaState luaState;

        void Update()
        {
            if (luaState == null) return;
            LuaFunction update = luaState.GetFunction("Update", false);
            if (update == null) return;
            try { update.Call(Time.deltaTime, Time.unscaledDeltaTime); }
            catch (LuaException e) { Debug.LogError(e.Message); }
        }

        void LateUpdate()
        {
            if (luaState != null) luaState.LuaGC(LuaGCOptions.LUA_GCSTEP, 0);
        }
    }
}
