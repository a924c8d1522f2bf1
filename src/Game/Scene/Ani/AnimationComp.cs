/*
 * Drives legacy Unity Animation playback for the AnimationObject that owns it. It tracks the
 * current and previous clip names and states, plays clips forward or in reverse, and raises start,
 * post-play, end and no-animation events through the owner's event controller. Play requests made
 * before the model's Animation exists are buffered, each one overwriting the last. They are
 * replayed by a timer callback after the main body changes, and the global speed factor is then
 * applied again. Update watches the current state and raises the end event once each time it
 * stops; Added must run before any play call.
 */
using SceneBase.Components;
using UnityBase.Event;
using UnityBase.Timer;
using UnityEngine;

namespace Game.Scene.Ani
{
    public class AnimationComp : FrameComponent
    {
        /// <summary>
        /// 依附得动作控制器
        /// </summary>
        protected AnimationObject m_AnimObject = null;

        /// <summary>
        /// Name of the clip last accepted for play; it is compared with the requested name to
        /// choose the same-clip path in PlayAnimation and PlayBackAnimation.
        /// </summary>
        protected string m_AnimName = "";  //名称

        /// <summary>
        /// An empty value means no request is buffered, and RePlayerAnimation then does nothing.
        /// </summary>
        private string m_TryAnimName = "";  //准备播放的动画名

        private float m_fTryFadeTime = 0.0f; //准备淡入播放时间

        private WrapMode m_TryWrapMode = WrapMode.Default; //准备播放类型

        private bool m_TryClearPreAnim = false;  //准备播放清空上一动画

        /// <summary>
        /// Speed kept with the buffered request only; the global factor lives in m_AniSpeed.
        /// </summary>
        private float m_speed = 1.0f;  //动画播放速度

        protected string m_PreAnimName = "";

        /// <summary>
        /// State of the current clip; Update reads its enabled flag to detect that play has ended.
        /// </summary>
        protected AnimationState m_CurAnimState = null;
        protected AnimationState m_PreAnimState = null;

        /// <summary>
        /// Global factor that SetPlayAnimationSpeed writes to every state, negated while
        /// m_bIsPlayback is set.
        /// </summary>
        protected float m_AniSpeed = 1.0f;

        /// <summary>
        /// 锁定动作状态
        /// </summary>
        protected bool m_bLockAnimation = false;

        /// <summary>
        /// Holds the state returned by CrossFadeQueued; AnimationObject's visible setter also
        /// writes it.
        /// </summary>
        private AnimationState m_curQueuedAnimationState = null;

        //播放1次反方向的标记
        protected bool m_bIsPlayback = false;

        //当前动作的播完消息已发送
        private bool m_bEndEventSent = false;

        public AnimationComp()
        {
            this.compName = "AnimationComp";
        }

        

        public override void ResetData()
        {
            base.ResetData();
        }

        //监听在挂接点模型OBj挂载完成后进行响应
        private void OnMainBodyAttached(object value, object attachParam)
        {
            // The replay goes through the timer manager instead of a direct call, and Removed
            // cancels it with ClearUpdateTimer so it cannot fire after m_AnimObject is cleared.
            GI.timerMgr.DoFrameNext(RePlayAnimation, null, 0.0f, true, false, 0);
        }

        /// <summary>
        /// Timer callback; args and delta are not used.
        /// </summary>
        private void RePlayAnimation(object args, float delta)
        {
            RePlayerAnimation();
            // Runs after the replay and sets every state's speed to m_AniSpeed (negated in reverse
            // play), overwriting the speed that the replayed call set.
            ReSetPlayAnimationSpeed();
        }

        protected virtual void AnimationEnd(AnimationObject anim, string nowName, string preName, WrapMode preWrapMode)
        {
            //预留动画结束接口
        }

        protected virtual void AnimationStart(AnimationObject anim, string nowName, string newName)
        {
            //预留动画开始接口
        }

        /// <summary>
        /// Handler for AE_ANIMATION_END, which Update raises; it unpacks the payload and hands it
        /// to the overridable AnimationEnd.
        /// </summary>
        private void OnAnimationEnd(object value, object param)
        {
            AniEventData aniData = value as AniEventData;
            AnimationEnd(aniData.animObj, aniData.nowAnimName, aniData.preAnimName, aniData.preWrapMode);
        }

        private void OnAnimationStart(object value, object param)
        {
            AniEventData aniData = value as AniEventData;
            AnimationStart(aniData.animObj, aniData.preAnimName, aniData.nowAnimName);
        }

        /// <summary>
        /// The owner must be an AnimationObject; otherwise the as-cast gives null and the
        /// subscriptions below throw.
        /// </summary>
        public override void Added()
        {
            base.Added();

            m_AnimObject = owner as AnimationObject;

            m_AnimObject.evtCtrl.On((int)AniEvent.AE_MAIN_BODY_CHANGED, OnMainBodyAttached);
            m_AnimObject.evtCtrl.On((int)AniEvent.AE_ANIMATION_START, OnAnimationStart);
            m_AnimObject.evtCtrl.On((int)AniEvent.AE_ANIMATION_END, OnAnimationEnd);
        }

        public override void Update()
        {
            // Nothing is checked until both the main body and its Animation exist, so a model that
            // is still loading raises no end event.
            if (m_AnimObject.mainBody != null && m_AnimObject.GetAnimation() != null)
            {
                if (m_CurAnimState != null)
                {
                    //停止时候记的发送动作播完消息，只发一次
                    if (!m_CurAnimState.enabled && !m_bEndEventSent)
                    {
                        // The end payload carries the previous state's wrap mode, or Default when
                        // there is no previous state.
                        WrapMode preWrapMode = WrapMode.Default;
                        AnimationState preA = this.m_PreAnimState;
                        if (preA != null)
                        {
                            preWrapMode = preA.wrapMode;
                        }
                        m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_END, GBEventData.G(m_AnimObject, preAnimName, animName, preWrapMode));
                    }
                    // The flag follows the state on every frame. For example, the state stops on
                    // frame N, the event fires and the flag becomes true. No event fires on later
                    // frames. Once the clip is played again and enabled, the flag turns false, so
                    // the next stop fires again.
                    m_bEndEventSent = !m_CurAnimState.enabled;
                }
            }
        }

        public override void Removed()
        {
            // These Off calls must match the On calls in Added with the same handlers, or the
            // owner keeps calling into a removed component.
            m_AnimObject.evtCtrl.Off((int)AniEvent.AE_MAIN_BODY_CHANGED, OnMainBodyAttached);
            m_AnimObject.evtCtrl.Off((int)AniEvent.AE_ANIMATION_START, OnAnimationStart);
            m_AnimObject.evtCtrl.Off((int)AniEvent.AE_ANIMATION_END, OnAnimationEnd);

            m_TryAnimName = string.Empty;
            m_PreAnimName = string.Empty;
            m_AnimName = string.Empty;
            m_fTryFadeTime = 0.0f;
            m_TryWrapMode = WrapMode.Default;
            m_TryClearPreAnim = false;
            m_CurAnimState = null;
            m_PreAnimState = null;
            m_bLockAnimation = false;
            m_curQueuedAnimationState = null;
            m_bIsPlayback = false;
            m_bEndEventSent = false;
            m_AniSpeed = 1.0f;

            GI.timerMgr.ClearUpdateTimer(RePlayAnimation);

            // After this, the play methods would dereference null; SetPlayAnimationSpeed is the
            // only one that checks.
            m_AnimObject = null;

            base.Removed();
        }

        /// <summary>
        /// 动作名
        /// </summary>
        /// <value>The name of the ani.</value>
        public string animName
        {
            get
            {
                return m_AnimName;
            }
            set
            {
                // Sets the name without playing anything, which changes whether the next request
                // for that name takes the same-clip path.
                m_AnimName = value;
            }
        }

        public string preAnimName
        {
            get
            {
                return m_PreAnimName;
            }
        }

        /// <summary>
        /// 动作锁定状态
        /// </summary>
        public bool lockAnimation
        {
            get
            {
                return m_bLockAnimation;
            }
            // While true, PlayAnimation and PlayBackAnimation return before touching the buffer,
            // so an earlier buffered request survives the lock and a request made during it is
            // dropped.
            set
            {
                m_bLockAnimation = value;
            }
        }

        public AnimationState CurQueuedAnimationState
        {
            get
            {
                return m_curQueuedAnimationState;
            }
            set
            {
                m_curQueuedAnimationState = value;
            }
        }



        /// <summary>
        /// 将要废弃的接口，后续版本不建议使用
        /// </summary>
        public virtual void PlayLoopAnimation(string sName, float fFadeTime, bool ClearPreAnim = false)
        {
            // Goes through the owner, which calls back into PlayAnimation with WrapMode.Loop and
            // speed 1.
            m_AnimObject.PlayLoopAnimation(sName, fFadeTime, ClearPreAnim);
        }

        // 播放动作状态指定动作形式
        // sName：动作名
        // fFadeTime：切换时长
        // wrapMode:播放模式，ClampForever，一次，Loop，Once，Default
        // ClearPreAnim：是否清空上一个动作
        public virtual void PlayAnimation(string sName, float fFadeTime, WrapMode wrapMode = WrapMode.Default, bool ClearPreAnim = false, float speed = 1.0f)
        {
            if (string.IsNullOrEmpty(sName) || m_bLockAnimation)
            {
                return;
            }
            // Any forward request ends reverse mode, so RePlayerAnimation and
            // GetPlayAnimationSpeed treat the clip as forward from here on.
            m_bIsPlayback = false;

            // Only the latest request is kept; each buffered call overwrites all five values.
            if (m_AnimObject.GetAnimation() == null)//加入队列，模型未加载出来前无法执行
            {
                m_TryAnimName = sName;
                m_fTryFadeTime = fFadeTime;
                m_TryWrapMode = wrapMode;
                m_TryClearPreAnim = ClearPreAnim;
                m_speed = speed;
                return;
            }
            // The model is here: this request replaces any buffered one.
            m_TryAnimName = string.Empty;

            if (m_AnimObject.GetAnimation()[sName] == null)
            {
                // The request is dropped with the state fields unchanged, and listeners get the
                // clip name through AE_NO_ANIMATION.
                m_AnimObject.evtCtrl.Event((int)AniEvent.AE_NO_ANIMATION, GBEventData.G(m_AnimObject, sName));
                return;
            }
            //如果播放动作名和Anim状态机切换的目标名一样，且可见
            //清除之前动作继续播放
            if (m_AnimName == sName && m_CurAnimState)
            {
                // With ClearPreAnim the same clip restarts at once through CrossFadeQueued with
                // PlayNow. The previous state becomes this same state, while the previous name is
                // left as it was.
                if (ClearPreAnim)//如果是清空，清空所有动作继续播放
                {
                    m_PreAnimState = m_CurAnimState;
                    m_CurAnimState = m_AnimObject.GetAnimation()[sName];

                    m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_START, GBEventData.G(m_AnimObject, sName, sName, m_AnimObject.GetAnimation()[sName].wrapMode));
                    m_curQueuedAnimationState = m_AnimObject.GetAnimation().CrossFadeQueued(sName, fFadeTime, QueueMode.PlayNow);
                    m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_POST_PLAY, GBEventData.G(m_AnimObject, sName, sName, wrapMode, ClearPreAnim, fFadeTime, QueueMode.PlayNow));

                    //先创建AnimationEvent帧事件再调用wrapMode否则动画回调函数监听不到
                    if (wrapMode != WrapMode.Default)
                    {
                        m_CurAnimState.wrapMode = wrapMode;
                    }
                }
                else //否则不清空动作
                {
                    // Without ClearPreAnim the running clip continues; the wrap mode is applied
                    // here even when it is Default, and the speed is always applied.
                    m_CurAnimState.wrapMode = wrapMode;
                    m_CurAnimState.speed = speed;
                    m_AnimObject.GetAnimation().Play(sName);
                }
                return;
            }

            // The current name and state move into the previous slots before the switch.
            m_PreAnimName = m_AnimName;
            m_PreAnimState = m_CurAnimState;
            m_CurAnimState = m_AnimObject.GetAnimation()[sName];

            m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_START, GBEventData.G(m_AnimObject, m_AnimName, sName, m_AnimObject.GetAnimation()[sName].wrapMode));

            // ClearPreAnim queues the clip with PlayNow and keeps the returned state; otherwise a
            // plain CrossFade blends from whatever is playing.
            if (ClearPreAnim)
            {
                m_curQueuedAnimationState = m_AnimObject.GetAnimation().CrossFadeQueued(sName, fFadeTime, QueueMode.PlayNow);
            }
            else
            {
                m_AnimObject.GetAnimation().CrossFade(sName, fFadeTime);
            }

            if (wrapMode != WrapMode.Default)
            {
                m_CurAnimState.wrapMode = wrapMode;
            }
            m_CurAnimState.speed = speed;

            // Updated only after the start event, which therefore still carries the old name as
            // the previous one.
            m_AnimName = sName;

            // The post-play event reports PlayNow when ClearPreAnim is set and CompleteOthers
            // otherwise, along with the fade time and flags.
            m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_POST_PLAY, GBEventData.G(m_AnimObject, preAnimName, m_AnimName, wrapMode, ClearPreAnim, fFadeTime, ClearPreAnim ? QueueMode.PlayNow : QueueMode.CompleteOthers));
        }

        public void PlayBackAnimation(string sName, float fFadeTime, WrapMode wrapMode = WrapMode.Default, bool ClearPreAnim = false, float speed = 1.0f)
        {
            if (string.IsNullOrEmpty(sName) || m_bLockAnimation)
            {
                return;
            }

            // True when the previous request was forward, so a reverse request for the same clip
            // restarts it instead of taking the same-clip path.
            var bPlaybackChanged = !m_bIsPlayback;
            // PlayAnimation sets this back to false, so RePlayerAnimation replays a buffered request
            // in the direction it was asked.
            m_bIsPlayback = true;

            if (m_AnimObject.GetAnimation() == null)//加入队列，模型未加载出来前无法执行
            {
                m_TryAnimName = sName;
                m_fTryFadeTime = fFadeTime;
                m_TryWrapMode = wrapMode;
                m_TryClearPreAnim = ClearPreAnim;
                m_speed = speed;
                return;
            }
            // The model is here: this request replaces any buffered one.
            m_TryAnimName = string.Empty;
            //响应动画事件不存在
            if (m_AnimObject.GetAnimation()[sName] == null)
            {
                m_AnimObject.evtCtrl.Event((int)AniEvent.AE_NO_ANIMATION, GBEventData.G(m_AnimObject, sName));
                return;
            }

            // Clip length in seconds, or 0 if the clip is missing; it is used as the start time
            // because reverse play runs from the end toward 0.
            float animTime = m_AnimObject.GetClipLength(sName);
            // 添加反向播放动作
            m_AnimObject.GetAnimation()[sName].speed = -1f * m_AniSpeed;
            //如果播放动作名和Anim状态机切换的目标名一样，且可见
            //清除之前动作继续播放
            if (m_AnimName == sName && !bPlaybackChanged)
            {
                // The clip is already playing in reverse, and only ClearPreAnim restarts it from
                // its end. For example, a 2 s clip at speed -1 gets time 2 and reaches 0 after 2
                // s.
                if (ClearPreAnim)//如果是清空，清空所有动作继续播放
                {
                    m_PreAnimState = m_CurAnimState;
                    m_CurAnimState = m_AnimObject.GetAnimation()[sName];

                    m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_START,
                                     GBEventData.G(m_AnimObject, sName, sName, m_AnimObject.GetAnimation()[sName].wrapMode));
                    m_AnimObject.GetAnimation()[sName].time = animTime;
                    m_AnimObject.GetAnimation().CrossFade(sName, fFadeTime);
                    m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_POST_PLAY, 
                                    GBEventData.G(m_AnimObject, sName, sName, wrapMode, ClearPreAnim, fFadeTime, QueueMode.PlayNow));

                    //先创建AnimationEvent帧事件再调用wrapMode否则动画回调函数监听不到
                    if (wrapMode != WrapMode.Default)
                    {
                        m_CurAnimState.wrapMode = wrapMode;
                    }
                }
                // Without ClearPreAnim, a repeated reverse request leaves the running clip alone.
                return;
            }

            m_PreAnimName = m_AnimName;
            m_PreAnimState = m_CurAnimState;
            m_CurAnimState = m_AnimObject.GetAnimation()[sName];
            // Replaces the -m_AniSpeed set above with the requested speed negated; for example,
            // speed 1.5 gives -1.5.
            m_CurAnimState.speed = -1f * speed;

            m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_START,
                                     GBEventData.G(m_AnimObject, m_AnimName, sName, m_AnimObject.GetAnimation()[sName].wrapMode));

            if (m_AnimObject.GetAnimation().GetClip(sName) != null)
            {
                // Only a state at time 0 jumps to the end; a state partway through reverses from
                // where it is. For example, at time 0.8 of a 2 s clip it plays back over 0.8 s at
                // speed -1.
                if (m_AnimObject.GetAnimation()[sName].time == 0.0f)
                {
                    m_AnimObject.GetAnimation()[sName].time = animTime;
                }
                m_AnimObject.GetAnimation().CrossFade(sName, fFadeTime);
                //先创建AnimationEvent帧事件再调用wrapMode否则动画回调函数监听不到
                if (wrapMode != WrapMode.Default)
                {
                    m_CurAnimState.wrapMode = wrapMode;
                }
            }

            m_AnimName = sName;

            // Reports ClearPreAnim as false and CompleteOthers whatever was passed.
            m_AnimObject.evtCtrl.Event((int)AniEvent.AE_ANIMATION_POST_PLAY, 
                                    GBEventData.G(m_AnimObject, m_PreAnimName, m_AnimName, wrapMode, false, fFadeTime, QueueMode.CompleteOthers));
        }

        /// <summary>
        /// Replays the buffered request in the direction m_bIsPlayback records. Once the Animation
        /// exists, the play call clears m_TryAnimName, so a second call does nothing. While the
        /// Animation is still null, the same values are simply buffered again.
        /// </summary>
        public void RePlayerAnimation()
        {
            if (string.IsNullOrEmpty(m_TryAnimName))
            {
                return;
            }
            if (m_bIsPlayback)
            {
                PlayBackAnimation(m_TryAnimName, m_fTryFadeTime, m_TryWrapMode, m_TryClearPreAnim, m_speed);
            }
            else
            {
                PlayAnimation(m_TryAnimName, m_fTryFadeTime, m_TryWrapMode, m_TryClearPreAnim, m_speed);
            }
        }

        /// <summary>
        /// 获取动作的播放速率
        /// </summary>
        /// <returns></returns>
        public virtual float GetPlayAnimationSpeed()
        {
            // Reverse mode flips the sign; for example, a factor of 2 reads as -2.
            if (!m_bIsPlayback)
            {
                return m_AniSpeed;
            }
            return m_AniSpeed * -1.0f;
        }

        /// <summary>
        /// 设置动作的播放速率
        /// </summary>
        /// <param name="fSpeedFactor"></param>
        public virtual void SetPlayAnimationSpeed(float fSpeedFactor)
        {
            // Negative factors are ignored; zero is accepted and halts every state.
            if (fSpeedFactor < 0)
            {
                return;
            }

            // Stored before the null checks, so a factor set before the model loads is applied
            // later by ReSetPlayAnimationSpeed.
            m_AniSpeed = fSpeedFactor;

            if (m_AnimObject == null)
            {
                return;
            }

            Animation anim = m_AnimObject.GetAnimation();
            if (anim == null)
            {
                return;
            }

            // Every state is changed, not only the current one, so any per-request speed passed to
            // PlayAnimation is overwritten.
            foreach (AnimationState animState in anim)
            {
                animState.speed = m_bIsPlayback ? -m_AniSpeed : m_AniSpeed;
            }
        }

        /// <summary>
        /// Reapplies the stored factor; RePlayAnimation calls this right after a replay.
        /// </summary>
        public virtual void ReSetPlayAnimationSpeed()
        {
            SetPlayAnimationSpeed(m_AniSpeed);
        }
    }
}
