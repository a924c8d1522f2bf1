using System;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Zip helpers over SharpZipLib.
/// </summary>
public static class ZipUtility
{
    /// <summary>
    /// Extracts every entry of the zip under outputDir, keeping its folders. Returns false when the zip can't be read.
    /// The callback, when given, is told the result.
    /// </summary>
    public static bool UnzipFile(string zipFilePath, string outputDir, string password, Action<bool> callback)
    {
        bool success;
        try
        {
            new FastZip { Password = password }.ExtractZip(zipFilePath, outputDir, null);
            success = true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("unzip " + zipFilePath + " failed: " + e.Message);
            success = false;
        }
        callback?.Invoke(success);
        return success;
    }
}
