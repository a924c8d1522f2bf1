/*
 * Scene model object that finds a legacy Unity Animation on its attached main body and pairs it
 * with an AnimationComp created in Init. Play calls are forwarded to the component, while pause,
 * resume, clip management and clip queries act on the Animation directly. SetAttachGameObject
 * looks the Animation up again on every attach, so it stays null until a main body with an
 * Animation is present. AnimationComp relies on that null to buffer requests. The culling type is
 * stored and applied whenever an Animation becomes available, and becoming visible again restarts
 * the current clip.
 */
using UnityBase.Timer;
using UnityEngine;

namespace Game.Scene.Ani
{
    public class AnimationObject : SceneBase.SceneObjects.ModelObject
    {
        /// <summary>
        /// 动画播放引用
        /// </summary>
        protected Animation m_Animation = null;

        public AnimationObject()
        {
            ClassType = "AnimationObject";
        }

        /// <summary>
        /// Set by InitAniComp; the lock and queued-state accessors use it without a null check, so
        /// they need Init to have run.
        /// </summary>
        private AnimationComp m_animComp;
        /// <summary>
        /// Stored separately so that a value set before attach is applied by SetAttachGameObject.
        /// </summary>
        protected AnimationCullingType m_cullType;

        /// <summary>
        /// 动作锁定状态
        /// </summary>
        public bool lockAnimation
        {
            get
            {
                return m_animComp.lockAnimation;
            }
            set
            {
                m_animComp.lockAnimation = value;
            }
        }

        public AnimationState CurQueuedAnimationState
        {
            get
            {
                return m_animComp.CurQueuedAnimationState;
            }
        }

        public AnimationComp animComp 
        {
            set
            {
                m_animComp = value;
            }
            get
            {
                return m_animComp;
            }
        }

        public AnimationCullingType animCullType
        {
            get
            {
                return m_cullType;
            }
            set
            {
                // Applied at once when an Animation exists; otherwise it is only stored.
                m_cullType = value;
                if (m_Animation != null)
                {
                    m_Animation.cullingType = m_cullType;
                }
            }
        }

        /// <summary>
        /// 获取设置动画名
        /// </summary>
        public string animName
        {
            // Returns an empty string before the component exists; the setter is ignored in that
            // case.
            get
            {
                if (m_animComp != null)
                {
                    return m_animComp.animName;
                }
                return string.Empty;
            }
            set
            {
                if (m_animComp != null)
                {
                    m_animComp.animName = value;
                }
            }
        }

        /// <summary>
        /// 获取上一个播放的动画名
        /// </summary>
        public string preAnimName
        {
            get
            {
                if (m_animComp != null)
                {
                    return m_animComp.preAnimName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 初始化对象，Mecanim动画控制器在此对象创建，完成动画对象控制功能
        /// </summary>
        public override void Init()
        {
            // Base initialization runs first, then the component is added.
            base.Init();

            InitAniComp();
        }

        /// <summary>
        /// Virtual so a subclass can add a different component; the name matches the compName that
        /// AnimationComp's constructor sets.
        /// </summary>
        public virtual void InitAniComp()
        {
            m_animComp = AddComponent<AnimationComp>("AnimationComp");
        }
        /// <summary>
        ///  可见性属性，重新变为可见时恢复播放当前动作
        /// </summary>
        public override bool visible
        {
            set
            {
                // Read before base.visible changes m_bVisible, so the hidden-to-visible change can
                // be detected.
                bool bOldVisible = m_bVisible;
                base.visible = value;
                //模型从不可见新变成可见(出战或离开主界面后的重新显示)
                if (value && bOldVisible != value && animName != "" && m_animComp != null)
                {
                    // Runs only on that change and with a non-empty name: the current clip
                    // restarts at once with no fade, and the returned state is stored as the
                    // queued state.
                    if(m_Animation!=null)
                        m_animComp.CurQueuedAnimationState = m_Animation.CrossFadeQueued(animName, 0f, QueueMode.PlayNow);
                }
            }
            get
            {
                return base.visible;
            }
        }
        /// <summary>
        /// 判断动画是否在播放
        /// </summary>
        public bool IsAnimationPlay()
        {
            return (m_Animation != null && m_Animation.isPlaying);
        }

        /// <summary>
        /// 给这个对象添加一个动作
        /// 一般情况下使用UpdateAnimationClip
        /// </summary>
        public void AddAniClip(AnimationClip ac, string clipName)
        {
            if (m_Animation != null)
            {
                // Without an Animation the clip is not added, so clips added before attach are
                // lost.
                m_Animation.AddClip(ac, clipName);
            }
        }

        /// <summary>
        ///  给这个对象移除一个动作
        /// </summary>
        public void RemoveAniClip(AnimationClip ac)
        {
            if (m_Animation != null)
            {
                m_Animation.RemoveClip(ac);
            }
        }

        /// <summary>
        /// 取得动画对象
        /// </summary>
        public Animation GetAnimation()
        {
            // Null until an attached main body has an Animation.
            return m_Animation;
        }
        /// <summary>
        /// 设置装载对象
        /// </summary>
        protected override void SetAttachGameObject(GameObject go)
        {
            base.SetAttachGameObject(go);

            // GetComponentInChildren searches the main body and its children; a null main body
            // clears the reference.
            m_Animation = (m_MainBody != null ? m_MainBody.GetComponentInChildren<Animation>() : null);
            if (m_Animation != null)
            {
                m_Animation.cullingType = m_cullType;
            }
        }

        /// <summary>
        /// 播放一次动作
        /// </summary>
        public virtual void PlayOnceAnimation(string sName, float fFadeTime = 0.1f, bool ClearPreAnim = false, float speed = 1.0f)
        {
            // Once mode with a default fade of 0.1 s.
            PlayAnimation(sName, fFadeTime, UnityEngine.WrapMode.Once, ClearPreAnim, speed);
        }

        /// <summary>
        /// 循环播放动作
        /// </summary>
        public virtual void PlayLoopAnimation(string sName, float fFadeTime = 0.1f, bool ClearPreAnim = false, float speed = 1.0f,float offset =0.0f)
        {
            // Loop mode with a default fade of 0.1 s.
            PlayAnimation(sName, fFadeTime, UnityEngine.WrapMode.Loop, ClearPreAnim, speed);
        }

        /// <summary>
        /// 播放一个动作且指定动作形式
        /// </summary>
        /// <param name="sName">动作名</param>
        /// <param name="fFadeTime">切换时长</param>
        /// <param name="wrapMode">播放模式，ClampForever，一次，Loop循环，Once，一次</param>
        /// <param name="ClearPreAnim">是否清空上一个动作</param>
        public virtual void PlayAnimation(string sName, float fFadeTime, UnityEngine.WrapMode wrapMode = UnityEngine.WrapMode.Default, bool ClearPreAnim = false, float speed = 1.0f)
        {
            // Does nothing when no component exists.
            if (animComp != null)
            {
                animComp.PlayAnimation(sName, fFadeTime, wrapMode, ClearPreAnim, speed);
            }
        }

        /// <summary>
        /// 倒播一个动作且指定动作形式
        /// </summary>
        /// <param name="sName">动作名</param>
        /// <param name="fFadeTime">切换时长</param>
        /// <param name="wrapMode">播放模式，ClampForever，一次，Loop循环，Once，一次</param>
        /// <param name="ClearPreAnim">是否清空上一个动作</param>
        public void PlayBackAnimation(string sName, float fFadeTime, UnityEngine.WrapMode wrapMode = UnityEngine.WrapMode.Default, bool ClearPreAnim = false)
        {
            if (animComp != null)
            {
                // Always passes speed 1, so the reversed state runs at -1 until the global factor
                // is applied again.
                animComp.PlayBackAnimation(sName, fFadeTime, wrapMode, ClearPreAnim, 1.0f);
            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void PauseAnimation(bool clearName = false)
        {
            if (clearName)
            {
                // Clearing the name also keeps the visible setter from restarting the clip.
                animName = "";
            }
            if (m_Animation != null)
            {
                // A disabled state keeps its time, so ContinueAnimation resumes it where it was.
                foreach (AnimationState state in m_Animation)
                {
                    // The current state is disabled as well, so AnimationComp.Update raises
                    // AE_ANIMATION_END when it next runs.
                    state.enabled = false;
                }
            }
        }
        /// <summary>
        /// 继续播放
        /// </summary>
        public void ContinueAnimation()
        {
            if (m_Animation != null)
            {
                // The paused states still have weight; stopped ones have none.
                foreach (AnimationState state in m_Animation)
                {
                    if (state.weight > 0f)
                    {
                        // Re-enabling lets AnimationComp reset its end-event flag, so the next
                        // stop raises the end event again.
                        state.enabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// 根据动画名称获取动画片长度
        /// </summary>
        public float GetClipLength(string clipName)
        {
            if (m_Animation == null)
            {
                return 0;
            }

            AnimationClip clip = m_Animation.GetClip(clipName);

            if (clip == null)
            {
                return 0;
            }

            // Length in seconds; it is 0 when there is no Animation or clip, and PlayBackAnimation
            // then uses 0 as its start time.
            return clip.length;
        }

        /// <summary>
        /// 判断是否存在动画片，保证数据缺失不出现异常
        /// </summary>
        public bool ExsitAnimation(string anim)
        {
            // Returns false for a missing Animation or an empty name instead of throwing.
            if (m_Animation == null || string.IsNullOrEmpty(anim))
            {
                return false;
            }

            if (m_Animation.GetClip(anim) == null)
            {
                return false;
            }

            return true;
        }
    }
}
