/*
 * Runs an interactive tutorial scene. After a scripted camera fly-in, a column of toggle buttons
 * each starts a short scripted demonstration of one control by faking mouse, touch and keyboard
 * input. Static scene (0 or 1) and detail (0 to 2) indices pick a SceneTermLink from a
 * three-by-two table, and UpdateScene pushes that choice to the info box, the navigator and
 * TutorialSceneAnimation. Each frame, Update advances either the intro or the active script:
 * animationState picks the script, animationInnerState is the step within it, and animationTime
 * counts the seconds spent in that step. ControlInput, ControlNavigator and CameraControlOverride
 * forward the faked input when called, and OnGUI draws it as icons.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Selects which demonstration script Update runs; NONE means idle, when the buttons are live
	/// and UpdateScene may push the scene term. Each _A/_B pair is one demonstration done in two
	/// directions, chosen from the current scene or detail value when its button is pressed.
	/// </summary>
	public enum AnimationStates
	{
		NONE,
		INFORMATION,
		ROTATION,
		ZOOM,
		DRAG,
		TILT,
		CHANGE_SCENE_A,
		CHANGE_SCENE_B,
		CHANGE_DETAIL_A,
		CHANGE_DETAIL_B,
		INTERACTION
	}
	
	/// <summary>
	/// Compared with Application.loadedLevelName by isTutorialScene.
	/// </summary>
	public const string sceneName = "TutorialScene";
	/// <summary>
	/// Names of the six sample scenes. The _1 names map to scene column 0 and all others to column
	/// 1, as the actualTutorialScene setter decides; the normal, detail and moreDetail names sit in
	/// rows 0, 1 and 2 of sceneStructure.
	/// </summary>
	public const string SCENE_NAME_NORMAL_1 = "normal1";
	public const string SCENE_NAME_NORMAL_2 = "normal2";
	public const string SCENE_NAME_DETAIL_1 = "detail1";
	public const string SCENE_NAME_DETAIL_2 = "detail2";
	public const string SCENE_NAME_MORE_DETAIL_1 = "moreDetail1";
	public const string SCENE_NAME_MORE_DETAIL_2 = "moreDetail2";
	
	/// <summary>
	/// Scene that ExitTutorial loads. Awake fills it from DioramaInfo.startScene only while it is
	/// still empty, so a value set before this scene loads is kept.
	/// </summary>
	public static string originSceneName = string.Empty;
	
	public static bool isTutorialScene {
		get { return Application.loadedLevelName == sceneName; }
	}
	/// <summary>
	/// Assigned in Awake. Every static method below dereferences it, so none of them may run before
	/// the component has awoken.
	/// </summary>
	public static Tutorial instance;
	
	/// <summary>
	/// True while the camera fly-in plays. Update returns early during it, and the zoom and
	/// scene-move methods leave the indices unchanged.
	/// </summary>
	public bool intro = true;
	
	/// <summary>
	/// Key captions drawn by OnGUI beside the fake cursor; each desktop script sets them, for
	/// example Z for zoom, or - and + for the detail demonstrations.
	/// </summary>
	private string key = string.Empty;
	private string secondKey = string.Empty;
	
	/// <summary>
	/// Intro timing and camera path: introTime counts up to introDuration seconds, and the camera
	/// sits on a circle in the XZ plane of radius introCamRadius, at angle introCamRad radians
	/// around the origin.
	/// </summary>
	private float introDuration = 4.0f;
	private float introCamRadius = 5.25f;
	private float introTime = 0;
	private float introCamRad = 0;
	
	/// <summary>
	/// Three rows by two columns, indexed [detail, scene]. It is static and built only while null,
	/// so it survives reloading this scene.
	/// </summary>
	public static SceneTermLink[,] sceneStructure;
	
	/// <summary>
	/// Current column (0 or 1) and row (0 to 2) of sceneStructure. Both are shared through the
	/// static fields and reset to 0 by Reset.
	/// </summary>
	private static int scene = 0;
	private static int detail = 0;
	
	private static string _actualTutorialScene = string.Empty;
	public static string actualTutorialScene {
		get { return _actualTutorialScene; }
		// Sets only the column, from the name: any _1 name gives 0, and anything else, including
		// an unknown name, gives 1. For example, "detail2" sets scene to 1 and leaves detail
		// unchanged. UpdateScene then works from the indices and never reads the stored name.
		set { 
			scene = value == Tutorial.SCENE_NAME_NORMAL_1 || value == Tutorial.SCENE_NAME_DETAIL_1 || value == Tutorial.SCENE_NAME_MORE_DETAIL_1 ? 0 : 1;
			_actualTutorialScene = value;
			instance.UpdateScene();
		}
	}
	
	/// <summary>
	/// Callers must pass scene 0 or 1 and detail 0 to 2, because UpdateScene and OnGUI index
	/// sceneStructure with these values without checking them.
	/// </summary>
	public static void SetScene(int scene, int detail)
	{
		Tutorial.scene = scene; Tutorial.detail = detail;
		instance.UpdateScene();
	}
	
	/// <summary>
	/// Ending the animation first makes animationState NONE, so the following UpdateScene also
	/// pushes the term and the navigator position.
	/// </summary>
	public static void ResetScene()
	{
		instance.ResetAnimation();
		instance.UpdateScene();
	}
	
	/// <summary>
	/// Returns false only when the state is idle or a detail demonstration, the intro is over and
	/// detail is already 2. Every other blocked case, such as another script running or the intro
	/// playing, returns true and changes nothing. The CHANGE_DETAIL states are let through so that
	/// the zoom keys and gestures they simulate can really change the level. Example: from detail 1
	/// a call moves to 2 and returns true; a second call returns false.
	/// </summary>
	public static bool ZoomInOneDetailLevel()
	{ 
		if(instance.animationState == AnimationStates.NONE || instance.animationState == AnimationStates.CHANGE_DETAIL_A || instance.animationState == AnimationStates.CHANGE_DETAIL_B)
		{
			if(!instance.intro)
			{
				if(detail < 2)
				{
					detail++;
					instance.UpdateScene();
					return true;
				}
				else return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Mirrors ZoomInOneDetailLevel: it decrements down to 0 and returns false only when already at
	/// 0 under the same conditions, and blocked calls return true.
	/// </summary>
	public static bool ZoomOutOneDetailLevel()
	{ 
		if(instance.animationState == AnimationStates.NONE || instance.animationState == AnimationStates.CHANGE_DETAIL_A || instance.animationState == AnimationStates.CHANGE_DETAIL_B)
		{
			if(!instance.intro)
			{
				if(detail > 0)
				{
					detail--;
					instance.UpdateScene();
					return true;
				}
				else return false;
			}
		}
		
		return true;	
	}
	
	/// <summary>
	/// Toggles between the two columns, so moving right from 1 wraps to 0. It acts only when idle
	/// and past the intro, and returns true in every case.
	/// </summary>
	public static bool MoveOneSceneRight()
	{
		if(instance.animationState == AnimationStates.NONE && !instance.intro)
		{
			scene = (scene + 1) % 2;
			instance.UpdateScene();
		}
		
		return true;
	}
	
	public static bool MoveOneSceneLeft()
	{
		if(instance.animationState == AnimationStates.NONE && !instance.intro)
		{
			// Adding 2 before subtracting keeps the operand non-negative, so % stays 0 or 1: scene
			// 0 gives (0+1)%2 = 1, and scene 1 gives 2%2 = 0.
			scene = (scene + 2 - 1) % 2;
			instance.UpdateScene();
		}
		
		return true;
	}

	/// <summary>
	/// Returns both scenes' links for the current detail row, or an empty array before Awake has
	/// built the table. A detail value outside 0 to 2 matches no case and leaves both entries null.
	/// </summary>
	public static SceneTermLink[] GetSceneTermLinks()
	{
		if(Tutorial.sceneStructure == null)
			return new SceneTermLink[]{};
			
		SceneTermLink[] r = new SceneTermLink[2];
		
		switch(detail)
		{
		case 0:
			r[0] = sceneStructure[0, 0]; r[1] = sceneStructure[0, 1];
			break;
		case 1:
			r[0] = sceneStructure[1, 0]; r[1] = sceneStructure[1, 1];
			break;
		case 2:
			r[0] = sceneStructure[2, 0]; r[1] = sceneStructure[2, 1];
			break;
		}
		
		return r;
	}
	
	/// <summary>
	/// Writes the backing field directly instead of going through the actualTutorialScene setter,
	/// so no UpdateScene runs here; Start calls UpdateScene right after. Unity also calls a method
	/// with this name in the editor when the component is reset.
	/// </summary>
	public void Reset()
	{
		detail = 0;
		scene = 0;
		
		_actualTutorialScene = SCENE_NAME_NORMAL_1;
	}
	
	/// <summary>
	/// While true, ControlInput reports no mouse button state to UserInputInfo and
	/// CameraControlOverride leaves camera control alone, so simulated presses reach only the
	/// navigator. The scene-change scripts set it, and ResetAnimation clears it.
	/// </summary>
	private bool manipulateOnlyNavigator = false;
	
		
	private Switcher switcherInformation;
	private Switcher switcherRotation;
	private Switcher switcherDrag;
	private Switcher switcherZoom;
	private Switcher switcherTilt;
	private Switcher switcherChangeScene;
	private Switcher switcherChangeDetail;
	private Switcher switcherOptions;
	private Switcher switcherControl;
	private Switcher switcherInteraction;
	
	//exit
	private Switcher switcherExitTutorial;

	/// <summary>
	/// Buttons that ResetSwitcher, HideSwitcher and ShowSwitcher act on. The exit button is not in
	/// it, so that button stays visible during demonstrations.
	/// </summary>
	private Switcher[] switcherArray;

	/// <summary>
	/// Besides its own display, its value drives LogoEffect strength in Update.
	/// </summary>
	public ValueSlider slider;
	
	/// <summary>
	/// lockedSliderValue is the slider value when the INTERACTION demonstration starts, and the
	/// script returns to it at the end; animatedSliderValue is the value the script moves the
	/// slider through.
	/// </summary>
	private float lockedSliderValue = 0;
	private float animatedSliderValue = 0;
	
	
	/// <summary>
	/// Marker that the INFORMATION script moves to and clicks. It must be assigned before that
	/// button is pressed, because the script reads its bounds and term directly.
	/// </summary>
	public static Marker markerToClick;
	
	

	public AnimationStates animationState = AnimationStates.NONE;
	/// <summary>
	/// animationTime is the seconds spent in the current step and is reset by NextInnerState;
	/// animationPreDelay is the wait after a button press before the script starts moving.
	/// </summary>
	private float animationTime = 0;
	private float animationPreDelay = 0;


	/// <summary>
	/// Simulated control keys. zoomInPressed and zoomOutPressed are one-frame pulses that
	/// ControlInput clears after copying; the others stay set until the script releases them.
	/// </summary>
	private bool zoomInPressed = false;
	private bool zoomOutPressed = false;
	private bool zoomPressed = false;
	private bool tiltPressed = false;
	private bool dragPressed = false;
	
	private int touchCount = 0;
	/// <summary>
	/// Fake finger positions in GUI coordinates, with the origin at the top left, which is the
	/// space OnGUI draws in. ControlInput and ControlNavigator flip y to screen space.
	/// </summary>
	private Vector2 touchPosition0 = Vector2.zero;
	private Vector2 touchPosition1 = Vector2.zero;
	private Vector2 touchPosition2 = Vector2.zero;
	
	
	/// <summary>
	/// Fake cursor position in GUI coordinates; it also anchors the key captions, so the desktop
	/// detail scripts move it without showing the cursor. lastClickPosition keeps the point where
	/// the INFORMATION script clicked the marker, so the next move can start from there.
	/// </summary>
	private Vector2 mousePosition;
	private Vector2 lastClickPosition = Vector2.zero;
	/// <summary>
	/// mouseButtonDown and mouseButtonUp are single-frame events that every Update after the intro
	/// clears; mousePressed is the held state. simulatePressed shows a pressed pointer during the
	/// slider demonstration without setting mousePressed, so the camera is not driven.
	/// </summary>
	private bool mouseButtonDown = false;
	private bool mouseButtonUp = false;
	private bool mousePressed = false;
	private bool simulatePressed = false;
	
	private bool secondFingerDown = false;
	
	/// <summary>
	/// What OnGUI draws: the cursor, the first and second key captions, and 0 to 3 fingertips.
	/// touchesDown selects the pressed fingertip style and also turns camera control on in
	/// CameraControlOverride.
	/// </summary>
	private bool showMouse = false;
	private bool showKeyboard = false;
	private bool showSecondKeyboard = false;
	
	private bool keyboardDown = false;
	private bool secondKeyboardDown = false;
	
	private int showTouches = 0;
	private bool touchesDown = false;
	
	/// <summary>
	/// Button of the most recently started demonstration or Options/Control page. Update forces its
	/// switched flag on every frame so that its highlight stays lit.
	/// </summary>
	private Switcher activeSwitcher = null;
	
	/// <summary>
	/// Step index within the current script; each case of the inner switch is one step.
	/// </summary>
	public int animationInnerState = 0;
	
	/// <summary>
	/// Builds the static table once, registers instance, then creates the buttons and the slider as
	/// components on this object. The information text is only queued here; Update shows it once
	/// the intro has ended.
	/// </summary>
	public void Awake()
	{
		if(sceneStructure == null)
		{
			// Rows are detail levels 0 to 2 and columns are scenes 0 and 1; each entry holds a
			// scene name, a language term ID and a preview texture.
			sceneStructure = new SceneTermLink[,] 
			{
				{
					new SceneTermLink(Tutorial.SCENE_NAME_NORMAL_1, "core_tutorial_sample_scene_a_level_1", ResourceSupplier.LoadResource("core/tutorial/1a", typeof(Texture2D)) as Texture2D),
					new SceneTermLink(Tutorial.SCENE_NAME_NORMAL_2, "core_tutorial_sample_scene_b_level_1", ResourceSupplier.LoadResource("core/tutorial/2a", typeof(Texture2D)) as Texture2D)
				},
				{
					new SceneTermLink(Tutorial.SCENE_NAME_DETAIL_1, "core_tutorial_sample_scene_a_level_2", ResourceSupplier.LoadResource("core/tutorial/1b", typeof(Texture2D)) as Texture2D),
					new SceneTermLink(Tutorial.SCENE_NAME_DETAIL_2, "core_tutorial_sample_scene_b_level_2", ResourceSupplier.LoadResource("core/tutorial/2b", typeof(Texture2D)) as Texture2D)
				},
				{
					new SceneTermLink(Tutorial.SCENE_NAME_MORE_DETAIL_1, "core_tutorial_sample_scene_a_level_3", ResourceSupplier.LoadResource("core/tutorial/1c", typeof(Texture2D)) as Texture2D),
					new SceneTermLink(Tutorial.SCENE_NAME_MORE_DETAIL_2, "core_tutorial_sample_scene_b_level_3", ResourceSupplier.LoadResource("core/tutorial/2c", typeof(Texture2D)) as Texture2D)
				}
			};
		}
	
		instance = this;
		
		// Each button is a separate Switcher component added at runtime; Update sets their rects
		// every frame.
		switcherRotation = gameObject.AddComponent<Switcher>();
		switcherDrag = gameObject.AddComponent<Switcher>();
		switcherZoom = gameObject.AddComponent<Switcher>();
		switcherTilt = gameObject.AddComponent<Switcher>();
		
		switcherChangeScene = gameObject.AddComponent<Switcher>();		
		switcherChangeDetail = gameObject.AddComponent<Switcher>();
		switcherOptions = gameObject.AddComponent<Switcher>();
		switcherControl = gameObject.AddComponent<Switcher>();
		switcherInteraction = gameObject.AddComponent<Switcher>();
		
		switcherExitTutorial = gameObject.AddComponent<Switcher>();
		
		switcherInformation = gameObject.AddComponent<Switcher>();
		
		// The slider spans 0 to 1, starts at 0.2 and has no plus or minus buttons. The intro holds
		// it at 0 and later raises it back to 0.2.
		slider = gameObject.AddComponent<ValueSlider>();
		
		slider.sliderValue = 0.2f;
		slider.sliderValueMin = 0;
		slider.sliderValueMax = 1;
		
		slider.labelXMLID = slider.xmlID = "core_tutorial_slider";
		slider.labelPosition = Widget.LABEL_POSITION.BOTTOM;
		slider.showPlusMinus = false;
		
		switcherArray = new Switcher[] { switcherInformation, switcherRotation, switcherDrag, switcherZoom, switcherTilt, switcherChangeScene, switcherChangeDetail, switcherOptions, switcherControl, switcherInteraction };
		
		animationState = AnimationStates.NONE;
		
		// Only the first tutorial load records the start scene; later loads keep the recorded
		// value.
		if(originSceneName == string.Empty)
			originSceneName = DioramaInfo.startScene;
		
		// On mobile, each label ID gets the _mobile suffix. The same ID is later passed to
		// DisplayTextContent as the info text term. Options, Control and Exit use one ID on every
		// platform.
		switcherInformation.labelXMLID = "core_tutorial_information" + (GlobalControl.isMobile ? "_mobile" : string.Empty);
		switcherRotation.labelXMLID = "core_tutorial_rotate" + (GlobalControl.isMobile ? "_mobile" : string.Empty);
		switcherDrag.labelXMLID = "core_tutorial_drag" + (GlobalControl.isMobile ? "_mobile" : string.Empty);
		switcherZoom.labelXMLID = "core_tutorial_zoom" + (GlobalControl.isMobile ? "_mobile" : string.Empty);
		switcherTilt.labelXMLID = "core_tutorial_tilt" + (GlobalControl.isMobile ? "_mobile" : string.Empty);
		switcherChangeScene.labelXMLID = "core_tutorial_change_scene" + (GlobalControl.isMobile ? "_mobile" : string.Empty);
		switcherChangeDetail.labelXMLID = "core_tutorial_change_level" + (GlobalControl.isMobile ? "_mobile" : string.Empty);
		switcherOptions.labelXMLID = "core_tutorial_options";
		switcherControl.labelXMLID = "core_tutorial_control";
		switcherInteraction.labelXMLID = "core_tutorial_interaction" + (GlobalControl.isMobile ? "_mobile" : string.Empty);
		switcherExitTutorial.labelXMLID = "core_tutorial_exit";
		
		DisplayTextContent(switcherInformation.labelXMLID);
	}
	
	/// <summary>
	/// Forces normal time so the frame-based timers advance, resets the indices and pushes the
	/// first scene. It then runs Update once right away, so the button rects and the intro camera
	/// pose are set at once; introTime also advances by one frame's delta in that extra call.
	/// </summary>
	public void Start()
	{
		Time.timeScale = 1.0f;
		MainInfoBox.instance.timeScale = 1.0f;
	
		Reset();
		UpdateScene();
		Update();
	}
	
	/// <summary>
	/// Only when idle does it change the info box term and the navigator position, so a running
	/// script's own texts are not replaced. TutorialSceneAnimation always receives the indices, and
	/// the game is unpaused. The term is read from sceneStructure[detail, scene], row first.
	/// </summary>
	public void UpdateScene()
	{
		if(animationState == AnimationStates.NONE)
		{
			MainInfoBox.instance.languageTermRequest = sceneStructure[detail, scene].term;
			
			Navigator.instance.SetPosition(scene);
		}

		TutorialSceneAnimation.instance.UpdateScene(scene, detail);
		
		GlobalControl.isPaused = false;
	}
	
	/// <summary>
	/// While a script runs, this overwrites UserInputInfo with the fake input, so the rest of the
	/// app reacts as if the user had acted. When idle it writes nothing and real input stands.
	/// Positions are flipped with Screen.height - y: on a screen 1080 high, a fake y of 200 becomes
	/// 880.
	/// </summary>
	public void ControlInput()
	{	
		if(animationState != AnimationStates.NONE)
		{
			UserInputInfo.mousePosition = new Vector3(mousePosition.x, Screen.height - mousePosition.y);
			// While manipulateOnlyNavigator is set, the mouse buttons read as idle, so a navigator
			// drag does not also move the scene.
			UserInputInfo.mousePressed = manipulateOnlyNavigator ? false : mousePressed;
			UserInputInfo.mouseButtonDown = manipulateOnlyNavigator ? false : mouseButtonDown;
			UserInputInfo.mouseButtonUp = manipulateOnlyNavigator ? false : mouseButtonUp;
			UserInputInfo.zoomPressed = zoomPressed;
			UserInputInfo.dragPressed = dragPressed;
			UserInputInfo.tiltPressed = tiltPressed;
			UserInputInfo.zoomInPressed = zoomInPressed;
			UserInputInfo.zoomOutPressed = zoomOutPressed;
			
			// The touch count equals the number of drawn fingertips. The first position reads zero
			// when none is shown; the other two pass through as they are.
			UserInputInfo.touchCount = showTouches;
			UserInputInfo.touchPosition0 = showTouches > 0 ? new Vector2(touchPosition0.x, Screen.height - touchPosition0.y) : Vector2.zero;
			UserInputInfo.touchPosition1 = new Vector2(touchPosition1.x, Screen.height - touchPosition1.y);
			UserInputInfo.touchPosition2 = new Vector2(touchPosition2.x, Screen.height - touchPosition2.y);
			
			// True only on the press frame of a two- or three-finger gesture.
			UserInputInfo.secondFingerDown = (mouseButtonDown && showTouches > 1);
		
			// Clearing these here turns each zoom key into a pulse that UserInputInfo receives
			// once.
			zoomInPressed = false;
			zoomOutPressed = false;
		}
	}
	
	/// <summary>
	/// While a script runs, this feeds the navigator the fake pointer: the first fingertip on
	/// mobile, otherwise the cursor, both flipped to screen y. It also sets Navigator.ignoreArrows.
	/// </summary>
	public void ControlNavigator()
	{
		if(animationState != AnimationStates.NONE)
		{
			Navigator.mousePosition = GlobalControl.isMobile ? new Vector3(touchPosition0.x, Screen.height - touchPosition0.y) : new Vector3(mousePosition.x, Screen.height - mousePosition.y);
			Navigator.mouseButtonDown = mouseButtonDown;
			Navigator.mouseButtonUp = mouseButtonUp;
			Navigator.ignoreArrows = true;
		}
	}
	
	/// <summary>
	/// While a script runs, camera control is on exactly while the fake mouse or fingers are held.
	/// The scene-change scripts skip this through manipulateOnlyNavigator.
	/// </summary>
	public void CameraControlOverride()
	{
		if(animationState != AnimationStates.NONE && !manipulateOnlyNavigator)
		{
			UserInteraction.cameraControl = mousePressed || touchesDown;
		}
	}
	
	/// <summary>
	/// Returns every fake input to idle: nothing is held or shown, and a mouse-up event is pending,
	/// so whatever saw the last press also sees it end. UserInputInfo's own state is reset as well.
	/// </summary>
	private void ResetAnimation()
	{
		animationState = AnimationStates.NONE;
		animationInnerState = 0;
		animationTime = 0;
		
		showMouse = false; 
		mousePressed = false;
		simulatePressed = false;
		
		showKeyboard = false;
		showSecondKeyboard = false;
		keyboardDown = false;
		secondKeyboardDown = false;
		
		showTouches = 0;
		touchesDown = false;
		
		zoomPressed = false;
		zoomInPressed = false;
		zoomOutPressed = false;
		dragPressed = false;
		tiltPressed = false;
		
		mouseButtonDown = false;
		mouseButtonUp = true;
		
		manipulateOnlyNavigator = false;
		
		UserInputInfo.instance.Reset();
	}
	
	/// <summary>
	/// Each step's timer starts at zero, so every threshold in the scripts is measured from the
	/// start of its own step.
	/// </summary>
	private void NextInnerState()
	{
		animationInnerState++;
		animationTime = 0;
	}
	
	/// <summary>
	/// Term queued for the info box. Update hands it over once, after the intro, so a text queued
	/// in Awake or during the intro waits until then.
	/// </summary>
	private LanguageTerm termToSet = null;
	private void DisplayTextContent(string xmlID)
	{
		termToSet = Language.GetLanguageTerm(xmlID);
	}
	
	private void ResetSwitcher()
	{
		foreach(Switcher s in switcherArray)
		{
			s.switched = false;
		}
	}
	
	/// <summary>
	/// Hiding also hides the slider; the INTERACTION branch in Update shows it again itself.
	/// </summary>
	private void HideSwitcher()
	{
		foreach(Switcher s in switcherArray)
		{
			s.show = false;
		}
		
		slider.show = false;
	}
	
	private void ShowSwitcher()
	{
		foreach(Switcher s in switcherArray)
		{
			s.show = true;
		}
		
		slider.show = true;
	}
	
	/// <summary>
	/// Order matters: ResetAnimation sets animationState to NONE, so callers must assign the new
	/// state after this call. Setting animationPreDelay to 1 makes Update wait one second before
	/// the first step runs.
	/// </summary>
	private void AnimationStart(Switcher switcher)
	{
		activeSwitcher = switcher;
	
		ResetAnimation();
		
		ResetSwitcher();
		switcher.switched = true;
		
		HideSwitcher();
		
		animationPreDelay = 1;
	}
	
	/// <summary>
	/// Only returns to idle and shows the buttons again. The step index and input flags are reset
	/// by ResetAnimation at the next AnimationStart or ResetScene; each script clears its own
	/// cursor or fingertips before calling this.
	/// </summary>
	private void AnimationEnd()
	{
		animationState = AnimationStates.NONE;
		
		ShowSwitcher();
	}
	
	/// <summary>
	/// Loads whichever scene Awake recorded as the entry point.
	/// </summary>
	public void ExitTutorial()
	{
		SceneManager.LoadNewScene(originSceneName);
	}
	
	/// <summary>
	/// Per frame: lays out the buttons, then either plays the intro and returns, or applies a
	/// queued text, starts a script for a pressed button, waits out the pre-delay and runs one step
	/// of the active script.
	/// </summary>
	public void Update ()
	{
		// The info box restart button is enabled only while no script runs.
		MainInfoBox.instance.restartButtonEnabled = animationState == AnimationStates.NONE;
		
		if(activeSwitcher != null) activeSwitcher.switched = true;
	
		// Layout scales with the screen. At 1920 x 1080, x = 115.2, y = 64.8 (the button height),
		// w = 77.76, and the second column starts at xx = 115.2 + 2.5 * 77.76 = 309.6. Rows sit at
		// 20, 35, 50, 65 and 80 percent of the height.
		float x = Screen.width * 0.06f;
		float y = Screen.height * 0.06f;
		float w = y * 1.2f;
		
		float xx = x + w * 2.5f;
	
		switcherInformation.rect = new Rect(x, Screen.height * 0.2f, w, y);
		switcherRotation.rect = new Rect(x, Screen.height * 0.35f, w, y);
		switcherDrag.rect = new Rect(x, Screen.height * 0.5f, w, y);
		switcherZoom.rect = new Rect(x, Screen.height * 0.65f, w, y);
		switcherTilt.rect = new Rect(x, Screen.height * 0.8f, w, y);
		
		switcherInteraction.rect = new Rect(xx, Screen.height * 0.2f, w, y);
		switcherControl.rect = new Rect(xx, Screen.height * 0.35f, w, y);
		switcherOptions.rect = new Rect(xx, Screen.height * 0.5f, w, y);
		switcherChangeScene.rect = new Rect(xx, Screen.height * 0.65f, w, y);
		switcherChangeDetail.rect = new Rect(xx, Screen.height * 0.8f, w, y);
		
		
		// At 1920 x 1080 the exit button starts at 1920 - 633.6 - 77.76 - 115.2 = 1093.44, at 85
		// percent of the height.
		switcherExitTutorial.rect = new Rect(Screen.width - Screen.width * 0.33f - w - x, Screen.height * 0.85f, w, y);

		// The slider fills the gap between the change-detail button and the exit button, with 20
		// px on each side. At 1920 x 1080 it starts at 387.36 + 20 = 407.36 and is 1093.44 -
		// 387.36 - 40 = 666.08 wide and 30 px high.
		slider.rect = new Rect(switcherChangeDetail.rect.xMax + 20, Screen.height * 0.85f, switcherExitTutorial.rect.xMin - switcherChangeDetail.rect.xMax - 40, 30);
		
		// The slider value doubles as the logo effect strength, so both the intro ramp and the
		// INTERACTION demonstration show on the logo.
		if(LogoEffect.instance != null) LogoEffect.instance.strength = slider.sliderValue;
		
		// Exit is checked before the intro, so it works at any time.
		if(switcherExitTutorial.wasPressed)
		{
			ExitTutorial();
		}
	
		// Intro: for introDuration (4) seconds the camera flies along scripted curves, with
		// buttons and user camera control off. Every intro frame returns before any button
		// handling.
		if(intro)
		{
			HideSwitcher();

			MainInfoBox.instance.dontShowContent = true;
			
			introTime += Time.deltaTime;
		
			CameraControl.instance.enabled = false;
			
			// Held at 0 until the final phase raises it to 0.2.
			slider.sliderValue = 0;
			
			// First 30 percent (0 to 1.2 s): the radius shrinks from 5.25 to 2.25 and the angle
			// runs from pi to 2 pi, half a turn, both on the same eased curve.
			if(introTime < introDuration*0.3f)
			{
				introCamRadius = Mathf.Lerp(5.25f, 2.25f, TransitionCS.Calc(TransitionCS.TYPES.quart, 1, introTime / (introDuration*0.3f)));
				introCamRad = Mathf.Lerp(Mathf.PI, 2*Mathf.PI, TransitionCS.Calc(TransitionCS.TYPES.quart, 1, introTime / (introDuration*0.3f)));
			}
			else
			{
				// From 1.2 s the heart view is on. The angle restarts at 0, which is the same
				// point on the circle as 2 pi, so the camera does not jump.
				TutorialSceneAnimation.instance.SetHeartView(true);
			
				// From 1.2 to 3.2 s (introDuration * 0.5 long) the camera makes a further
				// three-quarter turn; after 3.2 s the angle stays at its last computed value.
				if(introTime < introDuration*0.8f)
				{
					introCamRad = Mathf.Lerp(0, 1.5f*Mathf.PI, TransitionCS.Calc(TransitionCS.TYPES.quad, 0, (introTime - introDuration*0.3f) / (introDuration*0.5f)));
				}
				
				// From 1.2 to 2.3 s the radius closes in from 2.25 to 0.5. From 2.3 to 4 s (1.7 s)
				// it pulls out to 18 while the slider rises from 0 to 0.2 on the same curve. At
				// 2.3 s the first curve's progress is (2.3 - 1.2) / 1.1 = 1, so both radius curves
				// meet at 0.5.
				if(introTime < introDuration*0.575f)
				{
					introCamRadius = Mathf.Lerp(2.25f, 0.5f, TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, (introTime - introDuration*0.3f) / (introDuration*0.275f)));
				}
				else
				{
					introCamRadius = Mathf.Lerp(0.5f, 18f, TransitionCS.Calc(TransitionCS.TYPES.quart, 2, (introTime - introDuration*0.575f) / (introDuration*0.425f)));				
				
					slider.sliderValue = Mathf.Lerp(0, 0.2f, TransitionCS.Calc(TransitionCS.TYPES.quart, 2, (introTime - introDuration*0.575f) / (introDuration*0.425f)));				
				}
			}
			
			// The camera stays in the y = 0 plane on the circle and looks at the origin; the roll
			// set below then replaces LookAt's z angle.
			CameraControl.instance.transform.position = new Vector3( Mathf.Cos(introCamRad) * introCamRadius, 0, Mathf.Sin(introCamRad) * introCamRadius);
			CameraControl.instance.transform.LookAt(Vector3.zero);
			
			// Roll about z goes from 0 to 180 degrees over the first 2 s, then from 180 to 360
			// over the last 2 s, so the camera ends upright after one full roll.
			if(introTime < introDuration*0.5f)
				CameraControl.instance.transform.eulerAngles = new Vector3(CameraControl.instance.transform.eulerAngles.x, CameraControl.instance.transform.eulerAngles.y, TransitionCS.Calc(TransitionCS.TYPES.expo, 1, introTime / (introDuration*0.5f)) * 180);
			else
				CameraControl.instance.transform.eulerAngles = new Vector3(CameraControl.instance.transform.eulerAngles.x, CameraControl.instance.transform.eulerAngles.y, TransitionCS.Calc(TransitionCS.TYPES.quart, 0, (introTime - 0.5f*introDuration) / (introDuration*0.5f)) * 180 + 180);
			
			// Ends the intro: heart view off, buttons and camera control back on, info box content
			// shown. The queued information text reaches the info box on the next frame.
			if(introTime >= introDuration)
			{
				intro = false;
				
				TutorialSceneAnimation.instance.SetHeartView(false);
			
				ShowSwitcher();
				CameraControl.instance.enabled = true;
				
				MainInfoBox.instance.dontShowContent = false;
			}
		
			// Returns on the last intro frame too, so button handling starts on the next frame.
			return;
		}
		
		// Applied before the button checks, so a text queued by a button press shows on the
		// following frame.
		if(termToSet != null)
		{
			MainInfoBox.instance.languageTermRequest = termToSet;
			termToSet = null;
		}
	
	
		// Each button starts its script only when idle. Each block leaves animationState non-NONE,
		// and Options and Control start no script, so at most one script starts per frame; earlier
		// blocks take priority.
		if(switcherInformation.wasPressed && animationState == AnimationStates.NONE)
		{
			AnimationStart(switcherInformation);
			
			// Shown again after AnimationStart hid it, because the script later moves to this very
			// button and clicks it.
			switcherInformation.show = true;
		
			animationState = AnimationStates.INFORMATION;
			
			DisplayTextContent(switcherInformation.labelXMLID);	
		}
		
		if(switcherRotation.wasPressed && animationState == AnimationStates.NONE)
		{
			AnimationStart(switcherRotation);
			
			animationState = AnimationStates.ROTATION;
			
			DisplayTextContent(switcherRotation.labelXMLID);
		}
		
		if(switcherDrag.wasPressed && animationState == AnimationStates.NONE)
		{
			AnimationStart(switcherDrag);
			
			animationState = AnimationStates.DRAG;
			
			DisplayTextContent(switcherDrag.labelXMLID);
		}
	
		if(switcherZoom.wasPressed && animationState == AnimationStates.NONE)
		{
			AnimationStart(switcherZoom);
			
			animationState = AnimationStates.ZOOM;
			
			DisplayTextContent(switcherZoom.labelXMLID);
		}
		
		if(switcherTilt.wasPressed && animationState == AnimationStates.NONE)
		{
			AnimationStart(switcherTilt);
			
			animationState = AnimationStates.TILT;
			
			DisplayTextContent(switcherTilt.labelXMLID);
		}
		
		if(switcherInteraction.wasPressed && animationState == AnimationStates.NONE)
		{
			AnimationStart(switcherInteraction);
			
			animationState = AnimationStates.INTERACTION;
			
			DisplayTextContent(switcherInteraction.labelXMLID);
			
			// Keeps the user's slider value so the script can return to it, and keeps the slider
			// visible because the script drags its thumb.
			lockedSliderValue = slider.sliderValue;
			animatedSliderValue = lockedSliderValue;
			slider.show = true;
		}
		
		if(switcherChangeScene.wasPressed && animationState == AnimationStates.NONE)
		{
			AnimationStart(switcherChangeScene);
			
			// Scene 0 runs the A script, which ends with Navigator.LogInToPosition(0); scene 1
			// runs B, which ends with position 1.
			if(scene == 0)
				animationState = AnimationStates.CHANGE_SCENE_A;
			else
				animationState = AnimationStates.CHANGE_SCENE_B;
			
			DisplayTextContent(switcherChangeScene.labelXMLID);
		}
		
		if(switcherChangeDetail.wasPressed && animationState == AnimationStates.NONE)
		{
			AnimationStart(switcherChangeDetail);
			
			// Below the top level the A script zooms in, then out; at detail 2 the B script zooms
			// out first, then in.
			if(detail < 2)
				animationState = AnimationStates.CHANGE_DETAIL_A;
			else
				animationState = AnimationStates.CHANGE_DETAIL_B;
			
			DisplayTextContent(switcherChangeDetail.labelXMLID);
		}
		
		// Options and Control only highlight their button and show their text. They start no
		// script, so animationState stays NONE and the other buttons stay usable.
		if(switcherOptions.wasPressed && animationState == AnimationStates.NONE)
		{
			ResetSwitcher();
			switcherOptions.switched = true;
			activeSwitcher = switcherOptions;
			
			DisplayTextContent(switcherOptions.labelXMLID);
		}
		
		if(switcherControl.wasPressed && animationState == AnimationStates.NONE)
		{
			ResetSwitcher();
			switcherControl.switched = true;
			activeSwitcher = switcherControl;
			
			DisplayTextContent(switcherControl.labelXMLID);
		}
		
		// Button events last one frame: they are cleared here, so an event set by a step below
		// stays set only until the next Update.
		mouseButtonDown = false;
		mouseButtonUp = false;
		
		// After a button press nothing moves for one second; animationTime starts counting only
		// after that.
		if(animationPreDelay > 0)
		{
			animationPreDelay -= Time.deltaTime;
		
			return;
		}
		else
		{
			// Dividing by timeScale counts real seconds; Start sets timeScale to 1, where this
			// equals deltaTime.
			animationTime += Time.deltaTime / Time.timeScale;
		}
		
		// Every script has the same shape. Steps ease the pointer from (-100, Screen.height), just
		// off the bottom-left corner, to a target over 1 s, then press, hold, release and pause,
		// and finally ease out to the bottom-right corner before AnimationEnd. Mobile branches
		// move fingertips and set touchesDown; desktop branches move the cursor and set
		// mousePressed.
		switch(animationState)
		{
		// Three clicks: on the marker, whose term is shown; on the navigator strip at 15 percent
		// of the width; and on the information button itself.
		case AnimationStates.INFORMATION:
			if(GlobalControl.isMobile)
			{
				showTouches = 1;
			
				switch(animationInnerState)
				{
				// Steps 0, 3 and 6 move for 1 s and press; steps 1, 4 and 7 release after 0.25 s;
				// steps 2, 5 and 8 pause for 0.5 s; step 9 leaves.
				case 0:
					touchPosition0 = lastClickPosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						markerToClick.GetBounds().center,
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);				
					
					if(animationTime >= 1)
					{
						touchesDown = true;
						mouseButtonDown = true;
						
						// Clicking the marker sets its term in the info box directly, not through
						// the queue.
						MainInfoBox.instance.languageTermRequest = markerToClick.languageTerm;
						
						NextInnerState();
					}
					break;
				
				case 1:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
					
				case 2:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
				
				case 3:
					touchPosition0 = Vector2.Lerp
					(
						lastClickPosition,
						new Vector2(Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						NextInnerState();
					}
					break;
				
				case 4:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
					
				case 5:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
				
				case 6:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						switcherInformation.rect.center,
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						// Uses the base information ID without the _mobile suffix, and goes
						// through the queue, so the text appears on the next frame.
						DisplayTextContent("core_tutorial_information");
						
						switcherInformation.switched = true;
						
						NextInnerState();
					}
					break;
				
				case 7:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
					
				case 8:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
				
				case 9:
					touchPosition0 = Vector2.Lerp
					(
						switcherInformation.rect.center,
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						// Cleared before AnimationEnd so OnGUI stops drawing the fingertip.
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
				// Same three-click path as the mobile branch, driving the cursor and mousePressed
				// instead of a fingertip.
				showMouse = true;
			
				switch(animationInnerState)
				{
				case 0:
					mousePosition = lastClickPosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						markerToClick.GetBounds().center,
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);		
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						mousePressed = true;
						
						MainInfoBox.instance.languageTermRequest = markerToClick.languageTerm;
						
						NextInnerState();
					}
					break;
				
				case 1:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						mousePressed = false;
						
						NextInnerState();
					}
					break;
					
				case 2:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
				
				case 3:
					mousePosition = Vector2.Lerp
					(
						lastClickPosition,
						new Vector2(Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						mousePressed = true;
						
						NextInnerState();
					}
					break;
				
				case 4:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						mousePressed = false;
						
						NextInnerState();
					}
					break;
					
				case 5:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
				
				case 6:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						switcherInformation.rect.center,
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						mousePressed = true;
						
						DisplayTextContent("core_tutorial_information");
						
						switcherInformation.switched = true;
						
						NextInnerState();
					}
					break;
				
				case 7:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						mousePressed = false;
						
						NextInnerState();
					}
					break;
					
				case 8:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
				
				case 9:
					mousePosition = Vector2.Lerp
					(
						switcherInformation.rect.center,
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showMouse = false;
					
						AnimationEnd();
					}
					break;
				}
			}
			break;
			
		// A one-finger or mouse drag from 20 to 50 percent of the width at mid-height.
		case AnimationStates.ROTATION:
			if(GlobalControl.isMobile)
			{
				showTouches = 1;
			
				switch(animationInnerState)
				{
				case 0:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.2f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						touchesDown = true;
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					// animationTime * 2 completes the eased move in 0.5 s, which is when the step
					// ends.
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.2f, Screen.height * 0.5f),
						new Vector2(Screen.width * 0.5f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime * 2)
					);
					
					if(animationTime >= 0.5f)
					{
						NextInnerState();
						
						touchesDown = false;
					}
					break;
				
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f, Screen.height * 0.5f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
				// Desktop version of the same drag, with the cursor held by mousePressed.
				showMouse = true;
			
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.2f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						mousePressed = true;
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.2f, Screen.height * 0.5f),
						new Vector2(Screen.width * 0.5f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime * 2)
					);
					
					if(animationTime >= 0.5f)
					{
						NextInnerState();
						
						mousePressed = false;
					}
					break;
				
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f, Screen.height * 0.5f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showMouse = false;
					
						AnimationEnd();
					}
					break;
				}
			}
			break;
			
		// Mobile: two fingers start near the centre, at (45, 55) and (55, 45) percent, and spread
		// diagonally to (30, 70) and (70, 30) over 2 s. Desktop: Z is held with the mouse button
		// while the cursor drags right from 35 to 65 percent of the width.
		case AnimationStates.ZOOM:
		
			if(GlobalControl.isMobile)
			{
				showTouches = 2;
			
				switch(animationInnerState)
				{
				case 0:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.45f, Screen.height * 0.55f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.55f, Screen.height * 0.45f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						touchesDown = true;
					}				
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					// animationTime * 0.5 runs the eased progress from 0 to 1 across the 2 s step.
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.45f, Screen.height * 0.55f),
						new Vector2(Screen.width * 0.3f, Screen.height * 0.7f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime * 0.5f, 2)
					);
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.55f, Screen.height * 0.45f),
						new Vector2(Screen.width * 0.7f, Screen.height * 0.3f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime * 0.5f, 2)
					);
					
					if(animationTime >= 2)
					{
						NextInnerState();
						
						mouseButtonUp = true;
						touchesDown = false;
					}
					break;
					
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.45f, Screen.height * 0.55f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.55f, Screen.height * 0.45f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
				// The cursor shows with a Z caption; zoomPressed is the flag that turns the held
				// drag into a zoom.
				showMouse = true;
				showKeyboard = true;
				key = "Z";
			
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.35f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						keyboardDown = true;
						zoomPressed = true;
						mouseButtonDown = true;
						mousePressed = true;
					}				
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.35f, Screen.height * 0.5f),
						new Vector2(Screen.width * 0.65f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime * 0.5f, 2)
					);
					
					if(animationTime >= 2)
					{
						NextInnerState();
						
						mouseButtonUp = true;
						keyboardDown = false;
						zoomPressed = false;
						mousePressed = false;
					}
					break;
					
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.35f, Screen.height * 0.5f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showMouse = false;
					
						AnimationEnd();
					}
					break;
				}
			}
			break;
			
		// Two fingers 6 percent of the width apart, or SPACE plus the mouse, trace one full
		// circle.
		case AnimationStates.DRAG:
			if(GlobalControl.isMobile)
			{
				showTouches = 2;
				
				switch(animationInnerState)
				{
				case 0:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.47f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.53f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						touchesDown = true;
					}				
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
				
					// alpha runs from 0 to 2 over the 2 s step, so alpha * pi sweeps a full turn.
					// The circle is centred at (34.5, 50) percent, with radii of 12.5 percent of
					// the width and the height. At alpha 0, x = 0.125 + 0.345 = 0.47 of the width,
					// the point step 0 moved to, so the path starts without a jump.
					float alpha = TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime * 0.5f) * 2;
					
					touchPosition0 = new Vector2(Mathf.Cos(alpha * Mathf.PI) * Screen.width * 0.125f + Screen.width * 0.345f, Mathf.Sin(alpha * Mathf.PI) * Screen.height * 0.125f + Screen.height * 0.5f); 
					// The second finger keeps a fixed offset of 6 percent of the width, which
					// places it at 0.53 at the start, matching step 0.
					touchPosition1 = new Vector2(touchPosition0.x + Screen.width * 0.06f, touchPosition0.y);
					
					if(animationTime >= 2)
					{
						NextInnerState();
						
						mouseButtonUp = true;
						touchesDown = false;
					}
					break;
					
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.47f, Screen.height * 0.5f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.53f, Screen.height * 0.5f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
			
				// SPACE is the caption, and dragPressed makes the held mouse drag a drag gesture.
				showMouse = true;
				showKeyboard = true;
				key = "SPACE";
				
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.4f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						keyboardDown = true;
						dragPressed = true;
						mouseButtonDown = true;
						mousePressed = true;
					}				
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					
					// Same full turn, centred at 27.5 percent of the width; at alpha 0, x = 0.125
					// + 0.275 = 0.4, the step 0 target.
					float alpha = TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime * 0.5f) * 2;
					
					mousePosition = new Vector2(Mathf.Cos(alpha * Mathf.PI) * Screen.width * 0.125f + Screen.width * 0.275f, Mathf.Sin(alpha * Mathf.PI) * Screen.height * 0.125f + Screen.height * 0.5f); 
				
					if(animationTime >= 2)
					{
						NextInnerState();
						
						mouseButtonUp = true;
						keyboardDown = false;
						dragPressed = false;
						mousePressed = false;
					}
					break;
					
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.4f, Screen.height * 0.5f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showMouse = false;
					
						AnimationEnd();
					}
					break;
				}
			}
		
			break;
			
		// Mobile: two fingers rotate, then one finger double-taps the centre. Desktop: T is held
		// while the mouse drags up from 75 to 25 percent of the height, then a double click
		// follows at mid-height.
		case AnimationStates.TILT:
			if(GlobalControl.isMobile)
			{
				switch(animationInnerState)
				{
				case 0:
					// Set only in this step; step 3 lowers it to one finger, so unlike the other
					// scripts the count is not set again every frame.
					showTouches = 2;
				
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.4f, Screen.height * 0.6f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.6f, Screen.height * 0.4f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						touchesDown = true;
					}				
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
				
					// The fingers swap sides horizontally, touch1 from 40 to 60 and touch0 from 60
					// to 40 percent of the width, turning the pair about the centre over 1 s.
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.4f, Screen.height * 0.6f),
						new Vector2(Screen.width * 0.6f, Screen.height * 0.6f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)
					);

					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.6f, Screen.height * 0.4f),
						new Vector2(Screen.width * 0.4f, Screen.height * 0.4f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();

						mouseButtonUp = true;
						touchesDown = false;
					}
					break;
					
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
						
						showTouches = 1;
					}
					break;
					
				case 4:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.4f, Screen.height * 0.4f),
						new Vector2(Screen.width * 0.5f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
					}
					break;
					
				// Steps 5 to 8 press, release, press and release 0.1 s apart after a 0.25 s pause,
				// forming a double tap; step 9 then waits 1 s before leaving.
				case 5:
					if(animationTime >= 0.25f)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						touchesDown = true;
					}				
					break;
					
				case 6:
					if(animationTime >= 0.1f)
					{
						NextInnerState();

						mouseButtonUp = true;
						touchesDown = false;
					}
					break;
					
				case 7:
					if(animationTime >= 0.1f)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						touchesDown = true;
					}
					break;
				
				case 8:
					if(animationTime >= 0.1f)
					{
						NextInnerState();

						mouseButtonUp = true;
						touchesDown = false;
					}					
					break;
					
				case 9:
					if(animationTime >= 1f)
					{
						NextInnerState();
					}
					break;
					
				case 10:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f, Screen.height * 0.5f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
				// tiltPressed, set together with the mouse press in step 0, makes the vertical
				// drag a tilt; the later double click has no key held.
				showMouse = true;
				showKeyboard = true;
				key = "T";
				
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.4f, Screen.height * 0.75f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						keyboardDown = true;
						tiltPressed = true;
						mouseButtonDown = true;
						mousePressed = true;
					}				
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.4f, Screen.height * 0.75f),
						new Vector2(Screen.width * 0.4f, Screen.height * 0.25f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						mouseButtonUp = true;
						keyboardDown = false;
						tiltPressed = false;
						mousePressed = false;
					}
					break;
					
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.4f, Screen.height * 0.25f),
						new Vector2(Screen.width * 0.4f, Screen.height * 0.5f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
					}
					break;
					
				case 5:
					if(animationTime >= 0.25f)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						mousePressed = true;
					}				
					break;
					
				case 6:
					if(animationTime >= 0.1f)
					{
						NextInnerState();

						mouseButtonUp = true;
						mousePressed = false;
					}
					break;
					
				case 7:
					if(animationTime >= 0.1f)
					{
						NextInnerState();
						
						mouseButtonDown = true;
						mousePressed = true;
					}
					break;
				
				case 8:
					if(animationTime >= 0.1f)
					{
						NextInnerState();

						mouseButtonUp = true;
						mousePressed = false;
					}					
					break;
					
				case 9:
					if(animationTime >= 1f)
					{
						NextInnerState();
					}
					break;
					
				case 10:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.4f, Screen.height * 0.5f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						showMouse = false;
					
						AnimationEnd();
					}
					break;
				}
			}
		
			break;
			
		// Drives the slider instead of the camera: the pointer follows the thumb while the value
		// runs down to 0, up to 1 and back to lockedSliderValue at one unit per second. With a
		// start value of 0.2 that takes 0.2 s, 1 s and 0.8 s, plus the 0.5 s pauses.
		case AnimationStates.INTERACTION:
			// The thumb is read every frame because it moves with the animated value.
			Vector2 sliderThumbPos = new Vector2(slider.GetThumbRect().center.x, slider.GetThumbRect().center.y);
			
			if(GlobalControl.isMobile)
			{
				showTouches = 1;
			
				switch(animationInnerState)
				{
				case 0:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						sliderThumbPos,
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						// simulatePressed draws a pressed pointer without setting mousePressed or
						// touchesDown, so no press reaches UserInputInfo or the camera.
						simulatePressed = true;
					}				
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:	
				
					
					// Checked before stepping, so the step ends on the frame after the value
					// reaches 0. Mathf.Max clamps it to exactly 0, which lets the equality test
					// hit. These steps are timed by the value, not by animationTime.
					if(animatedSliderValue == 0) NextInnerState();
				
					animatedSliderValue = Mathf.Max(0, animatedSliderValue - Time.deltaTime);
				
					touchPosition0 = sliderThumbPos;
					
					break;
					
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					if(animatedSliderValue == 1) NextInnerState();
				
					animatedSliderValue = Mathf.Min(1, animatedSliderValue + Time.deltaTime);
									
					touchPosition0 = sliderThumbPos;
					break;
				
				case 5:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 6:
					// Returns to the user's value from above, so the clamp stops exactly on
					// lockedSliderValue; if that value is 1, the step ends at once.
					if(animatedSliderValue == lockedSliderValue)
					{
						NextInnerState();
						
						simulatePressed = false;
					}
			
					animatedSliderValue = Mathf.Max(lockedSliderValue, animatedSliderValue - Time.deltaTime);
					
					touchPosition0 = sliderThumbPos;
					
					break;
					
				case 7:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 8:
					touchPosition0 = Vector2.Lerp
					(
						sliderThumbPos,
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
			
				// Desktop version of the same thumb drag, moving the cursor instead of a
				// fingertip.
				showMouse = true;
			
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						sliderThumbPos,
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
						
						simulatePressed = true;
					}				
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:	
				
					
					if(animatedSliderValue == 0) NextInnerState();
				
					animatedSliderValue = Mathf.Max(0, animatedSliderValue - Time.deltaTime);
				
					mousePosition = sliderThumbPos;
					
					break;
					
				case 3:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 4:
					if(animatedSliderValue == 1) NextInnerState();
				
					animatedSliderValue = Mathf.Min(1, animatedSliderValue + Time.deltaTime);
									
					mousePosition = sliderThumbPos;
					break;
				
				case 5:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 6:
					if(animatedSliderValue == lockedSliderValue)
					{
						NextInnerState();
						
						simulatePressed = false;
					}
					
					animatedSliderValue = Mathf.Max(lockedSliderValue, animatedSliderValue - Time.deltaTime);
					
					mousePosition = sliderThumbPos;
					
					break;
					
				case 7:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 8:
					mousePosition = Vector2.Lerp
					(
						sliderThumbPos,
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						showMouse = false;
					
						AnimationEnd();
					}
					break;
				}
			}
			
			// The slider shows the animated value on every frame this script runs.
			slider.sliderValue = animatedSliderValue;
		
			break;
			
		// Drags along the navigator from just right of the GetArrowRect(false) rect (its xMax plus
		// 5 percent of the width) to xPositionOnScreen plus 15 percent. It then clicks 65 percent
		// across the GetArrowRect(true) rect and calls Navigator.LogInToPosition(0). Every point
		// uses the navigator's centre height.
		case AnimationStates.CHANGE_SCENE_A:
			if(GlobalControl.isMobile)
			{
				showTouches = 1;
			
				// Set on every frame of the script, so only the navigator receives the button
				// state.
				manipulateOnlyNavigator = true;
			
				switch(animationInnerState)
				{
				case 0:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Navigator.instance.GetArrowRect(false).xMax + Screen.width * 0.05f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						NextInnerState();
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Navigator.instance.GetArrowRect(false).xMax + Screen.width * 0.05f, Navigator.instance.GetBounds().center.y),
						new Vector2(Navigator.instance.xPositionOnScreen + Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
				
				case 3:
					if(animationTime >= 1.5f)
					{
						NextInnerState();
					}
					break;				
					
				case 4:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Navigator.instance.xPositionOnScreen + Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						new Vector2(Navigator.instance.GetArrowRect(true).x + Navigator.instance.GetArrowRect(true).width * 0.65f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						// The position is set directly at the moment of the simulated click.
						Navigator.instance.LogInToPosition(0);
					
						NextInnerState();
					}
					break;
					
				case 5:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
				
				case 6:
					if(animationTime >= 1.5f)
					{
						NextInnerState();
					}
					break;
				
				case 7:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Navigator.instance.GetArrowRect(true).x + Navigator.instance.GetArrowRect(true).width * 0.65f, Navigator.instance.GetBounds().center.y),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
				// Desktop version with the cursor; button events still reach the navigator through
				// ControlNavigator.
				showMouse = true;
				
				manipulateOnlyNavigator = true;
				
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Navigator.instance.GetArrowRect(false).xMax + Screen.width * 0.05f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						mousePressed = true;
						
						NextInnerState();
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Navigator.instance.GetArrowRect(false).xMax + Screen.width * 0.05f, Navigator.instance.GetBounds().center.y),
						new Vector2(Navigator.instance.xPositionOnScreen + Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonUp = true;
						mousePressed = false;
						
						NextInnerState();
					}
					break;
				
				case 3:
					if(animationTime >= 1.5f)
					{
						NextInnerState();
					}
					break;				
					
				case 4:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Navigator.instance.xPositionOnScreen + Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						new Vector2(Navigator.instance.GetArrowRect(true).x + Navigator.instance.GetArrowRect(true).width * 0.65f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						mousePressed = true;
						
						Navigator.instance.LogInToPosition(0);
					
						NextInnerState();
					}
					break;
					
				case 5:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						mousePressed = false;
						
						NextInnerState();
					}
					break;
				
				case 6:
					if(animationTime >= 1.5f)
					{
						NextInnerState();
					}
					break;
				
				case 7:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Navigator.instance.GetArrowRect(true).x + Navigator.instance.GetArrowRect(true).width * 0.65f, Navigator.instance.GetBounds().center.y),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						showMouse = false;
					
						AnimationEnd();
					}
					break;
				}
			}
		
			break;
			
		// Mirrors CHANGE_SCENE_A: it drags the other way along the navigator, then clicks 35
		// percent across the GetArrowRect(false) rect and calls LogInToPosition(1).
		case AnimationStates.CHANGE_SCENE_B:
			if(GlobalControl.isMobile)
			{
				showTouches = 1;
				
				manipulateOnlyNavigator = true;
				
				switch(animationInnerState)
				{
				case 0:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Navigator.instance.xPositionOnScreen + Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						NextInnerState();
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Navigator.instance.xPositionOnScreen + Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						new Vector2(Navigator.instance.GetArrowRect(false).xMax + Screen.width * 0.05f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
				
				case 3:
					if(animationTime >= 1.5f)
					{
						NextInnerState();
					}
					break;				
					
				case 4:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Navigator.instance.GetArrowRect(false).xMax + Screen.width * 0.05f, Navigator.instance.GetBounds().center.y),
						new Vector2(Navigator.instance.GetArrowRect(false).x + Navigator.instance.GetArrowRect(false).width * 0.35f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						Navigator.instance.LogInToPosition(1);
					
						NextInnerState();
					}
					break;
					
				case 5:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
				
				case 6:
					if(animationTime >= 1.5f)
					{
						NextInnerState();
					}
					break;
				
				case 7:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Navigator.instance.GetArrowRect(false).x + Navigator.instance.GetArrowRect(false).width * 0.35f, Navigator.instance.GetBounds().center.y),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
				// Desktop version of the reverse drag and click.
				showMouse = true;
			
				manipulateOnlyNavigator = true;
				
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Navigator.instance.xPositionOnScreen + Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						mousePressed = true;
						
						NextInnerState();
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Navigator.instance.xPositionOnScreen + Screen.width * 0.15f, Navigator.instance.GetBounds().center.y),
						new Vector2(Navigator.instance.GetArrowRect(false).xMax + Screen.width * 0.05f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonUp = true;
						mousePressed = false;
						
						NextInnerState();
					}
					break;
				
				case 3:
					if(animationTime >= 1.5f)
					{
						NextInnerState();
					}
					break;				
					
				case 4:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Navigator.instance.GetArrowRect(false).xMax + Screen.width * 0.05f, Navigator.instance.GetBounds().center.y),
						new Vector2(Navigator.instance.GetArrowRect(false).x + Navigator.instance.GetArrowRect(false).width * 0.35f, Navigator.instance.GetBounds().center.y),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						mousePressed = true;
						
						Navigator.instance.LogInToPosition(1);
					
						NextInnerState();
					}
					break;
					
				case 5:
					if(animationTime >= 0.25f)
					{
						mouseButtonUp = true;
						mousePressed = false;
						
						NextInnerState();
					}
					break;
				
				case 6:
					if(animationTime >= 1.5f)
					{
						NextInnerState();
					}
					break;
				
				case 7:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Navigator.instance.GetArrowRect(false).x + Navigator.instance.GetArrowRect(false).width * 0.35f, Navigator.instance.GetBounds().center.y),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					if(animationTime >= 1)
					{
						showMouse = false;
					
						AnimationEnd();
					}
					break;
				}
			}
		
			break;
			
		// Mobile: three fingers at 0, 120 and 240 degrees on a circle around the screen centre
		// spread from radius r to t; after a pause and a new press they close again. Both axes
		// scale by Screen.width, so the circle stays round: at 1920 x 1080, r is 96 px, t is 480
		// px, and touch 0 starts at (960, 636).
		case AnimationStates.CHANGE_DETAIL_A:
			if(GlobalControl.isMobile)
			{
				showTouches = 3;
			
				float r = 0.05f;
				float t = 0.25f;
				
				switch(animationInnerState)
				{
				case 0:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * r),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * r),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					touchPosition2 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * r),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						NextInnerState();
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * r),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * t, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * t),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					); 
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * r),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * t, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * t),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					touchPosition2 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * r),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * t, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * t),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
				
				// Presses again after 1.5 s, so the closing gesture in step 5 is a separate press.
				case 3:
					if(animationTime >= 1.5f)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						NextInnerState();
					}
					break;				
					
				case 4:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 5:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * t, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * t),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * r),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					); 
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * t, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * t),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * r),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					touchPosition2 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * t, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * t),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * r),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					
					break;
					
				case 6:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 7:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * r),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					); 
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * r),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					touchPosition2 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * r, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * r),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
				// The desktop branch shows no cursor, but mousePosition still moves because it
				// anchors the - and + captions in OnGUI. + is pressed first (zoomInPressed), then
				// - two seconds later (zoomOutPressed). Each flag is a one-frame pulse cleared by
				// ControlInput, while its caption stays pressed for 0.5 s.
				showKeyboard = true;
				showSecondKeyboard = true;
			
				key = "-";
				secondKey = "+";
			
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.4f, Screen.height * 0.4f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
						
						secondKeyboardDown = true;
						zoomInPressed = true;
					}
					break;
					
				case 2:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
	
						secondKeyboardDown = false;
					}
					break;
					
				case 3:
					if(animationTime >= 2)
					{
						NextInnerState();
					
						keyboardDown = true;
						zoomOutPressed = true;
					}
					break;
					
				case 4:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
		
						keyboardDown = false;
					}
					break;
					
				case 5:
					if(animationTime >= 2)
					{
						NextInnerState();
					}
					break;
				
				case 6:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.4f, Screen.height * 0.4f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showKeyboard = false;
						showSecondKeyboard = false;
						
						AnimationEnd();
					}
					break;
				}
			}	
			
			break;
			
		// Used at detail 2: the same three fingers start wide, at r2 = 0.15 of the width, and
		// pinch in to t2 = 0.05 first, then spread back out.
		case AnimationStates.CHANGE_DETAIL_B:
			if(GlobalControl.isMobile)
			{
				showTouches = 3;
			
				float r2 = 0.15f;
				float t2 = 0.05f;
				
				switch(animationInnerState)
				{
				case 0:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * r2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * r2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					touchPosition2 = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * r2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						NextInnerState();
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 2:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * r2),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * t2, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * t2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					); 
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * r2),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * t2, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * t2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					);
					
					touchPosition2 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * r2),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * t2, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * t2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					break;
				
				case 3:
					if(animationTime >= 1.5f)
					{
						mouseButtonDown = true;
						touchesDown = true;
						
						NextInnerState();
					}
					break;				
					
				case 4:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 5:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * t2, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * t2),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * r2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					); 
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * t2, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * t2),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * r2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					);
					
					touchPosition2 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * t2, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * t2),
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * r2),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						mouseButtonUp = true;
						touchesDown = false;
						
						NextInnerState();
					}
					
					break;
					
				case 6:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
					}
					break;
					
				case 7:
					touchPosition0 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(0f) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(0f) * Screen.width * r2),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					); 
					
					touchPosition1 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(2f * Mathf.PI / 3) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(2f * Mathf.PI / 3) * Screen.width * r2),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					);
					
					touchPosition2 = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.5f + Mathf.Sin(4f * Mathf.PI / 3) * Screen.width * r2, Screen.height * 0.5f + Mathf.Cos(4f * Mathf.PI / 3) * Screen.width * r2),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)						
					); 
					
					if(animationTime >= 1)
					{
						showTouches = 0;
					
						AnimationEnd();
					}
					break;
				}
			}
			else
			{
				// Desktop order is reversed from CHANGE_DETAIL_A: - (zoomOutPressed) first, then +
				// two seconds later.
				showKeyboard = true;
				showSecondKeyboard = true;
			
				key = "-";
				secondKey = "+";
			
				switch(animationInnerState)
				{
				case 0:
					mousePosition = Vector2.Lerp
					(
						new Vector2(-100, Screen.height),
						new Vector2(Screen.width * 0.4f, Screen.height * 0.4f),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 0, animationTime)
					);
					
					if(animationTime >= 1)
					{
						NextInnerState();
					}
					break;
					
				case 1:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
						
						keyboardDown = true;
						zoomOutPressed = true;
					}
					break;
					
				case 2:
					if(animationTime >= 0.5f)
					{
						NextInnerState();
	
						keyboardDown = false;
					}
					break;
					
				case 3:
					if(animationTime >= 2)
					{
						NextInnerState();
					
						secondKeyboardDown = true;
						zoomInPressed = true;
					}
					break;
					
				case 4:
					if(animationTime >= 0.5f)
					{
						NextInnerState();

						secondKeyboardDown = false;
					}
					break;
					
				case 5:
					if(animationTime >= 2)
					{
						NextInnerState();
					}
					break;
				
				case 6:
					mousePosition = Vector2.Lerp
					(
						new Vector2(Screen.width * 0.4f, Screen.height * 0.4f),
						new Vector2(Screen.width, Screen.height),
						TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, animationTime)
					);
					
					if(animationTime >= 1)
					{
						showKeyboard = false;
						showSecondKeyboard = false;
						
						AnimationEnd();
					}
					break;
				}
			}	
			
			break;
		}
	}
	
	/// <summary>
	/// Draws the fake-input overlay and hands the current term to CoreModules.AddDisplayTermEdit at
	/// (50, 50).
	/// </summary>
	public void OnGUI()
	{
		CoreModules.AddDisplayTermEdit(new Vector2(50, 50), sceneStructure[detail, scene].term, false, false);
	
		// In Unity's immediate-mode GUI a lower depth draws on top, so int.MinValue keeps these
		// icons above other GUI.
		GUI.depth = int.MinValue;
		
		if(showMouse)
		{
			// The cursor icon's top-left corner is at mousePosition, while the fingertips below
			// are centred on their points by the 32 px offset.
			GUI.Label(new Rect(mousePosition.x, mousePosition.y, 64, 64), string.Empty, (mousePressed || simulatePressed) ? Layout.tutorial_style_mouse_down : Layout.tutorial_style_mouse_up);
		}
		
		// The nested checks draw 1, 2 or 3 fingertips for showTouches 1, 2 or 3, all in one shared
		// pressed style.
		if(showTouches > 0)
		{
			GUI.Label(new Rect(touchPosition0.x - 32, touchPosition0.y - 32, 64, 64), string.Empty, (touchesDown || simulatePressed) ? Layout.tutorial_style_touch_down : Layout.tutorial_style_touch_up);

			if(showTouches > 1)
			{ 
				GUI.Label(new Rect(touchPosition1.x - 32, touchPosition1.y - 32, 64, 64), string.Empty, (touchesDown || simulatePressed) ? Layout.tutorial_style_touch_down : Layout.tutorial_style_touch_up);
			
			
				if(showTouches > 2)
				{
					GUI.Label(new Rect(touchPosition2.x - 32, touchPosition2.y - 32, 64, 64), string.Empty, (touchesDown || simulatePressed) ? Layout.tutorial_style_touch_down : Layout.tutorial_style_touch_up);
				}
			}
		}
		
		// The key caption sits 64 px right of the cursor. When both captions show, the area is as
		// wide as the wider one, so the flexible spaces centre both captions on the same column.
		if(showKeyboard)
		{
			if(showSecondKeyboard)
			{
				GUILayout.BeginArea(new Rect(mousePosition.x + 64, mousePosition.y, Mathf.Max(Layout.tutorial_style_keyboard_down.CalcSize(new GUIContent(key)).x, Layout.tutorial_style_keyboard_down.CalcSize(new GUIContent(secondKey)).x), Screen.height));
			}
			else
			{
				GUILayout.BeginArea(new Rect(mousePosition.x + 64, mousePosition.y, Layout.tutorial_style_keyboard_down.CalcSize(new GUIContent(key)).x, Screen.height));
			}
			
	
			GUILayout.BeginHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.Label(key, keyboardDown ? Layout.tutorial_style_keyboard_down : Layout.tutorial_style_keyboard_up);
			GUILayout.FlexibleSpace();
			
			GUILayout.EndHorizontal();
			
			GUILayout.EndArea();
		}
		
		if(showSecondKeyboard)
		{
			// The second caption sits directly below the first, offset by the first caption's
			// height.
			GUILayout.BeginArea(new Rect(mousePosition.x + 64, mousePosition.y + Layout.tutorial_style_keyboard_down.CalcSize(new GUIContent(key)).y, Mathf.Max(Layout.tutorial_style_keyboard_down.CalcSize(new GUIContent(key)).x, Layout.tutorial_style_keyboard_down.CalcSize(new GUIContent(secondKey)).x), Screen.height));
	
			GUILayout.BeginHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.Label(secondKey, secondKeyboardDown ? Layout.tutorial_style_keyboard_down : Layout.tutorial_style_keyboard_up);
			GUILayout.FlexibleSpace();
			
			GUILayout.EndHorizontal();
			
			GUILayout.EndArea();
		}
	}
}
