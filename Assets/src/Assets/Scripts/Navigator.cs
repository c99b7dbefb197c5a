/*
 * Draws a draggable horizontal strip of scene titles for the current row of the scene structure,
 * or the tutorial's list, and loads the scene whose title settles in the active slot. mainPos is a
 * fractional index into sceneTermLinks: dragging moves it directly, while a release or an arrow
 * click animates it to a whole number. When it rests on a whole number that differs from
 * sceneMainPos, the scene changes. Update handles input and motion against arrow rectangles from
 * an earlier OnGUI pass, and OnGUI draws the titles and arrows from mainPos.
 */
using UnityEngine;

public class Navigator : GUITextObject
{
	public Navigator()
	{
	}

	private SceneTermLink[] sceneTermLinks;

	/// <summary>
	/// mainPos is the fractional index shown in the active slot, and sceneMainPos is the index of
	/// the loaded scene; a change fires only when they differ at a whole-number rest.
	/// </summary>
	public float mainPos = 0;
	public float sceneMainPos = 0;

	private bool mouseDown = false;
	private float mouseStartPosition;
	private float mainPosStartPosition;

	private float logInStartPosition;
	private float logInEndPosition;
	private float logInTime;
	private float logInDuration = 1.0f;

	public float xPositionOnScreen = 70.0f;
	public float roundDistance = 350.0f;
	
	public float arrowDistance;

	private float activeTextWidth;

	/// <summary>
	/// arrowAlpha fades the arrows in while resting and also picks the title fade mode in OnGUI.
	/// moveByArrow stays set while an arrow-started move runs, which blocks further arrow clicks
	/// and the release snap.
	/// </summary>
	private float arrowAlpha = 0.0f;
	private bool showArrows = false;
	private bool moveByArrow = false;

	private Rect leftArrowRect = new Rect();
	private Rect rightArrowRect = new Rect();
	private Rect upArrowRect = new Rect();
	private Rect downArrowRect = new Rect();
	private bool leftArrowHighlight = false;
	private bool rightArrowHighlight = false;
	private bool upArrowHighlight = false;
	private bool downArrowHighlight = false;

	public static Navigator instance;

	private bool isTutorialScene = false;

	/// <summary>
	/// At 0 the bar is shown, and at 1 it sits fully above the screen; the value follows
	/// presentation mode.
	/// </summary>
	private float hidingPercent = 0.0f;

	public Rect GetArrowRect(bool left)
	{
		return left ? leftArrowRect : rightArrowRect;
	}

	public override void Awake()
	{
		instance = this;

		isTutorialScene = Tutorial.isTutorialScene;

		RefreshText();

		// Picks the index of the loaded scene. In the tutorial the condition holds at index 0, so
		// the strip starts at the first entry, and if nothing matches the positions stay at 0.
		for(int i=0;i<sceneTermLinks.Length;i++)
		{
			if(sceneTermLinks[i].sceneName == SceneManager.actualScene || isTutorialScene)
			{
				mainPos = i;
				sceneMainPos = i;
				logInStartPosition = i;
				logInEndPosition = i;
				MainInfoBox.instance.languageTermRequest = sceneTermLinks[i].term;
				break;
			}
		}

		arrowAlpha = 1.0f;
		hidingPercent = GlobalControl.presentationMode ? 1.0f : 0.0f;

		base.Awake();
	}

	public void SetPosition(int i)
	{
		mainPos = i;
		sceneMainPos = i;
		logInStartPosition = i;
		logInEndPosition = i;
	}

	public override void RefreshText()
	{
		if(isTutorialScene)
			sceneTermLinks = Tutorial.GetSceneTermLinks();
		else
		{
				// Collects the row's non-null cells in order, so indices are compact: a row [A,
				// null, B] yields [A, B], and B becomes index 1.
				System.Collections.Generic.List<SceneTermLink> sceneTermLinkList = new System.Collections.Generic.List<SceneTermLink>();
				int sceneNum = DioramaInfo.sceneStructure.GetLength(1);
				for(int i=0;i<sceneNum;i++)
				{
					SceneTermLink sceneTermLink = DioramaInfo.sceneStructure[SceneManager.GetActualScenePositionY(),i];
					if(sceneTermLink != null)
					{
						sceneTermLinkList.Add(sceneTermLink);
					}
				}
				sceneTermLinks = sceneTermLinkList.ToArray();
		}
	}

	public override void UpdateBounds ()
	{
	}

	/// <summary>
	/// Input for this frame, captured in Update before Tutorial.instance.ControlNavigator runs;
	/// ignoreArrows is cleared each frame and, when set, stops the arrow buttons from acting.
	/// </summary>
	public static Vector3 mousePosition;
	public static bool mouseButtonDown;
	public static bool mouseButtonUp;
	public static bool ignoreArrows;

	public void Update()
	{
		// Moves 2 per unscaled second toward 1 in presentation mode, or toward 0 otherwise, so the
		// bar slides over half a second whatever Time.timeScale is.
		hidingPercent = (GlobalControl.presentationMode ? Mathf.Min(1.0f,hidingPercent + 2.0f*Time.deltaTime/Time.timeScale) : Mathf.Max(0.0f,hidingPercent - 2.0f*Time.deltaTime/Time.timeScale));

		float navigatorHeight = Layout.navigator_style_text_height + Layout.navigator_arrow_size;
		bounds = new Rect(0.0f,-navigatorHeight*TransitionCS.SimpleEaseInOutQuad(hidingPercent),Screen.width,navigatorHeight);
		
		mousePosition = Input.mousePosition;
		mouseButtonDown = Input.GetMouseButtonDown(0);
		mouseButtonUp = Input.GetMouseButtonUp(0);
		ignoreArrows = false;
		
		if(Tutorial.isTutorialScene)
			Tutorial.instance.ControlNavigator();
		
		roundDistance = Layout.navigator_style_text.fontSize*12.0f;
		Vector3 invertedMousePosition = new Vector3(mousePosition.x,Screen.height-mousePosition.y,0.0f);
		// GUI rectangles have a top-left origin while Input.mousePosition is bottom-left, hence
		// the inverted y; highlights are suppressed while privileges are held.
		leftArrowHighlight  = leftArrowRect.Contains(invertedMousePosition) && !UserInteraction.areTherePrivileges;
		rightArrowHighlight = rightArrowRect.Contains(invertedMousePosition) && !UserInteraction.areTherePrivileges;
		upArrowHighlight = upArrowRect.Contains(invertedMousePosition) && !UserInteraction.areTherePrivileges;
		downArrowHighlight = downArrowRect.Contains(invertedMousePosition) && !UserInteraction.areTherePrivileges;
		
		if (mouseButtonDown && !UserInteraction.areTherePrivileges)
		{
			// A drag starts only when this navigator is the sole GUI object under the pointer and
			// no arrow is hit.
			IGUIObject[] clickContent = GUIObject.GetGUIObjectsUnderPosition(invertedMousePosition);	
			if( clickContent.Length == 1 &&	clickContent[0] == this && !leftArrowHighlight 
			   && !rightArrowHighlight && !upArrowHighlight && !downArrowHighlight)
			{
				mouseDown = true;
				mouseStartPosition = mousePosition.x;
				mainPosStartPosition = mainPos;
				moveByArrow = false;
			}
		}
		// Releasing snaps to the nearest index; for example, mainPos 2.3 animates to 2 over
		// logInDuration. This is skipped during an arrow move, so the arrow's target is not
		// replaced.
		if(mouseButtonUp && !moveByArrow)
		{
			mouseDown = false;
			logInStartPosition = mainPos;
			logInEndPosition = Mathf.Round(logInStartPosition);
			logInTime = 0.0f;

			// A release between the arrows, inside the bar, while resting on the loaded scene,
			// opens that scene's term in the info box.
			if (invertedMousePosition.x > leftArrowRect.xMax
			    && invertedMousePosition.x < rightArrowRect.xMin && invertedMousePosition.y < bounds.yMax
			    && !UserInteraction.areTherePrivileges && Mathf.Round(mainPos) == sceneMainPos)
				MainInfoBox.instance.languageTermRequest = sceneTermLinks[Mathf.RoundToInt(mainPos)].term;
		}
		
		if(mouseDown)
		{
			// Each pixel dragged left adds 0.005, so 200 px moves one title. The clamp lets the
			// strip run a third of a title past either end, and the release snap pulls it back.
			mainPos = mainPosStartPosition + (mouseStartPosition - mousePosition.x)*0.005f;
			mainPos = Mathf.Clamp(mainPos,-0.33f,sceneTermLinks.Length - 1 + 0.33f);
			
			arrowAlpha = 0.0f;
		}
		else
		{
			// Eases from start to end with cubic timing, using unscaled time capped at the
			// duration, so the move finishes on its target.
			logInTime = Mathf.Min(logInTime + Time.deltaTime/Time.timeScale,logInDuration);
			mainPos = logInStartPosition + (logInEndPosition-logInStartPosition)*TransitionCS.Calc(TransitionCS.TYPES.cubic,0,logInTime/logInDuration);
		}
		
		// The arrows appear, and a scene change can fire, only when mainPos is exactly whole and
		// no drag is active.
		if(mainPos % 1.0f == 0.0f && !mouseDown)
		{
			showArrows = true;
			moveByArrow = false;
			
			if(sceneMainPos != mainPos)
			{
				sceneMainPos = mainPos;
				if(isTutorialScene)
					Tutorial.actualTutorialScene = sceneTermLinks[Mathf.RoundToInt(mainPos)].sceneName;
				else
					SceneManager.LoadNewScene(sceneTermLinks[Mathf.RoundToInt(mainPos)].sceneName);
			}
		}
		else
			showArrows = false;	
	}

	public void LogInToPosition(float position)
	{
		logInTime = 0.0f;
		logInStartPosition = mainPos;
		logInEndPosition = position;
		moveByArrow = true;
		arrowAlpha = 0.0f;
	}
	
	public void OnGUI()
	{
		GUIStyle textStyle = new GUIStyle(Layout.navigator_style_text);
		activeTextWidth = textStyle.CalcSize(new GUIContent(sceneTermLinks[Mathf.RoundToInt(mainPos)].term.title)).x;
		
		for(int i=0;i<sceneTermLinks.Length;i++)
		{
			float relPos = mainPos - i;
			float absRelPos = Mathf.Abs(relPos);
			
			// With arrowAlpha at 0 (moving), a title one step away shows at 0.5 alpha; at 1
			// (resting) it is invisible. Half a step away gives 0.75 and 0.5.
			float textAlpha = Mathf.Lerp(1.0f - Mathf.Min(absRelPos,1.0f)*0.5f,1.0f - absRelPos,arrowAlpha);
			Layout.SetGUITransparency(textAlpha);
			
			Vector2 scalePoint = Vector2.zero;
			// Within one step the pivot is the title's own x, so it scales in place. Farther
			// titles use a pivot that advances only a quarter step per index, which packs them
			// together at scale 0.4.
			if(absRelPos < 1.0f)
			{
				if(relPos < 0.0f)
					scalePoint = new Vector2(xPositionOnScreen + TransitionCS.Calc(TransitionCS.TYPES.linear,0,absRelPos)*roundDistance,bounds.center.y);
				else
					scalePoint = new Vector2(xPositionOnScreen - TransitionCS.Calc(TransitionCS.TYPES.linear,0,absRelPos)*roundDistance,bounds.center.y);
			}
			else if(relPos < 0.0f)
				scalePoint = new Vector2(xPositionOnScreen + roundDistance*0.5f - (relPos - 1.0f)*roundDistance*0.25f,bounds.center.y);
			else
				scalePoint = new Vector2(xPositionOnScreen - roundDistance*0.5f - (relPos + 1.0f)*roundDistance*0.25f,bounds.center.y);
			
			// Scale falls from 1 in the active slot to 0.4 one step away, and stays at 0.4 beyond
			// that.
			float scale = absRelPos >= 1.0f ? 0.4f : 1.0f - TransitionCS.Calc(TransitionCS.TYPES.quad,2,absRelPos)*0.6f;
			GUIUtility.ScaleAroundPivot(Vector2.one*scale,scalePoint);

			GUI.Label(new Rect(xPositionOnScreen - relPos*roundDistance,bounds.yMin,0.0f,bounds.height),sceneTermLinks[i].term.title,textStyle);
			
			GUIUtility.ScaleAroundPivot(Vector2.one/scale,scalePoint);
		}
		
		float arrowSize = Layout.navigator_arrow_size;
		arrowDistance = arrowSize;
		// Arrow rectangles are rebuilt only while resting, so Update keeps testing the last ones
		// computed.
		if(showArrows)
		{
			if(!mouseDown)
				arrowAlpha = Mathf.Min(1.0f,arrowAlpha + Time.deltaTime/Time.timeScale);
			
			xPositionOnScreen = arrowSize;
			float yPos = bounds.height*0.5f+arrowSize;
			float clickWidth = arrowSize + arrowDistance;
			leftArrowRect = new Rect(xPositionOnScreen - arrowDistance - arrowSize*0.5f,bounds.y,clickWidth,yPos);
			rightArrowRect = new Rect(xPositionOnScreen + activeTextWidth,bounds.y,clickWidth,yPos);
			upArrowRect = new Rect(xPositionOnScreen + (activeTextWidth - arrowSize)*0.5f,bounds.center.y - Layout.navigator_style_text_height*0.4f - arrowSize,arrowSize,arrowSize);
			downArrowRect = new Rect(xPositionOnScreen + (activeTextWidth - arrowSize)*0.5f,bounds.center.y + Layout.navigator_style_text_height*0.5f,arrowSize,arrowSize);

			if(SceneManager.zoomOutPossible)
			{
				Layout.SetGUITransparency(arrowAlpha*(upArrowHighlight ? 1.0f : 0.8f));
				GUI.Label(upArrowRect,"",Layout.navigator_style_arrow_up);
				// Invisible label-styled buttons over the arrow graphics take the clicks. They are
				// ignored during an arrow move, while privileges are held, or when ignoreArrows is
				// set.
				if(GUI.Button(upArrowRect,"",GUI.skin.label) && !moveByArrow && !UserInteraction.areTherePrivileges && !ignoreArrows)
					SceneManager.ZoomOutOneDetailLevel();
			}
			if(SceneManager.zoomInPossible)
			{
				Layout.SetGUITransparency(arrowAlpha*(downArrowHighlight ? 1.0f : 0.8f));
				GUI.Label(downArrowRect,"",Layout.navigator_style_arrow_down);
				if(GUI.Button(downArrowRect,"",GUI.skin.label) && !moveByArrow && !UserInteraction.areTherePrivileges && !ignoreArrows)
					SceneManager.ZoomInOneDetailLevel();
			}
			
			// left arrow
			if(mainPos > 0.0f)
			{
				// The left and right arrows exist only when a neighbour exists on that side, and
				// each one moves a single index.
				Layout.SetGUITransparency(arrowAlpha*(leftArrowHighlight ? 1.0f : 0.8f));
				GUI.Label(new Rect(xPositionOnScreen - arrowDistance - arrowSize*0.3f,bounds.center.y - arrowSize*0.45f,arrowSize,arrowSize),"",Layout.navigator_style_arrow_left);
				if(GUI.Button(leftArrowRect,"",GUI.skin.label) && !moveByArrow && !UserInteraction.areTherePrivileges && !ignoreArrows)
					LogInToPosition(mainPos - 1.0f);
			}
			// right arrow
			if(mainPos < sceneTermLinks.Length-1)
			{
				Layout.SetGUITransparency(arrowAlpha*(rightArrowHighlight ? 1.0f : 0.8f));
				GUI.Label(new Rect(xPositionOnScreen + activeTextWidth+arrowDistance*0.5f,bounds.center.y - arrowSize*0.45f,arrowSize,arrowSize),"",Layout.navigator_style_arrow_right);
				if(GUI.Button(rightArrowRect,"",GUI.skin.label) && !moveByArrow && !UserInteraction.areTherePrivileges && !ignoreArrows)
					LogInToPosition(mainPos + 1.0f);
			}
		}
	}
}
