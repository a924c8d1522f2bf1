/*
 * Exposes UnityBase.Event.EvtDataList to Lua in the same way as the EvtCtrl wrapper. Register
 * binds each static function below to a Lua name. Each function converts stack slots to C# values,
 * calls the list's method and returns the count of values it pushed. AddEvt and Event pick their
 * overload by argument count alone. The evting and hasDirty fields are read and written from Lua
 * through getter and setter pairs, and any C# exception is raised in Lua as an error.
 */
using System;
using LuaInterface;

public class UnityBase_Event_EvtDataListWrap
{
	public static void Register(LuaState L)
	{
		// The base type given is List<EvtData>, so Lua treats an EvtDataList as that list type
		// extended by the functions registered below.
		L.BeginClass(typeof(global::UnityBase.Event.EvtDataList), typeof(global::System.Collections.Generic.List<UnityBase.Event.EvtData>), null);
		L.RegFunction("AddEvt", new LuaCSFunction(AddEvt));
		L.RegFunction("RemoveEvt", new LuaCSFunction(RemoveEvt));
		L.RegFunction("Event", new LuaCSFunction(Event));
		L.RegFunction("CheckDirty", new LuaCSFunction(CheckDirty));
		L.RegFunction("ClearEDs", new LuaCSFunction(ClearEDs));
		L.RegFunction("ResetData", new LuaCSFunction(ResetData));
		L.RegFunction("GiveUp", new LuaCSFunction(GiveUp));
		L.RegFunction("Dispose", new LuaCSFunction(Dispose));
		L.RegFunction("RecycleSelf", new LuaCSFunction(RecycleSelf));
		L.RegFunction("New", new LuaCSFunction(_CreateUnityBase_Event_EvtDataList));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// RegVar pairs a getter with a setter so Lua can use evting as a plain field. For example,
		// list.evting = true runs set_evting and reading list.evting runs get_evting.
		L.RegVar("evting", new LuaCSFunction(get_evting), new LuaCSFunction(set_evting));
		L.RegVar("hasDirty", new LuaCSFunction(get_hasDirty), new LuaCSFunction(set_hasDirty));
		L.EndClass();
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateUnityBase_Event_EvtDataList(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Only a call with no arguments constructs, so EvtDataList.New(x) raises an error.
			if (count == 0)
			{
				UnityBase.Event.EvtDataList obj = new UnityBase.Event.EvtDataList();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: UnityBase.Event.EvtDataList.New");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int AddEvt(IntPtr L)
	{
		try
		{
			// The count includes the receiver. A count of 2 passes only the callback, and slots 3,
			// 4 and 5 add an untyped value, a boolean and an int in that order. Unlike EvtCtrl.On,
			// there is no id slot.
			int count = LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
				UnityBase.Event.EvtCallback arg0 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 2);
				UnityBase.Event.EvtData o = obj.AddEvt(arg0);
				// The EvtData that AddEvt returns is pushed as the single result.
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 3)
			{
				UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
				UnityBase.Event.EvtCallback arg0 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 2);
				// Slot 3 is converted from any Lua value with no type check.
				System.Object arg1 = ToLua.ToVarObject(L, 3);
				UnityBase.Event.EvtData o = obj.AddEvt(arg0, arg1);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 4)
			{
				UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
				UnityBase.Event.EvtCallback arg0 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 2);
				System.Object arg1 = ToLua.ToVarObject(L, 3);
				// A non-boolean in slot 4 raises an error instead of being coerced.
				System.Boolean arg2 = LuaDLL.luaL_checkboolean(L, 4);
				UnityBase.Event.EvtData o = obj.AddEvt(arg0, arg1, arg2);
				ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 5)
			{
				UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
				UnityBase.Event.EvtCallback arg0 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 2);
				System.Object arg1 = ToLua.ToVarObject(L, 3);
				System.Boolean arg2 = LuaDLL.luaL_checkboolean(L, 4);
				// The cast truncates toward zero, so 2.9 becomes 2.
				System.Int32 arg3 = (int)LuaDLL.luaL_checknumber(L, 5);
				UnityBase.Event.EvtData o = obj.AddEvt(arg0, arg1, arg2, arg3);
				ToLua.PushObject(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtDataList.AddEvt");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int RemoveEvt(IntPtr L)
	{
		try
		{
			// RemoveEvt demands exactly the receiver and one callback.
			ToLua.CheckArgsCount(L, 2);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
			UnityBase.Event.EvtCallback arg0 = (UnityBase.Event.EvtCallback)ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 2);
			// Nothing is pushed, so Lua receives no result.
			obj.RemoveEvt(arg0);
			return 0;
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

			// This Event takes no id. With 1 value it is called bare, and with 2 the value in slot
			// 2 is passed untyped.
			if (count == 1)
			{
				UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
				obj.Event();
				return 0;
			}
			else if (count == 2)
			{
				UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
				System.Object arg0 = ToLua.ToVarObject(L, 2);
				obj.Event(arg0);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtDataList.Event");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int CheckDirty(IntPtr L)
	{
		try
		{
			// CheckDirty, ClearEDs, ResetData, GiveUp, Dispose and RecycleSelf each require
			// exactly the receiver and return nothing to Lua.
			ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
			obj.CheckDirty();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ClearEDs(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
			obj.ClearEDs();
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
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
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
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
			obj.GiveUp();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Dispose(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
			// After Dispose or RecycleSelf, the Lua-side reference still points at the same C#
			// object, because this function does nothing to invalidate it.
			obj.Dispose();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int RecycleSelf(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 1);
			obj.RecycleSelf();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_evting(IntPtr L)
	{
		// o is declared outside the try so the catch can hand the receiver it read to the error
		// helper.
		object o = null;

		try
		{
			// ToObject does no type check. If slot 1 holds some other object the cast throws, and
			// if it is nil the field read throws; both cases reach the catch.
			o = ToLua.ToObject(L, 1);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)o;
			System.Boolean ret = obj.evting;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			// The receiver and the nil-index message are handed to the helper, which uses them to
			// report the failure in Lua.
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index evting on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_hasDirty(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)o;
			// The field is read and pushed as a Lua boolean, one result.
			System.Boolean ret = obj.hasDirty;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hasDirty on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_evting(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)o;
			// Slot 2 holds the assigned value and must be a Lua boolean, so list.evting = 1 raises
			// an error.
			System.Boolean arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.evting = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index evting on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_hasDirty(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityBase.Event.EvtDataList obj = (UnityBase.Event.EvtDataList)o;
			// The same rule as set_evting applies: only a Lua boolean is accepted for hasDirty.
			System.Boolean arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.hasDirty = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hasDirty on a nil value");
		}
	}
}
