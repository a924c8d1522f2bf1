/*
 * Keeps this object at a fixed offset from a target transform, applied again in LateUpdate each
 * frame. SetTarget captures the current offset, so the follower stays where it was relative to the
 * target, and a later SetOffset call replaces that offset.
 */
using UnityEngine;

namespace Game.Comp
{
    public class FollowComp : MonoBehaviour
    {
        private Transform _target;
        private Vector3 _offset;
        private bool _rotateY;
		
        private void LateUpdate()
        {
            if (_target)
            {
                // The offset is stored as target minus follower, which is why it is subtracted
                // here.
                transform.position = _target.position - _offset;
            }
        }
		
        public void SetTarget(Transform target)
        {
            this._target = target;
            if (_target)
            {
                _offset = this._target.position - transform.position;
            }
        }
		
        public void SetOffset(Vector3 offset)
        {
            _offset = offset;
        }
		
        public void SetOffset(float x, float y, float z)
        {
            _offset.Set(x, y, z);
        }

        public void SetRotate(bool b)
        {
            _rotateY = b;
        }
    }
}
