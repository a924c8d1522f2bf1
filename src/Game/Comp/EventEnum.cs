namespace Game.Comp
{
    /// <summary>
    /// Event ids of the scene triggers.
    /// </summary>
    public static class EventEnum
    {
        /// <summary>On the trap's scene object: a scene object's body entered; payload: its id.</summary>
        public const int SO_CS_GRID1001 = 1201;
        /// <summary>On the trap's scene object: a scene object's body left; payload: its id.</summary>
        public const int SO_CS_GRID1002 = 1202;
        /// <summary>On GI.evtMgr: the main role entered a monster trigger; payload: the trigger id.</summary>
        public const int SCENE_MONSTER_TRIGGER_ENTER = 2001;
        /// <summary>On GI.evtMgr: the main role left a monster trigger; payload: the trigger id.</summary>
        public const int SCENE_MONSTER_TRIGGER_EXIT = 2002;
        /// <summary>On GI.evtMgr: the main role stayed the whole time; payload: the trigger id.</summary>
        public const int SCENE_MONSTER_GEN_TRIGGER = 2003;
    }
}
