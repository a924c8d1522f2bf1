/*
 * Draws a LineRenderer from Head to Tail, in edit mode as well, using the two ends plus
 * lineRenderInsideCount inner points. RenderLine works out the point spacing along the straight
 * segment. Render2D then bends the points with the wave chosen by typeCurve, and Render3D scatters
 * them at random. With UpdatePos on, LateUpdate redraws every frame and empties the line when Head
 * and Tail share a position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LineRenderController : MonoBehaviour
{
    public GameObject Head;

    public GameObject Tail;
    public float lineRenderInsideCount = 10.0f;

    public float scaleCircla = 1.0f;

    public float circlaNum = 1.0f;

    private int LineRenderCOunt = 1 + 1;

    private float pai = 3.1415926f;


    public CurveType typeCurve;

    public LineType typeLine;

    public bool UpdatePos;
    private LineRenderer m_lineRender;

    private Vector3 startPoint;
    private Vector3 endPoint;

    private float totolPointCount;
    private float completeDistance;
    private float halfDistance;
    private float blockDistance;
    private Vector3 directionStartToEnd;
    private float distanceStartEndY;


    private void Start()
    {
        m_lineRender = gameObject.GetComponent<LineRenderer>();
        if (m_lineRender == null)
        {
            m_lineRender = gameObject.AddComponent<LineRenderer>();
        }

        // Drawing once here makes the line show even when UpdatePos is off.
        if (Head != null && Tail != null)
            RenderLine();
    }

    private void LateUpdate()
    {
        if (Head == null || Tail == null)
        {
            return;
        }

        if (UpdatePos && Head.transform.position != Tail.transform.position)
        {
            RenderLine();
        }
        else if (UpdatePos && m_lineRender != null)
        {
            // A vertex count of 0 empties the line, because a zero-length curve cannot be spaced
            // out.
            m_lineRender.SetVertexCount(0);
        }
    }


    private void RenderLine()
    {
        startPoint = Head.transform.position;
        endPoint = Tail.transform.position;

        // For example, 10 inner points give 12 vertices and 11 segments, so blockDistance is the
        // distance divided by 11. The cast to int truncates a fractional count.
        totolPointCount = LineRenderCOunt + lineRenderInsideCount;
        directionStartToEnd = (endPoint - startPoint).normalized;
        completeDistance = Vector3.Distance(startPoint, endPoint);
        halfDistance = completeDistance / 2;

        //每一段的距离
        blockDistance = completeDistance / (totolPointCount - 1);
        distanceStartEndY = endPoint.y - startPoint.y;

        m_lineRender.SetVertexCount((int)totolPointCount);
        switch (typeLine)
        {
            case LineType.TwoD:
                Render2D();
                break;
            case LineType.ThreeD:
                Render3D();
                break;

            default:
                Render2D();
                break;
        }
    }

    #region 2D 曲线渲染

    private void Render2D()
    {
        for (var i = 0; i < (int)totolPointCount; i++)
        {
            var distance = i * blockDistance;
            // passFactor runs from -circlaNum at Head through 0 at the midpoint to +circlaNum at
            // Tail. With circlaNum 1, Sin traces one full wave that is zero at both ends and at
            // the middle.
            var passFactor = (distance - halfDistance) / halfDistance * circlaNum;
            var standardPoint = directionStartToEnd * distance;

            float calcY;
            switch (typeCurve)
            {
                case CurveType.Sin:
                    calcY = Mathf.Sin(pai * passFactor);
                    break;
                case CurveType.Cos:
                    // Cos(π(p+0.5)) equals -sin(πp), the Sin wave mirrored. Ctan gives cos(πp/2),
                    // an arch that is 0 at the ends and 1 at the middle when circlaNum is 1. Tan
                    // grows without bound near p = ±0.5.
                    calcY = Mathf.Cos(pai * (passFactor + 0.5f));
                    break;
                case CurveType.Tan:
                    calcY = Mathf.Tan(pai * passFactor);
                    break;
                case CurveType.Ctan:
                    calcY = Mathf.Cos(pai * 0.5f * passFactor);
                    break;
                default:
                    calcY = Mathf.Sin(pai * passFactor);
                    break;
            }

            calcY *= scaleCircla;
            // The wave height is scaled, then given a linear rise from 0 at Head to the full
            // Head-to-Tail height difference at Tail. calcY alone carries the height, because
            // standardPoint's y is not used.
            calcY += distanceStartEndY * (distance / completeDistance);
            // The point is then slid along the Head-to-Tail direction by
            // -distanceStartEndY*calcY/completeDistance, and that slide's y part is added to the
            // height too.
            var offFromStandard = directionStartToEnd * (-distanceStartEndY * calcY / completeDistance);
            calcY += offFromStandard.y;
            float calcX = standardPoint.x + offFromStandard.x;
            float calcZ = standardPoint.z + offFromStandard.z;

            // All points are offsets from Head's position.
            var worldPos = Head.transform.position + new Vector3(calcX, calcY, calcZ);
            m_lineRender.SetPosition(i, worldPos);
        }
    }

    #endregion

    #region 3D 曲线渲染

    private void Render3D()
    {
        for (var i = 0; i < (int)totolPointCount; i++)
        {
            var distance = i * blockDistance;
            var standardPoint = directionStartToEnd * distance;
            float calcZ = standardPoint.z;
            // Render3D ignores typeCurve and scaleCircla. x and y are random within ±10 on every
            // redraw, and only the z of the straight line is kept, so with UpdatePos on the line
            // jitters each frame.
            float calcX = Random.Range(-10f, 10f);
            float calcY = Random.Range(-10f, 10f);
            var worldPos = Head.transform.position + new Vector3(calcX, calcY, calcZ);
            m_lineRender.SetPosition(i, worldPos);
        }
    }

    #endregion
}
