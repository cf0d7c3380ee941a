/*
 * Builds an in-memory building model from an XML document rooted at Orion: storeys, grids, element
 * sections, beams, columns, slabs, ribs, walls and slab holes, each gathered into a Hashtable
 * keyed by integer id and stored under a group name in one result table. parseDoc runs the parsers
 * in a fixed order, because later parsers read earlier groups from the shared entityObjects table.
 * Each element is linked to its storey's list and then set up through its own prepare method.
 * Last, copyStoreys copies elements between storeys and appends the copies to the same group
 * tables.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Globalization;

/// <summary>
/// Stateful parser: entityObjects is replaced on every parseDoc call, so the table returned by a
/// previous call is not changed by a later one.
/// </summary>
public class InsaatFactory {

	/// <summary>
	/// Group name (for example "Storeys" or "Walls") mapped to a Hashtable of that group keyed by
	/// integer id. The private parse and copy methods read earlier groups from here, so they only
	/// work inside parseDoc and after the groups they read have been added.
	/// </summary>
	Hashtable entityObjects;
	public Material mat;
	public TextMesh BaseText;

	public Hashtable parseDoc (XmlDocument doc){
		entityObjects = new Hashtable();

		// Holes are parsed first because parseSlabs and parseRibs attach them by matching each
		// hole's slab handle against the element's member handle.
		entityObjects.Add("SlabHoles",prepareSlabHoles(doc));

		entityObjects.Add("Storeys",parseStoreys(doc)); // parse  and add to Entity stack
		entityObjects.Add("Grids",parseGrids(doc)); // parse  and add to Entity stack
		entityObjects.Add("ElementSections",parseElementSections(doc)); // parse  and add to Entity stack
			
		// Beams, columns and walls look up sections by handle, and every element parser looks up
		// storeys, so ElementSections and Storeys must already be in the table here.
		entityObjects.Add("Beams",parseBeams(doc)); // parse  and add to Entity stack
		entityObjects.Add("Columns",parseColumns(doc)); // parse  and add to Entity stack
		entityObjects.Add("Slabs",parseSlabs(doc)); // parse  and add to Entity stack
		entityObjects.Add("Ribs",parseRibs(doc)); // parse  and add to Entity stack
		entityObjects.Add("Walls",parseWalls(doc)); // parse  and add to Entity stack

		// Copying runs after every group is filled, because it continues each group's ids from
		// that group's current count and copies elements already attached to storeys.
		copyStoreys();

		return entityObjects;
	}

	/// <summary>
	/// Walks storeys from the highest index down to 1 and fills each storey with copies of another
	/// storey's elements. Example with storeys 1–3 all flagged 0: storey 3 looks for 4 and finds
	/// none, storey 2 receives copies of 3, then storey 1 receives copies of 2, including what 2
	/// just got.
	/// </summary>
	void copyStoreys(){
		//storeylari Copylama
		Hashtable storeys = (Hashtable)entityObjects["Storeys"];
		// Storeys are read by index from Count-1 down to 1, so this expects storey ids to run
		// contiguously from 0. Storey 0 is never a copy target.
		for(int i = storeys.Values.Count - 1; i > 0 ; i--){
			Storey currStorey = ((Storey)storeys[i]);

			int copyStoreyId;
			// A flag of 0 means "copy from the storey just above". Any other flag is taken as the
			// id of the source storey. A negative flag fails the check below and copies nothing.
			if(currStorey.flag == 0){
				copyStoreyId = i+1;
			}else{
				copyStoreyId = currStorey.flag;
			}

			if(copyStoreyId>=0 && storeys[copyStoreyId]!=null){
				Storey baseStorey = (Storey)storeys[copyStoreyId];
				copyStorey(baseStorey,ref currStorey);
			}
		}
	}

	/// <summary>
	/// For each element kind, creates one new element per element on baseStorey, points it at copy,
	/// copies the parsed fields, prepares it, and adds it to copy's list and to the group table.
	/// New ids start at the group's current count. For example, with 12 walls parsed, the first
	/// copied wall gets id 12.
	/// </summary>
	void copyStorey(Storey baseStorey, ref Storey copy){

		//Walls
		int wallId = ((Hashtable)entityObjects["Walls"]).Values.Count;
		foreach (Wall wall in baseStorey.walls) {
			Wall addWall = new Wall();
			addWall.id = wallId;
			addWall.storey = copy;
			addWall.wallAngle = wall.wallAngle;
			addWall.delZ = wall.delZ;
			addWall.sectionUp = wall.sectionUp;
			addWall.sectionDown = wall.sectionDown;
			addWall.insPts = wall.insPts;
			// Keeps the wall's storey span relative to the new storey, clamped at 0. A wall on
			// storey 5 with bottom storey 3 (span 2) copied to storey 4 gets bottom storey 2;
			// copied to storey 1 it gets max(-1,0) = 0.
			addWall.bottomStorey = (Storey)((Hashtable)entityObjects["Storeys"])[Mathf.Max((copy.id-(wall.storey.id-wall.bottomStorey.id)),0)];
			addWall.customData = wall.customData;
			addWall.prepareWall();
			copy.walls.Add(addWall);
			((Hashtable)entityObjects["Walls"]).Add(wallId,addWall);
			wallId++;
		}

		//Columns
		int colId = ((Hashtable)entityObjects["Columns"]).Values.Count;
		foreach (Column column in baseStorey.columns) {
			Column addColumn = new Column();
			addColumn.id = colId;
			addColumn.storey = copy;
			addColumn.label = column.label;
			addColumn.colAngle = column.colAngle;
			addColumn.colDeltaZtop = column.colDeltaZtop;
			addColumn.colDeltaZbot = column.colDeltaZbot;
			addColumn.sectionUp = column.sectionUp;
			addColumn.sectionDown = column.sectionDown;
			// Same span rule as walls: the copy's bottom storey is copy.id minus the original
			// column's storey span, never below storey 0.
			addColumn.bottomStorey = (Storey)((Hashtable)entityObjects["Storeys"])[Mathf.Max((copy.id-(column.storey.id-column.bottomStorey.id)),0)];
			addColumn.bottom = column.bottom;
			addColumn.up = column.up;
			addColumn.customData = column.customData;
			addColumn.prepareColumn();
			copy.columns.Add(addColumn);
			((Hashtable)entityObjects["Columns"]).Add(colId,addColumn);
			colId++;
		}

		//Beams
		int beamId = ((Hashtable)entityObjects["Beams"]).Values.Count;
		foreach (Beam beam in baseStorey.beams) {
			Beam addBeam = new Beam();
			addBeam.storey = copy;
			addBeam.beamType = beam.beamType;
			addBeam.member = beam.member;
			addBeam.id = beamId;
			addBeam.label = beam.label;
			addBeam.sectionPt1 = beam.sectionPt1;
			addBeam.sectionPt2 = beam.sectionPt2;
			addBeam.delZ = beam.delZ;
			addBeam.pt1 = beam.pt1;
			addBeam.pt2 = beam.pt2;
			addBeam.customData = beam.customData;
			addBeam.prepareBeam();
			copy.beams.Add(addBeam);
			((Hashtable)entityObjects["Beams"]).Add(beamId,addBeam);
			beamId++;
		}

		//Slabs
		int slabId = ((Hashtable)entityObjects["Slabs"]).Values.Count;
		foreach (Slab slab in baseStorey.slabs) {
			Slab addSlab = new Slab();
			addSlab.id = slabId;
			addSlab.storey = copy;
			addSlab.label = slab.label;
			addSlab.h = slab.h;
			addSlab.points = slab.points;
			addSlab.delz = slab.delz;
			addSlab.slabZ = slab.slabZ;
			addSlab.slabHoles = slab.slabHoles;
			addSlab.customData = slab.customData;
			addSlab.prepareSlab();
			copy.slabs.Add(addSlab);
			((Hashtable)entityObjects["Slabs"]).Add(slabId,addSlab);
			slabId++;
		}

		//Ribs
		int ribId = ((Hashtable)entityObjects["Ribs"]).Values.Count;
		foreach (Rib rib in baseStorey.ribs) {
			Rib addRib = new Rib();
			addRib.id = ribId;
			addRib.storey = copy;
			addRib.label = rib.label;
			addRib.h = rib.h;
			addRib.points = rib.points;
			addRib.slabHoles = rib.slabHoles;
			addRib.delz = rib.delz;
			addRib.slabZ = rib.slabZ;
			addRib.customData = rib.customData;
			addRib.prepareSlab();
			copy.ribs.Add(addRib);
			((Hashtable)entityObjects["Ribs"]).Add(ribId,addRib);
			ribId++;
		}
	}

	/// <summary>
	/// Reads every Orion/SlabHoles/Hole into a table keyed 0, 1, 2… in document order. Each hole
	/// keeps the slab handle it belongs to and its outline points.
	/// </summary>
	Hashtable prepareSlabHoles(XmlDocument doc){
		Hashtable holes = new Hashtable();
		int holeId = 0;
		foreach (XmlNode node in doc.SelectNodes("Orion/SlabHoles/Hole")) {
			SlabHole hole = new SlabHole();
			hole.slabHandle = int.Parse(node.SelectSingleNode("SlabHandle").InnerText);
			foreach (XmlNode node2 in node.SelectNodes("Outline/Pt")) {
				Vector2 data = extractVector2Data(node2.InnerText);
				// Outline values are divided by 100 in extractVector2Data, and z is left at 0.
				hole.Outline.Add(new Vector3(data.x,data.y));	
			}
			holes.Add(holeId,hole);
			holeId++;
		}
		return holes;
	}

	/// <summary>
	/// Reads each Orion/Walls/Wall, links it to its storey, resolves its two sections, reads
	/// optional DelZ, BotStorey and CustomData, then stores the wall under ids 0, 1, 2… and
	/// prepares it.
	/// </summary>
	Hashtable parseWalls(XmlDocument doc) {
		Hashtable walls = new Hashtable();
		int wId = 0;
		// Each Wall
		foreach (XmlNode node in doc.SelectNodes("Orion/Walls/Wall")) {
			Wall wall = new Wall();
			wall.id = wId;
			wall.storey = (Storey)((Hashtable)entityObjects["Storeys"])[int.Parse(node.SelectSingleNode("Storey").InnerText)];
			wall.storey.walls.Add(wall);

			wall.wallAngle = float.Parse(node.SelectSingleNode("Angle").InnerText, CultureInfo.InvariantCulture);

			// Handles/Section holds "up,down" section handles. A missing up handle is logged with
			// Debug.Log and a missing down handle with Debug.LogError. In both cases the wall is
			// still kept, with that section unset.
			Vector2 sections = extractSectionsData(node.SelectSingleNode("Handles/Section").InnerText);
			if(((Hashtable)entityObjects["ElementSections"]).ContainsKey((int)sections.x))
				wall.sectionUp = (ElementSection)((Hashtable)entityObjects["ElementSections"])[(int)sections.x];
			else 
				Debug.Log("Error Wall "+wall.id+ ": There is no section called"+sections.x);
			if(((Hashtable)entityObjects["ElementSections"]).ContainsKey((int)sections.y))
				wall.sectionDown = (ElementSection)((Hashtable)entityObjects["ElementSections"])[(int)sections.y];
			else 
				Debug.LogError("Error Wall "+wall.id+ ": There is no section called"+sections.y);

			// DelZ holds a Top and a Bot pair, each scaled by 1/100 like other coordinates.
			if(node.SelectSingleNode("DelZ")!=null){
				wall.delZ.top = extractVector2Data(node.SelectSingleNode("DelZ/Top").InnerText);
				wall.delZ.bottom = extractVector2Data(node.SelectSingleNode("DelZ/Bot").InnerText);
			}

			if(node.SelectSingleNode("BotStorey")!=null){
				// Multiplying by 100 undoes the scaling in extractVector2Data, giving back the raw
				// storey counts. For "2,1" on storey 5, the larger count is 2, so the bottom
				// storey is 3; the result is clamped at 0.
				Vector2 bottomData = extractVector2Data(node.SelectSingleNode("BotStorey").InnerText)*100;
				int  bottomStoreyID = (int)Mathf.Max(wall.storey.id - Mathf.Max(bottomData.x,bottomData.y),0);
				wall.bottomStorey = (Storey)((Hashtable)entityObjects["Storeys"])[bottomStoreyID];
			}

			foreach (XmlNode node2 in node.SelectNodes("InsPts/Pt")) {
				Vector2 p = extractVector2Data(node2.InnerText);
				wall.insPts.Add(p);
			}

			// Each CustomData/Storey child is keyed by the integer in its Id element. Its value is
			// the text of all of its attributes, in attribute order.
			if(node.SelectSingleNode("CustomData")!=null){
				foreach (XmlNode node3 in node.SelectNodes("CustomData/Storey")) {
					int handle = int.Parse(node3.SelectSingleNode("Id").InnerText);
					string[] vals = new string[node3.Attributes.Count];
					for (int i = 0; i < node3.Attributes.Count; i++) {
						XmlNode attrNode = node3.Attributes.Item(i);
						vals[i] = attrNode.InnerText;
					}
					wall.customData.Add(handle,vals);
				}
			}

			walls.Add(wall.id,wall);

			wId++;
			// Called last, once the id, storey, sections, points and custom data are all set.
			wall.prepareWall();
		}

		return walls;
	}

	/// <summary>
	/// Same steps as parseSlabs, but reads Orion/Ribs/Rib, fills each storey's ribs list and
	/// numbers ribs separately, starting at 0.
	/// </summary>
	Hashtable parseRibs(XmlDocument doc){
		Hashtable ribs = new Hashtable();
		Hashtable storeyTable = (Hashtable)entityObjects["Storeys"];

		int slabId = 0;	// ID for the newly created rib
		// Each Rib
		foreach (XmlNode node in doc.SelectNodes("Orion/Ribs/Rib")) {
			Rib rib = new Rib();
			rib.id = slabId;
			rib.member = node.SelectSingleNode("Handles/Member").InnerText;
			int storeyId = int.Parse(node.SelectSingleNode("Storey").InnerText);
			// An unknown storey id is only logged. The rib is still parsed, stored and prepared
			// without a storey.
			if(storeyTable.ContainsKey(storeyId)){
				rib.storey = (Storey)storeyTable[storeyId];
				rib.storey.ribs.Add(rib);
			}else{
				Debug.Log("Error no storey called: "+ storeyId);
			}

			// Thickness is divided by 100, matching the scaling of the other lengths.
			rib.h = float.Parse(node.SelectSingleNode("h").InnerText, CultureInfo.InvariantCulture)/100;

			if(node.SelectSingleNode("zSlab")!=null){
				rib.slabZ = extractVector2Data(node.SelectSingleNode("zSlab").InnerText);
			}

			Vector2 ptData;
			// Types 12 and 13 carry no DelZ, so delz is not read for them.
			int delzType = int.Parse(node.SelectSingleNode("Type").InnerText);
			if(!((delzType == 12) || (delzType == 13))){
				rib.delz = extractSlabDelZData(node.SelectSingleNode("DelZ").InnerText);	
			}
			// Chooses the outline. With DelZ values present, PerPts is used only when its count
			// equals the number of DelZ values; for example, 4 values with 4 PerPts uses PerPts,
			// and 4 values with 5 PerPts uses InsPts. When delz is null, PerPts is used.
			if(rib.delz!=null){
				if(rib.delz.Length != (node.SelectNodes("PerPts/Pt").Count)){
					foreach (XmlNode node2 in node.SelectNodes("InsPts/Pt")) {
						ptData = extractVector2Data(node2.InnerText);
						rib.points.Add(new Vector3(ptData.x,ptData.y));
					}
				}else{
					foreach (XmlNode node2 in node.SelectNodes("PerPts/Pt")) {
						ptData = extractVector2Data(node2.InnerText);
						rib.points.Add(new Vector3(ptData.x,ptData.y));
					}
				} 
			}else{
				foreach (XmlNode node2 in node.SelectNodes("PerPts/Pt")) {
					ptData = extractVector2Data(node2.InnerText);
					rib.points.Add(new Vector3(ptData.x,ptData.y));
				}
			}

			// Attaches every parsed hole whose slab handle equals this rib's Member text read as
			// an integer. Member is parsed once per hole.
			if(((Hashtable)entityObjects["SlabHoles"]).Values.Count > 0){
				foreach (SlabHole hole in ((Hashtable)entityObjects["SlabHoles"]).Values) {
					if(hole.slabHandle == int.Parse(rib.member))
						rib.slabHoles.Add(hole);
				}
			}
				

			if(node.SelectSingleNode("CustomData")!=null){
				foreach (XmlNode node3 in node.SelectNodes("CustomData/Storey")) {
					int handle = int.Parse(node3.SelectSingleNode("Id").InnerText);
					string[] vals = new string[node3.Attributes.Count];
					for (int i = 0; i < node3.Attributes.Count; i++) {
						XmlNode attrNode = node3.Attributes.Item(i);
						vals[i] = attrNode.InnerText;
					}
					rib.customData.Add(handle,vals);
				}
			}

			ribs.Add(slabId,rib);
			rib.prepareSlab();
			slabId++;
		}
		return ribs;
	}

	/// <summary>
	/// Reads each Orion/Slabs/Slab with the same storey, thickness, DelZ, outline, hole and
	/// custom-data rules as parseRibs, and fills each storey's slabs list.
	/// </summary>
	Hashtable parseSlabs(XmlDocument doc){
		Hashtable slabs = new Hashtable();
		Hashtable storeyTable = (Hashtable)entityObjects["Storeys"];

		int slabId = 0;	// ID for the newly created slab
		// Each Slab
		foreach (XmlNode node in doc.SelectNodes("Orion/Slabs/Slab")) {
			Slab slab = new Slab();
			slab.id = slabId;
			slab.member = node.SelectSingleNode("Handles/Member").InnerText;
			int storeyId = int.Parse(node.SelectSingleNode("Storey").InnerText);
			if(storeyTable.ContainsKey(storeyId)){
				slab.storey = (Storey)storeyTable[storeyId];
				slab.storey.slabs.Add(slab);
			}else{
				Debug.Log("Error no storey called: "+ storeyId);
			}

			slab.h = float.Parse(node.SelectSingleNode("h").InnerText, CultureInfo.InvariantCulture)/100;
			if(node.SelectSingleNode("zSlab")!=null){
				slab.slabZ = extractVector2Data(node.SelectSingleNode("zSlab").InnerText);
			}

			Vector2 ptData;
			int delzType = int.Parse(node.SelectSingleNode("Type").InnerText);
			if(!((delzType == 12) || (delzType == 13))){
				slab.delz = extractSlabDelZData(node.SelectSingleNode("DelZ").InnerText);	
			}
			if(slab.delz!=null){
				if(slab.delz.Length != (node.SelectNodes("PerPts/Pt").Count)){
					foreach (XmlNode node2 in node.SelectNodes("InsPts/Pt")) {
						ptData = extractVector2Data(node2.InnerText);
						slab.points.Add(new Vector3(ptData.x,ptData.y));
					}
				}else{
					foreach (XmlNode node2 in node.SelectNodes("PerPts/Pt")) {
						ptData = extractVector2Data(node2.InnerText);
						slab.points.Add(new Vector3(ptData.x,ptData.y));
					}
				} 
			}else{
				foreach (XmlNode node2 in node.SelectNodes("PerPts/Pt")) {
					ptData = extractVector2Data(node2.InnerText);
					slab.points.Add(new Vector3(ptData.x,ptData.y));
				}
			}

			if(((Hashtable)entityObjects["SlabHoles"]).Values.Count > 0){
				foreach (SlabHole hole in ((Hashtable)entityObjects["SlabHoles"]).Values) {
					if(hole.slabHandle == int.Parse(slab.member))
						slab.slabHoles.Add(hole);
				}
			}

			if(node.SelectSingleNode("CustomData")!=null){
				foreach (XmlNode node3 in node.SelectNodes("CustomData/Storey")) {
					int handle = int.Parse(node3.SelectSingleNode("Id").InnerText);
					string[] vals = new string[node3.Attributes.Count];
					for (int i = 0; i < node3.Attributes.Count; i++) {
						XmlNode attrNode = node3.Attributes.Item(i);
						vals[i] = attrNode.InnerText;
					}
					slab.customData.Add(handle,vals);
				}
			}

			slabs.Add(slabId,slab);
			slab.prepareSlab();
			slabId++;
		}
		return slabs;
	}

	// Returns a Hashtable with ElementSection reference keys 
	Hashtable parseElementSections(XmlDocument doc){
		// Builds the section table keyed by each section's Handle. Beams, columns and walls
		// resolve their section handles against it.
		Hashtable elmSecs = new Hashtable();
		// Each Section
		foreach (XmlNode node in doc.SelectNodes("Orion/ElmSections/ESec")) {
			ElementSection elmSec = new ElementSection();

			// Each section is parsed inside its own try. On any exception the message and the
			// label read so far are logged, and the section is dropped, because adding it to the
			// table is the last step. A duplicate Handle also ends up here, since Hashtable.Add
			// throws for a key already present.
			try {
				elmSec.handle = int.Parse(node.SelectSingleNode("Handle").InnerText);
				elmSec.Label =  node.SelectSingleNode("Label").InnerText;
				if(node.SelectSingleNode("b") != null){
					elmSec.b = extractVector2Data(node.SelectSingleNode("b").InnerText);
				}
				if(node.SelectSingleNode("e") != null){
					elmSec.e = extractVector2Data(node.SelectSingleNode("e").InnerText);
				}

				// Each NGons/NGon becomes an ArrayList of Vector3 vertices, every component
				// divided by 100.
				foreach(XmlNode nGonNode in node.SelectNodes("NGons/NGon")){
					ArrayList nGon = new ArrayList();
					foreach(XmlNode NVerts in nGonNode.SelectNodes("vtx")){
						Vector3 vect = extractVector3Data(NVerts.InnerText);
						nGon.Add(vect);
					}
					elmSec.NGons.Add(nGon);
				}

				elmSecs.Add(elmSec.handle,elmSec);


			} catch (System.Exception e) {
				Debug.Log("Exception :" + e.Message+" on ElementSection Label: "+elmSec.Label);
			}
		}


		return elmSecs;
	}

	/// <summary>
	/// Reads each Orion/Beams/Beam, resolves its two end sections, takes its first two insertion
	/// points, and links, prepares and stores it under ids 0, 1, 2… in document order.
	/// </summary>
	Hashtable parseBeams(	XmlDocument doc){
		Hashtable beams = new Hashtable();
		int id = 0;	// ID for the newly created beam
		int pointCounter = 1;
		// Each Beam
		foreach (XmlNode node in doc.SelectNodes("Orion/Beams/Beam")) {
			Beam beam = new Beam();
			beam.beamType = int.Parse(node.SelectSingleNode("BeamType").InnerText);
			int storeyId = int.Parse(node.SelectSingleNode("Storey").InnerText);
			beam.member = node.SelectSingleNode("Handles/Member").InnerText;
			beam.id = id;
			// Reset for each beam: InsPts item 1 becomes pt1, item 2 becomes pt2, and any further
			// points are ignored.
			pointCounter = 1;

			// SectionHandle holds handles for the sections at pt1 and pt2. An unknown handle
			// leaves that section unset, with no log.
			Vector2 sectionHandles = extractSectionsData(node.SelectSingleNode("SectionHandle").InnerText);
			if(((Hashtable)entityObjects["ElementSections"]).ContainsKey((int)sectionHandles.x))
				beam.sectionPt1 = (ElementSection)((Hashtable)entityObjects["ElementSections"])[(int)sectionHandles.x];
			if(((Hashtable)entityObjects["ElementSections"]).ContainsKey((int)sectionHandles.y))
				beam.sectionPt2 = (ElementSection)((Hashtable)entityObjects["ElementSections"])[(int)sectionHandles.y];

			//foreach point
			foreach (XmlNode node2 in node.SelectNodes("InsPts/Pt")) {
				switch (pointCounter) {
				case 1:
					beam.pt1 = extractBeamPointData(node2.InnerText);
					break;
				case 2:
					beam.pt2 = extractBeamPointData(node2.InnerText);
					break;
				default:
					break;
				}
				pointCounter++;
			}

			if(node.SelectSingleNode("DelZ")!=null){
				beam.delZ = extractVector2Data(node.SelectSingleNode("DelZ").InnerText);
			}

			if(node.SelectSingleNode("CustomData")!=null){
				foreach (XmlNode node3 in node.SelectNodes("CustomData/Storey")) {
					int handle = int.Parse(node3.SelectSingleNode("Id").InnerText);
					string[] vals = new string[node3.Attributes.Count];
					for (int i = 0; i < node3.Attributes.Count; i++) {
						XmlNode attrNode = node3.Attributes.Item(i);
						vals[i] = attrNode.InnerText;
					}
					beam.customData.Add(handle,vals);
				}
			}

			// A beam with an unknown storey is logged but is still prepared and stored, with no
			// storey.
			if(((Hashtable)entityObjects["Storeys"]).ContainsKey(storeyId)){
				Storey b = (Storey)((Hashtable)entityObjects["Storeys"])[storeyId];
				beam.storey = b;
				b.beams.Add(beam);
			}else{
				Debug.Log("Storey null BeamID: "+beam.id);
			}

			beam.prepareBeam();
			beams.Add(beam.id,beam);
			id++;
		}
		return beams;
	}

	//Parse Columns
	Hashtable parseColumns(	XmlDocument doc){
		// Reads each Orion/Columns/Col, takes its optional DelZ and Angle, resolves the up and
		// down sections, reads its points and bottom storey, then stores, links and prepares it
		// under ids 0, 1, 2….
		Hashtable elementSections = ((Hashtable)entityObjects["ElementSections"]);
		Hashtable columns = new Hashtable();
		int id = 0;	// ID for the newly created column
		int pointCounter = 0;

		// Each Column
		foreach (XmlNode node in doc.SelectNodes("Orion/Columns/Col")) {
			Column col = new Column();
			int storeyId = int.Parse(node.SelectSingleNode("Storey").InnerText);

			//DelZ
			if(node.SelectSingleNode("DelZ")!=null){
				// Only the first value of each Top and Bot pair is kept, divided by 100.
				col.colDeltaZtop = extractVector2Data(node.SelectSingleNode("DelZ/Top").InnerText).x;
				col.colDeltaZbot = extractVector2Data(node.SelectSingleNode("DelZ/Bot").InnerText).x;
			}

			//Angle
			if(node.SelectSingleNode("Angle")!=null){
				col.colAngle = float.Parse(node.SelectSingleNode("Angle").InnerText, CultureInfo.InvariantCulture);
			}

			//Sections
			Vector2 sections = extractSectionsData(node.SelectSingleNode("Handles/Section").InnerText);
			if(elementSections.ContainsKey((int)sections.x))
				col.sectionUp = (ElementSection)((Hashtable)entityObjects["ElementSections"])[(int)sections.x];
			else 
				Debug.Log("Error Column "+col.id+ ": There is no section called"+sections.x);
			if(elementSections.ContainsKey((int)sections.y))
				col.sectionDown = (ElementSection)elementSections[(int)sections.y];
			else 
				Debug.Log("Error Column "+col.id+ ": There is no section called"+sections.y);


			//InsPts
			pointCounter = 1;
			// The first insertion point is the column's up point and the second its bottom point.
			// Further points are ignored.
			foreach (XmlNode node2 in node.SelectNodes("InsPts/Pt")) {
				switch (pointCounter) {
				case 1:
					col.up = extractColumnPointData(node2.InnerText);
					break;
				case 2:
					col.bottom = extractColumnPointData(node2.InnerText);
					break;
				default:
					break;
				}
				pointCounter++;
			}

			if(node.SelectSingleNode("BotStorey")!=null){
				Vector2 bottomData = extractVector2Data(node.SelectSingleNode("BotStorey").InnerText)*100;
				// Same rule as walls, based on the parsed storey id. For example, BotStorey "3,0"
				// on storey 4 gives bottom storey 1, clamped at 0.
				int bottomStoreyID = (int)Mathf.Max(storeyId - Mathf.Max(bottomData.x,bottomData.y),0);
				col.bottomStorey = (Storey)((Hashtable)entityObjects["Storeys"])[bottomStoreyID];
			}

			//CustomData
			if(node.SelectSingleNode("CustomData")!=null){
				foreach (XmlNode node3 in node.SelectNodes("CustomData/Storey")) {
					int handle = int.Parse(node3.SelectSingleNode("Id").InnerText);
					string[] vals = new string[node3.Attributes.Count];
					for (int i = 0; i < node3.Attributes.Count; i++) {
						XmlNode attrNode = node3.Attributes.Item(i);
						vals[i] = attrNode.InnerText;
					}
					col.customData.Add(handle,vals);
				}
			}
				

			//Add to collection
			col.id = id;
			// The column is stored before its storey is resolved, so a column whose storey is
			// unknown is still in the table.
			columns.Add(col.id,col);

			//Add to Storey
			if(((Hashtable)entityObjects["Storeys"]).ContainsKey(storeyId)){
				Storey stry = (Storey)((Hashtable)entityObjects["Storeys"])[storeyId];
				col.storey = stry;
				stry.columns.Add(col);
			}else{
				Debug.Log("Storey null ColumnID: "+storeyId);
			}
			col.prepareColumn();
			id++;
		}

		return columns;
	}

	// Parse the Grids
	Hashtable parseGrids(XmlDocument doc){
		// Reads each Orion/Grids/Grid under ids 0, 1, 2…. Grids are not linked to storeys.
		Hashtable grids = new Hashtable();
		int id = 0;	// ID for the newly created grid
		// Each Grid
		foreach (XmlNode node in doc.SelectNodes("Orion/Grids/Grid")) {
			Grid grid = new Grid();
			grid.label = node.Attributes.GetNamedItem("Label").Value;
			// LabelCode is cast straight to the Grid.LabelAt enum. Without it the label shows at
			// both ends.
			if(node.SelectSingleNode("LabelCode")!=null)
				grid.labelAt = (Grid.LabelAt)int.Parse(node.SelectSingleNode("LabelCode").InnerText);
			else  grid.labelAt = Grid.LabelAt.Both;

			//foreach point
			int pointCounter = 1;
			// The path is InsPt/Pt (singular), unlike the other elements. The first two points
			// become pt1 and pt2.
			foreach (XmlNode node2 in node.SelectNodes("InsPt/Pt")) {
				switch (pointCounter) {
				case 1:
					grid.pt1 = extractGridPointData(node2.InnerText);
					break;
				case 2:
					grid.pt2 = extractGridPointData(node2.InnerText);
					break;
				default:
					break;
				}
				pointCounter++;
			}



			grids.Add(id,grid);
			id++;
		}

		return grids;

	}

	// Parse the Storeys
	Hashtable parseStoreys(XmlDocument doc){
		// Builds the storey table keyed by each storey's Id, with heights and elevations divided
		// by 100. It then makes sure a storey 0 exists.
		Hashtable storeys = new Hashtable();
		// Each Storey
		foreach (XmlNode node in doc.SelectNodes("Orion/Storeys/Storey")) {
			Storey storey = new Storey();
			storey.id = int.Parse(node.SelectSingleNode("Id").InnerText);
			storey.label = node.Attributes.GetNamedItem("Label").Value;
			storey.h = float.Parse(node.SelectSingleNode("h").InnerText, CultureInfo.InvariantCulture)/100;
			storey.z = float.Parse(node.SelectSingleNode("z").InnerText, CultureInfo.InvariantCulture)/100;
			storey.flag = int.Parse(node.SelectSingleNode("Flag").InnerText);

			// Applies only when storey 0 came earlier in the document. Storey 1's height then
			// grows by the ground storey's height before it is prepared.
			if(storey.id == 1 && storeys[0]!=null){
				Storey ground = (Storey)storeys[0];
				storey.h += ground.h;
			}

			storey.prepareStorey();
			storeys.Add(storey.id,storey);
		}

		// With no storey 0 parsed, a base storey is made below storey 1, so storey 1 must exist.
		// Example: storey 1 with z 3.0 and h 3.0 gives a base at z 0.0 with h 1.1, and storey 1's
		// h becomes 4.1. Storey 1 was already prepared with its earlier height.
		if(storeys[0] == null && storeys.Count!=0){
			Storey sbase = new Storey();
			Storey upper = (Storey)storeys[1];
			sbase.z = upper.z - upper.h;
			sbase.h = 1.1f;
			upper.h += sbase.h;
			sbase.id = 0;
			sbase.flag = -1;
			sbase.prepareStorey();
			storeys.Add(sbase.id,sbase);
		}


		return storeys;
	}

	/// <summary>
	/// Reads "a,b" as two integer handles, not scaled. A missing second value leaves y at 0, and
	/// any extra values are ignored. Callers cast the results back to int.
	/// </summary>
	private Vector2 extractSectionsData(string values){
		Vector2 data = new Vector2 ();
		string[] sValues = values.Split(new char[]{','});
		for (int i = 0; i < sValues.Length; i++) {
			switch (i) {
			case 0:
				data.x = int.Parse (sValues [i]);
				break;
			case 1:
				data.y = int.Parse (sValues [i]);
				break;
			default:
				break;
			}
		}

		return data;
	}

	/// <summary>
	/// Reads "x,y" with the invariant culture, so "." is always the decimal mark, and divides each
	/// value by 100. For example, "250,-100" gives (2.5, -1). Values after the second are ignored.
	/// </summary>
	private Vector2 extractVector2Data (string values){
		Vector2 point = new Vector2 ();
		string[] sPoint = values.Split(new char[]{','});
		for (int i = 0; i < sPoint.Length; i++) {
			switch (i) {
			case 0:
				point.x = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			case 1:
				point.y = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			default:
				break;
			}
		}

		return point;
	}

	/// <summary>
	/// Same as extractVector2Data with a third value for z. For example, "100,200,300" gives (1, 2,
	/// 3).
	/// </summary>
	private Vector3 extractVector3Data (string values){
		Vector3 point = new Vector3 ();
		string[] sPoint = values.Split(new char[]{','});
		for (int i = 0; i < sPoint.Length; i++) {
			switch (i) {
			case 0:
				point.x = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			case 1:
				point.y = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			case 2:
				point.z = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			default:
				break;
			}
		}

		return point;
	}

	/// <summary>
	/// Returns every comma-separated value divided by 100, so the array length equals the number of
	/// values. Slab and rib parsing compares that length with the PerPts count.
	/// </summary>
	private float[] extractSlabDelZData (string values){
		string[] sPoint = values.Split(new char[]{','});
		float[] data = new float[sPoint.Length];
		for (int i = 0; i < sPoint.Length; i++) {
			data [i] = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
		}
		return data;
	}

	/// <summary>
	/// Identical to extractVector2Data; used for column insertion points.
	/// </summary>
	private Vector2 extractColumnPointData (string values){
		Vector2 point = new Vector2 ();
		string[] sPoint = values.Split(new char[]{','});
		for (int i = 0; i < sPoint.Length; i++) {
			switch (i) {
			case 0:
				point.x = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			case 1:
				point.y = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			default:
				break;
			}
		}

		return point;
	}

	/// <summary>
	/// Identical to extractVector2Data; used for beam end points.
	/// </summary>
	private Vector2 extractBeamPointData (string values){
		Vector2 point = new Vector2 ();
		string[] sPoint = values.Split(new char[]{','});
		for (int i = 0; i < sPoint.Length; i++) {
			switch (i) {
			case 0:
				point.x = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			case 1:
				point.y = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			default:
				break;
			}
		}

		return point;
	}

	/// <summary>
	/// Identical to extractVector3Data; used for grid end points.
	/// </summary>
	private Vector3 extractGridPointData (string values){
		Vector3 point = new Vector3 ();
		string[] sPoint = values.Split(new char[]{','});
		for (int i = 0; i < sPoint.Length; i++) {
			switch (i) {
			case 0:
				point.x = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			case 1:
				point.y = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			case 2:
				point.z = float.Parse (sPoint [i], CultureInfo.InvariantCulture)/100;
				break;
			default:
				break;
			}
		}

		return point;
	}


}
