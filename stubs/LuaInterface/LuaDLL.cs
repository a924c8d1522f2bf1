// Stands in for ToLua's LuaDLL (the native tolua library's calls) over KeraLua: only the calls the wraps and LuaMgr make.
using System;
using KeraLua;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L) => Lua.FromIntPtr(L).GetTop();

        public static void lua_pushboolean(IntPtr L, bool value) => Lua.FromIntPtr(L).PushBoolean(value);
        public static void lua_pushnumber(IntPtr L, double value) => Lua.FromIntPtr(L).PushNumber(value);
        public static void lua_pushinteger(IntPtr L, long value) => Lua.FromIntPtr(L).PushInteger(value);

        public static void lua_pushstring(IntPtr L, string value)
        {
            var l = Lua.FromIntPtr(L);
            if (value == null) l.PushNil(); else l.PushString(value);
        }

        public static void lua_setglobal(IntPtr L, string name) => Lua.FromIntPtr(L).SetGlobal(name);

        /// <summary>Raises a Lua error with msg once the bound function returns.</summary>
        public static int luaL_throw(IntPtr L, string msg)
        {
            LuaState.pendingError = msg;
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e) => luaL_throw(L, e.Message);

        /// <summary>A property accessor's failure: msg when the object was nil, else the exception's message.</summary>
        public static int toluaL_exception(IntPtr L, Exception e, object o, string msg)
            => luaL_throw(L, o == null && msg != null ? msg : e.Message);

        public static double luaL_checknumber(IntPtr L, int stackPos)
        {
            var l = Lua.FromIntPtr(L);
            double? d = l.ToNumberX(stackPos);
            if (d == null) throw ToLua.ArgError(l, stackPos, "number");
            return d.Value;
        }

        public static bool luaL_checkboolean(IntPtr L, int stackPos)
        {
            var l = Lua.FromIntPtr(L);
            if (l.Type(stackPos) != LuaType.Boolean) throw ToLua.ArgError(l, stackPos, "boolean");
            return l.ToBoolean(stackPos);
        }

        /// <summary>socket.core stand-in: the module table, with no sockets behind it.</summary>
        public static int luaopen_socket_core(IntPtr L) => OpenStandIn(L, "LuaSocket stand-in");

        /// <summary>mime.core stand-in: the module table, with no codecs behind it.</summary>
        public static int luaopen_mime_core(IntPtr L) => OpenStandIn(L, "MIME stand-in");

        static int OpenStandIn(IntPtr L, string version)
        {
            var l = Lua.FromIntPtr(L);
            l.NewTable();
            l.PushString("_VERSION"); l.PushString(version); l.RawSet(-3);
            return 1;
        }
    }
}
