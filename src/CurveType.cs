/// <summary>
/// The wave LineRenderController draws in 2D mode.
/// </summary>
public enum CurveType
{
    Sin,
    Cos,
    Tan,
    Ctan,
}
