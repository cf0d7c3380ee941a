/*
 * Builds a column's prism mesh from its top and bottom section outlines, with the top at its own
 * storey and the bottom at bottomStorey, and prints stored text when the column is selected.
 * prepareColumn triangulates each outline for the end caps, then joins top point j to bottom point
 * j with side quads. Vertices are laid out relative to the midpoint of the two plan points. The
 * GameObject is then moved to that midpoint and rotated by -colAngle about the vertical axis, so
 * the outlines turn about the column centre. Selection flows as in Beam, through NodeBehaviour's
 * NodeSelected event to the inherited handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Column : Node
{
    //ColLoc-Z-Top / Bot = ColDeltaZTop / Bot in this module
    public float colDeltaZtop;
    public float colDeltaZbot;
    public int id;
    public Storey bottomStorey;
    /// <summary>
    /// Plan positions of the bottom and top (up) ends: x maps to world x and y maps to world z.
    /// </summary>
    public Vector2 bottom;
    public Vector2 up;
    public float colAngle;
    /// <summary>
    /// Only the first outline, NGons[0], is used. Its Vector3 points give plan offsets in x and y
    /// and a height offset in z.
    /// </summary>
    public ElementSection sectionUp;
    public ElementSection sectionDown;
    public ArrayList traingles;

    public Column()
    {
    }

    public void prepareColumn()
    {
        string[] data = (string[])this.customData[this.storey.id];
        if (data != null)
        {
            this.label = data[0];
        }
        float top = storey.z + colDeltaZtop;
        float bot;
        // As in Beam, the ground storey (id 0) measures down by its height: z=0, h=3 and
        // colDeltaZbot=0 give bot=-3.
        if (this.bottomStorey.id == 0)
        {
            bot = this.bottomStorey.z - this.bottomStorey.h + this.colDeltaZbot;
        }
        else
        {
            bot = this.bottomStorey.z + this.colDeltaZbot;
        }
        Vector3[] pSectionUp = new Vector3[((ArrayList)sectionUp.NGons[0]).Count];
        Vector3[] pSectionDwn = new Vector3[((ArrayList)sectionDown.NGons[0]).Count];
        Vector2 center = new Vector2((up.x + bottom.x) / 2, (up.y + bottom.y) / 2);
        Vector3 sectionPoint;
        // The raw outline points are copied first so they can be triangulated; both arrays are
        // overwritten with placed points afterwards.
        for (int i = 0; i < pSectionUp.Length; i++)
        {
            pSectionUp[i] = (Vector3)((ArrayList)sectionUp.NGons[0])[i];
        }
        for (int i = 0; i < pSectionDwn.Length; i++)
        {
            pSectionDwn[i] = (Vector3)((ArrayList)sectionDown.NGons[0])[i];
        }
        int[] tri1 = new Triangulator(pSectionUp).Triangulate();
        int[] tri2 = new Triangulator(pSectionDwn).Triangulate();
        int[] tmpTri = new int[tri2.Length];
        // Bottom cap indices are reversed to flip their winding, and they are shifted by the top
        // count because bottom points follow top points in each vertex block. With 4 top points,
        // index 0 becomes 4.
        for (int i = 0; i < tri2.Length; i++)
        {
            tmpTri[tri2.Length - i - 1] = tri2[i] + pSectionUp.Length;
        }
        tri2 = tmpTri;

        for (int i = 0; i < pSectionUp.Length; i++)
        {
            sectionPoint = (Vector3)((ArrayList)sectionUp.NGons[0])[i];
            // A point is the end position plus the section offset minus the midpoint. With
            // up=(2,4), point (0.3,0.2,0) and top=3, it gives (0.3,3,0.2), which lands at
            // (2.3,3,4.2) once the object moves to (2,4) with colAngle 0.
            pSectionUp[i] = new Vector3((up.x + sectionPoint.x) - center.x, top + sectionPoint.z, (up.y + sectionPoint.y) - center.y);
        }
        for (int i = 0; i < pSectionDwn.Length; i++)
        {
            sectionPoint = (Vector3)((ArrayList)sectionDown.NGons[0])[i];
            pSectionDwn[i] = new Vector3((bottom.x + sectionPoint.x) - center.x, bot + sectionPoint.z, (bottom.y + sectionPoint.y) - center.y);
        }
        //Up And Bottom
        Vector3[] allVertices = new Vector3[(pSectionUp.Length + pSectionDwn.Length) * 3];
        // The vertex array holds three identical [top, bottom] blocks. Block 0 feeds the caps, and
        // side quads alternate between blocks 1 and 2, so neighbouring quads share no vertices.
        // The side part holds six indices per top point; with 4 and 4 points that is 24 = (4+4)*3.
        int[] allTri = new int[(pSectionUp.Length + pSectionDwn.Length) * 3 + tri1.Length + tri2.Length];
        int vertCount = 0;
        for (int i = 0; i < 3; i++)
        {
            pSectionUp.CopyTo(allVertices, vertCount);
            vertCount += pSectionUp.Length;
            pSectionDwn.CopyTo(allVertices, vertCount);
            vertCount += pSectionDwn.Length;
        }
        Vector2[] allUvs = new Vector2[(pSectionUp.Length + pSectionDwn.Length) * 3];
        //set uvs values
        allUvs[0] = new Vector2(0, 1);
        allUvs[1] = new Vector2(0, 0);
        allUvs[2] = new Vector2(1, 0);
        allUvs[3] = new Vector2(1, 1);

        // Repeats the four corner UVs over every vertex; for i < 4 the entries copy onto
        // themselves.
        for (int i = 0; i < allUvs.Length; i++)
        {
            allUvs[i] = allUvs[(i % 4)];
        }
        //set tri values
        tri1.CopyTo(allTri, 0);
        tri2.CopyTo(allTri, tri1.Length);
        int allTriStart = tri1.Length + tri2.Length;
        int border = 0;
        int start = pSectionUp.Length + pSectionDwn.Length;
        // One side quad is made for each top point i in block 1, which begins at start; sup is the
        // next point and wraps to start after the last one.
        for (int i = start; i < start + pSectionUp.Length; i++)
        {
            int sup = i + 1;
            if (sup == start + pSectionUp.Length)
            {
                sup = start;
            }
            // The triangles (sup, sup+top count, i+top count) and (i, sup, i+top count) pair top
            // point j with bottom point j. A border of 1 adds one block length, which moves every
            // other quad into block 2.
            allTri[allTriStart] = sup + border * (pSectionUp.Length + pSectionDwn.Length);
            allTriStart += 1;
            allTri[allTriStart] = sup + pSectionUp.Length + border * (pSectionUp.Length + pSectionDwn.Length);
            allTriStart += 1;
            allTri[allTriStart] = i + pSectionUp.Length + border * (pSectionUp.Length + pSectionDwn.Length);
            allTriStart += 1;
            allTri[allTriStart] = i + border * (pSectionUp.Length + pSectionDwn.Length);
            allTriStart += 1;
            allTri[allTriStart] = sup + border * (pSectionUp.Length + pSectionDwn.Length);
            allTriStart += 1;
            allTri[allTriStart] = i + pSectionUp.Length + border * (pSectionUp.Length + pSectionDwn.Length);
            allTriStart += 1;
            if (border == 0)
            {
                border = 1;
            }
            else
            {
                border = 0;
            }
        }

        mesh = new Mesh();
        mesh.vertices = allVertices;
        mesh.triangles = allTri;
        mesh.uv = allUvs;
        mesh.uv1 = allUvs;
        mesh.uv2 = allUvs;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
       
        //creating object
        this.gameObject = new GameObject("Column " + this.id);
        MeshFilter mf = (MeshFilter)this.gameObject.AddComponent("MeshFilter");
        BoxCollider col = (BoxCollider)this.gameObject.AddComponent("BoxCollider");
        NodeBehaviour nodeBehaviour = (NodeBehaviour)this.gameObject.AddComponent("NodeBehaviour");
        col.center = this.mesh.bounds.center;
        col.size = this.mesh.bounds.size;
        col.isTrigger = true;
        nodeBehaviour.NodeSelected += new NodeBehaviour.OnNodeSelectedHandler(this.OnNodeSelectedHandler);
        // The mesh is built around the origin, so this rotation turns it about the midpoint before
        // it is placed there. Position y stays at the new object's 0.
        this.gameObject.transform.rotation = Quaternion.AngleAxis(-colAngle, Vector3.up);
        this.gameObject.transform.position = new Vector3(center.x, this.gameObject.transform.position.y, center.y);
        mf.mesh = mesh;
        // The collider centre is in local space; its x and z are added to the world position, and
        // y is kept as is because the object sits at height 0.
        this.objectCenter = new Vector3(
            this.gameObject.transform.position.x + col.center.x,
            col.center.y,
            this.gameObject.transform.position.z + col.center.z);
    }

    /// <summary>
    /// Same output as Beam: the storey's customData strings after the label, one per line.
    /// </summary>
    protected override void showNodeInfo()
    {
        string toPrintData = string.Empty;
        if (this.customData.Values.Count > 0 && this.customData[this.storey.id] != null)
        {
            string[] tempCustomData = (string[])this.customData[this.storey.id];
            for (int i = 1; i < tempCustomData.Length; i++)
            {
                toPrintData += tempCustomData[i];
                toPrintData += "\n";
            }
        }
        ApplicationController.writeToConsole(toPrintData);
    }
}
