// Stand-in for the engine's ParticleSystem: a component on an object; the project only finds it and scales its transform.
namespace UnityEngine
{
    public class ParticleSystem : Component { }
}
