/*
 * Moves its scene object along a path from ParabolaPath, built from start, target, height and
 * gravity. SetData initializes the path, starts the run and returns the path's total time. Each
 * Update advances the path time by the frame delta, places the object there and turns it toward
 * the point one delta ahead. The end callback runs once the total time is reached.
 */
using SceneBase.SceneObjects;
using SceneBase.Components;
using SceneBase;
using UnityEngine;

namespace Game.Comp
{
    /// <summary>
    /// 抛物线移动组件
    /// </summary>
    public class ParabolaMoveComp2 : FrameComponent
    {
        private SceneObject _so;
        private ParabolaPath _path;
        private bool _isRun;
        private MoveEndCallBack _endCallBack;

        public ParabolaMoveComp2()
        {
            this.compName = "ParabolaMoveComp2";
            this.priority = 9998;
            this.frameRate = 1;
            _path = new ParabolaPath();
        }

        public override void Added()
        {
            base.Added();
            _so = owner as SceneObject;
        }

        public override void Removed()
        {
            _so = null;
            _endCallBack = null;
            _isRun = false;
            base.Removed();
        }

        public float MoveTo(Vector3 targetPos, float height, float gravity = -9.8f, MoveEndCallBack callBack = null, bool faceToPoint = true)
        {
            // _so is set in Added, so MoveTo must come after the component is added; the start is
            // the object's current position.
            return SetData(_so.position, targetPos, height, gravity, callBack);
        }

        private float SetData(Vector3 startPos, Vector3 targetPos, float height, float gravity = -9.8f, MoveEndCallBack callBack = null)
        {
            _path.Init(startPos, targetPos, height, gravity);
            _path.isClampStartEnd = true;
            // Looking at the point one frame ahead orients the object along the path before the
            // first Update.
            _so.transform.LookAt(_path.GetPosition(_path.time + Time.deltaTime));
            _endCallBack = callBack;
            _isRun = true;
            return _path.totalTime;
        }

        public override void Update()
        {
            if (!_isRun)
            {
                return;
            }

            float delta = Time.deltaTime;
            _path.time += delta;
            _so.position = _path.position;
            _so.transform.LookAt(_path.GetPosition(_path.time + delta));

            // The end is decided by accumulated frame time, so the run lasts about totalTime
            // seconds regardless of frame rate.
            if (_path.time >= _path.totalTime)
            {
                MoveSuccess();
            }
        }

        private void MoveSuccess()
        {
            _isRun = false;
            if (_endCallBack != null)
            {
                _endCallBack.Invoke((this.owner as SceneObject).id, true);
            }
        }
    }
}
