// Stand-in for the engine's player loop: a fixed time step per frame, the MonoBehaviour messages in the engine's order,
// coroutines, Invoke, and end-of-frame Destroy. The host (or a test) runs frames with EngineLoop.RunFrames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        // the clocks add up in double and are read as float, as the engine keeps them
        internal static double s_Time, s_UnscaledTime, s_FixedTime;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime => (float)s_FixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_End;
        public WaitForSecondsRealtime(float time) { m_End = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < m_End;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { progress = 1f; isDone = true; completed?.Invoke(this); }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }
    }

    /// <summary>The player loop. Each frame: Time advances by frameTime; Start; FixedUpdate (and physics); Update;
    /// coroutines and Invoke; LateUpdate; rendering hooks; end-of-frame coroutines; then what was destroyed goes.</summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Every frame moves the clocks forward by exactly this many seconds, however much real
        /// time passes, and with no upper cap. The engine instead measures each frame and clamps
        /// deltaTime at Time.maximumDeltaTime.
        /// </summary>
        public static float frameTime = 0.02f;
        /// <summary>Engine parts that act at the start of each frame, before Start and Update (async operations).</summary>
        public static event Action onEarlyUpdate;
        /// <summary>Engine parts that act after the scripts' FixedUpdate (physics).</summary>
        public static event Action onPhysics;
        /// <summary>Engine parts that act after LateUpdate (animation, rendering).</summary>
        public static event Action onRender;

        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> s_ToDestroy = new List<(Object, float)>();
        static readonly List<(MonoBehaviour mb, string name, float at, float repeat)> s_Invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Step(); }
        public static void RunSeconds(float seconds) => RunFrames(Mathf.CeilToInt(seconds / frameTime - 1e-4f));
        public static void RunUntil(Func<bool> done, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Step();
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.s_UnscaledTime += frameTime;
            Time.s_Time += Time.deltaTime;
            onEarlyUpdate?.Invoke();
            foreach (var b in Live()) if (!b.m_Started && b.isActiveAndEnabled) { b.m_Started = true; Invoke(b, "Start"); }
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                var dt = Time.deltaTime;
                // Only deltaTime is swapped while the fixed step runs. Time.time keeps the frame's
                // value inside FixedUpdate, whereas the engine returns Time.fixedTime there.
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var b in Live()) if (b.m_Started && b.isActiveAndEnabled) Invoke(b, "FixedUpdate");
                onPhysics?.Invoke();
                RunCoroutines(c => c.m_Wait is WaitForFixedUpdate);
                Time.deltaTime = dt;
            }
            foreach (var b in Live()) if (b.m_Started && b.isActiveAndEnabled) Invoke(b, "Update");
            RunCoroutines(c => !(c.m_Wait is WaitForEndOfFrame) && !(c.m_Wait is WaitForFixedUpdate));
            RunInvokes();
            foreach (var b in Live()) if (b.m_Started && b.isActiveAndEnabled) Invoke(b, "LateUpdate");
            onRender?.Invoke();
            RunCoroutines(c => c.m_Wait is WaitForEndOfFrame);
            // Objects are destroyed only here, after LateUpdate, the render hooks and the
            // end-of-frame coroutines. The engine destroys them after the Update loop and before
            // rendering, so render hooks and WaitForEndOfFrame code here still see objects
            // destroyed in the same frame.
            foreach (var d in s_ToDestroy.ToArray())
                if (d.at <= Time.time + 1e-5f) { s_ToDestroy.Remove(d); d.obj.DestroyNow(); }
        }

        /// <summary>A fresh scene, as a scene load leaves it: every root not kept by DontDestroyOnLoad is destroyed; the clock runs on.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.Roots()) if (!go.m_DontDestroy) go.DestroyNow();
            s_ToDestroy.RemoveAll(d => d.obj == null);
        }

        static Behaviour[] Live() => s_Behaviours.Where(b => !b.m_Destroyed).ToArray();

        internal static void ScheduleDestroy(Object obj, float t) => s_ToDestroy.Add((obj, Time.time + t));

        internal static void OnAdded(Behaviour b)
        {
            s_Behaviours.Add(b);
            if (b.gameObject.activeInHierarchy) Activate(b);
        }
        static void Activate(Behaviour b)
        {
            if (!b.m_Awoken) { b.m_Awoken = true; Invoke(b, "Awake"); }
            if (b.isActiveAndEnabled && !b.m_EnabledCalled) { b.m_EnabledCalled = true; Invoke(b, "OnEnable"); }
        }
        static void Deactivate(Behaviour b)
        {
            if (b.m_EnabledCalled) { b.m_EnabledCalled = false; Invoke(b, "OnDisable"); }
        }
        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b); else Deactivate(b);
        }
        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (var b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (!s_Behaviours.Contains(b)) { s_Behaviours.Add(b); }
                if (active && b.gameObject.activeInHierarchy) Activate(b);
                if (!active)
                {
                    Deactivate(b);
                    if (b is MonoBehaviour mb) StopAllCoroutines(mb);
                }
            }
        }
        internal static void OnDestroyed(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (b.gameObject.activeInHierarchy) Deactivate(b);
            if (b is MonoBehaviour mb) { StopAllCoroutines(mb); CancelInvoke(mb, null); }
            if (b.m_Awoken) Invoke(b, "OnDestroy");
            s_Behaviours.Remove(b);
        }

        /// <summary>Calls a message by name, public or not, as the engine does; an exception is logged and the loop goes on.</summary>
        public static object Invoke(Component target, string method, object arg = null)
        {
            var m = FindMethod(target.GetType(), method);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
                return result;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }
        public static bool HasMethod(Type type, string method) => FindMethod(type, method) != null;
        static MethodInfo FindMethod(Type type, string method)
        {
            if (s_Methods.TryGetValue((type, method), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
            return s_Methods[(type, method)] = m;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c) { if (c != null) { c.m_Done = true; s_Coroutines.Remove(c); } }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in s_Coroutines.Where(c => c.m_Owner == owner && c.m_Stack.Contains(routine)).ToArray()) StopCoroutine(owner, c);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_Coroutines.Where(c => c.m_Owner == owner).ToArray()) StopCoroutine(owner, c);
        }

        static void RunCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || !phase(c)) continue;
                if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; s_Coroutines.Remove(c); continue; }
                if (Ready(c)) Advance(c);
            }
        }
        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_WaitUntil - 1e-5f;
                case AsyncOperation op: return op.isDone;
                case Coroutine inner: return inner.m_Done;
                case IEnumerator e: return true;
                default: return true;
            }
        }
        static void Advance(Coroutine c)
        {
            while (c.m_Stack.Count > 0)
            {
                var top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; c.m_Stack.Clear(); break; }
                if (!more)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(top is CustomYieldInstruction))
                {
                    c.m_Stack.Push(nested);
                    if (nested is CustomYieldInstruction) { if (!nested.MoveNext()) { c.m_Stack.Pop(); continue; } c.m_Wait = nested; return; }
                    continue;
                }
                if (top is CustomYieldInstruction) { c.m_Wait = top; return; }
                c.m_Wait = y;
                if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) => s_Invokes.Add((mb, name, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour mb, string name) => s_Invokes.RemoveAll(i => i.mb == mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => s_Invokes.Any(i => i.mb == mb && i.name == name);
        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.at > Time.time + 1e-5f || !s_Invokes.Contains(inv)) continue;
                s_Invokes.Remove(inv);
                if (inv.mb == null) continue;
                if (inv.repeat >= 0) s_Invokes.Add((inv.mb, inv.name, inv.at + Mathf.Max(inv.repeat, 1e-5f), inv.repeat));
                if (inv.mb.isActiveAndEnabled || inv.mb.gameObject.activeInHierarchy) Invoke(inv.mb, inv.name);
            }
        }
    }
}
