/*===================== 界面Root节点脚本===============================*/
using System;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Singleton holding the UI canvas, its layer root transforms and screen-adaptation helpers.
/// Instance stays null until Awake runs, and the object is kept across scene loads.
/// </summary>
public class UIRoot : MonoBehaviour
{
    static UIRoot m_Instance;
    public static UIRoot Instance
    {
        get
        {
            return m_Instance;
        }
    }
    /// <summary>
    /// UI浮动节点
    /// </summary>
    public Transform uiFloatRoot;
    /// <summary>
    /// UI低层界面节点
    /// </summary>
    public Transform lowRoot;
    /// <summary>
    /// UI底层界面节点
    /// </summary>
    public Transform normalRoot;
    /// <summary>
    /// UI高层界面节点
    /// </summary>
    public Transform popRoot;
    /// <summary>
    /// UI弹出提示节点
    /// </summary>
    public Transform tipsRoot;
    /// <summary>
    /// UI根节点Canvas
    /// </summary>
    [HideInInspector]
    public Canvas rootCanvas;
    /// <summary>
    /// UI根节点RectTransform
    /// </summary>
    RectTransform _rootRt;
    /// <summary>
    /// UI根节点CanvasScaler
    /// </summary>
    [HideInInspector]
    public CanvasScaler canvasScaler { get; private set; }
    /// <summary>
    /// Screen size captured once in InitCanvasData. screenRatio reads these stored values, not the
    /// live Screen size.
    /// </summary>
    float lastWidth;
    float lastHeight;
    /// <summary>
    /// UI摄像机
    /// </summary>
    public Camera UICamera { get; private set; }
    /// <summary>
    /// UI屏幕适配回调
    /// </summary>
    public static event Action ResizeCallback;
    /// <summary>
    /// UiRoot四个方向上的padding
    /// </summary>
    public Vector4 ltrb;
    void Awake()
    {
        // Instance is assigned first so other code can reach it during the rest of startup. Each
        // later UIRoot that runs Awake replaces it.
        m_Instance = this;
        // Runs before rootCanvas is fetched, because it needs only the CanvasScaler on this same
        // object.
        InitCanvasData();
        rootCanvas = GetComponent<Canvas>();
        _rootRt = rootCanvas.GetComponent<RectTransform>();
        UICamera = rootCanvas.worldCamera;
        // Keeps the UI root alive when scenes change.
        DontDestroyOnLoad(this);
    }
    void InitCanvasData()
    {
        canvasScaler = gameObject.GetComponent<CanvasScaler>();
        lastHeight = Screen.height;
        lastWidth = Screen.width;
        FixMatch();
    }
    void FixMatch()
    {
        // Without a CanvasScaler nothing is changed; otherwise matchWidthOrHeight is forced to 0.
        if (canvasScaler == null)
            return;
        //如果屏幕设计比例和实际不符，建议调成0让其等比适配
        canvasScaler.matchWidthOrHeight = 0;
    }
    /// <summary>
    /// 屏幕比例
    /// </summary>
    public float screenRatio
    {
        get
        {
            // For a 1920x1080 screen this gives about 1.778.
            return lastWidth / lastHeight * 1f;
        }
    }
    /// <summary>
    /// 按四个方向的padding适配子节点
    /// </summary>
    public void ScreenAdapt(Vector4 ltrb)
    {
        // Stretches each direct child over the root and insets it by the padding, where x is left,
        // y top, z right and w bottom. For example, ltrb (10,20,30,40) gives offsetMin (10,40) and
        // offsetMax (-30,-20).
        this.ltrb = ltrb;
        for (int i = 0; i < transform.childCount; i++)
        {
            RectTransform uiChild = transform.GetChild(i).GetComponent<RectTransform>();
            if (uiChild != null)
            {
                uiChild.anchorMin = Vector2.zero;
                uiChild.anchorMax = Vector2.one;
                uiChild.offsetMin = new Vector2(ltrb.x, ltrb.w);
                uiChild.offsetMax = new Vector2(-ltrb.z, -ltrb.y);
            }
        }
        // Subscribers are notified only after every child has been adjusted.
        if (ResizeCallback != null)
            ResizeCallback();
    }
    /// <summary>
    /// 获取界面比例，主要用于帮助同屏提示换算坐标
    /// </summary>
    public float GetScreenRatio()
    {
        float ratio = 0;
        Rect rect = _rootRt.rect;
        // The comparisons are exact, so any match value other than 0 or 1 returns 0. With match 0,
        // as FixMatch sets it, a root 1080 units tall on a 2160-pixel screen gives 0.5.
        if (canvasScaler.matchWidthOrHeight == 1)                   //宽度不变
        {
            ratio = rect.width / Screen.width;
        }
        else if (canvasScaler.matchWidthOrHeight == 0)              //高度不变
        {
            ratio = rect.height / Screen.height;
        }
        return ratio;
    }
    /// <summary>
    /// ui高度
    /// </summary>
    public float uiHeight
    {
        get
        {
            // Read live from the root RectTransform, so it reflects the canvas's current size.
            return _rootRt.rect.height;
        }
    }
    /// <summary>
    /// ui宽度
    /// </summary>
    public float uiWidth
    {
        get
        {
            return _rootRt.rect.width;
        }
    }
}
