/*
 * Exercises the ad manager and the platform manager through the event manager. Events subscribes
 * one recorder per ad event id, runs an action, pumps the engine loop until the wanted id has been
 * recorded, and then unsubscribes, so each assertion sees only what that action raised, in the
 * order it was raised. Every test boots the environment first. The platform test also changes a
 * log listener, event 12 and Application.platform, and restores all three in finally so later
 * tests start from the desktop player again.
 */
using System.Collections.Generic;
using AnyThinkAds.Api;
using Game.Platform;
using UnityBase.Event;
using UnityEngine;
using Xunit;

/// <summary>Issue 7: GI.adMgr against the ad service; the SDK calls back off the main thread and Loom brings it to GI.evtMgr.</summary>
public class AdTests
{
    static readonly int[] AdIds =
    {
        AdEvtMsgID.OnRewardVideoLoadFailure, AdEvtMsgID.OnRewardVideoPlayStart, AdEvtMsgID.OnRewardVideoPlayFailure,
        AdEvtMsgID.OnRewardVideoPlaySuccess, AdEvtMsgID.OnInterstitialClose, AdEvtMsgID.OnInterstitialShowFail,
    };

    /// <summary>Runs act and returns the ad events raised on GI.evtMgr until one with id until comes.</summary>
    static List<KeyValuePair<int, object>> Events(System.Action act, int until)
    {
        var got = new List<KeyValuePair<int, object>>();
        var cbs = new List<EvtCallback>();
        foreach (int id in AdIds)
        {
            // The foreach variable is fresh on each pass, so every recorder tags its entries with
            // its own id.
            EvtCallback cb = (v, p) => got.Add(new KeyValuePair<int, object>(id, v));
            cbs.Add(cb);
            GI.evtMgr.On(id, cb);
        }
        act();
        // The callbacks come back on later frames, so got is only complete once the loop has run
        // and seen the until id.
        EngineLoop.RunUntil(() => got.Exists(e => e.Key == until));
        // Off gets the same delegate instances that were passed to On, paired by index with AdIds,
        // so no recorder outlives this call.
        for (int i = 0; i < AdIds.Length; i++) GI.evtMgr.Off(AdIds[i], cbs[i]);
        return got;
    }

    [Fact]
    public void RewardedVideoLoadsPlaysAndRewards()
    {
        TestEnv.Boot();
        var ad = GI.adMgr;
        ad.LoadVideo("rv1");
        // Only one load may be in flight, so the ad that becomes ready is rv1.
        ad.LoadVideo("rv2"); // dropped: a load is in flight
        EngineLoop.RunUntil(ad.HasReady);
        Assert.True(ad.HasReady());

        var got = Events(() => ad.ShowVideo("scene1"), AdEvtMsgID.OnRewardVideoPlaySuccess);
        // Start comes before success, and no failure is raised in between.
        Assert.Equal(new[] { AdEvtMsgID.OnRewardVideoPlayStart, AdEvtMsgID.OnRewardVideoPlaySuccess }, got.ConvertAll(e => e.Key));
        Assert.Equal("rv1", ((ATCallbackInfo)got[1].Value).adunit_id);
        // Showing uses up the loaded video.
        Assert.False(ad.HasReady());

        // With nothing loaded, the failure is the only event raised.
        got = Events(() => ad.ShowVideo("scene1"), AdEvtMsgID.OnRewardVideoPlayFailure);
        Assert.Single(got);

        got = Events(() => ad.LoadVideo(""), AdEvtMsgID.OnRewardVideoLoadFailure);
        // An empty placement id fails the load, and the event carries that message string as its
        // value.
        Assert.Equal("4001placement id is empty", got[0].Value);
        Assert.False(ad.HasReady());
    }

    [Fact]
    public void InterstitialShowsClosesAndLoadsAgain()
    {
        TestEnv.Boot();
        var ad = GI.adMgr;
        // A failed load registers the listener but loads nothing, so the show fails.
        ad.loadInterstitialAd("");
        // Only the isLoading flag is awaited, because a failed load never becomes ready.
        EngineLoop.RunUntil(() => ad.CheckAdStatus().Contains("\"isLoading\":false"));
        var got = Events(ad.ShowInterstitalVideo, AdEvtMsgID.OnInterstitialShowFail);
        // The show failure carries no callback info.
        Assert.Null(got[0].Value);

        ad.loadInterstitialAd("it1");
        EngineLoop.RunUntil(() => ad.CheckAdStatus().Contains("\"isReady\":true"));
        Assert.Equal("{\"placementId\":\"it1\",\"isLoading\":false,\"isReady\":true}", ad.CheckAdStatus());

        got = Events(ad.ShowInterstitalVideo, AdEvtMsgID.OnInterstitialClose);
        Assert.Equal("it1", ((ATCallbackInfo)Assert.Single(got).Value).adunit_id);
        // No load call is made after the close, and the test still expects isReady to come back
        // true.
        EngineLoop.RunUntil(() => ad.CheckAdStatus().Contains("\"isReady\":true"));
        Assert.Contains("\"isReady\":true", ad.CheckAdStatus());
    }

    [Fact]
    public void PlatformMessagesBecomeEventsAndCallsReachTheActivity()
    {
        TestEnv.Boot();
        object got = null;
        EvtCallback cb = (v, p) => got = v;
        var logs = new List<string>();
        Application.LogCallback log = (m, st, t) => logs.Add(m);
        GI.evtMgr.On(12, cb);
        Application.logMessageReceived += log;
        // Saved here so that finally can restore it and rerun Init.
        var platform = Application.platform;
        try
        {
            // The text before the first bar is the event id, and the rest, bars included, is the
            // value: "12|a|b" raises event 12 with "a|b".
            GI.platformMgr.OnRecvPlatformMsg("12|a|b");
            Assert.Equal("a|b", got);
            got = null;
            GI.platformMgr.OnRecvPlatformMsg("nobar");
            // A message without a bar, and one whose id is not a number, raise nothing and are
            // only logged.
            GI.platformMgr.OnRecvPlatformMsg("x|1");
            Assert.Null(got);
            Assert.Contains(logs, l => l.EndsWith("valid msg1: nobar"));
            Assert.Contains(logs, l => l.EndsWith("valid msg2: x|1"));
            GI.platformMgr.CallMethod("Vibrate");
            GI.platformMgr.CallMethod("Share", "hi");
            Assert.Contains(logs, l => l.EndsWith("currentActivity.Call Vibrate()"));
            // Each call is logged with its arguments inside parentheses, or with empty parentheses
            // when there are none.
            Assert.Contains(logs, l => l.EndsWith("currentActivity.Call Share(hi)"));

            Assert.Equal(EPlatform.Editor, GI.platformMgr.platform);   // the boot's Init on a desktop player
            Application.platform = RuntimePlatform.IPhonePlayer;
            // Init reads Application.platform again, so each switch takes effect only after this
            // call.
            GI.platformMgr.Init();
            Assert.True(GI.platformMgr.isIOS);
            Application.platform = RuntimePlatform.Android;
            GI.platformMgr.Init();
            Assert.True(GI.platformMgr.isAndroid);
        }
        finally
        {
            Application.logMessageReceived -= log;
            GI.evtMgr.Off(12, cb);
            Application.platform = platform;
            GI.platformMgr.Init();
        }
    }
}
