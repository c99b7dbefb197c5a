/*
 * Builds the tutorial scene around one TutorialSceneAnimation: its fields receive blank scene
 * objects and fresh materials, and the trails and molecule objects are built first so they can be
 * handed to it. Their parts (the trail, the atom and the joints) are made with Asset, so they stay
 * out of the scene until instantiated. A fractal cube, a CameraSetter and seven markers complete
 * the scene, the last three of them vertex-controlled.
 */
using UnityEngine;

public static partial class Scenes
{
	// The tutorial's sample scenes: what TutorialSceneAnimation stages (logo, figure, heart, molecule, trails, fractal cube, particles), its markers and its camera setting.
	static void TutorialScene()
	{
		TutorialSceneAnimation a = Add<TutorialSceneAnimation>("TutorialSceneAnimation", null);
		a.logoEffect = Obj("Logo", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(LogoEffect)).GetComponent<LogoEffect>();
		a.logoEffect.mat1 = new Material();
		a.logoEffect.mat2 = new Material();
		a.coreSphere = Obj("CoreSphere", null, typeof(MeshRenderer));
		a.figureHead = Obj("FigureHead", null, typeof(MeshRenderer));
		a.figureBody = Obj("FigureBody", null, typeof(MeshRenderer));
		a.figureHeart = Obj("FigureHeart", null);
		a.figureOpaque = new Material();
		a.figureTransparent = new Material();
		a.transparentX = Obj("TransparentX", null, typeof(MeshRenderer));
		a.coreSphereNormal2 = new Material();
		a.coreSphereDetail2 = new Material();
		a.coreSphereMoreDetail2 = new Material();
		a.xDetail1 = new Material();
		a.xDetail2 = new Material();
		a.xMoreDetail2 = new Material();

		HelpTrails trails = Add<HelpTrails>("HelpTrails", null);
		trails.trailObject = Asset("HelpTrail");
		GameObject trail = Asset("Trail", typeof(TrailRenderer));
		// The Trail prefab becomes a child of the HelpTrail prefab, and the HelpTrail component
		// added next refers to that child's transform.
		trail.transform.parent = trails.trailObject.transform;
		trails.trailObject.AddComponent<HelpTrail>().trail = trail.transform;
		a.trails = trails.gameObject;

		VitamineBuilder molecule = Add<VitamineBuilder>("Molecule", null);
		molecule.atom = Asset("Atom", typeof(MeshFilter), typeof(MeshRenderer), typeof(Rigidbody));
		// A Vector3[1] holds one zero vector, so the atom's mesh has a single vertex at the origin
		// rather than none.
		molecule.atom.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[1] };
		molecule.joint = Asset("Joint", typeof(LineRenderer));
		molecule.doubleJoint = Asset("DoubleJoint", typeof(LineRenderer));
		// Three fresh materials, with nothing set on them.
		molecule.materials = new[] { new Material(), new Material(), new Material() };
		a.molecule = molecule.gameObject;
		a.moleculeParticles = Obj("MoleculeParticles", null, typeof(ParticleEmitter), typeof(TutorialVitamineParticleEmitter));
		a.particleSystemFlakes = Obj("ParticleSystemFlakes", null, typeof(ParticleSystem));
		a.particleSystemMolecules = Obj("ParticleSystemMolecules", null, typeof(ParticleSystem));
		Obj("FractalCube", null, typeof(FractalCube));
		Add<CameraSetter>("CameraSetter", null).cameraType = CoreCameraType.AROUND_CENTER_FREE;

		a.marker_logo = Labelled<Marker>("MarkerLogo", "core_tutorial_logo");
		a.marker_body = Labelled<Marker>("MarkerBody", "core_tutorial_body");
		a.marker_heart = Labelled<Marker>("MarkerHeart", "core_tutorial_heart");
		a.marker_molecules = Labelled<Marker>("MarkerMolecules", "core_tutorial_molecules");
		// The three atom markers are VertexControlledMarker, which Labelled accepts only because
		// that type derives from Marker.
		a.marker_carbon = Labelled<VertexControlledMarker>("MarkerCarbon", "core_tutorial_carbon");
		a.marker_hydrogen = Labelled<VertexControlledMarker>("MarkerHydrogen", "core_tutorial_hydrogen");
		a.marker_oxygen = Labelled<VertexControlledMarker>("MarkerOxygen", "core_tutorial_oxygen");
	}
}
