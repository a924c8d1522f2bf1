/*
 * SafeAERC.Retain throws this when the owner already holds the entity; the message names both, and
 * the fixed hint says to release first.
 */
namespace UnityBase.ECS
{
    public class EntityIsAlreadyRetainedByOwnerException : EntitasException
    {
        public EntityIsAlreadyRetainedByOwnerException(IEntity entity, object owner) : base(
            "'" + owner + "' cannot retain " + entity + "!\nEntity is already retained by this object!",
            "The entity must be released by this object first."
        )
        {
        }
    }
}
