using System.Collections.Generic;
using UnityBase.ObjPool;
using SceneBase.Components;

namespace SceneBase.SceneObjects
{
    /// <summary>
    /// Holds components by name. Components come from and go back to the scene object manager's
    /// pool; the name, not the type, is the key, so one type may be added under several names.
    /// </summary>
    public class ComponentObject : RecyclableObj
    {
        private Dictionary<string, Component> m_Comps = new Dictionary<string, Component>();
        private List<string> m_TmpNames = new List<string>();

        /// <summary>
        /// Adds a pooled component under the name; a component already under that name is removed
        /// first.
        /// </summary>
        public T AddComponent<T>(string name) where T : Component, new()
        {
            RemoveComponent(name);
            T comp = GI.soMgr.GetFreeComp<T>();
            // The pool's ResetData blanked the name, so it is set again on every add.
            comp.compName = name;
            comp.owner = this;
            m_Comps[name] = comp;
            comp.Added();
            return comp;
        }

        /// <summary>
        /// Returns the component under the name when it is a T; otherwise adds one.
        /// </summary>
        public T GetAddComponent<T>(string name) where T : Component, new()
        {
            T comp = GetComponent(name) as T;
            if (comp != null)
            {
                return comp;
            }
            return AddComponent<T>(name);
        }

        public Component GetComponent(string name)
        {
            Component comp = null;
            if (name != null)
            {
                m_Comps.TryGetValue(name, out comp);
            }
            return comp;
        }

        /// <summary>
        /// Calls Removed, then gives the component back to the pool.
        /// </summary>
        public void RemoveComponent(string name)
        {
            Component comp = GetComponent(name);
            if (comp == null)
            {
                return;
            }
            m_Comps.Remove(name);
            comp.Removed();
            comp.owner = null;
            GI.soMgr.RecycleComp(comp);
        }

        public void RemoveAllComponents()
        {
            // Names are copied first because a Removed may add or remove other components.
            m_TmpNames.Clear();
            m_TmpNames.AddRange(m_Comps.Keys);
            for (int i = 0; i < m_TmpNames.Count; i++)
            {
                RemoveComponent(m_TmpNames[i]);
            }
            m_TmpNames.Clear();
        }

        public override void ResetData()
        {
            RemoveAllComponents();
            base.ResetData();
        }

        public override void GiveUp()
        {
            RemoveAllComponents();
            base.GiveUp();
        }
    }
}
