/*
 * Each public call goes to one of two controllers. On, Once, Off and Event go to the EvtCtrl, and
 * OnFetch, OffFetch and Fetch go to the FetchCtrl. The constructor calls Init, which takes both
 * controllers from UB.objPool, so UB.objPool must be set before an EvtMgr is made; UB.InstMgrs
 * creates it first. EvtDataList objects are kept in this manager's own stack, not in UB.objPool.
 */
using System.Collections.Generic;

namespace UnityBase.Event
{
    /// <summary>
    /// The global event hub (UB.evtMgr): one EvtCtrl for events, one FetchCtrl for fetches, and
    /// the pools the per-object controllers are taken from.
    /// </summary>
    public class EvtMgr
    {
        protected EvtCtrl m_evtCtrl;
        protected FetchCtrl m_fetchCtrl;
        protected Stack<EvtDataList> m_listPool = new Stack<EvtDataList>();

        public EvtMgr()
        {
            Init();
        }

        /// <summary>
        /// Takes the two controllers from the pool; they stay for the manager's life.
        /// </summary>
        public void Init()
        {
            // UB.Init calls Init again after the constructor has, and the null checks keep that
            // second call from replacing controllers that may already hold listeners.
            if (m_evtCtrl == null)
                m_evtCtrl = GetFreeEvtCtrl();
            if (m_fetchCtrl == null)
                m_fetchCtrl = GetFreeFetchCtrl();
        }

        public void Clear()
        {
            // Clear keeps both controllers; it does not give them back to the pool.
            m_evtCtrl.Clear();
            m_fetchCtrl.Clear();
        }

        public EvtData On(int id, EvtCallback listener, object attachParam = null, int priority = 0)
        {
            // Passing false for the fourth argument makes this a lasting listener; Once goes to
            // the controller's own Once instead.
            return m_evtCtrl.On(id, listener, attachParam, false, priority);
        }

        public EvtData Once(int id, EvtCallback listener, object attachParam = null, int priority = 0)
        {
            return m_evtCtrl.Once(id, listener, attachParam, priority);
        }

        public void Off(int id, EvtCallback listener)
        {
            m_evtCtrl.Off(id, listener);
        }

        public void Event(int id, object value = null)
        {
            m_evtCtrl.Event(id, value);
        }

        public void OnFetch(int id, EvtCallbackReturn listener, object attachParam = null)
        {
            m_fetchCtrl.OnFetch(id, listener, attachParam);
        }

        public void OffFetch(int id)
        {
            m_fetchCtrl.OffFetch(id);
        }

        public object Fetch(int id, object value = null)
        {
            return m_fetchCtrl.Fetch(id, value);
        }

        public EvtCtrl GetFreeEvtCtrl()
        {
            return UB.objPool.GetObj<EvtCtrl>();
        }

        public FetchCtrl GetFreeFetchCtrl()
        {
            return UB.objPool.GetObj<FetchCtrl>();
        }

        public EvtDataList GetEvtDataList()
        {
            // An empty stack makes a new list, so this never returns null.
            return m_listPool.Count > 0 ? m_listPool.Pop() : new EvtDataList();
        }

        public void RecycleEvtDataList(EvtDataList list)
        {
            if (list == null)
                return;
            // A list is reset when it is pushed, not when it is popped, so GetEvtDataList hands
            // out a list as ResetData left it.
            list.ResetData();
            m_listPool.Push(list);
        }
    }
}
