/*
 * Builds the metastasis diorama through the generic WanderingCell, which the apoptosis scene
 * reuses with its own controller type. WanderingCell first makes the ControlWanderZelle with its
 * two materials and four measured cells, then the objects looked up by name, the emitters sharing
 * one billboard object, and the INTERMEZZO group with its CollagenaseController. Last comes the
 * controller of type T, given the cell control, the wander cells, the collagen, the capillaries,
 * the emitter and the markers. The intermezzo cloth is created while the controller is filled and
 * only then handed to the CollagenaseController.
 */
using UnityEngine;

public static partial class Scenes
{
	static void Metastasis()
	{
		Widgets();
		WanderingCell<MetastaseSceneControl>();
	}

	// A cell whose mesh ControlWanderZelle measures.
	static GameObject MeshObj(string name)
	{
		// Like a plain MegaObj, but with an empty mesh on its MeshFilter so sharedMesh is not
		// null.
		GameObject go = MegaObj(name, null);
		go.GetComponent<MeshFilter>().sharedMesh = new Mesh();
		return go;
	}

	/// <summary>
	/// Called with a name alone, C# picks this overload over the params one in
	/// Scenes.Angiogenesis.cs, so these centres get no locator children.
	/// </summary>
	static Animation CenterAnimation(string name)
	{
		Animation a = Add<Animation>(name, null);
		// The object initializer names the clip before the clip setter runs, so the state is
		// registered under Kapillare1Center or Kapillare2Center.
		a.clip = new AnimationClip { name = name };
		return a;
	}

	// The metastasis scene, which the apoptosis scene shares (its controller extends MetastaseSceneControl): the objects
	// ControlWanderZelle finds by name, the emitters it sends to, the intermezzo and the markers. ControlWanderZelle comes
	// before the controller, whose Start hands on to its InitGame.
	static T WanderingCell<T>() where T : MetastaseSceneControl
	{
		ControlWanderZelle w = Add<ControlWanderZelle>("WanderZelleControl", null);
		w.materialWanderzelleSolid = new Material { name = "wanderzelle_solid" };
		w.materialWanderzelleTransparent = new Material { name = "wanderzelle_transparent" };
		// The same array of four cells is later handed to the controller as wanderZellenObjects.
		GameObject[] wanderCells = { MeshObj("wanderzelle_07"), MeshObj("K_02_013"), MeshObj("K_02_017"), MeshObj("K_02_018") };
		GameObject collagen = MegaObj("kollagen_krebs_set_03", null);
		Obj("CollagenTuch1", null, typeof(MeshRenderer));
		Obj("kappilare_loch", null, typeof(MeshRenderer));
		Obj("Rote Erythrozyt Main", null, typeof(ParticleSystem));
		GameObject billboards = Obj("ParticleBillboards", null, typeof(ParticleBillboards));
		Add<MetastaticPacmanEmmiter>("Emmiter", null).billboardObject = billboards;
		Obj("EmmiterTarget", null);
		Obj("Attractor0", null, typeof(MeshRenderer));
		// One object carries the renderer and both emitters; the parabolic emitter's Emitter
		// points back at its own GameObject, and the controller later gets this object as
		// pacmanAndLysinEmitter.
		GameObject toCapillary = Obj("ToKapillareEmitter", null, typeof(MeshRenderer), typeof(ParabolicPacmanEmmiter), typeof(LysinEmitter));
		toCapillary.GetComponent<ParabolicPacmanEmmiter>().billboardObject = billboards;
		toCapillary.GetComponent<ParabolicPacmanEmmiter>().Emitter = toCapillary;
		toCapillary.GetComponent<LysinEmitter>().billboardObject = billboards;
		// The fader is a child of its own camera object and carries a mesh filter, a renderer and
		// a Background.
		Obj("Screen Fader", Obj("ScreenFaderCamera", null, typeof(Camera)).transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(Background));
		Transform intermezzo = Obj("INTERMEZZO", null).transform;
		// the intermezzo's controller drives its collagenases, their lysine (each drawn through its billboards) and its collagen cloth
		CollagenaseController collagenase = Add<CollagenaseController>("CollagenaseController", intermezzo);
		GameObject intermezzoBillboards = Obj("IntermezzoBillboards", intermezzo, typeof(ParticleBillboards));
		collagenase.collagenases = Add<MetastaticPacmanEmmiter>("IntermezzoEmmiter", intermezzo);
		collagenase.collagenases.billboardObject = intermezzoBillboards;
		collagenase.lysin = Add<LysinEmitter>("IntermezzoLysin", intermezzo);
		collagenase.lysin.billboardObject = Obj("IntermezzoLysinBillboards", intermezzo, typeof(ParticleBillboards));
		EventMarker zoom = Labelled<EventMarker>("ZoomMarker", "collagenase_intermezzo");
		zoom.eventName = "Intermezzo";

		T c = Add<T>("_SceneController", null);
		c.controlWanderZelle = w;
		c.cancerCellsRootObject = Group("Tumor", "cancer_cell_", 5);
		c.wanderZellenObjects = wanderCells;
		c.collagenNetObject = collagen;
		c.collagenTuchObject = MegaObj("CollagenTuch", null);
		// With a count of 1 each capillary group holds a single MegaObj, kapillare1_1 or
		// kapillare2_1.
		c.cappilary1RootObject = Group("Kapillare1", "kapillare1_", 1);
		c.cappilary2RootObject = Group("Kapillare2", "kapillare2_", 1);
		c.cappilary1CenterAnimation = CenterAnimation("Kapillare1Center");
		c.cappilary2CenterAnimation = CenterAnimation("Kapillare2Center");
		c.pacmanAndLysinEmitter = toCapillary;
		c.kollagenaseLittle = Kollagenase();
		// Both intermezzo objects sit under INTERMEZZO; the cell is a bare MegaModifyObject, while
		// the cloth also has a MeshRenderer.
		c.intermezzoZelle = Add<MegaModifyObject>("IntermezzoZelle", intermezzo);
		c.intermezzoTuch = Obj("IntermezzoTuch", intermezzo, typeof(MeshRenderer), typeof(MegaModifyObject)).GetComponent<MegaModifyObject>();
		// This depends on the line above: the CollagenaseController's cloth is the very GameObject
		// the controller holds as intermezzoTuch.
		collagenase.kollagenTuch = c.intermezzoTuch.gameObject;
		c.zoomMarker = zoom;
		c.cancerCellMarker = Labelled<Marker>("CancerCellMarker", "cancer_cells");
		c.collagenMarker = Labelled<Marker>("CollagenMarker", "collagen_fibers");
		c.pacmanMarker = Labelled<Marker>("PacmanMarker", "collagenases");
		c.cappilaryMarker = Labelled<Marker>("CappilaryMarker", "capillaries");
		c.cancerCellEnteringMarker = Labelled<Marker>("CancerCellEntering", "cancer_cell_entering_capillary");
		c.cancerCellInBloodStreamMarker = Labelled<Marker>("CancerCellInBloodStream", "cancer_cell_in_bloodstream");
		// Returned as T so Apoptosis can fill the fields that only ApoptoseSceneControl has.
		return c;
	}
}
