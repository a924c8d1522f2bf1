/*
 * Represents one named asset inside an AbCtrl bundle and hands loading, state and object lookup to
 * that bundle. It keeps its own reference count and forwards every add or remove to the bundle, so
 * the bundle's total moves with it.
 */
using UnityEngine;

namespace UnityBase.Res
{
    public class AbSubData
    {
        protected Object m_obj = null;
        protected int m_referCount = 0;//引用计数，决定卸载的
        protected string m_name;
        protected string m_extention;
        protected string m_resUrl = null;
        protected AbCtrl m_bundle = null;

        public AbSubData(AbCtrl bundle,string name,string ext)
        {
            m_bundle = bundle;
            m_referCount = 0;
            m_name = name;
            m_extention = ext;
            
        }
        public string name { 
            get { return m_name; } 
        }
        public int referCount { 
            get { return m_referCount; }
        }
        public string extention { 
            get { return m_extention; }
        }
        public AbCtrl bundle { 
            get { return m_bundle; }
        }
        public virtual string GetCompareFlag()//唯一的标示符 string比较
        {
            return m_name;
        }
        public virtual string resUrl
        {
            get
            {
                if (string.IsNullOrEmpty(m_resUrl))
                {
                    // Built once and cached. For example, bundle id "ui", name "btn" and ext "png"
                    // give "ui/btn.png". A later change to the bundle id is not reflected.
                    m_resUrl = m_bundle.id + "/" + m_name + "." + m_extention;
                }
                return m_resUrl;
            }
        }

        protected virtual Object DoGetResObj()
        {
            return m_bundle.DoGetSubObj(this);
        }

        public virtual Object obj
        {
            // Each read goes through the bundle, which fills m_obj on the first successful lookup.
            get { return DoGetResObj(); }
        }
        public virtual Object GetResObj()
        {
            return m_obj;
        }
        public virtual void SetResObj(Object value)
        {
            m_obj = value;
        }
        public virtual ResState state { get { return m_bundle.state; } }//资源状态
        public virtual bool isReady { 
            get { 
                return m_bundle.isReady; 
            }
        }
        public virtual string bundleName
        {
            get { return m_bundle.id; }
        }
        public virtual void TryLoad(OnResLoadEnd endFunc)
        {
            // Loads the whole bundle; there is no load for a single asset.
            m_bundle.Load(endFunc, false, null);
        }
        public virtual void CancelLoading(OnResLoadEnd endFunc)
        {
            m_bundle.CancelLoading(endFunc);
        }
        public virtual void AddResRefer()
        {
            m_referCount++;
            m_bundle.AddResRefer(this);
        }
        public virtual void RemoveResRefer()
        {
            m_referCount--;
            m_bundle.RemoveResRefer(this);
        }
        public virtual void Clear()
        {
            // Resets only this entry; the bundle's own count is not lowered here.
            SetResObj(null);
            m_referCount = 0;
        }
    }
}
