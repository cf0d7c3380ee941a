/*
 * Checks that Triangulator covers a concave clockwise outline with correctly wound triangles, and
 * that InsaatFactory.parseDoc copies a storey's columns to a storey whose Flag names it. Each test
 * parses a document written inline.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ModelTests
{
    [Fact]
    public void TriangulatorFillsAConcaveOutlineExactly()
    {
        // An L shape of area 3, wound clockwise.
        Vector3[] l = { new Vector3(0, 0), new Vector3(0, 2), new Vector3(1, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(2, 0) };
        int[] tris = new Triangulator(l).Triangulate();

        // Six corners give four triangles, so 12 indices.
        Assert.Equal(12, tris.Length);
        float total = 0;
        for (int i = 0; i < tris.Length; i += 3)
        {
            Vector3 a = l[tris[i]], b = l[tris[i + 1]], c = l[tris[i + 2]];
            // Half the cross product gives the signed area. It is positive only when a triangle
            // runs counter-clockwise, opposite to the outline.
            float area = ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
            Assert.True(area > 0);
            total += area;
        }
        // Every triangle is positive, so a total of 3, to four decimals, shows the triangles tile
        // the L.
        Assert.Equal(3f, total, 4);
    }

    [Fact]
    public void StoreyCopiedByFlagGetsTheBaseStoreysElementsOnTheRightBottomStoreys()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(@"<Orion><Version><Type>Mobile</Type></Version>
<Storeys><Storey Label='1'><Id>1</Id><h>300</h><z>300</z><Flag>-1</Flag></Storey>
<Storey Label='2'><Id>2</Id><h>300</h><z>600</z><Flag>1</Flag></Storey></Storeys>
<ElmSections><ESec><Handle>7</Handle><Label>S</Label><b>40,40</b><NGons><NGon><vtx>-20,-20,0</vtx><vtx>20,-20,0</vtx><vtx>20,20,0</vtx><vtx>-20,20,0</vtx></NGon></NGons></ESec></ElmSections>
<Columns><Col><Storey>1</Storey><Handles><Section>7,7</Section></Handles><InsPts><Pt>0,0</Pt><Pt>0,0</Pt></InsPts><BotStorey>1,0</BotStorey>
<CustomData><Storey S1='S1' Kind='Kolon'><Id>1</Id></Storey><Storey S2='S2'><Id>2</Id></Storey></CustomData></Col></Columns></Orion>");

        // parseDoc returns one Hashtable per kind, keyed by name. The storeys are keyed by id.
        System.Collections.Hashtable tables = new InsaatFactory().parseDoc(doc);
        Storey second = (Storey)((System.Collections.Hashtable)tables["Storeys"])[2];

        // The one column given plus the copy made for storey 2, whose Flag 1 names storey 1.
        Assert.Equal(2, ((System.Collections.Hashtable)tables["Columns"]).Count);
        Column copy = second.columns.Single();
        // The copy takes its label from the CustomData entry whose Id is 2.
        Assert.Equal("S2", copy.label);
        // BotStorey "1,0" gives the original bottom storey 0 and the copy bottom storey 1.
        Assert.Equal(1, copy.bottomStorey.id);
        Assert.Equal(0, ((Storey)((System.Collections.Hashtable)tables["Storeys"])[1]).columns.Single().bottomStorey.id);
        // Levels are in centimetres and meshes in metres: the copy runs from z 300 to 600, so 3.
        Assert.Equal(3f, copy.mesh.bounds.size.y, 3);
    }
}
