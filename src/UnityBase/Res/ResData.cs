using System.Collections.Generic;

namespace UnityBase.Res
{
    public enum ResState
    {
        None,
        Loading,
        Loaded,
        Failed,
    }

    public delegate void OnResLoadEnd(ResData res);
    /// <summary>Progress of a batch: how many of total have ended.</summary>
    public delegate void OnBatchLoading(int done, int total);

    /// <summary>
    /// Where an asset path lives: the bundle id and the asset's name inside it.
    /// </summary>
    public class AbAssetNode
    {
        public string bundleUrl;
        public string assetName;
    }

    /// <summary>
    /// One loadable resource, kept by id in UB.resMgr. Loading goes through the manager, which
    /// reads the object; the callbacks waiting on a load run once it ends, loaded or failed. The
    /// reference count decides unloading: dropping to 0 clears the loaded object.
    /// </summary>
    public class ResData
    {
        protected int m_referCount;
        protected ResState m_state = ResState.None;
        protected object m_resObj;
        protected List<ResData> m_depended;
        protected List<OnResLoadEnd> m_endFuncs = new List<OnResLoadEnd>();

        public string id { get; internal set; }
        public int referCount
        {
            get { return m_referCount; }
        }
        public ResState state
        {
            get { return m_state; }
        }
        public bool isReady
        {
            get { return m_state == ResState.Loaded; }
        }

        public virtual List<ResData> GetDepends()
        {
            return null;
        }

        internal virtual void SetResObj(object value)
        {
            m_resObj = value;
        }

        /// <summary>
        /// Unloads the object; a later Load reads it again.
        /// </summary>
        public virtual void Clear()
        {
            m_resObj = null;
            m_state = ResState.None;
        }

        protected virtual void OnLoadSuc()
        {
        }

        /// <summary>
        /// Records a resource that needs this one.
        /// </summary>
        public void AddDepended(ResData user)
        {
            if (m_depended == null)
                m_depended = new List<ResData>();
            if (user != null && !m_depended.Contains(user))
                m_depended.Add(user);
        }

        public virtual void AddResRefer()
        {
            m_referCount++;
        }

        public virtual void RemoveResRefer()
        {
            m_referCount--;
            if (m_referCount == 0 && m_state == ResState.Loaded)
            {
                Clear();
            }
        }

        /// <summary>
        /// Loads this resource, its dependencies first. A loaded one calls endFunc at once. With
        /// async the load ends on a later frame; otherwise before this returns. depended, when
        /// given, is recorded as a user of this resource.
        /// </summary>
        public void Load(OnResLoadEnd endFunc, bool async, ResData depended)
        {
            AddDepended(depended);
            if (m_state == ResState.Loaded)
            {
                endFunc?.Invoke(this);
                return;
            }
            if (endFunc != null)
                m_endFuncs.Add(endFunc);
            if (!async)
            {
                DoLoad();
            }
            else if (m_state != ResState.Loading)
            {
                m_state = ResState.Loading;
                UB.resMgr.LoadAsync(this);
            }
        }

        public void CancelLoading(OnResLoadEnd endFunc)
        {
            m_endFuncs.Remove(endFunc);
        }

        internal void DoLoad()
        {
            if (m_state == ResState.Loaded)
                return;
            m_state = ResState.Loading;
            List<ResData> deps = GetDepends();
            if (deps != null)
            {
                for (int i = 0; i < deps.Count; i++)
                    deps[i].Load(null, false, this);
            }
            object obj = UB.resMgr.LoadResObj(this);
            SetResObj(obj);
            m_state = obj != null ? ResState.Loaded : ResState.Failed;
            if (obj != null)
                OnLoadSuc();
            else
                UB.LogError("ResData-Load: cannot load " + id);
            OnResLoadEnd[] funcs = m_endFuncs.ToArray();
            m_endFuncs.Clear();
            for (int i = 0; i < funcs.Length; i++)
                funcs[i](this);
        }
    }
}
