-- The Lua side's boot: LuaMgr.DoLuaInit runs it with require 'lua1/LuaInit'.
-- evtMgr and adMgr are the game's GI.evtMgr and GI.adMgr (Export2Lua); the bound classes are
-- under Game.Comp, Game.Platform and UnityBase.Event (LuaBinder).

-- The ids of Game.Platform.AdEvtMsgID.
AdEvtMsgID = {
    OnRewardVideoLoadFailure = 9101,
    OnRewardVideoPlayStart = 9102,
    OnRewardVideoPlayFailure = 9103,
    OnRewardVideoPlaySuccess = 9104,
    OnInterstitialClose = 9105,
    OnInterstitialShowFail = 9106,
}

-- The last payload of each ad event (true when it has none), for the game's scripts to read.
adEvents = {}
for name, id in pairs(AdEvtMsgID) do
    evtMgr:On(id, function(value)
        adEvents[name] = value == nil or value
        print("[lua] " .. name .. " " .. tostring(value))
    end)
end

print("[lua] LuaInit done")
