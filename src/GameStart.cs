using UnityEngine;

/// <summary>
/// Added by GameInit once the resources are ready: creates and joins the game's managers, then boots Lua.
/// </summary>
public class GameStart : MonoBehaviour
{
    void Awake()
    {
        GI.InstMgrs();
        GI.Init();
        GI.luaMgr.DoLuaInit();
    }
}
