/*
 * Holds one loaded asset bundle, the array of assets taken from it, and a dependency list built on
 * first use. SetResObj accepts either the bundle alone or a two-element array of bundle and
 * assets, and the lookups by type and name scan that asset array. Clear unloads the bundle
 * together with every asset loaded from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityBase.Res
{
    public class AbData : ResData
    {
        protected Object[] m_subObjs = null;
        protected AssetBundle m_ab = null;
        protected List<ResData> m_depends=null;
        public AbData()
        { 
        }
        public override List<ResData> GetDepends()
        {
            // The list is built once, on the first call. Each dependency name is resolved through
            // the resource manager, and that dependency is told this bundle depends on it. If the
            // manager returns null, the list stays null and the next call asks again.
            if (m_depends==null)
            {
                string[] deps = UB.resMgr.GetDepends(this);
                if (deps != null)
                {
                    m_depends = new List<ResData>();
                    for (int i = 0; i < deps.Length; i++)
                    {
                        ResData data = UB.resMgr.GetResData(deps[i]);
                        m_depends.Add(data);
                        data.AddDepended(this);
                    }
                }
            }
            return m_depends;

        }
        internal override void SetResObj(object value)
        {
            base.SetResObj(value);
            if (value == null)
                return;
            if (value is AssetBundle)
            {
                m_ab = value as AssetBundle;
                return;
            }
            // In the array form, element 0 is the bundle and element 1 the asset array. Values of
            // other types are only stored by the base class.
            if (value is object[])
            {
                object[] objs = value as object[];
                m_ab = objs[0] as AssetBundle;
                m_subObjs = objs[1] as Object[];
            }
        }
        public virtual T GetSubObj<T>(string resName = null) where T : Object
        {
            if (m_subObjs == null)
            {
                return null;
            }
            for (int i = 0; i < m_subObjs.Length; i++)
            {
                // The match is on exact runtime type, so an asset whose type derives from T is
                // skipped. With no name, the first asset of that type is returned.
                if (typeof(T) != m_subObjs[i].GetType())
                    continue;
                if (!string.IsNullOrEmpty(resName))
                { 
                    if (resName == m_subObjs[i].name)
                    {
                        return m_subObjs[i] as T;
                    }
                }
                else
                {
                    return m_subObjs[i] as T;
                }
            }
            return null;
        }

        public virtual Object GetSubObj(System.Type type, string resName = null)
        {
            if (m_subObjs == null)
            {
                return null;
            }
            for (int i = 0; i < m_subObjs.Length; i++)
            {
                if (type != m_subObjs[i].GetType())
                    continue;
                if (!string.IsNullOrEmpty(resName))
                {
                    if (resName == m_subObjs[i].name)
                    {
                        return m_subObjs[i] ;
                    }
                }
                else
                {
                    return m_subObjs[i] ;
                }
            }
            return null;
        }
        public override void Clear()
        {
            //清理ab
            if (m_ab != null)
            {
                //true->unload assets
                m_ab.Unload(true);
                m_ab = null;
            }
            m_subObjs = null;
            base.Clear();
        }

        protected override void OnLoadSuc()
        {
        }

        public void PrintAll()
        {
            // Logs at error level, one line per asset, with its name and runtime type.
            foreach(Object obj in m_subObjs)
            {
                Debug.LogError(string.Format("资源:{0},type:{1}",obj.name,obj.GetType()));
            }
        }
    }
}
