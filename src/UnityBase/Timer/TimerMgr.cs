/*
 * Scene-wide timer front end: a MonoBehaviour singleton that owns three TimerCtrl instances,
 * advanced from Unity's Update, FixedUpdate and LateUpdate. Each Do method creates a timer on one
 * controller, choosing seconds or frame counts and one-shot or repeating. The Clear and Parse
 * methods forward to one controller, or to all three when the name has no Update, Fixed or Late
 * part. No timer fires until StartUpdate, except those created with forceRun.
 */
using UnityBase.ObjPool;
using UnityEngine;

namespace UnityBase.Timer
{
    public class TimerMgr : MonoBehaviour
    {
        private static TimerMgr m_instance = null;
        public static TimerMgr instance
        {
            get { return m_instance; }
        }
        /// <summary>
        /// Reuses a TimerMgr already in the scene, otherwise creates a GameObject to hold one.
        /// instance stays null until this is called.
        /// </summary>
        public static void TryCreateTimerMgr()
        {
            m_instance = GameObject.FindObjectOfType<TimerMgr>();
            if (m_instance != null)
                return;
            GameObject gameObj = new GameObject("TimerMgr");
            m_instance = gameObj.AddComponent<TimerMgr>();
        }
        public void Init()
        {
            // The object is kept across scene loads only in the game environment.
            if (UB.ubUtil.isGameEnv)
                DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// Only kept as values here; the timers themselves do not read them.
        /// </summary>
        public int scenePriority { get; set; } = 10000;
        public int sceneLatePriority { get; set; } = 50000;

        /// <summary>
        /// Each controller has its own frame count, key numbering and handler table.
        /// </summary>
        TimerCtrl updateCtrl = new TimerCtrl();
        TimerCtrl fixedUpdateCtrl =new TimerCtrl();
        TimerCtrl laterUpdateCtrl = new TimerCtrl();

        #region update
        /// <summary>
        /// Each call only sets a flag, so the order among the three controllers does not matter.
        /// </summary>
        public void StartUpdate()
        {
            updateCtrl.StartUpdate();
            laterUpdateCtrl.StartUpdate();
            fixedUpdateCtrl.StartUpdate();
        }
        public void StopUpdate()
        {
            updateCtrl.StopUpdate();
            fixedUpdateCtrl.StopUpdate();
            laterUpdateCtrl.StopUpdate();
        }
        /// <summary>
        /// Clears the key in each controller. Each controller numbers uint keys from 0, so a number
        /// issued by one can equal a key in another, and all matching timers are cleared.
        /// </summary>
        public void ClearTimer(object key)
        {
            ClearUpdateTimer(key);
            ClearFixedTimer(key);
            ClearLateTimer(key);
        }
        /// <summary>
        /// Pauses or resumes the key in every controller that has it; the others ignore the call.
        /// </summary>
        public void ParseTimer(object key, bool parse)
        {
            ParseUpdateTimer(key, parse);
            ParseFixedTimer(key, parse);
            ParseLateTimer(key, parse);
        }
        /// <summary>
        /// Runs the Update controller once per rendered frame, so its frame timers count rendered
        /// frames.
        /// </summary>
        void Update()
        {
            updateCtrl.DoUpdate();
        }
        /// <summary>
        /// Seconds-based one-shot that waits frequence plus delay. Returns the key: the delegate
        /// when cover is true, otherwise a uint.
        /// </summary>
        public object DoOnce(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return updateCtrl.Create(false, false, frequence, method, args, delay, cover, forceRun, priority);
        }
        /// <summary>
        /// Seconds-based repeat every frequence seconds, after a first wait of frequence plus
        /// delay.
        /// </summary>
        public object DoLoop(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return updateCtrl.Create(false, true, frequence, method, args, delay, cover, forceRun, priority);
        }
        /// <summary>
        /// Frame-based one-shot; frequence counts Update passes.
        /// </summary>
        public object DoFrameOnce(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return updateCtrl.Create(true, false, frequence, method, args, delay, cover, forceRun, priority);
        }
        public object DoFrameNext(OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            // Frame timer due on the next frame count: Create sets exeTime one past the current
            // frame, so a call made by a timer callback doesn't fire in the same pass.
            return updateCtrl.Create(true, false, 1, method, args, delay, cover, forceRun, priority);
        }
        public object DoFrameLoop(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            // Frame-based repeat; a frequence of 0 fires on every pass.
            return updateCtrl.Create(true, true, frequence, method, args, delay, cover, forceRun, priority);
        }
        
        //清理定时器
        public void ClearUpdateTimer(object key)
        {
            // The object overload and the delegate overloads all reach the same ClearTimer. A
            // delegate argument selects the delegate overload.
            updateCtrl.ClearTimer(key);
        }


        /// <summary>
        /// 清理定时器
        /// </summary>
        public void ClearUpdateTimer(OnTimerEvent method)
        {
            updateCtrl.ClearTimer(method);
        }

        /// <summary>
        /// 清理定时器
        /// </summary>
        public void ClearUpdateTimerFunc(OnTimerEvent method)
        {
            updateCtrl.ClearTimer(method);
        }

        //暂停定时器
        public void ParseUpdateTimer(object key, bool parse)
        {
            // true pauses and false resumes, on the Update controller only.
            updateCtrl.ParseTimer(key, parse);
        }
        /// <summary>
        /// 暂停定时器
        /// </summary>
        public void ParseUpdateTimer(OnTimerEvent method, bool parse)
        {
            updateCtrl.ParseTimer(method, parse);
        }

        /// <summary>
        /// 暂停定时器
        /// </summary>
        public void ParseUpdateTimerFunc(OnTimerEvent method, bool parse)
        {
            updateCtrl.ParseTimer(method, parse);
        }


        #endregion


        #region fixedupdate
        /// <summary>
        /// Inside FixedUpdate, Unity's Time.time and Time.deltaTime report fixed-step values. These
        /// timers therefore run on physics time, and their frame counts are fixed steps.
        /// </summary>
        void FixedUpdate()
        {
            fixedUpdateCtrl.DoUpdate();
        }
        public object DoFixedOnce(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            // Same as DoOnce, but driven by FixedUpdate.
            return fixedUpdateCtrl.Create( false, false, frequence, method, args, delay, cover, forceRun, priority);
        }
        public object DoFixedLoop(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return fixedUpdateCtrl.Create( false, true, frequence, method, args, delay, cover, forceRun, priority);
        }
        public object DoFixedFrameOnce(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return fixedUpdateCtrl.Create(true, false, frequence, method, args, delay, cover, forceRun, priority);
        }
        public object DoFixedFrameNext(OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            // Due on the next fixed step.
            return fixedUpdateCtrl.Create(true, false, 1, method, args, delay, cover, forceRun, priority);
        }
        public object DoFixedFrameLoop(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return fixedUpdateCtrl.Create(true, true, frequence, method, args, delay, cover, forceRun, priority);
        }


        //清理定时器
        public void ClearFixedTimer(object key)
        {
            // Affects only timers created through the Fixed methods.
            fixedUpdateCtrl.ClearTimer(key);
        }

        /// <summary>
        /// 清理定时器
        /// </summary>
        public void ClearFixedTimer(OnTimerEvent method)
        {
            fixedUpdateCtrl.ClearTimer(method);
        }

        /// <summary>
        /// 清理定时器
        /// </summary>
        public void ClearFixedTimerFunc(OnTimerEvent method)
        {
            fixedUpdateCtrl.ClearTimer(method);
        }

        //暂停定时器
        public void ParseFixedTimer(object key, bool parse)
        {
            fixedUpdateCtrl.ParseTimer(key, parse);
        }
        /// <summary>
        /// 暂停定时器
        /// </summary>
        public void ParseFixedTimer(OnTimerEvent method, bool parse)
        {
            fixedUpdateCtrl.ParseTimer(method, parse);
        }

        /// <summary>
        /// 暂停定时器
        /// </summary>
        public void ParseFixedTimerFunc(OnTimerEvent method, bool parse)
        {
            fixedUpdateCtrl.ParseTimer(method, parse);
        }
        #endregion


        #region lateupdate
        /// <summary>
        /// Runs after every Update of the frame, so these timers see that frame's Update results.
        /// </summary>
        void LateUpdate()
        {
            laterUpdateCtrl.DoUpdate();
        }
        public object DoLateOnce(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            // Same as DoOnce, but driven by LateUpdate.
            return laterUpdateCtrl.Create(false, false, frequence, method, args, delay, cover, forceRun, priority);
        }
        public object DoLateLoop(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return laterUpdateCtrl.Create(false, true, frequence, method, args, delay, cover, forceRun, priority);
        }
        public object DoLateFrameOnce(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return laterUpdateCtrl.Create(true, false, frequence, method, args, delay, cover, forceRun, priority);
        }
        public object DoLateFrameNext(OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            // Due on the next LateUpdate pass.
            return laterUpdateCtrl.Create(true, false, 1, method, args, delay, cover, forceRun, priority);
        }
        public object DoLateFrameLoop(float frequence, OnTimerEvent method, object args = null, float delay = 0.0f, bool cover = true, bool forceRun = false, int priority = 0)
        {
            return laterUpdateCtrl.Create(true, true, frequence, method, args, delay, cover, forceRun, priority);
        }


        //清理定时器
        public void ClearLateTimer(object key)
        {
            // Affects only timers created through the Late methods.
            laterUpdateCtrl.ClearTimer(key);
        }

        /// <summary>
        /// 清理定时器
        /// </summary>
        public void ClearLateTimer(OnTimerEvent method)
        {
            laterUpdateCtrl.ClearTimer(method);
        }

        /// <summary>
        /// 清理定时器
        /// </summary>
        public void ClearLateTimerFunc(OnTimerEvent method)
        {
            laterUpdateCtrl.ClearTimer(method);
        }

        //暂停定时器
        public void ParseLateTimer(object key, bool parse)
        {
            laterUpdateCtrl.ParseTimer(key, parse);
        }
        /// <summary>
        /// 暂停定时器
        /// </summary>
        public void ParseLateTimer(OnTimerEvent method, bool parse)
        {
            laterUpdateCtrl.ParseTimer(method, parse);
        }

        /// <summary>
        /// 暂停定时器
        /// </summary>
        public void ParseLateTimerFunc(OnTimerEvent method, bool parse)
        {
            laterUpdateCtrl.ParseTimer(method, parse);
        }
        #endregion

    }
}
