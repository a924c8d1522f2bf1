/*
 * Wraps the AnyThink/TopOn ad SDK for rewarded video and interstitial ads. InitTopOnSDK starts the
 * SDK, and the load methods store a placement id, attach one listener per ad type on first use,
 * then request an ad. The show methods later reuse the stored id, so a load has to come before a
 * show. Each SDK callback queues its work through Loom to run on the main thread. That work sets
 * flags on the shared GI.adMgr instance and raises AdEvtMsgID events through GI.evtMgr.
 */
using AnyThinkAds.Api;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Platform
{
    /// <summary>
    /// 广告管理器
    /// </summary>
    public class AdMgr
    {
        /// <summary>
        /// Rewarded-video callbacks. They write isLoading and isAdReady on GI.adMgr, not on
        /// whichever instance created the listener, so the state only matters on that shared
        /// instance.
        /// </summary>
        class ATCallbackListener : ATRewardedVideoListener
        {
            public void onRewardedVideoAdLoaded(string unitId)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer onRewardedVideoAdLoaded------");
                    // Clearing isLoading lets the next LoadVideo call through its guard. Setting
                    // isAdReady makes HasReady return true until playback starts.
                    GI.adMgr.isLoading = false;
                    GI.adMgr.isAdReady = true;
                });
            }

            public void onRewardedVideoAdLoadFail(string unitId, string code, string message)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer onRewardedVideoAdLoadFail------:code" + code + "--message:" + message);
                    // The event payload is the code and message joined with no separator.
                    // isLoading is cleared so a retry can load again, and isAdReady is left as it
                    // was.
                    GI.evtMgr.Event(AdEvtMsgID.OnRewardVideoLoadFailure, code + message);
                    GI.adMgr.isLoading = false;
                });
            }

            public void onRewardedVideoAdPlayStart(string unitId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer onRewardedVideoAdPlayStart------");
                    // Readiness drops as soon as playback starts. Nothing here asks for a new ad,
                    // so HasReady stays false until another LoadVideo completes.
                    GI.adMgr.isAdReady = false;
                    GI.evtMgr.Event(AdEvtMsgID.OnRewardVideoPlayStart, callbackInfo);
                });
            }

            public void onRewardedVideoAdPlayEnd(string unitId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer onRewardedVideoAdPlayEnd------");
                });
            }

            public void onRewardedVideoAdPlayFail(string unitId, string code, string message)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer onRewardedVideoAdPlayFail------code:" + code + "---message:" + message);
                    // Only the error code goes into the event; the message is just logged.
                    GI.evtMgr.Event(AdEvtMsgID.OnRewardVideoPlayFailure, code);

                });
            }

            public void onRewardedVideoAdPlayClosed(string unitId, bool isReward, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer onRewardedVideoAdPlayClosed------isReward:" + isReward);
                    // The success event fires only when the SDK reports a reward. Closing without
                    // one raises no event at all.
                    if (isReward)
                    {
                        GI.evtMgr.Event(AdEvtMsgID.OnRewardVideoPlaySuccess, callbackInfo);
                    }
                });
            }

            public void onRewardedVideoAdPlayClicked(string unitId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer onRewardVideoAdPlayClicked------");
                });
            }

            public void onReward(string unitId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer onReward------");
                });
            }
        }
        /// <summary>
        /// Created lazily on the first LoadVideo and registered with the SDK once, then reused for
        /// every later load.
        /// </summary>
        private ATCallbackListener callbackListener = null;
        /// <summary>
        /// Written by LoadVideo and read by ShowVideo.
        /// </summary>
        private string mPlacementId;

        // 视频广告是否已经准备
        private bool isAdReady = false;
        // 正在加载中
        private bool isLoading = false;

        public void Init()
        {

        }

        /// <summary>
        /// 初始化TopOn SDK
        /// </summary>
        public void InitTopOnSDK(string appid, string appkey)
        {

            // SDK debug logging is turned on only when GameConst.UpdateMode is false.
            if (!GameConst.UpdateMode)
                ATSDKAPI.setLogDebug(true);

            //Init--- with App ID and APP Key
            ATSDKAPI.initSDK(appid, appkey);
        }

        /// <summary>
        /// //Load mPlacementId of Rewarded Video--广告位Id
        /// </summary>
        public void LoadVideo(string placementId)
        {
            // While a load is in flight, further calls return at once, even with a different
            // placement id, and that id is not stored. Only the loaded or load-fail callback
            // clears the flag, so without either one every later load is ignored.
            if (isLoading)
            {
                return;
            }
            isLoading = true;
            mPlacementId = placementId;
            // The listener is attached only once, so repeated loads do not register it again with
            // the SDK.
            if (callbackListener == null)
            {
                callbackListener = new ATCallbackListener();
                Debug.Log("Developer init video....unitid:" + mPlacementId);
                ATRewardedVideo.Instance.setListener(callbackListener);
            }
            // No extra load parameters are sent; the map is always empty.
            Dictionary<string, string> localMap = new Dictionary<string, string>();
            ATRewardedVideo.Instance.loadVideoAd(mPlacementId, localMap);

        }

        /// <summary>
        /// //Show Rewarded Video
        /// </summary>
        public void ShowVideo(string sceneid)
        {
            Debug.Log("Developer show video....播放广告");
            // Shows the placement stored by the last LoadVideo that got past the in-flight guard.
            // It does not check HasReady first, so callers need to do that.
            ATRewardedVideo.Instance.showAd(mPlacementId);
        }

        /// <summary>
        /// 广告是否已经准备
        /// </summary>
        public bool HasReady()
        {
            // True from the loaded callback until the next play-start callback.
            return isAdReady;
        }
        //******************************插屏广告***********************************************



        /// <summary>
        /// 加载插屏广告
        /// </summary>
        public void loadInterstitialAd(string placementId)
        {
            // Unlike LoadVideo, this has no in-flight guard, so every call stores the id and sends
            // a new load request.
            mInterstitalPlacementId = placementId;
            Debug.Log("加载插屏，广告位Id：" + placementId);
            if (interstitalListener == null)
            {
                interstitalListener = new InterstitalCallback();
                // The interstitial listener is created and registered once, the same way as the
                // rewarded one.
                ATInterstitialAd.Instance.setListener(interstitalListener);
            }
            Dictionary<string, string> localMap = new Dictionary<string, string>();
            ATInterstitialAd.Instance.loadInterstitialAd(mInterstitalPlacementId, localMap);
        }

        /// <summary>
        /// 显示插屏广告
        /// </summary>
        public void ShowInterstitalVideo()
        {
            Debug.Log("ShowInterstitalVideo....播放插屏广告");
            // Uses the id from the most recent loadInterstitialAd call, including the automatic
            // reload after a close.
            ATInterstitialAd.Instance.showInterstitialAd(mInterstitalPlacementId);
        }

        /// <summary>
        /// 插屏广告状态（Json）
        /// </summary>
        public string CheckAdStatus()
        {
            // The SDK's status string is logged and returned unparsed; callers read the JSON
            // themselves.
            string value = ATInterstitialAd.Instance.checkAdStatus(mInterstitalPlacementId);
            Debug.Log("插屏广告Json" + value);
            return value;
        }
        /// <summary>
        /// Created lazily by loadInterstitialAd and reused afterwards.
        /// </summary>
        private InterstitalCallback interstitalListener = null;
        /// <summary>
        /// Written by loadInterstitialAd and read by the show, status and close-reload paths.
        /// </summary>
        private string mInterstitalPlacementId;
        // 插屏广告是否已经准备
        private bool isInterstitalAdReady = false;

        /// <summary>
        /// 插屏广告回调
        /// </summary>
        class InterstitalCallback : ATInterstitialAdListener
        {
            public void onInterstitialAdClick(string placementId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer callback onInterstitialAdClick :" + placementId);
                });
            }

            public void onInterstitialAdClose(string placementId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer callback onInterstitialAdClose :" + placementId);
                    GI.evtMgr.Event(AdEvtMsgID.OnInterstitialClose, callbackInfo);
                    // After each close, another interstitial is requested for the same stored
                    // placement, so one is being fetched before the next show.
                    GI.adMgr.loadInterstitialAd(GI.adMgr.mInterstitalPlacementId);
                });

            }

            public void onInterstitialAdEndPlayingVideo(string placementId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer callback onInterstitialAdEndPlayingVideo :" + placementId);
                });
            }

            public void onInterstitialAdFailedToPlayVideo(string placementId, string code, string message)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    // A playback failure is only logged; no event is raised and no reload is
                    // requested.
                    Debug.Log("Developer callback onInterstitialAdFailedToPlayVideo :" + placementId + "--code:" + code + "--msg:" + message);
                });
            }

            public void onInterstitialAdLoad(string placementId)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer callback onInterstitialAdLoad :" + placementId);
                });
            }

            public void onInterstitialAdLoadFail(string placementId, string code, string message)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    // A load failure is only logged. There is no retry and no event, so the game
                    // learns of it only through CheckAdStatus.
                    Debug.Log("Developer callback onInterstitialAdLoadFail :" + placementId + "--code:" + code + "--msg:" + message);
                });
            }

            public void onInterstitialAdShow(string placementId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer callback onInterstitialAdShow :" + placementId);
                });
            }

            public void onInterstitialAdStartPlayingVideo(string placementId, ATCallbackInfo callbackInfo)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer callback onInterstitialAdStartPlayingVideo :" + placementId);
                });
            }

            public void onInterstitialAdFailedToShow(string placementId)
            {
                Loom.Current.QueueOnMainThread(() =>
                {
                    Debug.Log("Developer callback onInterstitialAdFailedToShow :" + placementId);
                    // The show-failure event carries a null payload, so listeners get no details
                    // about the cause.
                    GI.evtMgr.Event(AdEvtMsgID.OnInterstitialShowFail, null);
                });
            }

        }
    }
}
