using UnityEngine;

/// <summary>
/// This class controls the manipulation of the camera. There are multiple ways of controlling the camera, but
/// this can be resume into absolute and differential control. In this class we perform inputs in differential
/// control.
/// </summary>
public class UserInteraction : EventDispatcher 
{
	/// <summary>
	/// This is a debug variable to decide wether cameraControl is enabled or not
	/// </summary>
	public static bool debugCameraControl;
	
	/// <summary>
	/// Indicates if we are in camera control mode
	/// </summary>
	public static bool cameraControl = false;
	
	/// <summary>
	/// Indicates if the camera control has been disabled
	/// </summary>
	private static bool cameraControlDisabled = false;
	
	/// <summary>
	/// Indicates if the privilages have been acquired by the player
	/// </summary>
	public static bool areTherePrivileges { get{ return InfoBox.highestUsedLayer>0; } }
	
	/// <summary>
	/// It states if the camera control has been disabled
	/// </summary>
	public static bool GetDisabledCameraControl() { return cameraControlDisabled; }
	/// <summary>
	/// Disables camera control
	/// </summary>
	public static void DisableCameraControl() { cameraControlDisabled = true; }
	/// <summary>
	/// Enable camera control
	/// </summary>
	public static void EnableCameraControl() { cameraControlDisabled = false; }
	
	/// <summary>
	/// Controls if the app is in showDebug mode when we are updating the cameraControl
	/// </summary>
	private bool showDebug = false;
	
	/// <summary>
	/// Stores the screen width in the last update
	/// </summary>
	private int oldScreenWidth = int.MaxValue;
	/// <summary>
	/// Stores the screen height in the last update
	/// </summary>
	private int oldScreenHeight = int.MaxValue;
	
	/// <summary>
	/// Clears both the active flag and the disabled flag, so control may be granted again.
	/// </summary>
	public static void Reset()
	{
		cameraControl = false;
		cameraControlDisabled = false;
	}
	
	public void Update ()
	{
		// The sizes start at int.MaxValue, so the first Update always runs the resize path. The
		// event carries the size just stored, which is the current resolution.
		if(Screen.width!=oldScreenWidth || Screen.height!=oldScreenHeight)
		{
			oldScreenWidth = Screen.width; oldScreenHeight = Screen.height;
			
			//Recalculate all the sizes that are dependant on the resolution
			Layout.UpdateSizes();
			//Update all the texts that are related to the resolution
			GUIObject.UpdateAllBounds();
			
			//Dispatch a screen change event
			ScreenEvent resolutionChange = new ScreenEvent(ScreenEvent.RESOLUTION_CHANGE, oldScreenWidth, oldScreenHeight);
			EventDispatcher.DispatchEvent(resolutionChange);
		}
		
		// Camera control is decided only on the frame a left or middle button goes down or the
		// wheel moves. After that it holds until everything is released.
		if(Input.GetMouseButtonDown(0) || Input.GetAxis("Mouse ScrollWheel") != 0 || Input.GetMouseButtonDown(2))
		{
			if(debugCameraControl) showDebug = true;
			
			//Control camera is none of the signal of the mouse is over a guiobject and it has no privileges
			if(!cameraControlDisabled && !areTherePrivileges)
			{
				// An active advanced combination takes the camera even over GUI objects.
				if(!GUIObject.IsMouseOverGUIObject() || UserInputInfo.advancedControlActive)
				{
					cameraControl = true;
				} else {
					cameraControl = false;
				}
			}
			else
			{
				cameraControl = false;
			}
		}
		else if(!Input.GetMouseButton(0) && !Input.GetMouseButton(2) && Input.GetAxis("Mouse ScrollWheel") == 0)
		{
			cameraControl = false; showDebug = false;
		}
		
		// Runs last so the tutorial's override wins.
		if(Tutorial.isTutorialScene) Tutorial.instance.CameraControlOverride();
	}
	
	public void OnGUI ()
	{
		// A lower depth draws on top of other GUI.
		GUI.depth = -10000;
		//It is painted at the end of everything, depending on the Layer of GUIObject this bounds will be seen
		if(showDebug) GUIObject.DrawBounds();
	}
}
