/*
 * Event payload that carries a full camera setup under the fixed SET_CAMERA_VALUES type. It holds
 * the camera type, the rotation, drag, tilt and zoom limits, the target center, rotation, drag and
 * zoom, and a lock flag and a limit flag per axis. Every numeric field starts at zero and every
 * flag at false, so a sender only sets what it needs.
 */
using UnityEngine;

public class CameraEvent : CoreEvent
{    
    public const string SET_CAMERA_VALUES = "setCameraValues";

    public CoreCameraType cameraType;

    public Vector2 rotationLimintMin = Vector2.zero;
    public Vector2 rotationLimintMax = Vector2.zero;

    public Vector2 dragLimitMin = Vector2.zero;
    public Vector2 dragLimitMax = Vector2.zero;

    public float tiltLimitMin = 0;
    public float tiltLimitMax = 0;

    public float zoomLimitMin = 0;
    public float zoomLimitMax = 0;

    public Vector3 center = Vector3.zero;
    public Vector3 rotation = Vector3.zero;
    public Vector2 drag = Vector2.zero;
    public float zoom = 0;

    public bool lockRotation = false;
    public bool lockDrag = false;
    public bool lockZoom = false;
    public bool limitRotation = false;
    public bool limitDrag = false;
    public bool limitZoom = false;
    public bool lockTilt = false;
    public bool limitTilt = false;

    /// <summary>
    /// The type is fixed here, so this event cannot be created under any other type string.
    /// </summary>
    public CameraEvent() : 
        base(SET_CAMERA_VALUES) {}    
}
