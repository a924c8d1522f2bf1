namespace Game
{
    /// <summary>
    /// Ids of AOWDrag's events on GI.evtMgr. Declared in Game so they win over UnityEngine.EventType there.
    /// </summary>
    public static class EventType
    {
        /// <summary>A "DummyCol" object is pressed (no payload; AOWDrag.x, y hold its ground x, z).</summary>
        public const int OnClickDown = 3101;
        /// <summary>The pressed object follows the ground (no payload; x, y are the ground point).</summary>
        public const int OnDraging = 3102;
        /// <summary>The pressed object is released and put back (no payload; x, y the drop point, x = 10000 off ground).</summary>
        public const int OnClickUp = 3103;
        /// <summary>The mouse wheel turned (payload: the boxed float axis value).</summary>
        public const int Scale = 3104;
        /// <summary>One finger moved (no payload; x, y are its screen delta).</summary>
        public const int Dragging = 3105;
        /// <summary>One finger down and not moving (no payload).</summary>
        public const int DragOver = 3106;
        /// <summary>Two fingers moved (payload: the boxed float change of their distance).</summary>
        public const int TouchScale = 3107;
    }
}
