/*
 * Splits a polygon outline into triangles by ear clipping, using only the x and y of each point.
 * Triangulate orders the indices counter-clockwise by the sign of Area. It then walks the
 * remaining ring, cutting off a corner whenever IsEar finds it convex and free of other points,
 * until fewer than three remain.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills a polygon outline (in its x,y plane) with triangles by ear clipping; concave outlines too.
/// </summary>
public class Triangulator
{
    private Vector3[] points;

    public Triangulator(Vector3[] points)
    {
        this.points = points;
    }

    /// <summary>
    /// Returns three indices per triangle, all counter-clockwise in the x,y plane.
    /// </summary>
    public int[] Triangulate()
    {
        List<int> indices = new List<int>();
        List<int> polygon = new List<int>();
        for (int i = 0; i < points.Length; i++)
        {
            polygon.Add(i);
        }
        // A negative signed area means clockwise input; reversing it lets IsEar accept only
        // corners with a positive Cross.
        if (Area() < 0)
        {
            polygon.Reverse();
        }

        // guard allows two full passes without an ear; after that the loop ends with the triangles
        // made so far.
        int guard = 2 * polygon.Count;
        int v = 0;
        while (polygon.Count > 2 && guard > 0)
        {
            int a = polygon[(v + polygon.Count - 1) % polygon.Count];
            int b = polygon[v];
            int c = polygon[(v + 1) % polygon.Count];
            if (IsEar(a, b, c, polygon))
            {
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                polygon.RemoveAt(v);
                guard = 2 * polygon.Count;
            }
            else
            {
                v++;
                guard--;
            }
            if (polygon.Count > 0)
            {
                v %= polygon.Count;
            }
        }
        return indices.ToArray();
    }

    private float Area()
    {
        float area = 0;
        for (int i = 0; i < points.Length; i++)
        {
            Vector3 p = points[i];
            Vector3 q = points[Node.getNextPoint(points, i)];
            area += p.x * q.y - q.x * p.y;
        }
        return area / 2;
    }

    private static float Cross(Vector3 a, Vector3 b, Vector3 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    private bool IsEar(int a, int b, int c, List<int> polygon)
    {
        if (Cross(points[a], points[b], points[c]) <= 0)
        {
            return false;
        }
        foreach (int p in polygon)
        {
            if (p == a || p == b || p == c)
            {
                continue;
            }
            // Points on the triangle's edges count as inside. For the square
            // (0,0),(1,0),(1,1),(0,1), corner 0 has (1,1) outside, which gives triangle 3,0,1 and
            // then 3,1,2.
            if (Cross(points[a], points[b], points[p]) >= 0
                && Cross(points[b], points[c], points[p]) >= 0
                && Cross(points[c], points[a], points[p]) >= 0)
            {
                return false;
            }
        }
        return true;
    }
}
