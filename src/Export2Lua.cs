using System;
using LuaInterface;

/// <summary>
/// Hands Lua the game's own manager instances, which the wrapped classes serve but no wrap
/// reaches: globals evtMgr (GI.evtMgr) and adMgr (GI.adMgr).
/// </summary>
public static class Export2Lua
{
	public static void Export(IntPtr L)
	{
		ToLua.PushObject(L, GI.evtMgr);
		LuaDLL.lua_setglobal(L, "evtMgr");
		ToLua.PushObject(L, GI.adMgr);
		LuaDLL.lua_setglobal(L, "adMgr");
	}
}
