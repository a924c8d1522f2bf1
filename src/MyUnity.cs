/*
 * Static helpers for Unity scene objects and UI: creating and searching hierarchies, toggling
 * activity and layers, distance math, mapping world and screen points into canvas-local
 * coordinates, and adding Canvas or Selectable components. Conversions that take no canvas
 * argument use UIRoot.Instance.rootCanvas, so UIRoot must have run Awake before they are called.
 * Graying goes through ProcessMaterial, which collects Graphic components and hands each one to a
 * callback that swaps its material. The shared gray material is created by SetGrayShader, which
 * must be called before SetGray.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyUnity
{
    /// <summary>
    /// Shared gray material, null until SetGrayShader runs. SetGray compares materials against this
    /// exact instance to tell which Graphics it grayed.
    /// </summary>
    static Material _grayMat;

    public static GameObject CreateNewObject(string name, Transform parent = null)
    {
        // A null or empty name falls back to "NewObject".
        name = string.IsNullOrEmpty(name) ? "NewObject" : name;
        GameObject newObj = new GameObject(name);
        // SetParent keeps the world pose by default, so the local transform is reset afterwards to
        // put the object at the parent's origin with unit scale. A null parent leaves it at the
        // scene root.
        newObj.transform.SetParent(parent);
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localRotation = Quaternion.identity;
        newObj.transform.localScale = Vector3.one;
        return newObj;
    }

    /// <summary>
    /// 是否为空(使用这个来判断,而非直接用 go == null 方式)
    /// </summary>
    public static bool IsNull(UnityEngine.Object go)
    {
        // The parameter is typed UnityEngine.Object, so Unity's overloaded == applies and a
        // destroyed object also counts as null, not just a null reference.
        return go == null;
    }

    /// <summary>
    /// 设置active,好处是:当值没有变化时,不会做无用功,性能消耗少
    /// </summary>
    public static void SetActive(GameObject go, bool value)
    {
        // Returns early when the object is missing or activeSelf already equals the value.
        // activeSelf ignores parents, so an object under an inactive parent can still be switched.
        if (go == null || go.activeSelf == value) return;
        go.SetActive(value);
    }

    /// <summary>
    /// 设置active,好处是:当值没有变化时,不会做无用功,性能消耗少
    /// </summary>
    public static void SetActive(Transform tran, bool value)
    {
        if (tran == null || tran.gameObject.activeSelf == value) return;
        tran.gameObject.SetActive(value);
    }

    /// <summary>
    /// 设置层级
    /// </summary>
    public static void SetLayer(Transform root, string layerName)
    {
        // NameToLayer returns -1 for a name not defined in the project. Unlike the GameObject
        // overload, this overload does not check for null or empty input.
        SetLayer(root, UnityEngine.LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// 设置层级
    /// </summary>
    public static void SetLayer(GameObject go, string layerName)
    {
        if (go == null || string.IsNullOrEmpty(layerName)) return;
        SetLayer(go.transform, UnityEngine.LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// 设置层级
    /// </summary>
    public static void SetLayer(Transform root, int layer)
    {
        // Sets the layer on root and then recurses depth-first into every child, including
        // inactive ones.
        root.gameObject.layer = layer;
        for (int ii = 0; ii < root.childCount; ++ii)
        {
            SetLayer(root.GetChild(ii), layer);
        }
    }

    /// <summary>
    /// 设置层级
    /// </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        if (go == null) return;
        SetLayer(go.transform, layer);
    }

    /// <summary>
    /// XZ平面直线距离的平方
    /// </summary>
    public static float ComputeVector3Sqr(Vector3 v1, Vector3 v2)
    {
        // Y is ignored, so (0,5,0) and (3,0,4) give 9+16=25. Compare the result against a squared
        // range to avoid taking a square root.
        return (v1.x - v2.x) * (v1.x - v2.x) + (v1.z - v2.z) * (v1.z - v2.z);
    }

    /// <summary>
    /// 路径距离
    /// </summary>
    public static float ComputePathV3Dis(List<Vector3> path)
    {
        // Adds up the straight segments between consecutive points, walking from the end
        // backwards. A null list, or one with fewer than two points, gives 0.
        if (path == null) return 0.0f;
        float distan = 0.0f;
        for (int i = (path.Count - 1); i > 0; i--)
        {
            distan += Vector3.Distance(path[i], path[i - 1]);
        }
        return distan;
    }

    /// <summary>
    /// world坐标转UI的local坐标(基于UIRoot.Inst.rootCanvas)
    /// </summary>
    public static Vector2 WorldToUIPos(Vector3 wPos)
    {
        return WorldToUIPos(wPos, UIRoot.Instance.rootCanvas);
    }

    /// <summary>
    /// world坐标转UI的local坐标
    /// </summary>
    public static Vector2 WorldToUIPos(Vector3 wPos, Canvas canvas)
    {
        // Projects through Camera.main, which must exist, then maps the resulting screen point
        // into the canvas.
        return ScreenToUIPos(Camera.main.WorldToScreenPoint(wPos), canvas);
    }

    /// <summary>
    /// 屏幕坐标转UI的local坐标(基于UIRoot.Inst.rootCanvas)
    /// </summary>
    public static Vector2 ScreenToUIPos(Vector3 screenPos)
    {
        return ScreenToUIPos(screenPos, UIRoot.Instance.rootCanvas);
    }

    /// <summary>
    /// 屏幕坐标转UI的local坐标
    /// </summary>
    public static Vector2 ScreenToUIPos(Vector3 screenPos, Canvas canvas)
    {
        Vector2 uiPos = Vector2.zero;
        // The result is in the canvas RectTransform's local space, measured from its pivot, and
        // uses the canvas's worldCamera for the projection.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPos, canvas.worldCamera, out uiPos);
        return uiPos;
    }

    /// <summary>
    /// 判断屏幕坐标是否在矩形内
    /// </summary>
    public static bool CheckPosInRect(RectTransform rectTransform, Vector3 pos)
    {
        // Always uses the root canvas camera, so it fits rects that live under UIRoot's canvas.
        return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, pos, UIRoot.Instance.rootCanvas.worldCamera);
    }

    /// <summary>
    /// 屏幕坐标转世界坐标
    /// </summary>
    public static Vector3 ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
    {
        // Returns the same point it writes to worldPoint, so callers can use either form.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint);
        return worldPoint;
    }

    /// <summary>
    /// 为go添加Canvas组件
    /// </summary>
    public static void CreateCanvas(GameObject go, int sortingOrder, bool addCanvasGroup)
    {
        if (go == null) return;
        // An existing Canvas is reused. GraphicRaycaster and CanvasGroup are added only when the
        // Canvas itself is newly created.
        Canvas canvas = go.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = go.AddComponent<Canvas>();
            go.AddComponent<GraphicRaycaster>();
            if (addCanvasGroup)
            {
                go.AddComponent<CanvasGroup>();
            }
        }
        // overrideSorting makes this canvas use its own sortingOrder instead of inheriting one,
        // and TexCoord1 exposes a second UV channel to shaders.
        canvas.overrideSorting = true;
        canvas.sortingOrder = sortingOrder;
        canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.TexCoord1;
    }

    /// <summary>
    /// 为go添加Selectable组件
    /// </summary>
    public static void CreateSelectable(GameObject go)
    {
        Selectable selectable = go.GetComponent<Selectable>();
        if (selectable == null)
        {
            selectable = go.AddComponent<Selectable>();
        }
        // With Transition set to None, the Selectable does not tint or swap graphics when its
        // state changes.
        selectable.transition = Selectable.Transition.None;
    }

    /// <summary>
    /// 查找Component
    /// </summary>
    public static UnityEngine.Component FindChildComponent(GameObject go, string name, string typeName)
    {
        // Finds the first child with this name anywhere in the subtree, then looks up a component
        // by type name. Returns null if either lookup fails.
        Transform child = FindChild(go.transform, name);
        if (child != null)
        {
            return child.GetComponent(typeName);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 查找Component
    /// </summary>
    public static UnityEngine.Component FindChildComponent(Component c, string name, string typeName)
    {
        Transform child = FindChild(c.transform, name);
        if (child != null)
        {
            return child.GetComponent(typeName);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 查找Component
    /// </summary>
    public static UnityEngine.Component FindChildComponentByType(GameObject go, string name, Type type)
    {
        // Same subtree search as the string overloads, but the component is matched by a Type
        // object.
        Transform child = FindChild(go.transform, name);
        if (child != null)
        {
            return child.GetComponent(type);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 查找Component
    /// </summary>
    public static UnityEngine.Component FindChildComponentByType(Component c, string name, Type type)
    {
        Transform child = FindChild(c.transform, name);
        if (child != null)
        {
            return child.GetComponent(type);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 查找子物体
    /// </summary>
    public static Transform FindChild(Transform t, string name)
    {
        // Transform.Find checks direct children first and also accepts slash paths. Only when that
        // misses does the search recurse depth-first, returning the first match in child order.
        Transform ret = t.Find(name);
        if (ret != null)
        {
            return ret;
        }
        int childCount = t.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            Transform child = t.GetChild(i);
            ret = FindChild(child, name);
            if (ret != null)
            {
                return ret;
            }
        }
        return null;
    }

    /// <summary>
    /// 查找子物体
    /// </summary>
    public static Transform FindChild(GameObject go, string name)
    {
        return FindChild(go.transform, name);
    }

    public static void SetGray(GameObject go, bool gray, bool applyChildren)
    {
        // Graying replaces only a Graphic still on its default material, and ungraying clears only
        // one holding _grayMat. Custom materials are left alone, and repeated calls change
        // nothing. Assigning null makes the Graphic fall back to its default material.
        ProcessMaterial(go, applyChildren, (haveMaterialComponent) =>
        {
            if (gray)
            {
                if (haveMaterialComponent.material == haveMaterialComponent.defaultMaterial)
                {
                    haveMaterialComponent.material = _grayMat;
                }
            }
            else
            {
                if (haveMaterialComponent.material == _grayMat)
                {
                    haveMaterialComponent.material = null;
                }
            }
        }
        );
    }

    public static void SetGrayShader(Shader shader)
    {
        _grayMat = new Material(shader);
    }

    /// <summary>
    /// Callback that ProcessMaterial invokes once for each Graphic it collects.
    /// </summary>
    delegate void OnGameobjectProcess(Graphic haveMaterialComponent);
    /// <summary>
    /// 设置go材质
    /// </summary>
    private static void ProcessMaterial(GameObject go, bool applyChildren, OnGameobjectProcess delegateFunc)
    {
        if (applyChildren)
        {
            // GetComponentsInChildren includes go itself, and passing true also picks up inactive
            // children.
            Graphic[] targets = go.GetComponentsInChildren<Graphic>(true);
            for (int i = 0; i < targets.Length; i++)
            {
                delegateFunc(targets[i]);
            }
        }
        else
        {
            Graphic target = go.GetComponent<Graphic>();
            // Graphic's bool conversion is false for a missing or destroyed component.
            if (target)
            {
                delegateFunc(target);
            }
        }
    }
}
