using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;

public class SlabHole
{
    public int slabHandle;
    public ArrayList Outline = new ArrayList();
}
/// <summary>
/// Represents the slab as read in from XML.
/// </summary>
public class Slab : Node
{
    /// <summary>
    /// The Revit ID belonging to this node.
    /// </summary>
    public int id;

    /// <summary>
    /// The thickness of the Slab as retrieved from Revit.
    /// </summary>
    public float h;

    /// <summary>
    /// The z coordinate values for the roof height at the north and south side respectively.
    /// </summary>
    public Vector2 slabZ;
    /// <summary>
    /// The outline of the roof.
    /// </summary>
    public ArrayList points;

    /// <summary>
    /// Array of distances of all vertices with reference to the slab boundary
    /// </summary>
    public float[] delz;

    /// <summary>
    /// The faces of the Slab.
    /// </summary>
    public Hashtable faces;
    /// <summary>
    /// The dimensions of the slab.
    /// </summary>
    public Vector2 len;
    /// <summary>
    /// A List of holes defined inside the outline of the slab.
    /// </summary>
    public List<SlabHole> slabHoles = new List<SlabHole>();




    public Slab()
    {
        points = new ArrayList();
        faces = new Hashtable();
        slabZ = Vector2.zero;
    }

    /// <summary>
    /// Carries out the preparation required for the slab node to become a Unity Game Object.
    /// </summary>
    public void prepareSlab()
    {
        // This storey's entry holds the label at index 0 and info lines after it. A missing key
        // yields null and leaves the label unchanged.
        string[] data = (string[])customData[storey.id];
        if (data != null)
            label = data[0];
        float topZ, botZ;

        // Storey 0 slabs hang below storey.z by the storey height; others sit just under storey.z.
        // E.g. storey.z=3, h=0.2, slabZ.x=0 gives top 2.98, bottom 2.82.
        if (storey.id == 0)
        {
            topZ = storey.z - storey.h + slabZ.x - 0.02f + h;
            botZ = storey.z - storey.h + slabZ.x;
        }
        else
        {
            topZ = storey.z + slabZ.x - 0.02f;
            botZ = storey.z + slabZ.x - h + 0.02f;
        }

        Vector3[] p1, p2;
        p1 = new Vector3[points.Count];
        p2 = new Vector3[points.Count];



        // When set, delz needs at least points.Count entries; each offset lifts the top and bottom
        // vertex alike.
        if (delz == null)
        {
            for (int i = 0; i < points.Count; i++)
            {

                Vector3 pt = ((Vector3)points[i]);
                p1[i] = new Vector3(pt.x, pt.y, topZ);
                p2[i] = new Vector3(pt.x, pt.y, botZ);
            }
        }
        else
        {
            for (int i = 0; i < points.Count; i++)
            {

                Vector3 pt = ((Vector3)points[i]);
                p1[i] = new Vector3(pt.x, pt.y, topZ + delz[i]);
                p2[i] = new Vector3(pt.x, pt.y, botZ + delz[i]);
            }
        }


        // Triangulation runs before the axis swap below, while z still holds the height.
        int[] s1tris = new Triangulator(p1).Triangulate();
        int[] s2tris = new Triangulator(p2).Triangulate();
        // Reversing the index order flips the winding so the bottom cap faces away from the top.
        // The offset skips past the top vertices: with 4 points, (0,1,2) becomes (6,5,4).
        int[] tris = new int[s2tris.Length];
        for (int i = 0; i < s2tris.Length; i++)
        { tris[s2tris.Length - i - 1] = s2tris[i] + p1.Length; }

        s2tris = tris;


        // Unity is y-up, so the height moves into y.
        for (int i = 0; i < p1.Length; i++)
        { p1[i] = new Vector3(p1[i].x, p1[i].z, p1[i].y); }
        for (int i = 0; i < p2.Length; i++)
        { p2[i] = new Vector3(p2[i].x, p2[i].z, p2[i].y); }

        // Needs at least one point; with none, uv is empty and uv[0] throws. The four corners
        // repeat every four vertices.
        Vector2[] uv = new Vector2[(p1.Length + p2.Length) * 3];
        uv[0] = new Vector2(0, 1);
        uv[1] = new Vector2(0, 0);
        uv[2] = new Vector2(1, 0);
        uv[3] = new Vector2(1, 1);
        for (int i = 0; i < uv.Length; i++)
            uv[i] = uv[i % 4];
        // New vertices uv and tris

        Vector3[] vertices = new Vector3[(p1.Length + p2.Length) * 3];
        // Cap indices plus 6 per outline edge, which is exactly (2n)*3.
        int[] tris1 = new int[(p1.Length + p2.Length) * 3 + s1tris.Length + s2tris.Length];
        int vertCount = 0;

        // Three copies of [top, bottom], each toff long. Copy 0 serves the caps. Side quads
        // alternate between copies 1 and 2, so neighbouring sides keep separate vertices and
        // normals.
        for (int i = 0; i < 3; i++)
        {
            p1.CopyTo(vertices, vertCount);
            vertCount += p1.Length;

            p2.CopyTo(vertices, vertCount);
            vertCount += p2.Length;
        }

        // top and bottom faces
        s1tris.CopyTo(tris1, 0);
        s2tris.CopyTo(tris1, s1tris.Length);

        int unit = s1tris.Length + s2tris.Length;
        int ut = 0;
        int toff = p1.Length + p2.Length;
        // i walks the top vertices of copy 1, and j is the next one, wrapping to the first. Adding
        // p1.Length gives the bottom vertex beneath; ut*toff shifts to copy 2.
        for (int i = toff; i < toff + p1.Length; i++)
        {
            int j = i + 1;
            if (j == toff + p1.Length) { j = toff; }
            tris1[unit] = j + (ut * (p1.Length + p2.Length)); unit++;
            tris1[unit] = j + p1.Length + (ut * (p1.Length + p2.Length)); unit++;
            tris1[unit] = i + p1.Length + (ut * (p1.Length + p2.Length)); unit++;

            tris1[unit] = i + (ut * (p1.Length + p2.Length)); unit++;
            tris1[unit] = j + (ut * (p1.Length + p2.Length)); unit++;
            tris1[unit] = i + p1.Length + (ut * (p1.Length + p2.Length)); unit++;

            if (ut == 0) { ut = 1; } else { ut = 0; }
        }



        // Vertices must be set before triangles, since Unity rejects indices past the vertex
        // count.
        mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = tris1;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        gameObject = new GameObject("Slab " + id);

        MeshFilter meshFilter = (MeshFilter)gameObject.AddComponent("MeshFilter");

        // Colliders
        BoxCollider collider = (BoxCollider)gameObject.AddComponent("BoxCollider");
        NodeBehaviour nodeBehaviour = (NodeBehaviour)gameObject.AddComponent("NodeBehaviour");
        // Built from mesh bounds while the object sits at the origin. As a trigger it has no
        // collision response.
        collider.center = mesh.bounds.center;
        collider.size = mesh.bounds.size;
        collider.isTrigger = true;
        nodeBehaviour.NodeSelected += this.OnNodeSelectedHandler;

        meshFilter.mesh = mesh;
        // Height is taken as storey.z plus half the mesh height, not the bounds centre.
        objectCenter = new Vector3
            (mesh.bounds.center.x, storey.z + mesh.bounds.size.y / 2, mesh.bounds.center.z);
    }

    /// <summary>
    /// Prepares a text to be written to console which describes this node.
    /// </summary>
    override protected void showNodeInfo()
    {
        string info = string.Empty;

        // Index 0 is the label, so only the entries after it are listed.
        if (customData.Values.Count > 0 && customData[storey.id] != null)
        {
            string[] dataArray = (string[])customData[storey.id];
            for (int i = 1; i < dataArray.Length; i++)
            {
                info += dataArray[i];
                info += "\n";
            }

        }
        ApplicationController.writeToConsole(info);
    }
}
