/*
 * Moves its scene object along a chain of points at constant speed, or endlessly in one direction.
 * A path comes from SetData or MoveDirectlyTo/MoveDirectlyFromTo, or from ReadyMove followed by
 * AddMovePt calls and then StartMove. The speed is derived from the total length and the given
 * time. Update places the object by elapsed time along the current segment, turns it to each new
 * segment through a RotateComponent when facing is on, and reports success through the callback at
 * the last point.
 */
using SceneBase.Components;
using UnityEngine;
using System.Collections.Generic;
using SceneBase.SceneObjects;
using UnityBase;

namespace Game.Comp
{
    public class WalkComponent : FrameComponent
    {
        private List<Vector3> _movePaths = new List<Vector3>();

        private int _iNowPointIndex;
        private float _moveTime;

        private Vector3 _vForward;


        /// <summary>
        /// Entry i is the length of the segment from point i to point i+1.
        /// </summary>
        private List<float> _fDis = new List<float>();


        float _startTime;

        bool _isRun = false;

        bool _faceToPoint = true;

        public WalkComponent()
        {
            compName = "WalkComponent";
            priority = 9998;
            frameRate = 1;
        }


        public override void ResetData()
        {
            ClearMoveData();
            base.ResetData();
        }

        public override void GiveUp()
        {
            _movePaths = null;
            _fDis = null;
            base.GiveUp();
        }

        public void MoveDirectlyTo(Vector3 targetPos, float moveSpeed, MoveEndCallBack callBack = null, bool faceToPoint = true)
        {

            MoveDirectlyFromTo(((SceneObject)owner).position, targetPos, moveSpeed, callBack, faceToPoint);
        }

        public void MoveDirectlyFromTo(Vector3 pos, Vector3 targetPos, float moveSpeed, MoveEndCallBack callBack = null, bool faceToPoint = true)
        {
            List<Vector3> lastMovePaths = new List<Vector3>();
            lastMovePaths.Add(pos);
            lastMovePaths.Add(targetPos);

            // The time is distance over speed. When both points coincide it is 0, so SetData only
            // clears and no move starts and no callback fires.
            SetData(lastMovePaths, Vector3.Distance(targetPos, pos) / moveSpeed, callBack, faceToPoint);
        }

        //根据朝向位置 
        public void MoveByDirection(Vector3 targetPos, float moveSpeed, bool faceToPoint = true)
        {
            // In direction mode there is one start point and a unit direction, and Update never
            // advances. The object keeps moving until stopped, and no end callback is set.
            ClearMoveData();
            _speed = moveSpeed;
            _vForward = targetPos - ((SceneObject)owner).position;
            _faceToPoint = faceToPoint;
            _vForward.Normalize();
            _startTime = Time.time;
            _movePaths.Add(((SceneObject)owner).position);
            _isMoveDir = true;
            _isRun = true;
        }

        public void ReadyMove()
        {
            ClearMoveData();
        }

        public void AddMovePt(float x, float z)
        {
            // Points lie at y 0. The shared temporary vector is a struct, so the list stores its
            // own copy.
            UB.ubUtil.tv3.Set(x,0,z);
            _movePaths.Add(UB.ubUtil.tv3);
        }

        public void StartMove(float moveTime, MoveEndCallBack callBack = null, bool faceToPoint = true)
        {
            // A move needs at least two points and a positive time. This does not clear old
            // segment lengths, so ReadyMove must run before the points are added.
            if(_movePaths == null || _movePaths.Count < 2 || moveTime <= 0)
            {
                return;
            }

            _faceToPoint = faceToPoint;

            _endCallBack = callBack;

            _moveTime = moveTime;

            CalcTime();

            ChangePoint();

            _isRun = true;

        }

        public void SetData(List<Vector3> paths , float moveTime, MoveEndCallBack callBack = null, bool faceToPoint = true)
        {
            ClearMoveData();
            if (paths == null || paths.Count < 2 || moveTime <= 0)
            {
                return;
            }

            _endCallBack = callBack;
            // The caller's list is kept, not copied, and ClearMoveData later clears it in place.
            _movePaths = paths;

            _moveTime = moveTime;

            _faceToPoint = faceToPoint;

            CalcTime();

            ChangePoint();

            _isRun = true;

        }

        public override void Update()
        {


            if (!_isRun)
            {
                return;
            }

            // Example with speed 1 on a segment of length 3: after 2 s the object is 2 units along
            // it. Once delta reaches 3 the index advances and the next segment restarts its clock,
            // so travel past the corner in that frame is not carried over.
            float delta = (Time.time - _startTime)*_speed;
            Vector3 pt = _movePaths[_iNowPointIndex] + _vForward * delta;

            ((SceneObject)owner).position = pt;

            if (!_isMoveDir)
            {
                if (delta >= _fDis[_iNowPointIndex])
                {
                    _iNowPointIndex++;
                    // _fDis has one entry fewer than the points, so past the last segment the
                    // index names the final point, where the object is snapped.
                    if (_iNowPointIndex >= _fDis.Count)
                    {
                        ((SceneObject)owner).position = _movePaths[_iNowPointIndex];
                        MoveSuccess();
                        return;
                    }

                    ChangePoint();
                }
            }
        }

        private void MoveSuccess()
        {
            if(_endCallBack != null)
            {
                // true marks arrival at the last point, while MoveEnd passes false for a move that
                // ends early.
                _endCallBack(((SceneObject)owner).id, true);
            }
            ClearMoveData();
        }

        void ChangePoint()
        {
            _vForward = _movePaths[_iNowPointIndex + 1] - _movePaths[_iNowPointIndex];
            _vForward.Normalize();
            if (_faceToPoint)
            {
                RotateComponent rc = owner.GetAddComponent<RotateComponent>("RotateComponent");
                rc.SetForward(_vForward);
            }
            _startTime = Time.time;
        }

        public void MoveEnd()
        {
            if(_endCallBack != null)
            {
                _endCallBack(((SceneObject)owner).id, false);
            }
            ClearMoveData();
        }

        private void CalcTime()
        {
            float totalDis = 0;

            for (int i = 0; i < _movePaths.Count - 1; ++i)
            {
                _fDis.Add(Vector3.Distance(_movePaths[i + 1], _movePaths[i]));
                totalDis += _fDis[i];
            }

            // Example: points (0,0,0), (3,0,0) and (3,0,4) with a time of 7 give segments of 3 and
            // 4, a total of 7, and a speed of 1.
            _speed = totalDis / _moveTime;

        }

        private void ClearMoveData()
        {
            _movePaths.Clear();
            _fDis.Clear();
            _iNowPointIndex = 0;
            _startTime = 0;
            _speed= 0;
            _endCallBack = null;
            _isRun = false;
            _isMoveDir = false;
            _faceToPoint = true;
        }

        private float _speed;

        private bool _isMoveDir;

        private MoveEndCallBack _endCallBack;


        public float speed { get => _speed; set => _speed = value; }

        public bool isRun { get => _isRun; 
            set
            {
                _isRun = value;
                // Setting false clears the whole path, while setting true only sets the flag.
                if (!_isRun)
                {
                    ClearMoveData();
                }
            }
        }

        public void Stop()
        {
            this.isRun = false;
        }
    }

}
