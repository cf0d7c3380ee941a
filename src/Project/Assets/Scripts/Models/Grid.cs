/*
 * A grid line. drawLines sends both endpoints to GL and passes the stored z as the world height.
 */
using UnityEngine;
public class Grid
{
    public string label;
    public Vector3 pt1;
    public Vector3 pt2;
    public LabelAt labelAt;

    public Grid()
    {
    }

    public void drawLines()
    {
        GL.Vertex3(pt1.x, pt1.z, pt1.y);
        GL.Vertex3(pt2.x, pt2.z, pt2.y);
    }

    public enum LabelAt
    {
        Both = 0,
        Pt1 = 1,
        Pt2 = 2,
        Null = 3,
    }
}
