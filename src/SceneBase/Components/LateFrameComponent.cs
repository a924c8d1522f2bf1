using UnityBase.Timer;

namespace SceneBase.Components
{
    /// <summary>
    /// Like FrameComponent, but ticked by the scene's late-update timer, after every Update.
    /// </summary>
    public class LateFrameComponent : FrameComponent
    {
        protected override object Register(OnTimerEvent tick)
        {
            return GI.soMgr.RegisterLateUpdate(frameRate, tick, priority);
        }

        protected override void UnRegister(object key)
        {
            GI.soMgr.UnRegisterLateUpdate(key);
        }
    }
}
