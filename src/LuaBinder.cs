using LuaInterface;

/// <summary>
/// Registers the wrapped C# classes with the Lua state, each under the module path of its
/// namespace.
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaState L)
	{
		L.BeginModule(null);
		L.BeginModule("Game");
		L.BeginModule("Comp");
		Game_Comp_WalkComponentWrap.Register(L);
		L.EndModule();
		L.BeginModule("Platform");
		Game_Platform_AdMgrWrap.Register(L);
		L.EndModule();
		L.EndModule();
		L.BeginModule("UnityBase");
		L.BeginModule("Event");
		UnityBase_Event_EvtCtrlWrap.Register(L);
		UnityBase_Event_EvtDataListWrap.Register(L);
		UnityBase_Event_EvtDataWrap.Register(L);
		UnityBase_Event_EvtMgrWrap.Register(L);
		L.EndModule();
		L.EndModule();
		L.EndModule();
	}
}
