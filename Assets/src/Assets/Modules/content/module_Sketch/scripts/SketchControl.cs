using UnityEngine;

/// <summary>
/// The sketch module: draws on the screen. CoreModules.LoadModules instantiates its prefab
/// (core/modules/sketch/sketchControl: this object with the drawing cameras CameraHPDrawing,
/// CameraHPDrawing_temp and the PainterCamera as children) in every scene but scene_loading;
/// it opens the palette, whose closing destroys this object.
/// </summary>
public class SketchControl : MonoBehaviour
{
	/**
	 * Module name.
	 */
	public static string moduleName = "Sketch";
	/**
	 * Module version.
	 */
	public static string moduleVersion = "1.0";
	
	public void Awake()
	{
		// the drawing cameras render into screen-sized targets (CamScript takes them as its drawing textures)
		foreach (Camera drawingCamera in GetComponentsInChildren<Camera>())
		{
			// Targets set in the prefab are kept. The ones created here take the screen size at
			// Awake and don't follow later resizes.
			if (drawingCamera.targetTexture == null)
				drawingCamera.targetTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
		}
		
		// the pen (the palette's Close destroys it)
		NetworkManager.penGO = new GameObject("Pen");
		NetworkManager.penGO.AddComponent<PenController>();
		
		// the palette is a dialog of the framework's GUI (none when the core is started externally)
		if (GlobalControl.instanceGameObject)
		{
			// The palette lives on the global object rather than this one, so it is handed this
			// object to destroy on Close.
			SketchPaletteInfoBox palette = GlobalControl.instanceGameObject.AddComponent<SketchPaletteInfoBox>();
			palette.sketchGO = gameObject;
		}
	}
}
