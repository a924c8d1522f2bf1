/*
 * Makes Game.Platform.AdMgr callable from Lua through ToLua. Register builds a class table that
 * maps each name to a static callback, plus New and __tostring. Each callback checks the argument
 * count, takes the AdMgr receiver from slot 1, converts any string arguments, calls the instance
 * method and pushes a boolean or string result where the method returns one. Exceptions thrown in
 * the calls are turned into Lua errors.
 */
using System;
using LuaInterface;
using Game.Platform;


public class Game_Platform_AdMgrWrap
{
	public static void Register(LuaState L)
	{
		// This BeginClass passes only the type and System.Object as its base, so Lua sees no game
		// base class behind AdMgr.
		L.BeginClass(typeof(Game.Platform.AdMgr), typeof(System.Object));
		L.RegFunction("Init", new LuaCSFunction(Init));
		L.RegFunction("InitTopOnSDK", new LuaCSFunction(InitTopOnSDK));
		L.RegFunction("LoadVideo", new LuaCSFunction(LoadVideo));
		L.RegFunction("ShowVideo", new LuaCSFunction(ShowVideo));
		L.RegFunction("HasReady", new LuaCSFunction(HasReady));
		L.RegFunction("loadInterstitialAd", new LuaCSFunction(loadInterstitialAd));
		L.RegFunction("ShowInterstitalVideo", new LuaCSFunction(ShowInterstitalVideo));
		L.RegFunction("CheckAdStatus", new LuaCSFunction(CheckAdStatus));
		L.RegFunction("New", new LuaCSFunction(_CreateGame_Platform_AdMgr));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateGame_Platform_AdMgr(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Like the other constructor wrappers, this accepts only AdMgr.New() with no
			// arguments.
			if (count == 0)
			{
				Game.Platform.AdMgr obj = new Game.Platform.AdMgr();
				ToLua.PushObject(L, obj);
				return 1;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Game.Platform.AdMgr.New");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Game.Platform.AdMgr obj = (Game.Platform.AdMgr)ToLua.CheckObject<Game.Platform.AdMgr>(L, 1);
			obj.Init();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitTopOnSDK(IntPtr L)
	{
		try
		{
			// This expects the receiver plus two strings, so the count must be exactly 3.
			ToLua.CheckArgsCount(L, 3);
			Game.Platform.AdMgr obj = (Game.Platform.AdMgr)ToLua.CheckObject<Game.Platform.AdMgr>(L, 1);
			// CheckString raises a Lua error if slot 2 cannot be read as a string.
			string arg0 = ToLua.CheckString(L, 2);
			string arg1 = ToLua.CheckString(L, 3);
			obj.InitTopOnSDK(arg0, arg1);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadVideo(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Game.Platform.AdMgr obj = (Game.Platform.AdMgr)ToLua.CheckObject<Game.Platform.AdMgr>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.LoadVideo(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowVideo(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Game.Platform.AdMgr obj = (Game.Platform.AdMgr)ToLua.CheckObject<Game.Platform.AdMgr>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.ShowVideo(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HasReady(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Game.Platform.AdMgr obj = (Game.Platform.AdMgr)ToLua.CheckObject<Game.Platform.AdMgr>(L, 1);
			bool o = obj.HasReady();
			LuaDLL.lua_pushboolean(L, o);
			// The boolean from HasReady is the single value returned to Lua.
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int loadInterstitialAd(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Game.Platform.AdMgr obj = (Game.Platform.AdMgr)ToLua.CheckObject<Game.Platform.AdMgr>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.loadInterstitialAd(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowInterstitalVideo(IntPtr L)
	{
		try
		{
			// Only the receiver is passed, so this call takes no ad identifier, unlike
			// loadInterstitialAd.
			ToLua.CheckArgsCount(L, 1);
			Game.Platform.AdMgr obj = (Game.Platform.AdMgr)ToLua.CheckObject<Game.Platform.AdMgr>(L, 1);
			obj.ShowInterstitalVideo();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CheckAdStatus(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Game.Platform.AdMgr obj = (Game.Platform.AdMgr)ToLua.CheckObject<Game.Platform.AdMgr>(L, 1);
			string o = obj.CheckAdStatus();
			// The status string is pushed as the single Lua result.
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
