using UnityEngine;

/// <summary>
/// 单体类,仅继承此类即可获得单体的功能
/// </summary>
/// <typeparam name="T"><see cref="T"/>单体类本身</typeparam>
public abstract class MonoSingleton<T> :MonoBehaviour where T:MonoSingleton<T>
{
	//单体实例
	private static T m_Instance;

	/// <summary>    
	/// 全局的获取单体的访问    
	/// </summary>    
	/// <returns>    
	/// 全局唯一的派生类单体对象    
	/// </returns>    
	public static T GetInstance()
	{
		return instance;
	}
	//c#属性的读写方法,类似于java的get和set方法
	/// <summary>    
	/// 单体的实例    
	/// </summary>    
	/// <value>    
	/// 单体实例    
	/// </value>    
	public static T instance
	{
		get
		{
			// Lookup order: an existing object in the scene, then a new GameObject named
			// "SingletonOf" plus the type name. Init runs once: here for a found object, in Awake
			// for a new one.
			if(m_Instance == null)
			{
				m_Instance = FindObjectOfType(typeof(T)) as T;
				if(m_Instance == null)
				{
					m_Instance = new GameObject("SingletonOf"+typeof(T),typeof(T)).GetComponent<T>();
				}
				else
				{
					m_Instance.Init();
				}
			}
			return m_Instance;
		}
	}


	/// <summary>    
	/// awake       
	/// </summary>    
	void Awake()
	{
		// Awake claims the slot only if it is empty. A second instance stays alive but is never
		// initialised.
		if(m_Instance == null)
		{
			m_Instance = this as T;
			m_Instance.Init();
			DontDestroyOnLoad(this);
		}
	}

	/// <summary>    
	/// 对象初始化方法    
	/// </summary>    
	public virtual void Init()
	{

	}

	void OnApplicationQuit()
	{
		// After quit, any access to instance creates a fresh object.
		m_Instance = null;
	}
}
