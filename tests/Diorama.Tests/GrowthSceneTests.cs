/*
 * Drives the growth scene as a user would. Start boots a fresh player into it with the start
 * dialogs closed, and a test can optionally add objects whenever a scene is built. The helpers
 * find drawn controls by style, text and owner, and turn GUI positions, with y from the top, into
 * screen positions. The tests move the micronutrient supply, the camera and the markers, then
 * check the scene's state, animation times, renderers and GUI. The delayed supply and the growth
 * rounds advance only as frames run, so tests either run a set number of frames or poll with
 * RunUntil.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The growth scene as the Player builds it, driven through the user's mouse, keys and micronutrient slider.
public class GrowthSceneTests
{
	// A first start into the growth scene; the sketch palette, the welcome screen, the update notice and the news are closed.
	static GrowthSceneControl Start(Action<string> sceneExtra = null)
	{
		Engine.Fresh();
		// Wraps the standard builder so that the extra runs after every scene it builds. The extra
		// receives the scene name and must filter by it.
		if (sceneExtra != null) Host.sceneBuilder = name => { Scenes.Build(name); sceneExtra(name); };
		Engine.Boot();
		Engine.CloseDialogs();
		// The cast holds because the player's start scene is the growth scene.
		return (GrowthSceneControl)SceneController.instance;
	}

	static GUIRecord Find(string styleOrText, string owner = null)
	{
		foreach (GUIRecord r in Host.Controls)
			if ((r.style == styleOrText || r.text == styleOrText) && (owner == null || r.owner == owner)) return r;
		return null;
	}

	static int Count(string style)
	{
		int n = 0;
		foreach (GUIRecord r in Host.Controls) if (r.style == style) n++;
		return n;
	}

	static Vector2 At(string styleOrText, string owner = null) { return Find(styleOrText, owner).rect.Value.center; }

	// The mouse in GUI pixels (y from the top), one frame.
	static void Mouse(Vector2 at, bool held)
	{
		// GUI y runs down from the top while the mouse y runs up from the bottom, hence the flip
		// through Screen.height.
		Host.SetMousePosition(at.x, Screen.height - at.y);
		Host.SetMouseButton(0, held);
		Host.Frame();
	}

	static void Click(Vector2 at)
	{
		Mouse(at, true);
		Mouse(at, false);
	}

	// Drags the slider's thumb to the given supply.
	static void Supply(float value)
	{
		Rect thumb = Find("sliderThumb").rect.Value, track = Find("micronutrientSliderBackground").rect.Value;
		// For example, with a track 200 wide and a thumb 20 wide, a supply of 60 puts the thumb's
		// left edge at track.x + 108. The drag then moves the centre by the same offset as the
		// left edge.
		float x = track.x + (track.width - thumb.width) * value / 100f;
		Engine.Drag(thumb.center, thumb.center + new Vector2(x - thumb.x, 0f));
	}

	static void ShowSlider()
	{
		Click(At("switcherBackground", "MicroNutrientSwitcher"));
		// Clicking the switcher reveals the slider, and the frames let it appear before it is
		// looked up.
		Host.RunFrames(30);
	}

	static void RunUntil(Func<bool> done)
	{
		// Capped at 10000 frames. The final assert fails the test if the condition never held.
		for (int i = 0; i < 10000 && !done(); i++) Host.Frame();
		Assert.True(done());
	}

	// The alpha of the camera blend's tint (the code sets it and never reads it back: the stand-in keeps it unexposed).
	static float Tint(GameObject blend)
	{
		FieldInfo properties = typeof(Material).GetField("properties", BindingFlags.NonPublic | BindingFlags.Instance);
		return ((Color)((Dictionary<string, object>)properties.GetValue(blend.renderer.material))["_TintColor"]).a;
	}

	[Fact]
	public void SwitcherShowsTheSliderThatSetsTheSupplyAtOnceAndDelayedAndThePoolShowsItsLevel()
	{
		Start();
		Assert.True(Engine.Shows("low"));
		Assert.Null(Find("sliderThumb"));

		ShowSlider();
		Supply(60);
		Assert.Equal(60f, MicroNutrientSlider.actualValue, 1);
		Assert.True(Engine.Shows("medium"));
		// the delayed value follows 200 fixed steps later, at most 10 a second
		Host.RunFrames(180);
		// At 60 frames a second, 180 frames are 3 s, short of the 4 s delay, so the delayed value
		// is still the start value 10. Sixty more frames reach the delay, and the value starts to
		// climb.
		Assert.Equal(10f, MicroNutrientSlider.delayedValue);
		Host.RunFrames(60);
		Assert.InRange(MicroNutrientSlider.delayedValue, 10.5f, 20f);

		// The + and - buttons step the actual supply by one.
		Click(At("+"));
		Assert.Equal(61f, MicroNutrientSlider.actualValue, 1);
		Click(At("-"));
		Click(At("-"));
		Assert.Equal(59f, MicroNutrientSlider.actualValue, 1);

		Supply(90);
		Assert.True(Engine.Shows("optimal"));
		// Hiding the widgets removes the slider from the GUI. Showing them again restores it with
		// the supply unchanged.
		CancerWidgetManager.instance.HideWidgets();
		Host.RunFrames(60);
		Assert.Null(Find("sliderThumb"));
		CancerWidgetManager.instance.ShowWidgets();
		Host.RunFrames(60);
		Assert.NotNull(Find("sliderThumb"));
		Assert.Equal(90f, MicroNutrientSlider.actualValue, 1);
	}

	// The slider's delay buffer fills at every fixed step (0.02 s of scene time): the delayed supply follows 200 steps, 4 s,
	// later; held fast forward runs four times the scene time a frame, so 60 frames.
	[Fact]
	public void DelayedSupplyFollowsFourSecondsOfSceneTimeLaterAlsoUnderFastForward()
	{
		Start();
		// The button is held down and never released, so fast forward stays on during the frames
		// below.
		Mouse(At("fastForward"), true);
		// Setting sliderValue directly changes the supply without a drag.
		MicroNutrientSlider.instance.sliderValue = 60f;
		// At four times the scene time, 58 frames are about 3.87 s, still under the 4 s delay.
		// Four more frames, about 4.13 s in all, pass the 200th step.
		Host.RunFrames(58);
		Assert.Equal(10f, MicroNutrientSlider.delayedValue);
		Host.RunFrames(4);
		Assert.True(MicroNutrientSlider.delayedValue > 10f);
	}

	[Fact]
	public void TumourGrowsRoundByRoundUntilAHighSupplyCollapsesItAndRestartResetsIt()
	{
		GrowthSceneControl scene = Start();
		// The stage of growth is read from the time of these point caches.
		MegaPointCache cell = Host.FindAny("cancer_cell_1").GetComponent<MegaPointCache>();
		MegaPointCache collagen = scene.collagenNetObject.GetComponent<MegaPointCache>();

		RunUntil(() => scene.growthRound == 1 && scene.growthState == GrowthSceneControl.GROWTH_STATES.DELAY);
		Assert.Equal(5f, cell.time, 3);
		Assert.Equal(5.16f, collagen.time, 3);
		Assert.Equal(200, ParticleBillboardStarEmitter.numPacmans);
		Assert.True(scene.healthyCell.enabled);

		ShowSlider();
		// A supply of 95 lets both values reach at least 85, so apoptosis follows and the scene
		// runs on to its end.
		Supply(95);
		RunUntil(() => scene.state == GrowthSceneControl.STATES.SZENENENDE);
		Host.RunFrames(30);
		foreach (MeshRenderer r in scene.cancerCellsRootObject.GetComponentsInChildren<MeshRenderer>()) Assert.False(r.enabled);
		Assert.False(scene.collagenNetObject.renderer.enabled);
		Assert.Equal(0, ParticleBillboardStarEmitter.numPacmans);
		Assert.True(MicroNutrientSlider.instance.disabled && MicroNutrientSwitcher.instance.disabled);
		Assert.False(Find("+").enabled);
		Assert.True(MainInfoBox.instance.highlightResetButton);
		Assert.Equal(3, Count("iconHead"));

		Click(At("restart"));
		// Restart takes effect within a single frame.
		Host.Frame();
		Assert.Equal(GrowthSceneControl.STATES.PRE_DELAY, scene.state);
		Assert.Equal(0.8f, cell.time, 3);
		Assert.True(Host.FindAny("cancer_cell_1").renderer.enabled && scene.collagenNetObject.renderer.enabled);
		Assert.Equal(10f, MicroNutrientSlider.actualValue);
		Assert.False(MicroNutrientSlider.instance.disabled || MicroNutrientSwitcher.instance.disabled);
		Assert.False(MainInfoBox.instance.highlightResetButton);
	}

	[Fact]
	public void CollagenAndCollagenasesFollowTheDelayedSupplyAndApoptosisNeedsBothValuesAtLeast85()
	{
		GrowthSceneControl scene = Start();
		ShowSlider();
		Supply(60);
		// Polls until the delayed value has caught up, then gives collagen and collagenases 900
		// frames to settle. At a supply of 60 the collagen fade settles at 0.6.
		RunUntil(() => MicroNutrientSlider.delayedValue >= 59.99f);
		Host.RunFrames(900);
		Assert.InRange(scene.collagenNetObject.renderer.material.GetFloat("_fade"), 0.599f, 0.601f);
		Assert.Equal(55, ParticleBillboardStarEmitter.numPacmans);
		Assert.Equal(55, Host.FindAny("BillboardsPacMan").GetComponent<ParticleBillboards>().NumBillboardsRendered);
		Assert.Equal(0, scene.growthRound);
		Assert.Equal(GrowthSceneControl.GROWTH_STATES.DELAY, scene.growthState);
		// At a supply of 60 the tumour stays in round 0's delay phase.
		Assert.Equal(3f, Host.FindAny("cancer_cell_1").GetComponent<MegaPointCache>().time, 3);

		// the actual supply at 95 while the delayed one is still below 85: no apoptosis
		Supply(95);
		// 240 frames are exactly the 4 s delay, so the delayed value has only started rising from
		// 60 when the actual one is lowered.
		Host.RunFrames(240);
		Supply(70);
		Assert.False(MicroNutrientSlider.instance.disabled);
		// the delayed supply passes 85 after the actual one went back to 70: none either
		RunUntil(() => MicroNutrientSlider.delayedValue >= 85f);
		Host.Frame();
		Assert.False(MicroNutrientSlider.instance.disabled);
		Assert.True(scene.pacmanMarker.close);
		Assert.NotEqual(0, ParticleBillboardStarEmitter.numPacmans);

		// both at least 85
		Supply(95);
		Host.Frame();
		Assert.True(MicroNutrientSlider.instance.disabled && MicroNutrientSwitcher.instance.disabled);
		Assert.Equal(GrowthSceneControl.STATES.APOPTOSE, scene.state);
	}

	[Fact]
	public void MarkersProjectTheirPlaceShowTheirTermOnClickAndHideOffScreenOrWhenSwitchedOff()
	{
		GrowthSceneControl scene = Start();
		Assert.Equal(3, Count("iconNormal"));
		Assert.Equal(640f, Find("iconNormal").rect.Value.x, 2);
		Assert.Equal(344f, Find("iconNormal").rect.Value.y, 2);

		// Pressing a marker's term shows a headline with that term.
		Assert.True(Host.Press("Collagen fibres"));
		Host.RunFrames(3);
		Assert.Contains(Host.Controls, r => r.style == "headline" && r.text == "Collagen fibres");

		// Moving the marker far to the side takes it off screen, so one icon fewer is drawn.
		scene.pacmanMarker.transform.position = new Vector3(30f, 0f, 0f);
		Host.RunFrames(20);
		Assert.Equal(2, Count("iconNormal"));
		scene.pacmanMarker.transform.position = Vector3.zero;

		Click(At("markerAll"));
		Host.RunFrames(20);
		// After a click on markerAll no marker icons are drawn; markerNone brings all three back.
		Assert.Equal(0, Count("iconNormal"));
		Click(At("markerNone"));
		Host.RunFrames(20);
		Assert.Equal(3, Count("iconNormal"));
	}

	[Fact]
	public void EventMarkerDispatchesItsEventFromItsButtonAndVertexMarkerFollowsItsVertex()
	{
		Start();
		// An event marker made at run time: clicking its icon only opens its info, and only the
		// button inside that info dispatches the named event.
		EventMarker zoom = new GameObject("ZoomMarker").AddComponent<EventMarker>();
		zoom.transform.position = new Vector3(3f, 2f, 0f);
		zoom.xmlID = "collagenases";
		zoom.eventName = "Intermezzo";
		int dispatched = 0;
		EventDispatcher.AddEventListener("Intermezzo", e => dispatched++);
		Host.RunFrames(30);

		Click(At("iconNormal", "EventMarker"));
		Host.RunFrames(30);
		Assert.Equal(0, dispatched);
		Assert.Contains(Host.Controls, r => r.style == "headline" && r.text == "Collagenases");
		Click(At("normalButton", "EventMarker"));
		Assert.Equal(1, dispatched);

		GameObject cell = Host.FindAny("cancer_cell_2");
		cell.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(1f, 2f, 3f) } };
		VertexControlledMarker label = new GameObject("CellLabel").AddComponent<VertexControlledMarker>();
		label.meshGameObject = cell;
		label.vertexNumber = 5;
		label.distance = new Vector3(0f, 0.1f, 0f);
		cell.transform.position = new Vector3(1f, 0f, 0f);
		Host.Frame();
		// With the cell at (1,0,0), the label sits at (2,2.1,3): the cell position plus the vertex
		// (1,2,3) plus the distance (0,0.1,0).
		Assert.True(Vector3.Distance(new Vector3(2f, 2.1f, 3f), label.transform.position) < 1e-4f);
		cell.transform.position = new Vector3(-1f, 0f, 0f);
		Host.Frame();
		Assert.True(Vector3.Distance(new Vector3(0f, 2.1f, 3f), label.transform.position) < 1e-4f);
	}

	[Fact]
	public void MouseDragScrollAndKeysMoveTheCameraWithinItsLimits()
	{
		Start();
		CameraControl cam = CameraControl.instance;
		Vector2 free = new Vector2(300f, 300f);

		// A horizontal drag in an empty part of the view orbits the camera, and the distance to
		// the centre stays at the zoom of 10.
		Engine.Drag(free, free + new Vector2(100f, 0f));
		Host.RunFrames(60);
		Assert.InRange(cam.rotation.x, 20f, 90f);
		Assert.Equal(10f, Vector3.Distance(cam.transform.position, cam.center), 3);

		Host.SetAxis("Mouse ScrollWheel", 1f);
		Host.Frame();
		Assert.Equal(9f, cam.zoom);
		for (int i = 0; i < 5; i++) { Host.SetAxis("Mouse ScrollWheel", -1f); Host.Frame(); }
		Assert.Equal(20f, cam.zoom);

		// After typing z, a drag changes the zoom rather than the rotation.
		Host.TypeString("z");
		Host.Frame();
		Engine.Drag(free, free + new Vector2(50f, 0f));
		Assert.InRange(cam.zoom, 15f, 19f);

		// After typing space, the two long leftward drags push the pan to its limit, which ends
		// equal to the zoom.
		for (int i = 0; i < 2; i++)
		{
			Host.TypeString(" ");
			Host.Frame();
			Engine.Drag(new Vector2(700f, 300f), new Vector2(100f, 300f));
		}
		Host.RunFrames(60);
		Assert.Equal(cam.zoom, cam.drag.x, 3);

		Vector3 rotation = cam.rotation;
		// A drag that starts on a GUI icon must leave the camera rotation untouched.
		Engine.Drag(At("vitamineIconLow"), At("vitamineIconLow") + new Vector2(200f, -100f));
		Host.RunFrames(30);
		Assert.True(rotation == cam.rotation);
	}

	[Fact]
	public void CameraSetterPresetsLimitTheOrbitOrLetTheKeysFlyTheCamera()
	{
		Start(name =>
		{
			// The preset is added only when the growth scene is built, so it is in place when the
			// scene starts.
			if (name != DioramaInfo.SCENE_GROWTH) return;
			CameraSetter preset = new GameObject("CameraSetter").AddComponent<CameraSetter>();
			preset.zoom = 15f;
			preset.limitRotation = true;
			preset.rotationLimintMin = new Vector2(-20f, -10f);
			preset.rotationLimintMax = new Vector2(20f, 10f);
		});
		Assert.Equal(15f, CameraControl.instance.zoom);
		// A large drag would overshoot, but the rotation stops at the preset maxima of 20 and 10.
		Engine.Drag(new Vector2(100f, 300f), new Vector2(700f, 100f));
		Host.RunFrames(60);
		Assert.Equal(20f, CameraControl.instance.rotation.x, 3);
		Assert.Equal(10f, CameraControl.instance.rotation.y, 3);

		// A second start with the free camera type, where holding W flies the camera forward along
		// its view.
		Start(name => { if (name == DioramaInfo.SCENE_GROWTH) new GameObject("CameraSetter").AddComponent<CameraSetter>().cameraType = CoreCameraType.NO_CENTER_FREE; });
		Transform cam = CameraControl.instance.transform;
		Vector3 before = cam.position;
		Host.SetKey(KeyCode.W, true);
		Host.RunFrames(30);
		Host.SetKey(KeyCode.W, false);
		Host.Frame();
		Assert.True(Vector3.Dot(cam.position - before, cam.forward) > 0.5f);
	}

	[Fact]
	public void CameraFlightBlendsFullyAtItsEndThenCallsBackAndTheBackgroundFades()
	{
		Start();
		CameraControl cam = CameraControl.instance;
		bool arrived = false;
		// A two-second flight to a new rotation, zoom, drag and centre, with blending options of
		// black and 0.5.
		CameraMovement flight = new CameraMovement(2f);
		flight.SetGoalRotation(30f, 10f, 0f);
		flight.SetGoalZoom(15f);
		flight.SetGoalDrag(1f, 1f);
		flight.SetGoalCenter(1f, 2f, 3f);
		flight.SetBlendingOptions(false, Color.black, 0.5f);
		flight.callBackAction = () => arrived = true;
		flight.Play();

		Host.RunFrames(60);
		// During the flight the user can neither rotate nor zoom. After these 60 frames the blend
		// object does not exist yet.
		Assert.True(cam.lockRotation && cam.lockZoom);
		Assert.Null(Host.FindAny("coreCameraBlend(Clone)"));
		float tint = 0f;
		// The tint is sampled on each frame that the blend exists. Its last value before arrival
		// must be near the 0.5 set above.
		for (int i = 0; i < 120 && !arrived; i++)
		{
			Host.Frame();
			GameObject blend = Host.FindAny("coreCameraBlend(Clone)");
			if (blend != null) tint = Tint(blend);
		}
		Assert.True(arrived);
		Assert.InRange(tint, 0.45f, 0.5f);
		Assert.Equal(15f, cam.zoom);
		Assert.True(Vector3.Distance(new Vector3(1f, 2f, 3f), cam.center) < 1e-4f);
		Assert.False(cam.lockRotation || cam.lockZoom);
		Assert.Null(Host.FindAny("coreCameraBlend(Clone)"));

		Background.instance.gameObject.SendMessage("StartFadeOut", 0.5f);
		// Each fade is given 0.5 s, which fits within the 40 frames, about 0.67 s, run after it.
		Host.RunFrames(40);
		Assert.True(Background.instance.renderer.enabled);
		Assert.Equal(1f, Background.instance.renderer.material.GetFloat("_fade"), 3);
		Background.instance.StartFadeIn(0.5f);
		Host.RunFrames(40);
		Assert.False(Background.instance.renderer.enabled);
	}

	[Fact]
	public void ASecondFlightTakesOverFromTheRunningOneAndEndsAtItsGoal()
	{
		Start();
		CameraControl cam = CameraControl.instance;
		CameraMovement first = new CameraMovement(2f);
		first.SetGoalZoom(30f);
		first.Play();
		Host.RunFrames(30);
		// The zoom partway through the first flight.
		float zoom = cam.zoom;

		CameraMovement second = new CameraMovement(1f);
		second.SetGoalZoom(15f);
		// The second flight starts from the current zoom. One frame later the zoom lies between
		// its goal and the midway value, instead of jumping.
		second.Play();
		Host.Frame();
		Assert.InRange(cam.zoom, 15f, zoom);
		// 150 frames outlast the second flight's 1 s, after which the zoom is at its goal and no
		// longer locked.
		Host.RunFrames(150);
		Assert.Equal(15f, cam.zoom);
		Assert.False(cam.lockZoom);
	}
}
