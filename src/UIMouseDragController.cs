using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 鼠标拖动控制
/// </summary>
public class UIMouseDragController
{
    /// <summary>
    /// 拖动Panel Name 
    /// </summary>
    const string m_DragPanelName = "DragPanel";
    /// <summary>
    /// 拖动面板
    /// </summary>
    GameObject m_DragPanel = null;
    /// <summary>
    /// 对象
    /// </summary>
    GameObject m_Object = null;
    /// <summary>
    /// 对象本来的坐标
    /// </summary>
    Vector3 m_ObjPos = Vector3.zero;
    /// <summary>
    /// 对象本来的父节点
    /// </summary>
    Transform m_ObjectParent = null;
    /// <summary>
    /// 对象本来的层级
    /// </summary>
    int m_ObjectIndex = 0;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // The panel has to exist before SetData runs, because SetData reparents the dragged object
        // onto it.
        InitPanel();
        AddNotify();
    }
    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="obj"></param>
    public void SetData(GameObject obj)
    {
        // The previous object is released before the new one is taken. A null argument therefore
        // just ends any drag in progress.
        Clear();
        m_Object = obj;
        if (m_Object == null)
            return;
        // The parent and sibling index are recorded before reparenting, since SetParent changes
        // both.
        m_ObjectParent = obj.transform.parent;
        m_ObjectIndex = obj.transform.GetSiblingIndex();
        m_ObjPos = obj.transform.localPosition;
        obj.transform.SetParent(m_DragPanel.transform);
        // Positions the object on the pointer at once, so it does not show at its old spot for a
        // frame.
        UpdatePos();
    }
    /// <summary>
    /// 增加监听
    /// </summary>
    void AddNotify()
    {
    }
    /// <summary>
    /// 移除监听
    /// </summary>
    void RemoveNotify()
    {
    }
    /// <summary>
    /// LeftMouseUp
    /// </summary>
    /// <param name="value"></param>
    /// <param name="param"></param>
    void OnLeftMouseUp(object value, object param)
    {
        Clear();
    }
    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
        // The owner must call this every frame while dragging; nothing here drives it.
        UpdatePos();
    }
    /// <summary>
    /// 清除
    /// </summary>
    public void Clear()
    {
        if (m_Object != null && m_ObjectParent != null)
        {
            m_Object.transform.SetParent(m_ObjectParent);
            m_Object.transform.SetSiblingIndex(m_ObjectIndex);
            m_Object.transform.localPosition = m_ObjPos;
            m_Object = null;
        }
    }
    /// <summary>
    /// 初始化绘制面板
    /// </summary>
    void InitPanel()
    {
        // Creates the panel once, under the popup root.
        if (m_DragPanel == null &&
            UIRoot.Instance.popRoot.transform != null)
        {
            m_DragPanel = MyUnity.CreateNewObject(m_DragPanelName, UIRoot.Instance.popRoot.transform);
            RectTransform rt = m_DragPanel.AddComponent<RectTransform>();
            if (rt != null)
            {
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.one;
            }
        }
    }
    /// <summary>
    /// 更新位置
    /// </summary>
    void UpdatePos()
    {
        if (m_Object == null)
            return;
        m_Object.transform.localPosition = MyUnity.ScreenToUIPos(Input.mousePosition);
    }
    /// <summary>
    /// 销毁保存数据
    /// </summary>
    public void Release()
    {
        RemoveNotify();
        Clear();
        if (m_DragPanel != null)
        {
            // Clear has put the dragged object back, so only the panel goes.
            UnityEngine.Object.Destroy(m_DragPanel);
            m_DragPanel = null;
        }
    }
}
