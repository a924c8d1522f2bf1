/*
 * Tracks retention of one entity as a set of owner objects, so retainCount is the number of
 * distinct owners. Retaining twice with the same owner, or releasing an owner that never retained,
 * throws an exception naming the entity and the owner.
 */
using System.Collections.Generic;

namespace UnityBase.ECS
{
    public class SafeAERC : IAERC
    {
        private readonly IEntity _entity;
        private readonly HashSet<object> _owners = new HashSet<object>();
        
        /// <summary>
        /// Returns the live set, not a copy, so any change made through it also changes
        /// retainCount.
        /// </summary>
        public HashSet<object> owners
        {
            get
            {
                return _owners;
            }
        }

        /// <summary>
        /// The number of objects that retain this object.
        /// </summary>
        public int retainCount
        {
            get
            {
                return _owners.Count;
            }
        }

        public SafeAERC(IEntity entity)
        {
            _entity = entity;
        }
        
        public void Release(object owner)
        {
            // Owners are matched with the set's default comparer, that is, each owner's Equals and
            // GetHashCode.
            if (!owners.Remove(owner))
                throw new EntityIsNotRetainedByOwnerException(_entity, owner);
        }

        public void Retain(object owner)
        {
            if (!owners.Add(owner))
                throw new EntityIsAlreadyRetainedByOwnerException(_entity, owner);
        }
    }
}
