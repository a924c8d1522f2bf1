namespace UnityBase.ECS
{
    /// <summary>
    /// An entity; only named in messages here.
    /// </summary>
    public interface IEntity
    {
    }

    /// <summary>
    /// Automatic entity reference counting: who holds an entity.
    /// </summary>
    public interface IAERC
    {
        int retainCount { get; }
        void Retain(object owner);
        void Release(object owner);
    }
}
