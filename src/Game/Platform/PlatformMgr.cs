/*
 * Owns the single platform bridge object. TryCreatePlatformMgr reuses one already in the scene or
 * creates a new one. Init records whether the app runs on Android, iOS or elsewhere. Incoming
 * string messages in the form "<int type>|<payload>" are parsed and raised through the event
 * manager, and malformed ones are only logged. The Call*Method helpers invoke Java methods on
 * Unity's current Android activity with no argument or one string argument. A thrown exception is
 * logged as a warning and the helper returns 0, false or an empty string.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
namespace Game.Platform
{
    // 各平台交互
    public class PlatformMgr : MonoBehaviour
    {
        public EPlatform platform
        {
            get { return _eplatform; }
        }
        // 供lua所用
        public byte platformID
        {
            // Casts the enum to a byte, so it gives the enum's underlying value for each platform.
            get { return (byte)_eplatform; }
        }
        public static void TryCreatePlatformMgr()
        {
            // Reuses a PlatformMgr already present in any loaded scene before creating one, so
            // GI.platformMgr always ends up pointing to a single component.
            GI.platformMgr = Object.FindObjectOfType<PlatformMgr>();
            if (GI.platformMgr != null)
            {
                return;
            }
            var go = new GameObject("PlatformMgr");
            GI.platformMgr = go.AddComponent<PlatformMgr>();
        }
        public virtual void Init()
        {
            // The object survives scene loads only when GI.util reports a game environment.
            if(GI.util.isGameEnv)
                DontDestroyOnLoad(this);
            // The platform is Editor from field initialisation until Init runs. After Init it is
            // Android or iOS on those devices, else Editor.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    _eplatform = EPlatform.Android;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    _eplatform = EPlatform.iOS;
                    break;
                default:
                    _eplatform = EPlatform.Editor;
                    break;
            }
        }
        public virtual void OnRecvPlatformMsg(string msg)
        {
            if (string.IsNullOrEmpty(msg)) return;
            // The split is at the first '|', so "3|a|b" gives type 3 and payload "a|b", and "5|"
            // gives an empty payload.
            int idx = msg.IndexOf('|');
            if (idx < 0)
            {
                GI.Log("recv platform valid msg1: " + msg);
                return;
            }
            string smsgType = msg.Substring(0, idx);
            string payload = msg.Substring(idx + 1);

            int iMsgType = -1;
            // A non-numeric type such as "x|y" is logged and dropped without raising an event.
            if (int.TryParse(smsgType, out iMsgType))
            {
                GI.Log("recv platform msg: " + msg);
                GI.evtMgr.Event(iMsgType, payload);
            }
            else
            {
                GI.Log("recv platform valid msg2: " + msg);
            }
        }
        public virtual void RecvPlatformLog(string msg)
        {
            GI.Log("from platform log:" + msg);
        }
        public virtual void RecvPlatformLogError(string msg)
        {
            GI.Log("from platform logerror:" + msg);
        }

        public bool isEditor
        {
            get { return _eplatform == EPlatform.Editor; }
        }
        public bool isAndroid
        {
            get { return _eplatform == EPlatform.Android; }
        }
        public bool isIOS
        {
            get { return _eplatform == EPlatform.iOS; }
        }

        // jni接口
        private AndroidJavaObject GetCurAndroidActivity()
        {
            // UnityPlayer.currentActivity is the activity hosting Unity on Android.
            AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            return actClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
        public void CallMethod(string methodName, string args = null)
        {
            AndroidJavaObject androidObj = GetCurAndroidActivity();
            try
            {
                // A null or empty args calls the Java method with no arguments. Anything else is
                // passed as one string argument.
                if (string.IsNullOrEmpty(args))
                {
                    androidObj.Call(methodName);
                }
                else
                {
                    androidObj.Call(methodName, args);
                }
            }
            catch (Exception e)
            {
                GI.LogWarn("CallMethod " + methodName + " error: " + e);
            }
        }
        public int CallIntMethod(string methodName, string args = null)
        {
            AndroidJavaObject androidObj = GetCurAndroidActivity();
            try
            {
                if(string.IsNullOrEmpty(args))
                {
                    return androidObj.Call<int>(methodName);
                }
                else
                {
                    return androidObj.Call<int>(methodName, args);
                }
            }
            catch(Exception e)
            {
                GI.LogWarn("CallIntMethod " + methodName + " error: " + e);
            }
            // 0 is returned both when the Java call throws and as the fallback, so a genuine 0
            // result cannot be told apart from a failure.
            return 0;
        }
        public bool CallBoolMethod(string methodName, string args = null)
        {
            AndroidJavaObject androidObj = GetCurAndroidActivity();
            try
            {
                if(string.IsNullOrEmpty(args))
                {
                    return androidObj.Call<bool>(methodName);
                }
                else
                {
                    return androidObj.Call<bool>(methodName, args);                    
                }
            }
            catch(Exception e)
            {
                GI.LogWarn("CallBoolMethod " + methodName + " error: " + e);                
            }
            // A failed call returns false, the same as a genuine false result.
            return false;
        }
        public string CallStringMethod(string methodName, string args = null)
        {
            AndroidJavaObject androidObj = GetCurAndroidActivity();
            try
            {
                if(string.IsNullOrEmpty(args))
                {
                    return androidObj.Call<string>(methodName);
                }
                else
                {
                    return androidObj.Call<string>(methodName, args);
                }
            }
            catch(Exception e)
            {
                GI.LogWarn("CallStringMethod " + methodName + " error: " + e);                
            }
            // A failed call returns an empty string, the same as a genuine empty result.
            return String.Empty;
        }

        protected EPlatform _eplatform = EPlatform.Editor;
    }
}
