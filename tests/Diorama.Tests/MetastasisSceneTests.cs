/*
 * Plays the metastasis and apoptosis scenes in the booted program, loading them through the scene
 * manager, and checks the order of logged states, material fades, cache times, emitter settings
 * and markers as the micronutrient supply changes. Load returns the scene's controller once play
 * is clicked and the slider switched on. Both RunUntil overloads advance up to 6000 frames toward
 * a state or a condition and then one frame more. States reads state names from log lines after a
 * given index, so each test records the log length before a phase and compares only the states
 * entered since.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MetastasisSceneTests
{
	// Boots the program, moves to the scene as the navigator does, closes the sketch palette, plays it (the first start's
	// welcome screen paused the program) and switches the micronutrient slider on.
	static T Load<T>(string scene) where T : MetastaseSceneControl
	{
		Engine.Fresh();
		Engine.Boot();
		SceneManager.LoadNewScene(scene);
		// Waits up to 600 frames for the scene name, ending quietly if it never comes; the cast on
		// return throws InvalidCastException if the scene's controller is not a T.
		for (int i = 0; i < 600 && Application.loadedLevelName != scene; i++) Host.Frame();
		Host.RunFrames(30);
		Engine.CloseSketch();
		Click("play");
		Click("switcherBackground");
		return (T)SceneController.instance;
	}

	// The micronutrient supply the user sets with the slider.
	static void Supply(float value)
	{
		// Sets the instant value only; MicroNutrientSlider.delayedValue follows it over later
		// frames, which the encapsulation test waits for.
		MicroNutrientSlider.instance.sliderValue = value;
	}

	// ControlWanderZelle logs each state it enters.
	static List<string> States(int from)
	{
		List<string> states = new List<string>();
		for (int i = from; i < Host.log.Count; i++)
			if (Host.log[i].StartsWith(" NEW STATE = ")) states.Add(Host.log[i].Substring(13));
		return states;
	}

	// Runs until the state is entered (its first frame included).
	static void RunUntil(string state)
	{
		int from = Host.log.Count;
		// States is rebuilt from the start index every frame; if the state is not entered within
		// 6000 frames, the Contains assertion fails.
		for (int i = 0; i < 6000 && !States(from).Contains(state); i++) Host.Frame();
		Assert.Contains(state, States(from));
		Host.Frame();
	}

	static void RunUntil(System.Func<bool> done)
	{
		// The condition is evaluated once more for the assertion after the loop.
		for (int i = 0; i < 6000 && !done(); i++) Host.Frame();
		Assert.True(done());
		Host.Frame();
	}

	static T Get<T>(string name) where T : Component
	{
		return Host.FindAny(name).GetComponent<T>();
	}

	// the zoom marker's text, then its camera icon: the first click makes it clickable, the second flies into the intermezzo
	static void EnterIntermezzo()
	{
		Assert.True(Host.Press("Collagenases up close"));
		Host.RunFrames(10);
		// The icon is looked up after 10 frames of drawing; First throws if no control has that
		// text, and Value throws if its rect is unset.
		Rect camera = Host.Controls.First(r => r.text == "icon_marker_camera").rect.Value;
		Engine.Click(camera);
		Engine.Click(camera);
		RunUntil("RUN_INTERMEZZO");
		// 60 frames after RUN_INTERMEZZO let the intermezzo start before the caller checks it.
		Host.RunFrames(60);
	}

	static void Click(string style)
	{
		// First throws InvalidOperationException if no control of that style was recorded.
		Engine.Click(Host.Controls.First(r => r.style == style).rect.Value);
	}

	[Fact]
	public void MetastasisSceneLeadsTheWanderingCellThroughTheCollagenIntoTheCapillary()
	{
		MetastaseSceneControl c = Load<MetastaseSceneControl>(DioramaInfo.SCENE_METASTASIS);
		int from = Host.log.Count;

		RunUntil("ENROLL_WANDERZELL");
		// At the default supply, the collagen fade sits near 0.5 while the wandering cell is
		// enrolled, and the emitter spawns 18 at once.
		Assert.InRange(Get<MeshRenderer>("kollagen_krebs_set_03").material.GetFloat("_fade"), 0.49f, 0.51f);
		Assert.Equal(18, Get<MetastaticPacmanEmmiter>("Emmiter").numSimultanousSpawns);
		RunUntil("ENTER_CAPILLARY");
		// On entering the capillary, the wandering cell's cache is at a quarter of 8.1, i.e.
		// 2.025, to three decimals.
		Assert.Equal(8.1f * 0.25f, Get<MegaPointCache>("wanderzelle_07").time, 3);
		Assert.Equal(50, Get<ParabolicPacmanEmmiter>("ToKapillareEmitter").PacmansOnSurfaceSollAmount);
		Host.RunFrames(60);
		Assert.False(c.cancerCellEnteringMarker.close);
		RunUntil("START");

		// A full round in order ends with START, after which the controller idles in LEERLAUF.
		Assert.Equal(new[] { "AFTER_ZELLTEILUNG", "EMMIT_PACMANS_TO_CELLWAND", "OPEN_HOLE", "ENROLL_WANDERZELL", "FADEIN_ZELLTUCH1",
			"EMMIT_PACMANS_TO_CELLWAND_TO_CAPILARE", "ENTER_CAPILLARY", "FINAL_EXIT_CAPILLARY", "START" }, States(from));
		Assert.Equal(MetastaseSceneControl.STATES.LEERLAUF, c.state);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ZoomMarkerEventFliesIntoTheCollagenaseIntermezzoAndBack()
	{
		MetastaseSceneControl c = Load<MetastaseSceneControl>(DioramaInfo.SCENE_METASTASIS);
		CSInterfaceVariable intermezzoActive = CSInterface.ConnectToVariable("intermezzoActive");
		RunUntil("EMMIT_PACMANS_TO_CELLWAND_TO_CAPILARE");
		Assert.False(c.zoomMarker.close);
		int from = Host.log.Count;

		EnterIntermezzo();

		// the intermezzo's controller started its collagenases, no lysine at a low supply; pause reaches both
		Assert.NotEqual(0, Get<ParticleBillboards>("IntermezzoBillboards").NumBillboardsRendered);
		Assert.Equal(0, Get<ParticleBillboards>("IntermezzoLysinBillboards").NumBillboardsRendered);
		Click("pause");
		Assert.True(Get<MetastaticPacmanEmmiter>("IntermezzoEmmiter").doPause && Get<LysinEmitter>("IntermezzoLysin").doPause);
		Click("play");
		Assert.True(intermezzoActive.GetBoolean());
		Assert.True(c.kollagenaseLittle.hide);
		Assert.True(c.cancerCellMarker.hide);
		Assert.True(c.intermezzoZelle.enabled);
		Assert.True(Host.IsActive(Host.FindAny("INTERMEZZO")));
		Assert.False(Host.IsActive(c.zoomMarker.gameObject));
		Assert.False(MicroNutrientSwitcher.instance.show);
		// In the intermezzo the main camera renders only layer 14 (1 << 14 = 16384); back in the
		// main scene the mask is -1, all bits set.
		Assert.Equal(1 << 14, Camera.main.cullingMask);

		RunUntil("ENTER_CAPILLARY");
		// The detour from the zoom marker to ENTER_CAPILLARY passes four intermezzo states.
		Assert.Equal(new[] { "ZOOM_TO_INTERMEZZO", "FADE_TO_INTERMEZZO", "RUN_INTERMEZZO", "FADE_TO_MAIN", "ENTER_CAPILLARY" }, States(from));
		Assert.False(intermezzoActive.GetBoolean());
		Assert.False(c.kollagenaseLittle.hide);
		Assert.False(c.cancerCellMarker.hide);
		Assert.False(Host.IsActive(Host.FindAny("INTERMEZZO")));
		Assert.True(MicroNutrientSwitcher.instance.show);
		Assert.Equal(-1, Camera.main.cullingMask);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void IntermezzoAtAHighSupplyBringsLysineAndShowsTheClothAsClosedAsInTheScene()
	{
		Load<MetastaseSceneControl>(DioramaInfo.SCENE_METASTASIS);
		RunUntil("ENROLL_WANDERZELL");
		// The supply rises after enrolment, and the test waits for the scene's cloth to reach fade
		// 1 before entering, so the intermezzo cloth must match it.
		Supply(60);
		RunUntil(() => Get<MeshRenderer>("CollagenTuch1").material.GetFloat("_fade") == 1f);

		EnterIntermezzo();
		Assert.NotEqual(0, Get<ParticleBillboards>("IntermezzoLysinBillboards").NumBillboardsRendered);
		Assert.Equal(1f, Get<MeshRenderer>("IntermezzoTuch").material.GetFloat("_fade"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ApoptosisSceneGrowsTheTumourInTwoRoundsThenTheCellsDie()
	{
		ApoptoseSceneControl c = Load<ApoptoseSceneControl>(DioramaInfo.SCENE_APOPTOSIS);

		RunUntil(() => c.cellGrowthState == ApoptoseSceneControl.CELL_GROWTH_STATES.DELAY);
		Assert.Equal(0, c.cellGrowthRound);
		Assert.Equal(6.66f, Get<MegaPointCache>("cancer_cell_trans_1").time, 3);
		Assert.False(Get<MeshRenderer>("TransTo3CellToHide").enabled);
		Assert.False(Get<MeshRenderer>("cancer_cell_ani3_1").enabled);

		RunUntil(() => c.cellGrowthState == ApoptoseSceneControl.CELL_GROWTH_STATES.LEERLAUF);
		Assert.Equal(1, c.cellGrowthRound);
		Assert.Equal(MetastaseSceneControl.STATES.LEERLAUF, c.state);
		Assert.Equal(20f, Get<MegaPointCache>("cancer_cell_ani3_1").time, 3);
		// After the second round the animation cache stands at 20 and the collagen cache at 20 +
		// 58.06 = 78.06.
		Assert.Equal(20f + 58.06f, Get<MegaPointCache>("kollagen_krebs_set_03").time, 3);
		Assert.True(Get<MeshRenderer>("cancer_cell_ani3_1").enabled);
		Assert.False(Get<MeshRenderer>("Ani3CellToHide").enabled);

		// A supply of 90 runs the scene to its end: both cancer renderers go off and the reset
		// button is highlighted; restart turns the hide objects on again within three frames.
		Supply(90);
		RunUntil(() => c.state == MetastaseSceneControl.STATES.SZENENENDE);
		Assert.False(Get<MeshRenderer>("cancer_cell_trans_1").enabled);
		Assert.False(Get<MeshRenderer>("cancer_cell_ani3_1").enabled);
		Assert.True(MainInfoBox.instance.highlightResetButton);

		Click("restart");
		Host.RunFrames(3);
		Assert.True(Get<MeshRenderer>("TransTo3CellToHide").enabled);
		Assert.True(Get<MeshRenderer>("Ani3CellToHide").enabled);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void SupplyAboveHalfEncapsulatesTheBlockOrTheWanderingCellAndFromEightyFiveClearsTheCapillary()
	{
		MetastaseSceneControl c = Load<MetastaseSceneControl>(DioramaInfo.SCENE_METASTASIS);
		MeshRenderer collagen = Get<MeshRenderer>("kollagen_krebs_set_03"), tuch = Get<MeshRenderer>("CollagenTuch1");
		ParabolicPacmanEmmiter toCapillary = Get<ParabolicPacmanEmmiter>("ToKapillareEmitter");
		RunUntil("FINAL_EXIT_CAPILLARY");

		// high supply when a round starts: the cancer block stays encapsulated (the collagen closed as far as the supply
		// goes, no collagenases come, the cell does not leave) until the supply drops
		Supply(60);
		RunUntil("ENCAPSULATE_CANCERBLOCK");
		int from = Host.log.Count;
		// No new state in 600 frames shows the block stays encapsulated while the supply holds.
		Host.RunFrames(600);
		Assert.Empty(States(from));
		// At a supply of 60 the fade is 0.33 + 0.6 × 0.67 = 0.732, checked to two decimals.
		Assert.Equal(0.33f + 0.6f * 0.67f, collagen.material.GetFloat("_fade"), 2);
		Assert.Equal(0, Get<MetastaticPacmanEmmiter>("Emmiter").numSimultanousSpawns);
		Assert.Equal(0f, Get<MegaPointCache>("wanderzelle_07").time);
		Supply(10);
		RunUntil("AFTER_ZELLTEILUNG");
		RunUntil("ENROLL_WANDERZELL");

		// high supply while the cell leaves: the collagen cloth closes round it, it never reaches the capillary
		Supply(60);
		from = Host.log.Count;
		Host.RunFrames(2400);
		Assert.DoesNotContain("ENTER_CAPILLARY", States(from));
		Assert.Equal("FADEIN_ZELLTUCH1", States(from)[States(from).Count - 1]);
		Assert.Equal(1f, tuch.material.GetFloat("_fade"));
		// At a supply of 60 the capillary target is 28, below the 50 seen at the default supply.
		Assert.Equal(28, toCapillary.PacmansOnSurfaceSollAmount);

		// the delayed supply at 85 or more (the slider already back at 80, so no apoptosis): no collagenases on the capillary
		Supply(90);
		Host.RunFrames(190);
		Supply(80);
		// The delayed value passes 85 after the instant value is already back at 80.
		RunUntil(() => MicroNutrientSlider.delayedValue >= 85f);
		Assert.Equal(0, toCapillary.PacmansOnSurfaceSollAmount);
		Assert.Equal(MetastaseSceneControl.STATES.LEERLAUF, c.state);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void OptimalSupplyEndsInApoptosisAndRestartBringsTheSceneBack()
	{
		MetastaseSceneControl c = Load<MetastaseSceneControl>(DioramaInfo.SCENE_METASTASIS);
		MegaPointCache capillary1 = Get<MegaPointCache>("kapillare1_1"), capillary2 = Get<MegaPointCache>("kapillare2_1");
		ParabolicPacmanEmmiter toCapillary = Get<ParabolicPacmanEmmiter>("ToKapillareEmitter");
		// The capillary caches start at 9 and 13, are both 0 at the scene end, and the second is
		// back at 13 after restart.
		Assert.Equal(9f, capillary1.time);
		Assert.Equal(13f, capillary2.time);
		RunUntil("EMMIT_PACMANS_TO_CELLWAND_TO_CAPILARE");
		Assert.True(toCapillary.doSpawn);

		Supply(90);
		// In APOPTOSE all spawning stops, the zoom marker closes and the slider is disabled.
		RunUntil(() => c.state == MetastaseSceneControl.STATES.APOPTOSE);
		Assert.True(CSInterface.ConnectToVariable("apoptosisActive").GetBoolean());
		Assert.False(toCapillary.doSpawn);
		Assert.False(toCapillary.PacmansOnSurfaceControl);
		Assert.False(Get<MetastaticPacmanEmmiter>("Emmiter").doSpawn);
		Assert.True(c.zoomMarker.close);
		Assert.True(MicroNutrientSlider.instance.disabled);

		RunUntil(() => c.state == MetastaseSceneControl.STATES.SZENENENDE);
		Assert.Equal(0f, capillary1.time);
		Assert.Equal(0f, capillary2.time);
		Assert.True(c.cancerCellMarker.close && c.cappilaryMarker.close && c.cancerCellInBloodStreamMarker.close);
		Assert.True(MainInfoBox.instance.highlightResetButton);
		Assert.False(NaehrstoffeZuKappilaren.emittersActive);

		Click("restart");
		Host.RunFrames(3);
		Assert.Equal(MetastaseSceneControl.STATES.LEERLAUF, c.state);
		Assert.Equal(13f, capillary2.time);
		Assert.False(CSInterface.ConnectToVariable("apoptosisActive").GetBoolean());
		Assert.False(MicroNutrientSlider.instance.disabled);
		// After restart the slider's actual value is 10, although 90 was supplied before.
		Assert.Equal(10f, MicroNutrientSlider.actualValue);
		Assert.False(c.cancerCellMarker.close);
		Assert.Empty(Host.errors);
	}
}
