// Stand-in for the engine's animation: legacy Animation with AnimationStates whose time, weight and wrap advance on
// the player loop, AnimationClip (a name and a length), and Animator (current state per layer, look-at IK). No bones.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; the host or a test gives it (there are no curves here).</summary>
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal Animation m_Owner;
        internal bool m_Queued, m_Waiting;
        internal float m_Target, m_FadeSpeed, m_FadeLength;
        internal PlayMode m_Mode;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip.length;
        /// <summary>Like the engine's tracked reference: false once the state is gone from its Animation.</summary>
        public static implicit operator bool(AnimationState s) => !ReferenceEquals(s, null) && s.m_Owner != null;

        internal WrapMode Mode => wrapMode != WrapMode.Default ? wrapMode : m_Owner.wrapMode != WrapMode.Default ? m_Owner.wrapMode : WrapMode.Once;
        internal void FadeTo(float target, float length)
        {
            m_Target = target;
            m_FadeSpeed = length > 0f ? Mathf.Max(Mathf.Abs(target - weight) / length, 1e-6f) : 0f;
            if (length <= 0f) weight = target;
        }
        internal AnimationState Copy(Animation owner) { var s = (AnimationState)MemberwiseClone(); s.m_Owner = owner; return s; }
    }

    /// <summary>Legacy animation: states by clip name. After the scripts' LateUpdate each enabled state advances by
    /// speed·deltaTime; a Once state stops (and rewinds to 0) when it passes its end (or 0 when playing backwards);
    /// Loop, PingPong and ClampForever go on. Cross-fades move the weights linearly; a faded-out state stops.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        static Animation() { EngineLoop.onRender += Tick; }
        List<AnimationState> m_States = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        public AnimationState this[string name] => m_States.FirstOrDefault(s => !s.m_Queued && s.name == name);
        public bool isPlaying => m_States.Any(s => s.enabled);
        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState { m_Owner = this, name = newName, clip = clip, wrapMode = clip.wrapMode });
        }
        public void RemoveClip(AnimationClip clip) { foreach (var s in m_States.Where(s => s.clip == clip).ToArray()) Remove(s); }
        public void RemoveClip(string clipName) { foreach (var s in m_States.Where(s => s.name == clipName).ToArray()) Remove(s); }
        public AnimationClip GetClip(string name) => this[name]?.clip;

        /// <summary>Plays the default clip.</summary>
        public bool Play() => clip != null && Play(clip.name);
        /// <summary>No blending: the others (of the layer, or all) stop; a state already playing is not rewound.</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[animation];
            if (s == null) return false;
            foreach (var o in m_States.ToArray()) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) Stop(o);
            s.enabled = true; s.weight = 1f; s.m_Target = 1f; s.m_FadeSpeed = 0f;
            return true;
        }
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[animation];
            if (s != null) FadeIn(s, fadeLength, mode);
        }
        /// <summary>Plays a copy of the state ("name - Queued Clone"): now, or once every other state has stopped.
        /// The copy goes away when it stops.</summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            var src = this[animation];
            if (src == null) return null;
            var q = src.Copy(this);
            q.name = animation + " - Queued Clone"; q.m_Queued = true; q.enabled = false; q.time = 0f; q.weight = 0f;
            q.m_FadeLength = fadeLength; q.m_Mode = mode; q.m_Waiting = queue != QueueMode.PlayNow;
            m_States.Add(q);
            if (!q.m_Waiting) FadeIn(q, fadeLength, mode);
            return q;
        }
        public void Stop() { foreach (var s in m_States.ToArray()) Stop(s); }

        void FadeIn(AnimationState s, float fadeLength, PlayMode mode)
        {
            foreach (var o in m_States.ToArray())
                if (o != s && o.enabled && (mode == PlayMode.StopAll || o.layer == s.layer))
                {
                    if (fadeLength <= 0f) Stop(o); else o.FadeTo(0f, fadeLength);
                }
            if (!s.enabled) { s.enabled = true; s.weight = 0f; }
            s.FadeTo(1f, fadeLength);
        }
        void Stop(AnimationState s)
        {
            s.enabled = false; s.time = 0f; s.weight = 0f; s.m_FadeSpeed = 0f;
            if (s.m_Queued) Remove(s);
        }
        void Remove(AnimationState s) { m_States.Remove(s); s.m_Owner = null; }

        void Advance(float dt)
        {
            foreach (var s in m_States.ToArray())
            {
                if (!s.enabled) continue;
                if (s.m_FadeSpeed > 0f)
                {
                    s.weight = Mathf.MoveTowards(s.weight, s.m_Target, s.m_FadeSpeed * dt);
                    if (s.weight == s.m_Target) { s.m_FadeSpeed = 0f; if (s.m_Target <= 0f) { Stop(s); continue; } }
                }
                s.time += s.speed * dt;
                if (s.Mode == WrapMode.Once && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)) Stop(s);
            }
            var next = m_States.FirstOrDefault(s => s.m_Waiting);
            if (next != null && !m_States.Any(s => s.enabled)) { next.m_Waiting = false; FadeIn(next, next.m_FadeLength, next.m_Mode); }
        }
        static void Tick()
        {
            foreach (var a in FindObjectsOfType<Animation>()) if (a.enabled) a.Advance(Time.deltaTime);
        }
        internal override void ResetEngineState()
        {
            base.ResetEngineState();
            m_States = m_States.Where(s => !s.m_Queued).Select(s => s.Copy(this)).ToList();
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public bool IsName(string name) => m_Name == name;
    }

    /// <summary>Keeps the state each layer was told to play. After LateUpdate it calls OnAnimatorIK(0) on the
    /// scripts of its object (the base layer's IK pass); the look-at it was given there is kept.</summary>
    public class Animator : Behaviour
    {
        static Animator() { EngineLoop.onRender += Tick; }
        readonly Dictionary<int, string> m_States = new Dictionary<int, string>();
        public float lookAtWeight { get; private set; }
        public Vector3 lookAtPosition { get; private set; }

        /// <summary>Layer -1 is the first layer holding the state; with no controller asset that is layer 0.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => m_States[layer < 0 ? 0 : layer] = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_States.TryGetValue(layerIndex, out var n) ? n : null };
        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) => lookAtWeight = weight;
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;

        static void Tick()
        {
            foreach (var a in FindObjectsOfType<Animator>())
                if (a.enabled)
                    foreach (var mb in a.GetComponents<MonoBehaviour>())
                        if (mb.isActiveAndEnabled) EngineLoop.Invoke(mb, "OnAnimatorIK", 0);
        }
    }
}
