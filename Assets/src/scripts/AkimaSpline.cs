/*
 * Turns a list of 2D vertices into a dense polyline along an Akima spline. AkimaSetTracePoints
 * fits one cubic per pair of consecutive vertices for each axis, with parameter t running 0..1 on
 * every segment, and stores the coefficients in a cAkima. AkimaRasterize then samples those cubics
 * into points. GetSpline chains the two with a fixed step. The x and y axes are fitted separately
 * by identical code, so a change to one block must be made to the other as well.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AkimaSpline : MonoBehaviour {

    /* Returns a Spline given a list of vertices */
    public static List<Vector2> GetSpline(List<Vector2> plist)
    {
        // Passing plist.Count makes every vertex a control point.
        cAkima curve = AkimaSetTracePoints(plist, plist.Count);
        float pixelStep = 2.5f;
        List<Vector2> points = AkimaRasterize(curve, pixelStep);
        return points;
    }


    /* Set Akima Control Points */
    public static cAkima AkimaSetTracePoints(List<Vector2> points, int n)
    {
        int i;
        float s1, s2;

        cAkima k;

        k = new cAkima();

        k._numPoints = n;

        // Fewer than three vertices gives straight segments: D holds each start vertex and C the
        // offset to the next one. The last entry's C stays 0 but is never sampled. Zero or one
        // vertex yields no segments at all.
        if (n < 3)
        {
            k.xA = new float[n];
            k.xB = new float[n];
            k.xC = new float[n];
            k.xD = new float[n];
            k.yA = new float[n];
            k.yB = new float[n];
            k.yC = new float[n];
            k.yD = new float[n];
            for (i = 0; i < n; i++)
            {
                k.xD[i] = points[i].x;
                k.xB[i] = 0f;
                k.xA[i] = 0f;
                k.yD[i] = points[i].y;
                k.yB[i] = 0f;
                k.yA[i] = 0f;
                if (i != n - 1)
                {
                    k.xC[i] = points[i + 1].x - points[i].x;
                    k.yC[i] = points[i + 1].y - points[i].y;
                }
            }
        }
        else
        {
            // n becomes the vertex count m plus 4. The padded arrays hold the m vertices at
            // indices 2..m+1, with extrapolated points on each side.
            n += 4;

            float[] s2x = new float[n+4];
            float[] t1x = new float[n+4];
            float[] scx = new float[n+4];
            for (i = 0; i < n - 4; i++) s2x[i + 2] = points[i].x;
            // t1x[i] is the step from point i to point i+1; for m vertices this fills the m-1 real
            // differences t1x[2..m].
            for (i = 2; i < n - 3; i++) t1x[i] = s2x[i + 1] - s2x[i];
            // Extrapolates two points before the first vertex so the differences keep changing
            // linearly: t1x[1] = 2*t1x[2] - t1x[3], then t1x[0] = 2*t1x[1] - t1x[2].
            s2x[1] = t1x[3] - 2f * t1x[2] + s2x[2];
            t1x[1] = s2x[2] - s2x[1];
            s2x[0] = t1x[2] - 2f * t1x[1] + s2x[1];
            t1x[0] = s2x[1] - s2x[0];
            // Linear extrapolation past the last vertex: t1x[m+1] = 2*t1x[m] - t1x[m-1].
            s2x[n - 2] = 2f * t1x[n - 4] - t1x[n - 5] + s2x[n - 3];
            s2x[n - 1] = 2f * t1x[n - 3] - t1x[n - 4] + s2x[n - 2];
            for (i = n - 3; i < n - 1; i++) t1x[i] = s2x[i + 1] - s2x[i];
            for (i = 2; i < n - 2; i++)
            {
                // Akima tangent at point i. Each neighbouring difference is weighted by how much
                // the differences change on the opposite side, so a sharp change on one side pulls
                // the tangent toward the other side's slope. When both weights are zero it falls
                // back to an average. Example: x = 0,1,2 makes every difference 1, so s2 = 0 and
                // the tangent is (1+1)/2 = 1.
                s1 = Mathf.Abs(t1x[i + 1] - t1x[i]) * t1x[i - 1] + Mathf.Abs(t1x[i - 1] - t1x[i - 2]) * t1x[i];
                s2 = Mathf.Abs(t1x[i + 1] - t1x[i]) + Mathf.Abs(t1x[i - 1] - t1x[i - 2]);
                if (s2 != 0) { scx[i] = s1 / s2; }
                else { scx[i] = (t1x[i + 1] + t1x[i]) / 2; }
            }

            k.xA = new float[n];
            k.xB = new float[n];
            k.xC = new float[n];
            k.xD = new float[n];

            // Hermite coefficients for segment i-2, from point i to i+1 with tangents scx[i] and
            // scx[i+1], so that A t³ + B t² + C t + D meets both points and both tangents. In the
            // example: D=0, C=1, B=3-2-1=0, A=1+1-2=0, a straight line. Only entries 0..m-1 are
            // filled.
            for (i = 2; i < n - 2; i++)
            {
                k.xD[i - 2] = s2x[i];
                k.xC[i - 2] = scx[i];
                k.xB[i - 2] = 3f * t1x[i] - 2f * scx[i] - scx[i + 1];
                k.xA[i - 2] = scx[i] + scx[i + 1] - 2f * t1x[i];
            }


            // The y axis repeats the x steps on its own arrays.
            float[] s2y = new float[n+4];
            float[] t1y = new float[n+4];
            float[] scy = new float[n+4];

            for (i = 0; i < n - 4; i++) s2y[i + 2] = points[i].y;
            for (i = 2; i < n - 3; i++) t1y[i] = s2y[i + 1] - s2y[i];
            s2y[1] = t1y[3] - 2f * t1y[2] + s2y[2];
            t1y[1] = s2y[2] - s2y[1];
            s2y[0] = t1y[2] - 2f * t1y[1] + s2y[1];
            t1y[0] = s2y[1] - s2y[0];
            s2y[n - 2] = 2f * t1y[n - 4] - t1y[n - 5] + s2y[n - 3];
            s2y[n - 1] = 2f * t1y[n - 3] - t1y[n - 4] + s2y[n - 2];
            for (i = n - 3; i < n - 1; i++) t1y[i] = s2y[i + 1] - s2y[i];
            for (i = 2; i < n - 2; i++)
            {
                s1 = Mathf.Abs(t1y[i + 1] - t1y[i]) * t1y[i - 1] + Mathf.Abs(t1y[i - 1] - t1y[i - 2]) * t1y[i];
                s2 = Mathf.Abs(t1y[i + 1] - t1y[i]) + Mathf.Abs(t1y[i - 1] - t1y[i - 2]);
                if (s2 != 0) { scy[i] = s1 / s2; }
                else { scy[i] = (t1y[i + 1] + t1y[i]) / 2f; }
            }

            k.yA = new float[n];
            k.yB = new float[n];
            k.yC = new float[n];
            k.yD = new float[n];

            for (i = 2; i < n - 2; i++)
            {
                k.yD[i - 2] = s2y[i];
                k.yC[i - 2] = scy[i];
                k.yB[i - 2] = 3f * t1y[i] - 2f * scy[i] - scy[i + 1];
                k.yA[i - 2] = scy[i] + scy[i + 1] - 2f * t1y[i];
            }
        }
        return k;
    }

    /// <summary>
    /// Samples every segment between consecutive control points at t=0 and upward but never at t=1,
    /// so the last control point itself is not emitted.
    /// </summary>
    public static List<Vector2> AkimaRasterize(cAkima p, float pixelStep = 2.5f)
    {
        float step, a3, a2, a1, a0, b3, b2, b1, b0, dx, dy;
        float t, t2, t3, x, y;

        List<Vector2> points = new List<Vector2>();
        for (int i = 0; i < p._numPoints-1; i++)
        {

            // Samples are spaced about pixelStep apart along whichever axis the segment spans
            // more. Example: dx=10, dy=4, pixelStep 2.5 gives step 0.25 and samples at t = 0,
            // 0.25, 0.5 and 0.75. If both spans are 0, the division gives infinity and only the
            // t=0 sample is added.
            dx = Mathf.Abs(p.xD[i + 1] - p.xD[i]);
            dy = Mathf.Abs(p.yD[i + 1] - p.yD[i]);
            if (dx > dy) { 
                step = pixelStep / dx; 
            }
            else { 
                step = pixelStep / dy; 
            }

            a3 = p.xA[i];
            a2 = p.xB[i];
            a1 = p.xC[i];
            a0 = p.xD[i];

            b3 = p.yA[i];
            b2 = p.yB[i];
            b1 = p.yC[i];
            b0 = p.yD[i];

            for (t = 0; t < 1.0f; t += step)
            {
                t2 = t * t;
                t3 = t2 * t;
                x = a3 * t3 + a2 * t2 + a1 * t + a0;
                y = b3 * t3 + b2 * t2 + b1 * t + b0;
                points.Add(new Vector2(x, y));
            }

        }

        return points;
    }
}
