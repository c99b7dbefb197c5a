/*
 * Covers the small helper scripts one at a time. Each test resets the engine, builds a few objects
 * through Scene, which loads them as one scene and runs the first frame, then changes mouse, keys,
 * fields or the global pause and checks the results after further frames. Mouse positions count
 * from the bottom of the screen, so GUI positions are flipped with Screen.height. Built-in state
 * that has no public getter is read through Stored.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SmallToolTests
{
	// Loads a scene of the objects build makes, as the player loads a scene (Awake once all exist), and runs its first frame.
	static void Scene(Action build)
	{
		// The builder ignores the scene name, and no engine reset happens here, so each test calls
		// Engine.Fresh before Scene.
		Host.sceneBuilder = name => build();
		Host.LoadScene("tools");
		Host.Frame();
	}

	static GameObject Obj(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// The drag takes three frames: press at the start point, move with the button held, then
	/// release, so a script sees press, drag and release in turn.
	/// </summary>
	static void Drag(float x1, float y1, float x2, float y2)
	{
		Host.SetMousePosition(x1, y1);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMousePosition(x2, y2);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
	}

	// A value the engine stand-in keeps for a built-in component or material (Unity shows it in the inspector).
	static object Stored(object standIn, string field, object key = null)
	{
		// A private instance field is read by reflection; when a key is given, the field must be a
		// dictionary and the entry under that key is returned.
		object value = standIn.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(standIn);
		return key == null ? value : ((System.Collections.IDictionary)value)[key];
	}

	[Fact]
	public void WriteDataToTexFileWritesAHundredAttractorsInTwentyLinesOfFive()
	{
		string dir = Engine.Fresh();
		Scene(() => { Obj("PreCalc", typeof(WriteDataToTexFile)); Obj("bullets", typeof(bullets)); });
		Host.RunFrames(2);

		// The file is expected within two frames at PreCalcData/PreCalc.txt under the directory
		// that Engine.Fresh returned.
		string[] lines = File.ReadAllLines(Path.Combine(dir, "PreCalcData", "PreCalc.txt"));
		Assert.Equal(new[] { "var data : Vector3[] = ", "[" }, lines[..2]);
		Assert.Equal("];", lines[^1]);
		// Two header lines and one closing line surround 20 data lines, and 20 × 5 gives the
		// hundred vectors.
		Assert.Equal(20, lines.Length - 3);
		foreach (string line in lines[2..^1])
		{
			// Splitting on "),", removes the closing bracket from every vector of a line except
			// the last, which TrimEnd handles. Substring(8) skips the eight characters of
			// "Vector3(".
			string[] vectors = line.Trim().TrimEnd(',').Split("),");
			Assert.Equal(5, vectors.Length);
			foreach (string v in vectors)
			{
				Assert.StartsWith("Vector3(", v);
				string[] numbers = v.Substring(8).TrimEnd(')').Split(',');
				Assert.Equal(3, numbers.Length);
				// Invariant culture keeps the point as the decimal separator whatever the
				// machine's locale.
				foreach (string n in numbers) Assert.InRange(float.Parse(n, CultureInfo.InvariantCulture), 0f, 100f);
			}
		}
		// The last data line ends at its bracket, with no trailing comma.
		Assert.EndsWith(")", lines[^2]);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void AntialiasedLinesDemoBuildsItsMeshFromThePickedColourAndAlpha()
	{
		Engine.Fresh();
		GameObject lines = null;
		Scene(() =>
		{
			Obj("ColorPicker", typeof(ColorPicker)).GetComponent<ColorPicker>().visible = true;
			ColorAlphaPicker alpha = Obj("ColorAlphaPicker", typeof(ColorAlphaPicker)).GetComponent<ColorAlphaPicker>();
			alpha.visible = true;
			alpha.y = 0.5f;
			lines = Obj("Lines", typeof(MeshFilter), typeof(MeshRenderer), typeof(TestAntialisedLines));
		});
		Mesh mesh = lines.GetComponent<MeshFilter>().mesh;
		Assert.True(mesh.vertexCount > 0);
		// There is one colour per vertex both before and after the picks.
		Assert.Equal(mesh.vertexCount, mesh.colors.Length);
		Assert.Contains(new Color(22f / 255f, 35f / 255f, 193f / 255f, 1f), mesh.colors);

		// hold the mouse on the colour picker (GUI 10,10 of its 128x128 gradient), then on the alpha bar (GUI 64,364)
		Host.SetMousePosition(10f, Screen.height - 10f);
		Host.SetMouseButton(0, true);
		Host.Frame();
		// The colour is read while the button is still held on the gradient.
		Color picked = ColorPicker.currentClickedColor;
		// Moving onto the alpha bar with the button still held sets the alpha, and the button is
		// released only afterwards.
		Host.SetMousePosition(64f, Screen.height - 364f);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.RunFrames(2);

		Assert.NotEqual(new Color(22f / 255f, 35f / 255f, 193f / 255f, 1f), picked);
		float a = GameObject.Find("ColorAlphaPicker").GetComponent<ColorAlphaPicker>().GetCurrentClickedAlphaColor();
		Assert.InRange(a, 0.1f, 0.9f);
		// The rebuilt mesh carries the picked colour with the picked alpha.
		Assert.Contains(new Color(picked.r, picked.g, picked.b, a), mesh.colors);
		Assert.Equal(mesh.vertexCount, mesh.colors.Length);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void RotateObjectByMouseTurnsItsObjectByADragBegunInsideItsRectAndRollsItWithAlt()
	{
		Engine.Fresh();
		RotateObjectByMouse rotator = null;
		// relativeRect covers the left half of the screen.
		Scene(() => { rotator = Obj("Globe", typeof(RotateObjectByMouse)).GetComponent<RotateObjectByMouse>(); rotator.relativeRect = new Rect(0f, 0f, 0.5f, 1f); });
		Transform globe = rotator.transform;

		// Begun at x 900 on this screen, the drag is expected to leave the object unturned.
		Drag(900f, 300f, 960f, 340f);
		AssertNear(Vector3.forward, globe.forward);

		// With Alt held, a move of 30 right and 20 up rolls the object: forward stays +z and up
		// tilts to (0.5, √0.75, 0), which is a 30 degree roll.
		Host.SetKey(KeyCode.LeftAlt, true);
		Drag(100f, 300f, 130f, 320f);
		Host.SetKey(KeyCode.LeftAlt, false);
		AssertNear(Vector3.forward, globe.forward);
		AssertNear(new Vector3(0.5f, Mathf.Sqrt(0.75f), 0f), globe.rotation * Vector3.up);

		globe.rotation = Quaternion.identity;
		Drag(100f, 300f, 130f, 320f);
		float pitch = 20f * Mathf.Deg2Rad;
		// From identity, the same drag without Alt gives forward (−0.5 cos 20°, −sin 20°, √0.75
		// cos 20°): 30 degrees toward −x and 20 degrees down.
		AssertNear(new Vector3(-0.5f * Mathf.Cos(pitch), -Mathf.Sin(pitch), Mathf.Sqrt(0.75f) * Mathf.Cos(pitch)), globe.forward);
		// The drags must not create any stray object.
		Assert.Null(GameObject.Find("New Game Object"));
	}

	[Fact]
	public void SnapToVertexFollowsItsVertexClampedToTheMesh()
	{
		Engine.Fresh();
		GameObject cell = null;
		SnapToVertex label = null;
		Scene(() =>
		{
			cell = Obj("Cell", typeof(MeshFilter));
			cell.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(1f, 2f, 3f) } };
			cell.transform.position = new Vector3(10f, 0f, 0f);
			label = Obj("Label", typeof(SnapToVertex)).GetComponent<SnapToVertex>();
			label.meshLinkObject = cell;
			// Index 5 lies past the mesh's two vertices, and it is expected to clamp to 1.
			label.vertexNr = 5;
			label.offset = Vector3.up;
		});
		// Cell (10,0,0) + vertex (1,2,3) + offset (0,1,0) = (11,3,3).
		AssertNear(new Vector3(11f, 3f, 3f), label.transform.position);
		Assert.Equal(1, label.vertexNr);

		// The label follows the moved cell on the next frame: (0,0,0) + (1,2,3) + (0,1,0) =
		// (1,3,3).
		cell.transform.position = Vector3.zero;
		Host.Frame();
		AssertNear(new Vector3(1f, 3f, 3f), label.transform.position);
	}

	[Fact]
	public void ScaleXControlWobleRipplesWhileItsControlIsStretched()
	{
		Engine.Fresh();
		ScaleXControlWoble woble = null;
		Scene(() => { woble = Obj("Jelly", typeof(ScaleXControlWoble)).GetComponent<ScaleXControlWoble>(); woble.ctrl = Obj("Control").transform; });
		// The builder added only the script, so the ripple and modifier are expected to have been
		// added by ScaleXControlWoble itself.
		MegaRipple ripple = woble.GetComponent<MegaRipple>();
		Assert.NotNull(woble.GetComponent<MegaModifyObject>());
		Assert.Equal(0.1f, ripple.wave);
		Assert.False(ripple.animate);

		// A stretch of 1.5 turns the ripple on with both amplitudes at 0.05; at scale 1 it stops
		// with amp 0.
		woble.ctrl.localScale = new Vector3(1.5f, 1f, 1f);
		Host.Frame();
		Assert.True(ripple.animate);
		Assert.Equal(0.05f, ripple.amp, 5);
		Assert.Equal(0.05f, ripple.amp2, 5);

		woble.ctrl.localScale = Vector3.one;
		Host.Frame();
		Assert.False(ripple.animate);
		Assert.Equal(0f, ripple.amp);
	}

	[Fact]
	public void ResetMegaPointCacheRewindsToTheStartAndKeepsWhetherItPlays()
	{
		Engine.Fresh();
		MegaPointCache still = null, playing = null;
		Scene(() =>
		{
			still = Obj("Still", typeof(MegaPointCache), typeof(MegaModifyObject)).GetComponent<MegaPointCache>();
			playing = Obj("Playing", typeof(MegaPointCache), typeof(MegaModifyObject)).GetComponent<MegaPointCache>();
			still.speed = playing.speed = 2f;
			playing.animated = true;
			still.maxtime = playing.maxtime = 10f;
		});
		// still starts at time 0.7 and is not animated, while playing runs for 10 frames at speed
		// 2.
		still.time = 0.7f;
		Host.RunFrames(10);

		// Both rewind to 0, and each keeps its own animated flag.
		ResetMegaFiers.ResetMegaPointCache(still);
		ResetMegaFiers.ResetMegaPointCache(playing);
		Assert.Equal(0f, still.time, 5);
		Assert.Equal(0f, playing.time, 5);
		Assert.False(still.animated);
		Assert.True(playing.animated);
	}

	[Fact]
	public void DebugAniHelperSetsTheCellsAndNetToTheirStartPlusTheScrubbedTime()
	{
		Engine.Fresh();
		Debug_AniHelper helper = null;
		Scene(() =>
		{
			GameObject cells = Obj("Tumor");
			foreach (string name in new[] { "cell_1", "cell_2" })
				Obj(name, typeof(MeshRenderer), typeof(MegaPointCache), typeof(MegaModifyObject)).transform.parent = cells.transform;
			GameObject net = Obj("Net", typeof(MeshRenderer), typeof(MegaPointCache), typeof(MegaModifyObject));
			net.GetComponent<MegaPointCache>().speed = 2f;
			helper = Obj("AniHelper", typeof(Debug_AniHelper)).GetComponent<Debug_AniHelper>();
			helper.cells = cells;
			helper.net = net;
			helper.cellsStart = 1f;
			helper.netStart = 0.5f;
		});
		// Each cell's time is cellsStart + actualTime = 1.25; the net's 1.5 matches (0.5 + 0.25) ×
		// its speed of 2.
		helper.actualTime = 0.25f;
		Host.Frame();

		foreach (MegaPointCache cell in helper.cells.GetComponentsInChildren<MegaPointCache>()) Assert.Equal(1.25f, cell.time);
		Assert.Equal(1.5f, helper.net.GetComponent<MegaPointCache>().time);
	}

	[Fact]
	public void ZellAufloesungDissolvesTheCellOverItsPointCacheTimeAndPausesWithTheGame()
	{
		Engine.Fresh();
		ZellAufloesung dissolve = null;
		MegaPointCache cache = null;
		Scene(() =>
		{
			dissolve = Obj("Wanderzelle", typeof(ZellAufloesung)).GetComponent<ZellAufloesung>();
			GameObject cell = Obj("Zelle", typeof(MeshRenderer), typeof(MegaPointCache), typeof(MegaModifyObject));
			cell.transform.parent = dissolve.transform;
			cache = cell.GetComponent<MegaPointCache>();
			cache.maxtime = 6f;
			cache.animated = true;
			dissolve.zelle = cell;
		});
		Material mat = dissolve.zelle.renderer.material;

		// Cutoff is 0 at time 4 and 1 at 5.5. At 4.75, halfway between them, it equals
		// TransitionCS.Calc with 0.5.
		cache.time = 4f;
		Host.Frame();
		Assert.Equal(0f, mat.GetFloat("_Cutoff"));
		cache.time = 4.75f;
		Host.Frame();
		Assert.Equal(TransitionCS.Calc(8, 1, 0.5f), mat.GetFloat("_Cutoff"), 5);
		cache.time = 5.5f;
		Host.Frame();
		Assert.Equal(1f, mat.GetFloat("_Cutoff"));

		// The pause stops the point cache, and a time of 6.5 set while paused reads back as 0.5,
		// one maxtime of 6 lower.
		GlobalControl.isPaused = true;
		Host.Frame();
		Assert.False(cache.animated);
		cache.time = 6.5f;
		Host.RunFrames(5);
		Assert.Equal(0.5f, cache.time);
		GlobalControl.isPaused = false;
		Host.Frame();
		Assert.True(cache.animated);
	}

	[Fact]
	public void ControlParticleSystemPausePausesAndResumesItsParticlesWithTheGame()
	{
		Engine.Fresh();
		ParticleSystem particles = null;
		Scene(() => particles = Obj("Flakes", typeof(ParticleSystem), typeof(ControlParticleSystemPause)).GetComponent<ParticleSystem>());
		// paused and playing have no public getter here, so they are read through Stored.
		Assert.False((bool)Stored(particles, "paused"));

		GlobalControl.isPaused = true;
		Host.Frame();
		Assert.True((bool)Stored(particles, "paused"));
		GlobalControl.isPaused = false;
		Host.Frame();
		Assert.False((bool)Stored(particles, "paused"));
		Assert.True((bool)Stored(particles, "playing"));
	}

	[Fact]
	public void MaterialFixersPutTheirValuesIntoTheRendererMaterial()
	{
		Engine.Fresh();
		TransparencyQueueFix once = null, always = null;
		holemapFinder holes = null;
		Scene(() =>
		{
			once = Obj("Once", typeof(MeshRenderer), typeof(TransparencyQueueFix)).GetComponent<TransparencyQueueFix>();
			always = Obj("Always", typeof(MeshRenderer), typeof(TransparencyQueueFix)).GetComponent<TransparencyQueueFix>();
			// Both fixers use queue 3100, but after the test sets both queues to 2000, only the
			// one with updateEveryFrame restores its value.
			once.queueDepth = always.queueDepth = 3100;
			always.updateEveryFrame = true;
			holes = Obj("Capillary", typeof(MeshRenderer), typeof(holemapFinder)).GetComponent<holemapFinder>();
			holes.mainTiling = new Vector2(2f, 3f);
			holes.offset = new Vector2(0.25f, 0.5f);
			holes.scale = new Vector2(4f, 5f);
		});
		Assert.Equal(3100, once.renderer.material.renderQueue);
		once.renderer.material.renderQueue = always.renderer.material.renderQueue = 2000;
		Host.Frame();
		Assert.Equal(2000, once.renderer.material.renderQueue);
		Assert.Equal(3100, always.renderer.material.renderQueue);

		Material mat = holes.renderer.material;
		// mainTiling goes to the scale of both _MainTex and _BumpMap, while offset and scale go to
		// the hole map; each is read from the material's private property dictionary.
		Assert.Equal(new Vector2(2f, 3f), Stored(mat, "properties", "_MainTex_ST_scale"));
		Assert.Equal(new Vector2(2f, 3f), Stored(mat, "properties", "_BumpMap_ST_scale"));
		Assert.Equal(new Vector2(0.25f, 0.5f), Stored(mat, "properties", "_HoleMap_ST_offset"));
		Assert.Equal(new Vector2(4f, 5f), Stored(mat, "properties", "_HoleMap_ST_scale"));
	}

	[Fact]
	public void PlaySaveComponentMarksOnlyAComponentAddedWhileRunningAndMainLightRegistersItself()
	{
		Engine.Fresh();
		PlaySaveComponent loaded = null;
		MainLight light = null;
		Scene(() => { loaded = Obj("Saved", typeof(PlaySaveComponent)).GetComponent<PlaySaveComponent>(); light = Obj("Sun", typeof(Light), typeof(MainLight)).GetComponent<MainLight>(); });
		// This component was present at load, so it is not marked as added at runtime, and
		// MainLight has registered its instance by the end of the load.
		Assert.False(loaded.added_runtime);
		Assert.Same(light, MainLight.instance);

		Host.RunFrames(60);
		// The component is added after 60 running frames and checked one frame later.
		PlaySaveComponent added = loaded.gameObject.AddComponent<PlaySaveComponent>();
		Host.Frame();
		Assert.True(added.added_runtime);
	}
}
