/// <summary>
/// Binds UnityBase.Event.EvtMgr into Lua so scripts can create a manager, add and remove listeners,
/// raise events and run fetch handlers. Register lists the Lua names, and each callback turns Lua
/// stack values into C# arguments before calling the matching EvtMgr method. Overloads are told
/// apart by the number of values on the stack. Missing optional arguments are filled with null or 0
/// before the call. Listener methods push back the EvtData that On or Once returns. Event, Off and
/// the fetch registration methods return nothing to Lua.
/// </summary>
public class UnityBase_Event_EvtMgrWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// EvtMgr is declared with System.Object as its Lua base, so it inherits no members from
		// other bound classes.
		L.BeginClass(typeof(UnityBase.Event.EvtMgr), typeof(System.Object), null);
		L.RegFunction("Init", new LuaInterface.LuaCSFunction(Init));
		L.RegFunction("Clear", new LuaInterface.LuaCSFunction(Clear));
		L.RegFunction("On", new LuaInterface.LuaCSFunction(On));
		L.RegFunction("Off", new LuaInterface.LuaCSFunction(Off));
		L.RegFunction("Once", new LuaInterface.LuaCSFunction(Once));
		L.RegFunction("Event", new LuaInterface.LuaCSFunction(Event));
		L.RegFunction("GetFreeEvtCtrl", new LuaInterface.LuaCSFunction(GetFreeEvtCtrl));
		L.RegFunction("GetEvtDataList", new LuaInterface.LuaCSFunction(GetEvtDataList));
		L.RegFunction("RecycleEvtDataList", new LuaInterface.LuaCSFunction(RecycleEvtDataList));
		L.RegFunction("OnFetch", new LuaInterface.LuaCSFunction(OnFetch));
		L.RegFunction("OffFetch", new LuaInterface.LuaCSFunction(OffFetch));
		L.RegFunction("Fetch", new LuaInterface.LuaCSFunction(Fetch));
		L.RegFunction("GetFreeFetchCtrl", new LuaInterface.LuaCSFunction(GetFreeFetchCtrl));
		// New must be called with dot syntax. A colon call adds the class table as an argument and
		// fails the zero-argument check.
		L.RegFunction("New", new LuaInterface.LuaCSFunction(_CreateUnityBase_Event_EvtMgr));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateUnityBase_Event_EvtMgr(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only a call with no arguments constructs a manager. Any argument leads to
			// luaL_throw.
			if (count == 0)
			{
				UnityBase.Event.EvtMgr obj = new UnityBase.Event.EvtMgr();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: UnityBase.Event.EvtMgr.New");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Init(System.IntPtr L)
	{
		try
		{
			// Init and Clear take only the manager, so Lua calls them as mgr:Init() and
			// mgr:Clear().
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
			obj.Init();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Clear(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
			obj.Clear();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int On(System.IntPtr L)
	{
		try
		{
			// The stack size selects the overload. 3 means manager, event id and callback. 4 adds
			// an attach parameter. 5 adds a priority as well.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				// Trace for mgr:On(7, fn): count is 3, so this calls On(7, fn, null, 0). The
				// attach parameter defaults to null and the priority to 0.
				UnityBase.Event.EvtData o = obj.On(arg0, arg1, null, 0);
				LuaInterface.ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 4)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				// With four values, index 4 becomes the attach parameter through ToVarObject, so
				// it can be any Lua value, and the priority is still 0.
				object arg2 = LuaInterface.ToLua.ToVarObject(L, 4);
				UnityBase.Event.EvtData o = obj.On(arg0, arg1, arg2, 0);
				LuaInterface.ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 5)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				object arg2 = LuaInterface.ToLua.ToVarObject(L, 4);
				// The priority comes from a Lua number truncated to int. For example, mgr:On(7,
				// fn, p, 1.5) passes priority 1.
				int arg3 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
				UnityBase.Event.EvtData o = obj.On(arg0, arg1, arg2, arg3);
				LuaInterface.ToLua.PushObject(L, o);
				return 1;
			}

			// Calls with fewer than 3 or more than 5 values end here with a Lua error.
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtMgr.On");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Off(System.IntPtr L)
	{
		try
		{
			// Off needs exactly the manager, the event id and a callback. It is unlike OffFetch,
			// which takes only the id.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
			obj.Off(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Once(System.IntPtr L)
	{
		try
		{
			// Once dispatches on the same argument counts as On and uses the same null and 0
			// defaults for the attach parameter and priority.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				UnityBase.Event.EvtData o = obj.Once(arg0, arg1, null, 0);
				LuaInterface.ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 4)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				object arg2 = LuaInterface.ToLua.ToVarObject(L, 4);
				UnityBase.Event.EvtData o = obj.Once(arg0, arg1, arg2, 0);
				LuaInterface.ToLua.PushObject(L, o);
				return 1;
			}
			else if (count == 5)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallback arg1 = (UnityBase.Event.EvtCallback)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 3);
				object arg2 = LuaInterface.ToLua.ToVarObject(L, 4);
				int arg3 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
				UnityBase.Event.EvtData o = obj.Once(arg0, arg1, arg2, arg3);
				LuaInterface.ToLua.PushObject(L, o);
				return 1;
			}

			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtMgr.Once");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Event(System.IntPtr L)
	{
		try
		{
			// Event accepts 2 values (manager and id) or 3 values (with a payload). With only two,
			// null is passed as the payload.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				obj.Event(arg0, null);
				return 0;
			}
			else if (count == 3)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				object arg1 = LuaInterface.ToLua.ToVarObject(L, 3);
				obj.Event(arg0, arg1);
				return 0;
			}

			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtMgr.Event");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetFreeEvtCtrl(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
			// The EvtCtrl returned by the manager is pushed as a userdata object for Lua to use.
			UnityBase.Event.EvtCtrl o = obj.GetFreeEvtCtrl();
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetEvtDataList(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
			// GetEvtDataList and RecycleEvtDataList are exposed separately, and Lua holds the list
			// object between the two calls.
			UnityBase.Event.EvtDataList o = obj.GetEvtDataList();
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int RecycleEvtDataList(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
			// CheckObject requires index 2 to be an EvtDataList, so anything else raises an error
			// before RecycleEvtDataList runs.
			UnityBase.Event.EvtDataList arg0 = (UnityBase.Event.EvtDataList)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtDataList>(L, 2);
			obj.RecycleEvtDataList(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int OnFetch(System.IntPtr L)
	{
		try
		{
			// OnFetch takes 3 values (manager, id and a returning callback) or 4 values (with an
			// attach parameter), and a missing attach parameter becomes null. Unlike On, nothing
			// is pushed back to Lua.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				// The callback is checked against EvtCallbackReturn, the returning delegate type,
				// not EvtCallback.
				UnityBase.Event.EvtCallbackReturn arg1 = (UnityBase.Event.EvtCallbackReturn)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallbackReturn>(L, 3);
				obj.OnFetch(arg0, arg1, null);
				return 0;
			}
			else if (count == 4)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				UnityBase.Event.EvtCallbackReturn arg1 = (UnityBase.Event.EvtCallbackReturn)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallbackReturn>(L, 3);
				object arg2 = LuaInterface.ToLua.ToVarObject(L, 4);
				obj.OnFetch(arg0, arg1, arg2);
				return 0;
			}

			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtMgr.OnFetch");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int OffFetch(System.IntPtr L)
	{
		try
		{
			// OffFetch removes by id alone, so no callback argument is read.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.OffFetch(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Fetch(System.IntPtr L)
	{
		try
		{
			// Fetch accepts 2 or 3 values, passing null as the second argument to obj.Fetch when
			// index 3 is absent.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				object o = obj.Fetch(arg0, null);
				// The result is typed object, so it is pushed with the general ToLua.Push overload
				// instead of PushObject.
				LuaInterface.ToLua.Push(L, o);
				return 1;
			}
			else if (count == 3)
			{
				UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
				int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
				object arg1 = LuaInterface.ToLua.ToVarObject(L, 3);
				object o = obj.Fetch(arg0, arg1);
				LuaInterface.ToLua.Push(L, o);
				return 1;
			}

			// Any other argument count for Fetch raises a Lua error.
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UnityBase.Event.EvtMgr.Fetch");
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetFreeFetchCtrl(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtMgr obj = (UnityBase.Event.EvtMgr)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtMgr>(L, 1);
			// The FetchCtrl from GetFreeFetchCtrl is returned to Lua as a single value.
			UnityBase.Event.FetchCtrl o = obj.GetFreeFetchCtrl();
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
