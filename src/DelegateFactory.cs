using LuaInterface;
using UnityBase.Event;
using Game.Comp;

/// <summary>
/// Tells the Lua runtime how a Lua function becomes each delegate type the wraps check.
/// </summary>
public static class DelegateFactory
{
	public static void Init()
	{
		ToLua.delegateFactories[typeof(EvtCallback)] = func => new EvtCallback((value, attachParam) => func.Call(value, attachParam));
		ToLua.delegateFactories[typeof(EvtCallbackReturn)] = func => new EvtCallbackReturn((value, attachParam) =>
		{
			object[] ret = func.LazyCall(value, attachParam);
			return ret.Length > 0 ? ret[0] : null;
		});
		ToLua.delegateFactories[typeof(MoveEndCallBack)] = func => new MoveEndCallBack((id, success) => func.Call(id, success));
	}
}
