/// <summary>
/// What a download reports to its callbacks: its name (the key the caller matches on), a parameter, and the progress.
/// </summary>
public class NotiData
{
    public string mName;
    public object mParam;
    /// <summary>Progress from 0 to 1.</summary>
    public float percent;

    public NotiData(string name, object param)
    {
        mName = name;
        mParam = param;
    }
}
