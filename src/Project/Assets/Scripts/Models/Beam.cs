/*
 * Builds a beam's box mesh and scene object from its two plan points, the storey level and the two
 * end sections, and prints its stored text when the beam is selected. prepareBeam turns the plan
 * line and the section sizes at each end into six four-corner faces. It then writes every face
 * twice, once reversed and dropped slightly, so the box shows from both sides. The mesh is in
 * world coordinates because the new GameObject keeps its default transform, so the trigger
 * BoxCollider and objectCenter come straight from the mesh bounds. Selection arrives through the
 * NodeBehaviour added here, whose NodeSelected event calls the inherited OnNodeSelectedHandler,
 * which ends in showNodeInfo.
 */
using System.Collections;
using UnityEngine;

public class Beam : Node
{
    public int id;
    /// <summary>
    /// Plan-view endpoints: x maps to world x and y maps to world z in the mesh.
    /// </summary>
    public Vector2 pt1;
    public Vector2 pt2;
    /// <summary>
    /// Height offsets added to the storey level, x for the pt1 end and y for the pt2 end.
    /// </summary>
    public Vector2 delZ;
    /// <summary>
    /// End sections. b.x is used as vertical depth and b.y as horizontal width. e.x shifts the
    /// beam's centre vertically and e.y shifts it sideways from the plan line.
    /// </summary>
    public ElementSection sectionPt1;
    public ElementSection sectionPt2;
    public int beamType;
    /// <summary>
    /// Six corner lists keyed 0 to 5, filled by prepareBeam: 0 and 1 are the end caps at pt1 and
    /// pt2, 2 is the top (+b.x/2), 3 is the bottom, and 4 and 5 are the two sides (-b.y/2 and
    /// +b.y/2).
    /// </summary>
    private Hashtable faces;

    public Beam()
    {
    }

    /// <summary>
    /// Reads storey, delZ, both sections and customData, so these must be set before the call; it
    /// creates mesh and gameObject.
    /// </summary>
    public void prepareBeam()
    {
        // customData is keyed by storey id, and the first string becomes the label; a Hashtable
        // lookup with no entry gives null and leaves label unchanged.
        string[] data = (string[])this.customData[this.storey.id];
        if (data != null)
        {
            this.label = data[0]; 
        }
        float z1;
        float z2;
        // On the ground storey (id 0) the level drops by the storey height h unless the first
        // section's e.x is non-zero, and both ground cases add the section depth b.x. For example
        // z=3, h=3, delZ.x=0, b.x=0.5 gives z1=0.5. Other storeys add neither.
        if (this.storey.id == 0)
        {
            if (sectionPt1.e.x == 0)
            {
                z1 = this.storey.z - this.storey.h + this.delZ.x + this.sectionPt1.b.x;
                z2 = this.storey.z - this.storey.h + this.delZ.y + this.sectionPt2.b.x;
            }
            else
            {
                z1 = this.storey.z + this.delZ.x + this.sectionPt1.b.x;
                z2 = this.storey.z + this.delZ.y + this.sectionPt2.b.x;
            }
        }
        else
        {
            z1 = this.storey.z + this.delZ.x;
            z2 = this.storey.z + this.delZ.y;
        }
        faces = new Hashtable(6);
        faces.Add(0, new ArrayList(4));
        faces.Add(1, new ArrayList(4));
        faces.Add(2, new ArrayList(4));
        faces.Add(3, new ArrayList(4));
        faces.Add(4, new ArrayList(4));
        faces.Add(5, new ArrayList(4));
        // The larger plan extent picks the axis. With pt1=(0,0) and pt2=(0,5), 0 < 5, so the beam
        // runs along world z; equal extents take the x branch.
        if (Mathf.Abs(pt1.x - pt2.x) < Mathf.Abs(pt1.y - pt2.y))
        {
            // p1 and p2 are the section centres at each end. They are shifted sideways by e.y -
            // b.y/2, sit e.x - b.x/2 from the level (z1=3, e.x=0, b.x=0.5 gives 2.75), and are
            // pulled 0.01 inward along the beam.
            Vector3 p1 = new Vector3(pt1.x + sectionPt1.e.y - sectionPt1.b.y / 2, z1 + sectionPt1.e.x - sectionPt1.b.x / 2, pt1.y + 0.01f);
            Vector3 p2 = new Vector3(pt2.x + sectionPt2.e.y - sectionPt2.b.y / 2, z2 + sectionPt2.e.x - sectionPt2.b.x / 2, pt2.y - 0.01f);
            // When the beam runs toward decreasing y, the sideways offset and the inward nudge
            // change sign, which keeps the offset on the same side relative to the direction from
            // pt1 to pt2.
            if (pt1.y > pt2.y)
            {
                p1 = new Vector3(pt1.x - sectionPt1.e.y + sectionPt1.b.y / 2, z1 + sectionPt1.e.x - sectionPt1.b.x / 2, pt1.y - 0.01f);
                p2 = new Vector3(pt2.x - sectionPt2.e.y + sectionPt2.b.y / 2, z2 + sectionPt2.e.x - sectionPt2.b.x / 2, pt2.y + 0.01f);
            }
            // Each section size is shrunk by 0.02, 0.01 per side, so the box sits just inside its
            // nominal section; x spans vertically and y spans horizontally.
            Vector2 b1 = new Vector2(sectionPt1.b.x - 0.02f, sectionPt1.b.y - 0.02f);
            Vector2 b2 = new Vector2(sectionPt2.b.x - 0.02f, sectionPt2.b.y - 0.02f);
            ((ArrayList)faces[0]).Insert(0, new Vector3(p1.x - b1.y / 2, p1.y - b1.x / 2, p1.z));
            ((ArrayList)faces[0]).Insert(1, new Vector3(p1.x - b1.y / 2, p1.y + b1.x / 2, p1.z));
            ((ArrayList)faces[0]).Insert(2, new Vector3(p1.x + b1.y / 2, p1.y + b1.x / 2, p1.z));
            ((ArrayList)faces[0]).Insert(3, new Vector3(p1.x + b1.y / 2, p1.y - b1.x / 2, p1.z));
            ((ArrayList)faces[1]).Insert(0, new Vector3(p2.x + b2.y / 2, p2.y - b2.x / 2, p2.z));
            ((ArrayList)faces[1]).Insert(1, new Vector3(p2.x + b2.y / 2, p2.y + b2.x / 2, p2.z));
            ((ArrayList)faces[1]).Insert(2, new Vector3(p2.x - b2.y / 2, p2.y + b2.x / 2, p2.z));
            ((ArrayList)faces[1]).Insert(3, new Vector3(p2.x - b2.y / 2, p2.y - b2.x / 2, p2.z));
            ((ArrayList)faces[2]).Insert(0, new Vector3(p1.x - b1.y / 2, p1.y + b1.x / 2, p1.z));
            ((ArrayList)faces[2]).Insert(1, new Vector3(p2.x - b2.y / 2, p2.y + b2.x / 2, p2.z));
            ((ArrayList)faces[2]).Insert(2, new Vector3(p2.x + b2.y / 2, p2.y + b2.x / 2, p2.z));
            ((ArrayList)faces[2]).Insert(3, new Vector3(p1.x + b1.y / 2, p1.y + b1.x / 2, p1.z));
            ((ArrayList)faces[3]).Insert(0, new Vector3(p1.x + b1.y / 2, p1.y - b1.x / 2, p1.z));
            ((ArrayList)faces[3]).Insert(1, new Vector3(p2.x + b2.y / 2, p2.y - b2.x / 2, p2.z));
            ((ArrayList)faces[3]).Insert(2, new Vector3(p2.x - b2.y / 2, p2.y - b2.x / 2, p2.z));
            ((ArrayList)faces[3]).Insert(3, new Vector3(p1.x - b1.y / 2, p1.y - b1.x / 2, p1.z));
            ((ArrayList)faces[4]).Insert(0, new Vector3(p2.x - b2.y / 2, p2.y - b2.x / 2, p2.z));
            ((ArrayList)faces[4]).Insert(1, new Vector3(p1.x - b1.y / 2, p1.y - b1.x / 2, p1.z));
            ((ArrayList)faces[4]).Insert(2, new Vector3(p1.x - b1.y / 2, p1.y + b1.x / 2, p1.z));
            ((ArrayList)faces[4]).Insert(3, new Vector3(p2.x - b2.y / 2, p2.y + b2.x / 2, p2.z));
            ((ArrayList)faces[5]).Insert(0, new Vector3(p2.x + b2.y / 2, p2.y + b2.x / 2, p2.z));
            ((ArrayList)faces[5]).Insert(1, new Vector3(p1.x + b1.y / 2, p1.y + b1.x / 2, p1.z));
            ((ArrayList)faces[5]).Insert(2, new Vector3(p1.x + b1.y / 2, p1.y - b1.x / 2, p1.z));
            ((ArrayList)faces[5]).Insert(3, new Vector3(p2.x + b2.y / 2, p2.y - b2.x / 2, p2.z));
        }
        else
        {
            // Along world x the sideways offset goes on world z as -e.y + b.y/2, and the 0.01
            // inward nudge is on x.
            Vector3 p1 = new Vector3(pt1.x + 0.01f, z1 + sectionPt1.e.x - sectionPt1.b.x / 2, pt1.y - sectionPt1.e.y + sectionPt1.b.y / 2);
            Vector3 p2 = new Vector3(pt2.x - 0.01f, z2 + sectionPt2.e.x - sectionPt2.b.x / 2, pt2.y - sectionPt2.e.y + sectionPt2.b.y / 2);
            // For pt1 to the right of pt2, the offset and nudge flip as in the other branch.
            if (pt1.x > pt2.x)
            {
                p1 = new Vector3(pt1.x - 0.01f, z1 + sectionPt1.e.x - sectionPt1.b.x / 2, pt1.y + sectionPt1.e.y -  sectionPt1.b.y / 2);
                p2 = new Vector3(pt2.x + 0.01f, z2 + sectionPt2.e.x - sectionPt2.b.x / 2, pt2.y + sectionPt2.e.y -sectionPt2.b.y / 2);
            }
            Vector2 b1 =  new Vector2(sectionPt1.b.x - 0.02f, sectionPt1.b.y - 0.02f);
            Vector2 b2 = new Vector2(sectionPt2.b.x - 0.02f, sectionPt2.b.y - 0.02f);
            ((ArrayList)faces[0]).Insert(0, new Vector3(p1.x, p1.y - b1.x / 2, p1.z - b1.y / 2));
            ((ArrayList)faces[0]).Insert(1, new Vector3(p1.x, p1.y + b1.x / 2, p1.z - b1.y / 2));
            ((ArrayList)faces[0]).Insert(2, new Vector3(p1.x, p1.y + b1.x / 2, p1.z + b1.y / 2));
            ((ArrayList)faces[0]).Insert(3, new Vector3(p1.x, p1.y - b1.x / 2, p1.z + b1.y / 2));
            ((ArrayList)faces[1]).Insert(0, new Vector3(p2.x, p2.y - b2.x / 2, p2.z + b2.y / 2));
            ((ArrayList)faces[1]).Insert(1, new Vector3(p2.x, p2.y + b2.x / 2, p2.z + b2.y / 2));
            ((ArrayList)faces[1]).Insert(2, new Vector3(p2.x, p2.y + b2.x / 2, p2.z - b2.y / 2));
            ((ArrayList)faces[1]).Insert(3, new Vector3(p2.x, p2.y - b2.x / 2, p2.z - b2.y / 2));
            ((ArrayList)faces[2]).Insert(0, new Vector3(p1.x, p1.y + b1.x / 2, p1.z - b1.y / 2));
            ((ArrayList)faces[2]).Insert(1, new Vector3(p1.x, p1.y + b1.x / 2, p1.z + b1.y / 2));
            ((ArrayList)faces[2]).Insert(2, new Vector3(p2.x, p2.y + b2.x / 2, p2.z + b2.y / 2));
            ((ArrayList)faces[2]).Insert(3, new Vector3(p2.x, p2.y + b2.x / 2, p2.z - b2.y / 2));   
            ((ArrayList)faces[3]).Insert(0, new Vector3(p2.x, p2.y - b2.x/2, p2.z - b2.y/2));
            ((ArrayList)faces[3]).Insert(1, new Vector3(p2.x, p2.y - b2.x / 2, p2.z + b2.y / 2));
            ((ArrayList)faces[3]).Insert(2, new Vector3(p1.x, p1.y - b1.x/2, p1.z + b1.y/2));
            ((ArrayList)faces[3]).Insert(3, new Vector3(p1.x, p1.y - b1.x / 2, p1.z - b1.y / 2));
            ((ArrayList)faces[4]).Insert(0, new Vector3(p2.x, p2.y - b2.x/2, p2.z - b2.y/2));
            ((ArrayList)faces[4]).Insert(1, new Vector3(p1.x, p1.y - b1.x/2, p1.z - b1.y/2));
            ((ArrayList)faces[4]).Insert(2, new Vector3(p1.x, p1.y + b1.x/2, p1.z - b1.y/2));
            ((ArrayList)faces[4]).Insert(3, new Vector3(p2.x, p2.y +b2.x/2, p2.z - b2.y/2));
            ((ArrayList)faces[5]).Insert(0, new Vector3(p2.x, p2.y + b2.x/2, p2.z + b2.y/2));
            ((ArrayList)faces[5]).Insert(1, new Vector3(p1.x, p1.y + b1.x/2, p1.z + b1.y/2));
            ((ArrayList)faces[5]).Insert(2, new Vector3(p1.x, p1.y - b1.x/2, p1.z + b1.y/2));
            ((ArrayList)faces[5]).Insert(3, new Vector3(p2.x, p2.y - b2.x/2 ,p2.z + b2.y/2));

        }

        // Six faces of four corners give count = 24, so the arrays below hold 48 vertices and 72
        // triangle indices.
        int count = 0;
        foreach (ArrayList array in faces.Values)
        {
            count += array.Count;
        }              
        Vector3[] vertices = new Vector3[count * 2];
        Vector2[] uvs = new Vector2[count * 2];
        // Each face writes exactly four vertices at a time, so repeating these four corner UVs
        // every four entries maps every quad the same way.
        uvs[0] = new Vector2(0, 1);
        uvs[1] = new Vector2(0, 0);
        uvs[2] = new Vector2(1, 0);
        uvs[3] = new Vector2(1, 1);
        for (int i = 4; i < count * 2; i++)
        {
            uvs[i] = uvs[i % 4];
        }
        // 24 * 3 = 72 = 6 faces * 2 copies * 6 indices per quad.
        int[] tri = new int[count * 3];
        int k = 0;
        int k1 = 0;
        // Hashtable enumeration order is not fixed, but each face's eight vertices and twelve
        // indices are written together, so face order does not change the result.
        foreach (ArrayList array in faces.Values)
        {
            // The first copy is in reverse corner order and lowered by 0.01, so its triangles wind
            // opposite to the second copy.
            for (int i = array.Count - 1; i >= 0; i--)
            {
                Vector3 temp = (Vector3)array[i];
                vertices[k] = new Vector3(temp.x, temp.y - 0.01f, temp.z);
                k++;
            }
            // Two triangles cover the last four vertices written, (k-4,k-1,k-2) and (k-2,k-3,k-4);
            // this relies on each face having exactly four corners.
            tri[k1] = k - 4;
            tri[k1 + 1] = k - 1;
            tri[k1 + 2] = k - 2;
            tri[k1 + 3] = k - 2;
            tri[k1 + 4] = k - 3;
            tri[k1 + 5] = k - 4;
            k1 += 6;
            // The second copy uses the original order at the unshifted position.
            for (int i = 0; i < array.Count; i++)
            {
                vertices[k] = (Vector3)array[i];
                k++;
            }
            tri[k1] = k - 4;
            tri[k1 + 1] = k - 1;
            tri[k1 + 2] = k - 2;
            tri[k1 + 3] = k - 2;
            tri[k1 + 4] = k - 3;
            tri[k1 + 5] = k - 4;
            k1 += 6;
        }
        // No vertex is shared between quads, so recalculated normals are flat per quad.
        this.mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = tri;
        mesh.uv = uvs;
        mesh.uv1 = uvs;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        //creating object
        this.gameObject = new GameObject("Beam " + this.id);
        MeshFilter mf = (MeshFilter)this.gameObject.AddComponent("MeshFilter");
        BoxCollider col = (BoxCollider)this.gameObject.AddComponent("BoxCollider");
        NodeBehaviour nodeBehaviour = (NodeBehaviour)this.gameObject.AddComponent("NodeBehaviour");
        // The trigger collider matches the mesh bounds so the raycasts in NodeBehaviour can hit
        // this beam.
        col.center = this.mesh.bounds.center;
        col.size = this.mesh.bounds.size;
        col.isTrigger = true;
        nodeBehaviour.NodeSelected += new NodeBehaviour.OnNodeSelectedHandler(this.OnNodeSelectedHandler);
        mf.mesh = this.mesh;
        // Vertices are already in world space, so the bounds centre is the world point goToNode
        // offsets from.
        this.objectCenter = this.mesh.bounds.center;
    }

    /// <summary>
    /// Prints the customData strings after index 0 (the label), one per line, and writes an empty
    /// string when this storey has no entry.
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
