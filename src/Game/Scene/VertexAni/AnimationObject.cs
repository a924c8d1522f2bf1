/*
 * Vertex-animation variant of the scene model object. On attach it finds a
 * GPUAnimationCustomPlayer under the main body and forwards play, pause, resume and clip queries
 * to it. Every call does nothing when no player was found.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.Scene.VertexAni
{
    public class AnimationObject : SceneBase.SceneObjects.ModelObject
    {
        public AnimationObject()
        {
            ClassType = "VertexAniObj";
        }

        private GPUAnimationCustomPlayer m_animComp;

        public GPUAnimationCustomPlayer animComp { get => this.m_animComp;
            // Only SetAttachGameObject assigns it.
            private set{ this.m_animComp = value; }
        }

        public string animName
        {
            get
            {
                if (animComp != null)
                {
                    return this.animComp.animName;
                }
                return string.Empty;
            }
           
        }

        protected override void SetAttachGameObject(GameObject go)
        {
            base.SetAttachGameObject(go);

            // Looked up again on each attach; a null main body clears it.
            this.animComp = (m_MainBody != null ? m_MainBody.GetComponentInChildren<GPUAnimationCustomPlayer>() : null);
            if (this.animComp != null)
            {
                // Gives the player a reference back to this object.
                this.animComp.animObject = this;
            }
        }

        public void PlayOnceAnimation(string name, float fFadeTime = 0.1f, bool dif = true, float speed = 1.0f)
        {
            PlayAnimation(name, fFadeTime, UnityEngine.WrapMode.Once, dif, speed);
        }

        // 循环播放动作
        public void PlayLoopAnimation(string name, float fFadeTime = 0.1f, bool dif = true, float speed = 1.0f, float offset = 0.0f)
        {
            // Loop mode; the offset is passed on to the player.
            PlayAnimation(name, fFadeTime, UnityEngine.WrapMode.Loop, dif, speed, offset);
        }
        /// <summary>
        /// 播放动画
        /// </summary>
        /// <param name="sName">动画名称</param>
        /// <param name="wrapMode">动画播放类型</param>
        /// <param name="speed">动画播放速度</param>
        /// <param name="offset">动画播放偏移时间</param>
        public void PlayAnimation(string sName, float fFadeTime = 0.1f, UnityEngine.WrapMode wrapMode = UnityEngine.WrapMode.Default, bool dif = true, float speed = 1.0f, float offset = 0f)
        {
            if (this.animComp != null)
            {
                // Passes the name, wrap mode, dif, speed and offset to the player.
                animComp.PlayAnimation(sName, wrapMode, dif, speed, offset);
            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void PauseAnimation()
        {
            if (this.animComp != null)
            {
                // Pause uses the player's Stop, and resume uses Continue.
                animComp.Stop();
            }
        }

        /// <summary>
        /// 继续播放
        /// </summary>
        public void ContinueAnimation()
        {
            if (this.animComp != null)
            {
                animComp.Continue();
            }
        }

        /// <summary>
        /// 是否存在动画片
        /// </summary>
        public bool ExsitAnimation(string name)
        {
            if (this.animComp == null || string.IsNullOrEmpty(name))
            {
                return false;
            }
            // A negative index means the player has no clip with that name.
            return animComp.GetClipIndex(name) >= 0;
        }
    }
}
