/*
 * Lays out a UI element's children evenly around a circle, plugging into Unity's layout system.
 * OnEnable and both layout-input passes recompute positions directly, while the SetLayout passes
 * do nothing. Children are spread across totalAngle degrees, starting at angleOffset and measured
 * counterclockwise from +X, each at distance radius from the center. When onlyLayoutVisible is
 * set, inactive children are skipped and take no slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("UI/Layout/Radial Layout Group")]
public class RadialLayoutGroup : UnityEngine.UI.LayoutGroup
{
    [SerializeField]
    float radius;

    [SerializeField, Range(-360, 360)]
    float totalAngle;

    [SerializeField, Range(0, 360)]
    float angleOffset;

    [SerializeField]
    bool onlyLayoutVisible = true;

    protected override void OnEnable()
    {
        base.OnEnable();
        CalculateRadial();
    }

    public override void SetLayoutHorizontal() { }

    public override void SetLayoutVertical() { }

    public override void CalculateLayoutInputVertical()
    {
        CalculateRadial();
    }

    public override void CalculateLayoutInputHorizontal()
    {
        CalculateRadial();
    }

    void CalculateRadial()
    {
        // Clearing the tracker releases any properties driven in the previous pass.
        m_Tracker.Clear();
        if (transform.childCount == 0)
            return;

        int childCount = 0;

        if (onlyLayoutVisible == true)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf == true)
                    childCount++;
            }
        }
        else
        {
            childCount = transform.childCount;
        }

        // Every counted child gets an equal share. With 4 children over 360 degrees they sit 90
        // apart. Over 180 degrees they sit 45 apart (0, 45, 90, 135), so the last child stops
        // short of the end angle.
        float fOffsetAngle = totalAngle / childCount;
        float fAngle = angleOffset;

        for (int i = 0; i < transform.childCount; i++)
        {
            RectTransform child = (RectTransform)transform.GetChild(i);

            if (onlyLayoutVisible == false || (onlyLayoutVisible == true && child.gameObject.activeSelf == true))
            {
                Vector3 vPos = new Vector3(Mathf.Cos(fAngle * Mathf.Deg2Rad), Mathf.Sin(fAngle * Mathf.Deg2Rad), 0);
                child.localPosition = vPos * radius;
                // Centered pivot and anchors keep each child's center on the computed point.
                child.pivot = child.anchorMin = child.anchorMax = new Vector2(.5f, .5f);
                fAngle += fOffsetAngle;
            }
        }
    }
}
