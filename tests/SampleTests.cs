/*
 * Tests parseDoc on the sample resources and on small inline documents. The inline cases cover the
 * derived foundation storey, slab DelZ and labels, storey copying, ground beam alignment,
 * locale-independent numbers, and logging of a missing section. Debug.lines is static and collects
 * logged messages, so it is cleared before each check that reads it.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class SampleTests
{
    /// <summary>
    /// Parses an XML string through a fresh InsaatFactory.
    /// </summary>
    static Hashtable Parse(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return new InsaatFactory().parseDoc(doc);
    }

    /// <summary>
    /// Hashtable values come back in no fixed order. A missing key makes the cast fail.
    /// </summary>
    static T[] All<T>(Hashtable tables, string key) { return ((Hashtable)tables[key]).Values.Cast<T>().ToArray(); }

    [Fact]
    public void EachShippedFileLoadsWithMeshesAtTheirStoreysLevels()
    {
        // Holds one node per kind, taken from the first file that has one, for the level check
        // after the loop.
        Node[] firsts = new Node[5];
        foreach (string name in new[] { "Empty", "Ornek1", "Ornek2", "Ornek3", "Ornek4", "Ornek5" })
        {
            Debug.lines.Clear();
            Hashtable tables = Parse(((TextAsset)Resources.Load(name)).text);
            // A sample must parse without logging anything.
            Assert.Empty(Debug.lines);
            string[] kinds = { "Columns", "Beams", "Slabs", "Walls", "Ribs" };
            for (int k = 0; k < kinds.Length; k++)
            {
                Node[] nodes = All<Node>(tables, kinds[k]);
                Assert.All(nodes, n => Assert.True(n.mesh.vertices.Length > 0 && n.mesh.triangles.Length > 0 && n.label != null));
                // FirstOrDefault gives null for an empty table, so a later file can still fill
                // that slot.
                if (firsts[k] == null) firsts[k] = nodes.FirstOrDefault();
            }
        }
        // Columns and walls reach the storey's level, beams 1 cm and slabs and ribs 2 cm under it.
        float[] below = { 0, 0.01f, 0.02f, 0, 0.02f };
        // If no file had a node of some kind, its slot stays null and this check throws.
        for (int k = 0; k < firsts.Length; k++)
            Assert.Equal(firsts[k].storey.z - below[k], firsts[k].mesh.bounds.max.y, 3);
    }

    /// <summary>
    /// A single storey, id 1, 300 cm high at z 300. Flag -1 means it copies nothing.
    /// </summary>
    const string Head = "<Orion><Version><Type>Mobile</Type></Version><Storeys><Storey Label='1'><Id>1</Id><h>300</h><z>300</z><Flag>-1</Flag></Storey></Storeys>";
    /// <summary>
    /// A 400 cm square outline in PerPts, with three InsPts.
    /// </summary>
    const string Square = "<PerPts><Pt>0,0</Pt><Pt>400,0</Pt><Pt>400,400</Pt><Pt>0,400</Pt></PerPts><InsPts><Pt>0,0</Pt><Pt>400,0</Pt><Pt>0,400</Pt></InsPts>";

    [Fact]
    public void ParserRules()
    {
        // Three slabs: type 12 with CustomData labels, type 1 with four DelZ values, and type 1
        // with three.
        Hashtable tables = Parse(Head + "<Slabs>"
            + "<Slab><Handles><Member>1</Member></Handles><Storey>1</Storey><h>15</h><Type>12</Type><DelZ>0,0,50,50</DelZ>" + Square
            + "<CustomData><Storey A='D1' B='Döşeme'><Id>1</Id></Storey><Storey A='D9'><Id>2</Id></Storey></CustomData></Slab>"
            + "<Slab><Handles><Member>2</Member></Handles><Storey>1</Storey><h>15</h><Type>1</Type><DelZ>0,0,50,50</DelZ>" + Square + "</Slab>"
            + "<Slab><Handles><Member>3</Member></Handles><Storey>1</Storey><h>15</h><Type>1</Type><DelZ>0,0,50</DelZ>" + Square + "</Slab>"
            + "</Slabs></Orion>");

        // Storey 0, the foundation, is made from storey 1.
        Hashtable storeys = (Hashtable)tables["Storeys"];
        Storey ground = (Storey)storeys[0], first = (Storey)storeys[1];
        Assert.Equal(0f, ground.z, 4);
        // The foundation is 1.1 high, and storey 1's 3 grows by it to 4.1.
        Assert.Equal(1.1f, ground.h, 4);
        Assert.Equal(4.1f, first.h, 4);

        // The checks below assume the slabs keep the order they have in the document.
        Slab[] slabs = first.slabs.ToArray();
        // Type 12 (or 13) is flat whatever DelZ says, and CustomData gives the label for the slab's own storey.
        Assert.Null(slabs[0].delz);
        Assert.Equal("D1", slabs[0].label);
        // Another type reads DelZ: one value a point of PerPts; with another count the outline is InsPts.
        Assert.Equal(new[] { 0f, 0f, 0.5f, 0.5f }, slabs[1].delz);
        Assert.Equal(4, slabs[1].points.Count);
        // Storey level 3 plus DelZ 0.5 minus the slab's 0.02 drop gives 3.48.
        Assert.Equal(3.48f, slabs[1].mesh.bounds.max.y, 3);
        Assert.Equal(3, slabs[2].points.Count);
        // The third InsPt, 0,400, becomes (0, 4, 0) in metres.
        Assert.Equal(new Vector3(0, 4, 0), (Vector3)slabs[2].points[2]);

        // A top storey with Flag 0 has no storey above to copy.
        Assert.Empty(((Storey)((Hashtable)Parse(Head.Replace("-1", "0") + "</Orion>")["Storeys"])[1]).columns);

        // A ground beam stands on its level: with one offset, both ends sit alike whatever each section's depth.
        string sections = "<ElmSections><ESec><Handle>1</Handle><Label>A</Label><b>50,25</b><e>10,0</e></ESec>"
            + "<ESec><Handle>2</Handle><Label>B</Label><b>30,25</b><e>10,0</e></ESec></ElmSections>";
        // Sections A and B differ in depth but share the offset 10,0. The beam is on storey 0 and
        // runs 4 m along x.
        Beam beam = (Beam)((Hashtable)Parse(Head + sections + "<Beams><Beam><BeamType>1</BeamType><Storey>0</Storey><Handles><Member>1</Member></Handles>"
            + "<SectionHandle>1,2</SectionHandle><InsPts><Pt>0,0</Pt><Pt>400,0</Pt></InsPts></Beam></Beams></Orion>")["Beams"])[0];
        // The lowest vertex at each end must sit at the same height.
        Assert.Equal(beam.mesh.vertices.Where(v => v.x < 2).Min(v => v.y), beam.mesh.vertices.Where(v => v.x > 2).Min(v => v.y), 3);

        // Numbers read the same whatever the machine's locale.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes the decimal separator as a comma, so a culture-bound parse would misread
        // 300.5.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The finally block restores the culture so later tests are unaffected.
        try { Assert.Equal(3.005f, ((Storey)((Hashtable)Parse(Head.Replace("<z>300<", "<z>300.5<") + "</Orion>")["Storeys"])[1]).z, 4); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void AMissingSectionIsLogged()
    {
        Debug.lines.Clear();
        // Section 9 is not defined, so parsing throws.
        Assert.ThrowsAny<Exception>(() => Parse(Head + "<Columns><Col><Storey>1</Storey><Handles><Section>9,9</Section></Handles>"
            + "<InsPts><Pt>0,0</Pt><Pt>0,0</Pt></InsPts><BotStorey>1,0</BotStorey></Col></Columns></Orion>"));
        // The log line must match this text exactly.
        Assert.Contains("Error Column 0: There is no section called9", Debug.lines);
    }
}
