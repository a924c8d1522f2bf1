using UnityBase.Event;
using UnityBase.Net;
using UnityBase.ObjPool;
using UnityBase.Res;
using UnityBase.Timer;
using UnityBase.Util;
using UnityEngine;

namespace UnityBase
{
    /// <summary>
    /// The framework's managers. The game sets resMgr, inputMgr and ubUtil to its own kinds before
    /// InstMgrs, which creates the rest and only fills in base kinds for those left unset.
    /// </summary>
    public static class UB
    {
        public static TimerMgr timerMgr;
        public static EvtMgr evtMgr;
        public static HttpMgr httpMgr;
        public static ObjTypePool<RecyclableObj> objPool;
        public static ResMgr resMgr;
        public static InputMgr inputMgr;
        public static UBUtil ubUtil;

        public static void InstMgrs()
        {
            if (objPool == null)
                objPool = new ObjTypePool<RecyclableObj>();
            if (resMgr == null)
                resMgr = new ResMgr();
            if (inputMgr == null)
                inputMgr = new InputMgr();
            if (ubUtil == null)
                ubUtil = new UBUtil();
            // The timer object lives in the scene, so a destroyed one (compares equal to null) is made again.
            if (timerMgr == null)
            {
                TimerMgr.TryCreateTimerMgr();
                timerMgr = TimerMgr.instance;
            }
            if (evtMgr == null)
                evtMgr = new EvtMgr();
            if (httpMgr == null)
                httpMgr = new HttpMgr();
        }

        /// <summary>
        /// Timers only fire after StartUpdate, except those made with forceRun.
        /// </summary>
        public static void Init()
        {
            timerMgr.Init();
            timerMgr.StartUpdate();
            evtMgr.Init();
            resMgr.Init();
        }

        public static void LogError(string msg)
        {
            Debug.LogError(msg);
        }

        public static void LogWarn(string msg)
        {
            Debug.LogWarning(msg);
        }
    }
}
