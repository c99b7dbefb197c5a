/*
 * UI-driven test of the tutorial, plus one unit check of the logo vertex effect. Switcher locates
 * a tutorial button by its label. Enter presses a button and waits until the tutorial scene has
 * loaded and its intro has ended. Demo starts one animated demo and samples a probe every frame
 * until the animation state returns to NONE. A sample set with more than one value therefore shows
 * that the probed camera or slider value changed during the demo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	// A tutorial switcher: the button drawn after its label.
	static Rect Switcher(string label)
	{
		IList<GUIRecord> c = Host.Controls;
		// The loop stops one short of the end because the button is the control after the label. A
		// label that is last, or that is missing, ends in KeyNotFoundException.
		for (int i = 0; i < c.Count - 1; i++)
			if (c[i].text == label && c[i].style == "description") return c[i + 1].rect.Value;
		throw new KeyNotFoundException(label);
	}

	static void Enter(string how)
	{
		Assert.True(Host.Press(how));
		// The wait is at most 300 frames for the scene to load, then 250 more before checking that
		// the intro is over.
		for (int i = 0; i < 300 && Application.loadedLevelName != Tutorial.sceneName; i++) Host.Frame();
		Host.RunFrames(250);
		Assert.False(Tutorial.instance.intro);
		Engine.CloseDialogs();
	}

	// Plays a demo to its end; returns what the probe saw on the way.
	static HashSet<object> Demo(string label, Func<object> probe)
	{
		Engine.Click(Switcher(label));
		HashSet<object> seen = new HashSet<object>();
		// The 900-frame cap only bounds the wait. The assertion below fails if the demo has not
		// finished by then.
		for (int i = 0; i < 900 && Tutorial.instance.animationState != Tutorial.AnimationStates.NONE; i++)
		{
			Host.Frame();
			seen.Add(probe());
		}
		Assert.Equal(Tutorial.AnimationStates.NONE, Tutorial.instance.animationState);
		return seen;
	}

	[Fact]
	public void TutorialFliesInWithoutShadowsPlaysEachDemoMovesBetweenSubScenesAndExitsToTheSceneItCameFrom()
	{
		Engine.Fresh();
		FractalCube.maxDepth = 1; // the stand-in's frames are slow with the 23437 cubes of depth 6
		Engine.Boot();
		// Shadows are soft in the normal scene, switched off inside the tutorial and soft again
		// after exit.
		Assert.Equal(LightShadows.Soft, MainLight.instance.GetComponent<Light>().shadows);
		Engine.CloseSketch();
		Enter("Get started");
		Assert.Equal(LightShadows.None, MainLight.instance.GetComponent<Light>().shadows);

		Transform cam = CameraControl.instance.transform;
		// Somewhere during the Information demo, the info box must show a term titled "Body".
		Assert.Contains("Body", Demo("Information", () => MainInfoBox.instance.languageTerm.title));
		Assert.True(Demo("Rotate", () => cam.rotation).Count > 1);
		Assert.True(Demo("Move", () => cam.position).Count > 1);
		Assert.True(Demo("Zoom", () => cam.position).Count > 1);
		Assert.True(Demo("Tilt", () => cam.rotation).Count > 1);
		Assert.True(Demo("Interaction", () => Tutorial.instance.slider.sliderValue).Count > 1);
		Assert.Contains(true, Demo("Change level", () => Engine.Shows("Sample scene A, level 2")));
		// The arrow key is pressed first, so the scene demo passes through NORMAL_1 and ends on
		// NORMAL_2.
		Engine.Key(KeyCode.RightArrow);
		Assert.Contains(Tutorial.SCENE_NAME_NORMAL_1, Demo("Change scene", () => Tutorial.actualTutorialScene));
		Assert.Equal(Tutorial.SCENE_NAME_NORMAL_2, Tutorial.actualTutorialScene);
		foreach (string text in new[] { "Options", "Control" })
		{
			Engine.Click(Switcher(text));
			Host.RunFrames(30);
			Assert.Contains(Host.Controls, r => r.style == "headline" && r.text == text);
		}

		// Each "+" goes one level deeper: two presses reach level 3, and the third only brings the
		// no-deeper-level message.
		Host.TypeString("+");
		Host.RunFrames(2);
		Host.TypeString("+");
		Host.RunFrames(30);
		Assert.Contains(Host.Controls, r => r.style == "headline" && r.text == "Sample scene B, level 3");
		Assert.True(Host.IsActive(TutorialSceneAnimation.instance.molecule));
		Host.TypeString("+");
		Host.RunFrames(2);
		Assert.True(Engine.Shows(SystemTerm._no_deeper_level));

		Engine.Click(Switcher("Exit tutorial"));
		// Exiting returns to the scene the tutorial was entered from, here the growth scene.
		for (int i = 0; i < 300 && Application.loadedLevelName != DioramaInfo.SCENE_GROWTH; i++) Host.Frame();
		Assert.Equal(DioramaInfo.SCENE_GROWTH, SceneManager.actualScene);
		Assert.Equal(LightShadows.Soft, MainLight.instance.GetComponent<Light>().shadows);

		Host.RunFrames(30);
		Engine.CloseDialogs();
		// The arrow key moves from growth to the angiogenesis scene. There, the tutorial is opened
		// from the options screen, and exiting must return to angiogenesis.
		Engine.Key(KeyCode.RightArrow);
		for (int i = 0; i < 300 && Application.loadedLevelName != DioramaInfo.SCENE_ANGIOGINESIS; i++) Host.Frame();
		Host.RunFrames(30);
		Engine.CloseDialogs();
		Assert.True(Host.Press("options"));
		Host.Frame();
		Enter("Tutorial");
		Assert.True(Host.IsActive(TutorialSceneAnimation.instance.figureBody));
		Engine.Click(Switcher("Exit tutorial"));
		for (int i = 0; i < 300 && Application.loadedLevelName != DioramaInfo.SCENE_ANGIOGINESIS; i++) Host.Frame();
		Assert.Equal(DioramaInfo.SCENE_ANGIOGINESIS, Application.loadedLevelName);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void LogoEffectMovesEachVertexAlikeWhereverTheLogoStands()
	{
		Engine.Fresh();
		// Strength 1 makes the effect non-zero, so equal results at two logo positions show that
		// the position does not change the vertex offset.
		LogoEffect.effectStrength = 1f;
		Vector3 vertex = new Vector3(1f, 0.5f, 0f);
		Vector3 atOrigin = new LogoEffectVert(vertex, Vector3.zero).Update1();
		Vector3 elsewhere = new LogoEffectVert(vertex, new Vector3(100f, 20f, 0f)).Update1();
		Assert.True(Vector3.Distance(atOrigin, elsewhere) < 1e-4f, atOrigin + " / " + elsewhere);
	}
}
