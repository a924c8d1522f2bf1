/*
 * Registers at most one value-returning callback per integer id, so callers can request a value by
 * id, where EvtCtrl allows many listeners per id. Each registration is a pooled FetchData holding
 * the callback and an attached parameter. OffFetch, clearing, reset and give-up dispose those
 * entries. Fetch yields null when no dictionary exists, when the id is not registered, or when the
 * stored callback is null.
 */
using System.Collections.Generic;
using UnityBase.ObjPool;

namespace UnityBase.Event {
    /// <summary>
    /// 简易的数据请求控制器 -- 开关数据请求请求函数
    /// </summary>
    public class FetchCtrl : RecyclableObj {
        protected Dictionary<int,FetchData> m_returnDic;

        public void OnFetch(int id, EvtCallbackReturn listener, object attachParam = null) {
            if (listener == null) {
                UB.LogError("EventMgr-OnFetch: listener was null");
                return;
            }
            if (m_returnDic == null) {
                m_returnDic = new Dictionary<int, FetchData>();
            }
            FetchData fd = null;
            // A second registration for the same id logs an error but still overwrites that
            // entry's callback and parameter.
            if (m_returnDic.TryGetValue(id,out fd)) {
                UB.LogError("EventMgr-OnFetch: repeat");
            } else {
                fd = UB.objPool.GetObj<FetchData>();
                m_returnDic.Add(id,fd);
            }
            fd.callback = listener;
            fd.attachParam = attachParam;
        }

        public void OffFetch(int id) {
            if (m_returnDic == null) {
                return;
            }
            FetchData fd = null;
            if (!m_returnDic.TryGetValue(id,out fd)) {
                return;
            }
            // The entry leaves the dictionary before it is disposed, so the map never holds a
            // recycled entry.
            m_returnDic.Remove(id);
            if (fd != null) {
                fd.Dispose();
            }
        }

        public object Fetch(int id, object value = null) {
            if (m_returnDic == null) {
                return null;
            }
            FetchData fd = null;
            if (m_returnDic.TryGetValue(id, out fd)) {
                // The stored attachParam is passed as the second argument, next to the caller's
                // value.
                return fd.callback?.Invoke(value, fd.attachParam);
            } else {
                // A missing id logs a warning and returns null; with no dictionary at all, null is
                // returned without a warning.
                UB.LogWarn("EventMgr - OffFatch: listener was null");
                return null;
            }
        }

        public void ClearFetchDatas() {
            if (m_returnDic==null) {
                return;
            }
            // Every entry is returned to the pool before the dictionary is emptied.
            foreach (KeyValuePair<int,FetchData> item in m_returnDic) {
                if (item.Value != null) {
                    item.Value.Dispose();
                }
            }
            m_returnDic.Clear();
        }

        public void Clear() {
            ClearFetchDatas();
        }

        public override void GiveUp() {
            ClearFetchDatas();
            m_returnDic = null;
            base.GiveUp();
        }

        public override void ResetData() {
            ClearFetchDatas();
            base.ResetData();
        }
    }

    /// <summary>
    /// Holds one fetch callback and its parameter; reset and give-up both null them, so a recycled
    /// instance keeps nothing from its last use.
    /// </summary>
    public class FetchData : RecyclableObj {
        public object attachParam;
        public EvtCallbackReturn callback;

        public override void GiveUp() {
            attachParam = null;
            callback = null;
            base.GiveUp();
        }

        public override void ResetData() {
            attachParam = null;
            callback = null;
            base.ResetData();
        }
    }
}
