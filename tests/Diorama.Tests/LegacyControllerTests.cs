/*
 * Drives two scene controllers, an apoptosis loop and a cell-mutation loop, through host frames
 * and checks their states, cache times, renderer switches, log lines and bridge variables. Builder
 * helpers create named objects with the components the controllers look up, and set public fields
 * directly or through Wire. Load resets the engine, marks the welcome screen as dismissed and
 * routes the host's scene load through a builder, returning the controller that builder made.
 * Supply writes the slider value into a private field of a bridge variable, and Refused, Logged
 * and Fade read results back from the host's errors, log and materials.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The legacy controllers (D9): no Player scene loads them, so each test builds their scene as Unity held it: the
// GlobalControl object (Scenes.Build), then blank placeholders named as the code finds them, wired as the code gets them.
public class LegacyControllerTests
{
	/// <summary>
	/// Adds each listed component in order; a null parent leaves the object at the scene root.
	/// </summary>
	static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// A mesh object animated by a MegaFiers point cache.
	static GameObject MegaObj(string name, Transform parent)
	{
		// The filter gets an empty mesh instance instead of none.
		GameObject go = Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(MegaPointCache), typeof(MegaModifyObject), typeof(MegaNoise));
		go.GetComponent<MeshFilter>().sharedMesh = new Mesh();
		return go;
	}

	/// <summary>
	/// Creates a root with count animated children named root_1 to root_count, e.g.
	/// Group("Wachstum", 2) gives Wachstum_1 and Wachstum_2; a count of 0 gives a bare root.
	/// </summary>
	static GameObject Group(string name, int count)
	{
		GameObject root = Obj(name, null);
		for (int i = 1; i <= count; i++) MegaObj(name + "_" + i, root.transform);
		return root;
	}

	// A collagen net the pacmans settle on (the emitter picks points on its triangles).
	static GameObject Collagen(string name)
	{
		GameObject go = Obj(name, null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
		Mesh mesh = new Mesh();
		// One triangle in the XZ plane with upward normals.
		mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
		mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up };
		mesh.triangles = new[] { 0, 1, 2 };
		go.GetComponent<MeshFilter>().sharedMesh = mesh;
		return go;
	}

	static GameObject Asset(string name, Type component)
	{
		// Unlike Obj, the object comes from Host.NewAsset and gets a single component.
		GameObject go = Host.NewAsset(name);
		go.AddComponent(component);
		return go;
	}

	static KollagenaseAnim Kollagenase()
	{
		KollagenaseAnim k = Obj("KollagenaseLittle", null, typeof(KollagenaseAnim)).GetComponent<KollagenaseAnim>();
		// The three strands of each kind share one object, so all three fields point at the same
		// holder.
		k.strang1Static = k.strang2Static = k.strang3Static = Asset("strangStatic", typeof(Animation));
		k.strang1Kaputt = k.strang2Kaputt = k.strang3Kaputt = Asset("strangKaputt", typeof(Animation));
		k.strang1Erhalten = k.strang2Erhalten = k.strang3Erhalten = Asset("strangErhalten", typeof(Animation));
		k.collagenBackground = Asset("collagenBackground", typeof(MeshRenderer));
		k.cam = Obj("KollagenaseCamera", null, typeof(Camera)).transform;
		// Both particle systems are children of the collagenase object and are read through the
		// legacy particleSystem accessor.
		k.lysinParticleEmitter = Obj("LysinParticles", k.transform, typeof(ParticleSystem)).particleSystem;
		k.pacmanParticleEmitter = Obj("PacmanParticles", k.transform, typeof(ParticleSystem)).particleSystem;
		return k;
	}

	/// <summary>
	/// GetField without binding flags finds only public fields, so a misspelt or non-public name
	/// gives null and SetValue then throws a NullReferenceException.
	/// </summary>
	static void Wire(object target, string field, object value) { target.GetType().GetField(field).SetValue(target, value); }

	// An emitter component on go, drawing through the billboard holder.
	static T Emitter<T>(GameObject go, GameObject billboards) where T : Component
	{
		// Reuses a component of type T already on the object, so two calls for the same type on
		// one object wire the same instance.
		T e = go.GetComponent<T>() ?? go.AddComponent<T>();
		Wire(e, "billboardObject", billboards);
		return e;
	}

	static NaehrstoffeEmitter Nutrients(GameObject billboards)
	{
		NaehrstoffeEmitter n = Emitter<NaehrstoffeEmitter>(Obj("EmmiterNurtient", null), billboards);
		n.spline = Obj("NutrientSpline", null);
		Obj("node1", n.spline.transform);
		Obj("node2", n.spline.transform).transform.position = Vector3.up;
		return n;
	}

	static ApoptoseControll BuildApoptose()
	{
		Obj("CancerWidgetManager", null, typeof(CancerWidgetManager));
		GameObject billboards = Obj("Billboards", null, typeof(ParticleBillboards));
		MegaObj("wanderzelle_07", null);
		MegaObj("K_02_013", null);
		MegaObj("K_02_017", null);
		MegaObj("K_02_018", null);
		Emitter<MetastaticPacmanEmmiter>(Obj("Emmiter", null), billboards);
		Obj("EmmiterTarget", null);
		// This object carries SetPacman, a star emitter and a lysine emitter, the last two drawing
		// through the same billboard holder.
		GameObject regulated = Obj("EmmiterRegulated", null, typeof(SetPacman));
		Emitter<ParticleBillboardStarEmitter>(regulated, billboards);
		Emitter<LysinEmitter>(regulated, billboards);
		Nutrients(billboards);
		Obj("CollagenTuch1", null, typeof(MeshRenderer));
		Obj("kappilare_loch", null, typeof(MeshRenderer));
		GameObject toCapillary = Obj("ToKapillareEmitter", null, typeof(MeshRenderer));
		// The capillary emitter's Emitter field points back at its own object.
		Emitter<ParabolicPacmanEmmiter>(toCapillary, billboards).Emitter = toCapillary;
		Emitter<LysinEmitter>(toCapillary, billboards);
		Obj("Attractor0", null, typeof(MeshRenderer));
		Obj("Rote Erythrozyt Main", null, typeof(ParticleSystem));
		Obj("Screen Fader", null);
		Obj("ZoomMarker", null);

		GameObject controller = Obj("_SceneController", null);
		ControlWanderZelleApoptose wander = controller.AddComponent<ControlWanderZelleApoptose>();
		wander.CollagenMainGameObject1 = Collagen("CollagenMain1");
		wander.CollagenMainGameObject2 = Collagen("CollagenMain2");
		wander.buffer = Obj("ValueBuffer", null, typeof(ValueBuffer)).GetComponent<ValueBuffer>();
		wander.micronutrientSender = Obj("MicronutrientSender", null);

		// Added after ControlWanderZelleApoptose on the same object; the reset test reaches the
		// wander component from this controller with GetComponent.
		ApoptoseControll c = controller.AddComponent<ApoptoseControll>();
		c.krebszellenRootObject = Group("Krebszellen", 2);
		c.uebergangsRootObject = Group("Uebergang", 2);
		c.wachstumsRootObject = Group("Wachstum", 2);
		c.metastasenTeilungRootObject = Group("MetastasenTeilung", 2);
		// Found by name, so this is the wanderzelle_07 object created above rather than a new one.
		c.wanderzelleObject = GameObject.Find("wanderzelle_07");
		c.cappilar1RootObject = Group("Kappilare1", 1);
		c.cappilar2RootObject = Group("Kappilare2", 1);
		c.kollagenSmall = Obj("KollagenSmall", null, typeof(MeshRenderer));
		c.kollagenLarge = Obj("KollagenLarge", null, typeof(MeshRenderer));
		c.zellblockLinksRoot = Group("ZellblockLinks", 2);
		c.zellblockRechtsRoot = Group("ZellblockRechts", 2);
		// Only the left block's caches start animated; the pause test watches this flag turn false
		// while paused and true again after.
		foreach (MegaPointCache block in c.zellblockLinksRoot.GetComponentsInChildren<MegaPointCache>()) block.animated = true;
		c.kollagenaseLittle = Kollagenase();
		// These timings set the length of each round, and the frame counts in the tests below
		// depend on them; longer timings need larger counts.
		c.preDelay = 1f;
		c.uebergangsAnimDuration = 2f;
		c.wachstumsAnimDuration = 2f;
		c.kollagenBlendDuration = 1f;
		return c;
	}

	static ControlMimounScript BuildMimoun()
	{
		ControlMimounScript c = Obj("CellControl", null, typeof(ControlMimounScript)).GetComponent<ControlMimounScript>();
		c.ne = Nutrients(Obj("Billboards", null, typeof(ParticleBillboards)));
		c.buffer = Obj("ValueBuffer", null, typeof(ValueBuffer)).GetComponent<ValueBuffer>();
		c.micronutrientSender = Obj("MicronutrientSender", null);
		c.speed = 1f;
		// Only the first and third timing sets are written here, paired per phase: waber 1, mutate
		// 2, stop 3, dissolve 4, with a loop of 6.
		c.wabertime1 = c.wabertime3 = 1f;
		c.mutatetime1 = c.mutatetime3 = 2f;
		c.stoptime1 = c.stoptime3 = 3f;
		c.disolvetime1 = c.disolvetime3 = 4f;
		c.looptime = 6f;
		// Each block gets two plain members, a Cell with a melt modifier, a mutant and a hide
		// object; Wire writes them into the numbered fields by name, e.g. mpc2 gets Cell2's
		// MegaPointCache.
		for (int i = 1; i <= 3; i++)
		{
			GameObject block = Group("CellBlock" + i, 2);
			GameObject cell = MegaObj("Cell" + i, block.transform);
			cell.AddComponent<MegaMelt>();
			Wire(c, "cellBlock" + i, block);
			Wire(c, "cancerCell" + i, cell.AddComponent<TextureChanger>());
			Wire(c, "mpc" + i, cell.GetComponent<MegaPointCache>());
			Wire(c, "mn" + i, cell.GetComponent<MegaNoise>());
			Wire(c, "mm" + i, cell.GetComponent<MegaMelt>());
			Wire(c, "mutantCell" + i, Obj("Mutant" + i, block.transform, typeof(MeshRenderer), typeof(TextureChanger)).GetComponent<TextureChanger>());
			Wire(c, "hideCell" + i, Obj("Hide" + i, block.transform, typeof(MeshRenderer), typeof(VisibilityChanger)).GetComponent<VisibilityChanger>());
		}
		return c;
	}

	// A new start (the welcome screen already dismissed for good) into the scene the builder makes.
	static T Load<T>(Func<T> build) where T : Component
	{
		// Fresh runs first, then the flag is written and the builder installed before LoadScene,
		// so the load finds both.
		Engine.Fresh();
		PlayerPrefsX.SetBool("dontShowWelcomeScreenV2", true);
		T built = null;
		// The builder runs inside the host's scene load, GlobalControl scene first and the test
		// objects after; built is captured by the lambda and stays null if the load never calls
		// it.
		Host.sceneBuilder = name => { Scenes.Build(name); built = build(); };
		Host.LoadScene("legacy_scene");
		return built;
	}

	// The micronutrient slider's side of the bridge (its script is not in the project: nothing else writes the value).
	static void Supply(float percent)
	{
		// floatValue is a private instance field, so it is written by reflection straight into the
		// variable, with no method of the variable called.
		FieldInfo value = typeof(CSInterfaceVariable).GetField("floatValue", BindingFlags.Instance | BindingFlags.NonPublic);
		value.SetValue(CSInterface.ConnectToVariable("microNutrient_sliderValue"), percent);
	}

	static bool Refused(string receiver)
	{
		// True if any host error reports a failed function call on exactly this class; the
		// trailing newline keeps a name from matching a longer class name that begins with it.
		return Host.errors.Exists(e => e.Contains("Failed to call function") && e.Contains("of class " + receiver + "\n"));
	}

	/// <summary>
	/// Index of the last log line containing the text, or -1 if none; comparing two indices checks
	/// that one state was entered after another.
	/// </summary>
	static int Logged(string line) { return Host.log.FindLastIndex(l => l.Contains(line)); }

	/// <summary>
	/// Throws IndexOutOfRangeException if the root has no MeshRenderer below it.
	/// </summary>
	static float Fade(GameObject root) { return root.GetComponentsInChildren<MeshRenderer>()[0].material.GetFloat("_fade"); }

	[Fact]
	public void ApoptosisLoopGrowsTheTumourWhileTheWanderingCellGoesRound()
	{
		ApoptoseControll control = Load(BuildApoptose);
		Host.SetKey(KeyCode.LeftShift, true);
		Host.RunFrames(420);

		Assert.Equal(ApoptoseControll.STATES.LEERLAUF, control.state);
		Assert.Equal(2f, control.uebergangsRootObject.GetComponentsInChildren<MegaPointCache>()[0].time);
		Assert.True(control.wachstumsRootObject.GetComponentsInChildren<MeshRenderer>()[0].enabled);
		Assert.True(control.kollagenLarge.renderer.enabled);
		Assert.False(control.kollagenSmall.renderer.enabled);
		Assert.True(Logged("NEW STATE = MOVE_TO_POS1") >= 0);
		Assert.True(Logged("NEW STATE = START") > Logged("NEW STATE = FINAL_EXIT_CAPILLARY"));
		// numPacmans is read through the type, so it is static state; the exact count depends on
		// the 420 frames and the timings set in BuildApoptose.
		Assert.Equal(1475, ParticleBillboardStarEmitter.numPacmans);
		Assert.Equal(8f, MicroNutrientSlider.instance.sliderValue);
		// None of these four classes may have refused a function call sent to it.
		foreach (string receiver in new[] { "MetastaticPacmanEmmiter", "ParticleBillboardStarEmitter", "SetPacman", "NaehrstoffeEmitter" })
			Assert.False(Refused(receiver), receiver);
		Assert.DoesNotContain(Host.errors, e => e.Contains("Exception"));
	}

	[Fact]
	public void MutationLoopTurnsTheCellBlocksCancerousOneAfterAnother()
	{
		ControlMimounScript c = Load(BuildMimoun);
		Host.RunFrames(390);

		Assert.True(c.cancerCell2.renderer.enabled);
		Assert.Equal(1f, c.cancerCell2.renderer.material.GetFloat("_texLerp"));
		Assert.Equal(1f, c.mutantCell2.renderer.material.GetFloat("_texLerp"));
		Assert.True(c.isBlocked2);
		Assert.Equal(-1f, c.timer2);
		Assert.InRange(c.timer1, 0f, 1f);
		Assert.Equal(-1f, c.timer3);
		Assert.True(c.cellBlock1.GetComponentsInChildren<MegaPointCache>()[0].animated);

		Host.RunFrames(360);
		Assert.True(c.isBlocked1);
		Assert.True(c.cancerCell1.renderer.enabled);
		Assert.InRange(c.timer3, 0f, 1f);
		Assert.DoesNotContain(Host.errors, e => e.Contains("Exception"));
	}

	[Fact]
	public void OptimalSupplyCollapsesTheTumourAndResetStartsOver()
	{
		ApoptoseControll control = Load(BuildApoptose);
		CSInterfaceVariable changed = CSInterface.ConnectToVariable("microNutrient_sliderValueChanged");
		CSInterfaceVariable tip = CSInterface.ConnectToVariable("infoBoxTextSetter");
		Supply(100f);
		// Two change events at the same supply of 100: the tip flag is set after the first and
		// reads false after the second.
		changed.SetFunctionCall();
		Host.Frame();
		Assert.True(tip.GetFunctionCall());
		changed.SetFunctionCall();
		Host.Frame();
		Assert.False(tip.GetFunctionCall());

		// At most 1200 frames, stopping as soon as noCancer turns true; the assertion after it
		// fails if the limit is reached first.
		for (int i = 0; i < 1200 && !control.kollagenaseLittle.noCancer; i++) Host.Frame();
		Assert.True(control.kollagenaseLittle.noCancer);
		Assert.Equal(0f, Fade(control.krebszellenRootObject));
		Assert.InRange(control.cappilar1RootObject.GetComponentsInChildren<MegaPointCache>()[0].time, 0f, 11f);
		Assert.True(Logged("NEW STATE = ENCAPSULATE_CANCERBLOCK") >= 0);
		Assert.Equal(0, ParticleBillboardStarEmitter.numPacmans);

		// After a supply of 0 and resetScene, two frames restore the start values: fade 1,
		// waitForDeath 4 and a buffer of 8.
		Supply(0f);
		CSInterface.ConnectToVariable("resetScene").SetFunctionCall();
		Host.RunFrames(2);
		Assert.False(control.kollagenaseLittle.noCancer);
		Assert.Equal(1f, Fade(control.krebszellenRootObject));
		Assert.Equal(4f, control.waitForDeath);
		Assert.Equal(8, control.GetComponent<ControlWanderZelleApoptose>().buffer.buffer);
		Assert.True(Logged("NEW STATE = START") > Logged("NEW STATE = ENCAPSULATE_CANCERBLOCK"));
	}

	[Fact]
	public void PauseHoldsTheApoptosisLoopAndItsEmitters()
	{
		ApoptoseControll control = Load(BuildApoptose);
		Supply(30f);
		Host.RunFrames(30);
		CSInterfaceVariable pause = CSInterface.ConnectToVariable("pauseScene");
		MegaPointCache block = control.zellblockLinksRoot.GetComponentsInChildren<MegaPointCache>()[0];
		// While pauseScene is true the loop stays in PRE_DELAY and the left block's cache stops
		// animating; 540 running frames after release bring it round to LEERLAUF.
		pause.SetBoolean(true);
		Host.RunFrames(120);
		Assert.Equal(ApoptoseControll.STATES.PRE_DELAY, control.state);
		Assert.False(block.animated);

		pause.SetBoolean(false);
		Host.RunFrames(540);
		Assert.True(block.animated);
		Assert.Equal(ApoptoseControll.STATES.LEERLAUF, control.state);
		Assert.Equal(4f, control.waitForDeath);
		Assert.False(control.kollagenaseLittle.noCancer);

		// ValueBuffer.doPause is static; one frame after it is set, each emitter's own doPause
		// follows.
		ValueBuffer.doPause = true;
		Host.Frame();
		Assert.True(GameObject.Find("Emmiter").GetComponent<MetastaticPacmanEmmiter>().doPause);
		Assert.True(GameObject.Find("EmmiterRegulated").GetComponent<LysinEmitter>().doPause);
		Assert.True(GameObject.Find("ToKapillareEmitter").GetComponent<LysinEmitter>().doPause);
		Assert.DoesNotContain(Host.errors, e => e.Contains("akePause"));
	}

	[Fact]
	public void MutationLoopKeepsItsTimeOverPausesAndHealsAtHighSupply()
	{
		ControlMimounScript c = Load(BuildMimoun);
		Host.RunFrames(30);
		// Two cycles of 60 paused and 30 running frames: only the 90 running frames (30 + 2 × 30)
		// may advance timer2, which must land between 1.45 and 1.5.
		for (int i = 0; i < 2; i++)
		{
			ValueBuffer.doPause = true;
			Host.RunFrames(60);
			Assert.False(c.cellBlock2.GetComponentsInChildren<MegaPointCache>()[0].animated);
			ValueBuffer.doPause = false;
			Host.RunFrames(30);
		}
		Assert.InRange(c.timer2, 1.45f, 1.5f);

		Host.RunFrames(130);
		Assert.True(c.isBlocked2);
		// A one-frame pause and resume while block 2 is blocked must not set it moving or restart
		// its animation.
		ValueBuffer.doPause = true;
		Host.Frame();
		ValueBuffer.doPause = false;
		Host.Frame();
		Assert.False(c.isMoving2);
		Assert.False(c.cellBlock2.GetComponentsInChildren<MegaPointCache>()[0].animated);
		// A buffer of 90 brings cancerLevel to 0 within two frames, unblocking block 2 and putting
		// timer2 between 4 and 4.1.
		c.buffer.buffer = 90;
		Host.RunFrames(2);
		Assert.Equal(0, c.cancerLevel);
		Assert.False(c.isBlocked2);
		Assert.InRange(c.timer2, 4f, 4.1f);

		Host.RunFrames(320);
		Assert.False(c.cancerCell2.renderer.enabled);
		Assert.True(c.cancerCell1.renderer.enabled);
		Assert.Equal(0f, c.cancerCell1.renderer.material.GetFloat("_texLerp"));
		Assert.False(c.isBlocked1);
	}
}
