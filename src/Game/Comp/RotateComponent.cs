/*
 * Turns a transform to face a new horizontal direction over a short time. SetForward records the
 * current forward and the level target. Update slerps between them by elapsed time until the
 * duration passes, when End sets the exact target and stops.
 */
using SceneBase.SceneObjects;
using SceneBase.Components;
using UnityEngine;

namespace Game.Comp
{
    public class RotateComponent : FrameComponent
    {
        #region Run Member

        private Vector3 m_StartForward;
        private Vector3 m_EndForward;

        private float m_StartTime;
        private float m_Duration;
        private float m_PassTime;

        #endregion

        /// <summary>
        /// Default turn time in seconds, shared by every instance because it is static.
        /// </summary>
        public static float TOTAL_ROTATE_TIME = 0.04f;

        public bool isRun { get; private set; }

        private Transform _rotateTransform;
        private Vector3 m_TempForward = Vector3.zero;

        public RotateComponent()
        {
            this.compName = "RotateComponent";
        }

        public override void Added()
        {
            base.Added();
            _rotateTransform = (this.owner as SceneObject).transform;
        }

        public override void ResetData()
        {
            isRun = false;

            m_StartForward = Vector3.forward;
            m_EndForward = Vector3.forward;

            m_StartTime = 0;
            m_Duration = 0;
            m_PassTime = 0;

            _rotateTransform = null;

            base.ResetData();
        }

        public virtual void SetForward(Vector3 vForward)
        {
            isRun = true;

            // _rotateTransform must be set, by Added or SetRotateChild, before SetForward reads
            // its forward.
            m_StartForward = _rotateTransform.forward;

            m_EndForward = vForward;
            m_EndForward.y = 0;
            // SetForward resets the duration to the default, so SetRotateTime must be called after
            // SetForward for a custom time to apply to that turn.
            m_Duration = TOTAL_ROTATE_TIME;

            m_StartTime = Time.time;
            m_PassTime = 0;

            // Only the target's Y is zeroed and the start keeps its tilt; a turn to the same
            // direction ends at once.
            if (m_StartForward == m_EndForward)
            {
                End();
            }
        }

        public override void Update()
        {
            if (!isRun) return;

            m_PassTime = Time.time - m_StartTime;
            if (m_PassTime >= m_Duration)
            {
                End();
                return;
            }

            m_TempForward = Vector3.Slerp(m_StartForward, m_EndForward, m_PassTime / m_Duration);

            if (_rotateTransform)
            {
                _rotateTransform.forward = m_TempForward;
            }
        }

        private void End()
        {
            if (_rotateTransform)
            {
                _rotateTransform.forward = m_EndForward;
            }

            isRun = false;
            m_PassTime = 0;
        }

        public void SetRotateTime(float t)
        {
            // A zero or negative time falls back to the default.
            if (t <= 0)
            {
                t = TOTAL_ROTATE_TIME;
            }
            m_Duration = t;
        }

        public void SetRotateChild(Transform t)
        {
            _rotateTransform = t;
        }
    }
}
