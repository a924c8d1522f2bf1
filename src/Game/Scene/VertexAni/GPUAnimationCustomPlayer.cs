using UnityEngine;

namespace Game.Scene.VertexAni
{
    /// <summary>
    /// Plays baked vertex-animation clips on its model: one current clip whose time advances in Update by
    /// speed; a Once (or Default) clip stops at its end, the other modes run on.
    /// </summary>
    public class GPUAnimationCustomPlayer : MonoBehaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];

        public string animName { get; private set; } = "";
        public AnimationObject animObject { get; set; }
        public float time { get; private set; }
        private float speed = 1f;
        private WrapMode wrapMode;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// With dif, asking again for the clip already playing keeps its time and only takes the new mode and speed;
        /// otherwise the clip starts at offset seconds. A missing clip is ignored.
        /// </summary>
        public void PlayAnimation(string name, WrapMode wrapMode, bool dif, float speed, float offset)
        {
            if (GetClipIndex(name) < 0)
            {
                return;
            }
            this.wrapMode = wrapMode;
            this.speed = speed;
            if (dif && isPlaying && animName == name)
            {
                return;
            }
            animName = name;
            time = offset;
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Continue()
        {
            isPlaying = GetClipIndex(animName) >= 0;
        }

        public int GetClipIndex(string name)
        {
            return System.Array.FindIndex(clips, c => c != null && c.name == name);
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime * speed;
            float length = clips[GetClipIndex(animName)].length;
            if ((wrapMode == WrapMode.Once || wrapMode == WrapMode.Default) && time >= length)
            {
                time = length;
                isPlaying = false;
            }
        }
    }
}
