// Stand-in for the engine's event system (EventSystem, pointer event data, click handlers) and RectTransformUtility:
// a press and release of a mouse button over the same clickable UI graphic sends OnPointerClick to its handlers.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        readonly GameObject[] m_Pressed = new GameObject[3];
        readonly PointerEventData[] m_Press = new PointerEventData[3];

        public static EventSystem current { get; set; }

        protected override void OnEnable() { base.OnEnable(); if (current == null) current = this; }
        protected override void OnDisable() { if (current == this) current = null; base.OnDisable(); }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId)
        {
            if (pointerId < 0) return Raycast(Input.mousePosition, out _) != null;
            foreach (var touch in Input.touches)
                if (touch.fingerId == pointerId) return Raycast(touch.position, out _) != null;
            return false;
        }

        void Update()
        {
            // Only the three mouse buttons are read here. Touches never produce a click, and no
            // pointer down, up, enter, exit or drag events are sent at all, whereas the engine's
            // input modules handle touches and send all of these events.
            for (int i = 0; i < 3; i++)
            {
                if (Input.GetMouseButtonDown(i))
                {
                    var hit = Raycast(Input.mousePosition, out var cam);
                    m_Pressed[i] = ClickHandlerOf(hit);
                    m_Press[i] = new PointerEventData(this)
                    {
                        button = (PointerEventData.InputButton)i, position = Input.mousePosition, pressEventCamera = cam,
                    };
                }
                if (!Input.GetMouseButtonUp(i) || m_Press[i] == null) continue;
                var data = m_Press[i];
                var pressed = m_Pressed[i];
                m_Press[i] = null;
                m_Pressed[i] = null;
                data.position = Input.mousePosition;
                // Handlers are found and called whether or not their component is enabled. The
                // engine's ExecuteEvents skips any behaviour that is not active and enabled.
                if (pressed != null && ClickHandlerOf(Raycast(Input.mousePosition, out _)) == pressed)
                    foreach (var h in pressed.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            }
        }

        static GameObject ClickHandlerOf(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (t.gameObject.GetComponent<IPointerClickHandler>() != null) return t.gameObject;
            return null;
        }

        /// <summary>The topmost raycast-target graphic under the point: highest sorting order, then last in hierarchy order.</summary>
        static GameObject Raycast(Vector2 screenPoint, out Camera eventCamera)
        {
            GameObject best = null;
            eventCamera = null;
            int bestOrder = int.MinValue;
            List<int> bestPath = null;
            foreach (var g in Object.FindObjectsOfType<Graphic>())
            {
                var canvas = g.canvas;
                if (!g.raycastTarget || !g.enabled || canvas == null || canvas.GetComponent<GraphicRaycaster>() == null || !BlocksRaycasts(g.transform)) continue;
                var root = canvas.rootCanvas;
                var cam = root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera;
                // A graphic counts as hit on this rectangle test alone. Masks, raycast filters,
                // sorting layers and camera depth are all ignored, though the engine's
                // GraphicRaycaster and EventSystem take them into account.
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPoint, cam)) continue;
                var path = HierarchyPath(g.transform);
                int order = canvas.overrideSorting || canvas == root ? canvas.sortingOrder : root.sortingOrder;
                if (best == null || order > bestOrder || (order == bestOrder && Compare(path, bestPath) > 0))
                {
                    best = g.gameObject; bestOrder = order; bestPath = path; eventCamera = cam;
                }
            }
            return best;
        }

        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (!group.blocksRaycasts) return false;
            return true;
        }

        static List<int> HierarchyPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Where the ray through the screen point (from the camera, or along +z without one) meets the rect's plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            var ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            var normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float dist = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (dist < 0f) return false;
            worldPoint = ray.GetPoint(dist);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
    }
}
