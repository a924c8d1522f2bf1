/// <summary>
/// The shape DebugGizmoComp keeps and draws.
/// </summary>
public enum GizmoDrawType
{
    line,
    ray,
    sphere,
    triangle,
    rect,
}
