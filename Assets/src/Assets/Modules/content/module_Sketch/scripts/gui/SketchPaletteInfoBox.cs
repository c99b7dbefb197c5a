/*
 * Runs the sketch palette window, an InfoBox with two rows: tool toggles (pen, marker, rubber,
 * camera) with undo, redo and clear buttons, then six colour toggles. Tool and colour choices
 * write shared static drawing state (DrawingOptions size and brush flag, GUIControl.pickedColor,
 * PenController.noDrawing). They also switch paint mode, which focuses the window on layer 2 or
 * drops it to layer 0. Awake sets the static instance and Destroy clears it. Update rescales
 * buttons, spacing and window size from the screen size and font multipliers on every frame. Close
 * destroys the sketch and pen game objects before the base close.
 */
using UnityEngine;

using System;

/// <summary>
/// Info box for settings of the sketch module.
/// </summary>

[System.Serializable]
public class SketchPaletteInfoBox: InfoBox
{
	/**************************************************/
	// Constants
	/**************************************************/
	
	private float relButtonSize = 0.03125f;
	/// <summary>
	/// Relative sizes are fractions of screen width; for example 0.015 of 1920 pixels gives 28
	/// pixels of spacing after the int cast.
	/// </summary>
	private float relSpacing = 0.015f;
	
	/// <summary>
	/// These are start values; CalcRelWindowSize overwrites relWidth and relHeight before they are
	/// used.
	/// </summary>
	private float relX = 0.55f;
    private float relY = 0.05f;
	private float relWidth = 0.37f;
	private float relHeight = 0.2f;
	
	/**************************************************/
	// Attributes
	/**************************************************/
	
	public static SketchPaletteInfoBox instance;
		
	/// <summary>
	/// Starts false, so the SetPaintMode(true) call in Awake counts as a change and sets focus and
	/// layer 2.
	/// </summary>
	private bool paintMode = false;
	private int buttonSize;
	private GUISkin mySkin;
	private int spacing;
	private Rect myRect;
    public GameObject sketchGO;
    private float alpha = 1;
    
    /// <summary>
    /// Exactly one tool flag is true at a time, since each tool block calls resetStates before
    /// setting its own flag.
    /// </summary>
    private bool markerState = false;
    private bool rubberState = false;
    private bool cameraState = false;
    private bool penState = true;
    
    /// <summary>
    /// Exactly one colour flag is true at a time; red is selected first.
    /// </summary>
    private bool colorGreenState   = false;
    private bool colorBlueState    = false;
    private bool colorYellowState  = false;
    private bool colorBlackState   = false;
    private bool colorWhiteState   = false;
    private bool colorRedState     = true;
	
	/**************************************************/
	// Methods derived from Monobehaviour
	/**************************************************/
	
	public override void Awake ()
	{
		instance = this;
		
		SetOptions(0, true, false, false, true, true, false, false, false, false);
		backgroundShading = false;
		// Button size and relative window size must be computed before SetRelativeBounds, or the
		// start values 0.37 and 0.2 would be used.
		UpdateButtonSize();
		CalcRelWindowSize();
		SetRelativeBounds(relX, relY, relX+relWidth, relY+relHeight);
        SetPaintMode(true);
        mySkin = (GUISkin) Resources.Load("core/modules/sketch/skins/SketchSkin");
        penState = true;
        colorRedState = true;
		
		base.Awake();
	}
	
	
	public override void OnGUI ()
	{	
		// Sketch textures are drawn first, then the info box itself through the base call.
		CamScript.DrawTextures();
		
		base.OnGUI();
	}
	
	
	/**************************************************/
	// Methods derived from InfoBox
	/**************************************************/
	
	protected override string GetTitle ()
	{
		return Language.actualCoreLanguage.GetTerm("core_module_sketch").title;
	}
	
	
	
	public override void Destroy ()
	{
        // Clearing the instance, leaving paint mode (layer 0) and blocking drawing all happen
        // before the base teardown.
        instance = null;
		SetPaintMode(false);
        PenController.noDrawing = true;
        
		base.Destroy();
	}
	
    protected override void DrawMainContent()
    {
    	GUILayout.BeginHorizontal();
        // Toggle returns true while a selected toggle stays on, so the selected tool's block
        // re-runs on every GUI pass and reapplies its settings. Clicking an active toggle changes
        // nothing.
        if(GUILayout.Toggle(penState,"",mySkin.GetStyle("PainterPen"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
            DrawingOptions.size = 1.3f;
            DrawingOptions.isBrush = true;
            alpha = 1f;
            // Keeps the current RGB and replaces only alpha, so the pen draws opaque in whatever
            // colour is picked.
            GUIControl.pickedColor = new Color (GUIControl.pickedColor.r, GUIControl.pickedColor.g, GUIControl.pickedColor.b, alpha);
            
            PenController.noDrawing = false;

			SetPaintMode(true);
			
            resetStates();
            penState = true;
        }
        GUILayout.Space(spacing);
        
        if(GUILayout.Toggle(markerState,"",mySkin.GetStyle("PainterMarker"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
	        // Marker width grows with the font multiplier; for example 1.5 gives 6.0. The alpha of
	        // 0.5 makes marker strokes half transparent.
	        DrawingOptions.size = 4.0f * Layout.userFontSizeMultiplicator;
            DrawingOptions.isBrush = true;
            alpha = 0.5f;
            GUIControl.pickedColor = new Color (GUIControl.pickedColor.r, GUIControl.pickedColor.g, GUIControl.pickedColor.b, alpha);
			
			PenController.noDrawing = false;
			
            SetPaintMode(true);

            resetStates();
            markerState = true;
        }
        GUILayout.Space(spacing);
        
        if(GUILayout.Toggle(rubberState,"",mySkin.GetStyle("PainterRubber"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize)))
        {
            // The rubber leaves alpha and pickedColor untouched and only turns the brush flag off.
            DrawingOptions.size = 5f;
			DrawingOptions.isBrush = false;
			
			PenController.noDrawing = false;
			
			SetPaintMode(true);
			
			resetStates();
			rubberState = true;
        }
		GUILayout.Space(spacing);
        
        // Camera mode blocks drawing and drops paint mode. Because this block runs on each pass
        // while the mode is selected, paint mode set by undo, redo or clear is turned off again on
        // the next pass.
        if(GUILayout.Toggle(cameraState,"",mySkin.GetStyle("PainterCamera"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
        	PenController.noDrawing = true;
        	
        	SetPaintMode(false);

            resetStates();
            cameraState = true;
        }
        GUILayout.Space(spacing);        

        if(GUILayout.Button("",mySkin.GetStyle("PainterUndo"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
			CamScript.UndoLastStep();

        	SetPaintMode(true);
        }
        GUILayout.Space(spacing);
        
        if(GUILayout.Button("",mySkin.GetStyle("PainterRedo"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
			CamScript.RedoLastStep();
			
			SetPaintMode(true);
		}
		GUILayout.Space(spacing);
		
        if(GUILayout.Button("",mySkin.GetStyle("PainterDelete"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
			CamScript.ClearActualDrawing();
			
			SetPaintMode(true);
		}
        GUILayout.EndHorizontal();
        
        
        // This empty vertical group only adds a gap between the tool row and the colour row.
        GUILayout.BeginVertical();
        GUILayout.Space(spacing);
        GUILayout.EndVertical();
        
        GUILayout.BeginHorizontal();
        
        // Indents the colour row by one and a half spacings, for example 28 * 1.5 = 42 pixels.
        GUILayout.Space(spacing*1.5f);
        
        if(GUILayout.Toggle(colorRedState,"",mySkin.GetStyle("PainterColorRed"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
            // Each colour uses the current alpha, so a colour picked while the marker is active
            // stays half transparent.
            GUIControl.pickedColor = new Color (0.8352941176470589f, 0.16078431372549020f, 0.07058823529411765f, alpha);
            resetColorStates();
            colorRedState = true;
        }
        GUILayout.Space(spacing);
        
        if(GUILayout.Toggle(colorGreenState,"",mySkin.GetStyle("PainterColorGreen"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
            GUIControl.pickedColor = new Color (0.08627450980392157f, 0.5411764705882353f, 0.2980392156862745f, alpha);
            resetColorStates();
            colorGreenState = true;
        }
        GUILayout.Space(spacing);
        
        if(GUILayout.Toggle(colorBlueState,"",mySkin.GetStyle("PainterColorBlue"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
            GUIControl.pickedColor = new Color (0f, 0.6196078431372549f, 0.8823529411764706f, alpha);
            resetColorStates();
            colorBlueState = true;
        }
        GUILayout.Space(spacing);
        
        if(GUILayout.Toggle(colorYellowState,"",mySkin.GetStyle("PainterColorYellow"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
            GUIControl.pickedColor = new Color (1f, 0.9294117647058824f, 0, alpha);
            resetColorStates();
            colorYellowState = true;
        }
        GUILayout.Space(spacing);
        
        if(GUILayout.Toggle(colorBlackState,"",mySkin.GetStyle("PainterColorBlack"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
            GUIControl.pickedColor = new Color (0, 0, 0, alpha);
            resetColorStates();
            colorBlackState = true;
        }
        GUILayout.Space(spacing);
        
        if(GUILayout.Toggle(colorWhiteState,"",mySkin.GetStyle("PainterColorWhite"), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))) {
            GUIControl.pickedColor = new Color (1, 1, 1, alpha);
            resetColorStates();
            colorWhiteState = true;
        }
        GUILayout.EndHorizontal();
    }
    
    private void resetStates () {
        penState = false;
        markerState = false;
        rubberState = false;
        cameraState = false;
    }
    private void resetColorStates () {
        colorRedState = false;
        colorGreenState = false;
        colorBlueState = false;
        colorYellowState = false;
        colorBlackState = false;
        colorWhiteState = false;
    }
      
    /**************************************************/
	// Additional methods
	/**************************************************/
	
	private void SetPaintMode(bool newPaintMode)
	{
		// The early return means SetFocus and SetLayer run only when the mode actually changes,
		// not on every GUI pass that requests it.
		if (newPaintMode == paintMode)
			return;
		
		if (newPaintMode)
		{
			SetFocus();
			
			SetLayer(2);
		}
		else
		{
			SetLayer(0);
		}
		
		paintMode = newPaintMode;
	}
	
	
	public override void Update ()
	{
		// Sizes are recomputed after the base update, so buttons and the window follow screen or
		// font multiplier changes every frame.
		base.Update();
		UpdateButtonSize();
		SetBounds();
	}
	
	/**************************************************/
	// Closing method, anyway (even KEEP OPEN)!
	/**************************************************/
    public override void Close (){

        // destroy ressources
		UnityEngine.Object.Destroy(sketchGO);
		UnityEngine.Object.Destroy(NetworkManager.penGO);
        base.Close();
    }
		
	private void CalcRelWindowSize()
	{
		// Seven buttons plus seven spacings; at multiplier 1 this is 7 * 0.03125 + 7 * 0.015 =
		// 0.32375 of screen width.
		relWidth = ((7 * relButtonSize) +  (7 *relSpacing)) * Layout.userFontSizeExtraMultiplicator;
		
		// For 1920x1080 and multipliers of 1: 0.0625 + sqrt(0.8/1080) * (1920/1080)^2 ≈ 0.0625 +
		// 0.0860, plus 0.025 and 0.03, gives about 0.2035, or roughly 220 pixels.
		relHeight = (2* relButtonSize) + Mathf.Sqrt(0.8f/Screen.height) * Mathf.Pow(1f * Screen.width / Screen.height, 2) + (0.025f * Layout.userFontSizeMultiplicator) + (2.0f * relSpacing);	
		relHeight *= Layout.userFontSizeExtraMultiplicator;

	}
	
	private void SetBounds()
	{
		CalcRelWindowSize();		
		
		// The current position is kept and only width and height are replaced, for example 0.32375
		// * 1920 ≈ 622 pixels wide.
		myRect.x = bounds.x;
		myRect.y = bounds.y;
		myRect.width = relWidth * Screen.width;
		myRect.height = relHeight * Screen.height;
		
		bounds = myRect;
	}

	public void UpdateButtonSize()
	{
		// The int cast truncates; 0.03125 * 1920 gives 60-pixel buttons at multiplier 1.
		buttonSize = (int) (relButtonSize * Screen.width * Layout.userFontSizeExtraMultiplicator);
		
		spacing = (int) (relSpacing * Screen.width * Layout.userFontSizeExtraMultiplicator);
	}
}
