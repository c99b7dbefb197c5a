/*
 * Builds the angiogenesis diorama for Scenes.Build: the widget manager, an AngioSceneControl on
 * "_SceneController", and the placeholder objects its fields are given. Seven tumour groups of two
 * MegaFiers cells each are made first, because each hide list is a snapshot that Cells takes of
 * the previous group's children. Two capillaries get their cell groups and animated centres, five
 * VEGF messengers are spread over them, and each capillary gets a nutrient emitter whose spline
 * has two nodes. Triangle also serves the growth scene in Scenes.cs.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Angiogenesis()
	{
		Widgets();
		AngioSceneControl c = Add<AngioSceneControl>("_SceneController", null);
		c.collagenNetObject = MegaObj("CollagenTuch1", null);
		// MegaObj adds a MeshFilter but no mesh; the one-triangle mesh from Triangle is what the
		// collagen offers as a surface.
		c.collagenNetObject.GetComponent<MeshFilter>().sharedMesh = Triangle();
		// Group numbers children from 1, so this gives "TumorFix" with fix_cell_1 and fix_cell_2,
		// each a full MegaObj.
		c.cancerCellsFixRootObject = Group("TumorFix", "fix_cell_", 2);
		c.cancerCellsTransTo1RootObject = Group("TumorTransTo1", "trans1_cell_", 2);
		c.cancerCellsAni1RootObject = Group("TumorAni1", "ani1_cell_", 2);
		c.cancerCellsTransTo2RootObject = Group("TumorTransTo2", "trans2_cell_", 2);
		c.cancerCellsAni2RootObject = Group("TumorAni2", "ani2_cell_", 2);
		c.cancerCellsTransTo3RootObject = Group("TumorTransTo3", "trans3_cell_", 2);
		c.cancerCellsAni3RootObject = Group("TumorAni3", "ani3_cell_", 2);
		// each growth stage hides the cells of the stage before it
		c.transTo1CellsToHide = Cells(c.cancerCellsFixRootObject);
		// Cells copies only the children present at the call, so these lines must stay after the
		// Group calls whose roots they read.
		c.ani1CellsToHide = Cells(c.cancerCellsTransTo1RootObject);
		c.transTo2CellsToHide = Cells(c.cancerCellsAni1RootObject);
		c.ani2CellsToHide = Cells(c.cancerCellsTransTo2RootObject);
		c.transTo3CellsToHide = Cells(c.cancerCellsAni2RootObject);
		c.ani3CellsToHide = Cells(c.cancerCellsTransTo3RootObject);

		c.cappilary1RootObject = Group("Kapillare1", "kapillare1_part_", 2);
		c.cappilary2RootObject = Group("Kapillare2", "kapillare2_part_", 2);
		// Capillary 1's centre gets two locator children and capillary 2's three; both centres are
		// top-level objects, not children of the capillary groups.
		c.cappilary1CenterAnimation = CenterAnimation("Kapillare1Center", "center_locator_01", "center_locator_02");
		c.cappilary2CenterAnimation = CenterAnimation("Kapillare2Center", "loc_aim_01", "loc_aim_02", "loc_aim_03");

		c.kollagenaseLittle = Kollagenase();
		c.cancerCellMarker = Labelled<Marker>("CancerCellMarker", "cancer_cells");
		c.collagenMarker = Labelled<Marker>("CollagenMarker", "collagen_fibers");
		c.pacmanMarker = Labelled<Marker>("PacmanMarker", "collagenases");
		c.cappilaryMarker = Labelled<Marker>("CappilaryMarker", "capillaries");
		c.bioMarker = Labelled<Marker>("BioMarker", "vegf");

		// the collagenases on the collagen (the controller hands the collagen on to them) and the VEGF emitters of the tumour,
		// drawn through "BillboardsPacMan"
		GameObject billboards = Obj("BillboardsPacMan", null, typeof(ParticleBillboards));
		ParticleBillboardStarEmitter pacmans = Add<ParticleBillboardStarEmitter>("PacmanAndLysinEmitter", null);
		pacmans.billboardObject = billboards;
		pacmans.PacmansOnSurfaceControl = true;	// the controller sets the amount on the surface (ParticleBillboardStarEmitter.numPacmans)
		c.pacmanAndLysinEmitter = pacmans.gameObject;
		// Capillary 0 gets two VEGF parts and capillary 1 three: five objects named VEGF_1_1,
		// VEGF_1_2, then VEGF_2_1 to VEGF_2_3, numbered from 1, while cappilaryNr and
		// cappilaryPart count from 0.
		int[] parts = { 2, 3 };
		for (int nr = 0; nr < parts.Length; nr++)
			for (int part = 0; part < parts[nr]; part++)
			{
				ChemicalMessanger vegf = Obj("VEGF_" + (nr + 1) + "_" + (part + 1), null, typeof(MeshFilter)).AddComponent<ChemicalMessanger>();
				// The empty mesh keeps sharedMesh from being null on the MeshFilter that Obj
				// added.
				vegf.GetComponent<MeshFilter>().sharedMesh = new Mesh();
				vegf.cappilaryNr = nr;
				vegf.cappilaryPart = part;
			}

		// the nutrients flowing into the capillaries at apoptosis
		GameObject nutrients = Obj("NaehrstoffeZuKappilaren", null, typeof(NaehrstoffeZuKappilaren));
		GameObject nutrientBillboards = Obj("BillboardsNaehrstoffe", null, typeof(ParticleBillboards));
		foreach (GameObject cappilary in new[] { c.cappilary1RootObject, c.cappilary2RootObject })
		{
			// One emitter per capillary, parented under the nutrients object and named after it,
			// e.g. NaehrstoffEmitter_Kapillare1; both emitters draw through the same billboard
			// object.
			ParticleSplineMissileEmitter e = Add<ParticleSplineMissileEmitter>("NaehrstoffEmitter_" + cappilary.name, nutrients.transform);
			e.billboardObject = nutrientBillboards;
			e.spline = Obj("NaehrstoffSpline_" + cappilary.name, null);
			Obj("node_1", e.spline.transform);
			Obj("node_2", e.spline.transform);
			e.EmitterTarget = cappilary.transform;
		}
	}

	/// <summary>
	/// Enumerating a Transform yields only its direct children, so grandchildren are left out; the
	/// result is a new array, empty for a root without children.
	/// </summary>
	static GameObject[] Cells(GameObject root)
	{
		List<GameObject> cells = new List<GameObject>();
		foreach (Transform cell in root.transform) cells.Add(cell.gameObject);
		return cells.ToArray();
	}

	// The animated centre line of a capillary, carrying the locators the VEGF emitters aim at.
	static Animation CenterAnimation(string name, params string[] locators)
	{
		Animation animation = Obj(name, null, typeof(Animation)).GetComponent<Animation>();
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		// The clip is named before it is assigned because the Animation.clip setter registers an
		// AnimationState under the clip's name at that moment.
		animation.clip = clip;
		foreach (string locator in locators) Obj(locator, animation.transform);
		return animation;
	}

	// A placeholder surface for the collagenases to land on (they pick points on its mesh).
	static Mesh Triangle()
	{
		Mesh mesh = new Mesh();
		// One triangle in the XZ plane at (0,0,0), (1,0,0) and (0,0,1), with every normal pointing
		// up along +Y.
		mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
		mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up };
		mesh.triangles = new[] { 0, 1, 2 };
		return mesh;
	}
}
