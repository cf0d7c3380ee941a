/*
 * Turns a wall element into a Unity game object and prints its stored details to the console.
 * prepareWall reads the first polygon of the upper and lower cross-sections and builds a closed
 * six-sided box from them: the top uses this storey's height and the bottom uses bottomStorey's
 * height. It then writes each face twice with opposite windings and adds a trigger collider for
 * selection. Finally it rotates and moves the object to the first inscribed point. It fills the
 * private faces table, so it should run only once per wall.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;
/// <summary>
/// Represents the wall element.
/// </summary>
public class Wall : Node
{
    /// <summary>
    /// The Revit ID belonging to this element.
    /// </summary>
    public int id;

    /// <summary>
    /// The orientation of the element in 3D space in number of degrees.
    /// </summary>
    public float wallAngle;

    /// <summary>
    /// The change in Z direction for each of the 4 cordinates.
    /// </summary>
    public WallDelz delZ;

    /// <summary>
    /// The storey this wall belongs to.
    /// </summary>
    public Storey bottomStorey;

    /// <summary>
    /// The cross section of the Element.
    /// </summary>
    public ElementSection sectionUp;
    public ElementSection sectionDown;

    /// <summary>
    /// List containing the points which define the inscribed polygon.
    /// </summary>
    public List<Vector2> insPts = new List<Vector2>();

    /// <summary>
    /// List containing all the triangles which make up the element.
    /// </summary>
    public ArrayList traingles;

    /// <summary>
    /// The 6 faces of this element..
    /// </summary>
    private Hashtable faces = new Hashtable();


    /// <summary>
    /// Carries out the preparation required for the wall node to become a Unity Game Object.
    /// </summary>
    public void prepareWall()
    {
        // The per-storey custom data entry holds the label at index 0; when there is none, label
        // keeps its current value.
        string[] data = (string[])customData[storey.id];
        if (data != null)
            label = data[0];

        // Only the first polygon of each section is used, and its points 0 to 3 are read, so each
        // needs at least four Vector3 corners.
        ArrayList sectionUpPoints = (ArrayList)sectionUp.NGons[0];
        ArrayList sectionDownPoints = (ArrayList)sectionDown.NGons[0];
        // Direction from insPts[1] to insPts[0]; for example, (5,0) and (0,0) give Atan2(0,5) = 0,
        // which is 0 degrees.
        float rad = Mathf.Atan2(insPts[0].y - insPts[1].y, insPts[0].x - insPts[1].x);

        wallAngle = rad * 180 / Mathf.PI;

        // The ground storey (id 0) reaches down a full storey height; for example, z = 0 and h = 3
        // give bottomZ = -3.
        float bottomZ;
        if (bottomStorey.id == 0)
            bottomZ = bottomStorey.z - bottomStorey.h;
        else
            bottomZ = bottomStorey.z;

        Vector3[] pUp = new Vector3[4];
        Vector3[] pDown = new Vector3[4];

        // Offset from the first to the third inscribed point, used to shift the lower section
        // relative to the upper one.
        Vector2 gap = new Vector2(insPts[2].x - insPts[0].x, insPts[2].y - insPts[0].y);

        // Unity is y-up, so section x/y become mesh x/z and heights go into y; corners 0 and 3
        // take the .x offsets and corners 1 and 2 the .y offsets.
        if (Mathf.Abs(insPts[0].x - insPts[1].x) > Mathf.Abs(insPts[0].y - insPts[1].y))
        {
            pUp[0] = new Vector3(((Vector3)sectionUpPoints[0]).x, storey.z + delZ.top.x, ((Vector3)sectionUpPoints[0]).y);
            pUp[1] = new Vector3(((Vector3)sectionUpPoints[1]).x, storey.z + delZ.top.y, ((Vector3)sectionUpPoints[1]).y);
            pUp[2] = new Vector3(((Vector3)sectionUpPoints[2]).x, storey.z + delZ.top.y, ((Vector3)sectionUpPoints[2]).y);
            pUp[3] = new Vector3(((Vector3)sectionUpPoints[3]).x, storey.z + delZ.top.x, ((Vector3)sectionUpPoints[3]).y);

            pDown[0] = new Vector3(gap.x + ((Vector3)sectionDownPoints[0]).x, bottomZ + delZ.bottom.x, gap.y + ((Vector3)sectionDownPoints[0]).y);
            pDown[1] = new Vector3(gap.x + ((Vector3)sectionDownPoints[1]).x, bottomZ + delZ.bottom.y, gap.y + ((Vector3)sectionDownPoints[1]).y);
            pDown[2] = new Vector3(gap.x + ((Vector3)sectionDownPoints[2]).x, bottomZ + delZ.bottom.y, gap.y + ((Vector3)sectionDownPoints[2]).y);
            pDown[3] = new Vector3(gap.x + ((Vector3)sectionDownPoints[3]).x, bottomZ + delZ.bottom.x, gap.y + ((Vector3)sectionDownPoints[3]).y);

        }
        else
        {
            pUp[0] = new Vector3(((Vector3)sectionUpPoints[0]).x, storey.z + delZ.top.x, ((Vector3)sectionUpPoints[0]).y);
            pUp[1] = new Vector3(((Vector3)sectionUpPoints[1]).x, storey.z + delZ.top.y, ((Vector3)sectionUpPoints[1]).y);
            pUp[2] = new Vector3(((Vector3)sectionUpPoints[2]).x, storey.z + delZ.top.y, ((Vector3)sectionUpPoints[2]).y);
            pUp[3] = new Vector3(((Vector3)sectionUpPoints[3]).x, storey.z + delZ.top.x, ((Vector3)sectionUpPoints[3]).y);

            // For walls running mostly along y, the offset is applied rotated as (gap.y, -gap.x).
            pDown[0] = new Vector3(gap.y + ((Vector3)sectionDownPoints[0]).x, bottomZ + delZ.bottom.x, -gap.x + ((Vector3)sectionDownPoints[0]).y);
            pDown[1] = new Vector3(gap.y + ((Vector3)sectionDownPoints[1]).x, bottomZ + delZ.bottom.y, -gap.x + ((Vector3)sectionDownPoints[1]).y);
            pDown[2] = new Vector3(gap.y + ((Vector3)sectionDownPoints[2]).x, bottomZ + delZ.bottom.y, -gap.x + ((Vector3)sectionDownPoints[2]).y);
            pDown[3] = new Vector3(gap.y + ((Vector3)sectionDownPoints[3]).x, bottomZ + delZ.bottom.x, -gap.x + ((Vector3)sectionDownPoints[3]).y);


        }
        ArrayList face = new ArrayList();
        face.Insert(0, pUp[0]);
        face.Insert(1, pUp[1]);
        face.Insert(2, pUp[2]);
        face.Insert(3, pUp[3]);
        faces.Add("Face Up 1", face);

        face = new ArrayList();
        // The bottom face lists its corners in reverse so its winding is opposite to the top face.
        face.Insert(0, pDown[3]);
        face.Insert(1, pDown[2]);
        face.Insert(2, pDown[1]);
        face.Insert(3, pDown[0]);
        faces.Add("Face Down 1", face);

        // Each side quad joins an upper corner to the lower corner below it and to the next pair;
        // the keys are distinct, and Hashtable.Add would reject a repeat.
        for (int i = 0; i < 4; i++)
        {
            face = new ArrayList();
            face.Insert(0, pUp[i]);
            face.Insert(1, pDown[i]);
            face.Insert(2, pDown[Node.getNextPoint(pDown, i)]);
            face.Insert(3, pUp[Node.getNextPoint(pUp, i)]);
            faces.Add("Face 1-" + i, face);
        }

        // With six four-point faces, c = 24.
        int c = 0;
        foreach (ArrayList quad in faces.Values)
        {
            c += quad.Count;
        }

        // Each quad is stored twice, giving 48 vertices and 48 UVs, plus 72 indices (6 faces × 2
        // copies × 2 triangles × 3).
        Vector3[] vertices = new Vector3[c * 2];
        int[] tris = new int[c * 3];
        Vector2[] uv = new Vector2[c * 2];

        uv[0] = new Vector2(0, 1);
        uv[1] = new Vector2(0, 0);
        uv[2] = new Vector2(1, 0);
        uv[3] = new Vector2(1, 1);
        for (int i = 4; i < (c * 2); i++)
        {
            uv[i] = uv[i % 4];
        }

        // Hashtable order is unspecified, but each quad's vertices and triangles are written
        // together, so order does not matter.
        int index = 0;
        int ti = 0;
        foreach (ArrayList quad in faces.Values)
        {
            for (int i = quad.Count - 1; i >= 0; i--)
            {
                vertices[index] = (Vector3)quad[i];
                index++;

            }

            // This splits the last four vertices into two triangles; after the first quad, index =
            // 4 gives (0,3,2) and (2,1,0).
            tris[ti] = index - 4;
            tris[ti + 1] = index - 1;
            tris[ti + 2] = index - 2;

            tris[ti + 3] = index - 2;
            tris[ti + 4] = index - 3;
            tris[ti + 5] = index - 4;


            ti += 6;

            // A second copy in forward order gives the opposite winding, so every face is visible
            // from both sides.
            for (int i = 0; i < quad.Count; i++)
            {
                vertices[index] = (Vector3)quad[i];
                index++;

            }

            tris[ti] = index - 4;
            tris[ti + 1] = index - 1;
            tris[ti + 2] = index - 2;

            tris[ti + 3] = index - 2;
            tris[ti + 4] = index - 3;
            tris[ti + 5] = index - 4;


            ti += 6;
        }

        mesh = new Mesh();

        mesh.vertices = vertices;

        mesh.triangles = tris;
        mesh.uv = uv;
        mesh.uv1 = uv;
        mesh.uv2 = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        gameObject = new GameObject("Wall " + id);
        MeshFilter meshFilter = (MeshFilter)gameObject.AddComponent("MeshFilter");

        // Colliders
        BoxCollider collider = (BoxCollider)gameObject.AddComponent("BoxCollider");
        NodeBehaviour nodeBehaviour = (NodeBehaviour)gameObject.AddComponent("NodeBehaviour");
        // The bounds are in local space, so the collider fits the mesh before the transform below
        // is applied.
        collider.center = mesh.bounds.center;
        collider.size = mesh.bounds.size;
        collider.isTrigger = true;
        nodeBehaviour.NodeSelected += this.OnNodeSelectedHandler;

        // Rotates about the vertical axis; for example, wallAngle 0 gives 180 degrees.
        gameObject.transform.rotation = Quaternion.AngleAxis(180 - wallAngle, Vector3.up);
        gameObject.transform.position = new Vector3(insPts[0].x, gameObject.transform.position.y, insPts[0].y);
        meshFilter.mesh = mesh;

        // objectCenter adds the local collider center to the position; for walls running mostly
        // along y, the collider's x and z are swapped.
        if (Mathf.Abs(insPts[0].x - insPts[1].x) > Mathf.Abs(insPts[0].y - insPts[1].y))
            objectCenter = new Vector3(
                gameObject.transform.position.x + collider.center.x, collider.center.y, gameObject.transform.position.z + collider.center.z);
        else
            objectCenter = new Vector3
            (gameObject.transform.position.x + collider.center.z, collider.center.y, gameObject.transform.position.z + collider.center.x);
    }

    /// <summary>
    /// Prepares a text to be written to console which describes this node.
    /// </summary>
    override protected void showNodeInfo()
    {
        string info = string.Empty;
        
            // When there is no data for this storey, an empty string is written; index 0 (the
            // label) is skipped, and each later entry goes on its own line.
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
