/*
 * Holds one shape and draws it each time the editor draws gizmos. Each Draw call replaces the
 * previous shape and its points, so only the last one is shown, in the color from SetColor (red by
 * default).
 */
using UnityEngine;

public class DebugGizmoComp : MonoBehaviour
{
    Color _color = Color.red;

    public void SetColor(Color color)
    {
        _color = color;
    }

    GizmoDrawType _drawType;
    /// <summary>
    /// These fields are shared by all shapes, and each shape reads only the ones its Draw call
    /// sets. For example, a sphere uses only _a and _r.
    /// </summary>
    Vector3 _a, _b, _c, _d;
    float _r;

    public void DrawLine(Vector3 a, Vector3 b)
    {
        _drawType = GizmoDrawType.line;
        _a = a;
        _b = b;
    }

    /// <summary>
    /// Gizmos.DrawRay treats b as a direction and length from a, not as an end point.
    /// </summary>
    public void DrawRay(Vector3 a, Vector3 b)
    {
        _drawType = GizmoDrawType.ray;
        _a = a;
        _b = b;
    }

    public void DrawSphere(Vector3 a, float r)
    {
        _drawType = GizmoDrawType.sphere;
        _a = a;
        _r = r;
    }

    public void DrawTriangle(Vector3 a, Vector3 b, Vector3 c)
    {
        _drawType = GizmoDrawType.triangle;
        _a = a;
        _b = b;
        _c = c;
    }

    public void DrawRect(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
    {
        _drawType = GizmoDrawType.rect;
        _a = a;
        _b = b;
        _c = c;
        _d = d;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = _color;
        switch (_drawType)
        {
            case GizmoDrawType.line: Gizmos.DrawLine(_a, _b); break;
            case GizmoDrawType.ray: Gizmos.DrawRay(_a, _b); break;
            case GizmoDrawType.sphere: Gizmos.DrawSphere(_a, _r); break;
            // Triangle and rect are drawn as closed outlines of straight lines, with the last
            // corner joined back to the first.
            case GizmoDrawType.triangle: Gizmos.DrawLine(_a, _b); Gizmos.DrawLine(_b, _c); Gizmos.DrawLine(_c, _a); break;
            case GizmoDrawType.rect: Gizmos.DrawLine(_a, _b); Gizmos.DrawLine(_b, _c); Gizmos.DrawLine(_c, _d); Gizmos.DrawLine(_d, _a); break;
        }
    }
}
