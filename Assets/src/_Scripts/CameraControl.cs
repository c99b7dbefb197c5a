/*
 * Drives one scene camera in a mode chosen by cameraType: orbiting a center with clamped or free
 * rotation, or flying freely with keys, mouse or touch. Each LateUpdate first eases center, zoom
 * and drag toward an optional centerTransform. It then places the helper hierarchy at the center
 * and hands off to OrbitMovement or FreeMovement. Orbit modes work through hidden helper
 * GameObjects built once by CreateDummies; CalculateCameraRotation re-parents them to compose the
 * rotation and copies the camera dummy's pose onto this transform. The static instance set in
 * Awake backs the static blend helpers, and the camera's settings can be read or applied as a
 * CameraEvent.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class CameraData
{
	public CoreCameraType cameraType;
	public Vector2 rotationLimintMin;
	public Vector2 rotationLimintMax;
	public Vector2 dragLimitMin;
	public Vector2 dragLimitMax;
	public float tiltLimitMin;
	public float tiltLimitMax;
	public float zoomLimitMin;
	public float zoomLimitMax;
	public Vector3 center;
	public Vector3 rotation;
	public Vector2 drag;
	public float zoom;
	public bool lockRotation;
	public bool lockDrag;
	public bool lockZoom;
	public bool limitRotation;
	public bool limitDrag;
	public bool limitZoom;
	public bool lockTilt;
	public bool limitTilt;
	
}

public class CameraControl : EventDispatcher 
{
	/// <summary>
	/// Assigned in Awake; the static blend helpers dereference it, so they can be used only after
	/// some CameraControl has awakened.
	/// </summary>
	public static CameraControl instance;
	/// <summary>
	/// When false, LateUpdate returns immediately and all camera movement and pointer drawing
	/// updates stop; Start sets it back to true.
	/// </summary>
	public static bool isActive = true;
	
	public CoreCameraType cameraType;
	public Transform centerTransform;
	private Transform oldCenterTransform;
	public float startTilt;
	public bool lockRotation;
	public bool lockDrag;
	public bool lockZoom;
	public bool lockTilt;
	public bool limitRotation;
	public bool limitTilt;
	/// <summary>
	/// True while a transition to a new centerTransform is running, that is, while the progress
	/// that LateUpdate advances is still below 1.
	/// </summary>
	public bool centerTransformSwitching{get{return !(centerTransformSwitchPercent == 1);}}
	public float rotationScale = 0.25f;
	public float zoomScale = 0.01f;
	public float dragScale = 0.002f;
	private GameObject blend;
	
	[SerializeField] [HideInInspector] bool foldOutLocks;

	[HideInInspector] [SerializeField]  bool foldOutLimits;
	[HideInInspector] [SerializeField]  bool foldOutRotationLimits;
	[HideInInspector] [SerializeField]  bool foldOutDragLimits;
	[SerializeField] [HideInInspector] bool foldOutZoomLimits;
	[HideInInspector] [SerializeField]  bool foldOutTiltLimits;

	
	public Vector3 center = Vector3.zero;
	public Vector3 startRotation = Vector2.zero;
	
	private Vector3 _rotation;
	public Vector3 rotation 
	{
		get{return _rotation;}
		set
		{
			// The limited orbit mode uses the minus-180 wrap; these are the angles OrbitMovement
			// clamps against rotationLimintMin/Max. Free orbit also writes the angles to the
			// source dummy, and free flight writes them to the camera itself. In limited mode only
			// the field changes, and CalculateCameraRotation applies it later.
			_rotation =  (cameraType == CoreCameraType.AROUND_CENTER_LIMITED)?GeometrySupplier.EulerModMinus180(value):GeometrySupplier.EulerMod360(value);
			switch(cameraType)
			{
			case CoreCameraType.AROUND_CENTER_FREE:
				CreateDummies();
				sourceDummyTransform.eulerAngles = _rotation;
				break;
			case CoreCameraType.NO_CENTER_FREE:
				transform.eulerAngles = _rotation;
				break;
			}
		}
	}
	
	public Vector2 drag;
	public Vector2 startDrag = Vector2.zero;
	
	public float zoom;
	public float startZoom = 10;
	
	public Vector2 rotationLimintMin = Vector2.zero;
	public Vector2 rotationLimintMax = Vector2.zero;
	public Vector2 dragLimitMin = new Vector2(-1f,-0.5f);
	public Vector2 dragLimitMax = new Vector2(1f,0.5f);
	public float tiltLimitMin = -10;
	public float tiltLimitMax = 10;
	public float zoomLimitMin = 9;
	public float zoomLimitMax = 20;
	
	public bool limitDrag = true;
	public bool limitZoom = true;
	
	public Vector3 actualRotation = Vector3.zero;
	
	/// <summary>
	/// Input delta of the current frame times rotationScale; limited mode subtracts it from
	/// rotation, while free orbit applies it as an incremental turn in CalculateCameraRotation.
	/// </summary>
	private Vector3 rotationSpeed = Vector2.zero;
	
	private Texture2D pointerTex;
	private Rect pointerRect = new Rect(0,0,0,0);
	private float actualPointerFadeTime;
	private float pointerFadeDuration = 0.5f;
	private float resetRotationDuration = 0.6f;
	
	private Vector3 origCamPosition;
	private Vector3 origCamRotation;
	
	private GameObject dummies;
	private Transform dummiesTransform;
	private GameObject sourceDummy;
	private Transform sourceDummyTransform;
	private GameObject cameraDummy;
	private Transform cameraDummyTransform;
	private GameObject horizontalRotationDummy;
	private Transform horizontalRotationDummyTransform;
	private GameObject verticalRotationDummy;
	private Transform verticalRotationDummyTransform;

	private bool dummiesCreated;

	private bool resetRotation;
	private float resetRotationActualTime;
	private Vector3 oldRotation = Vector3.zero;
	
	private Vector3 freeVelocity = Vector2.zero;
	private float freeVelocityAccelerationSpeed = 0.5f;
	private float freeVelocityMaxSpeed = 10;
	private float freeVelocityMaxTiltSpeed = 20;
	private float freeVelocityLookScale = 2;
	
	private bool freeMovementDragPossible;
	private Vector3 freeMovementDragStart;
	
	/// <summary>
	/// Positions in the touch list, recomputed every frame in FreeMovement; -1 means no matching
	/// touch is present.
	/// </summary>
	private int moveTouchIndex = -1;
	private int viewTouchIndex = -1;
	
	/// <summary>
	/// Finger ids that persist across frames, so a finger that began on the left (move) or right
	/// (look) half of the screen keeps its role until it lifts.
	/// </summary>
	private int moveTouchFingerIndex = -1;
	private int viewTouchFingerIndex = -1;
	
	
	private Vector2 moveTouchStart = Vector2.zero;
	private Vector2 viewTouchStart = Vector2.zero;
	private Vector3 camRotStart = Vector3.zero;
	private Vector2 eulerDelta = Vector2.zero;
	
	private float freeMovingHardness = 15;
	private float freeMovingScale = 0.1f;
	
	private Vector3 centerTransformSwitchStartPosition;
	/// <summary>
	/// Progress from 0 to 1 of the easing toward a new centerTransform; 1 means no transition is
	/// running. It advances by unscaled seconds, so a switch takes one second.
	/// </summary>
	private float centerTransformSwitchPercent = 1;
	
	
	private Vector2 dragStartPosition;
	private Vector3 rotationStartPosition;
	private float zoomStartPosition;
	private float zoomEndPosition;
	
	private float endMinZoom;
	private float endMaxZoom;
	
	
	public static void SetBlend(Color color)
	{
		// The color's alpha doubles as the blend percent.
		instance.SetBlend(color, color.a);
	}
	
	public static void SetWhiteBlend(float percent)
	{
		instance.SetBlend(Color.white, percent);
	}
	
	public static void SetBlackBlend(float percent)
	{
		instance.SetBlend(Color.black, percent);
	}
	
	/// <summary>
	/// A percent of zero or less destroys the overlay. Otherwise the blend prefab is created once
	/// as a child just beyond the near clip plane, so it covers the view, and is tinted with alpha
	/// percent * 0.5 (percent 1 gives 0.5). The maximum render queue makes it draw after other
	/// geometry.
	/// </summary>
	public void SetBlend(Color color, float percent)
	{
		if(percent <= 0)
		{
			if(blend != null) Destroy(blend);
			return;
		}
		
		if(blend == null)
		{
			blend = Instantiate(ResourceSupplier.LoadGameObject("core/global/coreCameraBlend")) as GameObject;
			blend.transform.parent = transform;
			blend.transform.localEulerAngles = Vector3.zero;
			blend.transform.localPosition = new Vector3(0, 0, camera.nearClipPlane + 0.01f);
		}
		
		blend.renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, percent * 0.5f));
		blend.renderer.material.renderQueue = int.MaxValue;
	}
	
	/// <summary>
	/// Snapshot of mode, limits, locks and current values; SetActualValuesByEvent applies the same
	/// set back.
	/// </summary>
	public CameraEvent GetActualValuesAsEvent()
	{
		CameraEvent coreEvent = new CameraEvent();
		coreEvent.center = center;
		coreEvent.rotation = rotation;
		coreEvent.drag = drag;
		coreEvent.zoom = zoom;
		
		coreEvent.cameraType = cameraType;
		coreEvent.rotationLimintMin = rotationLimintMin;
		coreEvent.rotationLimintMax = rotationLimintMax;
		coreEvent.dragLimitMin = dragLimitMin;
		coreEvent.dragLimitMax = dragLimitMax;
		coreEvent.zoomLimitMin = zoomLimitMin;
		coreEvent.zoomLimitMax = zoomLimitMax;
		coreEvent.tiltLimitMin = tiltLimitMin;
		coreEvent.tiltLimitMax = tiltLimitMax;
		
		coreEvent.lockRotation = lockRotation;
		coreEvent.lockDrag = lockDrag;
		coreEvent.lockZoom = lockZoom;
		coreEvent.lockTilt = lockTilt;
		coreEvent.limitRotation = limitRotation;
		coreEvent.limitDrag = limitDrag;
		coreEvent.limitZoom = limitZoom;
		coreEvent.limitTilt = limitTilt;
		
		return coreEvent;
	}
	
	public void SetActualValuesByEvent(CoreEvent coreEvent)
	{
		Debug.Log("SetEvent");
		CameraEvent cameraEvent = coreEvent as CameraEvent;
		// cameraType is assigned before rotation, so the rotation setter wraps and applies the
		// incoming angles according to the new mode.
		cameraType = cameraEvent.cameraType;
			
		rotationLimintMin = cameraEvent.rotationLimintMin;
		rotationLimintMax = cameraEvent.rotationLimintMax;
		dragLimitMin = cameraEvent.dragLimitMin;
		dragLimitMax = cameraEvent.dragLimitMax;
		tiltLimitMin = cameraEvent.tiltLimitMin;
		tiltLimitMax = cameraEvent.tiltLimitMax;
		zoomLimitMin = cameraEvent.zoomLimitMin;
		zoomLimitMax = cameraEvent.zoomLimitMax;
		
		center = cameraEvent.center;
		rotation = cameraEvent.rotation;
		drag = cameraEvent.drag;
		zoom = cameraEvent.zoom;
		
		lockRotation = cameraEvent.lockRotation;
		lockDrag = cameraEvent.lockDrag;
		lockZoom = cameraEvent.lockZoom;
		lockTilt = cameraEvent.lockTilt;
		limitRotation = cameraEvent.limitRotation;
		limitDrag = cameraEvent.limitDrag;
		limitZoom = cameraEvent.limitZoom;
		limitTilt = cameraEvent.limitTilt;
	}
	

	public void Awake()
	{
		instance = this;
		// Lets SET_CAMERA_VALUES events dispatched on this object overwrite the camera's settings.
		AddEventListener(CameraEvent.SET_CAMERA_VALUES, SetActualValuesByEvent);
	}
	
	public void Start()
	{
		// The dummies must exist before rotation is set, because in AROUND_CENTER_FREE the setter
		// writes to the source dummy.
		CreateDummies();

		rotation = startRotation;
		zoom = startZoom;
		drag = startDrag;

		
		switch(cameraType)
		{
		case CoreCameraType.AROUND_CENTER_LIMITED:
		case CoreCameraType.AROUND_CENTER_FREE:
			CalculateCameraRotation();
			break;
		}
		
		isActive = true;
		
		// Captured after the initial orbit pose is computed, so Reset returns the camera to this
		// post-start pose.
		origCamPosition = transform.position;
		origCamRotation = transform.eulerAngles;
		
		// Start options override the mode and values once and are then cleared; the next
		// LateUpdate turns them into a camera pose.
		if(StartOptions.currentOptions != null)
		{
			cameraType = StartOptions.currentOptions.cameraType;
			rotation = StartOptions.currentOptions.cameraRotation;
			drag = StartOptions.currentOptions.cameraDrag;
			zoom = StartOptions.currentOptions.cameraZoom;
			
			
			StartOptions.currentOptions = null;
		}
		

	}
	
	/// <summary>
	/// Clearing dummiesCreated makes CreateDummies build a new helper set in place of the destroyed
	/// one. The start values are then reapplied and the orbit pose recomputed.
	/// </summary>
	public void Reset()
	{
		Destroy(dummies);
		dummiesCreated = false;
		transform.position = origCamPosition;
		transform.eulerAngles = origCamRotation;
		rotation = startRotation;
		zoom = startZoom;
		drag = startDrag;
		CreateDummies();
		CalculateCameraRotation();
	}
	
	/// <summary>
	/// Runs its body once, guarded by dummiesCreated. The root shares the camera's parent, so the
	/// helpers live in the same space as the camera. The source dummy starts at (0,
	/// startRotation.y, -startRotation.x), and the camera dummy's world position is set from
	/// startDrag before it is parented.
	/// </summary>
	private void CreateDummies()
	{
		if(dummiesCreated) return;
		dummies = new GameObject();
		dummiesTransform = dummies.transform;
		dummiesTransform.parent = transform.parent;
		
		sourceDummy = new GameObject();
		sourceDummyTransform = sourceDummy.transform;
		sourceDummyTransform.parent = dummiesTransform;
		sourceDummyTransform.eulerAngles = new Vector3(0, startRotation.y, -startRotation.x);
		
		cameraDummy = new GameObject();
		cameraDummyTransform = cameraDummy.transform;
		cameraDummyTransform.position = startDrag;
		cameraDummyTransform.parent = dummiesTransform;
		
		horizontalRotationDummy = new GameObject();
		horizontalRotationDummyTransform = horizontalRotationDummy.transform;
		horizontalRotationDummyTransform.parent = dummiesTransform;
		
		verticalRotationDummy = new GameObject();
		verticalRotationDummyTransform = verticalRotationDummy.transform;
		verticalRotationDummyTransform.parent = dummiesTransform;
		
		dummies.name = "OrbitDummies";
		sourceDummy.name = "sourceDummy";
		cameraDummy.name = "cameraDummy";
		horizontalRotationDummy.name = "horizontalRotationDummy";
		verticalRotationDummy.name = "verticalRotationDummy";
		
		dummiesCreated = true;
	}
	
	/// <summary>
	/// Free flight. Mouse-look starts only after the left button is held and moved more than 4
	/// pixels, and the cursor stays locked while that drag lasts. With a centerTransform, the
	/// camera still moves but always looks at the target.
	/// </summary>
	private void FreeMovement()
	{
		if(!lockRotation && centerTransform == null)
		{
			if(Input.GetMouseButtonUp(0)) freeMovementDragPossible = false;
			if(Input.GetMouseButtonDown(0)) freeMovementDragStart = Input.mousePosition;
			if(Input.GetMouseButton(0) && Vector3.Distance(freeMovementDragStart, Input.mousePosition) > 4)
			{
				freeMovementDragPossible = true;
				actualPointerFadeTime = 0;
			}
		}
	
		// Unscaled frame time, so movement speed does not follow Time.timeScale.
		float timeDelta = (Time.deltaTime / Time.timeScale);
	
		Screen.lockCursor = freeMovementDragPossible;
		
		if(GlobalControl.isMobile)
		{
			// Touch positions in the list can change between frames, so they are found again each
			// frame by finger id.
			moveTouchIndex = viewTouchIndex = -1;
			for(int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if(touch.phase == TouchPhase.Began)
				{
					// A touch beginning on the left half of the screen steers movement; one on the
					// right half steers the view.
					if(touch.position.x <= Screen.width * 0.5f)
					{
						moveTouchFingerIndex = touch.fingerId;
						moveTouchStart = touch.position;
						freeVelocity = Vector2.zero;
					}
					else
					{
						viewTouchFingerIndex = touch.fingerId;
						viewTouchStart = touch.position;
						camRotStart = transform.eulerAngles;
						eulerDelta = Vector2.zero;
					}
				}
				// This check runs after the Began branch, so a finger that lands this frame is
				// picked up in the same pass.
				if(touch.fingerId == moveTouchFingerIndex) moveTouchIndex = i;
				if(touch.fingerId == viewTouchFingerIndex) viewTouchIndex = i;
			}
			
			//Moving
			if(moveTouchIndex == -1)
			{
				moveTouchFingerIndex = -1;
				// With no moving finger, velocity eases toward zero by a factor of deltaTime * 15
				// per frame, about a quarter of the remaining speed at 60 fps.
				freeVelocity = Vector3.Lerp(freeVelocity, Vector2.zero, Time.deltaTime * freeMovingHardness);
			}
			else if(!lockDrag)
			{
				freeVelocity = Vector3.Lerp(freeVelocity, Input.GetTouch(moveTouchIndex).position - moveTouchStart, Time.deltaTime * freeMovingHardness);
				
				moveTouchStart = Input.GetTouch(moveTouchIndex).position;
			}
			
			//Looking
			if(viewTouchIndex == -1)
			{
				viewTouchFingerIndex = -1;
				eulerDelta = Vector2.Lerp(eulerDelta, Vector2.zero, Time.deltaTime * freeMovingHardness);
			}
			else
			{
				if(!lockRotation && centerTransform == null)
				{
					eulerDelta = Vector2.Lerp(eulerDelta, Input.GetTouch(viewTouchIndex).position - viewTouchStart, Time.deltaTime * freeMovingHardness);
					viewTouchStart = Input.GetTouch(viewTouchIndex).position;
				}
			}
			transform.Rotate(Vector3.left, eulerDelta.y * freeMovingScale * 2);
			transform.Rotate(Vector3.up, eulerDelta.x * freeMovingScale * 2);
			
			// On touch, vertical swipe distance drives forward motion and horizontal swipe
			// distance drives strafing, both scaled by 0.05.
			transform.position += transform.forward * freeVelocity.y * freeMovingScale * 0.5f + transform.right * freeVelocity.x * freeMovingScale * 0.5f;
		}
		else
		{
			// On desktop, freeVelocity.x is forward speed and .y is strafe, the reverse of the
			// touch layout. At 60 fps a held key adds 0.5/60 per frame up to a cap of 10/60 units
			// per frame; when released, speed shrinks by the factor 1 - 4/60 each frame.
			if(!lockDrag && Input.GetKey(KeyCode.W)) freeVelocity.x = Mathf.Min(freeVelocityMaxSpeed * timeDelta,freeVelocity.x + freeVelocityAccelerationSpeed * timeDelta);
			else if(!lockDrag && Input.GetKey(KeyCode.S)) freeVelocity.x = Mathf.Max(-freeVelocityMaxSpeed * timeDelta,freeVelocity.x - freeVelocityAccelerationSpeed * timeDelta);
			else freeVelocity.x *= 1 - 4 * timeDelta;
			
			if(!lockDrag && Input.GetKey(KeyCode.D)) freeVelocity.y = Mathf.Min(freeVelocityMaxSpeed * timeDelta,freeVelocity.y + freeVelocityAccelerationSpeed * timeDelta);
			else if(!lockDrag && Input.GetKey(KeyCode.A)) freeVelocity.y = Mathf.Max(-freeVelocityMaxSpeed * timeDelta,freeVelocity.y - freeVelocityAccelerationSpeed * timeDelta);
			else freeVelocity.y *= 1 - 4 * timeDelta;
			
			if(!lockTilt && Input.GetKey(KeyCode.Q)) freeVelocity.z = Mathf.Min(freeVelocityMaxSpeed * 2 * timeDelta,freeVelocity.z + freeVelocityAccelerationSpeed * 2 * timeDelta);
			else if(!lockTilt && Input.GetKey(KeyCode.E)) freeVelocity.z = Mathf.Max(-freeVelocityMaxSpeed * 2 * timeDelta,freeVelocity.z - freeVelocityAccelerationSpeed * 2 *timeDelta);
			else freeVelocity.z *= 1 - 4 * timeDelta;
			
			
			transform.position += transform.forward * freeVelocity.x + transform.right * freeVelocity.y;
			Vector3 movementVelocity = Vector3.zero;
			if(freeMovementDragPossible && !lockRotation && centerTransform == null)
			{
				movementVelocity.x = -Input.GetAxis("Mouse Y") * freeVelocityLookScale;
				movementVelocity.y = Input.GetAxis("Mouse X") * freeVelocityLookScale;
			}
			// Roll speed from Q/E, whose limits are double the move limits, is turned four times
			// faster again.
			movementVelocity.z = freeVelocity.z * 4;
			
			
			
			transform.Rotate(movementVelocity);
		}
		
		// With a target, LookAt overrides any look input. During a center switch, the result is
		// eased from the rotation recorded when the switch began.
		if(centerTransform != null)
		{
			transform.LookAt(centerTransform);
			
			
			if(centerTransformSwitchPercent < 1)
			{
				transform.eulerAngles = Vector3.Lerp(rotationStartPosition, transform.eulerAngles, TransitionCS.SimpleEaseInOutQuad(centerTransformSwitchPercent));
			}
		}
		// Written to the backing field rather than through the setter, so rotation follows the
		// camera without the setter writing back to the transform.
		_rotation = transform.eulerAngles;
	}
	
	/// <summary>
	/// Records zoom, drag, rotation and dummy position as start values for the easing in
	/// LateUpdate. Progress is reset to 0 only when switching from one center to another; a first
	/// center from none snaps at once, and a null center leaves progress unchanged. Target zoom is
	/// the midpoint between half and double the bounds diagonal, so a diagonal of 4 gives 2..8 and
	/// a target of 5.
	/// </summary>
	public void SetCenterTransform(Transform centerTransform)
	{
		this.centerTransform = centerTransform;
		if(centerTransform != null)
		{
			
			centerTransformSwitchStartPosition = dummiesTransform.position;
			centerTransformSwitchPercent = centerTransform != null && oldCenterTransform != null?0:1;
			
			zoomStartPosition = zoom;
			dragStartPosition = drag;
			rotationStartPosition = rotation;
			if(centerTransform.collider != null)
			{
				// The object's rotation is zeroed while measuring, so the world bounds fit its
				// unrotated shape; it is restored right after.
				Vector3 oldRotation = centerTransform.eulerAngles;
				centerTransform.eulerAngles = Vector3.zero;
				float magnitude = centerTransform.collider.bounds.size.magnitude;
				centerTransform.eulerAngles = oldRotation;
				
				endMinZoom = magnitude / 2;
				endMaxZoom = magnitude * 2;
				
				zoomEndPosition = Mathf.Lerp(endMinZoom, endMaxZoom, 0.5f);
			}
			else
			{
				endMinZoom = zoomLimitMin;
				endMaxZoom = zoomLimitMax;
				
				zoomEndPosition = zoom;
			}	
		}
		oldCenterTransform = centerTransform;
	}
	
	public void LateUpdate()
	{
		if(!isActive) return;
		
		// Catches a centerTransform assigned directly to the public field instead of through
		// SetCenterTransform.
		if(oldCenterTransform != centerTransform)
		{
			SetCenterTransform(centerTransform);
		}
		
		if(centerTransform != null)
		{
			Vector3 centerPosition = centerTransform.position;
			if(centerTransform.collider != null)
			{
				centerPosition = centerTransform.collider.bounds.center;
			}
			if(centerTransformSwitchPercent < 1)
			{				
				centerTransformSwitchPercent = Mathf.Min(centerTransformSwitchPercent + Time.deltaTime / Time.timeScale, 1);
				
				float quadPercent = TransitionCS.SimpleEaseInOutQuad(centerTransformSwitchPercent);
				center = Vector3.Lerp(centerTransformSwitchStartPosition, centerPosition, quadPercent);
				zoom = Mathf.Lerp(zoomStartPosition, zoomEndPosition, quadPercent);
				// centerPosition converts to a Vector2 here, so drag eases toward the target's x
				// and y.
				drag = Vector2.Lerp(dragStartPosition, centerPosition, quadPercent);
			}
			else
			{
				center = centerPosition;
			}
			
		}
		
		oldCenterTransform = centerTransform;
		
		// Moves the whole helper hierarchy to the center every frame; orbit offsets are built
		// relative to it.
		dummiesTransform.position = center;
		
		
		// The pointer stays visible while the left button is held and camera control is allowed,
		// then fades over 0.5 unscaled seconds. The rect centers the texture on the cursor, with y
		// flipped from bottom-left mouse coordinates to top-left GUI coordinates.
		if(Input.GetMouseButton(0) && UserInteraction.cameraControl)
		{
			actualPointerFadeTime = pointerFadeDuration;
			pointerTex = Layout.GetPointer();
			pointerRect = new Rect(Input.mousePosition.x - pointerTex.width * 0.5f, Screen.height - Input.mousePosition.y - pointerTex.height * 0.5f, pointerTex.width, pointerTex.height);
		}
		else if(actualPointerFadeTime > 0) actualPointerFadeTime = Mathf.Max(actualPointerFadeTime - Time.deltaTime / Time.timeScale, 0);
		
		switch(cameraType)
		{
		case CoreCameraType.AROUND_CENTER_LIMITED:
		case CoreCameraType.AROUND_CENTER_FREE:
			OrbitMovement();
			break;
		case CoreCameraType.NO_CENTER_FREE:
			FreeMovement();
			break;
		}
		
		actualRotation = rotation;
	}
	
	/// <summary>
	/// Applies UserInputInfo deltas. Zoom and drag input are ignored while a center switch is
	/// running, so they don't fight the easing. Zoom speed scales with the width of the limit
	/// range; the defaults 9..20 give a factor of 11.
	/// </summary>
	private void OrbitMovement()
	{

		if(!lockRotation)
		{
			rotationSpeed = UserInputInfo.positionDelta * rotationScale;
			
			if(cameraType == CoreCameraType.AROUND_CENTER_LIMITED) rotation -= rotationSpeed;
		}

		if(centerTransformSwitchPercent == 1)
		{
			if(!lockZoom)
			{
				zoom += UserInputInfo.zoomDelta * zoomScale / Layout.screenFontRatio * 4 * (zoomLimitMax - zoomLimitMin);
			}
			if(!lockDrag)
			{
				drag += UserInputInfo.dragDelta * dragScale * zoom;
			}
		}
		
		if(limitRotation && cameraType == CoreCameraType.AROUND_CENTER_LIMITED)
		{
			
			
			// When both limits of an axis are zero, that axis is left unclamped.
			if(rotationLimintMin.x != 0 || rotationLimintMax.x != 0)
				_rotation.x = Mathf.Clamp(_rotation.x, rotationLimintMin.x, rotationLimintMax.x);
			if(rotationLimintMin.y != 0 || rotationLimintMax.y != 0)
				_rotation.y = Mathf.Clamp(_rotation.y, rotationLimintMin.y, rotationLimintMax.y);
			
		}
		
		if(limitDrag)
		{
			// Bounds grow with zoom, are offset by center, and mirror the limits, with the max
			// giving the lower bound. With zoom 10, center at the origin and the defaults, drag.x
			// stays in -10..10 and drag.y in -5..5.
			drag = new Vector2(Mathf.Clamp(drag.x, -dragLimitMax.x * zoom + center.x, -dragLimitMin.x * zoom + center.x), Mathf.Clamp(drag.y, -dragLimitMax.y  * zoom + center.y, -dragLimitMin.y  * zoom + center.y));
		}
			
		if(limitZoom)
		{
			zoom = Mathf.Clamp(zoom, zoomLimitMin, zoomLimitMax);
		}
			
			
			
		CalculateCameraRotation();

		
	}
	
	public void OnGUI()
	{
		if(actualPointerFadeTime > 0)
		{
			
			// Alpha is the remaining fade over its duration; 0.25 s left gives 0.5.
			GUI.color = new Color(1,1,1,actualPointerFadeTime / pointerFadeDuration);
			
			GUI.Label(pointerRect, pointerTex);
		}
	}
	
	/// <summary>
	/// Nests the source dummy under the vertical dummy, which sits under the horizontal one, so
	/// local turns set on those parents rotate the source incrementally by yaw and roll, then
	/// pitch; afterwards both are re-parented to the root. Limited mode instead rebuilds the
	/// rotation from scratch out of rotation.x (yaw) and rotation.y (pitch).
	/// </summary>
	public void CalculateCameraRotation()
	{
		CreateDummies();
		
		horizontalRotationDummyTransform.eulerAngles = Vector3.zero;
		verticalRotationDummyTransform.eulerAngles = Vector3.zero;

		verticalRotationDummyTransform.parent = horizontalRotationDummyTransform;
		sourceDummyTransform.parent = verticalRotationDummyTransform;
		
		// Double-click in free orbit starts a 0.6 s eased return to level that keeps the yaw. The
		// angles are first mapped to the signed range (270 becomes -90) so the lerp takes the
		// short way.
		if(UserInputInfo.doubleClick && UserInteraction.cameraControl && !resetRotation && cameraType == CoreCameraType.AROUND_CENTER_FREE && !lockTilt)
		{
			resetRotation = true;
			resetRotationActualTime = 0;
			oldRotation = sourceDummyTransform.eulerAngles;
			oldRotation = new Vector3(oldRotation.x > 180 ? -(360 - oldRotation.x) : oldRotation.x, oldRotation.y > 180 ? -(360 - oldRotation.y) : oldRotation.y, oldRotation.z > 180 ? -(360 - oldRotation.z) : oldRotation.z);
			
		}
		
		if(resetRotation)
		{
			resetRotationActualTime = Mathf.Min(resetRotationActualTime + Time.deltaTime / Time.timeScale, resetRotationDuration);
			if(resetRotationActualTime == resetRotationDuration) resetRotation = false;
			
			sourceDummyTransform.eulerAngles = Vector3.Lerp(oldRotation, new Vector3(0,oldRotation.y,0), TransitionCS.Calc(TransitionCS.TYPES.cubic,0,resetRotationActualTime / resetRotationDuration));
		}
		else if(cameraType == CoreCameraType.AROUND_CENTER_FREE)
		{
			// Rotation is read back from the source dummy after this turn, so rotation tracks the
			// accumulated free-orbit orientation.
			horizontalRotationDummyTransform.localEulerAngles = new Vector3(0, rotationSpeed.x, lockTilt ? 0 : UserInputInfo.tiltDelta);
			verticalRotationDummyTransform.localEulerAngles = new Vector3(-rotationSpeed.y, 0, 0);
			_rotation = sourceDummyTransform.transform.eulerAngles;
		}
		else
		{
			sourceDummyTransform.eulerAngles = Vector3.zero;
			sourceDummyTransform.RotateAround(Vector3.up, -rotation.x * Mathf.Deg2Rad);
			sourceDummyTransform.RotateAround(Vector3.right, rotation.y * Mathf.Deg2Rad);
		}
		
		verticalRotationDummyTransform.parent = dummiesTransform;
		sourceDummyTransform.parent = dummiesTransform;
		
		cameraDummyTransform.position = new Vector3(drag.x, drag.y, -zoom);
		cameraDummyTransform.eulerAngles = Vector3.zero;
		
		// The camera dummy is attached to the source dummy while the source swings to identity,
		// then detached and the source rotation restored. The drag/zoom offset thus turns with the
		// source's inverse rotation about its pivot before the camera copies the resulting pose.
		cameraDummyTransform.transform.parent = sourceDummyTransform;
		
		Quaternion sourceDummyRotation = sourceDummyTransform.rotation;
		sourceDummyTransform.rotation = Quaternion.identity;
		
		cameraDummyTransform.transform.parent = dummiesTransform;
		sourceDummyTransform.rotation = sourceDummyRotation;
		
		
		transform.position = cameraDummyTransform.position;
		transform.rotation = cameraDummyTransform.rotation;
	}
	
}
