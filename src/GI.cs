using Game;
using Game.Scene;
using Game.Res;
using Game.Sound;
using Game.Util;
using Game.Lua;
using UnityBase;
using UnityBase.Event;
using UnityBase.Timer;
using UnityBase.Net;
using UnityBase.ObjPool;
using SceneBase.SceneObjects;
using NetC;
using Game.Platform;
using NotificationFramework;
#if AD_MAX
using com.adjust.sdk;
#endif

/// <summary>
/// 游戏单例管理器
/// </summary>
public class GI
{

	public static TimerMgr timerMgr;
	public static EvtMgr evtMgr;
	public static GResMgr resMgr;
	public static HttpMgr httpMgr;
	public static GInputMgr inputMgr;
	public static GUtil util;
	public static ObjTypePool<RecyclableObj> objPool;
	public static SceneObjectMgr soMgr;
	public static SceneMgr sceneMgr;
	public static NetMgr netMgr;
	
	public static NotificationsMgr notificationMgr=> NotificationsMgr.instance;
	
	public static SoundMgr soundMgr;
	public static PlatformMgr platformMgr;
	
	public static LuaMgr luaMgr;

	public static AdMgr adMgr;

	/// <summary>
	/// 管理器实例化
	/// </summary>
	public static void InstMgrs()
	{
		PlatformMgr.TryCreatePlatformMgr();
		
		if (resMgr == null)
			resMgr = new GResMgr();
		UB.resMgr = resMgr;

		if (inputMgr == null)
			inputMgr = new GInputMgr();
		UB.inputMgr = inputMgr;

		if (util == null)
			util = new GUtil();
		UB.ubUtil = util;

		UB.InstMgrs();

		timerMgr = UB.timerMgr;//计时器
		evtMgr = UB.evtMgr; //全局事件管理器
		httpMgr = UB.httpMgr;
		objPool = UB.objPool;//可回收对象对象池
		
		if (soMgr == null)
			soMgr = new SceneObjectMgr();
		
		if (netMgr==null)
			netMgr=new NetMgr();
		if (sceneMgr==null)
			sceneMgr=new SceneMgr();
		
		if(soundMgr==null)
			soundMgr=new SoundMgr();
		
		if (luaMgr==null)
			luaMgr=new LuaMgr();
		
		if (sceneMgr==null)
			sceneMgr=new SceneMgr();

		if (adMgr == null)
			adMgr = new AdMgr();
	}

	public static void Init()
	{
		UB.Init();
		
		platformMgr.Init();
		
		soMgr.Init();
		
		netMgr.Init ();
		sceneMgr.Init ();
		
		soundMgr.Init();
		luaMgr.Init(); //游戏lua管理器初始化
		
		adMgr.Init();
		
		notificationMgr.Init();
		
	}
	

	public static void Log(string msg)
	{ 
		UnityEngine.Debug.Log(msg);
	}
	
	public static void LogError(string msg)
	{ 
		UnityEngine.Debug.LogError(msg);
	}
	
	public static void LogWarn(string msg)
	{ 
		UnityEngine.Debug.LogWarning(msg);
	} 
}
