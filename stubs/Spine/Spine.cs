// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton data holding named animations with durations given by the
// host, an AnimationState that keeps the animation set on each track, and SkeletonGraphic.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();
        public Animation FindAnimation(string animationName) => Animations.Find(a => a.Name == animationName);
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
        public SkeletonData SkeletonData { get; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();
        public AnimationState(AnimationStateData data) { Data = data; }
        public AnimationStateData Data { get; }
        /// <summary>Replaces the track's animation, from its start; an unknown name throws as the runtime does.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new System.ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return m_Tracks[trackIndex] = new TrackEntry { Animation = animation, Loop = loop };
        }
        public TrackEntry GetCurrent(int trackIndex) => m_Tracks.TryGetValue(trackIndex, out var e) ? e : null;
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : Object
    {
        public SkeletonData skeletonData;
        public SkeletonData GetSkeletonData(bool quiet) => skeletonData;
    }

    /// <summary>A UI skeleton: its AnimationState is built from skeletonDataAsset on first use.</summary>
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        Spine.AnimationState m_State;
        public SkeletonDataAsset skeletonDataAsset;
        public Spine.AnimationState AnimationState =>
            m_State ?? (m_State = skeletonDataAsset == null ? null : new Spine.AnimationState(new AnimationStateData(skeletonDataAsset.GetSkeletonData(false))));
    }
}
