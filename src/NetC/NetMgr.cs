namespace NetC
{
    /// <summary>
    /// Network manager held by GI; created in GI.InstMgrs and initialised in GI.Init.
    /// </summary>
    public class NetMgr
    {
        public void Init()
        {
        }
    }
}
