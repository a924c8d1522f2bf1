/*
 * Maps integer event ids to listener lists so callers can subscribe, unsubscribe and dispatch by
 * id. The dictionary is created on the first On, and each id's EvtDataList is created on its first
 * subscription. A list stays in the dictionary after its listeners are removed, so HasEvt keeps
 * reporting that id until ClearDataDic runs. Ordering and dispatch are left to EvtDataList. As a
 * pooled object, both reset and give-up dispose every list, and give-up also drops the dictionary.
 */
using System.Collections.Generic;
using UnityBase.ObjPool;

namespace UnityBase.Event {
    /// <summary>
    /// 简易的事件控制器 -- 开关事件,事件分发
    /// </summary>
    public class EvtCtrl : RecyclableObj {
        protected Dictionary<int,EvtDataList> m_dataDic;

        /// <summary>
        /// 侦听事件
        /// </summary>
        /// <param name="id">事件的类型</param>
        /// <param name="listener">回调函数</param>
        /// <param name="attachParam">数据参数</param> 
        public EvtData On(int id, EvtCallback listener, object attachParam = null, bool once = false,int priority = 0){
            if (listener==null) {
                UB.LogError("EventCtrl-On: listener is null");
                return null;
            }
            if (m_dataDic==null) {
                m_dataDic = new Dictionary<int, EvtDataList>();
            }
            EvtDataList list = null;
            if (!m_dataDic.TryGetValue(id,out list)) {
                list = new EvtDataList();
                m_dataDic.Add(id, list);
            }
            // Subscribing the same callback again returns the existing entry rather than a second
            // one, so one callback is called once per dispatch.
            return list.AddEvt(listener, attachParam, once, priority);
        }

        /// <summary>
        /// 单次侦听事件
        /// </summary>
        /// <param name="id">事件的类型</param>
        /// <param name="listener">回调函数</param>
        public EvtData Once(int id, EvtCallback listener, object attachParam = null, int priority = 0) {
            return On(id, listener, attachParam, true, priority);
        }

        /// <summary>
        /// 关闭侦听事件
        /// </summary>
        /// <param name="id">事件的类型</param>
        /// <param name="listener">回调函数</param>
        public void Off(int id, EvtCallback listener) {
            if (listener == null) {
                UB.LogError("EventMgr-Off: listener was null");
                return;
            }
            if (m_dataDic == null) {
                return;
            }
            EvtDataList list = null;
            m_dataDic.TryGetValue(id, out list);
            if (list == null) {
                return;
            }
            // If this list is dispatching, the entry is only cleared here and is taken out when
            // the outermost dispatch ends.
            list.RemoveEvt(listener);
        }

        public bool HasEvt(int id) {
            return m_dataDic != null && m_dataDic.ContainsKey(id);
        }

        /// <summary>
        /// 派发事件
        /// </summary>
        /// <param name="id">事件的类型</param>
        public void Event(int id, object value = null) {
            if (m_dataDic==null) {
                return;
            }
            EvtDataList list = null;
            m_dataDic.TryGetValue(id, out list);
            if (list==null) {
                return;
            }
            // Unknown ids, and a controller that never subscribed anything, are ignored without a
            // log.
            list.Event(value);
        }

        public void ClearDataDic() {
            if (m_dataDic==null) {
                return;
            }
            // Each list is recycled through its Dispose before the dictionary is emptied, so no
            // caller should keep using a list after this.
            foreach (KeyValuePair<int,EvtDataList> item in m_dataDic) {
                if (item.Value != null) {
                    item.Value.Dispose();
                }
            }
            m_dataDic.Clear();
        }

        public void Clear() {
            ClearDataDic();
        }

        public override void ResetData() {
            ClearDataDic();
            base.ResetData();
        }

        public override void GiveUp() {
            ClearDataDic();
            // Setting the field to null after clearing lets a later On rebuild the dictionary if
            // the object is reused.
            m_dataDic = null;
            base.GiveUp();
        }
    }
}
