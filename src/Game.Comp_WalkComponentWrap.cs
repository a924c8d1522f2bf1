/*
 * Exposes Game.Comp.WalkComponent to Lua scripts through ToLua, so scripts can create the
 * component, drive its movement methods and read or write its speed and isRun fields. Register
 * builds the Lua class table. Every other static method is a callback that Lua calls with the
 * receiver at stack slot 1 and the arguments after it. Each callback converts the Lua values to C#
 * types, calls the matching instance member and returns how many results it pushed. Overloads are
 * picked by the total stack count, and any C# exception becomes a Lua error instead of escaping
 * into native code.
 */
using System;
using LuaInterface;
using System.Collections.Generic;


public class Game_Comp_WalkComponentWrap
{
	/// <summary>
	/// Every registration has to sit between BeginClass and EndClass, because EndClass closes the
	/// class table that the RegFunction and RegVar calls fill.
	/// </summary>
	public static void Register(LuaState L)
	{
		// Passing FrameComponent as the base type lets Lua look up inherited members that are not
		// registered here through the base class's table.
		L.BeginClass(typeof(Game.Comp.WalkComponent), typeof(SceneBase.Components.FrameComponent), null);
		L.RegFunction("ResetData", new LuaCSFunction(ResetData));
		L.RegFunction("GiveUp", new LuaCSFunction(GiveUp));
		L.RegFunction("MoveDirectlyTo", new LuaCSFunction(MoveDirectlyTo));
		L.RegFunction("MoveDirectlyFromTo", new LuaCSFunction(MoveDirectlyFromTo));
		L.RegFunction("MoveByDirection", new LuaCSFunction(MoveByDirection));
		L.RegFunction("ReadyMove", new LuaCSFunction(ReadyMove));
		L.RegFunction("AddMovePt", new LuaCSFunction(AddMovePt));
		L.RegFunction("StartMove", new LuaCSFunction(StartMove));
		L.RegFunction("SetData", new LuaCSFunction(SetData));
		L.RegFunction("Update", new LuaCSFunction(Update));
		L.RegFunction("MoveEnd", new LuaCSFunction(MoveEnd));
		L.RegFunction("Stop", new LuaCSFunction(Stop));
		// Lua calls WalkComponent.New() with dot syntax, so it passes no receiver and the
		// constructor callback sees an empty stack.
		L.RegFunction("New", new LuaCSFunction(_CreateGame_Comp_WalkComponent));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// RegVar binds a getter and a setter callback to one name, so obj.speed in Lua reads
		// through get_speed and obj.speed = v writes through set_speed.
		L.RegVar("speed", new LuaCSFunction(get_speed), new LuaCSFunction(set_speed));
		L.RegVar("isRun", new LuaCSFunction(get_isRun), new LuaCSFunction(set_isRun));
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the static method as a native-callable callback, which ahead-of-time
	/// compiled builds need so Lua can call it through a function pointer.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateGame_Comp_WalkComponent(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Only the call with no arguments is accepted. Calling obj:New() with colon syntax
			// puts one value on the stack and falls through to the error below.
			if (count == 0)
			{
				Game.Comp.WalkComponent obj = new Game.Comp.WalkComponent();
				ToLua.PushObject(L, obj);
				// Lua C functions return the number of values they pushed; here that is the one
				// new component.
				return 1;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Game.Comp.WalkComponent.New");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ResetData(IntPtr L)
	{
		try
		{
			// The count includes the receiver, so exactly 1 means obj:ResetData() with no extra
			// arguments. Any other count raises a Lua error before the method runs.
			ToLua.CheckArgsCount(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
			obj.ResetData();
			// Zero results, so the Lua call returns nothing.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GiveUp(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
			obj.GiveUp();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int MoveDirectlyTo(IntPtr L)
	{
		try
		{
			// The count includes the receiver. For example, obj:MoveDirectlyTo(pos, 2.5) gives 3,
			// and adding a callback gives 4.
			int count = LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				// luaL_checknumber returns a double, and the cast narrows it to float, so very
				// precise Lua numbers lose precision.
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				obj.MoveDirectlyTo(arg0, arg1);
				return 0;
			}
			else if (count == 4)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				// CheckDelegate turns the Lua function at slot 4 into a MoveEndCallBack delegate,
				// and a value of the wrong type raises a Lua error.
				Game.Comp.MoveEndCallBack arg2 = (Game.Comp.MoveEndCallBack)ToLua.CheckDelegate<Game.Comp.MoveEndCallBack>(L, 4);
				obj.MoveDirectlyTo(arg0, arg1, arg2);
				return 0;
			}
			else if (count == 5)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				Game.Comp.MoveEndCallBack arg2 = (Game.Comp.MoveEndCallBack)ToLua.CheckDelegate<Game.Comp.MoveEndCallBack>(L, 4);
				// luaL_checkboolean raises a Lua error if slot 5 is not a boolean.
				bool arg3 = LuaDLL.luaL_checkboolean(L, 5);
				obj.MoveDirectlyTo(arg0, arg1, arg2, arg3);
				return 0;
			}

			// Counts outside 3 to 5, such as a call with only a position, end up here.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Game.Comp.WalkComponent.MoveDirectlyTo");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int MoveDirectlyFromTo(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Four values means receiver, start, end and speed. Each optional trailing argument,
			// first the callback and then the flag, adds one to the count.
			if (count == 4)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
				float arg2 = (float)LuaDLL.luaL_checknumber(L, 4);
				obj.MoveDirectlyFromTo(arg0, arg1, arg2);
				return 0;
			}
			else if (count == 5)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
				float arg2 = (float)LuaDLL.luaL_checknumber(L, 4);
				Game.Comp.MoveEndCallBack arg3 = (Game.Comp.MoveEndCallBack)ToLua.CheckDelegate<Game.Comp.MoveEndCallBack>(L, 5);
				obj.MoveDirectlyFromTo(arg0, arg1, arg2, arg3);
				return 0;
			}
			else if (count == 6)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				UnityEngine.Vector3 arg1 = ToLua.ToVector3(L, 3);
				float arg2 = (float)LuaDLL.luaL_checknumber(L, 4);
				Game.Comp.MoveEndCallBack arg3 = (Game.Comp.MoveEndCallBack)ToLua.CheckDelegate<Game.Comp.MoveEndCallBack>(L, 5);
				bool arg4 = LuaDLL.luaL_checkboolean(L, 6);
				obj.MoveDirectlyFromTo(arg0, arg1, arg2, arg3, arg4);
				return 0;
			}

			return LuaDLL.luaL_throw(L, "invalid arguments to method: Game.Comp.WalkComponent.MoveDirectlyFromTo");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int MoveByDirection(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Three values call the two-argument overload, and four add the trailing boolean.
			// There is no callback form for this method.
			if (count == 3)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				obj.MoveByDirection(arg0, arg1);
				return 0;
			}
			else if (count == 4)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				bool arg2 = LuaDLL.luaL_checkboolean(L, 4);
				obj.MoveByDirection(arg0, arg1, arg2);
				return 0;
			}

			return LuaDLL.luaL_throw(L, "invalid arguments to method: Game.Comp.WalkComponent.MoveByDirection");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReadyMove(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
			obj.ReadyMove();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddMovePt(IntPtr L)
	{
		try
		{
			// This expects the receiver and two numbers, so obj:AddMovePt(x, y) passes. A call
			// that leaves out y has a count of 2 and fails.
			ToLua.CheckArgsCount(L, 3);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
			obj.AddMovePt(arg0, arg1);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StartMove(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// The speed is required. The callback and the boolean are optional and are added in
			// that order, so the counts are 2, 3 or 4.
			if (count == 2)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
				obj.StartMove(arg0);
				return 0;
			}
			else if (count == 3)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
				Game.Comp.MoveEndCallBack arg1 = (Game.Comp.MoveEndCallBack)ToLua.CheckDelegate<Game.Comp.MoveEndCallBack>(L, 3);
				obj.StartMove(arg0, arg1);
				return 0;
			}
			else if (count == 4)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
				Game.Comp.MoveEndCallBack arg1 = (Game.Comp.MoveEndCallBack)ToLua.CheckDelegate<Game.Comp.MoveEndCallBack>(L, 3);
				bool arg2 = LuaDLL.luaL_checkboolean(L, 4);
				obj.StartMove(arg0, arg1, arg2);
				return 0;
			}

			return LuaDLL.luaL_throw(L, "invalid arguments to method: Game.Comp.WalkComponent.StartMove");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetData(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				// The path must already be a List<Vector3> object on the Lua side, because
				// CheckObject checks the value against that exact type and raises an error if it
				// does not match.
				List<UnityEngine.Vector3> arg0 = (List<UnityEngine.Vector3>)ToLua.CheckObject(L, 2, typeof(List<UnityEngine.Vector3>));
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				obj.SetData(arg0, arg1);
				return 0;
			}
			else if (count == 4)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				List<UnityEngine.Vector3> arg0 = (List<UnityEngine.Vector3>)ToLua.CheckObject(L, 2, typeof(List<UnityEngine.Vector3>));
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				Game.Comp.MoveEndCallBack arg2 = (Game.Comp.MoveEndCallBack)ToLua.CheckDelegate<Game.Comp.MoveEndCallBack>(L, 4);
				obj.SetData(arg0, arg1, arg2);
				return 0;
			}
			else if (count == 5)
			{
				Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
				List<UnityEngine.Vector3> arg0 = (List<UnityEngine.Vector3>)ToLua.CheckObject(L, 2, typeof(List<UnityEngine.Vector3>));
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				Game.Comp.MoveEndCallBack arg2 = (Game.Comp.MoveEndCallBack)ToLua.CheckDelegate<Game.Comp.MoveEndCallBack>(L, 4);
				bool arg3 = LuaDLL.luaL_checkboolean(L, 5);
				obj.SetData(arg0, arg1, arg2, arg3);
				return 0;
			}

			// Counts outside 3 to 5 reach this point. For example, obj:SetData(list) has a count
			// of 2.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Game.Comp.WalkComponent.SetData");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Update(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
			obj.Update();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int MoveEnd(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
			obj.MoveEnd();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Stop(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)ToLua.CheckObject<Game.Comp.WalkComponent>(L, 1);
			obj.Stop();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_speed(IntPtr L)
	{
		// o is declared outside the try so the catch can pass the receiver it read, possibly null,
		// to the error reporter.
		object o = null;

		try
		{
			// ToObject is used rather than CheckObject. With a nil receiver, obj is null, reading
			// obj.speed throws, and the catch reports the nil-index message.
			o = ToLua.ToObject(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)o;
			float ret = obj.speed;
			// The float speed is widened to a Lua number (double), and 1 result is returned.
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index speed on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isRun(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)o;
			// This follows the same path as get_speed. A nil receiver makes the field read throw,
			// and the catch turns that into a Lua error.
			bool ret = obj.isRun;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index isRun on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_speed(IntPtr L)
	{
		object o = null;

		try
		{
			// Slot 1 is the receiver and slot 2 is the assigned value, as in obj.speed = 3.
			o = ToLua.ToObject(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)o;
			// A non-number value raises a Lua error and leaves speed unchanged.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.speed = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index speed on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_isRun(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Game.Comp.WalkComponent obj = (Game.Comp.WalkComponent)o;
			// A non-boolean value, including nil, raises a Lua error instead of clearing the flag.
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.isRun = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index isRun on a nil value");
		}
	}
}
