using UnityEngine;

/// <summary>
/// Short forms for placing objects, as the UI helpers call them.
/// </summary>
public static class GameObjectExt
{
    public static void SetParent(this GameObject go, Transform parent)
    {
        go.transform.SetParent(parent);
    }

    public static void SetLocalPosition(this GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
    }

    /// <summary>
    /// x, y, z are euler angles in degrees.
    /// </summary>
    public static void SetLocalRotation(this GameObject go, float x, float y, float z)
    {
        go.transform.localRotation = Quaternion.Euler(x, y, z);
    }

    public static void SetLocalScale(this GameObject go, float s)
    {
        go.transform.localScale = new Vector3(s, s, s);
    }

    public static RectTransform rectTransform(this Component c)
    {
        return c.transform as RectTransform;
    }
}
