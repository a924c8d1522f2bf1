using UnityEngine;

namespace Game.Scene.Ani
{
    /// <summary>
    /// Animation event ids raised on the animation object's evtCtrl.
    /// </summary>
    public enum AniEvent
    {
        /// <summary>The main body changed: the same id SceneObject raises when a body is attached.</summary>
        AE_MAIN_BODY_CHANGED = 1001,
        /// <summary>A clip starts; payload: AniEventData (pre, now, the new state's wrap mode).</summary>
        AE_ANIMATION_START = 1101,
        /// <summary>The current state stopped playing (raised once each time it stops); payload: AniEventData.</summary>
        AE_ANIMATION_END = 1102,
        /// <summary>The asked clip is missing; payload: AniEventData with its name as nowAnimName.</summary>
        AE_NO_ANIMATION = 1103,
        /// <summary>A play call finished; payload: AniEventData with the call's arguments.</summary>
        AE_ANIMATION_POST_PLAY = 1104,
    }

    /// <summary>
    /// The payload of the animation events.
    /// </summary>
    public class AniEventData
    {
        public AnimationObject animObj;
        public string preAnimName;
        public string nowAnimName;
        public WrapMode preWrapMode;
        public bool clearPreAnim;
        public float fadeTime;
        public QueueMode queueMode;
    }

    /// <summary>
    /// Builds the payloads of the animation events.
    /// </summary>
    public static class GBEventData
    {
        public static object G(AnimationObject o, string name)
        {
            return new AniEventData { animObj = o, nowAnimName = name };
        }

        public static object G(AnimationObject o, string pre, string now, WrapMode m)
        {
            return new AniEventData { animObj = o, preAnimName = pre, nowAnimName = now, preWrapMode = m };
        }

        public static object G(AnimationObject o, string pre, string now, WrapMode m, bool clearPre, float fade, QueueMode q)
        {
            return new AniEventData { animObj = o, preAnimName = pre, nowAnimName = now, preWrapMode = m, clearPreAnim = clearPre, fadeTime = fade, queueMode = q };
        }
    }
}
