/*
 * Keeps its owner at distance _r behind a target and eases the owner's yaw toward the target's
 * each frame. Added roles are placed at a rotated offset around the target and parented to the
 * owner, so they move with it. Update also keeps each role at the target's height. Added must run
 * before Init, and Init before AddRole, because they use _so and _target. _roles and _animators
 * are parallel lists matched by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SceneBase.Components;
using SceneBase.SceneObjects;

namespace Game.Comp
{
    public class RoleFollowComp2 : FrameComponent
    {
        private SceneObject _so;
        private Transform _target;
        private float _r;
        private float _rotateSpeed;
        private bool _needRecalTargetPos = true;

        private List<SceneObject> _roles = new List<SceneObject>();
        private List<FightAnimator> _animators = new List<FightAnimator>();

        public RoleFollowComp2()
        {
            compName = "RoleFollowComp2";
            priority = 9999;
            frameRate = 1;
        }

        public override void Added()
        {
            base.Added();
            _so = owner as SceneObject;
        }

        public override void ResetData()
        {
            _so = null;
            _target = null;
            _r = 0;
            _rotateSpeed = 0;
            _roles.Clear();
            _animators.Clear();
            base.ResetData();
        }

        public override void Update()
        {
            if (this._target == null)
            {
                return;
            }

            for (int i = 0; i < _roles.Count;i++)
            {
                _roles[i].y = _target.position.y;
            }

            _so.position = _target.position - _target.forward * _r;
            // DeltaAngle returns the signed shortest gap: from 350 to 10 it gives +20, not -340.
            float deltaYaw = Mathf.DeltaAngle(_so.eulerAnglesY, _target.eulerAngles.y);
            // Eases yaw toward the target by deltaTime times rotateSpeed times the gap each frame,
            // the short way round: a 30 degree gap at 0.02 s and rotateSpeed 1 turns 0.6 degrees.
            _so.eulerAnglesY += deltaYaw * Time.deltaTime * _rotateSpeed;
        }

        public void Init(Transform target, float r, float moveSpeed, float rotateSpeed)
        {
            _target = target;
            // The owner is placed at once so the first Update does not jump.
            _so.position = target.position - target.forward*r;
            _r = r;
            _rotateSpeed = rotateSpeed;
            _roles.Clear();
            _animators.Clear();
        }

        public void AddRole(SceneObject role,Vector3 offset)
        {
            _roles.Add(role);
            _animators.Add(role.mainBody.GetComponent<FightAnimator>());
            float targetX = _target.position.x;
            float targetZ = _target.position.z;

            float a = (Mathf.PI / 180.0f) * _target.localEulerAngles.y;
            float sin = Mathf.Sin(a);
            float cos = Mathf.Cos(a);

            // The offset's x and y are read as side and forward distances, turned by the target's
            // yaw as in the follower component. The offset's z is not read.
            float newX = offset.x * cos + offset.y * sin;
            float newZ = (-offset.x) * sin + offset.y * cos;

            role.position = new Vector3(newX + targetX, _target.position.y, newZ + targetZ);
            role.SetParentSo(_so, true);
        }

        /// <summary>
        /// Both lists are trimmed at the same index to keep them matched. A role not in the list is
        /// ignored.
        /// </summary>
        public void RemoveRole(SceneObject role)
        {
            var findIdx = _roles.IndexOf(role);
            if (findIdx >= 0)
            {
                _roles.RemoveAt(findIdx);
                _animators.RemoveAt(findIdx);
                role.SetParentSo(null, true);
            }
        }

        /// <summary>
        /// Unlike ResetData, this keeps _so, so Init can be called again. The roles are not
        /// unparented.
        /// </summary>
        public void ClearAll()
        {
            _target = null;
            _roles.Clear();
            _animators.Clear();
        }
    }

}
