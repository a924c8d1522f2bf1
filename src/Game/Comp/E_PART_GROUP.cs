namespace Game.Comp
{
    /// <summary>
    /// Event ids of a scene object's parts, raised on its evtCtrl.
    /// </summary>
    public enum E_PART_GROUP
    {
        /// <summary>The main body was attached (SceneObject.SetAttachGameObject raises 1001).</summary>
        MAINBODY_ATTACHED = 1001,
    }
}
