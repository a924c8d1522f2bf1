/*
 * Appends a not-enabled line to the caller's message and always attaches a fixed hint about
 * destroyed entities.
 */
namespace UnityBase.ECS
{
    public class EntityIsNotEnabledException : EntitasException
    {
        public EntityIsNotEnabledException(string message) : base(message + "\nEntity is not enabled!",
            "The entity has already been destroyed. You cannot modify destroyed entities."
        )
        {
        }
    }
}
