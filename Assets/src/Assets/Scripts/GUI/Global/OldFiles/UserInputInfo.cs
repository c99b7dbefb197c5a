using UnityEngine;
using Term = LanguageTerm;

/// <summary>
/// This class controls the combination of inputs and the skip to other scenes depending on the inputs
/// </summary>
public class UserInputInfo : MonoBehaviour 
{
	/// <summary>
	/// Controls its static instance
	/// </summary>
	public static UserInputInfo instance;
	
	/// <summary>
	/// The position of the mouse/finger of the user
	/// </summary>
	private Vector3 position = Vector3.zero;
	/// <summary>
	/// The last position of the mouse/finger of the user
	/// </summary>
	private Vector3 oldPosition = Vector3.zero;
	/// <summary>
	/// The position delta of the user since the last handled input from the user.
	/// </summary>
	public static Vector2 positionDelta = Vector2.zero;
	/// <summary>
	/// The position delta of the user since the last handled input from the user.
	/// </summary>
	private static Vector2 oldPositionDelta = Vector2.zero;
	
	/// <summary>
	/// The drag of the mouse/finger of the user in case of use of the mobile device
	/// </summary>
	private Vector3 drag = Vector3.zero;
	/// <summary>
	/// The last drag of the mouse/finger of the user in case of use of the mobile device
	/// </summary>
	private Vector3 oldDrag = Vector3.zero;
	/// <summary>
	/// The drag delta of the user since the last handled input from the user.
	/// </summary>
	public static Vector2 dragDelta = Vector2.zero;
	/// <summary>
	/// The drag delta of the user since the last handled input from the user.
	/// </summary>
	private static Vector2 oldDragDelta = Vector2.zero;
	
	/// <summary>
	/// The zoom of the mouse/finger of the user
	/// </summary>
	private float zoom;
	/// <summary>
	/// The last zoom of the mouse/finger of the user
	/// </summary>
	private float oldZoom;
	/// <summary>
	/// The target zoom for the next zoom
	/// </summary>
	private float targetZoom;
	/// <summary>
	/// The zoom delta of the user since the last handled input from the user.
	/// </summary>
	public static float zoomDelta = 0;
	
	/// <summary>
	/// The angle of the mouse/finger of the user
	/// </summary>
	private float angle;
	/// <summary>
	/// The last angle of the mouse/finger of the user
	/// </summary>
	private float oldAngle;
	/// <summary>
	/// The target angle for the next angle
	/// </summary>
	private float targetAngle;
	/// <summary>
	/// The tilt delta of the user since the last handled input from the user.
	/// </summary>
	public static float tiltDelta = 0;
	
	/// <summary>
	/// Used for the three finger sliding movement (normally it is used for detecting the radius)
	/// </summary>
	private float threePointRadius;
	
	/// <summary>
	/// The scroll of the mouse/finger of the user
	/// </summary>
	private Vector3 scroll = Vector3.zero;
	/// <summary>
	/// The last scroll of the mouse/finger of the user
	/// </summary>
	private Vector3 oldScroll = Vector3.zero;
	/// <summary>
	/// The original scroll of the mouse/finger of the user
	/// </summary>
	private Vector3 origScroll = Vector3.zero;
	/// <summary>
	/// Determines if the scrolling is still a remnant of a click of the mouse button
	/// </summary>
	public static bool scrollingContentClickable = false;
	/// <summary>
	/// Determines the distance where scrolling will stop be considered as a click
	/// </summary>
	public static float scrollingContentClickableDistance = 10;
	/// <summary>
	/// The scroll delta of the user since the last handled input from the user.
	/// </summary>
	public static Vector2 scrollDelta = Vector2.zero;
	/// <summary>
	/// The last scroll delta of the user since the last handled input from the user.
	/// </summary>
	private static Vector2 oldScrollDelta = Vector2.zero;
	
	/// <summary>
	/// Indicates whether it is necessary to change the camera inmediately to the value of the input or not
	/// </summary>
	public static float smoothFactor = 6;
	/// <summary>
	/// Indicates whether it is necessary to change the camera inmediately to the value of the scroll input or not
	/// </summary>
	private float scrollSmoothFactor = 8;
	
	/// <summary>
	/// Stores the fieldOfView of the camera, this is used to zoom High Detail to the screen
	/// </summary>
	private float cameraFOV = 60;
	
	/// <summary>
	/// What is the factor for the input when the angle change with a not mobile system
	/// </summary>
	private float notMobileAngleChangeFactor = 1f/2;
	
	/// <summary>
	/// It states if the user has made double click
	/// </summary>
	public static bool doubleClick = false;
	
	/// <summary>
	/// Registers this component as the static instance, then rebases all gesture values so the
	/// first frame starts from zero deltas.
	/// </summary>
	public void Awake()
	{
		instance = this;
		
		Reset();
	}
	
	/// <summary>
	/// Resets all the values to their initial values
	/// </summary>
	public void Reset()
	{
		//Deltas
		positionDelta = dragDelta = Vector2.zero;
		zoomDelta = tiltDelta = 0;
		scrollDelta = Vector2.zero;
		
		// Every reset starts a new gesture as a possible click. It only becomes a scroll once the
		// pointer moves more than scrollingContentClickableDistance away from origScroll.
		scrollingContentClickable = true;
		
		// Reset reads the static snapshot that LateUpdate takes, not Input itself, so when called
		// from Awake these fields still hold their defaults. Setting the old and current values
		// equal makes the next delta zero, so restarting a gesture never makes the view jump.
		this.oldPosition = this.position = GlobalControl.isMobile? (Vector3)touchPosition0 : mousePosition;
		// X is negated, so with scrollDelta = oldScroll - scroll a pointer moving 10 px right
		// gives scrollDelta.x = +10, and moving 10 px up gives scrollDelta.y = -10.
		this.scroll = this.oldScroll = this.origScroll = new Vector3(-mousePosition.x, mousePosition.y, 0);
		
		if(GlobalControl.isMobile)
		{
			if(touchCount==2)
			{
				// The drag point is the midpoint of the two fingers, e.g. (100,200) and (300,400)
				// give (200,300).
				this.oldDrag = this.drag = touchPosition0 + (touchPosition1-touchPosition0) * 0.5f;
				// The zoom baseline is the finger distance in pixels, so later pinches are
				// measured against it.
				this.zoom = this.oldZoom = this.targetZoom = Vector3.Distance(touchPosition0, touchPosition1);
				
				// The angle baseline is set here so that the first two-finger frame yields a tilt
				// delta of zero.
				this.angle = this.oldAngle = this.targetAngle = GetAngle(touchPosition0, touchPosition1);
			}
			else if(touchCount==3) this.threePointRadius = GeometrySupplier.CircleByPoints(touchPosition0, touchPosition1, touchPosition2).z;
		}
		else
		{
			// On desktop the mouse stands in for every gesture: x is the zoom axis and y times
			// notMobileAngleChangeFactor is the tilt axis, e.g. y = 400 gives an angle of 200.
			this.drag = this.oldDrag = mousePosition;
			this.zoom = this.oldZoom = this.targetZoom = mousePosition.x;
			this.angle = this.oldAngle = this.targetAngle = mousePosition.y * notMobileAngleChangeFactor;
		}
	}
	
	/// <summary>
	/// Gets the angle between the two <paramref name="point1"/> and <paramref name="point2"/> points
	/// </summary>
	private float GetAngle(Vector2 point1, Vector2 point2)
	{
		// Returns the direction from point1 to point2 in degrees, measured from +y toward +x:
		// (0,10) gives 0, (10,0) gives 90, (0,-10) gives 180, (10,-10) gives 135. The range is -90
		// to 270.
		float alpha;
		float adjecent = point2.x - point1.x;
		float oppisite = point2.y - point1.y;
		
		//We throw away floating point compentes so the bullshit with quadrants may end with same problems
		adjecent = Mathf.Floor(adjecent);
		// Flooring to whole pixels turns 0.4 into 0 and -0.4 into -1, so nearly horizontal pairs
		// take the oppisite == 0 branch.
		oppisite = Mathf.Floor(oppisite);
		
		// Float division does not throw; when oppisite is 0 this quotient is not used.
		float res = adjecent/oppisite;
		
		// Two coincident points (both differences 0) give -90.
		if(oppisite==0) { 
			alpha = (adjecent>0)? 90 : -90 ; //Depending on which quadrant it is
		} else {
			// Atan only covers -90 to 90, so downward vectors get 180 added to reach the lower
			// half.
			alpha = Mathf.Atan(res)*Mathf.Rad2Deg 
				+ ((oppisite<0)? 180 : 0); //If it's in the Quadrant I have to add 180º
		}
		return alpha;
	}
	
	/// <summary>
	/// Stores the click count for the doble click
	/// </summary>
	private int clickCount;
	/// <summary>
	/// Stores the last time it was clicked
	/// </summary>
	private float lastClickTime;
	
	
	/// <summary>
	/// It states if the user is pressing the zoom in key
	/// </summary>
	public static bool zoomInPressed;
	/// <summary>
	/// It states if the user is pressing the zoom out key
	/// </summary>
	public static bool zoomOutPressed;
	
	/// <summary>
	/// It states if the user is pressing the one scene right key
	/// </summary>
	public static bool oneSceneRightPressed;
	/// <summary>
	/// It states if the user is pressing the one scene left key
	/// </summary>
	public static bool oneSceneLeftPressed;
	
	private bool secondFingerPressed;
	
	/// <summary>
	/// States if we are in zooming mode, dragging the whole diorama or it had been in the scale positions
	/// </summary>
	public static bool advancedControlActive;
	/// <summary>
	/// States if before we were in zooming mode, dragging the whole diorama or it had been in the scale positions
	/// </summary>
	private static bool oldAdvancedControlActive;
	/// <summary>
	/// States if we are in Mobile, and indicates wether the Zoom combination is active
	/// </summary>
	public static bool zoomPressed;
	/// <summary>
	/// States if we are in NOT Mobile, and indicates wether the Tilt combination is active
	/// </summary>
	public static bool tiltPressed;
	/// <summary>
	/// States if we are in NOT Mobile, and indicates wether the Drag combination is active
	/// </summary>
	public static bool dragPressed;
	
	/// <summary>
	/// Stores the touch count (only for Mobile)
	/// </summary>
	public static int touchCount;
	/// <summary>
	/// Stores the last touch count (only for Mobile)
	/// </summary>
	private static int oldTouchCount;
	/// <summary>
	/// Stores the first finger position (only for Mobile)
	/// </summary>
	public static Vector2 touchPosition0;
	/// <summary>
	/// Stores the second finger position (only for Mobile)
	/// </summary>
	public static Vector2 touchPosition1;
	/// <summary>
	/// Stores the third finger position (only for Mobile)
	/// </summary>
	public static Vector2 touchPosition2;
	/// <summary>
	/// Stores the mouse position (only for NOT Mobile)
	/// </summary>
	public static Vector3 mousePosition;
	/// <summary>
	/// Stores if the mouse button down (only for NOT Mobile)
	/// </summary>
	public static bool mouseButtonDown;
	/// <summary>
	/// Stores if the mouse button up (only for NOT Mobile)
	/// </summary>
	public static bool mouseButtonUp;
	/// <summary>
	/// Stores if the mouse is pressed (only for NOT Mobile)
	/// </summary>
	public static bool mousePressed;
	/// <summary>
	/// Stores if a second finger is put down to the pad
	/// </summary>
	public static bool secondFingerDown = false;
	
	
	
	/// <summary>
	/// Records user position and userdrag.
	/// </summary>	
	public void  LateUpdate ()
	{
		//Zoom In and Zoom Out control
		zoomInPressed = (Input.inputString == "+") || (Input.GetKeyDown(KeyCode.DownArrow));
		// inputString holds every character typed this frame, so the match only works when "+" or
		// "-" is the sole character. The down arrow zooms in and the up arrow zooms out.
		zoomOutPressed = (Input.inputString == "-") || (Input.GetKeyDown(KeyCode.UpArrow));
		oneSceneRightPressed = Input.GetKeyDown(KeyCode.RightArrow);
		oneSceneLeftPressed = Input.GetKeyDown(KeyCode.LeftArrow);
		zoomOutPressed = (Input.inputString == "-") || (Input.GetKeyDown(KeyCode.UpArrow));
		
		// These flags latch on the key press and stay on until no key or button is held at all.
		if(Input.inputString=="z") zoomPressed = true;
		if(Input.inputString=="t") tiltPressed = true;
		if(Input.inputString==" " || Input.GetMouseButton(2)) dragPressed = true;
				
		if(!Input.anyKey)
		{
			zoomPressed = tiltPressed = false;
			if(!Input.GetMouseButton(2)) dragPressed = false; //This key is the middle button of the mouse
		}
		
		// Unused finger slots read as zero, so no position from an earlier frame lingers.
		touchCount = Input.touchCount;
		touchPosition0 = touchCount>0? Input.GetTouch(0).position : Vector2.zero;
		touchPosition1 = touchCount>1? Input.GetTouch(1).position : Vector2.zero;
		touchPosition2 = touchCount>2? Input.GetTouch(2).position : Vector2.zero;
		
		mousePosition = Input.mousePosition;
		mouseButtonDown = Input.GetMouseButtonDown(0);
		mouseButtonUp = Input.GetMouseButtonUp(0);
		mousePressed = Input.GetMouseButton(0);
		// The right mouse button going down counts as a second finger landing.
		secondFingerDown = Input.GetMouseButtonDown(1);
		
		
		// Runs after the snapshot, so the tutorial sees this frame's input values.
		if(Tutorial.isTutorialScene) Tutorial.instance.ControlInput();
		
		// Keyboard navigation works only while no InfoBox layer is in use (highestUsedLayer is 0
		// or less).
		if(!UserInteraction.areTherePrivileges)
		{
			// Each navigation first rebases the gesture so the scene change starts from zero
			// deltas. When the move is refused, a message is shown instead.
			if(zoomInPressed)
			{
				secondFingerPressed = false;
				Reset();
				
				if(Tutorial.isTutorialScene) { if(!Tutorial.ZoomInOneDetailLevel()) BlendingTextMessage.SetTextMessage(SystemTerm._no_deeper_level); }
				else { if(!SceneManager.ZoomInOneDetailLevel()) BlendingTextMessage.SetTextMessage(SystemTerm._no_deeper_level); }
			}
			if(zoomOutPressed)
			{
				secondFingerPressed = false;
				Reset();
				
				if(Tutorial.isTutorialScene) { if(!Tutorial.ZoomOutOneDetailLevel()) BlendingTextMessage.SetTextMessage(SystemTerm._no_higher_level); }
				else { if(!SceneManager.ZoomOutOneDetailLevel()) BlendingTextMessage.SetTextMessage(SystemTerm._no_higher_level); }
			}
			if(oneSceneLeftPressed)
			{
				secondFingerPressed = false;
				Reset();
				
				if(Tutorial.isTutorialScene) { if(!Tutorial.MoveOneSceneLeft()) BlendingTextMessage.SetTextMessage(SystemTerm._error); }
				else { if(!SceneManager.MoveOneSceneLeft()) BlendingTextMessage.SetTextMessage(SystemTerm._error); }
			}
			if(oneSceneRightPressed)
			{
				secondFingerPressed = false;
				Reset();
				
				if(Tutorial.isTutorialScene) { if(!Tutorial.MoveOneSceneRight()) BlendingTextMessage.SetTextMessage(SystemTerm._error); }
				else { if(!SceneManager.MoveOneSceneRight()) BlendingTextMessage.SetTextMessage(SystemTerm._error);}
			}
		}
		
		//Reset doubleclick
		if(Time.time - lastClickTime > MouseSupplier.maxDoubleClickDelay * Time.timeScale)
		{
			// Time.time is scaled, so the delay is multiplied by timeScale to keep it in real
			// seconds, e.g. 0.3 s at timeScale 0.5 becomes 0.15 game seconds.
			clickCount = 0;
			doubleClick = false;
		}
		
		// Mobile: two or more fingers. Desktop: any of the z, t, or space/middle-button
		// combinations.
		advancedControlActive = GlobalControl.isMobile? (touchCount>1) : (zoomPressed || tiltPressed || dragPressed);
		
		//MouseButtonDown
		if(mouseButtonDown)
		{
			// Each click begins a fresh gesture baseline.
			Reset();
			
			clickCount++;
			lastClickTime = Time.time; //Set the actual time as the last click registered
			// The second click within the window sets doubleClick and clears the count, so a third
			// click starts a new pair.
			if(clickCount==2)
			{
				clickCount = 0;
				doubleClick = true;
			}
			else
				doubleClick = false;
			
			//We do this to avoid doublicked notifications of this key, think in double click and
			//detection of this mousebutton, the code will detect two mousebutton down events
			//and two that we do not want.
			mouseButtonDown = false;
		}
		
		// Switching modes rebases the gesture to avoid a jump. Entering advanced mode with the
		// left button held grants camera control at once.
		if(oldAdvancedControlActive != advancedControlActive) 
		{
			if(advancedControlActive && mousePressed) UserInteraction.cameraControl = true;
			
			oldAdvancedControlActive = advancedControlActive;
			Reset();
		}
		
		//"Mousebutton 1" is for Mobile the touch of just one finger
		if(secondFingerDown)
		{
			secondFingerPressed = true;
			Reset();
		}
		
		//We do this to include the case of having a second finger pressed and the mouse button wasn't pressed and we release it
		//Because the mouse wasn't pressed when we pressed the secondFinger it 
		//There exists the case to have a retained and the problem is the second finger did not let go but the mouse pressed left it doing weird things...
		if(mouseButtonUp)
		{
			secondFingerPressed = false;
			Reset();
		}
		
		// A different finger count changes what drag, zoom and angle mean, so the baselines are
		// reset.
		if(oldTouchCount != touchCount)
		{
			oldTouchCount = touchCount;
			Reset();
		}
		
		//Control zoom with wheel
		float scrollWheelDelta = Input.GetAxis("Mouse ScrollWheel");
		// The FOV eases back toward 60 each frame at unscaled dt*10 capped at 1, e.g. 0.016 s
		// moves it 16% of the way.
		this.cameraFOV = Mathf.Lerp(this.cameraFOV, 60, Mathf.Min(Time.deltaTime/Time.timeScale*10,1));
		
		//In case the player request the control of the camera
		if(UserInteraction.cameraControl)
		{
			//Control movement (just with the second version of the mobile system supports several touch manipulations, before it does not
			if(GlobalControl.isMobile)
			{
				//TAP CONTROL
				if(touchCount==1 && !secondFingerPressed) position = touchPosition0;
				
				//ZOOM and TILT CONTROL
				else if(touchCount==2) 
				{
					//Drag
					drag = touchPosition0 + (touchPosition1-touchPosition0) * 0.5f;
					
					//Zoom
					targetZoom = Vector3.Distance(touchPosition0, touchPosition1);
					
					//Angle
					targetAngle = GetAngle(touchPosition0, touchPosition1);
					
					//If the angle is too big to rotate, send you to the next quadrant
					if(targetAngle-oldAngle>180) oldAngle+=360;
					else if(targetAngle-oldAngle<-180) oldAngle-=360;
				}
				//ZOOM ZERO
				else if(touchCount==3 && secondFingerPressed) 
				{
					//Radius
					float newRadius = GeometrySupplier.CircleByPoints(touchPosition0, touchPosition1, touchPosition2).z;
					// Spreading three fingers narrows the FOV by 7 degrees per screenFontRatio
					// unit of radius growth, e.g. 2 units give 46.
					cameraFOV = 60 - (newRadius - threePointRadius)*7 / Layout.screenFontRatio ;
					
					// Growth beyond 3 units (FOV 39 at that point) zooms in one level. Success
					// restores the FOV and rebases the gesture so the same spread doesn't trigger
					// again.
					if(newRadius - threePointRadius>3*Layout.screenFontRatio)
					{
						if(Tutorial.isTutorialScene)
						{
							if(Tutorial.ZoomInOneDetailLevel())
							{
								cameraFOV = 60;
								secondFingerPressed = false;
								Reset();
							}
							else BlendingTextMessage.SetTextMessage(SystemTerm._no_deeper_level);
						}
						else 
							if(!SceneManager.ZoomInOneDetailLevel())
								BlendingTextMessage.SetTextMessage(SystemTerm._no_deeper_level);
							else
							{
								cameraFOV = 60;
								secondFingerPressed = false;
								Reset();
							}
					}
					else if(newRadius - threePointRadius<-3*Layout.screenFontRatio)
					{
						// Shrinking beyond 3 units is the zoom-out mirror of the spread case
						// above.
						if(Tutorial.isTutorialScene)
						{
							if(Tutorial.ZoomOutOneDetailLevel())
							{
								cameraFOV = 60;
								secondFingerPressed = false;
								Reset();
							}
							else BlendingTextMessage.SetTextMessage(SystemTerm._no_higher_level);
						}
						else 
							if(!SceneManager.ZoomOutOneDetailLevel())
								BlendingTextMessage.SetTextMessage(SystemTerm._no_higher_level);
							else
							{
								cameraFOV = 60;
								secondFingerPressed = false;
								Reset();
							}
					}
				}
			} else {
				// Only one desktop mode applies per frame, and the wheel takes precedence. One
				// wheel unit moves the zoom target by 100 from the last zoom.
				if(scrollWheelDelta!=0) targetZoom = oldZoom + scrollWheelDelta*100;
				else if(zoomPressed) targetZoom = mousePosition.x;
				else if(dragPressed) drag = mousePosition;
				else if(tiltPressed) targetAngle = mousePosition.y * notMobileAngleChangeFactor;
				else position = mousePosition;
			}
		} else {
			//To make the camera settle down smoothly
			oldPositionDelta *= (1-smoothFactor*Time.deltaTime/Time.timeScale); oldDragDelta *= (1-smoothFactor*Time.deltaTime/Time.timeScale);
			// Once control is released, the last deltas decay as inertia, e.g. factor 6 at 60 fps
			// multiplies them by 0.9 each frame.
			oldScrollDelta   *= (1-scrollSmoothFactor*Time.deltaTime/Time.timeScale);
			// Any wheel input stops scroll inertia immediately.
			if(scrollWheelDelta!=0) oldScrollDelta *= 0;
			
			// Since delta = old - current, subtracting the decayed delta keeps the motion going in
			// the same direction.
			position -= new Vector3(oldPositionDelta.x, oldPositionDelta.y, 0);
			drag -= new Vector3(oldDragDelta.x, oldDragDelta.y, 0);
			scroll -= new Vector3(oldScrollDelta.x, oldScrollDelta.y, 0);
		}
		
		// While the left button is held, scroll follows the pointer directly and overrides the
		// inertia.
		if(mousePressed) scroll = new Vector3(-mousePosition.x, mousePosition.y, 0);
		
		// No smoothing is applied, so zoom and angle take their targets in full this frame.
		zoom = oldZoom + (targetZoom-oldZoom);
		angle = oldAngle + (targetAngle-oldAngle);
		
		//This is substracted to oldPosition(we want the camera to go to our oposite, so we want the Screen.Width/2, Height/2 point, but is easier to use a 0,0 centered system, thus our position, then we have to go from the middle to our point of view)
		positionDelta = oldPosition - position;
		// Deltas are scaled to an 854x480 reference on larger screens only, e.g. a width of 1708
		// halves the x delta.
		dragDelta = new Vector2( (oldDrag.x - drag.x) * Mathf.Min(1,854f/Screen.width), (oldDrag.y - drag.y) * Mathf.Min(1,480f/Screen.height) );
		// Positive when the fingers move closer or the mouse moves left.
		zoomDelta = oldZoom - zoom;
		tiltDelta = oldAngle - angle;
		
		//Control if the scroll is in the middle of a click, that means that it should not drag anything
		if(scrollingContentClickable)
		{
			// Once the pointer has moved past the distance, the gesture stays non-clickable until
			// the next Reset.
			if((origScroll-scroll).magnitude > scrollingContentClickableDistance) scrollingContentClickable = false;
		}
		
		// While the gesture still counts as a click, small jitter does not scroll content.
		scrollDelta = scrollingContentClickable? Vector3.zero : oldScroll - scroll;
		
		//This is the change done from last Update method and this one
		if(UserInteraction.cameraControl)
		{
			// The stored deltas feed next frame's inertia: position and drag in camera mode,
			// scroll otherwise.
			oldPositionDelta = positionDelta;
			oldDragDelta = dragDelta;
		} else
			oldScrollDelta = scrollDelta;
		
		//Update position
		this.oldPosition = this.position;
		// The old values must be updated after the deltas are computed, or every delta would come
		// out zero.
		this.oldDrag = drag;
		this.oldZoom = this.zoom;
		this.oldAngle = this.angle;
		this.oldScroll = this.scroll;
		
		//This code is used to zoom high detail through the GUI, it is not known why didn't i do in another classes
		CameraControl.instance.camera.fieldOfView = Mathf.Clamp(cameraFOV, 1, 120);
	}
}
