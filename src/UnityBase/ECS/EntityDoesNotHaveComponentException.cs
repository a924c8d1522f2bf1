/*
 * Appends a line naming the missing component index to the caller's message; the base then adds
 * the optional hint.
 */
namespace UnityBase.ECS
{
    public class EntityDoesNotHaveComponentException : EntitasException
    {
        public EntityDoesNotHaveComponentException(int index, string message, string hint) : base(
            message + "\nEntity does not have a component at index " + index + "!", hint)
        {
        }
    }
}
