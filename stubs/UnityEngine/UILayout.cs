// Stand-in for the engine's UI layout and interaction parts (DrivenRectTransformTracker, CanvasGroup,
// LayoutGroup, GraphicRaycaster, Selectable) and the root canvas's size and place, set by Canvas and CanvasScaler.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>Marks RectTransform fields as driven in the editor's inspector; at run time it has no effect.</summary>
    public struct DrivenRectTransformTracker
    {
        public void Clear() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed partial class Canvas
    {
        void OnEnable() => PlaceRoot();
        void Update() => PlaceRoot();

        /// <summary>A screen-space root canvas covers the screen: its size is the screen's divided by scaleFactor; without a
        /// camera it sits at the screen's centre scaled by scaleFactor, with one it faces the camera at planeDistance
        /// scaled to fill its view.</summary>
        internal void PlaceRoot()
        {
            if (renderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt)) return;
            float s = scaleFactor > 0f ? scaleFactor : 1f;
            var cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (cam == null)
            {
                rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
                rt.rotation = Quaternion.identity;
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                rt.localScale = new Vector3(s, s, s);
                return;
            }
            rt.sizeDelta = new Vector2(cam.pixelWidth / s, cam.pixelHeight / s);
            float worldHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float k = rt.sizeDelta.y > 0f ? worldHeight / rt.sizeDelta.y : 1f;
            rt.rotation = cam.transform.rotation;
            rt.position = cam.transform.position + cam.transform.forward * planeDistance;
            rt.localScale = new Vector3(k, k, k);
        }
    }
}

namespace UnityEngine.UI
{
    public partial class CanvasScaler
    {
        protected override void OnEnable() { base.OnEnable(); Handle(); }
        void Update() => Handle();

        /// <summary>ScaleWithScreenSize: the scale blends the width and height ratios to the reference resolution
        /// (log-space by matchWidthOrHeight, or the smaller/larger one for Expand/Shrink).</summary>
        void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas) return;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution.x > 0f && referenceResolution.y > 0f)
            {
                var cam = canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : null;
                float sx = (cam != null ? cam.pixelWidth : Screen.width) / referenceResolution.x;
                float sy = (cam != null ? cam.pixelHeight : Screen.height) / referenceResolution.y;
                if (screenMatchMode == ScreenMatchMode.Expand) canvas.scaleFactor = Mathf.Min(sx, sy);
                else if (screenMatchMode == ScreenMatchMode.Shrink) canvas.scaleFactor = Mathf.Max(sx, sy);
                else canvas.scaleFactor = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(sx, 2f), Mathf.Log(sy, 2f), matchWidthOrHeight));
            }
            canvas.PlaceRoot();
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour { }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        public Transition transition { get; set; } = Transition.ColorTint;
    }

    /// <summary>A layout group lays out its RectTransform children at each canvas update (after LateUpdate): input
    /// horizontal, set horizontal, input vertical, set vertical.</summary>
    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        static readonly List<LayoutGroup> s_Enabled = new List<LayoutGroup>();
        static LayoutGroup() { EngineLoop.onRender += UpdateLayouts; }

        [System.NonSerialized] protected DrivenRectTransformTracker m_Tracker;

        public abstract void CalculateLayoutInputHorizontal();
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected override void OnEnable() { base.OnEnable(); s_Enabled.Add(this); }
        protected override void OnDisable() { s_Enabled.Remove(this); m_Tracker.Clear(); base.OnDisable(); }

        static void UpdateLayouts()
        {
            foreach (var g in s_Enabled.ToArray())
            {
                if (!g.isActiveAndEnabled) continue;
                g.CalculateLayoutInputHorizontal();
                g.SetLayoutHorizontal();
                g.CalculateLayoutInputVertical();
                g.SetLayoutVertical();
            }
        }
    }
}
