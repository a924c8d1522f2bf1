// Stand-in for DOTween (DG.Tweening): the one tween the game uses, Image.DOFillAmount, moving the value
// to its end over the player loop's frames with DOTween's default ease (out-quad).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal Func<bool> m_Alive;
        internal Action<float> m_Apply;
        internal float m_Duration, m_Elapsed;
    }
    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        static GameObject s_Runner;

        internal static Tweener Start(Func<bool> alive, float from, float to, float duration, Action<float> set)
        {
            if (s_Runner == null) { s_Runner = new GameObject("[DOTween]"); s_Runner.AddComponent<Runner>(); UnityEngine.Object.DontDestroyOnLoad(s_Runner); }
            // The out-quad curve is fixed in this stub; DOTween lets SetEase change a tween's
            // ease, and this stub's Tween has no such setting.
            var t = new Tweener { m_Alive = alive, m_Duration = duration, m_Apply = p => set(Mathf.LerpUnclamped(from, to, 1f - (1f - p) * (1f - p))) };
            s_Tweens.Add(t);
            if (duration <= 0f) Finish(t);
            return t;
        }
        static void Finish(Tween t) { t.m_Apply(1f); s_Tweens.Remove(t); }

        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var t in s_Tweens.ToArray())
                {
                    if (!t.m_Alive()) { s_Tweens.Remove(t); continue; }
                    t.m_Elapsed += Time.deltaTime;
                    if (t.m_Elapsed >= t.m_Duration) Finish(t); else t.m_Apply(t.m_Elapsed / t.m_Duration);
                }
            }
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return DOTween.Start(() => target != null, target.fillAmount, endValue, duration, v => target.fillAmount = v);
        }
    }
}
