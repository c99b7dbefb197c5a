/*
 * Boots the whole player with only the sketch palette showing and drives the drawing tools through
 * its GUI controls. Results are read back from the line and fill textures that CamScript keeps.
 * Boot gives each test a new web root directory and a saved preference that skips the welcome
 * screen. Mouse work goes through Engine.Click, Engine.Drag or Host's mouse setters, and GUI
 * rectangles are flipped with Screen.height where mouse coordinates are needed.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SketchTests
{
	static int UndoSteps()
	{
		// The private static undoSteps is read by reflection. Two undos give 2 and a redo then
		// gives 1, so it counts the steps currently undone.
		return (int)typeof(CamScript).GetField("undoSteps", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}

	// A start with no dialog over the scene but the palette.
	static void Boot()
	{
		string dir = Engine.Fresh();
		// The web root is pointed at the fresh directory before Restart and Boot run.
		System.Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", dir);
		Engine.Restart();
		PlayerPrefsX.SetBool("dontShowWelcomeScreenV2", true);
		Engine.Boot();
	}

	[Fact]
	public void InCameraModeAClickOnTheMainInfoBoxBringsItForward()
	{
		Boot();
		Host.Press("PainterCamera");
		// The click lands on the rectangle of the info box's background control, found among the
		// recorded GUI controls.
		Engine.Click(Host.Controls.First(r => r.owner == "MainInfoBox" && r.style == "background").rect.Value);
		Assert.True(MainInfoBox.instance.hasFocus);
		Assert.Contains(Host.Controls, r => r.text == "More information" && r.enabled);
	}

	[Fact]
	public void ThePenDrawsOutsideThePaletteTheRubberWipesAndUndoBringsTheStrokeBack()
	{
		Boot();
		Host.Press("PainterPen");
		Host.Press("PainterColorBlue");
		// A horizontal stroke: texture row 321 is inked, and row 330, nine rows above, stays
		// transparent.
		Engine.Drag(new Vector2(100, 400), new Vector2(600, 400));
		Texture2D lines = CamScript.GetActualLinePainting();
		Assert.Equal(GUIControl.pickedColor, lines.GetPixel(300, 321));
		Assert.Equal(0f, lines.GetPixel(300, 330).a);

		Host.Press("PainterRubber");
		// The vertical rubber stroke at x 300 crosses the line, clearing it there but not at x
		// 200.
		Engine.Drag(new Vector2(300, 300), new Vector2(300, 500));
		Assert.Equal(0f, CamScript.GetActualLinePainting().GetPixel(300, 320).a);
		Assert.Equal(GUIControl.pickedColor, CamScript.GetActualLinePainting().GetPixel(200, 320));
		Host.Press("PainterUndo");
		Assert.Equal(GUIControl.pickedColor, CamScript.GetActualLinePainting().GetPixel(300, 320));

		Host.Press("PainterPen");
		Rect palette = SketchPaletteInfoBox.instance.GetBounds();
		// A stroke that begins on the palette must not draw, even where it ends outside the
		// palette.
		Engine.Drag(palette.center, new Vector2(300, Screen.height - 100));
		Assert.Equal(0f, CamScript.GetActualLinePainting().GetPixel(300, 100).a);
	}

	[Fact]
	public void DeleteClearsTheLinesAndTheFills()
	{
		Boot();
		Texture2D drawn = new Texture2D(Screen.width, Screen.height);
		drawn.SetPixels(Enumerable.Repeat(Color.red, Screen.width * Screen.height).ToArray());
		CamScript.SetActualLinePainting(drawn);
		CamScript.SetActualFloodFillPainting(drawn);
		Assert.Equal(Color.red, CamScript.GetActualLinePainting().GetPixel(5, 5));
		Host.Press("PainterDelete");
		Assert.Equal(0f, CamScript.GetActualLinePainting().GetPixel(5, 5).a);
		Assert.Equal(0f, CamScript.GetActualFloodFillPainting().GetPixel(5, 5).a);
	}

	[Fact]
	public void AFillStopsAtALine()
	{
		Boot();
		Texture2D line = new Texture2D(Screen.width, Screen.height);
		// A full-height black column at x 10 splits the picture. A fill from (5,5) must reach
		// column 0 at the top while the line and x 11 beyond it stay transparent; the result is
		// read after one frame.
		for (int y = 0; y < Screen.height; y++) line.SetPixel(10, y, Color.black);
		CamScript.SetActualLinePainting(line);
		CamScript.FloodFill(5, 5, Color.blue);
		Host.Frame();
		Texture2D fills = CamScript.GetActualFloodFillPainting();
		Assert.Equal(Color.blue, fills.GetPixel(0, Screen.height - 1));
		Assert.Equal(0f, fills.GetPixel(10, 5).a);
		Assert.Equal(0f, fills.GetPixel(11, 5).a);
	}

	[Fact]
	public void SketchPaletteSetsTheDrawingStateUndoesThroughCamScriptAndClosesTheModule()
	{
		Boot();
		Assert.Contains(CoreModules.moduleInfos, m => m.name == SketchControl.moduleName);
		GameObject module = SketchPaletteInfoBox.instance.sketchGO;
		Assert.NotNull(module.GetComponent<SketchControl>());

		Host.Press("PainterMarker");
		// The marker size scales with the user font size, while the rubber uses a fixed 5.
		Assert.Equal(4f * Layout.userFontSizeMultiplicator, DrawingOptions.size);
		Assert.True(DrawingOptions.isBrush);
		Assert.False(PenController.noDrawing);
		Host.Press("PainterColorBlue");
		Assert.Equal(new Color(0f, 0.6196078431372549f, 0.8823529411764706f, 0.5f), GUIControl.pickedColor);
		Host.Press("PainterRubber");
		Assert.Equal(5f, DrawingOptions.size);
		Assert.False(DrawingOptions.isBrush);

		// Two prepared strokes leave two undo states, so both undos have something to undo.
		CamScript.PrepareLineDraw();
		CamScript.PrepareLineDraw();
		Host.Press("PainterUndo");
		Host.Press("PainterUndo");
		Assert.Equal(2, UndoSteps());
		Host.Press("PainterRedo");
		Assert.Equal(1, UndoSteps());
		Host.Press("PainterDelete");

		Host.Press("PainterCamera");
		Assert.True(PenController.noDrawing);

		// The click target falls back to the last recorded control and is replaced by the one
		// labelled Sketch if present. GUI y runs downward, so the mouse y is Screen.height minus
		// it.
		Rect palette = Host.Controls[Host.Controls.Count - 1].rect.Value;
		foreach (GUIRecord r in Host.Controls) if (r.text == "Sketch") palette = r.rect.Value;
		Host.SetMousePosition(palette.center.x, Screen.height - palette.center.y);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Press("PainterPen");
		Assert.Equal(1.3f, DrawingOptions.size);
		Host.Press("close");
		Host.RunFrames(60);
		// Unity's bool test on a destroyed object gives false, so this checks that the close
		// destroyed the module within 60 frames.
		Assert.False(module);
		Assert.Null(SketchPaletteInfoBox.instance);
		Assert.True(PenController.noDrawing);
		Assert.DoesNotContain(Host.Controls, r => r.style == "PainterPen");
	}
}
