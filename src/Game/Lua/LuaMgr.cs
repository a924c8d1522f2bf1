/*
 * Owns the single Lua state: it creates it, binds C# to it, and resolves Lua file names to
 * resource bytes. Init must run before DoLuaInit. Init chooses an A/B script variant, registers
 * bindings and preloads the native socket modules. DoLuaInit starts the state, attaches the
 * per-frame looper and requires the Lua entry script. From that point CustomLoader maps every
 * require to a resource path, redirecting "lua1" or "lua2" folders to their "_b" variant when
 * index 1 is active.
 */
using System;
using UnityEngine;
using LuaInterface;
using Object = UnityEngine.Object;
namespace Game.Lua
{
    public class LuaMgr
    {
        public LuaMgr()
        {
            // The custom loader is registered at construction, so it is in place before any
            // require runs.
            _luaState = new LuaInterface.LuaState();
            _luaState.LuaSetTop(0);
            _luaState.AddLoader(CustomLoader);
        }
        LuaInterface.LuaState _luaState;
        public LuaInterface.LuaState lua { get { return _luaState; } }

        public int abTestIndex = 0;
        const string TAG = "lua_abtest_index";
        public static string[] IDX_2_CODE = new string[] { "", "_b", "_c" };
        public void Init()
        {
            if(GameConst.OpenABTest)
            {
                if(GI.util.HasKey(TAG))
                {
                    // A stored index is reused so the same device keeps the same variant across
                    // launches.
                    abTestIndex = GI.util.GetInt32(TAG);
                }
                else
                {
                    var rand = new System.Random();
                    // Next(0, 2) returns 0 or 1.
                    abTestIndex = rand.Next(0, 2);    
                    GI.util.SetInt32(TAG, abTestIndex);
                }
            }
			else
			{
				abTestIndex = 0;
			}
            // Index 1 survives only if the "lua/lua1_b" data file exists. Any other value,
            // including a stored 2, ends up as 0.
            if(abTestIndex == 1 && GI.resMgr.loadCtrl.IsDataFileExist("lua/lua1_b"))
            {
                abTestIndex = 1;
            }
            else
            {
                abTestIndex = 0;
            }
			
            GI.Log("lua abTestIndex:" + abTestIndex);

            LuaBinder.Bind(_luaState);
            DelegateFactory.Init();
            OpenLuaSocket();

            Export2Lua.Export(_luaState.Ptr);
        }


        public void DoLuaInit()
        {
            _luaState.Start();
            // The looper component is attached to the timer manager's object so the Lua state gets
            // ticked.
            GI.timerMgr.gameObject.AddComponent<LuaLooper>().luaState = _luaState;

            _luaState.DoString("require 'lua1/LuaInit'", "LuaState.cs");
        }
        /// <summary>
        /// Example: "lua1/LuaInit" becomes "lua/lua1/LuaInit.lua", and with index 1
        /// "lua/lua1_b/LuaInit.lua". "list" becomes "lua/ToLua/list.lua".
        /// </summary>
        public byte[] CustomLoader(string fileName)
        {
            if(!fileName.EndsWith(".lua"))
            {
                fileName = fileName + ".lua";
            }
            if(!fileName.StartsWith("lua"))
            {
                //lua tolua库
                fileName = "lua/ToLua/" + fileName;
            }
            else
            {
                fileName = "lua/" + fileName;
                fileName = ReplaceABTest(fileName);
            }              
            return GI.resMgr.GetLuaBytes(fileName);
        }

        private string ReplaceABTest(string str)
        {
            // String.Replace rewrites every occurrence. "lua2" is checked only when "lua1" is
            // absent.
            if(abTestIndex > 0)
            {
                if(str.Contains("lua1"))
                {
                    str = str.Replace("lua1", "lua1" + IDX_2_CODE[abTestIndex]);
                }
                else if(str.Contains("lua2"))
                {
                    str = str.Replace("lua2", "lua2" + IDX_2_CODE[abTestIndex]);
                }
            }
            return str;
        }

        public void LuaGC()
        {
            _luaState.LuaGC(LuaGCOptions.LUA_GCCOLLECT);
        }

        public object[] CallFunction(string funcName, params object[] args)
        {
            LuaFunction func = lua.GetFunction(funcName);
            if(func != null)
            {
                return func.LazyCall(args);
            }
            // A missing global function returns null instead of throwing.
            return null;
        }

        protected void OpenLuaSocket()
		{
			LuaConst.openLuaSocket = true;
	
			// Registering between BeginPreLoad and EndPreLoad lets a Lua require of "socket.core"
			// or "mime.core" resolve to the native openers below.
			_luaState.BeginPreLoad();
			_luaState.RegFunction("socket.core", new LuaCSFunction(LuaOpen_Socket_Core));
			_luaState.RegFunction("mime.core", new LuaCSFunction(LuaOpen_Mime_Core));
			_luaState.EndPreLoad();
        }

		/// <summary>
		/// The attribute lets native code call this static method under AOT compilation such as
		/// IL2CPP.
		/// </summary>
		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		static int LuaOpen_Socket_Core(IntPtr L)
		{
			return LuaDLL.luaopen_socket_core(L);
		}

		[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
		static int LuaOpen_Mime_Core(IntPtr L)
		{
			return LuaDLL.luaopen_mime_core(L);
		}
    }
}
