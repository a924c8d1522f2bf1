/*
 * Draws a chain of quadratic Bezier curves into the LineRenderer every frame from the control
 * point transforms, taken in consecutive triples with 50 samples per curve. It also places this
 * object on the first curve at parameter k, facing along it. The line follows live transform
 * positions, but the placement uses positions copied once in Start.
 */
using UnityEngine;


[RequireComponent(typeof(LineRenderer))]
public class Bezier : MonoBehaviour {

    public Transform[] controlPoints;
    public LineRenderer lineRenderer;

    private Vector3[] _pts;

    // 曲线分段 直线连接数
    private int SEGMENT_COUNT = 50;
    private int curveCount;

    private int sortingLayerID;

    [Range(0f, 1f)]
	public float k;

    private void Start()
    {
        if (!lineRenderer)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }

        lineRenderer.sortingLayerID = sortingLayerID;

        // Integer division drops leftover points: seven control points give two curves, and the
        // seventh is never drawn.
        curveCount = controlPoints.Length / 3;
        // Moving control points after Start changes the drawn line but not this object's
        // placement.
        _pts = new Vector3[controlPoints.Length];

        for (int i = 0; i < controlPoints.Length; i++)
        {
            _pts[i] = controlPoints[i].position;
        }
    }

    private void Update()
    {
        DrawCurve();
    }

    private void DrawCurve()
    {
        for (int j = 0; j < curveCount; j++)
        {
            for (int i = 1; i <= SEGMENT_COUNT; i++)
            {
                // t runs from 1/50 to 1, so a curve's point at t = 0 is never a vertex.
                float t = i / (float)SEGMENT_COUNT;
                int nodeIndex = j * 3;
                Vector3 point = SquarePoint(t, controlPoints[nodeIndex].position, controlPoints[nodeIndex + 1].position, controlPoints[nodeIndex + 2].position);
                // The count grows by one per sample; for j = 1, i = 1 the point lands at index 50
                // with count 51.
                lineRenderer.SetVertexCount(((j * SEGMENT_COUNT) + i));
                lineRenderer.SetPosition((j * SEGMENT_COUNT) + (i - 1), point);

            }
        }

        transform.position = SquarePoint(k, _pts[0], _pts[1], _pts[2]);
        transform.forward = SquareTangent(k, _pts[0], _pts[1], _pts[2]);
    }

    // 一次线性方程式曲线
    private Vector3 LinePoint(float t, Vector3 p0, Vector3 p1)
    {
        return (1 - t) * p0 + t * p1;
    }

    // 二次方程式曲线
    private Vector3 SquarePoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float tC = 1 - t;
        float powt = t * t;

        // At t = 0.5 the weights are 0.25, 0.5 and 0.25, so the curve bends toward p1 without
        // reaching it.
        return (tC * tC) * p0 + (2 * tC * t) * p1 + powt * p2;
    }

    // 二次多项式曲线变点
    private Vector3 SquareTangent(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float tC = 1 - t;

        // Regrouped form of the derivative 2(1-t)(p1-p0) + 2t(p2-p1); only its direction is
        // returned.
        Vector3 vT = p0 * (2 * tC * (-1)) + p1 * (2 * (tC - t)) + p2 * (2 * t);

        return vT.normalized;
    }

    // 二次方程式曲线总长度
    private float SquareLength(Vector3 p0, Vector3 p1, Vector3 p2, int ptCount = 30)
    {
        if (ptCount < 2)
        {
            return 0f;
        }

        float distance = 0f;
        Vector3 curPt = SquarePoint(0f / ptCount, p0, p1, p2);

        for (int i = 1; i <= ptCount; i++)
        {
            Vector3 nextPt = SquarePoint(i / (float)ptCount, p0, p1, p2);
            // Summing chords between samples approaches the true length from below as ptCount
            // grows.
            distance += Vector3.Distance(nextPt, curPt);
            curPt = nextPt;
        }

        return distance;
    }

    // 三次方程式曲线
    private Vector3 CubicPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float tC = 1 - t;
        float powt = t * t;
        float powTc = tC * tC;

        float powTc2 = powTc * tC;
        float powt2 = powt * t;

        return powTc2 * p0 + (3 * powTc * t) * p1 + (3 * tC * powt) * p2 + powt2 * p3;
    }

    // 三次多项式曲线变点
    private Vector3 CubicTangent(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float tC = 1 - t;
        float powTc = tC * tC;
        float mutti = t * tC;
        float powt = t * t;

        Vector3 vT = p0 * (3 * powTc) * (-1) + p1 * (3 * (powTc - 2 * mutti)) + p2 * (3 * (2 * mutti - powt)) + p3 * (3 * powt);

        return vT.normalized;
    }

    // 三次方程式曲线总长度
    private float CubicLength(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int ptCount = 30)
    {
        if (ptCount < 2)
        {
            return 0f;
        }

        float distance = 0f;
        Vector3 curPt = CubicPoint(0f / ptCount, p0, p1, p2, p3);

        for (int i = 1; i <= ptCount; i++)
        {
            Vector3 nextPt = CubicPoint(i / (float)ptCount, p0, p1, p2, p3);
            distance += Vector3.Distance(nextPt, curPt);
            curPt = nextPt;
        }

        return distance;
    }

    // n个点贝塞尔曲线
    private Vector3 BezierVector3(float t, Vector3[] p)
    {
        if (p.Length < 2)
        {
            return p[0];
        }

        Vector3[] p1 = new Vector3[p.Length - 1];

        for (int i = 0; i < p.Length - 1; i++)
        {
            // Each pass blends neighbouring points, shrinking the array by one until one point
            // remains; four points take three passes.
            p1[i] = (1 - t) * p[i] + t * p[i + 1];
        }

        return BezierVector3(t, p1);
    }
}
