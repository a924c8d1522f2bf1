// Stands in for ToLua's LuaState (LuaInterface): a real Lua 5.4 VM through KeraLua, with ToLua's module/class registration.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using NativeFunction = KeraLua.LuaFunction;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr luaState);

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t) { }
    }

    /// <summary>
    /// Only two of ToLua's options are defined here; its enum also has stop, restart, count and the
    /// pause and step-multiplier settings.
    /// </summary>
    public enum LuaGCOptions
    {
        LUA_GCCOLLECT = 2, LUA_GCSTEP = 5,
    }

    /// <summary>
    /// ToLua's LuaConst also holds its script folders and debugger switches; only openLuaSocket
    /// exists in this stub.
    /// </summary>
    public static class LuaConst
    {
        public static bool openLuaSocket = false;
    }

    public class LuaException : Exception
    {
        public LuaException(string msg) : base(msg) { }
    }

    /// <summary>
    /// One Lua VM. C# objects reach Lua as userdata holding an index into this state's object table;
    /// each registered class is a table that is also the metatable of its instances. Bound C#
    /// functions never raise Lua errors themselves (a longjmp must not cross managed frames): they
    /// return an error marker and a Lua-side wrapper raises it.
    /// </summary>
    public class LuaState
    {
        const string Prelude = @"
local ERR = {}
local function chk(a, ...)
  if rawequal(a, ERR) then error((...), 2) end
  return a, ...
end
local H = { ERR = ERR, cache = setmetatable({}, { __mode = 'v' }) }
function H.wrap(f) return function(...) return chk(f(...)) end end
function H.index(u, k)
  local c = getmetatable(u)
  local v = c[k]
  if v ~= nil then return v end
  local g = c['.get'][k]
  if g ~= nil then return g(u) end
end
function H.newindex(u, k, v)
  local c = getmetatable(u)
  local s = c['.set'][k]
  if s == nil then error(c['.name'] .. '.' .. tostring(k) .. ' does not exist or is read-only', 2) end
  return s(u, v)
end
function H.link(c, b)
  setmetatable(c, { __index = b })
  setmetatable(c['.get'], { __index = b['.get'] })
  setmetatable(c['.set'], { __index = b['.set'] })
end
function H.print(log)
  return function(...)
    local t = table.pack(...)
    for i = 1, t.n do t[i] = tostring(t[i]) end
    log(table.concat(t, '\t'))
  end
end
return H";

        static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();
        static readonly NativeFunction gcFunction = Gc;
        [ThreadStatic] internal static string pendingError;

        internal readonly Lua lua;
        internal int helperRef, errRef, cacheRef, tracebackRef, objectClassRef;
        readonly List<NativeFunction> keepAlive = new List<NativeFunction>();
        readonly Dictionary<Type, int> classRefs = new Dictionary<Type, int>();
        readonly Dictionary<Type, int> pushRefs = new Dictionary<Type, int>();
        readonly List<KeyValuePair<Type, Type>> bases = new List<KeyValuePair<Type, Type>>();
        readonly Stack<string> prefixes = new Stack<string>();
        readonly List<object> objs = new List<object>();
        readonly Stack<int> freeIdx = new Stack<int>();
        readonly Dictionary<object, int> objIdx = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<(IntPtr, Type), Delegate> delegates = new Dictionary<(IntPtr, Type), Delegate>();
        internal readonly Dictionary<Delegate, LuaFunction> delegateFuncs = new Dictionary<Delegate, LuaFunction>();
        readonly Dictionary<string, LuaFunction> funcs = new Dictionary<string, LuaFunction>();
        Func<string, byte[]> loader;

        public IntPtr Ptr => lua.Handle;

        /// <summary>
        /// Unlike ToLua's constructor, this one opens no tolua native library and adds no LuaConst
        /// folders to package.path, so require uses Lua's own defaults until AddLoader is called.
        /// </summary>
        public LuaState()
        {
            lua = new Lua(true);
            lua.Encoding = Encoding.UTF8;
            states[lua.Handle] = this;
            if (lua.LoadString(Prelude, "=LuaState") != LuaStatus.OK) throw new LuaException(lua.ToString(-1));
            lua.Call(0, 1);
            lua.PushCopy(-1); helperRef = lua.Ref(LuaRegistry.Index);
            lua.PushString("ERR"); lua.RawGet(-2); errRef = lua.Ref(LuaRegistry.Index);
            lua.PushString("cache"); lua.RawGet(-2); cacheRef = lua.Ref(LuaRegistry.Index);
            lua.PushString("print"); lua.RawGet(-2);
            PushFunction(Log, "print");
            lua.Call(1, 1);
            lua.SetGlobal("print");
            lua.Pop(1);
            lua.GetGlobal("debug"); lua.PushString("traceback"); lua.RawGet(-2);
            tracebackRef = lua.Ref(LuaRegistry.Index); lua.Pop(1);
            lua.NewTable();
            SetupClass("System.Object");
            objectClassRef = lua.Ref(LuaRegistry.Index);
        }

        static int Log(IntPtr L)
        {
            UnityEngine.Debug.Log(Lua.FromIntPtr(L).ToString(1, false));
            return 0;
        }

        internal static LuaState Get(IntPtr L)
        {
            if (states.TryGetValue(L, out var st)) return st;
            states.TryGetValue(Lua.FromIntPtr(L).MainThread.Handle, out st);
            return st;
        }

        public void LuaSetTop(int newTop) => lua.SetTop(newTop);

        /// <summary>
        /// ToLua's Start loads tolua.lua, its Lua-side class library. The scripts here use the
        /// bound classes directly, so the VM is ready as soon as it is built.
        /// </summary>
        public void Start() { }

        public void DoString(string chunk, string chunkName = "LuaState.cs")
        {
            int top = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, tracebackRef);
            if (lua.LoadBuffer(Encoding.UTF8.GetBytes(chunk), chunkName) != LuaStatus.OK || lua.PCall(0, 0, top + 1) != LuaStatus.OK)
            {
                string msg = lua.ToString(-1, false);
                lua.SetTop(top);
                throw new LuaException(msg);
            }
            lua.SetTop(top);
        }

        public int LuaGC(LuaGCOptions what, int data = 0) => lua.GarbageCollector((LuaGC)(int)what, data);

        public LuaFunction GetFunction(string name, bool beLogMiss = true)
        {
            int top = lua.GetTop();
            lua.PushGlobalTable();
            foreach (string part in name.Split('.'))
            {
                if (lua.Type(-1) != LuaType.Table) { lua.PushNil(); break; }
                lua.PushString(part); lua.RawGet(-2); lua.Remove(-2);
            }
            if (lua.Type(-1) != LuaType.Function)
            {
                lua.SetTop(top);
                if (beLogMiss) UnityEngine.Debug.LogWarning("Lua function " + name + " not exists");
                return null;
            }
            if (funcs.TryGetValue(name, out var f))
            {
                lua.RawGetInteger(LuaRegistry.Index, f.reference);
                bool same = lua.RawEqual(-1, -2);
                if (same) { lua.SetTop(top); return f; }
                lua.Pop(1);
            }
            f = new LuaFunction(this, lua.Ref(LuaRegistry.Index));
            funcs[name] = f;
            lua.SetTop(top);
            return f;
        }

        /// <summary>Makes require read through the given reader (after package.preload) instead of package.path.</summary>
        public void AddLoader(Func<string, byte[]> reader)
        {
            loader = reader;
            lua.GetGlobal("package"); lua.PushString("searchers"); lua.RawGet(-2);
            lua.RawGetInteger(-1, 1);
            lua.NewTable();
            lua.PushCopy(-2); lua.RawSetInteger(-2, 1);
            PushFunction(Search, "require");
            lua.RawSetInteger(-2, 2);
            lua.PushString("searchers"); lua.PushCopy(-2); lua.RawSet(-6);
            lua.Pop(4);
        }

        static int Search(IntPtr L)
        {
            var l = Lua.FromIntPtr(L);
            string name = l.ToString(1, false);
            byte[] bytes = Get(L).loader(name);
            if (bytes == null) { l.PushString("\n\tno file '" + name + "' through the loader"); return 1; }
            if (l.LoadBuffer(bytes, "@" + name) != LuaStatus.OK) { pendingError = l.ToString(-1, false); return 0; }
            l.PushString(name);
            return 2;
        }

        public void BeginPreLoad()
        {
            lua.GetGlobal("package"); lua.PushString("preload"); lua.RawGet(-2); lua.Remove(-2);
            prefixes.Push("");
        }

        public void EndPreLoad() { lua.Pop(1); prefixes.Pop(); }

        public void BeginModule(string name)
        {
            if (name == null) { lua.PushGlobalTable(); prefixes.Push(""); return; }
            lua.PushString(name);
            if (lua.RawGet(-2) != LuaType.Table)
            {
                lua.Pop(1); lua.NewTable();
                lua.PushString(name); lua.PushCopy(-2); lua.RawSet(-4);
            }
            prefixes.Push(prefixes.Peek() + name + ".");
        }

        public void EndModule()
        {
            lua.Pop(1);
            prefixes.Pop();
            if (prefixes.Count == 0) LinkClasses();
        }

        public int BeginClass(Type t, Type baseType, string name = null)
        {
            if (prefixes.Count == 0) throw new LuaException("BeginClass " + t.FullName + ": no module begun");
            lua.NewTable();
            SetupClass(t.FullName);
            lua.PushCopy(-1);
            int r = lua.Ref(LuaRegistry.Index);
            classRefs[t] = r;
            pushRefs.Clear();
            bases.Add(new KeyValuePair<Type, Type>(t, baseType ?? t.BaseType));
            lua.PushString(name ?? t.Name); lua.PushCopy(-2); lua.RawSet(-4);
            prefixes.Push(t.FullName + ".");
            return r;
        }

        public void EndClass() { lua.Pop(1); prefixes.Pop(); }

        /// <summary>Fills the class table on top of the stack with what its instances need as metatable.</summary>
        void SetupClass(string fullName)
        {
            lua.PushString(".name"); lua.PushString(fullName); lua.RawSet(-3);
            lua.PushString(".get"); lua.NewTable(); lua.RawSet(-3);
            lua.PushString(".set"); lua.NewTable(); lua.RawSet(-3);
            lua.RawGetInteger(LuaRegistry.Index, helperRef);
            lua.PushString("__index"); lua.PushString("index"); lua.RawGet(-3); lua.RawSet(-4);
            lua.PushString("__newindex"); lua.PushString("newindex"); lua.RawGet(-3); lua.RawSet(-4);
            lua.Pop(1);
            lua.PushString("__gc"); lua.PushCFunction(gcFunction); lua.RawSet(-3);
            lua.PushString("__tostring"); PushFunction(ToLua.op_ToString, fullName + ".__tostring"); lua.RawSet(-3);
        }

        /// <summary>Each class looks up what it lacks in the nearest base type that has a class; bases without one are skipped.</summary>
        void LinkClasses()
        {
            foreach (var kv in bases)
            {
                Type b = kv.Value;
                while (b != null && !classRefs.ContainsKey(b)) b = b.BaseType;
                if (b == null || b == kv.Key) continue;
                lua.RawGetInteger(LuaRegistry.Index, helperRef);
                lua.PushString("link"); lua.RawGet(-2);
                lua.RawGetInteger(LuaRegistry.Index, classRefs[kv.Key]);
                lua.RawGetInteger(LuaRegistry.Index, classRefs[b]);
                lua.Call(2, 0);
                lua.Pop(1);
            }
            bases.Clear();
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            lua.PushString(name);
            PushFunction(func, prefixes.Peek() + name);
            lua.RawSet(-3);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            foreach (var (key, f) in new[] { (".get", get), (".set", set) })
            {
                if (f == null) continue;
                lua.PushString(key); lua.RawGet(-2);
                lua.PushString(name); PushFunction(f, prefixes.Peek() + name); lua.RawSet(-3);
                lua.Pop(1);
            }
        }

        /// <summary>Pushes a Lua function that calls func and raises, as a Lua error naming fullName, what it reports.</summary>
        internal void PushFunction(LuaCSFunction func, string fullName)
        {
            NativeFunction tramp = L => Invoke(L, func, fullName);
            keepAlive.Add(tramp);
            lua.RawGetInteger(LuaRegistry.Index, helperRef);
            lua.PushString("wrap"); lua.RawGet(-2); lua.Remove(-2);
            lua.PushCFunction(tramp);
            lua.Call(1, 1);
        }

        static int Invoke(IntPtr L, LuaCSFunction func, string fullName)
        {
            pendingError = null;
            int n;
            try { n = func(L); }
            catch (Exception e) { pendingError = e.Message; n = 0; }
            if (pendingError == null) return n;
            string msg = pendingError;
            pendingError = null;
            if (!msg.Contains(fullName)) msg = fullName + ": " + msg;
            var l = Lua.FromIntPtr(L);
            l.RawGetInteger(LuaRegistry.Index, Get(L).errRef);
            l.PushString(msg);
            return 2;
        }

        internal void PushObject(Lua l, object o)
        {
            l.RawGetInteger(LuaRegistry.Index, cacheRef);
            if (objIdx.TryGetValue(o, out int idx))
            {
                if (l.RawGetInteger(-1, idx) == LuaType.UserData) { l.Remove(-2); return; }
                l.Pop(1);
            }
            if (freeIdx.Count > 0) { idx = freeIdx.Pop(); objs[idx] = o; }
            else { idx = objs.Count; objs.Add(o); }
            objIdx[o] = idx;
            Marshal.WriteInt32(l.NewUserData(4), idx);
            l.RawGetInteger(LuaRegistry.Index, ClassRef(o.GetType()));
            l.SetMetaTable(-2);
            l.PushCopy(-1); l.RawSetInteger(-3, idx);
            l.Remove(-2);
        }

        int ClassRef(Type t)
        {
            if (pushRefs.TryGetValue(t, out int r)) return r;
            r = objectClassRef;
            for (Type x = t; x != null; x = x.BaseType)
                if (classRefs.TryGetValue(x, out int found)) { r = found; break; }
            pushRefs[t] = r;
            return r;
        }

        /// <summary>The C# object of one of this state's userdata, or null for any other value.</summary>
        internal object ToObject(Lua l, int index)
        {
            if (l.Type(index) != LuaType.UserData || !l.GetMetaTable(index)) return null;
            l.PushString(".name");
            bool ours = l.RawGet(-2) != LuaType.Nil;
            l.Pop(2);
            return ours ? objs[Marshal.ReadInt32(l.ToUserData(index))] : null;
        }

        static int Gc(IntPtr L)
        {
            var st = Get(L);
            IntPtr p = Lua.FromIntPtr(L).ToUserData(1);
            if (st == null || p == IntPtr.Zero) return 0;
            int idx = Marshal.ReadInt32(p);
            object o = st.objs[idx];
            if (o != null && st.objIdx.TryGetValue(o, out int cur) && cur == idx) st.objIdx.Remove(o);
            st.objs[idx] = null;
            st.freeIdx.Push(idx);
            return 0;
        }

        /// <summary>The delegate of type t for the Lua function at index; the same function gives the same delegate.</summary>
        internal Delegate GetDelegate(Lua l, int index, Type t)
        {
            var key = (l.ToPointer(index), t);
            if (delegates.TryGetValue(key, out var d)) return d;
            if (!ToLua.delegateFactories.TryGetValue(t, out var make)) throw new LuaException("no delegate factory for " + t.FullName);
            l.PushCopy(index);
            var f = new LuaFunction(this, l.Ref(LuaRegistry.Index));
            d = make(f);
            delegates[key] = d;
            delegateFuncs[d] = f;
            return d;
        }
    }
}
