/*
 * Time-based camera animation that drives the shared CameraControl.instance from start values to
 * goal values for center, rotation, drag and zoom. It can optionally approach and follow a spline
 * and fade a colour blend. Callers set goals and options, then call Play. Init snapshots the
 * camera's values and its lock and limit flags, then locks all control. Play also creates a
 * CameraMovementUpdater holding this movement. Each Update advances the time and runs Calculate.
 * Only one movement holds the static instance at a time. Stop restores the saved flags and camera
 * type, removes the updater and fires callBackAction.
 */
using UnityEngine;
using System;

public class CameraMovement
{

    public static CameraMovement instance;
    /// <summary>
    /// Length in seconds of the main movement. position runs from 0 to this value.
    /// </summary>
    public float duration = 1f;
    public bool loop = false;
    public int transitionType = 1;
    public int transitionEase;
    public int transitionMulti;

    /// <summary>
    /// Each animate flag is set only by its SetGoal method, so properties without a goal are left
    /// untouched by Calculate.
    /// </summary>
    private bool animateCenter = false;
    private Vector3 goalCenter;

    private bool animateRotation = false;
    private Vector3 goalRotation;

    private bool animateDrag = false;
    private Vector2 goalDrag;

    private bool animateZoom = false;
    private float goalZoom;

    private Spline spline;
    /// <summary>
    /// Seconds spent approaching the spline before position starts advancing. Zero, the default,
    /// skips the approach.
    /// </summary>
    private float moveToSplineDuration = 0f;
    private float currentMoveToSplineTime = 0f;

    private Vector3 startRotation;
    private Vector2 startDrag;
    private float startZoom;
    private Vector3 startPosition;
    private Vector3 startCenter;

    private CameraMovementUpdater updater;

    /// <summary>
    /// position is elapsed seconds, clamped to duration in Update. percent is the eased progress
    /// returned by TransitionCS.Calc.
    /// </summary>
    private float position;
    public float percent;

    public Action callBackAction;


    private bool animateBlend = false;
    private float blendDuration;
    private Color blendColor;
    private bool blendAtStart;

    public CameraMovement(float duration)
    {
        this.duration = duration;
    }

    private bool startLockRotation;
    private bool startLockDrag;
    private bool startLockZoom;
    private bool startLockTilt;
    private bool startLimitRotation;
    private bool startLimitDrag;
    private bool startLimitZoom;
    private bool startLimitTilt;
    private CoreCameraType startCameraType;


    /// <summary>
    /// With atStart the blend strength falls from 1 over blendDuration seconds. Otherwise it rises
    /// to 1 over the last blendDuration seconds of the movement.
    /// </summary>
    public void SetBlendingOptions(bool atStart, Color color, float duration)
    {
        animateBlend = true;
        blendDuration = duration;
        blendColor = color;
        blendAtStart = atStart;
    }


    public void SetAnimationParams(int transitionType, int transitionEase, int transitionMulti)
    {
        this.transitionType = transitionType;
        this.transitionEase = transitionEase;
        this.transitionMulti = transitionMulti;
    }

    public void SetGoalCenter(float x, float y, float z)
    {
        SetGoalCenter(new Vector3(x, y, z));
    }
    
    public void SetGoalCenter(Vector3 goalCenter)
    {
        this.goalCenter = goalCenter;
        this.animateCenter = true;
    }

    public void SetGoalRotation(float x, float y, float z)
    {
        SetGoalRotation(new Vector3(x, y, z));
    }

    public void SetGoalRotation(Vector3 goalRotation)
    {
        this.goalRotation = goalRotation;
        this.animateRotation = true;
    }

    public void SetGoalDrag(float x, float y)
    {
        SetGoalDrag(new Vector2(x, y));
    }

    public void SetGoalDrag(Vector2 goalDrag)
    {
        this.goalDrag = goalDrag;
        this.animateDrag = true;
    }

    public void SetGoalZoom(float goalZoom)
    {
        this.goalZoom = goalZoom;
        this.animateZoom = true;
    }

    public void SetSpline(Spline spline, float moveToSplineDuration)
    {
        this.spline = spline;
        this.moveToSplineDuration = moveToSplineDuration;
    }


    bool initialized = false;
    public void Init()
    {
        // Init sets initialized before anything else. If another movement holds the instance,
        // stopping it restores the camera flags it saved and clears the instance, so this movement
        // snapshots the user's flags rather than locked ones.
        initialized = true;

        if (CameraMovement.instance != null && CameraMovement.instance != this)
        {
            CameraMovement.instance.Stop();
        }

        if (CameraMovement.instance == null)
        {
            CameraMovement.instance = this;

            position = 0;


            // With a spline, the goal rotation becomes the spline's orientation at its start,
            // replacing any goal set earlier.
            if (this.spline != null)
            {
                goalRotation = spline.GetOrientationOnSpline(0f).eulerAngles;
            }

            this.startRotation = GeometrySupplier.ModToNearestEuler(CameraControl.instance.rotation, goalRotation);
            this.startDrag = CameraControl.instance.drag;
            this.startZoom = CameraControl.instance.zoom;
            this.startCenter = CameraControl.instance.center;
            this.startPosition = CameraControl.instance.transform.position;

            this.startLockRotation = CameraControl.instance.lockRotation;
            this.startLockDrag = CameraControl.instance.lockDrag;
            this.startLockZoom = CameraControl.instance.lockZoom;
            this.startLockTilt = CameraControl.instance.lockTilt;
            this.startLimitRotation = CameraControl.instance.limitRotation;
            this.startLimitDrag = CameraControl.instance.limitDrag;
            this.startLimitZoom = CameraControl.instance.limitZoom;
            this.startLimitTilt = CameraControl.instance.limitTilt;

            // Every control is locked and every limit cleared while the movement owns the camera.
            // Stop writes the saved values back.
            CameraControl.instance.lockRotation = true;
            CameraControl.instance.lockDrag = true;
            CameraControl.instance.lockZoom = true;
            CameraControl.instance.lockTilt = true;
            CameraControl.instance.limitRotation = false;
            CameraControl.instance.limitDrag = false;
            CameraControl.instance.limitZoom = false;
            CameraControl.instance.limitTilt = false;

            this.startCameraType = CameraControl.instance.cameraType;
        }
    }

    public void Play()
    {
        paused = false;
        if (!initialized)
        {
            Init();
        }


        // The updater is created only once per run. Stop destroys it and clears the reference, so
        // a later Play creates a new one.
        if (updater == null)
        {
            updater = new GameObject("CameraMovement").AddComponent<CameraMovementUpdater>();
            updater.cameraMovement = this;
        }
    }

    public void Pause()
    {
        this.paused = true;
    }

    public void Update()
    {
        if (!paused)
        {
            // The approach phase runs first. Once currentMoveToSplineTime reaches
            // moveToSplineDuration, position starts advancing in the same frame. Dividing by
            // Time.timeScale makes the pace ignore the time scale.
            if (currentMoveToSplineTime < moveToSplineDuration)
            {
                currentMoveToSplineTime = Mathf.Min(moveToSplineDuration, currentMoveToSplineTime + Time.deltaTime / Time.timeScale);
            }
            if (currentMoveToSplineTime >= moveToSplineDuration)
            {
                this.position = Mathf.Min(position + Time.deltaTime / Time.timeScale, duration);
            }
            Calculate();
        }
    }

    private void Calculate()
    {
        if (initialized)
        {
            if (animateBlend)
            {
                if (blendAtStart)
                {
                    // Example with blendDuration 0.5: position 0 gives 1, position 0.25 gives 0.5,
                    // and position 0.5 gives 0.
                    CameraControl.instance.SetBlend(blendColor, (1f - position / blendDuration));
                }
                else
                {
                    // Example with duration 3 and blendDuration 1: position 2 gives 0, position
                    // 2.5 gives 0.5, and position 3 gives 1. Earlier positions give values below
                    // zero.
                    CameraControl.instance.SetBlend(blendColor, ((position - (duration - blendDuration)) / blendDuration));
                }
            }

            percent = TransitionCS.Calc(transitionType, transitionEase, position / duration, transitionMulti);

            if (this.spline != null)
            {
                // The camera type is forced to NO_CENTER_FREE while on a spline. Stop restores the
                // saved type.
                CameraControl.instance.cameraType = CoreCameraType.NO_CENTER_FREE;
                if (currentMoveToSplineTime < moveToSplineDuration)
                {
                    // timeMultiDirect is the linear 0-to-1 progress of the approach.
                    // timeMultiDelayed is that progress eased through the sine transition and
                    // drives the position blend.
                    float timeMultiDirect = currentMoveToSplineTime / moveToSplineDuration;
                    float timeMultiDelayed = TransitionCS.Calc(TransitionCS.TYPES.sine, 2, timeMultiDirect);

                    goalRotation = spline.GetOrientationOnSpline(0f).eulerAngles;
                    this.startRotation = GeometrySupplier.ModToNearestEuler(this.startRotation, goalRotation);

                    CameraControl.instance.rotation = Vector3.Lerp(startRotation, goalRotation, TransitionCS.SimpleEaseInOutQuad(timeMultiDirect));
                    // The target is sampled before the spline start: with a 2 s approach, a 10 s
                    // duration and 0.5 s elapsed, the argument is -0.15. It reaches 0 exactly when
                    // the approach ends.
                    CameraControl.instance.transform.position = Vector3.Lerp(startPosition, spline.GetPositionOnSplineWithOverflow(-(moveToSplineDuration - currentMoveToSplineTime) / duration), timeMultiDelayed);

                }
                else
                {
                    // After the approach, the transform follows the spline directly at the eased
                    // percent, setting both position and orientation.
                    CameraControl.instance.transform.position = (spline.GetPositionOnSplineWithOverflow(percent));
                    CameraControl.instance.transform.rotation = spline.GetOrientationOnSpline(percent);
                }
            }

            if (animateRotation)
            {
                CameraControl.instance.rotation = Vector3.Lerp(startRotation, goalRotation, percent);
            }
            if (animateDrag)
            {
                CameraControl.instance.drag = Vector2.Lerp(startDrag, goalDrag, percent);
            }
            if (animateZoom)
            {
                CameraControl.instance.zoom = Mathf.Lerp(startZoom, goalZoom, percent);
            }
            if (animateCenter)
            {
                CameraControl.instance.center = Vector3.Lerp(startCenter, goalCenter, percent);
            }

            // Exact equality works because Update clamps position to duration with Mathf.Min.
            // SetPercent(1) reaches it too and ends the movement.
            if (position == duration)
            {
                Stop();
            }
        }
    }

    bool paused = false;
    /// <summary>
    /// Jumps to a time in seconds and stays paused, since SetPosition calls Calculate directly.
    /// Play resumes from there.
    /// </summary>
    public void SetPosition(float position)
    {
        if (!initialized)
        {
            Init();
        }

        paused = true;
        this.position = position;
        Calculate();
    }

    /// <summary>
    /// Converts a fraction of duration into seconds, e.g. 0.25 of a 4 s movement gives position 1.
    /// </summary>
    public void SetPercent(float percent)
    {
        if (!initialized)
        {
            Init();
        }

        paused = true;
        this.position = this.duration * percent;
        Calculate();
    }

    public void Stop()
    {
        initialized = false;

        // Unity destroys the GameObject at the end of the frame, so the updater's link to this
        // movement is cleared right away as well.
        if (updater != null)
        {
            UnityEngine.Object.Destroy(updater.gameObject);
            updater.cameraMovement = null;
            updater = null;
        }

        // Clearing the instance before the restore and the callback means a movement started from
        // callBackAction can take ownership.
        instance = null;

        CameraControl.instance.lockRotation = startLockRotation;
        CameraControl.instance.lockDrag = startLockDrag;
        CameraControl.instance.lockZoom = startLockZoom;
        CameraControl.instance.lockTilt = startLockTilt;
        CameraControl.instance.limitRotation = startLimitRotation;
        CameraControl.instance.limitDrag = startLimitDrag;
        CameraControl.instance.limitZoom = startLimitZoom;
        CameraControl.instance.limitTilt = startLimitTilt;

        CameraControl.instance.cameraType = this.startCameraType;

        if (animateBlend)
        {
            // Resets the blend to zero strength in white once a blending movement ends.
            CameraControl.instance.SetBlend(Color.white, 0f);
        }

        if (callBackAction != null)
        {
            callBackAction.Invoke();
        }
    }
}
