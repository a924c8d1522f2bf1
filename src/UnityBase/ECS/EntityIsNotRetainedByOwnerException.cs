/*
 * SafeAERC.Release throws this when the owner does not hold the entity; the message names both,
 * and the fixed hint restates the rule.
 */
namespace UnityBase.ECS
{
    public class EntityIsNotRetainedByOwnerException : EntitasException
    {
        public EntityIsNotRetainedByOwnerException(IEntity entity, object owner) : base(
            "'" + owner + "' cannot release " + entity + "!\nEntity is not retained by this object!",
            "An entity can only be released from objects that retain it."
        )
        {
        }
    }
}
