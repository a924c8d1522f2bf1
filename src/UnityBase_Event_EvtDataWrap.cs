/// <summary>
/// Exposes UnityBase.Event.EvtData to Lua through the ToLua binding layer. Register declares the
/// class, its methods and its fields as Lua properties, and each static callback below serves one
/// of them. Every callback reads its arguments from the Lua stack, calls or reads the C# object,
/// and pushes any result. The returned int is the number of values left for Lua. Exceptions are
/// caught inside each callback and passed to toluaL_exception instead of leaving the native-invoked
/// method.
/// </summary>
public class UnityBase_Event_EvtDataWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Declares EvtData with RecyclableObj as its Lua base class. Every registration up to
		// EndClass is attached to this class.
		L.BeginClass(typeof(UnityBase.Event.EvtData), typeof(UnityBase.ObjPool.RecyclableObj), null);
		L.RegFunction("Clear", new LuaInterface.LuaCSFunction(Clear));
		L.RegFunction("GiveUp", new LuaInterface.LuaCSFunction(GiveUp));
		L.RegFunction("ResetData", new LuaInterface.LuaCSFunction(ResetData));
		// New is a plain function, so it must be called with dot syntax. With colon syntax the
		// class table is passed as an argument and the zero-argument check in the constructor
		// rejects the call.
		L.RegFunction("New", new LuaInterface.LuaCSFunction(_CreateUnityBase_Event_EvtData));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// Each RegVar pairs a getter and a setter, so reading or assigning the field from Lua
		// calls the matching callback below.
		L.RegVar("callback", new LuaInterface.LuaCSFunction(get_callback), new LuaInterface.LuaCSFunction(set_callback));
		L.RegVar("attachParam", new LuaInterface.LuaCSFunction(get_attachParam), new LuaInterface.LuaCSFunction(set_attachParam));
		L.RegVar("once", new LuaInterface.LuaCSFunction(get_once), new LuaInterface.LuaCSFunction(set_once));
		L.RegVar("priority", new LuaInterface.LuaCSFunction(get_priority), new LuaInterface.LuaCSFunction(set_priority));
		// No setter is registered, which makes isClear read-only from Lua.
		L.RegVar("isClear", new LuaInterface.LuaCSFunction(get_isClear), null);
		L.EndClass();
	}

	/// <summary>
	/// Builds a new EvtData only when the Lua call passes no arguments. Any other argument count
	/// raises a Lua error instead.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateUnityBase_Event_EvtData(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				UnityBase.Event.EvtData obj = new UnityBase.Event.EvtData();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: UnityBase.Event.EvtData.New");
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
			// Exactly one argument, the EvtData itself, is accepted, so Lua must call obj:Clear()
			// with colon syntax. GiveUp and ResetData use the same check.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtData obj = (UnityBase.Event.EvtData)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtData>(L, 1);
			obj.Clear();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GiveUp(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// CheckObject raises an error unless index 1 holds an EvtData, so a wrong receiver
			// never reaches the call.
			UnityBase.Event.EvtData obj = (UnityBase.Event.EvtData)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtData>(L, 1);
			obj.GiveUp();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int ResetData(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityBase.Event.EvtData obj = (UnityBase.Event.EvtData)LuaInterface.ToLua.CheckObject<UnityBase.Event.EvtData>(L, 1);
			obj.ResetData();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_callback(System.IntPtr L)
	{
		// o is declared outside the try block so the catch block can pass it to toluaL_exception.
		// It stays null if ToObject returned nil.
		object o = null;

		try
		{
			// The getters do not check the argument count. If index 1 is nil, the cast yields
			// null, the field read throws, and the catch block reports it with the nil-index
			// message.
			o = LuaInterface.ToLua.ToObject(L, 1);
			UnityBase.Event.EvtCallback ret = ((UnityBase.Event.EvtData)o).callback;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index callback on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_attachParam(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			object ret = ((UnityBase.Event.EvtData)o).attachParam;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index attachParam on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_once(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			bool ret = ((UnityBase.Event.EvtData)o).once;
			// Booleans and integers are pushed with the raw Lua calls, while callback and
			// attachParam go through ToLua.Push.
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index once on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_priority(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			int ret = ((UnityBase.Event.EvtData)o).priority;
			LuaInterface.LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index priority on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_isClear(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			bool ret = ((UnityBase.Event.EvtData)o).isClear;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index isClear on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_callback(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UnityBase.Event.EvtData obj = (UnityBase.Event.EvtData)o;
			// CheckDelegate requires index 2 to be convertible to an EvtCallback and raises an
			// error otherwise.
			UnityBase.Event.EvtCallback arg0 = (UnityBase.Event.EvtCallback)LuaInterface.ToLua.CheckDelegate<UnityBase.Event.EvtCallback>(L, 2);
			obj.callback = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index callback on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_attachParam(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UnityBase.Event.EvtData obj = (UnityBase.Event.EvtData)o;
			// ToVarObject accepts a Lua value of any type, so attachParam can hold whatever Lua
			// assigns.
			object arg0 = LuaInterface.ToLua.ToVarObject(L, 2);
			obj.attachParam = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index attachParam on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_once(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UnityBase.Event.EvtData obj = (UnityBase.Event.EvtData)o;
			// luaL_checkboolean requires index 2 to be convertible to a bool for the once flag.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.once = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index once on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_priority(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UnityBase.Event.EvtData obj = (UnityBase.Event.EvtData)o;
			// The Lua number is cast to int, which truncates toward zero: 2.9 becomes 2 and -2.9
			// becomes -2.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.priority = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index priority on a nil value");
		}
	}
}
