/// <summary>
/// How LineRenderController shapes its line: a wave in the plane of Head and Tail, or random 3D jitter.
/// </summary>
public enum LineType
{
    TwoD,
    ThreeD,
}
