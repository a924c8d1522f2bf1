using UnityBase.ObjPool;

namespace UnityBase.Event
{
    public delegate void EvtCallback(object value, object attachParam);
    public delegate object EvtCallbackReturn(object value, object attachParam);

    /// <summary>
    /// One listener of an event id, pooled. Clear empties it and marks it for removal; ResetData
    /// also lifts the mark, so a reused entry is live again.
    /// </summary>
    public class EvtData : RecyclableObj
    {
        public EvtCallback callback;
        public object attachParam;
        public bool once;
        public int priority { get; set; }

        private bool m_isClear;
        public bool isClear
        {
            get { return m_isClear; }
        }

        public void Clear()
        {
            callback = null;
            attachParam = null;
            m_isClear = true;
        }

        public override void ResetData()
        {
            Clear();
            once = false;
            priority = 0;
            m_isClear = false;
            base.ResetData();
        }

        public override void GiveUp()
        {
            Clear();
            base.GiveUp();
        }
    }
}
