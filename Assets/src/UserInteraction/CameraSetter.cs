/*
 * Scene component whose inspector values configure the main camera in Awake. It copies camera
 * type, scales, center, start rotation, drag and zoom, limits, and the lock and limit flags onto
 * the CameraControl of Camera.main. That camera and component must exist when Awake runs. By
 * default the drag limits (x ±1, y ±0.5) and the zoom limits (9 to 20) are enabled, while the
 * rotation and tilt limits are off.
 */
using UnityEngine;

public class CameraSetter : MonoBehaviour
{

    public CoreCameraType cameraType;

    public Vector3 center = Vector3.zero;
    public Transform centerTransform;

    public Vector3 rotation = Vector3.zero;
    public float rotationScale = 0.25f;
    public float tiltLimitMin = 0;
    public float tiltLimitMax = 0;

    public Vector2 drag = Vector2.zero;
    public float dragScale = 0.002f;

    public float zoom = 10;
    public float zoomScale = 0.01f;
	
    public bool lockRotation = false;
    public bool lockDrag = false;
    public bool lockZoom = false;
	
    public Vector2 rotationLimintMin = Vector2.zero;
    public Vector2 rotationLimintMax = Vector2.zero;
    public bool limitRotation = false;
	
    public bool lockTilt = false;
    public bool limitTilt = false;
	
    [HideInInspector]
    [SerializeField]
    private bool foldOutLocks = false;
    [SerializeField]
    [HideInInspector]
    private bool foldOutLimits = false;
    [SerializeField]
    [HideInInspector]
    private bool foldOutRotationLimits = false;
    [HideInInspector]
    [SerializeField]
    private bool foldOutDragLimits = false;
    [HideInInspector]
    [SerializeField]
    private bool foldOutZoomLimits = false;
    [HideInInspector]
    [SerializeField]
    private bool foldOutTiltLimits = false;
    /// <summary>
    /// Default drag range and zoom range, applied only while their limit flags stay enabled.
    /// </summary>
    public Vector2 dragLimitMin = new Vector2(-1f, -0.5f);
    public Vector2 dragLimitMax = new Vector2(1f, 0.5f);
    public bool limitDrag = true;

    public float zoomLimitMin = 9f;
    public float zoomLimitMax = 20f;
    public bool limitZoom = true;

    public void Awake()
    {

		// Camera.main is the camera tagged MainCamera. Without it, or without a CameraControl on
		// it, the assignments below fail.
		CameraControl cameraControl = Camera.main.GetComponent<CameraControl>();

        cameraControl.cameraType = this.cameraType;

        cameraControl.rotationScale = this.rotationScale;
        cameraControl.zoomScale = this.zoomScale;
        cameraControl.dragScale = this.dragScale;
        cameraControl.center = this.center;
        cameraControl.centerTransform = this.centerTransform;
        // Rotation, drag and zoom are handed over as start values, not written into the current
        // ones.
        cameraControl.startRotation = this.rotation;
        cameraControl.startDrag = this.drag;
        cameraControl.startZoom = this.zoom;

        cameraControl.rotationLimintMin = this.rotationLimintMin;
        cameraControl.rotationLimintMax = this.rotationLimintMax;

        cameraControl.tiltLimitMin = this.tiltLimitMin;
        cameraControl.tiltLimitMax = this.tiltLimitMax;

        cameraControl.dragLimitMin = this.dragLimitMin;
        cameraControl.dragLimitMax = this.dragLimitMax;

        cameraControl.zoomLimitMin = this.zoomLimitMin;
        cameraControl.zoomLimitMax = this.zoomLimitMax;

        cameraControl.lockRotation = this.lockRotation;
        cameraControl.lockDrag = this.lockDrag;
        cameraControl.lockZoom = this.lockZoom;
        cameraControl.lockTilt = this.lockTilt;

        // Each limit flag is copied separately from its range, so a range set in the inspector
        // does nothing while its flag is off.
        cameraControl.limitRotation = this.limitRotation;
        cameraControl.limitDrag = this.limitDrag;
        cameraControl.limitZoom = this.limitZoom;
        cameraControl.limitTilt = this.limitTilt;
    }
}
