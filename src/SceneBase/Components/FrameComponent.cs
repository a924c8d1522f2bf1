using UnityBase.Timer;

namespace SceneBase.Components
{
    /// <summary>
    /// A component ticked by the scene's update timer every frameRate frames while it is on an
    /// owner; lower priority values run first. Ticks begin on the frame after Added.
    /// </summary>
    public class FrameComponent : Component
    {
        public int priority { get; set; }
        /// <summary>
        /// Frames between ticks; read when the component is added. Must be at least 1.
        /// </summary>
        public int frameRate { get; set; } = 1;

        private OnTimerEvent _tick;
        private object _timerKey;

        public override void Added()
        {
            base.Added();
            // One delegate per instance, so the timer keyed on it belongs to this component only.
            if (_tick == null)
            {
                _tick = OnTick;
            }
            _timerKey = Register(_tick);
        }

        public override void Removed()
        {
            if (_timerKey != null)
            {
                UnRegister(_timerKey);
                _timerKey = null;
            }
            base.Removed();
        }

        protected virtual object Register(OnTimerEvent tick)
        {
            return GI.soMgr.RegisterUpdate(frameRate, tick, priority);
        }

        protected virtual void UnRegister(object key)
        {
            GI.soMgr.UnRegisterUpdate(key);
        }

        private void OnTick(object args, float efTime)
        {
            Update();
        }

        public virtual void Update() { }
    }
}
