// Stand-in for the engine's RectTransform: a Transform whose rect comes from the parent's rect, the anchors,
// the pivot and sizeDelta, as the engine lays it out (no rendering).
namespace UnityEngine
{
    public sealed partial class RectTransform : Transform
    {

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform o, bool hierarchy = true)
        {
            base.CopyFrom(o, hierarchy);
            if (o is RectTransform r) { m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot; m_SizeDelta = r.m_SizeDelta; }
        }

        RectTransform parentRect => m_Parent as RectTransform;
        Vector2 parentSize => parentRect != null ? parentRect.rect.size : Vector2.zero;
        Vector2 anchorReference
        {
            get
            {
                var p = parentRect;
                if (p == null) return Vector2.zero;
                var r = p.rect;
                var amin = r.min + Vector2.Scale(m_AnchorMin, r.size);
                var amax = r.min + Vector2.Scale(m_AnchorMax, r.size);
                return new Vector2(Mathf.LerpUnclamped(amin.x, amax.x, m_Pivot.x), Mathf.LerpUnclamped(amin.y, amax.y, m_Pivot.y));
            }
        }

        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(m_AnchorMax - m_AnchorMin, parentSize) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 anchoredPosition
        {
            get { var a = anchorReference; return new Vector2(localPosition.x - a.x, localPosition.y - a.y); }
            set { var a = anchorReference; localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Vector2 anchorMin { get => m_AnchorMin; set { var a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => m_AnchorMax; set { var a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get => m_Pivot; set { var a = anchoredPosition; m_Pivot = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get => m_SizeDelta; set { var a = anchoredPosition; m_SizeDelta = value; anchoredPosition = a; } }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }
    }
}
