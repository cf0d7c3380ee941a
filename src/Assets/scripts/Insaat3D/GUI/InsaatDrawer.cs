using UnityEngine;
using System.Collections;

/// <summary>
/// Builds the scene for the loaded model from ApplicationController.Instance.entityObjects: one
/// merged mesh per element kind per storey, grid labels as TextMesh objects, and grid lines drawn
/// with GL after each render. Rebuilds happen in Update only after Invalidate().
/// </summary>
public class InsaatDrawer : MonoBehaviour {
	public TextMesh BaseText;
	public Material gridMaterial;
	public Material beamMaterial;
	public Material columnMaterial;
	public Material slabMaterial;
	public Material ribMaterial;
	public Material wallMaterial;
	private bool _isValid = false;

	private Hashtable grids;
	private Hashtable beams;
	private Hashtable columns;
	private Hashtable slabs;
	private Hashtable walls;
	private Hashtable ribs;
	private Hashtable storeys;

	private ArrayList labels;

	private GameObject textCombiner;

	/*
	 * Called after all Awake() calls are done. Set the IsValid variable to false, Update() will force a reredner upon being called
	 * 
	 * @pre Everything has been loaded correctly.
	 * @post Enough to safe creating a new object in the Update() call.
	 */
	void Start () {
		// Forces the first Update to attempt a build, so the data only needs to be ready by then,
		// not at Start.
		Invalidate();
	}

	/*
	 * Cleans up all data so we have a clean slate. Called before clearing all the parsed data.
	 * 
	 * @pre None
	 * @post No data.
	 */
	public void clearAllData() {
		// Labels go first. clearMeshes then destroys textCombiner, which the label objects are
		// parented to.
		clearLabels();
		clearMeshes();
	}

	/*
	 * Rereders all abstraction objs so that we are displaying the correct IFC file
	 * 
	 * @pre A IFC file has been parse by the IFCParser
	 * @post All the abstraction objects rereder themself into OpenGL
	 */
	void reset() {
		// Builds only when entityObjects holds more than one entry. All seven keys below are then
		// expected to be present.
		if(ApplicationController.Instance.entityObjects != null && ApplicationController.Instance.entityObjects.Values.Count > 1) {
			// isReseting stays true only while the meshes and labels are being rebuilt.
			ApplicationController.Instance.isReseting = true;
			grids = (Hashtable)ApplicationController.Instance.entityObjects["Grids"];
			beams = (Hashtable)ApplicationController.Instance.entityObjects["Beams"];
			columns = (Hashtable)ApplicationController.Instance.entityObjects["Columns"];
			slabs = (Hashtable)ApplicationController.Instance.entityObjects["Slabs"];
			walls = (Hashtable)ApplicationController.Instance.entityObjects["Walls"];
			ribs = (Hashtable)ApplicationController.Instance.entityObjects["Ribs"];
			storeys = (Hashtable)ApplicationController.Instance.entityObjects["Storeys"];
			// Meshes are built before the labels. drawLabes recreates textCombiner, which
			// clearMeshes destroys.
			prepareMeshes();
			drawLabes();
			ApplicationController.Instance.isReseting = false;
		}
	}

	/// <summary>
	/// Expects reset to have filled every table, since each one is enumerated without a null check.
	/// Destroying a storey also destroys the combiner objects parented to it.
	/// </summary>
	void clearMeshes() {
		Debug.Log("Clearing Ribs");
		foreach(Rib r in ribs.Values) {
			DestroyObject(r.gameObject);
		}

		Debug.Log("Clearing Slabs");
		foreach(Slab s in slabs.Values) {
			DestroyObject(s.gameObject);
		}

		Debug.Log("Clearing Beams");
		foreach (Beam b in beams.Values) {
			DestroyObject(b.gameObject);
		}

		Debug.Log("Clearing Walls");
		foreach(Wall w in walls.Values) {
			DestroyObject(w.gameObject);
		}

		Debug.Log("Clearing Columns");
		foreach (Column c in columns.Values)
		{
			DestroyObject(c.gameObject);
		}


		Debug.Log("Clearing Storeys");
		foreach(Storey s in storeys.Values) {
			DestroyObject(s.gameObject);
		}

		DestroyObject(textCombiner);

	}
	/// <summary>
	/// Merges each element kind of a storey into one child object with a single MeshRenderer and
	/// that kind's material. A kind with no elements gets no combiner. Element objects are
	/// reparented under their combiner, so they are destroyed along with it.
	/// </summary>
	private void prepareMeshesForStorey(Storey storey) {
		// One running index fills each MeshFilter array. It is reset to 0 before every kind.
		int i = 0;
		if(storey.beams.Count > 0) {
			GameObject beamCombine = new GameObject("BeamCombiner");
			MeshFilter[] beamMeshFilters = new MeshFilter[storey.beams.Count];
			foreach(Beam b in storey.beams) {
				beamMeshFilters[i] = b.gameObject.GetComponent<MeshFilter>();
				b.gameObject.transform.parent = beamCombine.transform;
				i++;
			}
			CombineInstance[] beamCombiner = new CombineInstance[beamMeshFilters.Length];

			for (int j=0; j < beamMeshFilters.Length; j++) {
				beamCombiner[j].mesh = beamMeshFilters[j].sharedMesh;
				// Setting transform.parent keeps world placement, so this is still the element's
				// world matrix. The combiner sits at the origin, which leaves the merged vertices
				// in world space.
				beamCombiner[j].transform = beamMeshFilters[j].transform.localToWorldMatrix;
				beamMeshFilters[j].gameObject.active = true; 
			}
			beamCombine.AddComponent<MeshRenderer>();
			beamCombine.GetComponent<MeshRenderer>().material = beamMaterial;
			MeshFilter finalizedBeams = beamCombine.AddComponent<MeshFilter>();
			// Reading .mesh on the new MeshFilter gives it its own mesh to combine into.
			// CombineMeshes merges submeshes by default, so the single material covers everything.
			finalizedBeams.mesh.CombineMeshes(beamCombiner);
			finalizedBeams.mesh.RecalculateBounds();
			// Normals are rebuilt from the merged geometry, replacing those of the source meshes.
			finalizedBeams.mesh.RecalculateNormals();
			finalizedBeams.mesh.Optimize();
			beamCombine.active = true;
			// Parenting happens after combining and keeps world placement, so the merged mesh does
			// not shift.
			beamCombine.transform.parent = storey.gameObject.transform;
		}

		if(storey.walls.Count > 0) {
			GameObject wallCombine = new GameObject("WallCombiner");
			i = 0;
			MeshFilter[] wallMeshFilters = new MeshFilter[storey.walls.Count];
			foreach(Wall w in storey.walls) {
				wallMeshFilters[i] = w.gameObject.GetComponent<MeshFilter>();
				w.gameObject.transform.parent = wallCombine.transform;
				i++;
			}
			CombineInstance[] wallCombiner = new CombineInstance[wallMeshFilters.Length];

			for (int j=0; j < wallMeshFilters.Length; j++) {
				wallCombiner[j].mesh = wallMeshFilters[j].sharedMesh;
				wallCombiner[j].transform = wallMeshFilters[j].transform.localToWorldMatrix;
				wallMeshFilters[j].gameObject.active = true;
			}
			wallCombine.AddComponent<MeshRenderer>();
			wallCombine.GetComponent<MeshRenderer>().material = wallMaterial;
			MeshFilter finalizedWall = wallCombine.AddComponent<MeshFilter>();
			finalizedWall.mesh.CombineMeshes(wallCombiner);
			finalizedWall.mesh.RecalculateBounds();
			finalizedWall.mesh.RecalculateNormals();
			finalizedWall.mesh.Optimize();
			wallCombine.active = true;
			wallCombine.transform.parent = storey.gameObject.transform;
		}
		
		if(storey.columns.Count > 0) {
			GameObject columnCombine = new GameObject("ColumnCombiner");
			i = 0;
			MeshFilter[] columnMeshFilters = new MeshFilter[storey.columns.Count];
			foreach(Column c in storey.columns) {
				columnMeshFilters[i] = c.gameObject.GetComponent<MeshFilter>();
				c.gameObject.transform.parent = columnCombine.transform;
				i++;
			}
			CombineInstance[] columnCombiner = new CombineInstance[columnMeshFilters.Length];
			
			for (int j=0; j < columnMeshFilters.Length; j++) {
				columnCombiner[j].mesh = columnMeshFilters[j].sharedMesh;
				columnCombiner[j].transform = columnMeshFilters[j].transform.localToWorldMatrix;
				columnMeshFilters[j].gameObject.active = true;
			}
			columnCombine.AddComponent<MeshRenderer>();
			MeshFilter finalizedColumn = columnCombine.AddComponent<MeshFilter>();
			columnCombine.GetComponent<MeshRenderer>().material = columnMaterial;
			finalizedColumn.mesh.CombineMeshes(columnCombiner);
			finalizedColumn.mesh.RecalculateBounds();
			finalizedColumn.mesh.RecalculateNormals();
			finalizedColumn.mesh.Optimize();
			columnCombine.active = true;
			columnCombine.transform.parent = storey.gameObject.transform;
		}

		if(storey.slabs.Count > 0) {
			GameObject slabCombine = new GameObject("SlabCombiner");
			i = 0;
			MeshFilter[] slabMeshFilters = new MeshFilter[storey.slabs.Count];
			foreach(Slab s in storey.slabs) {
				slabMeshFilters[i] = s.gameObject.GetComponent<MeshFilter>();
				s.gameObject.transform.parent = slabCombine.transform;
				i++;
			}
			CombineInstance[] slabCombiner = new CombineInstance[slabMeshFilters.Length];
			
			for (int j=0; j < slabMeshFilters.Length; j++) {
				slabCombiner[j].mesh = slabMeshFilters[j].sharedMesh;
				slabCombiner[j].transform = slabMeshFilters[j].transform.localToWorldMatrix;
				slabMeshFilters[j].gameObject.active = true;
			}
			slabCombine.AddComponent<MeshRenderer>();
			MeshFilter finalizedSlab = slabCombine.AddComponent<MeshFilter>();
			slabCombine.GetComponent<MeshRenderer>().material = slabMaterial;
			finalizedSlab.mesh.CombineMeshes(slabCombiner);
			finalizedSlab.mesh.RecalculateBounds();
			finalizedSlab.mesh.RecalculateNormals();
			finalizedSlab.mesh.Optimize();
			slabCombine.active = true;
			slabCombine.transform.parent = storey.gameObject.transform;
		}

		if(storey.ribs.Count > 0) {
			GameObject ribCombine = new GameObject("RibCombiner");
			i = 0;
			MeshFilter[] ribMeshFilters = new MeshFilter[storey.ribs.Count];
			foreach(Rib r in storey.ribs) {
				ribMeshFilters[i] = r.gameObject.GetComponent<MeshFilter>();
				r.gameObject.transform.parent = ribCombine.transform;
				i++;
			}
			CombineInstance[] ribCombiner = new CombineInstance[ribMeshFilters.Length];
			
			for (int j=0; j < ribMeshFilters.Length; j++) {
				ribCombiner[j].mesh = ribMeshFilters[j].sharedMesh;
				ribCombiner[j].transform = ribMeshFilters[j].transform.localToWorldMatrix;
				ribMeshFilters[j].gameObject.active = true;
			}
			ribCombine.AddComponent<MeshRenderer>();
			MeshFilter finalizedRib = ribCombine.AddComponent<MeshFilter>();
			ribCombine.GetComponent<MeshRenderer>().material = ribMaterial;
			finalizedRib.mesh.CombineMeshes(ribCombiner);
			finalizedRib.mesh.RecalculateBounds();
			finalizedRib.mesh.RecalculateNormals();
			finalizedRib.mesh.Optimize();
			ribCombine.active = true;
			ribCombine.transform.parent = storey.gameObject.transform;
		}
	}

	/*
	 * Prepares the meshes for display.
	 * 
	 * @pre An IFC file has been parsed jsut like the description says
	 * @post All objects have been preped to be drawn
	 */
	void prepareMeshes() {
		// storeys must be set, which reset does before calling this.
		foreach(Storey s in storeys.Values) {
			prepareMeshesForStorey(s);
		}
	}

	/// <summary>
	/// Safe when labels is null, and always leaves an empty list.
	/// </summary>
	void clearLabels() {
		if(labels != null && labels.Count > 0) {
			foreach(GameObject tm in labels) {
				Destroy(tm);
			}
		}
		labels = new ArrayList();
	}
	
	/*
	 * Creates the text for all the labels so we don't have to create it ever frame
	 * 
	 * @pre N/A
	 * @post Labels has valid text now 
	 */
	void drawLabes() {
		// Old labels are destroyed first, so repeated resets do not stack duplicate text.
		clearLabels();
		textCombiner = new GameObject("Text Combiner");
		foreach (Grid g in grids.Values) {
			// Grids with a null or empty label get no text. Both yields two labels, and any other
			// LabelAt value yields none.
			if(g.label != null && !g.label.Equals(string.Empty)) {
				switch(g.labelAt) {
				case Grid.LabelAt.Pt1:
					GameObject pt1 = createTextMeshAtPoint(g.label, g.pt1);
					pt1.transform.parent = textCombiner.transform;
					labels.Add(pt1);
					break;
				case Grid.LabelAt.Pt2:
					GameObject pt2 = createTextMeshAtPoint(g.label, g.pt2);
					pt2.transform.parent = textCombiner.transform;
					labels.Add(pt2);
					break;
				case Grid.LabelAt.Both:
					GameObject bthPt1 = createTextMeshAtPoint(g.label, g.pt1);
					GameObject bthPt2 = createTextMeshAtPoint(g.label, g.pt2);
					bthPt1.transform.parent = textCombiner.transform;
					bthPt2.transform.parent = textCombiner.transform;
					labels.Add(bthPt1);
					labels.Add(bthPt2);
					break;
				default:
					break;
				}
			}
		}
	}

	/*
	 * Called after all rendering is done
	 * 
	 * @pre We have a grid instance
	 * @post The grids line are created in OpenGL
	 */
	void OnPostRender() {
		// Unity calls OnPostRender only on scripts attached to a camera.
		if(grids != null && grids.Values.Count > 0) {
			drawGridPoints();
		}
	}
	
	/*
	 * Calls the drawLines method on all Grids
	 * 
	 * @pre We have a Grid instance in our Grids list
	 * @post The lines are created in OpenGL
	 */
	void drawGridPoints() {
		// SetPass must come before GL.Begin so the lines use gridMaterial. Push/PopMatrix restore
		// the GL matrix for whatever draws next.
		GL.PushMatrix ();
		gridMaterial.SetPass (0);

		GL.Begin (GL.LINES);
		foreach (Grid grid in grids.Values) {
			// Runs inside the GL.LINES block, so any vertices emitted are joined in pairs.
			grid.drawLines();
		}
		GL.End ();

		GL.PopMatrix ();
	}
	
	/*
	 * Creates a TextMesh at the point with the input text
	 * 
	 * @pre N/A
	 * @post The text has been created and the TextBehaviour component attached so it stays visiable to the user
	 */
	GameObject createTextMeshAtPoint(string text, Vector3 point) {
		// Clones the BaseText template, which must be assigned in the inspector.
		TextMesh label = (TextMesh) Instantiate (BaseText);
		label.text = text;
		label.gameObject.AddComponent<TextBehaviour>();
		// Swaps y and z: a point (1, 2, 3) is placed at (1, 3, 2), so the source's third
		// coordinate becomes Unity's height.
		label.transform.position = new Vector3(point.x, point.z, point.y);
		return label.gameObject;
	}
	
	/*
	 * Should be called to request a reredrawing on the next frame
	 * 
	 * @pre N/A
	 * @post a rediring should occur on the next frame
	 */
	public void Invalidate() {
		_isValid = false;
	}
	
	/*
	 * Called on every frame
	 * 
	 * @pread N/A
	 * @posr If we we're invalid, reredner and set us to valid
	 */
	void Update () {
		// The flag is set even when reset found no data, so another Invalidate is needed once data
		// arrives.
		if (_isValid == false) {
			reset ();
			_isValid = true;
		}
	}
}
