/*
 * Moves its scene object along an arc from a start point to the ground below a target. SetData
 * fixes the horizontal direction, speed and duration, and ChangePoint starts the clock. Each
 * Update derives the position from the time since start, advancing horizontally at a constant
 * speed and raising Y along a sine curve. At the end, MoveSuccess stops the run and calls the end
 * callback.
 */
using System;
using UnityEngine;

using SceneBase;
using SceneBase.SceneObjects;
using SceneBase.Components;

namespace Game.Comp
{
    /// <summary>
    /// 抛物线移动组件
    /// </summary>
    public class ParabolaMoveComp : FrameComponent
    {
        protected float m_moveTime;
        protected Vector3 m_vForward;

        protected Vector3 m_startPos = Vector3.zero;
        protected Vector3 m_targetPos = Vector3.zero;
        protected float m_startTime;

        protected float m_MoveSpeed;
        /// <summary>
        /// Shared default speed, in units per second, used when no move time is given.
        /// </summary>
        protected static float MOVE_SPEED = 1.0f;

        protected bool m_isMoveDir = false;

        protected float m_parabolaY = 0.0f; // 抛物线Y轴偏移量
        protected MoveEndCallBack m_EndCallBack = null;
        protected bool m_isRun = false;
        protected float dis_y;//两个点的Y轴高低差
        protected float m_targetY;
        protected float m_dis;
        protected bool m_FaceToPoint = true;
        protected double half_pi = Math.PI / 2;

        public ParabolaMoveComp()
        {
            this.compName = "ParabolaMoveComp";
            this.priority = 9998;
            this.frameRate = 1;
        }

        public override void ResetData()
        {
            ClearMoveData();
            base.ResetData();
        }

        /// <summary>
        /// MoveTo starts from the owner's current position; the owner must be a SceneObject.
        /// </summary>
        public virtual void MoveTo(Vector3 targetPos, float parabolaY, float t = 0, MoveEndCallBack callBack = null, bool faceToPoint = true)
        {
            SetData((this.owner as SceneObject).position, targetPos, parabolaY, t, callBack, faceToPoint);
        }

        public virtual void SetData(Vector3 startPos, Vector3 targetPos, float parabolaY, float moveTime, MoveEndCallBack callBack = null, bool faceToPoint = true)
        {
            ClearMoveData();

            m_EndCallBack = callBack;
            m_startPos = startPos;
            m_targetPos = targetPos;
            m_moveTime = moveTime;
            m_parabolaY = parabolaY;
            m_FaceToPoint = faceToPoint;
            GI.util.tv3.Set(m_targetPos.x, 100, m_targetPos.z);
            // The landing height is the ground height from GI.util.GetGroundY, sampled at the
            // target's x and z with y set to 100, not targetPos.y.
            m_targetY = GI.util.GetGroundY(GI.util.tv3);
            dis_y = m_startPos.y - m_targetY;
            // The start is taken at the target's height before measuring, so m_dis is the
            // horizontal span that Update travels.
            GI.util.tv3.Set(m_startPos.x, m_targetPos.y, m_startPos.z);
            m_dis = Vector3.Distance(GI.util.tv3, m_targetPos);
            // A move time of zero, the default, moves at MOVE_SPEED instead.
            if (moveTime <= 0) m_moveTime = m_dis / MOVE_SPEED;
            // Example: a span of 10 with moveTime 2 gives speed 5; with moveTime 0 the time
            // becomes 10 and the speed 1. Either way the span is covered when passTime reaches
            // m_moveTime.
            m_MoveSpeed = moveTime > 0 ? m_dis / moveTime : MOVE_SPEED;
            ChangePoint();
        }

        public override void Update()
        {
            if (!m_isRun)
            {
                return;
            }

            float passTime = Time.time - m_startTime;

            //计算当前经历时间角度
            double f = (passTime / m_moveTime) * Math.PI;
            //水平与当前路程
            float currDistance = passTime * m_MoveSpeed;
            Vector3 calcPos = m_startPos + m_vForward * currDistance;

            //计算抛物线    
            double _parabolaY;
            // f runs from 0 to pi over the move. Up to half time, Y rises from the start height by
            // m_parabolaY; after that it falls from the same peak to the landing height, since
            // both branches give startY plus m_parabolaY at pi/2. Example: start Y 2, ground 0 and
            // m_parabolaY 3 peak at 5 halfway and end at 0.
            if (f < half_pi)
            {
                _parabolaY = Math.Sin(f) * m_parabolaY + m_startPos.y;
            }
            else
            {
                _parabolaY = Math.Sin(f) * (m_parabolaY + dis_y) + m_targetY;
            }
            calcPos.y = (float)_parabolaY;

            (this.owner as SceneObject).position = calcPos;


            // The end is decided by distance covered, not by elapsed time; the last frame, which
            // may overshoot by one step, is put on the landing point.
            if (currDistance >= m_dis)
            {
                (this.owner as SceneObject).position = new Vector3(m_targetPos.x, m_targetY, m_targetPos.z);
                MoveSuccess();
            }
        }

        protected virtual void MoveSuccess()
        {
            // The run is cleared before the callback, so a callback that starts a new move is not
            // cancelled afterwards.
            ClearMoveData();

            if (m_EndCallBack != null)
            {
                m_EndCallBack.Invoke((this.owner as SceneObject).id, true);
            }
        }

        protected virtual void ChangePoint()
        {
            m_vForward = m_targetPos - m_startPos;
            // Y is zeroed so the direction and facing stay level. A start and target with the same
            // x and z leave a zero direction and a zero span, so the first Update lands at once.
            m_vForward.y = 0.0f;
            m_vForward.Normalize();
            if (m_FaceToPoint) (this.owner as SceneObject).forward = m_vForward;
            m_startTime = Time.time;
            m_isRun = true;
        }

        protected virtual void ClearMoveData()
        {
            m_isRun = false;
        }
    }
}
