using SceneBase.SceneObjects;

namespace SceneBase.Components
{
    /// <summary>
    /// A named part of a ComponentObject; Added and Removed frame its time on the owner.
    /// </summary>
    public interface IComponent
    {
        ComponentObject owner { get; set; }
        string compName { get; set; }
        void Added();
        void Removed();
    }
}
