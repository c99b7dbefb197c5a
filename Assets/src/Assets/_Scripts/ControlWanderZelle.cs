/*
 * Runs a looping, clock-driven animation sequence for the wanderZelle object and the collagen,
 * capillary and emitter objects around it, steered by the delayed micronutrient slider value. Each
 * Update syncs pause, advances a pausable clock scaled by speed, then runs InteractiveLogic, which
 * reacts to the slider and can redirect the main state machine, and then StateMachine, which runs
 * the current state's entry actions and timed animation and picks the next state. Emitters,
 * markers and controllers are driven through Unity SendMessage calls by method name. A zoom
 * request snapshots the state machine and clock, plays a camera zoom, fade and separate intermezzo
 * scene, then restores the snapshot so the main sequence resumes.
 */
using UnityEngine;

/// <summary>
/// Start looks up every object it drives by a fixed name, and most results are used without a null
/// check, so those objects must exist when Start runs.
/// </summary>
public class ControlWanderZelle : EventDispatcher {

	//set to false before release
	public bool finalRelease = false;

	//variables come from slider
	float microNutrient;
	/// <summary>
	/// microNutrient is the slider scaled to 0..1 (delayedMicroNutrient * 0.01), refreshed in
	/// InteractiveLogic and used to size lysin spawns; lastMicroNutrient is reset to -1 in InitGame
	/// and otherwise only receives copies of it.
	/// </summary>
	float lastMicroNutrient;
	
	/// <summary>
	/// Start overwrites this and most of the following object references with GameObject.Find
	/// results, so inspector assignments for them do not survive.
	/// </summary>
	public GameObject wanderZelleGameObject;
	public GameObject cellTeilung0GameObject;
	public GameObject cellTeilung1GameObject;
	public GameObject cellTeilung2GameObject;
	
	public GameObject CollagenMainGameObject;
	public GameObject EmmiterGameObject;
	public GameObject EmmiterTargetGameObject;
	public GameObject EmmiterRegulatedGameObject;

	public GameObject CollagenTuch1GameObject;
	public GameObject CapillareLochGameObject;
	public GameObject ToKapillareEmitter;
	public GameObject BloodCellsEmmiterGameObject;
	public GameObject EmmiterNurtientGameObject;

	/// <summary>
	/// The solid material is put back in InitGame; the transparent one is swapped in once
	/// FINAL_EXIT_CAPILLARY reaches animation time 22.5 so its _fade can be driven to zero.
	/// </summary>
	public Material materialWanderzelleSolid;
	public Material materialWanderzelleTransparent;

    /// <summary>
    /// Point-cache components gathered from the children in Start; cells belongs to wanderZelle,
    /// the other three to the division objects, which setAnimTimeZellteiler always sets to one
    /// shared time.
    /// </summary>
    private MegaPointCache[] cells;
    private MegaPointCache[] cellsTeilung0;
    private MegaPointCache[] cellsTeilung1;
    private MegaPointCache[] cellsTeilung2;

	/// <summary>
	/// Multiplies the growth of pausableTime; StateMachine divides by it again to get trueTime, and
	/// the capillary phases divide their timeScale by it, so those parts keep their real-time
	/// length at any speed.
	/// </summary>
	public float speed = 1f;
	public float turboFactor = 8f;
	/// <summary>
	/// Also multiplies the clock; nothing in this class changes it from 1.
	/// </summary>
	private float turbo = 1f;
	/// <summary>
	/// Simultaneous pacmans while approaching the cell wall are round(pacmanAmountFactor * (100 -
	/// slider) / 100), e.g. slider 30 gives round(20 * 0.7) = 14.
	/// </summary>
	public int pacmanAmountFactor = 20;
	
	public int maxSpawnMicronutrient = 100;
	
	public int pacmanSpawnActive = 40;
	public int pacmanSpawnPassive = 1;
	public int pacmanSpawnMultiplier = 40; // wird multipliziert mit micronutrient 0-1 

	/// <summary>
	/// Lysin spawn count is round(maxSpawnLysin * microNutrient), e.g. slider 60 gives 6.
	/// </summary>
	public int maxSpawnLysin = 10;

	/// <summary>
	/// Floor for capsulationGradeMainCollagen, applied on every InteractiveLogic call, even right
	/// after ENCAPSULATE_CANCERBLOCK sets the grade to 0.
	/// </summary>
	public float minCapsulationGradeMainCollagen = 0.08f;
	
	/// <summary>
	/// wanderZelle animation times that end the three movement phases: ENROLL_WANDERZELL plays 0 to
	/// Stay1_Time, ENTER_CAPILLARY Stay1_Time to Stay2_Time and FINAL_EXIT_CAPILLARY Stay2_Time to
	/// Stay3_Time.
	/// </summary>
	public float Stay1_Time = 8.1f;
	public float Stay2_Time = 17.0f;
	public float Stay3_Time = 23.5f;

	public float WanderzelleEmitterTargetOffset = 1f;
	
	/// <summary>
	/// Decision threshold of 50: compared directly with the 0..100 slider and, times 0.01, with
	/// capsulationGradeTuch.
	/// </summary>
	private int sliderDecidePercentVal = 50;

	/// <summary>
	/// Scales CalcCapsulationSpeedFromSlider, which maps slider 0..100 linearly to
	/// -factor..+factor.
	/// </summary>
	public float CapsulationSpeedFactor = 0.5f;
	public int collisionLayerNr = 13;

	private float tempMicronutrients = -1;
	
	//Values
	
	private float pausableTime;
	/// <summary>
	/// pausableTime is the clock behind the state logic: it stops while paused, is reset to 0 when
	/// a pass ends, and is rewound by RestoreStateMachine after the intermezzo; pausableTimeOld
	/// holds the previous frame's value to form the delta.
	/// </summary>
	private float pausableTimeOld;
	/// <summary>
	/// Clock snapshot taken together with smBackup so the time spent in the intermezzo can be
	/// discarded.
	/// </summary>
	private float pausableTimeBackup;
	private float pausableTimeOldBackup;
	/// <summary>
	/// Start value of capsulationGradeMainCollagen; after that InteractiveLogic moves the grade
	/// toward the slider fraction.
	/// </summary>
	public 	float InitialcapsulationGradeMainCollagen = 0.667f;

    /// <summary>
    /// cameraOrig is recaptured when zooming into the intermezzo and dispatched to restore the view
    /// on the way back or in RestartScene; cameraIntermezzo is captured by ZoomMarkerActivate and
    /// edited into a fixed orbit in RUN_INTERMEZZO.
    /// </summary>
    private CameraEvent cameraOrig;
    private CameraEvent cameraIntermezzo;
    private CameraMovement movement;

	/// <summary>
	/// Captured once in Start and used by GetWanderZellePostion to turn the mesh's local bounds
	/// centre into a world position; later rotation or movement of the object is not reflected.
	/// </summary>
	private Mesh wanderZelleMesh;
	private Vector3 wanderZelleScale;
	private Vector3 wanderZelleOffset;

	/// <summary>
	/// Original emitter and target positions, put back by InitGame because UpdateTuch1Hole moves
	/// both.
	/// </summary>
	private Vector3 EmitterTargetOrgPos;
	private Vector3 InitialEmitterCellPos;

	private Vector3 EmitterTargetVector;
	
	private ParticleSystem bloodCellsEmmiter;

	/// <summary>
	/// Declaration order matters: InteractiveLogic treats every state declared after
	/// ENROLL_WANDERZELL as past enrolment through a &gt; comparison, so inserting states changes
	/// which ones grow the main hole.
	/// </summary>
	private enum SMSTATE 
	{ 
		DEBUG,
		START,
		AFTER_ZELLTEILUNG,
		EMMIT_PACMANS_TO_CELLWAND,
		OPEN_HOLE,
		ENROLL_WANDERZELL,
		FADEIN_ZELLTUCH1,
		EMMIT_PACMANS_TO_CELLWAND_TO_CAPILARE,
		ZOOM_TO_INTERMEZZO,
		FADE_TO_INTERMEZZO,
		RUN_INTERMEZZO,
		FADE_TO_MAIN,
		ENTER_CAPILLARY,
		FINAL_EXIT_CAPILLARY,

		ENCAPSULATE_CANCERBLOCK,
		CHEMO_PAUSE_MODE
	};
	
	/// <summary>
	/// Per-state timing record: startActionTime and endActionTime bound the interpolation window of
	/// the current action, endStateTime is when OnExitState turns true; all three hold whichever
	/// clock the state uses, pausableTime or trueTime.
	/// </summary>
	private class cStateMachine
	{
		public SMSTATE          	state;
		public SMSTATE          	stateOld;
		public float    			startActionTime = 0f;
		public float    			endActionTime = 0f;
		public float    			endStateTime = 0f;
	}
	
	/// <summary>
	/// smBackup receives a copy of smMain just before the intermezzo and is copied back when it
	/// ends.
	/// </summary>
	private cStateMachine smMain;
	private cStateMachine smBackup;
	
	/// <summary>
	/// Grades in 0..1: the main collagen grade follows the slider fraction;
	/// capsulationGradeMainHole starts at 1, is lowered in OPEN_HOLE and raised toward the slider
	/// fraction later; capsulationGradeTuch starts at 0 and drives CollagenTuch1.
	/// </summary>
	private float capsulationGradeMainCollagen;
	
	private float capsulationGradeMainHole;
	/// <summary>
	/// Recomputed from the slider for the transition checks in InteractiveLogic, then overwritten
	/// with 0.25 for the grade updates.
	/// </summary>
	private float capsulationSpeedMain;
	
	
	private float capsulationGradeTuch;
	/// <summary>
	/// Per-unit change of capsulationGradeTuch, set in InteractiveLogic to 30 times the slider
	/// speed, so it is negative below slider 50.
	/// </summary>
	private float capsulationSpeedTuch;
	/// <summary>
	/// Last alpha reference sent to the cell-wall emitter; UpdateMainHole and UpdateTuch1Hole both
	/// write it, so the later call in a frame wins.
	/// </summary>
	private float collagenAlphaRef;
	
	public GameObject debugGameObject = null;
	public float myAnimTime = 0f;
	
	private float debugVal = 0;
	public Texture2D holeMapMain;
	public Texture2D holeMapTuch1;
	public Texture2D holeMapTuch2;
	private Texture2D nullMap = null;
	private GameObject nullGameObject = null;
	
	public ValueBuffer buffer = null;
	public GameObject micronutrientSender = null;
    /// <summary>
    /// Culling mask saved in Start so SwitchToScene can restore it after the intermezzo limited
    /// rendering to one layer.
    /// </summary>
    private Camera MainCamera = null;
    private int MainCameraCullingMask = 0;
    /// <summary>
    /// The intermezzo renders only this layer: the mask becomes 1 &lt;&lt; 14.
    /// </summary>
    public int IntermezzoCameraCullingLayer = 14;

	private GameObject intermezzoGameObject = null;
	private GameObject CollagenaseControllerGameObject = null;

	public float fadeTime = 1f;

	private GameObject zoomMarkerHandlerGameObject = null;

	/// <summary>
	/// Set through ZoomMarkerVisibilityChanged; SHOW lets FADEIN_ZELLTUCH1 show the zoom marker,
	/// and SHOW or HIDE let the capillary-approach state hide it.
	/// </summary>
	private enum ZOOMMAKERMODE {SHOW,HIDE,SHOWALL};
	private ZOOMMAKERMODE zoomMarkerMode = ZOOMMAKERMODE.SHOW;
	private cMarker zoomMarker = new cMarker();
	private cMarker cancerCellEnteringMarker = new cMarker();
	private cMarker cancerCellInBloodStreamMarker = new cMarker();

	/// <summary>
	/// Overwritten in every Update from MicroNutrientSlider.delayedValue; the code treats it as a
	/// 0..100 value.
	/// </summary>
	public float delayedMicroNutrient = 8f;

	/// <summary>
	/// START plays the division animation over zellteilungTime1 * 0.33 clock units at 1/0.33 speed,
	/// so animTime reaches zellteilungTime1 at the window's end; e.g. 1.056 units after entry
	/// animTime is 3.2. ENCAPSULATE_CANCERBLOCK and CHEMO_PAUSE_MODE reuse start and end to
	/// continue the same animation.
	/// </summary>
	private float zellteilungStartTime;
	private float zellteilungEndTime;
	private float zellteilungTime1 = 6.4f;

	private GameObject infoBoxGameObject;
	private GameObject screenFaderGameObject;

	/// <summary>
	/// Animation units per clock unit in the capillary phases; it is a constant divided by speed,
	/// which cancels the speed already in the clock.
	/// </summary>
	private float timeScale = 1;

	/// <summary>
	/// bloodParticlesEnabled mirrors the last Play or Stop so EnableBloodParticles only calls them
	/// on a change; intermezzoEnabled blocks InteractiveLogic; intermezzoAlreadyShown shortens the
	/// later capillary wait and suppresses the zoom marker for the rest of the pass.
	/// </summary>
	private bool bloodParticlesEnabled = true;
	private bool intermezzoEnabled = false;
	private bool intermezzoAlreadyShown = false;

	private bool tuchVisible = false;

    /// <summary>
    /// Scale for the main hole alpha reference: (1 - grade) * 0.75.
    /// </summary>
    float gmhScale = 0.75f;

    /// <summary>
    /// pausableTime divided by speed, recomputed at the top of StateMachine; the capillary-approach
    /// and intermezzo states time themselves with it.
    /// </summary>
    private float trueTime = 0;


    /// <summary>
    /// GUI objects found by name and their active flags, captured in the main scene so they can be
    /// hidden for the intermezzo and restored afterwards.
    /// </summary>
    private GameObject[] GuiElements = null;
    private bool[] GuiElementsActiveState = null;


    public Vector4 intermezzoOrbitAngleLimit = new Vector4(-50, -17, -100, -65);
    public Vector2 intermezzoOrbitDistanceLimit = new Vector2(23, 30);

    /// <summary>
    /// Scene set by the last SwitchToScene call; it decides whether GUI states are captured or
    /// restored.
    /// </summary>
    private enum SCENESELECT { MAIN, COLLAGENASE };
    private SCENESELECT lastScene = SCENESELECT.MAIN;

    Vector3 StartCameraPosition = new Vector3();
    Quaternion StartCameraRotation = new Quaternion();
    Vector3 EndCameraPosition = new Vector3();
    Quaternion EndCameraRotation = new Quaternion();

    /// <summary>
    /// Copy of GlobalControl.isPaused; HandlePausing forwards it to the emitters only when it
    /// changes.
    /// </summary>
    public bool doPause = false;
    private bool doPauseLast = false;

    /// <summary>
    /// intermezzoActive is written when the intermezzo starts and ends; apoptosisActive is read
    /// every Update and, while true, the capillary emitter is stopped and ControlPacmanOnCapillary
    /// does not re-enable it.
    /// </summary>
    private CSInterfaceVariable intermezzoActiveIVar = null;
    private CSInterfaceVariable appoptosisActiveIVar = null;
    private bool appoptosisActive = false;

	/// <summary>
	/// Scratch fields shared across methods: val is overwritten by UpdateMainHole,
	/// UpdateMainCollagenHole and UpdateTuch1Hole, so it must not be held across those calls; ival
	/// is the sub-step counter of the fade and intermezzo states.
	/// </summary>
	private Mesh tempMesh;
	private float val;
	private int ival;
	private Vector2 lifeTime;
	private float startcapsulationGrade;
	private float animTime;
	private Color color;
	private bool isZoomButtonPressed;
	private bool showMarkerEnabled;
	/// <summary>
	/// Makes FINAL_EXIT_CAPILLARY shorten the capillary pacman lifetimes only once per pass.
	/// </summary>
	private bool pacmansKilled;
	private float percent5070;
	private float numPacmansMultiplierBySlider;
	/// <summary>
	/// Recomputed in each InteractiveLogic call; false while START's division animation has not
	/// reached its end.
	/// </summary>
	private bool canEncapsulate;
	/// <summary>
	/// Raised by ZoomMarkerActivate or ZoomMarkerPressed and consumed by IsZoomMarkerPressed.
	/// </summary>
	private bool zoomMarkerPressedReceived;


	//----------------------
	// Init
	//----------------------
	void Start () 
	{
        // Update polls the apoptosis variable; the intermezzo states write the intermezzo one.
        intermezzoActiveIVar = CSInterface.ConnectToVariable("intermezzoActive");
        appoptosisActiveIVar = CSInterface.ConnectToVariable("apoptosisActive");
        appoptosisActive = false;

		wanderZelleGameObject = GameObject.Find("wanderzelle_07");
		cellTeilung0GameObject = GameObject.Find("K_02_013");
		cellTeilung1GameObject = GameObject.Find("K_02_017");
		cellTeilung2GameObject = GameObject.Find("K_02_018");

		CollagenMainGameObject = GameObject.Find("kollagen_krebs_set_03");

		EmmiterGameObject = GameObject.Find("Emmiter");
		EmmiterTargetGameObject = GameObject.Find("EmmiterTarget");
		// Recorded before anything moves the target so InitGame can put it back.
		EmitterTargetOrgPos = EmmiterTargetGameObject.transform.position;

		CollagenTuch1GameObject = GameObject.Find("CollagenTuch1");
		CollagenTuch1GameObject.renderer.enabled = true;
		// Layer 0 keeps the cloth out of the clickable collision layer.
		CollagenTuch1GameObject.layer = 0; //disable Clickable physic

		CapillareLochGameObject = GameObject.Find("kappilare_loch");

		ToKapillareEmitter = GameObject.Find("ToKapillareEmitter");
		ToKapillareEmitter.renderer.enabled = false;

		 BloodCellsEmmiterGameObject = GameObject.Find("Rote Erythrozyt Main");
		bloodCellsEmmiter = BloodCellsEmmiterGameObject.GetComponent<ParticleSystem>();
			
		cells = wanderZelleGameObject.GetComponentsInChildren<MegaPointCache>();
		cellsTeilung0 = cellTeilung0GameObject.GetComponentsInChildren<MegaPointCache>();
		cellsTeilung1 = cellTeilung1GameObject.GetComponentsInChildren<MegaPointCache>();
		cellsTeilung2 = cellTeilung2GameObject.GetComponentsInChildren<MegaPointCache>();

		// sharedMesh is the mesh asset itself, so the RecalculateBounds calls on it elsewhere
		// change it for every user of that mesh.
		wanderZelleMesh = wanderZelleGameObject.GetComponent<MeshFilter>().sharedMesh;
		wanderZelleScale = wanderZelleGameObject.transform.localScale;
		wanderZelleOffset = wanderZelleGameObject.transform.position;

		// The cell-wall emitter starts at the cell's bounds centre; InitGame returns it here on
		// each pass.
		InitialEmitterCellPos = GetWanderZellePostion();
		EmmiterGameObject.transform.position = InitialEmitterCellPos;
		
		capsulationGradeMainCollagen = InitialcapsulationGradeMainCollagen;
		
		// Grade 1 gives the main collagen _fade 1 through UpdateMainCollagenHole (0.33 + 1 *
		// 0.67).
		capsulationGradeMainHole = 1;
		capsulationGradeTuch = 0;
		
	
        MainCamera = Camera.main;
        MainCameraCullingMask = MainCamera.cullingMask;

		intermezzoGameObject = GameObject.Find("INTERMEZZO");

		zoomMarker.marker = GameObject.Find("ZoomMarker");
		if(zoomMarker.marker)
		{
			zoomMarkerHandlerGameObject = GameObject.Find("_SceneController");
		}

		cancerCellEnteringMarker.marker = GameObject.Find("CancerCellEntering");

		cancerCellInBloodStreamMarker.marker = GameObject.Find("CancerCellInBloodStream");


		screenFaderGameObject = GameObject.Find("Screen Fader");

		infoBoxGameObject = GameObject.Find("InfoBox");


		// finalRelease also silences state logging in SetNextState and skips ShowDebug in
		// HandleDebug.
		if(finalRelease)
		{
			GameObject.Find("DebugText").SetActiveRecursively(false);
		}

		// smMain starts in START with a stateOld outside the enum, so the first StateMachine call
		// runs START's entry, which calls InitGame.
		smMain = new cStateMachine();
		smBackup = new cStateMachine();
		InitStateMachine(smMain);
		
		// Queues above 3000 draw in the transparent range; the cloth and main collagen at 3300
		// draw after the capillary hole and third division object at 3200.
		CapillareLochGameObject.renderer.material.renderQueue = 3200;
		CollagenTuch1GameObject.renderer.material.renderQueue = 3300;

		cellTeilung2GameObject.renderer.material.renderQueue = 3200;
		CollagenMainGameObject.renderer.material.renderQueue = 3300;
		
		pausableTime = 0;
		doPause = false;
        doPauseLast = false;

        // Initial camera values, used by RestartScene if it fires before a zoom has recaptured
        // them.
        cameraOrig = CameraControl.instance.GetActualValuesAsEvent();

        // The Intermezzo event arms the zoom request that InteractiveLogic acts on.
        EventDispatcher.AddEventListener("Intermezzo", ZoomMarkerActivate);

	}

    /// <summary>
    /// Flags a zoom request for the next InteractiveLogic call and captures the camera values that
    /// RUN_INTERMEZZO later edits and dispatches.
    /// </summary>
    public void ZoomMarkerActivate(CoreEvent coreEvent)
    {
        zoomMarkerPressedReceived = true;
        cameraIntermezzo = CameraControl.instance.GetActualValuesAsEvent();
    }
	
	//----------------------
	// INIT GAME
	//----------------------
	public void InitGame()
	{
		// Resets objects and emitters for a new pass; START's entry calls it on every loop, so
		// state that later phases change and that must start fresh belongs here.
		// capsulationGradeMainHole is only reapplied, not reset. This call also puts stateOld back
		// to the sentinel, which is why START sets stateOld again afterwards.
		InitStateMachine(smMain);
		
		microNutrient = 0;
		lastMicroNutrient = -1;
		
		intermezzoEnabled = false;

        intermezzoActiveIVar.SetBoolean(false);
        intermezzoActiveIVar.SetFunctionCall();
         
		animTime = 0;

		// force writes the close flag even when cMarker already records the same state, so the
		// markers are hidden after a loop whatever their cached flag says.
		DisplayMarker(zoomMarker, false, true);
		DisplayMarker(cancerCellEnteringMarker, false, true);
		DisplayMarker(cancerCellInBloodStreamMarker, false, true);

		UpdateMainHole(capsulationGradeMainHole);
		capsulationGradeTuch = 0;

		// Stops cell-wall spawning and sends a 0..0 current lifetime range, separate from the
		// 10..20 range sent below with SetLifeTimeRange.
		SpawnPacmans(false);
		SetPacmanMinMaxLiveTime(0.0f,0.0f);
		
		EmmiterGameObject.SendMessage("SetSpeed",0.5f);
		EmmiterGameObject.SendMessage("SetNumSimultanousPacmans", 20);
		EmmiterGameObject.SendMessage("SetSpawnAngle", 120f);
		EmmiterGameObject.SendMessage("SetCollisionInvertedRange", 10f);

		EmmiterGameObject.transform.position = InitialEmitterCellPos;
		EmmiterTargetGameObject.transform.position = EmitterTargetOrgPos;
		
		EnableBloodParticles(true);
		
		lifeTime.x = 10f;
		lifeTime.y = 20f;
		
		EmmiterGameObject.SendMessage("SetLifeTimeRange", lifeTime);
		EmmiterGameObject.SendMessage("SetCollisionObject", CollagenMainGameObject);
		EmmiterGameObject.SendMessage("SetHoleMap", holeMapMain);
		
		CollagenTuch1GameObject.renderer.material.SetFloat("_fade",0.0f);
		CapillareLochGameObject.renderer.material.SetFloat("_fade",0.0f);
				
		// Stops both spawn kinds on the capillary emitter, removes its live pacmans and turns off
		// its surface control.
		ToKapillareEmitter.SendMessage("SetDoSpawn", false);
		ToKapillareEmitter.SendMessage("SetDoSpawnLysin", false);
		ToKapillareEmitter.SendMessage("KillAll");
		ToKapillareEmitter.SendMessage("EnablePacmansOnSurfaceControl", false);
		
		wanderZelleGameObject.renderer.material = materialWanderzelleSolid;
		
		cellTeilung0GameObject.renderer.enabled = true;
		cellTeilung1GameObject.renderer.enabled = true;
		cellTeilung2GameObject.renderer.enabled = true;
		
		// Bounds of the three division meshes are recomputed so they match their current vertices.
		tempMesh = cellTeilung0GameObject.GetComponent<MeshFilter>().sharedMesh;
		tempMesh.RecalculateBounds();
		
		tempMesh = cellTeilung1GameObject.GetComponent<MeshFilter>().sharedMesh;
		tempMesh.RecalculateBounds();
		
		tempMesh = cellTeilung2GameObject.GetComponent<MeshFilter>().sharedMesh;
		tempMesh.RecalculateBounds();
		
		
		// wanderZelle goes back to animation time 0 and its point caches get their animated flag
		// cleared.
		setAnimTimeWanderzelle (0, cells, true);
		setAnimFlag (cells, false);
		
		// lastScene is MAIN on the first call, so this captures the GUI active states as well as
		// restoring the main culling mask.
		SwitchToScene(SCENESELECT.MAIN);
		
		screenFaderGameObject.SetActiveRecursively(false);
		
		intermezzoAlreadyShown = false;


	}
	
	//----------------------
	// Update
	//----------------------
    void Update()
    {
        // Per-frame order: read the slider, sync pause, apply a due marker request, advance the
        // clock, then InteractiveLogic before StateMachine, so a state chosen by InteractiveLogic
        // gets its entry actions in the same frame.
        delayedMicroNutrient = MicroNutrientSlider.delayedValue;

        HandlePausing();
        HandleEnableMarkerObjectDelayed();

        pausableTimeOld = pausableTime;
        // The delta passed on is the clock difference, so paused frames pass 0 and grades stop
        // moving; at 60 fps and speed 1 the clock rises by about 0.0167 per frame.
        if (!doPause) pausableTime += Time.deltaTime * speed * turbo;

        // During the intermezzo only StateMachine runs, so the slider can change neither grades
        // nor states.
        if (!intermezzoEnabled) InteractiveLogic(pausableTime, pausableTime - pausableTimeOld);
        StateMachine(smMain, pausableTime, pausableTime - pausableTimeOld);

        HandleDebug();

        if (tempMicronutrients != delayedMicroNutrient)
        {
            tempMicronutrients = delayedMicroNutrient;
        }

        // Acts once per change of the shared apoptosis flag, and only stops the capillary emitter
        // on the change to true.
        if (appoptosisActive != appoptosisActiveIVar.GetBoolean())
        {
            appoptosisActive = appoptosisActiveIVar.GetBoolean();
            if (appoptosisActive)
            {
                ToKapillareEmitter.SendMessage("EnablePacmansOnSurfaceControl", false);
                ToKapillareEmitter.SendMessage("SetDoSpawn", false);
                ToKapillareEmitter.SendMessage("SetDoSpawnLysin", false);
            }
        }
    }


    //----------------------
    // HandlePausing
    //----------------------
    private void HandlePausing()
    {
        // Only changes are forwarded; the collagenase controller receives them once RUN_INTERMEZZO
        // has looked it up.
        if (doPause != GlobalControl.isPaused)
        {
            doPause = GlobalControl.isPaused;

            EmmiterGameObject.SendMessage("setPause", doPause);
            ToKapillareEmitter.SendMessage("setPause", doPause);
            ToKapillareEmitter.SendMessage("LysinSetPause", doPause);

            if (CollagenaseControllerGameObject)
            {
                CollagenaseControllerGameObject.SendMessage("setPause", doPause);
            }
        }
    }

	//----------------------
	// HandleDebug
	//----------------------
	private void HandleDebug()
	{
		if (!finalRelease) ShowDebug();
	}
	
	//----------------------
	// statemachine
	//----------------------
	void InitStateMachine(cStateMachine sm)
	{
		sm.state = SMSTATE.START;
		// Sentinel outside the enum's values so OnEnterState reports an entry for START.
		sm.stateOld = (SMSTATE)10000;
		
		sm.startActionTime = 0f;
		sm.endActionTime = 0f;
		sm.endStateTime = 0f;

	}
	
	/// <summary>
	/// Returns true exactly once after the state changes and records it as entered, so each case
	/// calls it at most once per frame, and setting the same state again never re-runs its entry.
	/// </summary>
	bool OnEnterState(cStateMachine sm)
	{
		if(sm.state == sm.stateOld)
			return false;
		
		sm.stateOld = sm.state;
		return true;
	}
	
	/// <summary>
	/// True from the moment the clock reaches endStateTime; OPEN_HOLE and FADEIN_ZELLTUCH1 leave on
	/// grade thresholds and don't call it.
	/// </summary>
	bool OnExitState(cStateMachine sm, float time)
	{
		if(time >= sm.endStateTime)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Only changes the state; its entry actions run when StateMachine next sees the change through
	/// OnEnterState.
	/// </summary>
	void SetNextState(cStateMachine sm, SMSTATE newState)
	{
		sm.state = newState;
		if(!finalRelease)
		{
			Debug.Log(" NEW STATE = " + sm.state.ToString());
		}
	}

	
	
	/// <summary>
	/// Taken by InteractiveLogic just before ZOOM_TO_INTERMEZZO; copying field by field into the
	/// separate smBackup object keeps the snapshot apart from later changes to smMain.
	/// </summary>
	void BackupStateMachine()
	{
		smBackup.state = smMain.state;
		smBackup.stateOld = smMain.stateOld;
		smBackup.startActionTime = smMain.startActionTime;
		smBackup.endActionTime = smMain.endActionTime;
		smBackup.endStateTime = smMain.endStateTime;
		
		pausableTimeBackup = pausableTime;
		pausableTimeOldBackup = pausableTimeOld;
	}
	
	/// <summary>
	/// Copies the snapshot back, including stateOld, so a state whose entry had already run resumes
	/// without re-running it, and rewinds the clock so the intermezzo's time does not count against
	/// that state's deadlines.
	/// </summary>
	void RestoreStateMachine()
	{
		smMain.state = smBackup.state;
		smMain.stateOld = smBackup.stateOld;
		smMain.startActionTime = smBackup.startActionTime;
		smMain.endActionTime = smBackup.endActionTime;
		smMain.endStateTime = smBackup.endStateTime;
		
		pausableTime = pausableTimeBackup;
		pausableTimeOld = pausableTimeOldBackup;
	}
	
	//----------------------
	// statemachine helpers
	//----------------------	
	float Calc_t_Parameter(cStateMachine sm, float time )
	{
		// Progress through the action window clamped to 0..1, e.g. start 10, end 12 and time 11.5
		// give 0.75.
		return(Mathf.Clamp01((time - sm.startActionTime) / (sm.endActionTime - sm.startActionTime)));
	}

    /// <summary>
    /// One-shot handler registered on entering ZOOM_TO_INTERMEZZO: it unregisters itself, shows the
    /// widgets and zoom marker again, dispatches the saved camera and clears intermezzoEnabled.
    /// </summary>
    public void RestartScene(CoreEvent e)
    {
        EventDispatcher.RemoveEventListener(SceneEvent.RESTART_SCENE, RestartScene);
        CancerWidgetManager.instance.ShowWidgets();
        zoomMarker.marker.SetActive(true);

        EventDispatcher.DispatchEvent(cameraOrig);
        intermezzoEnabled = false;
    }
	
	//----------------------
	// StateMachine
	//----------------------
	void StateMachine(cStateMachine sm, float time, float deltaTime)
	{
        // Runs the current state's entry block and per-frame work; time is the pausable clock and
        // deltaTime its change this frame. trueTime removes speed, e.g. speed 2 and clock 10 give
        // 5.
        trueTime = (time / speed);
		
		switch(sm.state)
		{
			
		//---------------
		case SMSTATE.DEBUG:
			
			// Loops the division animation: animTime starts at 3 and the clock is reset once it
			// passes 6.2.
			CollagenTuch1GameObject.renderer.material.SetFloat("_fade", 0f);
			CollagenMainGameObject.renderer.material.SetFloat("_fade2", 0f);
			
			setAnimTimeWanderzelle(0, cells, true);
			wanderZelleGameObject.renderer.enabled = false;
			
			animTime = 3f + time;
			// From 4.93 upward 0.05 is added, so animation times from 4.93 to 4.98 are jumped
			// over; START does the same.
			if(animTime >= 4.93f)
			{
				animTime += 0.05f;
			}

			setAnimTimeZellteiler(animTime, true);
			
			if(animTime > 6.2f)
			{
				pausableTime = 0;
			}
			
			break;
		
		//---------------
		case SMSTATE.START:
			
			if(OnEnterState(sm))
			{
				// The whole scene is reset for the new pass before the division animation is
				// timed.
				InitGame();
			
				// InitGame reset stateOld to the sentinel; without this, OnEnterState would fire
				// again next frame and restart the pass.
				sm.stateOld = sm.state;
				sm.startActionTime = time;
				// With zellteilungTime1 6.4 the window lasts 2.112 units, and the state ends 0.5
				// units later.
				sm.endActionTime = sm.startActionTime + zellteilungTime1*0.33f;
				sm.endStateTime = sm.endActionTime + 0.5f;
				
				zellteilungStartTime = sm.startActionTime;
				zellteilungEndTime = sm.endActionTime;
				
				SpawnPacmans(false);
				
				wanderZelleGameObject.renderer.enabled = false;
			}			
			
			if (time < sm.endActionTime)
            {
                // Dividing by 0.33 maps the window onto 0..6.4.
                animTime = (time - sm.startActionTime) / (0.33f);
            }
            else
            {
                animTime = zellteilungTime1;
            }
			
			if(animTime >= 4.93f)
			{
				animTime += 0.05f;
			}
			
			setAnimTimeZellteiler(animTime, true);
			
			// wanderZelle appears once division reaches its last frame; with the 0.05 jump the
			// final animTime is 6.45.
			if(animTime >= zellteilungTime1)
			{
				wanderZelleGameObject.renderer.enabled = true;
			}

			// hide original cell
			setAnimTimeWanderzelle (0,  cells,  true);

			if(OnExitState(sm, time))
			{
				SetNextState( sm, SMSTATE.AFTER_ZELLTEILUNG);
			}
			break;
			
		//---------------
		case SMSTATE.AFTER_ZELLTEILUNG:
			
			if(OnEnterState(sm))
			{
				sm.startActionTime = time;
				sm.endStateTime = time + 0.5f;
				SpawnPacmans(false);
				wanderZelleGameObject.renderer.enabled = true;
				
				wanderZelleMesh.RecalculateBounds();
			}
			
			// cellTeilung2 fades from 1 to 0 over the 0.5-unit state.
			cellTeilung2GameObject.renderer.material.SetFloat("_fade", (1.0f-Calc_t_ParameterOfTimeWindow(time, sm.startActionTime, sm.endStateTime)));
			
			setAnimTimeWanderzelle (0,  cells,  true);
			
			setAnimTimeZellteiler(zellteilungTime1, true);

			if(OnExitState(sm, time))
			{
				cellTeilung2GameObject.renderer.enabled = false;
				wanderZelleGameObject.renderer.enabled = true;
				
				// A main hole grade above 0.1 sends the sequence through the pacman phase that
				// lowers it; otherwise the cell moves straight on.
				if(capsulationGradeMainHole > 0.1f)
				{
					SetNextState(sm, SMSTATE.EMMIT_PACMANS_TO_CELLWAND);
				}
				else
				{
					SetNextState(sm, SMSTATE.ENROLL_WANDERZELL);
				}
			}
			break;
		
		//---------------
		case SMSTATE.EMMIT_PACMANS_TO_CELLWAND:
			
			if(OnEnterState(sm))
			{
				// Pacmans spawn for 3 clock units before the hole starts opening.
				sm.endStateTime = time + 3;
				SpawnPacmans(true);
			}
		
			// Fewer pacmans at higher slider values, e.g. slider 80 gives round(20 * 0.2) = 4.
			val = (100f - delayedMicroNutrient) * 0.01f;
			
			EmmiterGameObject.SendMessage("SetNumSimultanousPacmans", Mathf.RoundToInt(pacmanAmountFactor * val));
			
			setAnimTimeWanderzelle (0 ,	cells,	true);
			setAnimTimeZellteiler(zellteilungTime1, true);

			if(OnExitState(sm, time))
			{
				SetNextState(sm, SMSTATE.OPEN_HOLE);
			}
			break;
			
		//---------------
		case SMSTATE.OPEN_HOLE:

			val = (100f - delayedMicroNutrient) * 0.01f;
			EmmiterGameObject.SendMessage("SetNumSimultanousPacmans", Mathf.RoundToInt(pacmanAmountFactor * val));
			
			// The grade falls 0.5 per clock unit, so from 1 the 0.25 exit threshold is reached
			// after 1.5 units; there is no time-based exit.
			capsulationGradeMainHole -= 0.5f * deltaTime;
			capsulationGradeMainHole = Mathf.Clamp( capsulationGradeMainHole , 0, 1 );
			UpdateMainHole(capsulationGradeMainHole);

			setAnimTimeWanderzelle (0 ,	cells,	true);
			setAnimTimeZellteiler(zellteilungTime1, true);

			if(capsulationGradeMainHole <= 0.25f)
			{
				SetNextState(sm, SMSTATE.ENROLL_WANDERZELL);
			}
			break;
			
		//---------------
		case SMSTATE.ENROLL_WANDERZELL:
			
			if(OnEnterState(sm))
			{
				sm.startActionTime = time;
				// The cell travels for Stay1_Time clock units with its animation time equal to the
				// elapsed time.
				sm.endActionTime = sm.startActionTime + Stay1_Time;
				sm.endStateTime = sm.endActionTime;
				
				wanderZelleGameObject.renderer.enabled = true;
				
				ToKapillareEmitter.SendMessage("SetDoSpawn", true);
				
				animTime = 0;
				// ToKapillareEmitter follows the path of GetPathPosition at the same animation
				// time as the cell.
				UpdateEmitter(animTime);
				
				SpawnPacmans(false);

			}
			
			
			if (time < sm.endActionTime)
            {
                animTime = (time - sm.startActionTime);
            }
            else
            {
                animTime = Stay1_Time;
            }
			
			setAnimTimeWanderzelle (animTime,  cells,  true );
			setAnimTimeZellteiler(zellteilungTime1, true);

			UpdateEmitter(animTime);
			
			if(OnExitState(sm, time))
			{
				SetNextState(sm, SMSTATE.FADEIN_ZELLTUCH1);
			}
			break;

		//---------------
		case SMSTATE.FADEIN_ZELLTUCH1:

			if(OnEnterState(sm))
			{
				// Entry freezes both animations at their last frames.
				setAnimTimeWanderzelle(Stay1_Time,  cells,  false );
				setAnimTimeZellteiler(zellteilungTime1, false);

				// The zoom marker is offered only in SHOW mode and only while the intermezzo has
				// not run in this pass.
				if(zoomMarkerMode == ZOOMMAKERMODE.SHOW)
				{
					if(intermezzoAlreadyShown)
					{
						DisplayMarker(zoomMarker, false, false);
					}
					else
					{
						DisplayMarker(zoomMarker, true, false);
					}
				}
			}
			
			// The grade moves by capsulationSpeedTuch, e.g. slider 20 gives 0.5 * (20 - 50) / 50 *
			// 30 = -9 per unit. The state ends once the grade is at most 0.1, which with the grade
			// at 0 and a slider of 50 or less happens on the first frame.
			capsulationGradeTuch += capsulationSpeedTuch * deltaTime;
			capsulationGradeTuch = Mathf.Clamp( capsulationGradeTuch, 0, 1);
			UpdateTuch1Hole(capsulationGradeTuch);

			ControlPacmanOnCapillary();
			
			if(capsulationGradeTuch <= 0.1f)
			{
				SetNextState(sm, SMSTATE.EMMIT_PACMANS_TO_CELLWAND_TO_CAPILARE);
			}
			
			break;
			
		//---------------
		case SMSTATE.EMMIT_PACMANS_TO_CELLWAND_TO_CAPILARE:
			
			if(OnEnterState(sm))
			{
				// The first visit waits 12 trueTime units with the capillary emitter spawning;
				// once the intermezzo has been shown the wait is 2.
				if(!intermezzoAlreadyShown)
				{
					sm.startActionTime = trueTime;
					sm.endActionTime = trueTime + 12f;
					sm.endStateTime = sm.endActionTime;
				
					UpdateEmitter(Stay1_Time);
				
					// Spawning is not restarted while apoptosis is active.
					if(!appoptosisActive)
					{
						ToKapillareEmitter.SendMessage("SetDoSpawn", true);
						ToKapillareEmitter.SendMessage("SetDoSpawnLysin", true);
					}
					
				}
				else
				{
					sm.startActionTime = trueTime;
					sm.endActionTime = trueTime + 2f;
					sm.endStateTime = sm.endActionTime;
				}
				
				ival = 0;
				ToKapillareEmitter.SendMessage("EnablePacmansOnSurfaceControl", false);
				
			}
			
			capsulationGradeTuch += capsulationSpeedTuch * deltaTime;
			capsulationGradeTuch = Mathf.Clamp( capsulationGradeTuch, 0, 1);
			UpdateTuch1Hole(capsulationGradeTuch);
			
			ToKapillareEmitter.SendMessage("SetNumSimultanousSpawnsLysin", Mathf.RoundToInt(maxSpawnLysin * microNutrient));
			
			// Surface control starts 1 trueTime unit after entry.
			if((trueTime-sm.startActionTime) > 1f)
			{
				ControlPacmanOnCapillary();
			}
			
			// A slider high enough to raise the cloth grade to 0.5 after 10 units sends the
			// sequence back to FADEIN_ZELLTUCH1, which re-enters this state with a new window once
			// the grade is down to 0.1.
			if( (capsulationGradeTuch >= (sliderDecidePercentVal*0.01f)) && (trueTime-sm.startActionTime) > 10f)
			{
				ToKapillareEmitter.SendMessage("SetDoSpawn", false);
				ToKapillareEmitter.SendMessage("SetDoSpawnLysin", false);
				SetNextState(sm, SMSTATE.FADEIN_ZELLTUCH1);
			}	

			// After the window the state keeps checking each frame and moves into the capillary
			// only once the cloth grade is below 0.01.
			if(OnExitState(sm,trueTime))
			{
				if(	(capsulationGradeTuch < 0.01f) )
				{
					ToKapillareEmitter.SendMessage("SetDoSpawn", false);
					ToKapillareEmitter.SendMessage("SetDoSpawnLysin", false);

					if(zoomMarkerMode == ZOOMMAKERMODE.SHOW || zoomMarkerMode == ZOOMMAKERMODE.HIDE)
					{
						DisplayMarker(zoomMarker, false, false);
					}
					
                    SetNextState(sm, SMSTATE.ENTER_CAPILLARY);
				}
			}
			break;
			
        case SMSTATE.ZOOM_TO_INTERMEZZO:

            if (OnEnterState(sm))
            {
                // The camera values captured here are what FADE_TO_MAIN and RestartScene dispatch
                // to go back.
                cameraOrig = CameraControl.instance.GetActualValuesAsEvent();

                EventDispatcher.AddEventListener(SceneEvent.RESTART_SCENE, RestartScene);

                // hide stuff
                CancerWidgetManager.instance.HideWidgets();

                sm.startActionTime = trueTime;
                sm.endActionTime = sm.startActionTime + 2f;
                sm.endStateTime = sm.endActionTime;

                // Blocks InteractiveLogic from now until FADE_TO_MAIN ends.
                intermezzoEnabled = true;

                intermezzoActiveIVar.SetBoolean(true);
                intermezzoActiveIVar.SetFunctionCall();

				CameraControl.instance.limitZoom = false;

                // Fixed goal pose; SetPercent below drives the move by the window's clamped
                // progress over 2 trueTime units.
                movement = new CameraMovement(2.0f);
                movement.SetGoalRotation(new Vector3(92.98071f, -20.37428f, 0.0f));
                movement.SetGoalCenter(new Vector3(-2.866533f, 3.607337f, -2.646598f));
                movement.SetGoalDrag(new Vector2(-2.866533f, 3.607337f));
                movement.SetGoalZoom(4.25f);
                movement.SetAnimationParams(TransitionCS.TYPES.quad, 2, 0);
                movement.Init();
            }
            
            val = Calc_t_Parameter(sm, trueTime);
            movement.SetPercent(val);
            
            if (OnExitState(sm, trueTime))
            {
                SetNextState(sm, SMSTATE.FADE_TO_INTERMEZZO);
            }

            break;
        case SMSTATE.FADE_TO_INTERMEZZO:

            if (OnEnterState(sm))
            {
                movement.Stop();

                intermezzoEnabled = true;
                intermezzoActiveIVar.SetBoolean(true);
                intermezzoActiveIVar.SetFunctionCall();

                sm.startActionTime = trueTime;
                sm.endStateTime = sm.startActionTime + 1 * fadeTime;
                screenFaderGameObject.SetActiveRecursively(true);
                // The fade-out lasts fadeTime and the state ends at the same moment; the switch
                // check runs before the exit check, so the scene switch happens even if both come
                // due in one frame.
                screenFaderGameObject.SendMessage("StartFadeOut", fadeTime);

                ival = 0;
            }

            // ival lets the switch run only once.
            if (ival == 0 && (trueTime - sm.startActionTime) >= fadeTime)
            {
                ival = 1;
                SwitchToScene(SCENESELECT.COLLAGENASE);
            }

            if (OnExitState(sm, trueTime))
            {
                SetNextState(sm, SMSTATE.RUN_INTERMEZZO);
            }

            break;
		//---------------
		case SMSTATE.RUN_INTERMEZZO:

            if (OnEnterState(sm))
            {

                // Set camera to rotation config 3
                cameraIntermezzo.zoom = 23.5f;
                // Zoom limits equal to the zoom lock it at 23.5; rotation is limited to 80..120
                // and -50..-25 around a start of (100, -35), drag to ±0.2.
                cameraIntermezzo.zoomLimitMin = cameraIntermezzo.zoom;
                cameraIntermezzo.zoomLimitMax = cameraIntermezzo.zoom;
                cameraIntermezzo.dragLimitMin = new Vector2(-0.2f,-0.2f);
                cameraIntermezzo.dragLimitMax = new Vector2(0.2f,0.2f);
                cameraIntermezzo.rotationLimintMin = new Vector2(80,-50);
                cameraIntermezzo.rotationLimintMax = new Vector2(120, -25);
                cameraIntermezzo.drag = Vector2.zero;
                cameraIntermezzo.rotation = new Vector2(100,-35);
                EventDispatcher.DispatchEvent(cameraIntermezzo);

                sm.startActionTime = trueTime;
                // With fadeTime 1 this gives 15.5 trueTime units, or 12.5 when the slider is at
                // least 50 and lysin is enabled.
                sm.endActionTime = sm.startActionTime + 16.5f - fadeTime;
                sm.endStateTime = sm.endActionTime;

                collagenaseFinished = false;

                // From here on HandlePausing also forwards pause to this controller.
                CollagenaseControllerGameObject = GameObject.Find("CollagenaseController");
                CollagenaseControllerGameObject.SendMessage("EnableLysin", false);
                if (delayedMicroNutrient >= sliderDecidePercentVal)
                {
                    CollagenaseControllerGameObject.SendMessage("EnableLysin", true);
                    sm.endActionTime = sm.startActionTime + 13.5f - fadeTime;
                    sm.endStateTime = sm.endActionTime;

                }
                // Hands the current cloth grade to the intermezzo.
                CollagenaseControllerGameObject.SendMessage("SetKollagenTuchAlpha", capsulationGradeTuch);
                CollagenaseControllerGameObject.SendMessage("Restart", true);

                EnableMarkerObject(false);

                ival = 0;

                screenFaderGameObject.SetActiveRecursively(true);
            }

            // Sub-steps: 0.5 units after entry the fade-in starts and startActionTime is reused as
            // its timer, leaving endStateTime as it was; fadeTime later the fader is deactivated.
            if (ival == 0 && (trueTime - sm.startActionTime) >= 0.5f)
            {
                screenFaderGameObject.SendMessage("StartFadeIn", fadeTime);
                sm.startActionTime = trueTime;
                ival = 1;
            }
            if (ival == 1 && (trueTime - sm.startActionTime) >= fadeTime)
            {
                screenFaderGameObject.SetActiveRecursively(false);
                ival = 2;
            }
	
			if(OnExitState(sm, trueTime))
            {
				SetNextState(sm, SMSTATE.FADE_TO_MAIN);
            }

			break;
		//---------------
		case SMSTATE.FADE_TO_MAIN:
		
			if(OnEnterState(sm))
			{
				sm.startActionTime = trueTime;
				// With fadeTime 1 the state lasts 3 trueTime units: fade out, switch and fade in,
				// then one more unit.
				sm.endStateTime = sm.startActionTime + (2 * fadeTime) + 1;
                screenFaderGameObject.SetActiveRecursively(true);
                screenFaderGameObject.SendMessage("StartFadeOut", fadeTime);

				ival = 0;
			}
			
			if(ival == 0 && (trueTime-sm.startActionTime) >= fadeTime)
			{
				ival = 1;
				// GUI states, culling mask and camera are restored while the screen is dark.
				SwitchToScene(SCENESELECT.MAIN);
                screenFaderGameObject.SendMessage("StartFadeIn", fadeTime);
                EventDispatcher.DispatchEvent(cameraOrig);
                CancerWidgetManager.instance.ShowWidgets();

                intermezzoActiveIVar.SetBoolean(false);
                intermezzoActiveIVar.SetFunctionCall();
			}

			if(OnExitState(sm, trueTime))
			{
				intermezzoEnabled = false;
				intermezzoAlreadyShown = true;

				// The deadline is this clock value plus 1; the restore below then rewinds
				// pausableTime to the snapshot, so the wait also covers the rewound span.
				EnableMarkerObjectDelayed(true, 1f);

                screenFaderGameObject.SetActiveRecursively(false);
				
				// smMain returns to the state saved when the zoom was requested and continues from
				// there on the next frame.
				RestoreStateMachine();
                // Drops zoom requests that arrived during the intermezzo.
                zoomMarkerPressedReceived = false;
			}
			break;
			
		//---------------
		case SMSTATE.ENTER_CAPILLARY:
		
			if(OnEnterState(sm))
			{
				// 1.5 / speed cancels speed in the clock, so the cell animation advances 1.5 units
				// per real second; at speed 1 and default times the phase lasts (17 - 8.1) / 1.5,
				// about 5.93 units.
				timeScale = 1.5f / speed;

				sm.startActionTime = time;
				sm.endActionTime = sm.startActionTime + ((Stay2_Time - Stay1_Time)/timeScale);
				sm.endStateTime = sm.endActionTime;
				animTime = Stay1_Time;
				setAnimTimeWanderzelle(animTime, cells, false);
				
				CapillareLochGameObject.renderer.material.SetFloat("_fade",0.0f);
			}
			
			// The marker appears 0.5 units into the phase; the end value exceeds any phase length,
			// so it stays until FINAL_EXIT_CAPILLARY hides it at 6 units.
			DisplayMarkerFromTimeToTime(cancerCellEnteringMarker, time - sm.startActionTime, 0.5f, 99992.5f);
			
			if(time < sm.endActionTime)
			{
				animTime = ((time - sm.startActionTime) * timeScale) + Stay1_Time;
				
				setAnimTimeWanderzelle (animTime,  cells,  true );
				
                // Cell-wall spawning stops from animation time 10.
                if (animTime >= 10)
                {
                    SpawnPacmans(false);
                }

                // The capillary hole fades in as animTime goes from 10 to 11; outside that window
                // the -1 result leaves _fade as it was.
                val = Calc_t_ParameterOfTimeWindow(animTime, 10, 11);
                if (val != -1f)
                {
                    CapillareLochGameObject.renderer.material.SetFloat("_fade", val);
                }
				
				ControlPacmanOnCapillary();
			}
			else
			{
				animTime = Stay2_Time;
				setAnimTimeWanderzelle (animTime,  cells,  true );

				SpawnPacmans(false);
			}

			if(OnExitState(sm, time))
			{
				SetNextState(sm, SMSTATE.FINAL_EXIT_CAPILLARY);
				
			}
			break;

		//---------------
		case SMSTATE.FINAL_EXIT_CAPILLARY:

			if(OnEnterState(sm))
			{
				// At speed 1 and default times the phase lasts (23.5 - 17) / 0.45, about 14.4
				// units, plus 0.75 before the state ends.
				timeScale = 0.45f / speed;
			
				sm.startActionTime = time;
				sm.endActionTime = sm.startActionTime + ((Stay3_Time - Stay2_Time)/timeScale);
				sm.endStateTime = sm.endActionTime + 0.75f;
				animTime = Stay2_Time;
				setAnimTimeWanderzelle(animTime,  cells,  false );
                
				pacmansKilled = false;
			}
			
			// The blood-stream marker shows from 2 to 6 units; the entering marker left on by the
			// previous state hides at 6.
			DisplayMarkerFromTimeToTime(cancerCellInBloodStreamMarker, time - sm.startActionTime, 2f, 6f);
			DisplayMarkerFromTimeToTime(cancerCellEnteringMarker, time - sm.startActionTime, -999f, 6f);


			if(time < sm.endActionTime)
			{
				animTime = ((time - sm.startActionTime) * timeScale) + Stay2_Time;
				setAnimTimeWanderzelle(animTime,  cells,  true );
				
				// Blood particles stop for animation times 19.5 to 21.25 and restart after that.
				if(animTime >= 19.5f  && animTime < 21.25f)
				{
					EnableBloodParticles(false);
				}
				
				if(animTime >= 21.25f)
				{
					EnableBloodParticles(true);
					// Once per pass, surface control stops and the capillary pacmans get a 0..3
					// current lifetime range.
					if(!pacmansKilled)
					{
						ToKapillareEmitter.SendMessage("EnablePacmansOnSurfaceControl", false);
						
						lifeTime.x = 0.0f;
						lifeTime.y = 3.0f;
						ToKapillareEmitter.SendMessage("SetCurrentLifeTimeRange", lifeTime);
						pacmansKilled = true;
					}
				}


				// The capillary hole fades from 1 back to 0 over animation times 17.09 to 19.59.
				val = Calc_t_ParameterOfTimeWindow(animTime, 17.09f, 19.59f);
				if(val != -1f)
				{
					CapillareLochGameObject.renderer.material.SetFloat("_fade", 1.0f - val);
				}
				
				//cells vanishing
				if(animTime >= 22.5f)
				{
					// From 22.5 the cell uses the transparent material and its _fade goes from 1
					// to 0 by 23.5.
					wanderZelleGameObject.renderer.material = materialWanderzelleTransparent;

					val = Calc_t_ParameterOfTimeWindow(animTime, 22.5f, 23.5f);
					if(val != -1f)
					{
						wanderZelleGameObject.renderer.material.SetFloat("_fade", Mathf.Clamp01(1.0f - val));
					}
				}
				
			
			}
			else
			{
				animTime = Stay3_Time;
				setAnimTimeWanderzelle(animTime,  cells,  true );

				//turn off new spawns
				SpawnPacmans(false);
			}
			
			if(OnExitState(sm, time))
			{
				DisplayMarker(cancerCellInBloodStreamMarker, false, false);
				// Ends the pass: START's entry calls InitGame and the clock restarts at 0; this
				// call still finishes with the old time value.
				SetNextState(sm, SMSTATE.START);
				
				animTime = 0;
				pausableTime = 0;
			}
			break;

		//---------------
		case SMSTATE.ENCAPSULATE_CANCERBLOCK:
			
			// Holds the cell at time 0 while the division animation finishes as in START;
			// InteractiveLogic leaves this state when the slider drops below 50.
			setAnimTimeWanderzelle(0,  cells,  true );
			if(time < zellteilungEndTime)
			{
				setAnimTimeZellteiler((time - zellteilungStartTime)/0.33f, true);
			}
			else
			{
				setAnimTimeZellteiler(zellteilungTime1, true);
			}
			break;

		//---------------
		case SMSTATE.CHEMO_PAUSE_MODE:
			// Holds the cell at the animation time it had on entry while the division animation
			// finishes.
			setAnimTimeWanderzelle(animTime,  cells,  false );
			if(time < zellteilungEndTime)
			{
				setAnimTimeZellteiler((time - zellteilungStartTime)/0.33f, true);
			}
			else
			{
				setAnimTimeZellteiler(zellteilungTime1, true);
			}
			break;
		
		}
		
	}

	//------------------------
	// interactive logic
	//------------------------
	void InteractiveLogic(float time, float deltaTime)
	{
		// Slider-driven part, run each frame before StateMachine while no intermezzo is active: it
		// may switch between the early states and ENCAPSULATE_CANCERBLOCK, sets the cloth speed,
		// moves the collagen and hole grades toward the slider fraction and turns a zoom request
		// into the intermezzo.
		switch(smMain.state)
		{
		case SMSTATE.START:
		case SMSTATE.AFTER_ZELLTEILUNG:
		case SMSTATE.EMMIT_PACMANS_TO_CELLWAND:
		case SMSTATE.OPEN_HOLE:
			// Used here only as a trigger: with the default factor the value exceeds 0.01 only
			// above slider 51, e.g. slider 60 gives 0.1.
			capsulationSpeedMain = CalcCapsulationSpeedFromSlider();
			
			//wait until zelltilung is done
			canEncapsulate = true;
			if(smMain.state == SMSTATE.START)
			{
				// Inside START encapsulation waits until the division animation has reached its
				// end.
				if(animTime < zellteilungTime1 - 0.001f)
				{
					canEncapsulate = false;
				}
			}
			
			if(canEncapsulate && capsulationSpeedMain > 0.01f)
			{
				SetNextState(smMain, SMSTATE.ENCAPSULATE_CANCERBLOCK);

				// Pacmans already out get a 0.1..2 current lifetime range.
				if(capsulationGradeMainHole > 0f)
				{
					SpawnPacmans(false);
					SetPacmanMinMaxLiveTime(0.1f, 2f);
				}
				
			}
			break;
			
		//---------------
		case SMSTATE.ENCAPSULATE_CANCERBLOCK:

			capsulationSpeedMain = CalcCapsulationSpeedFromSlider();

			UpdateMainHole(capsulationGradeMainHole);

			// Spawning runs while the hole grade is at most 0.99.
			if(capsulationGradeMainHole <= 0.99f)
			{
				SpawnPacmans(true);
			}
			else if(capsulationGradeMainHole > 0.99f)
			{
				SpawnPacmans(false);
			}
			
			// While this state lasts the slider is at least 50, so this yields 0; only on the
			// frame it falls below 50 does it give a count, e.g. 40 gives round(20 * 0.1) = 2.
			val = ((50 - delayedMicroNutrient) * 0.01f);
			val = Mathf.Clamp01(val);
		
			EmmiterGameObject.SendMessage("SetNumSimultanousPacmans", Mathf.RoundToInt(20 * val));
			
			// Falling below the threshold returns to AFTER_ZELLTEILUNG with the collagen grade at
			// 0, which the clamp below raises to the 0.08 minimum.
			if(delayedMicroNutrient < sliderDecidePercentVal)
			{
				capsulationGradeMainCollagen = 0f;
				SetNextState(smMain, SMSTATE.AFTER_ZELLTEILUNG);
			}
			break;
			

		//---------------
		case SMSTATE.FADEIN_ZELLTUCH1:
		case SMSTATE.EMMIT_PACMANS_TO_CELLWAND_TO_CAPILARE:

			// Cloth speed for the two cloth states, e.g. slider 70 gives 0.5 * 20 / 50 * 30 = 6
			// per unit.
			capsulationSpeedTuch = CalcCapsulationSpeedFromSlider() * 30f;

			break;
		}
		
		
		// Fixed rate for the grade tracking below, replacing the slider-based value computed
		// above.
		capsulationSpeedMain = 0.25f;
		
		// The collagen grade steps 0.25 per unit toward the slider fraction; e.g. going from 0.667
		// to slider 30 takes about 1.5 units.
		if(capsulationGradeMainCollagen < (delayedMicroNutrient * 0.01f))
		{
			capsulationGradeMainCollagen += (capsulationSpeedMain * deltaTime);
		}
				
		if(capsulationGradeMainCollagen > (delayedMicroNutrient * 0.01f))
		{
			capsulationGradeMainCollagen -= (capsulationSpeedMain * deltaTime);
		}
		
		capsulationGradeMainCollagen = Mathf.Clamp( capsulationGradeMainCollagen, minCapsulationGradeMainCollagen, 1 );
		if(capsulationGradeMainCollagen <= minCapsulationGradeMainCollagen)
		{
			capsulationGradeMainCollagen = minCapsulationGradeMainCollagen;
		}
		
		//open hole in main collagen
		if((smMain.state == SMSTATE.ENROLL_WANDERZELL) && animTime > 4.3f)
		{
			if(capsulationGradeMainHole < delayedMicroNutrient * 0.01f)
			{
				capsulationGradeMainHole += (capsulationSpeedMain * deltaTime);
			}
			
			capsulationGradeMainHole = Mathf.Clamp01(capsulationGradeMainHole);
			UpdateMainCollagenHole(capsulationGradeMainHole);
		}
		else if(smMain.state > SMSTATE.ENROLL_WANDERZELL)
		{
			if(capsulationGradeMainHole < delayedMicroNutrient * 0.01f)
			{
				capsulationGradeMainHole += (capsulationSpeedMain * deltaTime);
			}
			
			capsulationGradeMainHole = Mathf.Clamp01(capsulationGradeMainHole);
			UpdateMainCollagenHole(capsulationGradeMainHole);
		}
		
		microNutrient = delayedMicroNutrient * 0.01f;
		if(lastMicroNutrient != microNutrient)
		{
			lastMicroNutrient = microNutrient;
		}
		
		// A zoom request snapshots smMain and the clock before switching, so FADE_TO_MAIN can
		// resume from here.
		if(!intermezzoEnabled && IsZoomMarkerPressed())
		{
			DisplayMarker(zoomMarker, false, false);
			
			BackupStateMachine();
			SetNextState(smMain, SMSTATE.ZOOM_TO_INTERMEZZO);
		}
	}
	
	
	/// <summary>
	/// wanderZelle's point caches run at a quarter of the given time, e.g. Stay3_Time 23.5 becomes
	/// 5.875.
	/// </summary>
	private void setAnimTimeWanderzelle(float time, MegaPointCache[] cells, bool isAnimated)
	{
		foreach (MegaPointCache cell in cells)
        {
            cell.time = time*0.25f;
        }
	}	
	
	
	/// <summary>
	/// All three division objects get the same time, unscaled.
	/// </summary>
	private void setAnimTimeZellteiler (float animTime, bool isAnimated)
	{
		setAnimTime (animTime, cellsTeilung0, isAnimated);
		setAnimTime (animTime, cellsTeilung1, isAnimated);
		setAnimTime (animTime, cellsTeilung2, isAnimated);
	}
	
	private void setAnimTime(float time, MegaPointCache[] cells, bool isAnimated )
	{
		foreach (MegaPointCache cell in cells)
		{
            cell.time = time;
		}
	}
	/// <summary>
	/// Sets the animated flag of each cache; InitGame clears it for wanderZelle.
	/// </summary>
	private void setAnimFlag(MegaPointCache[] cells, bool isAnimated)
	{
		foreach (MegaPointCache cell in cells)
		{
            cell.animated = isAnimated;
        }
	}

	/// <summary>
	/// Normalized position inside [timeStart, timeEnd], or -1 outside it; e.g. 10.25 in [10, 11]
	/// gives 0.25. Callers test for -1 before using the result.
	/// </summary>
	private float Calc_t_ParameterOfTimeWindow(float time, float timeStart, float timeEnd)
	{
		if(time<timeStart || time>timeEnd)
		{
			return(-1f);
		}

		return((time-timeStart) / (timeEnd-timeStart));
	}


	// additional functions
	private void SpawnPacmans(bool doSpawn)
	{
	  	// Controls only the cell-wall emitter; the capillary emitter is messaged directly.
	  	EmmiterGameObject.SendMessage("SetDoSpawn", doSpawn);
   }
   
   	/// <summary>
   	/// Linear map of the slider: with the default factor 0 gives -0.5, 50 gives 0 and 100 gives
   	/// 0.5.
   	/// </summary>
   	float CalcCapsulationSpeedFromSlider()
	{
		return(CapsulationSpeedFactor * (delayedMicroNutrient-50f)/50f);
	}
   

	/// <summary>
	/// Play and Stop are called only on a change, so calling this every frame does not restart the
	/// particle system.
	/// </summary>
	private void EnableBloodParticles(bool enable)
	{
		if(enable)
		{
			if(!bloodParticlesEnabled)
			{
				bloodCellsEmmiter.Play();
			}
            
			bloodParticlesEnabled = true;
		}
		else
		{
			if(bloodParticlesEnabled)
			{
				bloodCellsEmmiter.Stop();
			}
			
			bloodParticlesEnabled = false;
		}
	}


	/// <summary>
	/// Sets capillary surface pacmans to round(multiplier * 50): 50 below slider 50, falling
	/// linearly toward 5 at 70, 0 from 85; between 70 and 85 the previous multiplier is kept. E.g.
	/// slider 55 gives 1 - 0.9 * 0.25 = 0.775, so 39.
	/// </summary>
	private void ControlPacmanOnCapillary()
	{
		if(delayedMicroNutrient < 50f)
		{
			numPacmansMultiplierBySlider = 1;
		}
		else if(delayedMicroNutrient < 70f)
		{
			percent5070 = (delayedMicroNutrient-50f)/20f;
			numPacmansMultiplierBySlider = 1f-(0.9f*percent5070);
			
		}
		else if(delayedMicroNutrient >= 85f)
		{
			numPacmansMultiplierBySlider = 0;
		}
		
		// Skipped while apoptosis is active so the stop sent in Update holds.
		if(!appoptosisActive)
		{	
			ToKapillareEmitter.SendMessage("EnablePacmansOnSurfaceControl", true);
			ToKapillareEmitter.SendMessage("SetOnSurfaceControlAmount", Mathf.RoundToInt(numPacmansMultiplierBySlider * 50f));
		}
	}
	
	/// <summary>
	/// Current lifetime range of the cell-wall emitter's pacmans; the lifeTime field is shared with
	/// InitGame and FINAL_EXIT_CAPILLARY.
	/// </summary>
	private void SetPacmanMinMaxLiveTime( float minLiveTime, float maxLiveTime)
	{
		lifeTime.x = minLiveTime;
		lifeTime.y = maxLiveTime;
		EmmiterGameObject.SendMessage("SetCurrentLifeTimeRange", lifeTime);
	}

	
	//----------------------
	// Update emitter
	//----------------------
	private void UpdateEmitter(float animTime)
	{
		// Moves the capillary emitter along the fixed path at the given animation time.
		ToKapillareEmitter.transform.position = GetPathPosition(animTime);
	}
	
	//----------------------
	// update Main hole
	//----------------------
	private void UpdateMainHole(float capsulationGradeMainHole)
	{
		// Besides the material, the emitter gets an alpha reference of (1 - grade) * 0.75, e.g.
		// grade 1 gives 0 and grade 0.2 gives 0.6.
		UpdateMainCollagenHole(capsulationGradeMainHole);
		
		val = Mathf.Clamp01(capsulationGradeMainHole);
		collagenAlphaRef = Mathf.Clamp01((1f-val)*gmhScale);
		
		EmmiterGameObject.SendMessage("SetCollagenAlphaRef", collagenAlphaRef);
	}
	
	/// <summary>
	/// Maps grade 0..1 to _fade 0.33..1, e.g. 0.5 gives 0.665; the cutoff stays at 0.4.
	/// </summary>
	private void UpdateMainCollagenHole(float capsulationGradeMainHole)
	{
		val = 0.33f + capsulationGradeMainHole * 0.67f;
		CollagenMainGameObject.renderer.material.SetFloat("_fade",val);
		CollagenMainGameObject.renderer.material.SetFloat("_Cutoff",0.4f); // main hole
	}
	
	//----------------------
	// update Tuch1 Hole
	//----------------------
	private void UpdateTuch1Hole(float capsulationGradeTuch)
	{
		// Cloth _fade equals the grade; the alpha reference is 1 for a grade below 0.01, otherwise
		// 0.5 - grade clamped at 0, e.g. 0.2 gives 0.3. From grade 0.5 the cell-wall emitter is
		// moved onto the cell with its target one unit above.
		val = capsulationGradeTuch;
		CollagenTuch1GameObject.renderer.material.SetFloat("_fade",val);
		
		val = 1f - Mathf.Clamp01(capsulationGradeTuch);
		collagenAlphaRef = Mathf.Clamp01(val-0.5f);
		
		if(val > 0.99f)
		{
			collagenAlphaRef = 1.0f;
		}
		
		EmmiterGameObject.SendMessage("SetCollagenAlphaRef", collagenAlphaRef);
		
		if(capsulationGradeTuch >= (sliderDecidePercentVal*0.01f))
		{
			EmmiterGameObject.transform.position = GetWanderZellePostion();
			EmmiterTargetGameObject.transform.position = EmmiterGameObject.transform.position + Vector3.up; 
		}
	}
	
	private Vector3 posWZ = new Vector3();

	/// <summary>
	/// World position of wanderZelle's mesh bounds centre: the local centre is scaled per axis and
	/// offset by the position from Start, ignoring rotation; e.g. centre (1, 2, 0), scale 2 and
	/// offset (0, 0, 5) give (2, 4, 5). Bounds are recomputed first so they match the current
	/// vertices.
	/// </summary>
	private Vector3 GetWanderZellePostion()
	{
		wanderZelleMesh.RecalculateBounds();
		
		posWZ = wanderZelleMesh.bounds.center;

		posWZ.x *= wanderZelleScale.x;
		posWZ.y *= wanderZelleScale.y;
		posWZ.z *= wanderZelleScale.z;
		
		posWZ.x += wanderZelleOffset.x;
		posWZ.y += wanderZelleOffset.y;
		posWZ.z += wanderZelleOffset.z;
		
		return(posWZ);
	}

	//----------------------
	// ShowDebug
	//----------------------
	void ShowDebug()
	{
		// Writes the main state values to the DebugText object each frame while it exists; alpha
		// is shown scaled to 0..255.
		string s = string.Empty;
		
		GameObject debugObj;
		
		debugObj = GameObject.Find("DebugText");
		if(debugObj)
		{
			s =  s + "\n Slider = " + delayedMicroNutrient;
			s =  s + "\n Pausable Time = " + pausableTime;
			s =  s + "\n Time.time = " + Time.time;
			s =  s + "\n State = " + smMain.state.ToString();
            s = s + "\n AlphaRef = " + (collagenAlphaRef * 255);
			s =  s + "\n capsulationGradeMainHole = " + capsulationGradeMainHole;
			s =  s + "\n capsulationGradeMainCollagen = " + capsulationGradeMainCollagen;
			
			s =  s + "\n capsulationGradeTuch = " + capsulationGradeTuch;
			s =  s + "\n animTime = " + animTime;
			s =  s + "\n debugVal = " + debugVal;
			
			debugObj.guiText.text = s;
		}

	}


	/// <summary>
	/// The path below is stored as consecutive x, y, z triples, one point per 0.5 animation units.
	/// </summary>
	private float pathStep = 0.5f;
	
	private float[] path = {
			-2.380488f,4.902153f,-2.728484f,
			-2.380488f,4.823631f,-2.728484f,
			-2.380911f,4.184235f,-2.728484f,
			-2.435339f,3.831871f,-2.728484f,
			-2.527547f,3.570438f,-2.728484f,
			-2.559931f,3.475769f,-2.728484f,
			-2.586198f,3.465251f,-2.728484f,
			-2.612465f,3.496809f,-2.728484f,
			-2.638732f,3.538884f,-2.728484f,
			-2.787339f,3.601999f,-2.728484f,
			-2.832403f,3.623806f,-2.728484f,
			-2.877468f,3.645614f,-2.728484f,
			-2.907511f,3.678325f,-2.728484f,
			-2.904261f,3.732844f,-2.728484f,
			-2.934304f,3.732844f,-2.728484f,
			-2.949326f,3.754651f,-2.728484f,
			-2.964348f,3.776458f,-2.728484f,
			-2.994391f,3.787362f,-2.728484f,
			-3.009413f,3.798265f,-2.728484f,
			-3.051228f,3.820073f,-2.728484f,
			-3.108064f,3.831125f,-2.728484f,
			-3.317725f,3.886380f,-2.728484f,
			-3.422555f,3.853227f,-2.728484f,
			-3.521509f,3.786805f,-2.728484f,
			-3.417456f,3.687454f,-2.728484f,
			-3.417456f,3.205788f,-2.728484f,
			-3.417456f,3.09725f,-2.728484f,
			-3.417456f,2.967006f,-2.728484f,
			-3.417456f,2.901883f,-2.728484f,
			-3.417456f,2.739077f,-2.728484f,
			-3.417456f,2.652246f,-2.728484f,
			-3.417456f,2.619686f,-2.728484f,
			-3.417456f,2.619686f,-2.769894f,
			-3.417456f,2.619686f,-2.873681f,
			-3.417456f,2.619686f,-2.915091f,
			-2.890383f,2.71737f,-3.085239f,
			-2.890383f,2.71737f,-3.193009f,
			-2.890383f,2.71737f,-3.329712f,
			-2.890383f,2.71737f,-3.563827f,
			-2.890383f,2.71737f,-4.001269f,
			-2.890383f,2.71737f,-4.752835f,
			-2.890383f,2.71737f,-5.722718f,
			-3.162516f,2.71737f,-7.054485f,
			-3.162516f,2.71737f,-8.431102f,
			-3.162516f,2.71737f,-9.778661f,
			-3.162516f,2.632494f,-11.1281f,
			-3.336535f,2.411815f,-12.84858f,
			-3.361639f,1.985637f,-14.40186f,
			-3.389021f,1.365738f,-16.34794f,
			-3.348282f,0.5169048f,-18.47347f,
			-3.348282f,-0.847831f,-21.4186f,
			-3.348282f,-2.338015f,-24.79553f,
			-3.348282f,-2.338015f,-25.20335f,
			-3.348282f,-2.338015f,-25.9021f,
			-3.348282f,-2.338015f,-26.54266f,
			-3.348282f,-2.338015f,-26.97891f,
			-3.348282f,-2.338015f,-27.24062f,
			-3.348282f,-2.338015f,-27.70662f,
			-3.348282f,-2.338015f,-28.1721f,
			-3.348282f,-2.338015f,-28.78344f,
			-3.348282f,-2.338015f,-30.12276f,
			-3.348282f,-2.338015f,-30.12276f,
			-3.348282f,-2.338015f,-30.12276f,
			-3.348282f,-2.338015f,-30.12276f
	};	
	
	/// <summary>
	/// Each call made while lastScene is MAIN finds the twelve GUI objects again and captures their
	/// active flags; entering the intermezzo hides them, activates INTERMEZZO and renders only its
	/// layer; returning restores flags and culling mask and deactivates INTERMEZZO.
	/// </summary>
	void SwitchToScene(SCENESELECT scene)
	{
        int i;

        if (lastScene == SCENESELECT.MAIN)
        {
            GuiElements = new GameObject[12];
            GuiElementsActiveState = new bool[GuiElements.Length];
            GuiElements[0] = GameObject.Find("pfeil_Li");
            GuiElements[1] = GameObject.Find("pfeil_RE");
            GuiElements[2] = GameObject.Find("positionIndicator");
            GuiElements[3] = GameObject.Find("wischSelektor");
            GuiElements[4] = GameObject.Find("Slider_Betablocker");
            GuiElements[5] = GameObject.Find("Slider_Chemotherapy");
            GuiElements[6] = GameObject.Find("Slider_Diuretica");
            GuiElements[7] = GameObject.Find("Slider_Micro_Nutrients");
            GuiElements[8] = GameObject.Find("Switcher_Arteriosclerosis");
            GuiElements[9] = GameObject.Find("ValueBox_VitamineSaturation");
            GuiElements[10] = GameObject.Find("ValueBox_Water_Economy");
            GuiElements[11] = GameObject.Find("Switcher_Micro_Nutrients");

            for (i = 0; i < GuiElements.Length; i++)
            {
                if (GuiElements[i])
                {
                    GuiElementsActiveState[i] = GuiElements[i].active;
                }
            }
        }
		

		if(scene == SCENESELECT.MAIN)
		{
            if (intermezzoGameObject)
            {
                intermezzoGameObject.SetActiveRecursively(false);
            }


            // Flags are restored only when coming from the intermezzo, so a MAIN-to-MAIN call just
            // recaptures them.
            if (lastScene == SCENESELECT.COLLAGENASE)
            {
                for (i = 0; i < GuiElements.Length; i++)
                {
                    if (GuiElements[i])
                    {
                        GuiElements[i].active = GuiElementsActiveState[i];
                    }
                }
            }


            MainCamera.cullingMask = MainCameraCullingMask;

		}
		
		if(scene == SCENESELECT.COLLAGENASE)
		{
            for (i = 0; i < GuiElements.Length; i++)
            {
                if (GuiElements[i])
                {
                    GuiElements[i].active = false;
                }
            }

            
            if (intermezzoGameObject)
            {
                intermezzoGameObject.SetActiveRecursively(true);
            }

            MainCamera.cullingMask = 1 << IntermezzoCameraCullingLayer;

            resVector.x = -33.8f;
            resVector.y = -81.4f;
            resVector.z = 31.946f;
		}
		
		lastScene = scene;
	}

    bool collagenaseFinished = false;

	/// <summary>
	/// Stores a finished flag; RUN_INTERMEZZO clears it on entry.
	/// </summary>
	void CollagenaseFinished(bool finished)
	{
		collagenaseFinished = finished;
	}
	
	Vector3 resVector = new Vector3();
	Quaternion resQuaternion = new Quaternion();
	
	int pathIdx = 0;
	float delta = 0;

	/// <summary>
	/// Linear interpolation between path points: the index is floor(time / 0.5) and the fraction
	/// the remainder; e.g. time 1.25 gives point 2 with fraction 0.5, halfway to point 3. Callers
	/// pass animation times from 0 to Stay1_Time.
	/// </summary>
	Vector3 GetPathPosition(float time)
	{
		pathIdx = Mathf.FloorToInt(time/pathStep);
		delta = ((time/pathStep) - pathIdx);
		
		pathIdx *= 3;
		
		if(pathIdx < 0)
		{
			pathIdx = 0;
		}
		
		if(pathIdx >= (path.Length - 3))
		{
			pathIdx = path.Length - 3;
		}
		
		
		resVector.x = path[pathIdx+0] + delta * (path[pathIdx+3] - path[pathIdx+0]);
		resVector.y = path[pathIdx+1] + delta * (path[pathIdx+3+1] - path[pathIdx+1]);
		resVector.z = path[pathIdx+2] + delta * (path[pathIdx+3+2] - path[pathIdx+2]);
		
		return(resVector);
	}
	
	Vector3 GetPathDirection(float time)
	{
		if(time <= 4)
		{
			resVector.x = -0.71f;
			resVector.y = -0.71f;
			resVector.z = 0;
		}
		else
		{
			resVector.x = -0.71f;
			resVector.y = 0.71f;
			resVector.z = 0;
		}
		
		return(resVector);
	}
	
	
	
	/// <summary>
	/// Consumes the request, so each press yields true at most once.
	/// </summary>
	bool IsZoomMarkerPressed()
	{
		if(zoomMarkerPressedReceived)
		{
			zoomMarkerPressedReceived = false;
			return(true);
		}

		zoomMarkerPressedReceived = false;
		return(false);
	}
	
	/// <summary>
	/// Shows the marker from start until end and hides it from end on; before start it is left as
	/// it is.
	/// </summary>
	private void DisplayMarkerFromTimeToTime(cMarker obj, float time, float start, float end)
	{
		if(time >= end)
		{
			DisplayMarker(obj, false, false);
		}
		else if(time >= start)
		{
			DisplayMarker(obj, true, false);
		}
	}
	
	/// <summary>
	/// isDisplaying caches the last requested state so DisplayMarker only writes the Marker
	/// component on a change.
	/// </summary>
	private class cMarker
	{
		public GameObject marker = null;
		public bool isDisplaying = false; 
		public bool isActive = false;
	}
	
	/// <summary>
	/// Showing sets the Marker component's close flag to false, hiding sets it to true; a marker
	/// without an object is skipped.
	/// </summary>
	private void DisplayMarker(cMarker obj, bool displayIt, bool force = false)
	{
		if(obj.marker)
		{
			if(force || displayIt != obj.isDisplaying)
			{
				if(displayIt)
				{
					obj.marker.GetComponent<Marker>().close = false;
				}
				else
				{
					obj.marker.GetComponent<Marker>().close = true;
				}
				obj.isDisplaying = displayIt;
			}
		}
	
	}
	
	/// <summary>
	/// Activates or deactivates the zoom marker object itself, unlike DisplayMarker, which only
	/// sets its close flag.
	/// </summary>
	private void EnableMarkerObject(bool enable)
	{
		if(zoomMarker.marker)
		{
			zoomMarker.marker.active = enable;
		}
	}
	
	
	private bool showMarkerEnableDelayedRequest = false;
	private bool showMarkerEnableDelayedRequestBool = false;
	private float showMarkerEnableDelayedTime = 0f;
	/// <summary>
	/// Queues an activation change due a given amount of pausable time later; a new call replaces a
	/// pending one.
	/// </summary>
	private void EnableMarkerObjectDelayed(bool enable, float time)
	{
		showMarkerEnableDelayedRequest = true;
		showMarkerEnableDelayedRequestBool = enable;
		showMarkerEnableDelayedTime = pausableTime + time;
	}
	
	/// <summary>
	/// Applies the queued change once the clock reaches its time; the clock stops while paused, and
	/// so does the wait.
	/// </summary>
	private void HandleEnableMarkerObjectDelayed()
	{
		if(showMarkerEnableDelayedRequest)
		{
			if(pausableTime >= showMarkerEnableDelayedTime)
			{
				if(zoomMarker.marker)
				{
					zoomMarker.marker.active = showMarkerEnableDelayedRequestBool;
				}
				
				showMarkerEnableDelayedRequest = false;
			}
		}
	}


    /// <summary>
    /// Another way to raise the zoom request; unlike ZoomMarkerActivate it captures no camera
    /// values.
    /// </summary>
    private void ZoomMarkerPressed(bool pressed)
    {
        zoomMarkerPressedReceived = true;
    }

    //--------------------
    // Handler for CSInterface
    //--------------------
   void ZoomMarkerVisibilityChanged(int val)
   {
	   // Values other than 0, 1 and 2 leave the mode unchanged.
	   switch(val)
	   {
		case 0:
		   zoomMarkerMode = ZOOMMAKERMODE.SHOW;
		   break;
		case 1:
		   zoomMarkerMode = ZOOMMAKERMODE.HIDE;
		   break;
		   
		case 2:
		   zoomMarkerMode = ZOOMMAKERMODE.SHOWALL;
		   break;
	   }
	   
   }
   
   /// <summary>
   /// Stops spawning on both emitters and switches smMain to CHEMO_PAUSE_MODE, where StateMachine
   /// only holds the cell and finishes the division animation.
   /// </summary>
   void ControlWanderzelleSetChemoMode(bool enable)
	{
		ToKapillareEmitter.SendMessage("SetDoSpawn", false);
		ToKapillareEmitter.SendMessage("SetDoSpawnLysin", false);

		EmmiterGameObject.SendMessage("SetDoSpawn", false);
		
		SetNextState(smMain, SMSTATE.CHEMO_PAUSE_MODE);
	}

}
