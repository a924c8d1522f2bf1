/// <summary>
/// Ids of the boot's events on GI.evtMgr.
/// </summary>
public static class EventDefine
{
    /// <summary>The part package is downloaded (no payload).</summary>
    public const int PartPackageOK = 9001;
    /// <summary>Part package download progress (a boxed float from 0 to 1).</summary>
    public const int PartPkgProgress = 9002;
    /// <summary>The part package's files are moved into the data folder (no payload).</summary>
    public const int PartPackageMoveEnd = 9003;
}
