using UnityBase.Timer;

namespace SceneBase.Components
{
    /// <summary>
    /// Like FrameComponent, but ticked by the scene's late-update timer, after every Update.
    /// </summary>
    public class LateFrameComponent : Component
    {
        public int priority { get; set; }
        public int frameRate { get; set; } = 1;

        private OnTimerEvent _tick;
        private object _timerKey;

        public override void Added()
        {
            base.Added();
            if (_tick == null)
            {
                _tick = OnTick;
            }
            _timerKey = GI.soMgr.RegisterLateUpdate(frameRate, _tick, priority);
        }

        public override void Removed()
        {
            if (_timerKey != null)
            {
                GI.soMgr.UnRegisterLateUpdate(_timerKey);
                _timerKey = null;
            }
            base.Removed();
        }

        private void OnTick(object args, float efTime)
        {
            Update();
        }

        public virtual void Update() { }
    }
}
