/*
 * Moves its owner scene object with a NavMeshAgent toward a point placed at a rotated offset from
 * a target transform. Added waits for the main body, if it is not there yet, so the capsule
 * collider can be made a trigger and its radius copied to the scene object. SetFollowTarget should
 * come after that, because the agent it creates takes that radius. While the leader is moving,
 * each Update resets the destination and scales speed by distance. After OnLeaderEndMove the
 * destination is held and the end callback fires once on arrival.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using SceneBase.Components;
using SceneBase.SceneObjects;
using UnityBase;
using SceneBase;

namespace Game.Comp
{
    /// <summary>
    /// 1、同步位置
    /// 2、强制位置同步，避免拨杆后的漂移
    /// </summary>
    public class RoleFollowComp : FrameComponent
    {
        private SceneObject _so;
        private Transform _target;
        private NavMeshAgent _agent;

        public float speed;

        private Action _endCallback;
        private Vector3 _targetPos;
        private Vector3 _centerPos;    //用于rotate的旋转中心
        private Vector2 _offfset;
        private bool _leaderMoving = true;

        public RoleFollowComp()
        {
            compName = "RoleFollowComp";
            priority = 9999;
            frameRate = 1;
        }

        public override void Added()
        {
            base.Added();

            _so = owner as SceneObject;
            if (_so.mainBody != null)
            {
                InitAfterLoaded();
            }
            else
            {
                // The main body is not loaded yet, so setup runs from this event. Removed
                // unsubscribes whether or not this branch ran.
                _so.evtCtrl.On((int)E_PART_GROUP.MAINBODY_ATTACHED, OnMainBodyAttached);
            }
        }

        public override void Removed()
        {
            _so.evtCtrl.Off((int)E_PART_GROUP.MAINBODY_ATTACHED, OnMainBodyAttached);
            _so = null;
            _target = null;
            if (_agent != null)
            {
                _agent.isStopped = true;
            }
            _agent = null;
            // Speed and the moving flag go back to their defaults so a reused instance starts as a
            // new one would.
            speed = 0;
            _leaderMoving = true;
            _endCallback = null;
            base.Removed();
        }

        private void OnMainBodyAttached(object value, object attachParam)
        {
            InitAfterLoaded();
        }

        private void InitAfterLoaded()
        {
            var collider = _so.mainBody.GetComponent<CapsuleCollider>();
            collider.enabled = true;
            collider.isTrigger = true;
            _so.radius = collider.radius;
        }

        public override void Update()
        {
            if (this._target == null || this._agent == null)
            {
                return;
            }

            if (_leaderMoving)
            {
                CalTargetPos();

                // Lerp clamps its factor to 0..1, so addSpeed grows from 0 to 2 over the first 10
                // units of distance. At 5 units addSpeed is 1 and the agent runs at twice the base
                // speed; at 10 or more it runs at three times.
                float addSpeed = Mathf.Lerp(0, 2, (_so.position - _targetPos).magnitude*0.1f);
                _agent.speed = speed + addSpeed * speed;
                _agent.SetDestination(_targetPos);
            }

            // pathPending is checked first so an unfinished path's remainingDistance cannot fire
            // the callback early. Nulling the callback makes it fire only once.
            if (!_agent.pathPending && _agent.remainingDistance < _agent.stoppingDistance && _endCallback != null)
            {
                _endCallback();
                _endCallback = null;
            }
        }

        //与主角的距离和朝向
        private void CalTargetPos()
        {
            float targetX = _target.position.x;
            float targetZ = _target.position.z;

            // The offset is turned by the target's local yaw, with offset.y as the forward
            // distance and offset.x as the side distance. At yaw 90, sin is 1 and cos is 0, so
            // offset (0, -2) becomes x = -2, z = 0, which is 2 units behind a target facing +x.
            float a = (Mathf.PI / 180.0f) * _target.localEulerAngles.y;
            float sin = Mathf.Sin(a);
            float cos = Mathf.Cos(a);

            float newX = _offfset.x * cos + _offfset.y * sin;
            float newZ = (-_offfset.x) * sin + _offfset.y * cos;

            _targetPos.Set(newX + targetX, _target.position.y, newZ + targetZ);

            _centerPos = _target.position - _target.forward;   //用于rotate的旋转中心
        }

        public void SetFollowTarget(Transform t,Vector2 offset, bool immediately)
        {
            _target = t;
            _offfset = offset;
            // Placing the object on the follow point at once removes the agent's catch-up run from
            // its old spot.
            if (immediately)
            {
                CalTargetPos();
                _so.position = _targetPos;
            }

            // The agent is created and set up only on the first call. Later calls change only the
            // target and offset. A high acceleration lets the speed set in Update apply at once,
            // and the small stopping distance is the arrival test in Update.
            if (_agent == null)
            {
                _agent = _so.GetAddUComp<NavMeshAgent>();
                _agent.isStopped = false;
                _agent.radius = _so.radius;
                _agent.height = 1;
                _agent.speed = speed;
                _agent.acceleration = 1000f;
                _agent.avoidancePriority = 0;
                _agent.stoppingDistance = 0.01f;
            }
        }

        public void OnLeaderStartMove()
        {
            _leaderMoving = true;
        }

        public void OnLeaderEndMove(Action endCallback)
        {
            _leaderMoving = false;
            _endCallback = endCallback;
        }

        public void Stop()
        {
            _target = null;
        }
    }
}
