namespace UnityBase.Net
{
    /// <summary>
    /// The framework's HTTP manager (UB.httpMgr). Nothing sends through it yet: requests are made
    /// where they are needed.
    /// </summary>
    public class HttpMgr
    {
    }
}
