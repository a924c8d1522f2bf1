/*
 * Moves a group of roles as a ring around a shared centre object that has its own
 * CharacterController. Init sets the radii, SetRoles gives each role a controller and animator,
 * and InitPos spaces the roles evenly on the inner circle. OnMove picks a leader from the input
 * direction, and the leader moves alone until it leaves its sector or the outer radius. After that
 * the whole group follows the centre. When input ends, Update walks each role back to its slot
 * around the centre and the group becomes idle again.
 */
using System.Collections.Generic;
using SceneBase.Motion;
using SceneBase.Components;
using SceneBase.SceneObjects;
using UnityEngine;

namespace Game.Comp
{
    public class MultiRolesMoveComp : FrameComponent
    {
        public MultiRolesMoveComp()
        {
            compName = "MultiRolesMoveComp";
            priority = 9999;
            frameRate = 1;
        }

        public override void Added()
        {
            base.Added();

            _so = (SceneObject)owner;
            // A controller already on the owner is kept as it is, and only a newly added one gets
            // these default dimensions.
            _cc = _so.GetUComp<CharacterController>();
            if (null == _cc)
            {
                _cc = _so.AddUComp<CharacterController>();
                _cc.center = new Vector3(0, 1.1f, 0);
                _cc.radius = 0.1f;
                _cc.height = 1.8f;
                _cc.stepOffset = 0.001f;
                _cc.slopeLimit = 1;
            }
        }

        public bool isRun { get; set; }

        public Vector3 forward { get; private set; }

        public override void ResetData()
        {
            if (_so != null) _so = null;
            _ccs.Clear();
            _roles.Clear();
            _animators.Clear();
            _returnDirs.Clear();
            _returnPoses.Clear();
            _speeds.Clear();
            _state = 0;
            _isMoving = false;
            _leaderIndex = 0;
            _leaderRole = null;
            forward = Vector3.zero;
            base.ResetData();
        }

        public override void GiveUp()
        {
            _ccs = null;
            _roles = null;
            _animators = null;
            _returnDirs = null;
            _returnPoses = null;
            _speeds = null;
            base.GiveUp();
        }

        public void Init(float inR, float outR, float maxR)
        {
            // Squares are kept so that distance checks can compare squared lengths, as Update does
            // with the leader against _outRSqr.
            _inR = inR;
            _inRSqr = _inR * _inR;
            _outR = outR;
            _outRSqr = _outR * _outR;
            _maxR = maxR;
            _maxRSqr = _maxR * _maxR;
        }

        public void SetRoles(SceneObject[] roles)
        {
            // _ccs, _roles and _animators are rebuilt together, so index i in each names the same
            // role. The speed, return direction and return position lists also get one entry
            // appended per role.
            _ccs.Clear();
            _roles.Clear();
            _animators.Clear();
            for (int i = 0, l = roles.Length; i < l; ++i)
            {
                var soRole = roles[i];
                var cRole = soRole.GetUComp<CharacterController>();
                if (null == cRole)
                {
                    // A role without a controller gets one sized from the capsule collider on its
                    // main body, and the role's radius is set to match it.
                    cRole = soRole.AddUComp<CharacterController>();

                    var capsuleCollider = soRole.mainBody.GetComponent<CapsuleCollider>();
                    cRole.center = capsuleCollider.center;
                    cRole.radius = capsuleCollider.radius;
                    cRole.height = capsuleCollider.height;
                    cRole.stepOffset = 0.001f;
                    cRole.slopeLimit = 1;

                    soRole.radius = cRole.radius;
                }

                _ccs.Add(cRole);
                _roles.Add(soRole);
                _animators.Add(soRole.mainBody.GetComponent<FightAnimator>());

                _speeds.Add(_speed);
                _returnDirs.Add(Vector3.zero);
                _returnPoses.Add(Vector3.zero);
            }
        }

        public void RemoveRole(SceneObject role)
        {
            var i = _roles.IndexOf(role);
            if (i >= 0)
            {
                _roles.RemoveAt(i);
                _ccs.RemoveAt(i);
                _animators.RemoveAt(i);
                _speeds.RemoveAt(i);
                _returnDirs.RemoveAt(i);
                _returnPoses.RemoveAt(i);
                // The leader index follows its role down the list. Without its leader the
                // formation moves as a whole, as when the leader leaves its slot.
                if (i < _leaderIndex)
                {
                    --_leaderIndex;
                }
                else if (i == _leaderIndex)
                {
                    _leaderIndex = 0;
                    if (_state == 1) _state = 2;
                }
            }
        }

        /// <summary>
        /// 初始位置
        /// </summary>
        /// <param name="pos"></param>
        public void InitPos(Vector3 pos)
        {
            _so.position = pos;
            // Each role gets an equal slice of the circle. With 4 roles, _perAngle is π/2 (90°)
            // and _halfPerAngle is π/4 (45°), and OnMove and Update build each role's sector from
            // these.
            _halfPerAngle = Mathf.PI / _roles.Count;
            _perAngle = 2 * _halfPerAngle;
            Return2InitPositionAndRotation(true);
        }
        
        private void CalReturnPos(int index)
        {
            // Each slot sits at angle _perAngle × index on the inner circle, measured on the X–Z
            // plane from +X. With 4 roles and _inR 2, role 1 lands at the centre plus (0, 0, 2).
            var dx = Mathf.Cos(_perAngle * index) * _inR;
            var dz = Mathf.Sin(_perAngle * index) * _inR;
            _returnPoses[index] = _so.position + new Vector3(dx, 0, dz);
        }

        private void Return2InitPositionAndRotation(bool immediately = false)
        {
            // A single role has no ring, so it is placed on the centre itself.
            if (_roles.Count == 1)
            {
                _roles[0].position = _so.position;
                // A single returning role is back at once, so the formation is idle again.
                if (!immediately) _state = 0;
                return;
            }

            var i = 0;
            for (i = 0; i < _roles.Count; ++i)
            {
                CalReturnPos(i);
            }

            // Immediate placement also turns every role to face the centre.
            if (immediately)
            {
                for (i = 0; i < _roles.Count; ++i)
                {
                    _roles[i].position = _returnPoses[i];
                    _roles[i].forward = _so.position - _returnPoses[i];
                }
                return;
            }

            // In a gradual return, each update moves every role toward its slot at the current
            // speed. A role is snapped into place once within 0.1 units (squared distance 0.01)
            // and its animation stops, and the state becomes idle only when all roles are in
            // place.
            bool allReturned = true;
            for (i = 0; i < _roles.Count; ++i)
            {
                _returnDirs[i] = (_returnPoses[i] - _roles[i].position).normalized;

                _animators[i].Move(_returnDirs[i].x, _returnDirs[i].z);
                _ccs[i].Move(_returnDirs[i] * Time.deltaTime * speed);
                if ((_roles[i].position - _returnPoses[i]).sqrMagnitude <= 0.01f)
                {
                    _roles[i].position = _returnPoses[i];
                    _animators[i].Move(0, 0);
                }
                else
                {
                    allReturned = false;
                }
            }
            if (allReturned)
            {
                _state = 0;
            }
        }

        private float DisSqrIgnoreY(Vector3 a, Vector3 b)
        {
            _tmpV2.Set(a.x - b.x, a.z - b.z);
            return _tmpV2.sqrMagnitude;
        }

        public override void Update()
        {
            // The centre is pushed down each update so its controller stays on the ground, and
            // every role then takes the centre's height.
            _cc.Move(Vector3.down * Time.deltaTime * 5);
            
            for (var i = 0; i < _roles.Count; ++i)
            {
                _roles[i].y = _so.y;
            }
            // With speed zero nothing moves horizontally, whatever the state.
            if (speed == 0)
                return;

            // State 0 is idle, 1 moves only the leader, and 2 moves the whole group.
            if (_state == 0)
                return;
            if (_state == 1)
            {
                if (_isMoving)
                {
                    _ccs[_leaderIndex].Move(forward * Time.deltaTime * speed);
                    _animators[_leaderIndex].Move(_horizion, _vertical);
                    var tmpAngle = Mathf.Atan2(_leaderRole.z - _so.z, _leaderRole.x - _so.x) * Mathf.Rad2Deg;
                    // The leader keeps moving alone while it is within _outR of the centre and its
                    // bearing around the centre stays within half a slice of _leaderAngle, which
                    // is ±45° with 4 roles. Breaking either bound switches to group movement.
                    if (DisSqrIgnoreY(_leaderRole.position, _so.position) > _outRSqr || !IsAngleInArea(tmpAngle, _leaderAngle - (_halfPerAngle * Mathf.Rad2Deg), _leaderAngle + (_halfPerAngle * Mathf.Rad2Deg)))
                    {
                        _state = 2;
                    }
                }
                else
                {
                    // Without input, the roles walk back to their slots, which are recomputed
                    // around the centre's current position.
                    Return2InitPositionAndRotation();
                }
                return;
            }
            if (_state == 2)
            {
                if (_isMoving)
                {
                    var dir = forward * Time.deltaTime;
                    _cc.Move(dir * _speed);
                    for (var i = 0; i < _roles.Count; ++i)
                    {
                        _speeds[i] = speed;
                        // Each role follows if it is within _maxR of the centre, or if the centre
                        // is ahead of it along the move direction. Roles that are ahead and far
                        // out therefore wait for the group to catch up.
                        if (Vector3.Distance(_so.position, _roles[i].position) <= _maxR ||
                            Vector3.Dot(dir, _so.position - _roles[i].position) > 0)
                        {
                            _ccs[i].Move(dir * _speeds[i]);
                        }
                        _animators[i].Move(_horizion, _vertical);
                    }
                }
                else
                {
                    Return2InitPositionAndRotation();
                }
            }
        }

        public float speed
        {
            get => _speed;
            set => _speed = value;
        }

        public void OnMove(float horizon, float vertical)
        {
            _horizion = horizon;
            _vertical = vertical;
            // The centre turns toward the input direction, and its resulting forward becomes the
            // move direction for both the leader and the group.
            _so.eulerAnglesY = GI.util.CoverLookAt(horizon, 0, vertical);
            forward = _so.forward;
            _isMoving = true;
            // A leader is chosen only when starting from idle, so input while already moving just
            // updates the direction.
            if (_state == 0)
            {
                _state = 1;
                // The input angle, measured from the horizontal axis toward the vertical one, is
                // shifted by the camera's yaw and wrapped once if it is negative.
                var angle = Mathf.Atan2(vertical, horizon) * Mathf.Rad2Deg;
                angle -= UnityEngine.Camera.main.transform.eulerAngles.y;
                if (angle < 0)
                {
                    angle += 360f;
                }
                // Sectors start from role 0's actual bearing around the centre and step by
                // _perAngle, and the first sector that contains the input angle picks the leader.
                // With 4 roles and role 0 at 0°, an input of 100° misses [−45°, 45°] and falls in
                // role 1's sector [45°, 135°].
                var tmpAngle = Mathf.Atan2(_roles[0].z - _so.z, _roles[0].x - _so.x) * Mathf.Rad2Deg;
                bool found = false;
                for (var i = 0; i < _roles.Count; ++i)
                {
                    var minAngle = tmpAngle - _halfPerAngle * Mathf.Rad2Deg;
                    var maxAngle = tmpAngle + _halfPerAngle * Mathf.Rad2Deg;
                    if (IsAngleInArea(angle, minAngle, maxAngle))
                    {
                        _leaderIndex = i;
                        _leaderAngle = angle;
                        found = true;
                        break;
                    }

                    tmpAngle += _perAngle * Mathf.Rad2Deg;
                }

                // If no sector matches, an error is logged and _leaderIndex keeps its previous
                // value.
                if (!found)
                {
                    GI.LogError("没有找到主导角色!!!!!!");
                }

                _leaderRole = _roles[_leaderIndex];
            }
        }

        /// <summary>
        /// 判断指定角度(个0-360)是否在指定的角度范围内(角度范围是坐标系逆时针方向)
        /// </summary>
        /// <param name="angle">0到360度的角度</param>
        /// <param name="minAngle">可以为任意角度，会自动转换为0-360度</param>
        /// <param name="maxAngle">可以为任意角度，会自动转换为0-360度</param>
        private bool IsAngleInArea(float angle, float minAngle, float maxAngle)
        {
            angle = ConvertAngleFrom0To360(angle);
            minAngle = ConvertAngleFrom0To360(minAngle);
            maxAngle = ConvertAngleFrom0To360(maxAngle);
            // When the normalised minimum is above the maximum, the sector crosses 0°. For
            // example, a minimum of −45° becomes 315° while a maximum of 45° stays, and an angle
            // of 10° passes through the second test.
            if (minAngle < maxAngle)
            {
                return (angle >= minAngle && angle <= maxAngle);
            }
            return (angle >= minAngle || angle <= maxAngle);
        }

        /// <summary>
        /// 将任意角度，转换为0到360度范围内
        /// </summary>
        /// <param name="angle">任意角度</param>
        /// <returns>返回由任意角度转换后的0-360度的角度值</returns>
        private float ConvertAngleFrom0To360(float angle)
        {
            // Values from 0 to 360 inclusive are returned unchanged, so 360 is not folded to 0.
            while (angle < 0)
            {
                angle += 360;
            }

            while (angle > 360)
            {
                angle -= 360;
            }

            return angle;
        }
        
        public void OnEndMove()
        {
            // Animations stop at once, and the following updates move the roles back to their
            // slots while the state is 1 or 2.
            _isMoving = false;
            for (var i = 0; i < _animators.Count; ++i)
            {
                _animators[i].Move(0, 0);
            }
        }

        public void Stop() { }

        /// <summary>
        /// Only the role, controller and animator lists are cleared; the other per-role lists and
        /// the state are kept.
        /// </summary>
        public void ClearAll()
        {
            _ccs.Clear();
            _roles.Clear();
            _animators.Clear();
        }

        #region --- 常量以及变量定义 ---

        private SceneObject _so;
        private CharacterController _cc;

        private List<CharacterController> _ccs = new List<CharacterController>();
        private List<SceneObject> _roles = new List<SceneObject>();
        private List<FightAnimator> _animators = new List<FightAnimator>();

        private float _inR;
        private float _inRSqr;
        private float _outR;
        private float _outRSqr;
        private float _maxR;
        private float _maxRSqr;
        private float _perAngle;
        private float _halfPerAngle; // 半个夹角，为了计算方便起见而定义此变量
        private Vector2 _tmpV2;

        private float _speed;

        private bool _isMoving;
        private int _leaderIndex;
        private SceneObject _leaderRole;
        /// <summary>
        /// The input angle, in degrees after the camera shift, at which the leader was chosen; the
        /// leader's sector is centred on it.
        /// </summary>
        private float _leaderAngle;
        /// <summary>
        /// 0 means idle, 1 the leader moving alone and 2 the whole group moving. OnMove and Update
        /// set it, and it returns to 0 once all roles are back.
        /// </summary>
        private int _state;
        private float _horizion, _vertical;

        private List<float> _speeds = new List<float>();
        private List<Vector3> _returnDirs = new List<Vector3>();
        private List<Vector3> _returnPoses = new List<Vector3>();

        #endregion
    }
}
