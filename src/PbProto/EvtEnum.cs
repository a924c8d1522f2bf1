namespace PbProto
{
    /// <summary>
    /// Event ids on GI.evtMgr shared with the protocol side; payload: the chapter task trigger id.
    /// </summary>
    public static class EvtEnum
    {
        public const int CLIENT_ENTER_CHAPTER_TASK_TRIGGER = 3001;
        public const int CLIENT_EXIT_CHAPTER_TASK_TRIGGER = 3002;
        public const int CLIENT_COMPLETE_CHAPTER_TASK_TRIGGER = 3003;
    }
}
