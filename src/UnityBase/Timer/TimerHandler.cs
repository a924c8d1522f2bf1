/*
 * Holds one timer's settings and run state for TimerCtrl. It is pooled, revived by Reset when
 * Create reuses it, and emptied by Clear.
 */
using UnityBase.ObjPool;
using UnityEngine;

namespace UnityBase.Timer
{
    public delegate void OnTimerEvent(object arg, float efTime);
    public class TimerHandler:RecyclableObj
    {
        /// <summary>
        /// 在TimerCtrl的hanlerList包含句柄的索引，便于快速访存句柄。
        /// </summary>
        public int listIndex = -1;
        /// <summary>间隔时间</summary>
        public float delay;
        /// <summary>是否重复</summary>
        public bool repeat;
        ///**是否是帧率定时器*/
        public bool userFrame;
        /// <summary>执行时间</summary>
        public float exeTime;

        public OnTimerEvent method;
        public object args;

        public bool forceRun;//是否强制运行（即暂停时依然运行）
        public int priority;//定时器执行的优先级，数值越大越先执行

        /**是否结束*/
        private bool _isDisposed = false;
        public bool isDisposed
        {
            get { return _isDisposed; }
        }


        /// <summary>暂停开始时间(-1表示没暂停)</summary>
        public float pauseStartTime = -1f;

        /// <summary>
        /// Derived from pauseStartTime, so resetting that field to -1 is what unpauses.
        /// </summary>
        public bool isPaused
        {
            get { return pauseStartTime >= 0; }
        }

        public void Reset()
        {
            _isDisposed = false;
            pauseStartTime = -1f;
        }
        public void Clear()
        {
            _isDisposed = true;
            listIndex = -1;
            method = null;
            args = null;
            // Drops the callback and argument so a disposed handler keeps no reference to them.
            pauseStartTime = -1;
        }
    }
}
