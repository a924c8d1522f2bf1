/*
 * Appends a line naming the occupied component index to the caller's message; the base then adds
 * the optional hint.
 */
namespace UnityBase.ECS
{
    public class EntityAlreadyHasComponentException : EntitasException
    {
        public EntityAlreadyHasComponentException(int index, string message, string hint) : base(
            message + "\nEntity already has a component at index " + index + "!", hint)
        {
        }
    }
}
