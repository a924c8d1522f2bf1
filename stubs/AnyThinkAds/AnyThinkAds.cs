// Stands in for the AnyThink (TopOn) ad SDK's Unity API: a plain ad service that loads and shows placements, calling back from a worker thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace AnyThinkAds.Api
{
    public interface ATRewardedVideoListener
    {
        void onRewardedVideoAdLoaded(string unitId);
        void onRewardedVideoAdLoadFail(string unitId, string code, string message);
        void onRewardedVideoAdPlayStart(string unitId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayEnd(string unitId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayFail(string unitId, string code, string message);
        void onRewardedVideoAdPlayClosed(string unitId, bool isReward, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayClicked(string unitId, ATCallbackInfo callbackInfo);
        void onReward(string unitId, ATCallbackInfo callbackInfo);
    }

    public interface ATInterstitialAdListener
    {
        void onInterstitialAdLoad(string placementId);
        void onInterstitialAdLoadFail(string placementId, string code, string message);
        void onInterstitialAdShow(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdClose(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdClick(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdStartPlayingVideo(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdEndPlayingVideo(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdFailedToPlayVideo(string placementId, string code, string message);
        void onInterstitialAdFailedToShow(string placementId);
    }

    /// <summary>What the service tells about one shown ad.</summary>
    public class ATCallbackInfo
    {
        /// <summary>
        /// Only the ad unit id is kept here; the SDK's callback info carries many more fields, such
        /// as network and eCPM details.
        /// </summary>
        public readonly string adunit_id;

        public ATCallbackInfo(string placementId) { adunit_id = placementId; }

        public override string ToString() => "{\"adunit_id\":\"" + adunit_id + "\"}";
    }

    public static class ATSDKAPI
    {
        static bool logDebug;

        public static void setLogDebug(bool on) => logDebug = on;

        /// <summary>
        /// This stub only logs, and only when debug logging is on; the SDK starts its native SDK
        /// here, and appkey goes unused.
        /// </summary>
        public static void initSDK(string appid, string appkey)
        {
            if (logDebug) UnityEngine.Debug.Log("ATSDKAPI.initSDK " + appid);
        }
    }

    /// <summary>Load/show state of the placements of one ad format.</summary>
    public class ATPlacements
    {
        public const string EmptyPlacementCode = "4001";
        readonly Dictionary<string, bool> loading = new Dictionary<string, bool>();
        readonly HashSet<string> ready = new HashSet<string>();

        /// <summary>Starts a load; the outcome is reported from a worker thread. An empty id fails.</summary>
        protected void Load(string placementId, Action<string> loaded, Action<string, string, string> failed)
        {
            lock (this) loading[placementId ?? ""] = true;
            // No ad is requested here: any non-empty id loads at once, whereas the SDK fetches an
            // ad over the network.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                bool ok = !string.IsNullOrEmpty(placementId);
                lock (this)
                {
                    loading.Remove(placementId ?? "");
                    if (ok) ready.Add(placementId);
                }
                if (ok) loaded(placementId);
                else failed(placementId, EmptyPlacementCode, "placement id is empty");
            });
        }

        /// <summary>Shows the loaded ad of the placement (used up by the show), or fails when none is loaded; from a worker thread.</summary>
        protected void Show(string placementId, Action<ATCallbackInfo> shown, Action failed)
        {
            bool loaded;
            lock (this) loaded = placementId != null && ready.Remove(placementId);
            var info = new ATCallbackInfo(placementId);
            ThreadPool.QueueUserWorkItem(_ => { if (loaded) shown(info); else failed(); });
        }

        public string checkAdStatus(string placementId)
        {
            lock (this)
            {
                string id = placementId ?? "";
                return "{\"placementId\":\"" + id + "\",\"isLoading\":" + (loading.ContainsKey(id) ? "true" : "false")
                    + ",\"isReady\":" + (ready.Contains(id) ? "true" : "false") + "}";
            }
        }
    }

    public class ATRewardedVideo : ATPlacements
    {
        public static readonly ATRewardedVideo Instance = new ATRewardedVideo();
        ATRewardedVideoListener listener;

        public void setListener(ATRewardedVideoListener l) => listener = l;

        /// <summary>
        /// pairs is ignored in this stub; the SDK passes these extras along with the load request.
        /// </summary>
        public void loadVideoAd(string placementId, Dictionary<string, string> pairs)
            => Load(placementId, id => listener?.onRewardedVideoAdLoaded(id), (id, code, msg) => listener?.onRewardedVideoAdLoadFail(id, code, msg));

        /// <summary>A loaded ad plays through: start, end, reward, close with the reward granted.</summary>
        public void showAd(string placementId)
        {
            var l = listener;
            if (l == null) return;
            // Every show runs the whole playback and grants the reward at once, unlike the SDK,
            // where these callbacks follow real viewing.
            Show(placementId, info =>
            {
                l.onRewardedVideoAdPlayStart(placementId, info);
                l.onRewardedVideoAdPlayEnd(placementId, info);
                l.onReward(placementId, info);
                l.onRewardedVideoAdPlayClosed(placementId, true, info);
            }, () => l.onRewardedVideoAdPlayFail(placementId, "4002", "no ad loaded for the placement"));
        }
    }

    public class ATInterstitialAd : ATPlacements
    {
        public static readonly ATInterstitialAd Instance = new ATInterstitialAd();
        ATInterstitialAdListener listener;

        public void setListener(ATInterstitialAdListener l) => listener = l;

        public void loadInterstitialAd(string placementId, Dictionary<string, string> pairs)
            => Load(placementId, id => listener?.onInterstitialAdLoad(id), (id, code, msg) => listener?.onInterstitialAdLoadFail(id, code, msg));

        /// <summary>A loaded ad is shown and closed; otherwise the show fails.</summary>
        public void showInterstitialAd(string placementId)
        {
            var l = listener;
            if (l == null) return;
            Show(placementId, info =>
            {
                l.onInterstitialAdShow(placementId, info);
                l.onInterstitialAdClose(placementId, info);
            }, () => l.onInterstitialAdFailedToShow(placementId));
        }
    }
}
