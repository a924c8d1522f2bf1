/*
 * Moves a transform along a Bezier curve through a point array over a set duration, while turning
 * its X euler angle toward a target value. Start records the points, the start angle and the start
 * time. Each late update computes the fraction of time passed and places the transform on the
 * curve. Once the duration has passed, it stops and calls the end callback with its parameter.
 */
using UnityEngine;
using SceneBase.SceneObjects;
using SceneBase.Components;
using System;
using SceneBase;

namespace Game.Comp
{
    public class PathComp : LateFrameComponent
    {
        /// <summary>
        /// Transform moved by the path; when not set before Start, the owner's transform is used.
        /// Removed clears it, so a reused component falls back to the owner again.
        /// </summary>
        protected Transform _pathTransform;
        private Vector3[] paths;
        private float _startRX;
        private float _toRX;
        private Action<object> _endFunc;
        private object _endFuncParam;
        private bool _start;
        private float _startTime;
        private float _duringTime;
        private float _passTime;

        public PathComp()
            : base()
        {
            compName = "PathComp";
        }
        public void SetPathTransform(Transform t)
        {
            _pathTransform = t;
        }
        public override void Added()
        {
            base.Added();
        }

        public void Start(Vector3[] poses, float rotationX, float duringTime, Action<object> endFunc = null, object endFuncParam = null)
        {
            if (_pathTransform == null)
            {
                _pathTransform = (m_Owner as SceneObject).transform;
            }
            paths = poses;
            _startRX = _pathTransform.eulerAngles.x;
            _toRX = rotationX;
            _endFunc = endFunc;
            _endFuncParam = endFuncParam;
            _duringTime = duringTime;
            _startTime = Time.time;
            _start = true;
        }
        /// <summary>
        /// Stop leaves the transform where it is and does not call the end callback.
        /// </summary>
        public void Stop()
        {
            _start = false;
        }
        public override void Update()
        {
            if (_start)
            {
                _passTime = Time.time - _startTime;
                float ratio = _passTime / _duringTime;
                // Clamping holds the curve's end point. The callback waits until passTime is
                // strictly past the duration, so the finishing frame places the transform on the
                // end point before calling it.
                if (ratio >= 1)
                {
                    ratio = 1;
                }
                _pathTransform.position = BezierVector3(ratio, paths);
                // Only the X euler angle is interpolated; Y and Z are kept. Euler X reads back in
                // 0..360, so a start of -10 becomes 350; the lerp takes the short way round.
                GI.util.tv3.Set(Mathf.LerpAngle(_startRX, _toRX, ratio), _pathTransform.eulerAngles.y, _pathTransform.eulerAngles.z);
                _pathTransform.eulerAngles = GI.util.tv3;
                if (_passTime > _duringTime)
                {
                    _start = false;
                    if (_endFunc != null)
                    {
                        _endFunc(_endFuncParam);
                    }
                }
            }
        }

        private Vector3 BezierVector3(float t, Vector3[] p)
        {
            // Recursive de Casteljau: each level blends neighbours by t until one point remains.
            // Example with three points at t 0.5: first the midpoints of p0p1 and p1p2, then their
            // midpoint, 0.25p0 + 0.5p1 + 0.25p2. The array must hold at least one point.
            if (p.Length < 2)
            {
                return p[0];
            }
            Vector3[] np = new Vector3[p.Length - 1];
            for (int i = 0; i < p.Length - 1; i++)
            {
                np[i] = (1 - t) * p[i] + t * p[i + 1];
            }
            return BezierVector3(t, np);
        }

        public override void Removed()
        {
            base.Removed();
            paths = null;
            _toRX = 0;
            _pathTransform = null;
            _startTime = 0;
            _duringTime = 0;
            _passTime = 0;
            _endFunc = null;
            _endFuncParam = null;
        }

        public override void ResetData()
        {
            base.ResetData();
        }

        public override void GiveUp()
        {
            paths = null;
            base.GiveUp();
        }
    }
}
