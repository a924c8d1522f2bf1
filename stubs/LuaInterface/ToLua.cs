// Stands in for ToLua's ToLua/LuaFunction/LuaTable: moving C# values, objects and delegates across the Lua stack.
using System;
using System.Collections.Generic;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class ToLua
    {
        /// <summary>How a Lua function becomes a delegate of each type; filled by the game's DelegateFactory.</summary>
        public static readonly Dictionary<Type, Func<LuaFunction, Delegate>> delegateFactories = new Dictionary<Type, Func<LuaFunction, Delegate>>();

        internal static LuaException ArgError(Lua l, int pos, string expected)
            => new LuaException("bad argument #" + pos + " (" + expected + " expected, got " + l.TypeName(l.Type(pos)) + ")");

        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            LuaDLL.lua_pushstring(L, o != null ? o.ToString() : "null");
            return 1;
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count) throw new LuaException("no overload for method takes '" + n + "' arguments");
        }

        public static object CheckObject<T>(IntPtr L, int stackPos) where T : class => CheckObject(L, stackPos, typeof(T));

        /// <summary>The object at stackPos if it is a t (nil gives null), else an argument error.</summary>
        public static object CheckObject(IntPtr L, int stackPos, Type t)
        {
            var l = Lua.FromIntPtr(L);
            if (l.IsNoneOrNil(stackPos)) return null;
            object o = ToObject(L, stackPos);
            if (o != null && t.IsInstanceOfType(o)) return o;
            throw ArgError(l, stackPos, t.FullName);
        }

        public static string CheckString(IntPtr L, int stackPos)
        {
            var l = Lua.FromIntPtr(L);
            switch (l.Type(stackPos))
            {
                case LuaType.Nil: return null;
                case LuaType.String:
                case LuaType.Number: return l.ToString(stackPos, false);
                default: throw ArgError(l, stackPos, "string");
            }
        }

        public static Delegate CheckDelegate<T>(IntPtr L, int stackPos)
        {
            var l = Lua.FromIntPtr(L);
            LuaType t = l.Type(stackPos);
            if (t == LuaType.Nil || t == LuaType.None) return null;
            if (t == LuaType.Function) return LuaState.Get(L).GetDelegate(l, stackPos, typeof(T));
            if (ToObject(L, stackPos) is T d) return (Delegate)(object)d;
            throw ArgError(l, stackPos, typeof(T).FullName);
        }

        public static object ToObject(IntPtr L, int stackPos) => LuaState.Get(L).ToObject(Lua.FromIntPtr(L), stackPos);

        /// <summary>Any Lua value as C#: integers as long, other numbers as double, functions and tables by reference.</summary>
        public static object ToVarObject(IntPtr L, int stackPos)
        {
            var l = Lua.FromIntPtr(L);
            switch (l.Type(stackPos))
            {
                case LuaType.Boolean: return l.ToBoolean(stackPos);
                // An integer value comes back as a long here, unlike ToLua, whose ToVarObject
                // returns every Lua number as a double.
                case LuaType.Number: return l.IsInteger(stackPos) ? l.ToInteger(stackPos) : (object)l.ToNumber(stackPos);
                case LuaType.String: return l.ToString(stackPos, false);
                case LuaType.UserData: return ToObject(L, stackPos);
                case LuaType.Function:
                case LuaType.Table:
                    l.PushCopy(stackPos);
                    int r = l.Ref(LuaRegistry.Index);
                    return l.Type(stackPos) == LuaType.Function ? new LuaFunction(LuaState.Get(L), r) : (object)new LuaTable(LuaState.Get(L), r);
                default: return null;
            }
        }

        /// <summary>A table {x=, y=, z=} (or a boxed Vector3 userdata) as a Vector3; anything else is zero.</summary>
        public static Vector3 ToVector3(IntPtr L, int stackPos)
        {
            var l = Lua.FromIntPtr(L);
            if (l.Type(stackPos) != LuaType.Table) return ToObject(L, stackPos) is Vector3 v ? v : Vector3.zero;
            int t = l.AbsIndex(stackPos);
            float[] xyz = new float[3];
            string[] keys = { "x", "y", "z" };
            for (int i = 0; i < 3; i++)
            {
                l.PushString(keys[i]); l.RawGet(t);
                xyz[i] = (float)l.ToNumber(-1);
                l.Pop(1);
            }
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }

        public static void PushObject(IntPtr L, object o)
        {
            var l = Lua.FromIntPtr(L);
            if (o == null) l.PushNil(); else LuaState.Get(L).PushObject(l, o);
        }

        /// <summary>A delegate made from a Lua function goes back as that function.</summary>
        public static void Push(IntPtr L, Delegate d)
        {
            if (d != null && LuaState.Get(L).delegateFuncs.TryGetValue(d, out var f)) f.Push(L);
            else PushObject(L, d);
        }

        public static void Push(IntPtr L, object o)
        {
            var l = Lua.FromIntPtr(L);
            switch (o)
            {
                case null: l.PushNil(); break;
                case bool b: l.PushBoolean(b); break;
                case string s: l.PushString(s); break;
                case int or long or short or byte or sbyte or ushort or uint: l.PushInteger(Convert.ToInt64(o)); break;
                case float or double: l.PushNumber(Convert.ToDouble(o)); break;
                case Vector3 v:
                    // A Vector3 goes to Lua as a plain table with fields x, y and z and no
                    // metatable, unlike ToLua, whose pushed Vector3 carries the Lua-side Vector3
                    // metatable so its methods and operators work.
                    l.NewTable();
                    l.PushNumber(v.x); l.SetField(-2, "x");
                    l.PushNumber(v.y); l.SetField(-2, "y");
                    l.PushNumber(v.z); l.SetField(-2, "z");
                    break;
                case LuaBaseRef r: r.Push(L); break;
                case Delegate d: Push(L, d); break;
                default: PushObject(L, o); break;
            }
        }
    }

    /// <summary>A Lua value held in the registry so C# can keep it.</summary>
    public class LuaBaseRef : IDisposable
    {
        internal readonly LuaState state;
        internal int reference;

        internal LuaBaseRef(LuaState state, int reference) { this.state = state; this.reference = reference; }

        internal void Push(IntPtr L) => Lua.FromIntPtr(L).RawGetInteger(LuaRegistry.Index, reference);

        public virtual void Dispose()
        {
            if (reference > 0) state.lua.Unref(LuaRegistry.Index, reference);
            reference = 0;
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, int reference) : base(state, reference) { }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(LuaState state, int reference) : base(state, reference) { }

        public void Call(params object[] args) => LazyCall(args);

        /// <summary>Calls the function (protected) and returns all its results; a Lua error becomes a LuaException.</summary>
        public object[] LazyCall(params object[] args)
        {
            Lua l = state.lua;
            IntPtr L = l.Handle;
            args = args ?? Array.Empty<object>();
            int top = l.GetTop();
            l.RawGetInteger(LuaRegistry.Index, state.tracebackRef);
            Push(L);
            foreach (object a in args) ToLua.Push(L, a);
            if (l.PCall(args.Length, -1, top + 1) != LuaStatus.OK)
            {
                string msg = l.ToString(-1, false) ?? "(error object is a " + l.TypeName(l.Type(-1)) + ")";
                l.SetTop(top);
                throw new LuaException(msg);
            }
            var results = new object[l.GetTop() - top - 1];
            for (int i = 0; i < results.Length; i++) results[i] = ToLua.ToVarObject(L, top + 2 + i);
            l.SetTop(top);
            return results;
        }
    }
}
