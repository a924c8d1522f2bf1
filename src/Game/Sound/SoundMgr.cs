namespace Game.Sound
{
    /// <summary>
    /// Sound manager held by GI; created in GI.InstMgrs and initialised in GI.Init.
    /// </summary>
    public class SoundMgr
    {
        public void Init()
        {
        }
    }
}
