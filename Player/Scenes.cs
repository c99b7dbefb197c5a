// The scenes are Unity assets and are not written as files: for each scene name the code loads, the Player builds the
// GameObjects that scene must hold for the code to run (the GlobalControl object; in a diorama scene its widget manager and
// scene controller with blank placeholder objects, named as the code finds them, carrying the components it gets).
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Build(string name)
	{
		Obj("GlobalControl", null, typeof(GlobalControl));
		Obj("MainLight", null, typeof(Light), typeof(MainLight));
		switch (name)
		{
			case DioramaInfo.SCENE_GROWTH: Growth(); break;
			case DioramaInfo.SCENE_ANGIOGINESIS: Angiogenesis(); break;
			case DioramaInfo.SCENE_METASTASIS: Metastasis(); break;
			case DioramaInfo.SCENE_APOPTOSIS: Apoptosis(); break;
			case Tutorial.sceneName: TutorialScene(); break;
		}
	}

	static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	// A blank prefab asset (not in the scene until instantiated).
	static GameObject Asset(string name, params Type[] components)
	{
		GameObject go = Host.NewAsset(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// A mesh object animated by a MegaFiers point cache, as the tumour cells, collagen and capillaries are.
	static GameObject MegaObj(string name, Transform parent)
	{
		return Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(MegaPointCache), typeof(MegaModifyObject), typeof(MegaNoise));
	}

	static GameObject Group(string name, string child, int count)
	{
		GameObject root = Obj(name, null);
		for (int i = 1; i <= count; i++) MegaObj(child + i, root.transform);
		return root;
	}

	static T Labelled<T>(string name, string term) where T : Marker
	{
		T marker = Add<T>(name, null);
		marker.xmlID = term;
		return marker;
	}

	static void Widgets()
	{
		Obj("CancerWidgetManager", null, typeof(CancerWidgetManager));
	}

	// The little collagenase window of the growth and angiogenesis scenes: its own camera, strands and particle emitters.
	static KollagenaseAnim Kollagenase()
	{
		KollagenaseAnim k = Add<KollagenaseAnim>("KollagenaseLittle", null);
		k.strang1Static = Asset("strang1Static", typeof(Animation));
		k.strang1Kaputt = Asset("strang1Kaputt", typeof(Animation));
		k.strang1Erhalten = Asset("strang1Erhalten", typeof(Animation));
		k.strang2Static = Asset("strang2Static", typeof(Animation));
		k.strang2Kaputt = Asset("strang2Kaputt", typeof(Animation));
		k.strang2Erhalten = Asset("strang2Erhalten", typeof(Animation));
		k.strang3Static = Asset("strang3Static", typeof(Animation));
		k.strang3Kaputt = Asset("strang3Kaputt", typeof(Animation));
		k.strang3Erhalten = Asset("strang3Erhalten", typeof(Animation));
		k.collagenBackground = Asset("collagenBackground", typeof(MeshRenderer));
		k.cam = Obj("KollagenaseCamera", null, typeof(Camera)).transform;
		k.lysinParticleEmitter = Add<ParticleSystem>("LysinParticles", k.transform);
		k.pacmanParticleEmitter = Add<ParticleSystem>("PacmanParticles", k.transform);
		k.dotRed = new Texture2D(8, 8);
		k.dotGreen = new Texture2D(8, 8);
		k.dotWhite = new Texture2D(8, 8);
		return k;
	}

	static void Growth()
	{
		Widgets();
		GrowthSceneControl c = Add<GrowthSceneControl>("_SceneController", null);
		c.collagenNetObject = MegaObj("CollagenTuch1", null);
		c.cancerCellsRootObject = Group("Tumor", "cancer_cell_", 5);
		c.healthyCell = Obj("healthy_cell", null, typeof(MeshRenderer)).renderer;
		c.kollagenaseLittle = Kollagenase();
		c.cancerCellMarker = Labelled<Marker>("CancerCellMarker", "cancer_cells");
		c.collagenMarker = Labelled<Marker>("CollagenMarker", "collagen_fibers");
		c.pacmanMarker = Labelled<Marker>("PacmanMarker", "collagenases");

		// the collagenases on the collagen, as many as the controller sets (ParticleBillboardStarEmitter.numPacmans),
		// drawn through "BillboardsPacMan"
		c.collagenNetObject.GetComponent<MeshFilter>().sharedMesh = Triangle();
		ParticleBillboardStarEmitter pacmans = Add<ParticleBillboardStarEmitter>("PacmanAndLysinEmitter", null);
		pacmans.billboardObject = Obj("BillboardsPacMan", null, typeof(ParticleBillboards));
		pacmans.collisionObject = c.collagenNetObject;
		pacmans.PacmansOnSurfaceControl = true;
		c.pacmanAndLysinEmitter = pacmans.gameObject;
	}
}
