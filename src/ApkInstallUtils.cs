/*
 * Connects to an Android Java class through AndroidJavaObject so it can install an APK file or
 * start a download of one. One Java object is created on first use and cached in a static field.
 * If creating it throws, the error is logged, the field stays null and creation is tried again on
 * the next access. Until it succeeds, DownloadApk does nothing and InstallAPK returns false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



public class ApkInstallUtils
{
    static AndroidJavaObject m_install_aobj;
    static AndroidJavaObject install_aobj
    {
        get
        {
            try
            {
                if (m_install_aobj == null)
                {
                    m_install_aobj = new AndroidJavaObject("com.unity.installtools.InstallUtils");
                }
                return m_install_aobj;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            return null;
        }
    }

    public static bool InstallAPK(string destination)
    {
        if (install_aobj != null)
        {
            Debug.Log($"安装apk:{destination}");
            return install_aobj.CallStatic<bool>("InstallApk", destination);
        }

        return false;
    }

    public static void DownloadApk(string url, string destination, string title, string desc, string toast_desc, int eventId = 0)
    {
        if (install_aobj != null)
        {
            // The Java side receives one string array in this fixed order: url, destination,
            // title, desc, toast_desc, event id.
            string[] paras = new string[6];
            paras[0] = url;
            paras[1] = destination;
            paras[2] = title;
            paras[3] = desc;
            paras[4] = toast_desc;
            // An eventId of 0 or below is sent as null rather than as "0".
            paras[5] = eventId > 0 ? eventId.ToString() : null; 
            install_aobj.CallStatic<string>("DownLoadApk", paras);
        }
    }
}
