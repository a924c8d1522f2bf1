// Stand-in for the engine's Android bridge (AndroidJavaClass/AndroidJavaObject): a plain device stand-in.
// Every call is logged with its method and arguments; a call that returns a value returns the type's default.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string m_ClassName;
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            Debug.Log($"[android] new {className}({Join(args)})");
        }
        static string Join(object[] args) => args == null ? "" : string.Join(", ", args.Select(a => a is object[] arr ? "[" + Join(arr) + "]" : a?.ToString() ?? "null"));
        void LogCall(string kind, string method, object[] args) => Debug.Log($"[android] {m_ClassName}.{kind} {method}({Join(args)})");

        public void Call(string methodName, params object[] args) => LogCall("Call", methodName, args);
        public T Call<T>(string methodName, params object[] args) { LogCall("Call", methodName, args); return default; }
        public T CallStatic<T>(string methodName, params object[] args) { LogCall("CallStatic", methodName, args); return default; }
        public T GetStatic<T>(string fieldName)
        {
            LogCall("GetStatic", fieldName, null);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(m_ClassName + "." + fieldName) : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
