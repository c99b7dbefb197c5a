/*
 * Each test resets the engine, boots into the first scene of the structure and dismisses the
 * dialogs, then clicks recorded GUI rects, presses keys or moves the mouse frame by frame. It
 * asserts the loaded level, the scene manager's position and the controls the GUI recorded. Settle
 * follows each scene request and waits through the loading scene. Of and Drawn search the host's
 * control records by owner, kind and style. Two tests replace DioramaInfo.sceneStructure before
 * booting to try other grid layouts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Navigation (navigator, keys, scene selection, thumbnails, control buttons) and the main info box, driven as a user does.
public class NavigationTests
{
	// Boots (over the current settings folder) and closes the sketch palette, the welcome, update and news dialogs as a user would.
	static void Open()
	{
		// Open does not reset anything itself; every test calls Engine.Fresh or Engine.Restart
		// before it.
		Engine.Boot();
		Engine.CloseDialogs();
	}

	// Waits for a requested scene: the loading scene, then the scene itself.
	static void Settle()
	{
		Host.RunFrames(2);
		// Two frames let the request reach the loading scene; then up to 600 frames wait while it
		// stays loaded, and 30 more let the new scene start before dialogs are closed.
		for (int i = 0; i < 600 && Application.loadedLevelName == SceneManager.loadingSceneName; i++) Host.Frame();
		Host.RunFrames(30);
		Engine.CloseDialogs();
	}

	static void Mouse(float x, float y, bool down)
	{
		// GUI y grows downward and mouse y upward, so y is flipped against Screen.height; each
		// call also runs one frame.
		Host.SetMousePosition(x, Screen.height - y);
		Host.SetMouseButton(0, down);
		Host.Frame();
	}

	/// <summary>
	/// Skips records of that style without a rect; First throws if none has one.
	/// </summary>
	static Rect Drawn(string style) { return Host.Controls.First(r => r.style == style && r.rect.HasValue).rect.Value; }

	static List<GUIRecord> Of(string owner, string kind) { return Host.Controls.Where(r => r.owner == owner && r.kind == kind).ToList(); }

	static SceneTermLink Link(string scene) { return new SceneTermLink(scene, scene); }

	[Fact]
	public void MovingAlongTheRowLoadsTheNeighbourThroughTheLoadingSceneAndWrapsAtTheEnd()
	{
		Engine.Fresh();
		Open();
		Assert.True(SceneManager.CheckScenePosition());
		// The start is column 0; moving left wraps to the last column, 3, the apoptosis scene, and
		// the first frame after the request shows the loading scene.
		Assert.Equal(0, SceneManager.GetActualScenePositionX());

		Assert.True(SceneManager.MoveOneSceneLeft());
		Host.Frame();
		Assert.Equal(SceneManager.loadingSceneName, Application.loadedLevelName);
		Settle();

		Assert.Equal(DioramaInfo.SCENE_APOPTOSIS, Application.loadedLevelName);
		Assert.Equal(3, SceneManager.GetActualScenePositionX());
		Assert.Equal(3f, Navigator.instance.mainPos);
		// With a single row there is no other detail level, so both zoom calls return false.
		Assert.False(SceneManager.ZoomInOneDetailLevel());
		Assert.False(SceneManager.ZoomOutOneDetailLevel());
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void NavigatorArrowAndDragChangeSceneAndItsTitleShowsTheSceneText()
	{
		Engine.Fresh();
		Open();
		// At the row start the navigator draws a single button; 70 frames after the click, column
		// 1 (angiogenesis) is loading.
		Engine.Click(Of("Navigator", "Button").Single().rect.Value);
		Host.RunFrames(70);
		Settle();
		Assert.Equal(DioramaInfo.SCENE_ANGIOGINESIS, Application.loadedLevelName);

		Mouse(300, 60, true);
		// A 200-pixel drag to the left in 20-pixel steps, 60 pixels from the top, moves one scene
		// on, from angiogenesis to metastasis.
		for (int x = 280; x >= 100; x -= 20) Mouse(x, 60, true);
		Mouse(100, 60, false);
		Host.RunFrames(70);
		Settle();
		Assert.Equal(DioramaInfo.SCENE_METASTASIS, Application.loadedLevelName);

		Engine.Click(Drawn("options"));
		Host.RunFrames(2);
		Assert.Contains(Host.Controls, r => r.style == "headline" && r.text == "Options");
		Rect right = Of("Navigator", "Button").Last().rect.Value;
		// A zero-width rect 100 pixels left of the last navigator button is clicked, and the main
		// info box then shows the scene's headline.
		Engine.Click(new Rect(right.x - 100, right.y, 0, right.height));
		Host.RunFrames(2);
		Assert.Contains(Host.Controls, r => r.owner == "MainInfoBox" && r.style == "headline" && r.text == "Metastasis");
	}

	[Fact]
	public void ArrowKeysChangeSceneDetailKeysReportTheLevelEndAndEscapeAsksToQuit()
	{
		Engine.Fresh();
		Open();
		Engine.Key(KeyCode.RightArrow);
		Settle();
		Assert.Equal(DioramaInfo.SCENE_ANGIOGINESIS, Application.loadedLevelName);

		Engine.Key(KeyCode.UpArrow);
		Assert.True(Engine.Shows("There is no higher level."));
		// A typed "+" acts as the deeper-level key; in a one-row structure it and Up only show
		// messages, which are gone after 70 frames.
		Host.TypeString("+");
		Host.Frame();
		Assert.True(Engine.Shows("There is no deeper level."));
		Host.RunFrames(70);
		Assert.DoesNotContain(Host.Controls, r => r.owner == "BlendingTextMessage");
		Assert.Equal(DioramaInfo.SCENE_ANGIOGINESIS, Application.loadedLevelName);

		Engine.Key(KeyCode.Escape);
		Assert.NotNull(GlobalControl.instance.GetComponent<MessageBoxQuit>());
	}

	[Fact]
	public void SceneSelectionShowsTheSceneGridAndLoadsTheClickedScene()
	{
		Engine.Fresh();
		Open();
		Engine.Click(Drawn("sceneSelection"));
		Host.RunFrames(30);

		Assert.Equal(new[] { "Tumour growth", "Angiogenesis", "Metastasis", "Apoptosis" }, Of("SceneSelection", "Label").Where(r => r.style == "headline").Select(r => r.text));
		// Button index 2 is the third scene, metastasis, in the headline order checked above.
		Engine.Click(Of("SceneSelection", "Button")[2].rect.Value);
		Settle();

		Assert.Equal(DioramaInfo.SCENE_METASTASIS, Application.loadedLevelName);
		Assert.False(GlobalControl.isPaused);
	}

	[Fact]
	public void VisitedScenesKeepAPngThumbnailThatTheSelectionShowsAfterARestart()
	{
		Engine.Fresh();
		Open();
		Engine.Key(KeyCode.RightArrow);
		Settle();
		// The thumbnail is stored as Base64 text under "thumbnailData_" plus the scene name; the
		// decoded bytes begin with the PNG signature 0x89 'P' 'N' 'G'.
		byte[] png = System.Convert.FromBase64String(PlayerPrefs.GetString("thumbnailData_" + DioramaInfo.SCENE_ANGIOGINESIS));
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));

		Engine.Restart();
		Open();
		Engine.Click(Drawn("sceneSelection"));
		Host.RunFrames(30);

		// After the restart the two visited scenes show a thumbnail (empty text) and the two
		// others the no-thumbnail icon; shade textures are left out.
		Assert.Equal(new[] { "", "", "iconNoThumb", "iconNoThumb" }, Of("SceneSelection", "Texture").Select(r => r.text).Where(t => t != "shade"));
		Assert.Equal(1, DioramaInfo.sceneStructure[0, 1].thumbnail.width);
	}

	[Fact]
	public void ControlButtonsRestartPauseFastForwardAndSwitchTheMarkers()
	{
		Engine.Fresh();
		Open();
		Host.RunFrames(200);
		GrowthSceneControl growth = Host.FindAny("_SceneController").GetComponent<GrowthSceneControl>();
		Assert.Equal(GrowthSceneControl.STATES.ZELL_WACHSTUM, growth.state);

		Engine.Click(Drawn("restart"));
		// Restart sets growthState to RESET and moves the controller off ZELL_WACHSTUM.
		Assert.Equal(GrowthSceneControl.GROWTH_STATES.RESET, growth.growthState);
		Assert.NotEqual(GrowthSceneControl.STATES.ZELL_WACHSTUM, growth.state);

		Engine.Click(Drawn("pause"));
		Assert.True(GlobalControl.isPaused);
		Engine.Click(Drawn("play"));
		Assert.False(GlobalControl.isPaused);

		Rect fast = Drawn("fastForward");
		// Holding fast-forward sets the time scale to 4; releasing it sets it back to 1.
		Mouse(fast.center.x, fast.center.y, true);
		Host.RunFrames(3);
		Assert.Equal(4f, Time.timeScale);
		Mouse(fast.center.x, fast.center.y, false);
		Assert.Equal(1f, Time.timeScale);

		// The marker button alternates: clicking markerAll gives NONE, clicking markerNone gives
		// ALL.
		Engine.Click(Drawn("markerAll"));
		Assert.Equal(MarkerDisplayType.NONE, Marker.displayMarkers);
		Engine.Click(Drawn("markerNone"));
		Assert.Equal(MarkerDisplayType.ALL, Marker.displayMarkers);

		// Angiogenesis is built without a controller; restart there reloads the level with a new
		// GlobalControl, and the earlier one compares equal to null because Unity treats destroyed
		// objects as null.
		Host.sceneBuilder = name => Scenes.Build(name == DioramaInfo.SCENE_ANGIOGINESIS ? "a scene without a controller" : name);
		Engine.Key(KeyCode.RightArrow);
		Settle();
		GameObject core = GameObject.Find("GlobalControl");
		Engine.Click(Drawn("restart"));
		Settle();
		Assert.Equal(DioramaInfo.SCENE_ANGIOGINESIS, Application.loadedLevelName);
		Assert.True(core == null);
		Assert.NotNull(GameObject.Find("GlobalControl"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void MainInfoBoxShowsEveryParagraphTypeFollowsLinksAndMinimisesAndMaximises()
	{
		Engine.Fresh();
		Open();
		// One paragraph of each type; the box must show each text, a bullet for the list element
		// and the not-found names for the unfound picture and icon.
		Language.LoadExternalLanguage("<Language name=\"dutch\" nativeName=\"Nederlands\"><Term name=\"scene_cancer_growth\" title=\"Tumorgroei\"><Content name=\"default\">"
			+ "<Paragraph uid=\"a\" type=\"HEADLINE\" text=\"Kop\" ind=\"0\" /><Paragraph uid=\"b\" type=\"TEXT\" text=\"Tekst\" ind=\"1\" />"
			+ "<Paragraph uid=\"c\" type=\"LIST_ELEMENT\" text=\"Punt\" ind=\"2\" /><Paragraph uid=\"d\" type=\"PICTURE\" text=\"Foto\" ind=\"3\" />"
			+ "<Paragraph uid=\"e\" type=\"WEB_LINK\" text=\"Web\" url=\"http://www.product-site.example/nl\" ind=\"4\" />"
			+ "<Paragraph uid=\"f\" type=\"EVENT_LINK\" text=\"Opnieuw\" event=\"restartScene\" ind=\"5\" />"
			+ "<Paragraph uid=\"g\" type=\"EVENT_BUTTON\" text=\"Knop\" event=\"playPause\" ind=\"6\" />"
			+ "<Paragraph uid=\"h\" type=\"EVENT_ICON\" text=\"Icoon\" event=\"playPause\" ind=\"7\" /></Content></Term></Language>", false);
		Language.SetActualLanguage("dutch");
		Host.RunFrames(200);

		List<string> shown = Of("MainInfoBox", "Label").Concat(Of("MainInfoBox", "Texture")).Concat(Of("MainInfoBox", "Button")).Select(r => r.text).ToList();
		foreach (string text in new[] { "Kop", "Tekst", "•", "Punt", "image_not_found", "Foto", "Web", "Opnieuw", "Knop", "icon_not_found", "Icoon" })
			Assert.Contains(text, shown);

		Assert.True(Host.Press("Web"));
		// Pressing the web link adds an Application.OpenURL line with its url to the host log.
		Assert.Contains("Application.OpenURL http://www.product-site.example/nl", Host.log);
		GrowthSceneControl growth = Host.FindAny("_SceneController").GetComponent<GrowthSceneControl>();
		Assert.True(Host.Press("Opnieuw"));
		// The event link runs restartScene, which puts the growth controller into RESET.
		Assert.Equal(GrowthSceneControl.STATES.RESET, growth.state);

		float top = Drawn("background").y;
		Engine.Click(Drawn("minimizeActive"));
		Host.RunFrames(30);
		Assert.True(MainInfoBox.instance.minimize);
		// Minimising moves the box down; maximising pauses the program and stretches the
		// background over the screen, 4 pixels taller than it, and restoring returns it to the
		// first top.
		Assert.True(Drawn("background").y > top);
		Engine.Click(Drawn("minimize"));
		Host.RunFrames(30);

		Engine.Click(Drawn("maximizeActive"));
		Host.RunFrames(30);
		Assert.True(GlobalControl.isPaused);
		Assert.Equal(new Rect(0, 0, Screen.width, Screen.height + 4), Drawn("background"));
		Engine.Click(Drawn("maximize"));
		Host.RunFrames(30);
		Assert.False(GlobalControl.isPaused);
		Assert.Equal(top, Drawn("background").y);

		// the main info box of the next scene does not fade: it stands at its place from its first frames
		MainInfoBox previous = MainInfoBox.instance;
		Engine.Key(KeyCode.RightArrow);
		// Waits until a new MainInfoBox instance has drawn a box, up to 600 frames, then one frame
		// more.
		for (int i = 0; i < 600 && (ReferenceEquals(previous, MainInfoBox.instance) || Of("MainInfoBox", "Box").Count == 0); i++) Host.Frame();
		Host.Frame();
		Assert.Equal(top, Of("MainInfoBox", "Box")[0].rect.Value.y);
	}

	[Fact]
	public void PressingTheControlButtonsAgainAnswersEveryPress()
	{
		Engine.Fresh();
		Open();
		Assert.True(Host.Press("pause"));
		Assert.True(GlobalControl.isPaused);
		Assert.True(Host.Press("play"));
		Assert.False(GlobalControl.isPaused);
	}

	[Fact]
	public void ThePictureParagraphOfTheSceneTextShowsThePictureItsPathNames()
	{
		Engine.Fresh();
		Open();
		// The picture paragraph's texture is recorded as "1a" in the default language and again
		// after switching to German.
		Assert.Contains(Of("MainInfoBox", "Texture"), r => r.text == "1a");
		Language.SetActualLanguage("german");
		Host.RunFrames(2);
		Assert.Contains(Of("MainInfoBox", "Texture"), r => r.text == "1a");
	}

	[Fact]
	public void ZoomAndMoveFollowATwoRowStructureAndSkipItsEmptyCells()
	{
		Engine.Fresh();
		// Two rows of three: growth, angiogenesis, empty; then metastasis, empty, apoptosis. Down
		// from growth goes to metastasis, Right skips the empty cell to apoptosis, Right again
		// wraps to metastasis, and Up returns to growth.
		DioramaInfo.sceneStructure = new SceneTermLink[,] {
			{ Link(DioramaInfo.SCENE_GROWTH), Link(DioramaInfo.SCENE_ANGIOGINESIS), null },
			{ Link(DioramaInfo.SCENE_METASTASIS), null, Link(DioramaInfo.SCENE_APOPTOSIS) } };
		Open();
		Assert.True(SceneManager.zoomInPossible);
		Assert.False(SceneManager.zoomOutPossible);

		Engine.Key(KeyCode.DownArrow);
		Settle();
		Assert.Equal(DioramaInfo.SCENE_METASTASIS, Application.loadedLevelName);
		Assert.True(SceneManager.zoomOutPossible);
		Engine.Key(KeyCode.RightArrow);
		Settle();
		Assert.Equal(DioramaInfo.SCENE_APOPTOSIS, Application.loadedLevelName);
		Engine.Key(KeyCode.RightArrow);
		Settle();
		Assert.Equal(DioramaInfo.SCENE_METASTASIS, Application.loadedLevelName);
		Engine.Key(KeyCode.UpArrow);
		Settle();
		Assert.Equal(DioramaInfo.SCENE_GROWTH, Application.loadedLevelName);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ASceneAloneInItsRowHasNoNeighbourToMoveTo()
	{
		Engine.Fresh();
		// Growth is alone in row 0, so both moves return false and no scene is loaded.
		DioramaInfo.sceneStructure = new SceneTermLink[,] {
			{ Link(DioramaInfo.SCENE_GROWTH), null, null },
			{ Link(DioramaInfo.SCENE_METASTASIS), null, Link(DioramaInfo.SCENE_APOPTOSIS) } };
		Open();
		Assert.False(SceneManager.MoveOneSceneRight());
		Assert.False(SceneManager.MoveOneSceneLeft());
		Host.Frame();
		Assert.Equal(DioramaInfo.SCENE_GROWTH, Application.loadedLevelName);
	}

	[Fact]
	public void NavigatorStopsAtTheRowEndsAndADragPastTheEndSnapsBack()
	{
		Engine.Fresh();
		Open();
		Rect right = Of("Navigator", "Button").Single().rect.Value;
		Assert.True(right.x > 200);

		// Dragging right from the first scene pulls mainPos past the row start to -0.33; on
		// release it snaps back to 0 within 90 frames and no scene loads.
		Mouse(200, 60, true);
		for (int x = 260; x <= 500; x += 60) Mouse(x, 60, true);
		Assert.Equal(-0.33f, Navigator.instance.mainPos, 3);
		Mouse(500, 60, false);
		Host.RunFrames(90);
		Assert.Equal(0f, Navigator.instance.mainPos);
		Assert.Equal(DioramaInfo.SCENE_GROWTH, Application.loadedLevelName);

		Engine.Key(KeyCode.LeftArrow);
		Settle();
		// After Left wraps to apoptosis at the row end, the single navigator button is drawn on
		// the left side.
		Assert.True(Of("Navigator", "Button").Single().rect.Value.x < 100);
	}

	[Fact]
	public void ASceneOutsideTheStructureGetsNoNavigatorAndKeysChangeNothing()
	{
		Engine.Fresh();
		Open();
		// A scene outside the structure logs that fact and gets neither navigator nor main info
		// box; arrow keys then load no scene and show no message.
		SceneManager.LoadNewScene(DioramaInfo.SCENE_SOMATIC_CELL);
		Settle();

		Assert.Contains("this is a external startScene (not in scene sctructure)", Host.log);
		Assert.Null(GlobalControl.instance.GetComponent<Navigator>());
		Assert.Null(GlobalControl.instance.GetComponent<MainInfoBox>());
		Engine.Key(KeyCode.LeftArrow);
		Engine.Key(KeyCode.UpArrow);
		Host.RunFrames(2);
		Assert.Equal(DioramaInfo.SCENE_SOMATIC_CELL, Application.loadedLevelName);
		Assert.DoesNotContain(Host.Controls, r => r.owner == "BlendingTextMessage");
		Assert.Empty(Host.errors);
	}
}
