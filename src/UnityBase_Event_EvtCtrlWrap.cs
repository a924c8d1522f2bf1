/*
 * Exposes UnityBase.Event.EvtCtrl to Lua. Register binds each static function below to a Lua name,
 * and a Lua call then lands in that function with the receiver in stack slot 1. Each function
 * reads the stack depth and converts the slots into C# values. It then calls the matching EvtCtrl
 * method, pushes any result and returns how many values it left for Lua. The overloaded On, Once
 * and Event are chosen by argument count alone, and any C# exception is caught and raised in Lua
 * as an error.
 */
using System;
using LuaInterface;

public class UnityBase_Event_EvtCtrlWrap
{
	/// <summary>
	/// BeginClass names RecyclableObj as the base type, so Lua treats EvtCtrl as derived from it.
	/// Every RegFunction must sit between BeginClass and EndClass to land in this class table.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(global::UnityBase.Event.EvtCtrl), typeof(global::UnityBase.ObjPool.RecyclableObj), null);
		L.RegFunction("On", new LuaCSFunction(On));
		L.RegFunction("Once", new LuaCSFunction(Once));
		L.RegFunction("Off", new LuaCSFunction(Off));
		L.RegFunction("HasEvt", new LuaCSFunction(HasEvt));
		L.RegFunction("Event", new LuaCSFunction(Event));
		L.RegFunction("ClearDataDic", new LuaCSFunction(ClearDataDic));
		L.RegFunction("Clear", new LuaCSFunction(Clear));
		L.RegFunction("ResetData", new LuaCSFunction(ResetData));
		L.RegFunction("GiveUp", new LuaCSFunction(GiveUp));
		// New is called with a dot, as EvtCtrl.New(), so no receiver sits on the stack and a valid
		// call has a count of 0.
		L.RegFunction("New", new LuaCSFunction(_CreateUnityBase_Event_EvtCtrl));
		// __tostring lets Lua's tostring describe the wrapped object through the shared ToLua
		// helper.
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the static method as callable from native code, which ahead-of-time
	/// compiled platforms need for functions handed to Lua.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateUnityBase_Event_EvtCtrl(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				UnityBase.Event.EvtCtrl obj = new UnityBase.Event.EvtCtrl();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				// Passing any argument to New ends here with a Lua error naming the constructor.
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: UnityBase.Event.EvtCtrl.New");
			}
		}
		catch(Exception e)
		{
			// Turns the C# exception into a Lua error so it does not unwind across the native call
			// boundary.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int On(IntPtr L)
	{
		try
		{
			// The count includes the receiver, so 3 means id plus callback, and each extra slot
			// adds one trailing parameter, up to 6.
			int count = LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				// A Lua number arrives as a double, and the cast truncates toward zero, so 12.9
				// becomes 12 and -1.5 becomes -1.
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				// CheckDelegate raises a Lua error if slot 3 cannot be taken as an EvtCallback, so
				// a wrong type never falls through to another overload.
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				UnityBase.Event.EvtData o = obj.On(arg0, arg1);
				// The EvtData returned by On is pushed for Lua to keep, and returning 1 tells Lua
				// one result is on the stack.
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 4)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				// ToVarObject converts whatever Lua value sits in slot 4 without any type check.
				System.Object arg2 = ToLua.ToVarObject(L, 4);
				UnityBase.Event.EvtData o = obj.On(arg0, arg1, arg2);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 5)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				System.Object arg2 = ToLua.ToVarObject(L, 4);
				// Slot 5 must be a Lua boolean, and the check raises an error otherwise, for
				// example when a number is passed.
				System.Boolean arg3 = LuaDLL.luaL_checkboolean(L, 5);
				UnityBase.Event.EvtData o = obj.On(arg0, arg1, arg2, arg3);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 6)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				System.Object arg2 = ToLua.ToVarObject(L, 4);
				System.Boolean arg3 = LuaDLL.luaL_checkboolean(L, 5);
				// Slot 6 is truncated to int the same way as the id in slot 2.
				System.Int32 arg4 = (int)LuaDLL.luaL_checknumber(L, 6);
				UnityBase.Event.EvtData o = obj.On(arg0, arg1, arg2, arg3, arg4);
				ToLua.PushObject(L, o);
				return 1;
			}
			else
			{
				// Any other count ends here, for example a call made with a dot and no receiver,
				// which shifts every slot.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtCtrl.On");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Once(IntPtr L)
	{
		try
		{
			// Once follows the same layout as On, except that its 5-value form takes an int in
			// slot 5 where On takes a boolean.
			int count = LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				UnityBase.Event.EvtData o = obj.Once(arg0, arg1);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 4)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				System.Object arg2 = ToLua.ToVarObject(L, 4);
				UnityBase.Event.EvtData o = obj.Once(arg0, arg1, arg2);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 5)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				System.Object arg2 = ToLua.ToVarObject(L, 4);
				System.Int32 arg3 = (int)LuaDLL.luaL_checknumber(L, 5);
				UnityBase.Event.EvtData o = obj.Once(arg0, arg1, arg2, arg3);
				ToLua.PushObject(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtCtrl.Once");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Off(IntPtr L)
	{
		try
		{
			// CheckArgsCount raises a Lua error unless exactly 3 values are present: receiver, id
			// and callback.
			ToLua.CheckArgsCount(L, 3);
			UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
			System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
			UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
			obj.Off(arg0, arg1);
			// Off yields nothing, so 0 results are reported to Lua.
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int HasEvt(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
			System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
			System.Boolean o = obj.HasEvt(arg0);
			// The result is pushed as a real Lua boolean, so Lua can test it directly.
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Event(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// With 2 values, Event is called with the id alone. With 3, slot 3 is converted
			// untyped and passed along.
			if (count == 2)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				obj.Event(arg0);
				return 0;
			}
			else if (count == 3)
			{
				UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
				System.Int32 arg0 = (System.Int32)LuaDLL.luaL_checknumber(L, 2);
				System.Object arg1 = ToLua.ToVarObject(L, 3);
				obj.Event(arg0, arg1);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtCtrl.Event");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ClearDataDic(IntPtr L)
	{
		try
		{
			// ClearDataDic, Clear, ResetData and GiveUp each accept only the receiver and push
			// nothing back.
			ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
			obj.ClearDataDic();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Clear(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
			obj.Clear();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ResetData(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
			obj.ResetData();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GiveUp(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtCtrl obj = (UnityBase.Event.EvtCtrl)ToLua.CheckObject<UnityBase.Event.EvtCtrl>(L, 1);
			obj.GiveUp();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
