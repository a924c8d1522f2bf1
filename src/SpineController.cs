using UnityBase;
using Game.Lua;
using Game;
using UnityBase.Res;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;
#if AD_MAX
using com.adjust.sdk;
#endif

public class SpineController:MonoBehaviour
{
    SkeletonGraphic skeletonGraphic;
    Spine.AnimationState animationState;
    void Awake()
    {
        skeletonGraphic = GetComponent<SkeletonGraphic>();
        animationState = skeletonGraphic.AnimationState;
    }

    public void Play(string name,bool isLoop)
    {
        animationState.SetAnimation(0,name,isLoop);
    }

    public float GetClipTime(string name)
    {
        return animationState.Data.SkeletonData.FindAnimation(name).Duration;
    }
}
