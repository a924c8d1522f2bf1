/*
 * Base for pooled logic components hung on a ComponentObject: it keeps the owner and a custom
 * name, and gives subclasses empty Added and Removed hooks.
 */
using UnityBase;
using UnityBase.ObjPool;
using SceneBase.SceneObjects;

namespace SceneBase.Components
{
    public class Component : RecyclableObj, IComponent
    {
        protected ComponentObject m_Owner;
        private string m_Name = "";
        public virtual ComponentObject owner { get { return m_Owner; } set { m_Owner = value; } }
        /// <summary>
        /// 非组件类型名，是自定义指定类型
        /// </summary>
        public virtual string compName { get { return m_Name; } set { m_Name = value; } }
        public virtual void Added() { }
        public virtual void Removed() { }

        /// <summary>
        /// Clears both owner and name before the pooled base reset; GiveUp clears only the owner.
        /// </summary>
        public override void ResetData()
        {
            m_Owner = null;
            m_Name = "";

            base.ResetData();
        }
        public override void GiveUp()
        {
            m_Owner = null;

            base.GiveUp();
        }
    }
}
