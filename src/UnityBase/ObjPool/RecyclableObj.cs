namespace UnityBase.ObjPool
{
    /// <summary>
    /// An object that can go back to a pool and be handed out again.
    /// </summary>
    public interface IRecyclable
    {
        void ResetData();
        void GiveUp();
        void Dispose();
        void RecycleSelf();
    }

    /// <summary>
    /// Base of everything pooled in UB.objPool. The pool calls OnRecycleUse on every hand-out,
    /// fresh or reused, and ResetData when the object comes back.
    /// </summary>
    public class RecyclableObj : IRecyclable
    {
        /// <summary>True while the object sits in the pool, so a second recycle is ignored.</summary>
        internal bool inPool;

        public virtual void OnRecycleUse()
        {
        }

        /// <summary>
        /// Drops what the object holds before it is reused.
        /// </summary>
        public virtual void ResetData()
        {
        }

        /// <summary>
        /// Final release, for an object that will not be reused.
        /// </summary>
        public virtual void GiveUp()
        {
        }

        public virtual void Dispose()
        {
            RecycleSelf();
        }

        public void RecycleSelf()
        {
            UB.objPool.RecycleObj(this);
        }
    }
}
