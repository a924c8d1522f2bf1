/*
 * Places a UI transform over a target transform plus an offset each frame, converting with
 * MyUnity.WorldToUIPos.
 */
using UnityEngine;

namespace Game.Comp
{
    public class OverheadMonoComp : MonoBehaviour
    {
        [SerializeField] private Transform _ui;
        private Transform _target;
        private Vector3 _offset;

        private void Awake()
        {
            // Without a serialized UI transform, this object's own transform is moved.
            if (_ui == null)
            {
                _ui = this.transform;
            }
        }

        private void Update()
        {
            // Until SetTarget is called, or after the target is destroyed, nothing moves.
            if (_target == null)
            {
                return;
            }
            _ui.localPosition = MyUnity.WorldToUIPos(_target.position + _offset);
        }

        public void SetTarget(Transform t)
        {
            _target = t;
        }

        public void SetOffset(float x, float y, float z)
        {
            _offset.Set(x, y, z);
        }

    }
}
