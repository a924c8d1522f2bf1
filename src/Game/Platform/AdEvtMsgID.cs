namespace Game.Platform
{
    /// <summary>
    /// Ids of the game events AdMgr raises on GI.evtMgr for the ad SDK's callbacks.
    /// </summary>
    public static class AdEvtMsgID
    {
        // Rewarded video: load failed (payload code+message), play started and play rewarded
        // (payload the SDK's ATCallbackInfo), play failed (payload the code).
        public const int OnRewardVideoLoadFailure = 9101;
        public const int OnRewardVideoPlayStart = 9102;
        public const int OnRewardVideoPlayFailure = 9103;
        public const int OnRewardVideoPlaySuccess = 9104;
        // Interstitial: closed (payload ATCallbackInfo), show failed (no payload).
        public const int OnInterstitialClose = 9105;
        public const int OnInterstitialShowFail = 9106;
    }
}
