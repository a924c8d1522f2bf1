/*
 * Free objects are kept in stacks keyed by their runtime type, so a subclass goes back to its own
 * stack, and GetObj<U> reuses only objects whose exact type is U. The inPool flag is set on
 * recycle and cleared on pop, which turns a second RecycleObj of the same object into a no-op.
 * ObjCon is a simpler list-backed pool with neither a reset nor that flag.
 */
using System;
using System.Collections.Generic;

namespace UnityBase.ObjPool
{
    /// <summary>
    /// One stack of free objects per runtime type.
    /// </summary>
    public class ObjTypePool<T> where T : RecyclableObj
    {
        protected Dictionary<Type, Stack<T>> m_pools = new Dictionary<Type, Stack<T>>();

        public U GetObj<U>() where U : T, new()
        {
            T obj = Pop(typeof(U));
            // Reused or new, every object gets OnRecycleUse before it is handed out.
            U u = obj != null ? (U)obj : new U();
            u.OnRecycleUse();
            return u;
        }

        public T GetObj(Type t)
        {
            T obj = Pop(t);
            if (obj == null)
            {
                // If t has no public parameterless constructor, this throws. If t does not derive
                // from T, the cast throws.
                obj = (T)Activator.CreateInstance(t);
            }
            obj.OnRecycleUse();
            return obj;
        }

        public void RecycleObj(T obj)
        {
            if (obj == null || obj.inPool)
            {
                return;
            }
            // The object is reset as it goes into the pool, not when it is handed out again.
            obj.ResetData();
            obj.inPool = true;
            Stack<T> stack = null;
            if (!m_pools.TryGetValue(obj.GetType(), out stack))
            {
                stack = new Stack<T>();
                m_pools.Add(obj.GetType(), stack);
            }
            stack.Push(obj);
        }

        protected T Pop(Type t)
        {
            Stack<T> stack = null;
            if (!m_pools.TryGetValue(t, out stack) || stack.Count == 0)
            {
                return null;
            }
            T obj = stack.Pop();
            obj.inPool = false;
            return obj;
        }
    }

    /// <summary>
    /// A plain pool of one kind: GetObj takes the last one put back, or makes a new one when empty.
    /// </summary>
    public class ObjCon<T> : List<T> where T : new()
    {
        public T GetObj()
        {
            if (Count == 0)
            {
                return new T();
            }
            // The last element is taken so that removing it does not shift the rest of the list.
            T obj = this[Count - 1];
            RemoveAt(Count - 1);
            return obj;
        }

        public void RecycleObj(T obj)
        {
            // obj is stored as it is, with no reset.
            Add(obj);
        }
    }
}
