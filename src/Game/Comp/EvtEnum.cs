namespace Game.Comp
{
    /// <summary>
    /// Event ids raised on a scene object's evtCtrl.
    /// </summary>
    public static class EvtEnum
    {
        /// <summary>The main body was attached (SceneObject.SetAttachGameObject raises 1001); payload: the object.</summary>
        public const int CS_MAINBODY_ATTACHED = 1001;
        /// <summary>ModelMatComp saved the original materials; payload: the ModelMatComp.</summary>
        public const int CS_MODEL_MAT_SET_UP = 1002;
    }
}
