/*
 * Drives the angiogenesis scene with simulated keys, mouse and frames, and checks its state. Start
 * boots a fresh engine and returns the scene controller once the level has loaded. Supply drags
 * the cellular medicine slider's thumb, which it finds through the recorded GUI controls.
 * PointCache and Vegf read components of named objects. Every wait is bounded by a frame count,
 * and each test ends by asserting that Host.errors is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The angiogenesis scene as the Player builds it, reached the way a user gets there: boot, close the first start's
// dialogs, the right arrow key.
public class AngiogenesisSceneTests
{
	static AngioSceneControl Start()
	{
		Engine.Fresh();
		Engine.Boot();
		Engine.CloseDialogs();
		Host.SetKey(KeyCode.RightArrow, true);
		Host.Frame();
		Host.SetKey(KeyCode.RightArrow, false);
		// The right arrow is held for exactly one frame. The loop then waits at most 600 frames
		// for the level name to match and gives up silently, so a scene that never loads shows up
		// only in later steps.
		for (int i = 0; i < 600 && Application.loadedLevelName != DioramaInfo.SCENE_ANGIOGINESIS; i++) Host.Frame();
		Host.RunFrames(2);
		Engine.CloseSketch();
		return (AngioSceneControl)SceneController.instance;
	}

	static Rect Control(string style)
	{
		foreach (GUIRecord r in Host.Controls) if (r.style == style && r.rect.HasValue) return r.rect.Value;
		throw new KeyNotFoundException(style);
	}

	/// <summary>
	/// GUI rects count y down from the top of the screen while the mouse counts up from the bottom,
	/// so y is flipped as Screen.height - y.
	/// </summary>
	static void MouseAt(Vector2 p) { Host.SetMousePosition(p.x, Screen.height - p.y); }

	// Cellular medicine on (the switcher), then the slider's thumb dragged to the supply wanted.
	static void Supply(float percent)
	{
		// The switcher is clicked only when the slider is hidden, and 60 frames pass before the
		// thumb and track are looked up.
		if (!MicroNutrientSlider.instance.show)
		{
			foreach (GUIRecord r in Host.Controls)
				if (r.owner == "MicroNutrientSwitcher" && r.kind == "RepeatButton" && r.rect.HasValue) { Engine.Click(r.rect.Value); break; }
			Host.RunFrames(60);
		}
		Rect thumb = Control("sliderThumb"), track = Control("micronutrientSliderBackground");
		MouseAt(thumb.center);
		// The button goes down over the thumb a frame before the mouse moves, so the drag starts
		// on the thumb; it is released a frame after the move.
		Host.SetMouseButton(0, true);
		Host.Frame();
		// The thumb centre travels from half a thumb width into the track to half a thumb width
		// before its end. For example, track x 100, width 200, thumb 20 and percent 60 give 100 +
		// 10 + 180 * 0.6 = 218.
		MouseAt(new Vector2(track.x + thumb.width * 0.5f + (track.width - thumb.width) * percent / 100f, thumb.center.y));
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	static float PointCache(string name) { return GameObject.Find(name).GetComponent<MegaPointCache>().time; }

	static ParabolicMissilePacmanEmmiter Vegf(string name) { return GameObject.Find(name).GetComponent<ParabolicMissilePacmanEmmiter>(); }

	[Fact]
	public void AngiogenesisGrowsCellsAndCapillariesWithVegfWhileLowThenRetractsThemWithNutrientsAndRestarts()
	{
		AngioSceneControl scene = Start();
		Host.Hold("fastForward");
		Host.RunFrames(5 * 60);

		Assert.Equal(1, scene.cellGrowthRound);
		Assert.Equal(6.66f, PointCache("trans1_cell_1"), 3);
		Assert.True(GameObject.Find("ani1_cell_2").renderer.enabled);
		Assert.False(GameObject.Find("trans1_cell_2").renderer.enabled);
		Assert.InRange(PointCache("kapillare1_part_1"), 5f, 7f);
		Assert.Equal(0f, PointCache("kapillare2_part_1"));
		Assert.True(Vegf("VEGF_1_2").doSpawn);
		Assert.Equal("center_locator_02", Vegf("VEGF_1_2").EmitterTarget.name);
		Assert.False(Vegf("VEGF_2_3").doSpawn);
		Assert.Equal("loc_aim_03", Vegf("VEGF_2_3").EmitterTarget.name);
		Assert.True(GameObject.Find("BillboardsPacMan").GetComponent<ParticleBillboards>().NumBillboardsRendered > 100);

		Supply(100f);
		int frames = 0;
		bool nutrientsFlowed = false;
		// Runs at most 1800 frames and stops at SZENENENDE. nutrientsFlowed is ORed every frame
		// because the nutrient billboards may show only for a while; hitting the bound fails
		// nothing by itself.
		for (; frames < 30 * 60 && scene.state != AngioSceneControl.STATES.SZENENENDE; frames++)
		{
			Host.Frame();
			nutrientsFlowed |= GameObject.Find("BillboardsNaehrstoffe").GetComponent<ParticleBillboards>().NumBillboardsRendered > 0;
		}
		Assert.True(nutrientsFlowed);
		Assert.Equal(0f, PointCache("kapillare1_part_2"));
		Assert.False(GameObject.Find("fix_cell_1").renderer.enabled);
		Assert.True(scene.cappilaryMarker.close && scene.cancerCellMarker.close && scene.pacmanMarker.close);
		Assert.True(MainInfoBox.instance.highlightResetButton);
		Assert.True(MicroNutrientSlider.instance.disabled);
		Assert.Equal(0, GameObject.Find("BillboardsPacMan").GetComponent<ParticleBillboards>().NumBillboardsRendered);
		Host.RunFrames(60);
		Assert.Equal(0, GameObject.Find("BillboardsNaehrstoffe").GetComponent<ParticleBillboards>().NumBillboardsRendered);

		Host.Release();
		Engine.Click(Control("restart"));
		Host.RunFrames(60);
		Assert.Equal(AngioSceneControl.STATES.PRE_DELAY, scene.state);
		Assert.True(GameObject.Find("fix_cell_1").renderer.enabled);
		Assert.False(GameObject.Find("ani1_cell_1").renderer.enabled);
		Assert.Equal(10f, MicroNutrientSlider.actualValue);
		Assert.False(MicroNutrientSlider.instance.disabled);
		Assert.InRange(PointCache("kapillare1_part_1"), 0f, 0.5f);
		Assert.Empty(Host.errors);
	}

	static void Until(System.Func<bool> condition)
	{
		// Waits at most 3600 frames, then asserts the condition once more, so a condition that
		// never holds fails the test instead of looping on.
		for (int i = 0; i < 60 * 60 && !condition(); i++) Host.Frame();
		Assert.True(condition());
	}

	[Fact]
	public void OnlyASustainedHighSupplyStartsApoptosisAndTheMediumBandThickensCollagenAndThinsPacmans()
	{
		AngioSceneControl scene = Start();
		Material collagen = GameObject.Find("CollagenTuch1").renderer.material;
		Assert.Equal(CFG.kollagenMinPercent, collagen.GetFloat("_fade"));

		// the delayed supply follows the slider late: it passes 85 after the slider is back at 60
		Supply(100f);
		Until(() => MicroNutrientSlider.delayedValue >= 77f);
		Supply(60f);
		Until(() => MicroNutrientSlider.delayedValue >= 99f);
		Until(() => MicroNutrientSlider.delayedValue <= 60.01f);
		Host.RunFrames(10);
		// The short rise of the delayed value above 85 must not start apoptosis, while a steady 60
		// must bring the collagen fade near 0.6 and 54 to 56 pacmans.
		Assert.NotEqual(AngioSceneControl.STATES.APOPTOSE, scene.state);
		Assert.InRange(collagen.GetFloat("_fade"), 0.59f, 0.61f);
		Assert.InRange(ParticleBillboardStarEmitter.numPacmans, 54, 56);

		Supply(100f);
		Until(() => scene.state == AngioSceneControl.STATES.APOPTOSE);
		Assert.Equal(0, ParticleBillboardStarEmitter.numPacmans);
		Assert.True(MicroNutrientSwitcher.instance.disabled);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void AMediumSupplyOrAPauseHaltsCapillaryAndCellsUntilTheSupplyIsLowAgain()
	{
		AngioSceneControl scene = Start();

		// the capillary stops 3 s after the delayed supply passed 50, slowing down for 2 s; the cells slow down at once
		Supply(60f);
		Until(() => MicroNutrientSlider.delayedValue >= 60f);
		// 6 * 60 frames outlast the 3 s delay plus the 2 s slowdown, so the samples are taken
		// after the capillary has stopped and exact equality can hold 120 frames later.
		Host.RunFrames(6 * 60);
		float capillary = PointCache("kapillare1_part_1"), cells = PointCache("trans1_cell_1");
		Host.RunFrames(120);
		Assert.Equal(AngioSceneControl.STATES.ZELL_WACHSTUM, scene.state);
		Assert.Equal(capillary, PointCache("kapillare1_part_1"));
		Assert.Equal(cells, PointCache("trans1_cell_1"));
		Assert.False(Vegf("VEGF_1_1").doSpawn);
		Assert.True(scene.bioMarker.close);

		Supply(10f);
		Until(() => MicroNutrientSlider.delayedValue <= 10f);
		Host.RunFrames(5 * 60);
		Assert.True(PointCache("kapillare1_part_1") > capillary);
		Assert.True(PointCache("trans1_cell_1") > cells);
		Assert.True(Vegf("VEGF_1_1").doSpawn);
		Assert.False(scene.bioMarker.close);

		Engine.Click(Control("pause"));
		// Samples are taken after the pause click, so the following frames must leave them exactly
		// unchanged.
		capillary = PointCache("kapillare1_part_1");
		cells = PointCache("trans1_cell_1");
		Host.RunFrames(120);
		Assert.Equal(capillary, PointCache("kapillare1_part_1"));
		Assert.Equal(cells, PointCache("trans1_cell_1"));
		Assert.Empty(Host.errors);
	}
}
