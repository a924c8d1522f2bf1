using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// A pool of plain objects. Get hands back a released instance with its value fields put back to their initial values
/// (those of a new T), or a new T when none is free.
/// </summary>
public static class Pool<T> where T : class, new()
{
    private static readonly Stack<T> s_Free = new Stack<T>();
    private static readonly T s_Initial = new T();
    private static readonly FieldInfo[] s_Fields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .Where(f => f.FieldType.IsValueType || f.FieldType == typeof(string)).ToArray();

    public static T Get()
    {
        if (s_Free.Count == 0)
        {
            return new T();
        }
        T item = s_Free.Pop();
        foreach (var field in s_Fields)
        {
            field.SetValue(item, field.GetValue(s_Initial));
        }
        return item;
    }

    public static void Release(T item)
    {
        s_Free.Push(item);
    }
}
