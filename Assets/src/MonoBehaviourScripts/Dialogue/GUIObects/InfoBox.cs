/*
 * Draws a titled dialogue box with optional close, minimize and maximize icons, and keeps all open
 * boxes in a static stack of ten layers that sets drawing depth, focus and background shading.
 * Awake registers the box and wires its draw hooks into a TiteledBoxInfo, and SetOptions stores
 * the options, pauses the game if asked and places the box in a layer. Each frame, Update derives
 * bounds from standardBounds and advances the fade and resize timers, while OnGUI passes the
 * TiteledBoxInfo to InfoBoxLayout.DrawTitledBox and acts on icon clicks. Close starts a fade-out,
 * after which Update calls Destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Icon button for a box title. wasClicked is read-once: the getter clears the flag, so only the
/// first reader after a Draw sees the click.
/// </summary>
public class TiteledBoxIcon
{
	protected GUIStyle iconStyle;
	public bool _wasClicked = false;
	public bool visable = true;
	public bool clickable = true;
	
	public TiteledBoxIcon( GUIStyle iconStyle )
	{
		this.iconStyle = iconStyle;
	}
	
	public bool wasClicked
	{
		get
		{
			if( _wasClicked )
			{
				_wasClicked = false;
				return true;
			}
			
			return false;
		}
	}
	
	public virtual GUIStyle GetIconStyle()
	{
		return iconStyle;
	}
	
	public virtual void Draw( Rect rect )
	{
		// RepeatButton reports true on every event while the button is held, not only on release.
		// Setting clickable to false masks that, and InfoBox uses this to ignore clicks while a
		// resize animation runs.
		_wasClicked = GUI.RepeatButton( rect, string.Empty, GetIconStyle() );
		
		if( !clickable )
			_wasClicked = false;
	}
	
	
	public static TiteledBoxIcon GetDefaultCloseButton()
	{
		return new TiteledBoxIcon( Layout.control_style_close );
	}
	
	public static TiteledBoxSwitchIcon GetDefaultMinimizeButton()
	{
		return new TiteledBoxSwitchIcon( Layout.control_style_minimize_active, Layout.control_style_minimize );
	}
	
	public static TiteledBoxSwitchIcon GetDefaultMaximizeButton()
	{
		return new TiteledBoxSwitchIcon( Layout.control_style_maximize_active, Layout.control_style_maximize );
	}
}

/// <summary>
/// Two-state icon that shows the second style while switched and flips switched whenever its Draw
/// registers a click.
/// </summary>
public class TiteledBoxSwitchIcon : TiteledBoxIcon
{
	protected GUIStyle iconStyleSwitched;
	public bool switched = false;
	
	public TiteledBoxSwitchIcon( GUIStyle iconStyle, GUIStyle iconStyleSwitched ) : base( iconStyle )
	{
		this.iconStyleSwitched = iconStyleSwitched;
	}
	
	public override GUIStyle GetIconStyle()
	{
		return switched?iconStyleSwitched:iconStyle;
	}
	
	public override void Draw( Rect rect )
	{
		base.Draw( rect );
		if( _wasClicked )
			switched = !switched;
	}
}

/// <summary>
/// Carries the input and output of one InfoBoxLayout.DrawTitledBox call: InfoBox fills bounds,
/// title, flags and hooks first, and reads the rect fields back after the call.
/// </summary>
public class TiteledBoxInfo
{
	public Rect bounds = new Rect();
	public string title = string.Empty;
	public bool drawPanel = true;
	public bool contentScrollable;
	public bool drawScrollableContentBorder;
	public bool titleClicked;
	public float panelHeightMulti = 1;
	public List<TiteledBoxIcon> icons = new List<TiteledBoxIcon>();
	
	public LayoutScrollView scrollView = new LayoutScrollView();
	/// <summary>
	/// RectOffset takes ints, so any fractional part of the Layout paddings is dropped.
	/// </summary>
	public RectOffset contentPadding = new RectOffset( (int)Layout.leftPadding, (int)Layout.rightPadding, (int)Layout.topPadding, (int)Layout.bottomPadding );
	
	public Action DrawAboveScrollableContent;
	
	public Action DrawMainContent;
	
	public Action DrawBelowScrollableContent;
	
	public Action DrawPanelContent;
	
	public Rect titleBackgroundRect = new Rect();
	public Rect titleRect = new Rect();
	public Rect contentRect = new Rect();
	public Rect resultingContentRect = new Rect();
	public Rect panelRect = new Rect();
	
	
	public TiteledBoxInfo()
	{
	}
	
	
	public void AddIcon( TiteledBoxIcon icon )
	{
		icons.Add( icon );
	}
	
	/// <summary>
	/// Takes the scroll view's resulting rect when content scrolls and contentRect otherwise,
	/// copied through RectSupplier.Clone.
	/// </summary>
	public void ComputeResultingContentRect()
	{
		resultingContentRect = RectSupplier.Clone( contentScrollable?scrollView.resultingRect:contentRect );
	}
	
}

public class InfoBox : GUITextObject
{
	protected bool backgroundShading = true;
	protected int guiDepth;
	/// <summary>
	/// Seconds into the fade, kept between 0 and fadeDuration. Update raises it during fade-in and
	/// lowers it during fade-out.
	/// </summary>
	private float actualFadeTime = 0;
	private float fadeDuration = 0.4f;
	protected float fadePercent = 0;
	protected bool fadeIn = false;
	protected bool fadeOut = false;
	protected bool activateFading = true;
	protected bool setGlobalPause = true;
	/// <summary>
	/// Pause state captured by SetOptions before it paused the game, and restored by Close. The
	/// next field does the same job for maximize.
	/// </summary>
	private bool sceenWasPausedBeforeAwake;
	private bool sceenWasPausedBeforeFullscreen;
	public int layerIndex = 0;
	protected bool _maximize = false;
	private float maximizeActualTime = 0;
	private float maximizeDuration = 0.4f;
	/// <summary>
	/// Last maximize state whose animation has finished. While it differs from _maximize, Update
	/// keeps running the transition and the icons stay unclickable.
	/// </summary>
	private bool maximizeOld = false;
	private float maximizePercent = 0;
	protected bool _minimize = false;
	private float minimizeActualTime = 0;
	private float minimizeDuration = 0.4f;
	private bool minimizeOld = false;
	private float minimizePercent = 0;
	
	
	public InfoBox()
	{
	}
	
	/// <summary>
	/// Shared with InfoBoxLayout by ref in OnGUI, which copies the rects it gets back into the
	/// fields exposed below.
	/// </summary>
	TiteledBoxInfo titeledBoxInfo = new TiteledBoxInfo();
	protected bool sizeChangable;
	protected bool dragable;
	
	protected string uniqueName = string.Empty;

   	/// <summary>
   	/// Each box gets its own icon instances. They reach titeledBoxInfo.icons only through
   	/// SetOptions or the Add*Icon methods.
   	/// </summary>
   	protected TiteledBoxIcon closeIcon = TiteledBoxIcon.GetDefaultCloseButton();
	protected TiteledBoxSwitchIcon minimizeIcon = TiteledBoxIcon.GetDefaultMinimizeButton();
	protected TiteledBoxSwitchIcon maximizeIcon = TiteledBoxIcon.GetDefaultMaximizeButton();
	
	
	// Layer Stuff
	static List<InfoBox> infoBoxes = new List<InfoBox>();
	/// <summary>
	/// One list per layer, index 0 to 9. The slots start null and only ResetBoxData creates the
	/// lists, so it must run before any box is layered.
	/// </summary>
	static List<InfoBox>[] infoBoxLayer = new List<InfoBox>[ 10 ];
	public static int highestUsedLayer = -1;
	private static InfoBox infoBoxInFocus = null;
	private static InfoBox lowestAccessibleInfoBox = null;
	
	// Determines depth with which infoBoxes are display by OnGUI. 
	// First come first serve. Newer infoBoxes are below older infoBoxes.
	private static void UpdateLayer()
	{
		// Depth counts down across layers and, within a layer, across list order. For example,
		// layer 0 holding A then B and layer 1 holding C give A -1000, B -1001 and C -1002, so
		// later and higher boxes get lower GUI.depth.
		int guiDepth = -1000;
		highestUsedLayer = -1;
		infoBoxInFocus = null;
		lowestAccessibleInfoBox = null;
			
		for( int i = 0; i < infoBoxLayer.Length; i++ )
		{
			List<InfoBox> layerInfoBoxes = infoBoxLayer[ i ];
			
			if( layerInfoBoxes.Count > 0 )
				highestUsedLayer = i;
			
		   	for( int j = 0; j < layerInfoBoxes.Count; j++ )
		   	{	
				layerInfoBoxes[ j ].guiDepth = guiDepth--;
				layerInfoBoxes[ j ].layerIndex = i;
		   	}
		}
		
		if( highestUsedLayer > -1 )
		{
			List<InfoBox> layerInfoBoxes = infoBoxLayer[ highestUsedLayer ];
			// Focus goes to the last box in the highest non-empty layer.
			infoBoxInFocus = layerInfoBoxes[ layerInfoBoxes.Count - 1 ];
			
			if( highestUsedLayer > 0 )
			{
				// Only when a box sits above layer 0 does the first box of the top layer become
				// lowestAccessibleInfoBox, which OnGUI uses to draw the background shading.
				lowestAccessibleInfoBox = layerInfoBoxes[ 0 ];
				infoBoxInFocus = layerInfoBoxes[ layerInfoBoxes.Count - 1 ];
			}
		}
	}
	
	// Adds infoBox to given layerIndex
	protected static void AddToLayer( InfoBox infoBox, int layerIndex )
	{
		// layerIndex must be 0 to 9, and ResetBoxData must already have filled the array.
		infoBoxLayer[ layerIndex ].Add( infoBox );
		UpdateLayer();
	}
		 
	// Removes infoBox from all layers. Removed infoBox is invisable afterwards.
	protected static void RemoveFromLayer( InfoBox infoBox, bool updateLayer = true )
	{
		// A box is in at most one list because SetLayer removes before it adds, so the search
		// stops at the first hit.
		foreach( List<InfoBox> layerInfoBoxes in infoBoxLayer )
			if( layerInfoBoxes.Remove( infoBox ) )
				break;
		
		// Update layer
		if( updateLayer )
			UpdateLayer();
	}
	
	// Removes all infoBoxes from the layer.
	public static void ResetBoxData()
	{
		// Each registered box saves its rect before the registry is cleared, and every layer gets
		// a fresh empty list.
		for( int i = 0; i < infoBoxes.Count; i++ )
		{
			infoBoxes[ i ].SavePositionAndSize();
		}
		
		infoBoxes.Clear();
		infoBoxInFocus = null;
		
		for( int i = 0; i < infoBoxLayer.Length; i++ )
		{
			infoBoxLayer[ i ] = new List<InfoBox>();
		}
	}
	
	public Rect titleRect{ get{ return _titleRect; } }
	Rect _titleRect = new Rect();
	public Rect contentRect{ get{ return _contentRect; } }
	Rect _contentRect = new Rect();
	public Rect panelRect{ get{ return _panelRect; } }
	Rect _panelRect = new Rect();
	
	
	// Calls upon loading. Registers the infoBox and starts fading in.
	public override void Awake() 
	{
		// Hooks are bound as delegates, so subclass overrides of the Draw* methods are the ones
		// InfoBoxLayout calls.
		infoBoxes.Add( this );
		fadeIn = true;
		
		titeledBoxInfo.DrawAboveScrollableContent = DrawAboveScrollableContent;
		titeledBoxInfo.DrawBelowScrollableContent = DrawBelowScrollableContent;
		titeledBoxInfo.DrawMainContent = DrawMainContent;
		titeledBoxInfo.DrawPanelContent = DrawPanelContent;
		
		// This does something only if the box's current layerIndex already equals the top used
		// layer.
		SetFocus();
		
		base.Awake();
	}
	
	public virtual void SetOptions( int layerIndex, bool activateFading = true, bool setGlobalPause = true )
	{
		SetOptions( layerIndex, activateFading, setGlobalPause, false, false, false, false, false, true, false );
	}
	
	public virtual void SetOptions( int layerIndex, bool activateFading, bool setGlobalPause, bool sizeChangable, bool dragable  )
	{
		SetOptions( layerIndex, activateFading, setGlobalPause, sizeChangable, dragable, false, false, false, true, false );
	}
	
	public virtual void SetOptions( int layerIndex, bool activateFading, bool setGlobalPause, bool sizeChangable, bool dragable, bool closeIcon, bool minimizeIcon, bool maximizeIcon, bool showPanel, bool scrollable )
	{
		this.activateFading = activateFading;
		this.setGlobalPause = setGlobalPause;
		
		// The earlier pause state is saved first, so Close can put it back instead of unpausing
		// unconditionally.
		if( setGlobalPause )
		{
			sceenWasPausedBeforeAwake = GlobalControl.isPaused;
			GlobalControl.isPaused = true;
		}
		
		this.sizeChangable = sizeChangable;
		this.dragable = dragable;
		
		this.showPanel = showPanel;
		
		titeledBoxInfo.contentScrollable = scrollable;
		
		// Icons are appended in the order minimize, maximize, close.
		if( minimizeIcon )
			AddMinimizeIcon();
		
		if( maximizeIcon )
			AddMaximizeIcon();
		
		if( closeIcon )
			AddCloseIcon();
		
		// Placing the box last also reruns UpdateLayer, so depth and focus reflect the new box.
		SetLayer( layerIndex );
	}
	
	protected void SetScrollPosition( Vector2 newScrollPosition )
	{
		if( titeledBoxInfo.scrollView != null )
			titeledBoxInfo.scrollView.SetScrollPosition( newScrollPosition );
	}
	
	protected Vector2 GetScrollPosition()
	{
		return titeledBoxInfo.scrollView != null?titeledBoxInfo.scrollView.GetScrollPosition():Vector2.zero;
	}
	
	public void SetLayer( int layerIndex )
	{
		// Passes false because AddToLayer calls UpdateLayer anyway, which avoids a second pass.
		RemoveFromLayer( this, false );
		AddToLayer( this, layerIndex );
	}
	
	public void AddCloseIcon()
	{
		titeledBoxInfo.AddIcon( closeIcon );
	}
	
	public void AddMinimizeIcon()
	{
		titeledBoxInfo.AddIcon( minimizeIcon );
	}
	
	public void AddMaximizeIcon()
	{
		titeledBoxInfo.AddIcon( maximizeIcon );
	}
	
	public void SetScrollable( bool scrollable, bool border = false )
	{
		titeledBoxInfo.contentScrollable = scrollable;
		titeledBoxInfo.drawScrollableContentBorder = border;
	}
	
	protected void SetScrollView( LayoutScrollView newScrollview )
	{
		titeledBoxInfo.scrollView = newScrollview;
	}
	
	protected void SetPanelHeightMulti( float panelHeightMulti )
	{
		titeledBoxInfo.panelHeightMulti = panelHeightMulti;
	}
	
	public void SetFocus()
	{
		// A box in the top layer is moved to the end of its list, which makes it the focused box
		// with the lowest depth. Boxes in lower layers cannot take focus.
		if( layerIndex == highestUsedLayer )
			SetLayer( layerIndex );
	}
	
	public bool showPanel
	{
		get{ return titeledBoxInfo.drawPanel; }
		set{ titeledBoxInfo.drawPanel = value; }
	}
		
	public bool minimize
	{
		get{ return _minimize; }
		set
		{
			_minimize = value;
			
			// Leaving fullscreen through minimize restores the pause state saved when the box was
			// maximized.
			if( _maximize )
				GlobalControl.isPaused = sceenWasPausedBeforeFullscreen;
			
			_maximize = false;

			minimizeIcon.switched = value;
			// All three icons stay unclickable until Update finishes the minimize transition and
			// turns them back on.
			minimizeIcon.clickable = false;
			maximizeIcon.switched = false;
			maximizeIcon.clickable = false;
			closeIcon.clickable = false;
		}
	}
	
	public bool maximize
	{
		get{ return _maximize; }
		set
		{
			// Pause state is saved or restored only on a real change, so setting the same value
			// twice does not overwrite the saved state.
			if( value != _maximize )
			{
				if( value )
				{
					sceenWasPausedBeforeFullscreen = GlobalControl.isPaused;
					GlobalControl.isPaused = true;
				}
				else
				{
					GlobalControl.isPaused = sceenWasPausedBeforeFullscreen;
				}
			}
			
			_maximize = value;
			_minimize = false;

			minimizeIcon.switched = false;
			minimizeIcon.clickable = false;
			maximizeIcon.switched = value;
			maximizeIcon.clickable = false;
			closeIcon.clickable = false;
		}
	}
	
	protected virtual void DrawTermEdit()
	{
		CoreModules.AddDisplayTermEdit( new Vector2( bounds.x, bounds.y ), languageTerm, false, true );
	}
	
	public override void RefreshText()
	{
		base.RefreshText();
		if( Language.isRightToLeft )
			Hook_CheckForRightToLeftText();
	}
	
	protected virtual void Hook_CheckForRightToLeftText()
	{
		Language.CheckForRightToLeftText( ref _languageTerm, titeledBoxInfo.titleRect.width, titeledBoxInfo.contentRect.width, _maximize );
	}

	protected virtual string GetTitle()
	{
		return languageTerm.title;
	}

	public bool hasFocus { get{ return this == infoBoxInFocus; } }
	
	public virtual void OnGUI() 
	{
		// Check if infobox should pop forward
		if( UnityEngine.Event.current.type == EventType.MouseDown )
		{
			// A click inside the box brings it forward, except while it is minimized or fading.
			if( !minimize && !fadeIn && !fadeOut && RectSupplier.MouseInside( bounds ) )
				SetFocus();
		}
		
		titeledBoxInfo.bounds = bounds;
		titeledBoxInfo.title = GetTitle();
		
		GUI.depth = guiDepth; // sets depth -> sort -> overlapping infoboxes
		GUI.skin = Layout.GetGlobalSkin();


		// Boxes below the top layer are drawn disabled at 0.75 transparency.
		if( layerIndex < highestUsedLayer )
		{
			GUI.enabled = false;
			Layout.SetGUITransparency( 0.75f );
		}
		
		if( fadeOut || !hasFocus )
		{
			GUI.enabled = false;
			Layout.SetGUITransparency( 2 );
		}
		
		if( activateFading )
		{
			// With fading on, this replaces the earlier transparency. For example, 0.2 s into a
			// 0.4 s fade an enabled box gets 1.0 × 0.2 / 0.4 = 0.5, and a disabled one gets 0.375.
			Layout.SetGUITransparency( ( GUI.enabled?1.0f:0.75f ) * ( actualFadeTime )/fadeDuration ); // set opacity by fading
		}
		
		// Only one box gets shading: the first box of the top layer, when that layer is above 0.
		if( this == lowestAccessibleInfoBox && backgroundShading )
			Layout.DrawShading();
		
		// Draw Term edit 
		DrawTermEdit();
		
		// Draw title, titleBackground, content and panel
		
		if( _maximize )
			InfoBoxLayout.BeginFullScreenStyle();
		
		// The rects are read back right after the call, so contentRect and friends lag by one
		// OnGUI pass on the first frame.
		InfoBoxLayout.DrawTitledBox( ref titeledBoxInfo );
		_titleRect = titeledBoxInfo.titleRect;
		_contentRect = titeledBoxInfo.resultingContentRect;
		_panelRect = titeledBoxInfo.panelRect;
		
		// GUI is re-enabled before the icon checks so that a disabled state does not leak into
		// later GUI code.
		GUI.enabled = true;
		
		// close
		if( closeIcon.wasClicked )
		{
			// Clicks are read after DrawTitledBox because that is where the icons get their click
			// state for this pass.
			closeIcon.clickable = false;
			Close();
		}
		
		if( _maximize )
			InfoBoxLayout.EndFullScreenStyle();
		
		if( maximizeIcon.wasClicked )
		{
			maximizeIcon.clickable = false;
			// The switch icon has already flipped during Draw, so its state becomes the new
			// maximize value.
			maximize = maximizeIcon.switched;
		}
		
		if( minimizeIcon.wasClicked )
		{
			minimizeIcon.clickable = false;
			minimize = minimizeIcon.switched;
		}
		
		// modify size
		if( sizeChangable && !maximize && !minimize && !fadeIn && !fadeOut )
			standardBounds = InfoBoxLayout.AddSizeChanger( this , standardBounds, new Vector2( 300, titeledBoxInfo.titleRect.height + titeledBoxInfo.panelRect.height ) );
		
		// Stores the depth used in this pass in the inherited depth field.
		depth = GUI.depth;
		
		InfoBoxLayout.LateOnGUI();
		LateOnGUI();
	}

	protected virtual void LateOnGUI()
	{}
	
	protected virtual void DrawMainContent()
	{
		if( languageTerm.sceneRelatedContent.paragraphs != null )
			foreach( LanguageParagraph paragraph in languageTerm.sceneRelatedContent.paragraphs )
			{
				InfoBoxLayout.DrawParagraph( paragraph, contentRect.width );
			}
	}
	
	protected virtual void DrawPanelContent()
	{ }
	
	protected virtual void DrawAboveScrollableContent()
	{ }
	
	protected virtual void DrawBelowScrollableContent()
	{ }
	
	// Do not use Layout.BeginArea()
	public override void UpdateBounds()
	{
	}
	
	private Rect oldBounds = new Rect();
	
	public Rect standardBounds = new Rect();
	
	public virtual void Update()
	{
		// Dragging runs only for the focused box when it is at rest: not maximized, minimized or
		// fading.
		if( dragable && !maximize && !minimize && !fadeIn && !fadeOut && hasFocus )
		{
			// Dragging
			standardBounds = DraggingSupplier.Drag( this, standardBounds, titeledBoxInfo.titleRect );
			// Position is clamped so at least one title height stays on screen, and size is capped
			// to the screen. For example, on a 1920 px wide screen with a 30 px title, x is
			// clamped to 0–1890.
			standardBounds = new Rect(
				Mathf.Clamp( standardBounds.x, 0, Screen.width - titleRect.height ),
				Mathf.Clamp( standardBounds.y, 0, Screen.height - titleRect.height ),
				Mathf.Min( standardBounds.width, Screen.width ),
				Mathf.Min( standardBounds.height, Screen.height ) );
		}

		bounds = standardBounds;
		// The box slides up into place as it fades in. On a 1080 px screen at fadePercent 0 it
		// starts 1080 / 14 ≈ 77 px lower, and at 1 the offset is zero.
		bounds.y += Screen.height / 14f * ( 1 - fadePercent );
			
		bounds = CalcMaximize( bounds, maximizePercent );
		bounds = CalcMinimize( bounds, minimizePercent );
		
		// Clicking the title of a minimized box restores it.
		if( minimize && titeledBoxInfo.titleClicked )
			minimize = false;
		
		// Fading
		if( activateFading )
		{
			if( fadeIn )
			{
				// Dividing by timeScale turns scaled frame time back into real seconds, so fades
				// keep their 0.4 s length when timeScale differs from 1.
				if( actualFadeTime < fadeDuration )
					actualFadeTime = Mathf.Min( actualFadeTime + Time.deltaTime / Time.timeScale , fadeDuration );
				else
					fadeIn = false;
			}
			
			if( fadeOut )
			{
				if( actualFadeTime > 0 )
					actualFadeTime = Mathf.Max( actualFadeTime - Time.deltaTime / Time.timeScale, 0 );
				else
				{
					fadeOut = false;
					// The box destroys itself once a fade-out reaches zero, which is how Close
					// finishes when fading is on.
					Destroy();
				}
			}
			
			// The eased fade progress drives the slide offset in the next Update.
			fadePercent = TransitionCS.Calc( TransitionCS.TYPES.cubic, 0, actualFadeTime / fadeDuration );
		}
		else
		{
			// Without fading, the box is fully in place at once and never slides.
			fadeIn = false;
			fadePercent = 1;
		}

		// The percent eases toward 1 while maximizing and toward 0 while restoring. When the time
		// is reached, it snaps to the end value, marks the state as done and unlocks the icons.
		if( maximizeOld != _maximize )
		{
			maximizeActualTime += Time.deltaTime / Time.timeScale;

			if( !maximizeOld  && _maximize )
			{
				maximizePercent = TransitionCS.Calc( TransitionCS.TYPES.cubic, 0, maximizeActualTime / maximizeDuration );
				
				if( maximizeActualTime >= maximizeDuration )
				{
					maximizePercent = 1;
					maximizeOld = _maximize;
					maximizeActualTime = 0;
					maximizeIcon.clickable = true;
					minimizeIcon.clickable = true;
					closeIcon.clickable = true;
				}
			}
			else
			{
				maximizePercent = 1 - TransitionCS.Calc( TransitionCS.TYPES.cubic, 0, maximizeActualTime / maximizeDuration );
				
				if( maximizeActualTime >= maximizeDuration )
				{
					maximizePercent = 0;
					maximizeOld = _maximize;
					maximizeActualTime = 0;
					maximizeIcon.clickable = true;
					minimizeIcon.clickable = true;
					closeIcon.clickable = true;
				}
			}
		}
		
		// minimizePercent is computed the same way, but the base CalcMinimize ignores it, so only
		// overrides give minimizing a visible effect.
		if( minimizeOld != _minimize )
		{
			minimizeActualTime += Time.deltaTime / Time.timeScale;
			
			if( !minimizeOld  && _minimize )
			{
				minimizePercent = TransitionCS.Calc( TransitionCS.TYPES.cubic, 0, minimizeActualTime / minimizeDuration );
				
				if( minimizeActualTime >= minimizeDuration )
				{
					minimizeOld = _minimize;
					minimizeActualTime = 0;
					maximizeIcon.clickable = true;
					minimizeIcon.clickable = true;
					closeIcon.clickable = true;
				}
			}
			else
			{
				minimizePercent = 1 - TransitionCS.Calc( TransitionCS.TYPES.cubic, 0, minimizeActualTime / minimizeDuration );
				
				if( minimizeActualTime >= minimizeDuration )
				{
					minimizeOld = _minimize;
					minimizeActualTime = 0;
					maximizeIcon.clickable = true;
					minimizeIcon.clickable = true;
					closeIcon.clickable = true;
				}
			}
		}
		
		// Right-to-left text is re-laid out whenever the bounds change, because its wrapping
		// depends on the title and content widths.
		if( Language.isRightToLeft && !RectSupplier.Compare( oldBounds, bounds ) )
		{
			oldBounds = bounds;
			RefreshText();
		}
	}
	
	protected virtual Rect CalcMaximize( Rect bounds, float maximizePercent )
	{
		// Blends toward a full-screen rect. At 0.5, a 400×300 box at (100, 100) on 1920×1080
		// becomes 1160×690 at (50, 50).
		if( maximizePercent > 0 )
			return RectSupplier.Lerp( bounds, new Rect( 0, 0, Screen.width, Screen.height ), maximizePercent );

		return bounds;
	}
	
	protected virtual Rect CalcMinimize( Rect bounds, float minimizePercent )
	{
		return bounds;
	}
	
	// Sets bounding of infoBoxes which should be visible.
	public void SetCenteredBounds( float leftPadding, float topPadding )
 	{
		// For example, on 1920×1080 with paddings 100 and 50 this gives (100, 50, 1720, 980). For
		// draggable boxes, the rect is passed to PlayerPrefsX.GetRect under the same key that
		// SavePositionAndSize writes.
		standardBounds = new Rect( leftPadding, topPadding, Screen.width - leftPadding * 2, Screen.height - topPadding * 2 );
		
		if( dragable )
			standardBounds = PlayerPrefsX.GetRect( this.GetType() + uniqueName, standardBounds );
	}
	
	public void SetCenteredRelativeBounds( float relativLeftPadding, float relativTopPadding)
 	{
		// Paddings are fractions of the screen. On 1920×1080, 0.1 and 0.2 give (192, 216, 1536,
		// 648).
		standardBounds = new Rect(
			Screen.width * relativLeftPadding, 
			Screen.height * relativTopPadding,
			( 1 - relativLeftPadding * 2 ) * Screen.width,
			( 1 - relativTopPadding * 2 ) * Screen.height );
			
		if( dragable )
			standardBounds = PlayerPrefsX.GetRect( this.GetType() + uniqueName, standardBounds );
	}
	
	public void SetRelativeBounds( float relativePosMinX, float relativePosMinY, float relativePosMaxX, float relativePosMaxY )
	{
		// The arguments are fractional corners. On 1920×1080, (0.25, 0.1, 0.75, 0.9) gives (480,
		// 108, 960, 864).
		standardBounds = new Rect( 
			Screen.width * relativePosMinX,
			Screen.height * relativePosMinY,
			Screen.width * ( relativePosMaxX - relativePosMinX ),
			Screen.height * ( relativePosMaxY - relativePosMinY ) );
			
		if( dragable )
			standardBounds = PlayerPrefsX.GetRect( this.GetType() + uniqueName, standardBounds );

	}
	
	// Destories self
	public virtual void Destroy()
	{
		// The rect is saved before unregistering. RemoveFromLayer then reruns UpdateLayer so focus
		// passes to another box.
		SavePositionAndSize();
		
		infoBoxes.Remove( this );
		RemoveFromList();
		RemoveFromLayer( this );
		UnityEngine.Object.Destroy( this );
	}
	
	// Closes infobox. Fades, destroys it, and sets game pause to default.
	public virtual void Close()
	{
		// The pause state is restored at once, not after the fade. Without fading the box is
		// destroyed immediately.
		fadeIn = false;
		fadeOut = true;
		
		if( setGlobalPause )
			GlobalControl.isPaused = sceenWasPausedBeforeAwake;
		
		if( !activateFading )
			Destroy();
	}
	
	public virtual void SavePositionAndSize()
	{
		// The key is the runtime type name followed by uniqueName, so boxes of the same type need
		// distinct uniqueNames to keep separate rects.
		PlayerPrefsX.SetRect( GetType() + uniqueName, standardBounds );
	}
}
