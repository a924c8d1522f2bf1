/*
 * Orbits a transform around a target transform at a set radius. SetAroundTarget starts the run.
 * Each Update turns the current horizontal direction from target to rotator by a small angle about
 * world up, scales it to the radius, adds the target position and an offset, and moves toward that
 * point. A 0.5 second blend carries the rotator from wherever it is onto the orbit.
 */
using UnityEngine;
using SceneBase.SceneObjects;
using SceneBase.Components;
using UnityBase;

namespace Game.Comp
{
    public class RotateAroundComponent : FrameComponent
    {
        #region Run Member

        private float m_StartTime;
        private float m_Duration;
        private float m_PassTime;

        #endregion
        public bool isRun { get; private set; }

        private Transform m_TargetTrasform;
        private float m_Radius;

        /// <summary>
        /// Degrees per second about the up axis: at 90 with a 0.02 second frame, the orbit advances
        /// 1.8 degrees.
        /// </summary>
        protected float m_Speed;
        protected Vector3 _offset;

        private Transform _rotateTransform;

        public RotateAroundComponent()
        {
            this.compName = "RotateAroundComponent";
        }

        public override void Added()
        {
            base.Added();
            _rotateTransform = (this.owner as SceneObject).transform;
            _offset = Vector3.zero;
        }

        public override void ResetData()
        {
            isRun = false;

            m_TargetTrasform = null;
            m_Radius = 0;

            _rotateTransform = null;
            _offset = Vector3.zero;

            m_StartTime = 0;
            m_Duration = 0;
            m_PassTime = 0;

            base.ResetData();
        }

        public virtual void StopAround()
        {
            isRun = false;
        }

        public virtual void SetAroundTarget(Transform tf, float radius, float speed)
        {
            isRun = true;

            m_TargetTrasform = tf;
            m_Radius = radius;
            m_Speed = speed;

            m_StartTime = Time.time;
            m_PassTime = 0;
            // The ratio grows from 0 to 1 over this half second, so early frames only partly close
            // the gap to the orbit point; after that the rotator is placed on it exactly.
            m_Duration = 0.5f;
        }

        public void SetOffset(Vector3 offset)
        {
            _offset = offset;
        }

        public void SetOffset(float x, float y, float z)
        {
            _offset.Set(x, y, z);
        }

        public override void Update()
        {
            if (!isRun) return;

            // Both transforms are checked with Unity's object test, so a destroyed target stops
            // movement while isRun stays true.
            if (_rotateTransform && m_TargetTrasform)
            {
                m_PassTime = Time.time - m_StartTime;
                float ratio = m_PassTime / m_Duration;
                if (ratio >= 1)
                {
                    ratio = 1;
                }
                Quaternion rotation = Quaternion.AngleAxis(m_Speed * Time.deltaTime, Vector3.up);       //自转Quaternion  
                // Own height is taken as the target's before taking the direction, so the radius
                // vector stays horizontal.
                UB.ubUtil.tv3.Set(_rotateTransform.position.x, m_TargetTrasform.position.y, _rotateTransform.position.z);
                // If the rotator sits at the target's x and z, the direction normalizes to zero
                // and the orbit point is just the target plus the offset.
                Vector3 tr = Vector3.Normalize(UB.ubUtil.tv3 - m_TargetTrasform.position) * m_Radius;   //从目标指向自身的长度等于半径的向量  
                Vector3 orbitPos = rotation * tr + m_TargetTrasform.position + _offset;         //计算绕目标旋转后的坐标  

                _rotateTransform.position = Vector3.Lerp(_rotateTransform.position, orbitPos, ratio);
            }
        }

        /// <summary>
        /// One-shot turn by a given angle about any axis around a point, independent of isRun; it
        /// measures the direction at the point's height and also adds _offset.
        /// </summary>
        public void RotateAroundByPointByDistance(Transform selfTrans, Vector3 point, Vector3 axis, float distance, float angle)
        {
            Quaternion rotation = Quaternion.AngleAxis(angle, axis);       //自转Quaternion  
            UB.ubUtil.tv3.Set(selfTrans.position.x, point.y, selfTrans.position.z);
            Vector3 tr = Vector3.Normalize(UB.ubUtil.tv3 - point) * distance;   //从目标指向自身的长度等于distance的向量  
            selfTrans.position = rotation * tr + point + _offset;         //计算绕目标旋转后的坐标  
        }

        public void SetRotateChild(Transform t)
        {
            _rotateTransform = t;
        }
    }
}
