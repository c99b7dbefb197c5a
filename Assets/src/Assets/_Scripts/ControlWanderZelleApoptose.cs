/*
 * Runs a timed cell sequence in a Unity scene: each frame it advances a pausable clock, lets the
 * micronutrient buffer steer encapsulation values, and steps a state machine that plays
 * point-cache animations, moves emitters along a fixed path and fades materials through their
 * "_fade" property. Update drives everything in a fixed order: HandlePausing, then
 * InteractiveLogic (skipped while intermezzoEnabled), then StateMachine, then HandleDebug. Both
 * logic methods read and write the same fields: smMain, animTime, slider, the capsulation grades
 * and the scratch fields val and lifeTime. The other scene objects are controlled only through
 * SendMessage calls. Start must run before the START state's entry calls InitGame, because
 * InitGame uses the objects that Start looks up.
 */
using UnityEngine;

public class ControlWanderZelleApoptose : MonoBehaviour {

	/// <summary>
	/// Only MAIN is ever passed to SwitchToScene in this class; the value stored in lastScene
	/// decides whether the GUI objects are collected again.
	/// </summary>
	private enum SCENESELECT{
		MAIN,
		COLLAGENASE,
	}
	
	
	/// <summary>
	/// Order matters: InteractiveLogic casts the state to int and treats every member declared
	/// after MOVE_TO_POS1 as later in the sequence, so inserting or reordering members changes that
	/// test. States with no case in StateMachine leave it idle.
	/// </summary>
	private enum SMSTATE
	{
		DEBUG,
		START,
		AFTER_ZELLTEILUNG,
		EMMIT_PACMANS,
		OPEN_HOLE,
		STOP_EMITTING_PACMANS,
		MOVE_TO_POS1,
		FADEIN_ZELLTUCH1,
		EMMIT_PACMANS_TO_CAPILARE,
		ZOOM_TO_INTERMEZZO,
		FADE_TO_INTERMEZZO,
		RUN_INTERMEZZO,
		FADE_TO_MAIN,
		ENTER_CAPILLARY,
		FINAL_EXIT_CAPILLARY,
		LEERLAUF,
		ENCAPSULATE_CANCERBLOCK,
		CHEMO_PAUSE_MODE
	}
	
	
	/// <summary>
	/// Per-machine timing: state is the current state, and stateOld is what OnEnterState last saw.
	/// The three times are absolute clock values set on entry.
	/// </summary>
	private class cStateMachine
	{
		public SMSTATE state ;
		public SMSTATE stateOld ;
		public float startActionTime ;
		public float endActionTime ;
		/// <summary>
		/// OnExitState compares against this, so each state's entry block must set it in the same
		/// time base that the state later passes in.
		/// </summary>
		public float endStateTime ;
	}
	

    /// <summary>
    /// When true, the debug text object is deactivated in Start, ShowDebug is skipped and state
    /// changes are not logged.
    /// </summary>
    public bool finalRelease = false;

	public float speed = 1.0f ;
    /// <summary>
    /// Holding LeftShift multiplies the clock rate by this value; releasing it restores 1.
    /// </summary>
    public float turboFactor = 8.0f;
    private float turbo = 1.0f;
	/// <summary>
	/// Spawn numbers are scaled by the buffer percentage in InteractiveLogic; for example, 100 with
	/// buffer 8 gives 8 micronutrients.
	/// </summary>
	public int maxSpawnMicronutrient = 100 ;
	public int pacmanSpawnActive = 40;
	public int pacmanSpawnPassive = 1;
	public int pacmanSpawnMultiplier = 40;
	public int maxSpawnLysin = 10;
    /// <summary>
    /// Starts at -1 so that the first Update always forwards buffer.buffer to micronutrientSender.
    /// </summary>
    private float tempMicronutrients = -1.0f;
	public float InitialcapsulationGradeMainCollagen = 0.667f;
	/// <summary>
	/// Lower clamp for capsulationGradeMainCollagen; InteractiveLogic never lets the grade go below
	/// it.
	/// </summary>
	public float minCapsulationGradeMainCollagen = 0.08f ;
	public float Stay1_Time = 8.1f ;			// Trigger, Trigger+8
	public float Stay2_Time = 17.0f ;			// Trigger+8, Trigger+9

	/// <summary>
	/// Animation time at which FINAL_EXIT_CAPILLARY ends; Stay1_Time and Stay2_Time mark the ends
	/// of MOVE_TO_POS1 and ENTER_CAPILLARY on the same timeline.
	/// </summary>
	public float Stay3_Time = 23.5f ;		
	public float WanderzelleEmitterTargetOffset = 1.0f;
	/// <summary>
	/// Scales CalcCapsulationSpeedFromSlider; with 0.5 the result spans -0.5 to +0.5.
	/// </summary>
	public float CapsulationSpeedFactor = 0.5f ;
	public int collisionLayerNr = 13;
	private float microNutrient;
	public int IntermezzoCameraCullingLayer = 14;
	/// <summary>
	/// Overwritten at the start of every Update with either 0 or 100, so the inspector value only
	/// matters before the first frame.
	/// </summary>
	public float slider = 8.0f;
	public GameObject wanderZelleGameObject ;
	public GameObject cellTeilung0GameObject ;
	public GameObject cellTeilung1GameObject ;
	public GameObject cellTeilung2GameObject ;	
	public GameObject CollagenMainGameObject1 ;			// Outside capsule
	public GameObject CollagenMainGameObject2 ;			// Inside capsule
	/// <summary>
	/// Read only by UpdateMainCollagen, which reacts when this value moves away from zero or back
	/// to zero.
	/// </summary>
	public float collagenBlend = 0.0f ;
	public GameObject EmmiterGameObject ;
	public GameObject EmmiterTargetGameObject ;
	public GameObject EmmiterRegulatedGameObject ;
	public GameObject CollagenTuch1GameObject ;
	public GameObject CapillareLochGameObject ;
	public GameObject ToKapillareEmitter;
	public GameObject BloodCellsEmmiterGameObject;
	public GameObject EmmiterNurtientGameObject;
	public float fadeTime = 1.0f;
	public Material materialWanderzelleSolid ;
	public Material materialWanderzelleTransparent ;
	/// <summary>
	/// Animation time at which the cell-division caches are finished; START treats reaching it as
	/// the end of the division.
	/// </summary>
	private float zellteilungTime1 = 6.4f ;
	
	/// <summary>
	/// Converts real elapsed time into animation time in the capillary states; it is set on entry
	/// as a constant divided by speed.
	/// </summary>
	private float timeScale = 1.0f;
	MegaPointCache[] cells;
	MegaPointCache[] cellsTeilung0;
	MegaPointCache[] cellsTeilung1;
	MegaPointCache[] cellsTeilung2;

	/// <summary>
	/// Advances only while not paused and is scaled by speed and turbo; every state timer is
	/// measured against it.
	/// </summary>
	private float pausableTime;
	private float pausableTimeOld;
	private Mesh wanderZelleMesh;
	private Vector3 wanderZelleScale;
	private Vector3 wanderZelleOffset;
	private Vector3 EmitterTargetOrgPos;
	private Vector3 InitialEmitterCellPos;
	private	Vector3 EmitterTargetVector ;
	private ParticleSystem bloodCellsEmmiter;
	float lastCollagenBlend ;
	bool bloodParticlesEnabled = true;
	/// <summary>
	/// Collagen grade that moves toward slider/100 each frame; START keeps it at or above
	/// minCapsulationGradeMainCollagen.
	/// </summary>
	float capsulationGradeMainCollagen ;
	/// <summary>
	/// Hole grade that OPEN_HOLE lowers toward 0 and InteractiveLogic later raises toward
	/// slider/100.
	/// </summary>
	float capsulationGradeMainHole ;
	float capsulationSpeedMain  ;
		
	float capsulationGradeTuch  ;
	float capsulationSpeedTuch  ;
	float gmhScale = 0.75f;
	cStateMachine smMain ;
	float collagenAlphaRef;
	public GameObject debugGameObject ;
	public float myAnimTime ;
	float debugVal ;
	public Texture2D holeMapMain ;
	public Texture2D holeMapTuch1 ;
	public Texture2D holeMapTuch2 ;
	/// <summary>
	/// Passed to the emitters in place of a hole map or collision object to clear them.
	/// </summary>
	Texture2D nullMap ;
	GameObject nullGameObject ;
	public ValueBuffer buffer ;
	public GameObject micronutrientSender;
	
	Camera MainCamera ;
	int MainCameraCullingMask ;
	GameObject zoomMarkerGameObject ;
	GameObject screenFaderGameObject ;
	bool intermezzoEnabled ;
	bool intermezzoAlreadyShown ;
	GameObject[] GuiElements;
	bool[] GuiElementsActiveState ;
	SCENESELECT lastScene ;
	
	Vector3 StartCameraPosition ;
	Quaternion StartCameraRotation ;
	Vector3 EndCameraPosition ;
	Quaternion EndCameraRotation ;
	public bool doPause = false ;
	Mesh tempMesh;
	
	bool death = false;


	void Start () 
	{
		// Scene objects are looked up by exact name; GameObject.Find returns null for a missing or
		// inactive object, and the dereferences below would then throw.
		wanderZelleGameObject = GameObject.Find("wanderzelle_07");
		cellTeilung0GameObject = GameObject.Find("K_02_013");
		cellTeilung1GameObject = GameObject.Find("K_02_017");
		cellTeilung2GameObject = GameObject.Find("K_02_018");
		
		EmmiterGameObject = GameObject.Find("Emmiter");
		EmmiterTargetGameObject = GameObject.Find("EmmiterTarget");
		EmitterTargetOrgPos = EmmiterTargetGameObject.transform.position ;
		EmmiterRegulatedGameObject = GameObject.Find("EmmiterRegulated");
		EmmiterNurtientGameObject = GameObject.Find("EmmiterNurtient");
		CollagenTuch1GameObject = GameObject.Find("CollagenTuch1");
		CollagenTuch1GameObject.renderer.enabled = true;
		CollagenTuch1GameObject.layer = 0;

		CapillareLochGameObject = GameObject.Find ("kappilare_loch");
		ToKapillareEmitter = GameObject.Find("ToKapillareEmitter");
		ToKapillareEmitter.renderer.enabled = false;
		
		BloodCellsEmmiterGameObject = GameObject.Find("Rote Erythrozyt Main");
		bloodCellsEmmiter = BloodCellsEmmiterGameObject.GetComponent<ParticleSystem>() ;
		
		cells = wanderZelleGameObject.GetComponentsInChildren<MegaPointCache>();
		cellsTeilung0 = cellTeilung0GameObject.GetComponentsInChildren<MegaPointCache>() ;
		cellsTeilung1 = cellTeilung1GameObject.GetComponentsInChildren<MegaPointCache>() ;
		cellsTeilung2 = cellTeilung2GameObject.GetComponentsInChildren<MegaPointCache>() ;
		
		wanderZelleMesh = wanderZelleGameObject.GetComponent<MeshFilter>().sharedMesh ;
		// Scale and position are captured once; GetWanderZellePostion uses these fixed values
		// rather than the current transform.
		wanderZelleScale = wanderZelleGameObject.transform.localScale;
		wanderZelleOffset = wanderZelleGameObject.transform.position ;
		
		// The emitter starts at the centre of the wander cell mesh, and InitGame restores this
		// position on every restart.
		InitialEmitterCellPos = GetWanderZellePostion() ;
		EmmiterGameObject.transform.position	=	InitialEmitterCellPos;
		
		capsulationGradeMainCollagen = InitialcapsulationGradeMainCollagen ;
		capsulationGradeMainHole = 1.0f;
		capsulationGradeTuch = 0.0f ;
		
		MainCamera = Camera.main ;
		MainCameraCullingMask = MainCamera.cullingMask;
		zoomMarkerGameObject = GameObject.Find("_SceneController");
		screenFaderGameObject = GameObject.Find("Screen Fader");
		
        // The debug text object must exist when finalRelease is set, otherwise this call throws.
        if (finalRelease)
        {
            GameObject debugTextObj = GameObject.Find("DebugText");
            debugTextObj.SetActiveRecursively(false);
        }
		smMain = new cStateMachine();
		InitStateMachine(smMain);
        // Starting buffer value, which is the same value Reset uses.
        buffer.buffer = 8;
        pausableTime = 0.0f;
        doPause = false;
	}
	
	
	/// <summary>
	/// Runs on each entry into START. It puts the emitters, materials, renderers and division
	/// caches back to their opening configuration, so that a restart from FINAL_EXIT_CAPILLARY,
	/// Escape or Reset repeats the sequence. SendMessage with default options logs an error when
	/// the target has no matching receiver.
	/// </summary>
	void InitGame()
	{
		microNutrient = 0.0f;
	
		 intermezzoEnabled = false ;
		animTime = 0.0f;

		EmmiterNurtientGameObject.SendMessage("SetScene", 2);
		
		// Applies the current hole and collagen grades to the materials and emitters before
		// anything else is reset.
		UpdateMainHole(capsulationGradeMainHole) ;
		UpdateMainCollagen(capsulationGradeMainCollagen);
		
		SpawnPacmans(false);
		SetPacmanMinMaxLiveTime(10.0f,20.0f);

		EmmiterGameObject.SendMessage("SetSpeed", 0.5f);
		EmmiterGameObject.SendMessage("SetNumSimultanousPacmans", 20);
		EmmiterGameObject.SendMessage("SetSpawnAngle", 120.0f);
		EmmiterGameObject.SendMessage("SetCollisionInvertedRange", 10.0f);
		EmmiterGameObject.transform.position = InitialEmitterCellPos ;
		EmmiterTargetGameObject.transform.position	= EmitterTargetOrgPos;

		EmmiterRegulatedGameObject.SendMessage("SetOnSurfaceControlAmount", 500);
		EmmiterRegulatedGameObject.SendMessage("EnablePacmansOnSurfaceControl", true);

		EnableBloodParticles(true);
		
		lifeTime.x = 10.0f;
		lifeTime.y = 20.0f;
		EmmiterGameObject.SendMessage("SetLifeTimeRange", lifeTime);
		EmmiterGameObject.SendMessage("SetHoleMap", holeMapMain);
		
		CollagenTuch1GameObject.renderer.material.SetFloat("_fade",0.0f);
		
		CapillareLochGameObject.renderer.material.SetFloat("_fade",0.0f);
		ToKapillareEmitter.SendMessage("SetDoSpawn",false);
		ToKapillareEmitter.SendMessage("SetDoSpawnLysin",false);
		
		
		wanderZelleGameObject.renderer.material = materialWanderzelleSolid;
		cellTeilung0GameObject.renderer.enabled = true;
		cellTeilung1GameObject.renderer.enabled = true;
		cellTeilung2GameObject.renderer.enabled = true; 
		
		
		
		// Bounds of the three shared division meshes are recomputed so that culling matches their
		// current vertices.
		tempMesh = cellTeilung0GameObject.GetComponent<MeshFilter>().sharedMesh;
		tempMesh.RecalculateBounds();
		tempMesh = cellTeilung1GameObject.GetComponent<MeshFilter>().sharedMesh;
		tempMesh.RecalculateBounds();
		tempMesh = cellTeilung2GameObject.GetComponent<MeshFilter>().sharedMesh;
		tempMesh.RecalculateBounds();
		
		// Sets the caches to time 0 and then switches animation off, so the wander cell rests on
		// its first frame.
		setAnimTime(0.0f,cells,true);
		setAnimTime(0.0f,cells,false);
		
		SwitchToScene(SCENESELECT.MAIN);
		
		screenFaderGameObject.SetActiveRecursively(false);
		zoomMarkerGameObject.SendMessage("ShowMarker", false);
		showMarkerEnabled = false;
		intermezzoAlreadyShown = false;	
		// Hole grade goes back to 1, which makes UpdateMainCollagenHole produce a _fade of 1 and
		// UpdateMainHole produce an alpha reference of 0.
		capsulationGradeMainHole = 1.0f;

		
		CollagenMainGameObject1.renderer.material.SetFloat("_fade",1.0f);
		CollagenMainGameObject2.renderer.material.SetFloat("_fade",1.0f);
	}


	/// <summary>
	/// Once set, MOVE_TO_POS1 stops advancing, EMMIT_PACMANS_TO_CAPILARE ends in LEERLAUF,
	/// FINAL_EXIT_CAPILLARY no longer restarts, slider is forced to 100 and the regulated surface
	/// amount drops to 0. Reset clears it.
	/// </summary>
	public void SetDeath()
	{
		death = true;
	}
	
	float val ;
	int ival;
	Vector2 lifeTime;
	float startcapsulationGrade ;
	float animTime;
	Color color ;
	float zellteilungStartTime;
	float zellteilungEndTime;
	
	
	bool tuchVisible = false;
	private float trueTime;
	
	// Update is called once per frame
	void Update() 
	{
		// Slider becomes binary: 100 when the buffer reaches CFG.optimalLevel×100 or death is set,
		// otherwise 0. For instance, if optimalLevel were 0.6, a buffer of 59 gives 0 and 60 gives
		// 100.
		slider = (buffer.buffer >= CFG.optimalLevel * 100f || death)  ? 100 : 0;
		
		HandlePausing();
		
		// The old value is kept so that both logic methods receive this frame's step; when paused
		// the step is 0 and every timer freezes.
		pausableTimeOld = pausableTime ;
		if (doPause == false)
		{
            pausableTime += Time.deltaTime * speed * turbo; 
        }
		if (intermezzoEnabled == false)
		{
			// Runs before StateMachine so that a state change it makes, such as entering
			// ENCAPSULATE_CANCERBLOCK, is handled by the state machine in the same frame.
			InteractiveLogic(pausableTime,pausableTime-pausableTimeOld);
		}
		StateMachine (smMain, pausableTime, pausableTime-pausableTimeOld ) ;	
		
		
		HandleDebug();
		
		// Forwards the buffer only when it changes, avoiding a SendMessage every frame.
		if (tempMicronutrients != buffer.buffer)
		{
			tempMicronutrients = buffer.buffer;
			micronutrientSender.SendMessage("setValue", buffer.buffer);
		}
	}
	
	
	/// <summary>
	/// Mirrors the static ValueBuffer.doPause flag and notifies every emitter only on a change; the
	/// clock in Update stops through the same doPause field.
	/// </summary>
	void HandlePausing()
	{
		if (doPause != ValueBuffer.doPause) {
			doPause = ValueBuffer.doPause;
			EmmiterGameObject.SendMessage ("setPause", doPause);
			EmmiterRegulatedGameObject.SendMessage ("setPause", doPause);
			EmmiterRegulatedGameObject.SendMessage ("MakePause", doPause);
			EmmiterNurtientGameObject.SendMessage ("setPause", doPause);
			ToKapillareEmitter.SendMessage ("setPause", doPause);
			ToKapillareEmitter.SendMessage ("LysinSetPause", doPause);
		}
	}
	
	void HandleDebug()
	{
		if (!finalRelease) {
			ShowDebug ();
		}
		
		if (Input.GetKeyDown (KeyCode.LeftShift)) {
			turbo = turboFactor;
		}
		
		if (Input.GetKeyUp (KeyCode.LeftShift)) {
			turbo = 1;
		}
		
		// Restarts the sequence from any state except START itself. Because OnEnterState sees no
		// change there, pressing Escape during START does not rerun InitGame.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			SetNextState (smMain, SMSTATE.START);
		}
	}
	
	
	private void InitStateMachine(cStateMachine sm)
	{
		sm.state	=	SMSTATE.START ;
		// A value that matches no member, so the first OnEnterState call for START reports an
		// entry and InitGame runs.
		sm.stateOld =	(SMSTATE)10000 ;
		sm.startActionTime = 0.0f ;
		sm.endActionTime	= 0.0f ;
		sm.endStateTime 	= 0.0f ;
	}
	
	
	/// <summary>
	/// Returns true exactly once after each change of state and records the state, so it must be
	/// called once per frame at the top of a state's case. Setting the state to the one it already
	/// holds does not count as a new entry.
	/// </summary>
	private bool OnEnterState(cStateMachine sm)
	
	{
		if (sm.state == sm.stateOld)
			return false ;
		sm.stateOld = sm.state;
			return true ;	
	}
	
	
	/// <summary>
	/// True once the given time reaches endStateTime; OPEN_HOLE never sets that time and exits on
	/// its grade instead.
	/// </summary>
	private bool OnExitState(cStateMachine sm, float time)
	{
		if ( time >= sm.endStateTime)
			return true ;	
		return false ;
	}
	
	
	private void SetNextState(cStateMachine sm, SMSTATE newState)
	{
		sm.state = newState;
		if (!finalRelease)
			Debug.Log(" NEW STATE = " + sm.state.ToString());
	}
	
	
	/// <summary>
	/// Clamped progress through the action window; for example, a window from 2 to 6 gives 0.25 at
	/// time 3.
	/// </summary>
	private float Calc_t_Parameter(cStateMachine sm, float time)
	{
		return 	Mathf.Clamp01((time	- sm.startActionTime) / (sm.endActionTime - sm.startActionTime)) ;
	}
	
	/// <summary>
	/// Restores the buffer and death flag and jumps to START. Both clocks are zeroed so the new
	/// START entry measures from 0, and KillAll clears the capillary emitter's spawns.
	/// </summary>
	public void Reset()
	{
		buffer.buffer = 8;
		death = false;
		SetNextState(smMain,SMSTATE.START);
		ToKapillareEmitter.SendMessage("KillAll");
		animTime = 0.0f;
		pausableTime = 0;
	}
		
	void StateMachine(cStateMachine sm, float time, float deltaTime)
	{	
		// Removes speed but not turbo from the clock; for example, with speed 2 a clock of 10
		// gives 5. Only EMMIT_PACMANS_TO_CAPILARE times itself with this value.
		trueTime = time / speed;	
	
		switch(sm.state)
		{
		// Loops the division animation on its own: it starts at animation time 3 and resets the
		// clock once it passes 6.2.
		case SMSTATE.DEBUG:
			CollagenTuch1GameObject.renderer.material.SetFloat("_fade",0.0f);
			
			setAnimTime(0.0f,cells,true);
			wanderZelleGameObject.renderer.enabled = false;
			animTime = 3.0f + time ;
			if (animTime >= 4.93f)
				animTime += 0.05f;
			setAnimTimeZellteiler(animTime,true);			
			
			if (animTime > 6.20f)
				pausableTime = 0.0f;
			break ;	
			
		case SMSTATE.START:
			if (OnEnterState(sm))
			{
				InitGame();
				// The division window lasts 6.4×0.33 = 2.112 time units, followed by a 0.5 hold.
				// The start and end are stored so that ENCAPSULATE_CANCERBLOCK and
				// CHEMO_PAUSE_MODE can replay the same timing.
				sm.startActionTime = time;
				sm.endActionTime		= sm.startActionTime + zellteilungTime1 * 0.33f ;
				sm.endStateTime		= sm.endActionTime + 0.5f ;
				zellteilungStartTime = sm.startActionTime;
				zellteilungEndTime = sm.endActionTime;
				
				SpawnPacmans(false);				
				wanderZelleGameObject.renderer.enabled = false ;			
				
			}
			if (time < sm.endActionTime )
			{
				// Dividing by 0.33 maps the window onto animation time 0 to 6.4; for example,
				// 1.056 units after entry gives 3.2.
				animTime = (time - sm.startActionTime) / 0.33f ;
			}
			else
			{
				animTime = zellteilungTime1 ;
			}
			// From 4.93 on, animation time is shifted 0.05 ahead, and DEBUG applies the same
			// shift.
			if (animTime >= 4.93f)   
				animTime += 0.05f ;
			setAnimTimeZellteiler(animTime,true);
			
			// The wander cell appears only when the division caches reach their final frame.
			if (animTime >= zellteilungTime1)
				wanderZelleGameObject.renderer.enabled = true ;
			
			setAnimTime(0.0f,cells,true);
			
			if (OnExitState(sm, time))
			{
				SetNextState(sm,SMSTATE.AFTER_ZELLTEILUNG) ;
			}
			break ;
			
			
		case SMSTATE.AFTER_ZELLTEILUNG:
			if (OnEnterState(sm))
			{
				
				sm.startActionTime 	= time;
				sm.endStateTime			= time + 0.5f ;
				
				SpawnPacmans(false);
				wanderZelleGameObject.renderer.enabled = true ;
				wanderZelleMesh.RecalculateBounds() ;
			}
			// Fades the third division object out over 0.5. Past the window the helper returns -1,
			// which would give 2, and the exit branch overwrites that with 1 in the same frame.
			cellTeilung2GameObject.renderer.material.SetFloat("_fade", 1.0f - Calc_t_ParameterOfTimeWindow(time, sm.startActionTime, sm.endStateTime));
			
			setAnimTime(0.0f,cells,true);
			setAnimTimeZellteiler(zellteilungTime1,true);
			
			if (OnExitState(sm, time))
			{
				cellTeilung2GameObject.renderer.material.SetFloat("_fade", 1.0f);
				cellTeilung2GameObject.renderer.enabled = false ;
				wanderZelleGameObject.renderer.enabled = true ;
				// A hole grade above 0.1 still needs opening; at or below it, the pacman states
				// are skipped.
				if (capsulationGradeMainHole > 0.1f)
				{
					SetNextState(sm,SMSTATE.EMMIT_PACMANS );
				}
				else
				{
					SetNextState(sm,SMSTATE.MOVE_TO_POS1 );	
				}		
			}
			break ;
			
			
			
		case SMSTATE.EMMIT_PACMANS:
			if (OnEnterState(sm))
			{
				sm.endStateTime			= time + 3.0f ;
				SpawnPacmans(true);
				
			}
			// With slider 0 this gives 20 simultaneous pacmans, and with slider 100 it gives none.
			val = ((100 - slider) * 0.01f) ;
			EmmiterGameObject.SendMessage("SetNumSimultanousPacmans", Mathf.RoundToInt(20.0f * val));
			
			setAnimTime(0.0f,cells,true);
			setAnimTimeZellteiler(zellteilungTime1,true);
			
			if (OnExitState(sm, time))
			{
				SetNextState(sm,SMSTATE.OPEN_HOLE) ;
			}
			break ;		
			
		case SMSTATE.OPEN_HOLE:
			val = ((100 - slider) * 0.01f) ;
			EmmiterGameObject.SendMessage("SetNumSimultanousPacmans", Mathf.RoundToInt(20.0f * val));
			// No entry block and no timer: the grade falls by 0.5 per time unit, so going from 1
			// to 0.01 takes about 1.98 units.
			capsulationGradeMainHole -= (0.5f * deltaTime) ;
			capsulationGradeMainHole = Mathf.Clamp(capsulationGradeMainHole, 0.0f,1.0f);
			UpdateMainHole(capsulationGradeMainHole) ;
			
			setAnimTime(0.0f,cells,true);
			setAnimTimeZellteiler(zellteilungTime1,true);
			
			if(capsulationGradeMainHole <= 0.01f)
			{
				SetNextState(sm,SMSTATE.STOP_EMITTING_PACMANS) ;
			}
			
			break ;	
			
			
		case SMSTATE.STOP_EMITTING_PACMANS:
			if (OnEnterState(sm))
			{
				sm.startActionTime		= time;
				sm.endStateTime			= time + 1.0f ;
				SpawnPacmans(false);
				
				// Gives pacmans that are still alive a short lifetime of 0.1 to 0.9 and removes
				// the hole map so that they disperse.
				lifeTime.x = 0.1f;
				lifeTime.y = 0.9f ;
				EmmiterGameObject.SendMessage("SetCurrentLifeTimeRange", lifeTime);
				EmmiterGameObject.SendMessage("SetHoleMap", nullMap);
			}
			setAnimTime(0.0f,cells,true);
			setAnimTimeZellteiler(zellteilungTime1,true);
			
			if (OnExitState(sm, time))
			{
				
				SetNextState(sm,SMSTATE.MOVE_TO_POS1) ;
			}
			break ;		
			
			
		case SMSTATE.MOVE_TO_POS1:
		
			if (OnEnterState(sm))
			{
				sm.startActionTime	= time;
				// The wander cell animates in real clock time from 0 to Stay1_Time, and
				// UpdateEmitter moves the emitter along the path at the same animation time.
				sm.endActionTime	= sm.startActionTime + Stay1_Time;
				sm.endStateTime		= sm.endActionTime;
				
				lifeTime.x = 1.5f;
				lifeTime.y = 2.5f ;
				EmmiterGameObject.SendMessage("SetLifeTimeRange", lifeTime);
				EmmiterGameObject.SendMessage("SetSpawnAngle", 45.0f);
				EmmiterGameObject.SendMessage("SetSpeed", 0.45f);
				wanderZelleGameObject.renderer.enabled = true ;				
				SpawnPacmans(true);
			}
			if (time < sm.endActionTime )
			{
				animTime = time - sm.startActionTime ;
			}
			else
			{
				animTime = Stay1_Time ;
			}
			val = ((100 - slider) * 0.01f) ;
			EmmiterGameObject.SendMessage("SetNumSimultanousPacmans",Mathf.RoundToInt(6.0f * val));
			setAnimTime(animTime,cells,true);
			setAnimTimeZellteiler(zellteilungTime1,true);
			
			UpdateEmitter(animTime) ;
			
			if (OnExitState(sm, time))
			{
				// With death set, the state holds at its last frame, because animTime stays at
				// Stay1_Time.
				if (!death)
				{
					SetNextState(sm,SMSTATE.FADEIN_ZELLTUCH1) ;
				}
			}
			break ;	
			
		case SMSTATE.FADEIN_ZELLTUCH1:
			if (OnEnterState(sm))
			{
				// Freezes the wander cell at its Stay1_Time pose and also freezes the division
				// objects.
				setAnimTime(Stay1_Time,cells,false);
				setAnimTimeZellteiler(zellteilungTime1,false);
				
				val = ((100 - slider) * 0.01f) ;
				EmmiterGameObject.SendMessage("SetNumSimultanousPacmans",Mathf.RoundToInt(10.0f * val));
				EmmiterGameObject.SendMessage("SetSpawnAngle", 179.9f);
				EmmiterGameObject.SendMessage("SetCollisionInvertedRange", 1.05f);
				
				tuchVisible = false;
				
				SpawnPacmans(true);
			}
				
			// The collision object and hole map are sent only once, on the first frame the cloth
			// grade exceeds 0.1, guarded by tuchVisible.
			if (capsulationGradeTuch	> 0.1f)
			{
				if (!tuchVisible)
				{
					EmmiterGameObject.SendMessage("SetCollisionObject", CollagenTuch1GameObject);
					EmmiterGameObject.SendMessage("SetHoleMapInverted", holeMapTuch1);
					tuchVisible = true;
				}
			}
			
			else
			{
				if (!tuchVisible)
				{
					EmmiterGameObject.SendMessage("SetCollisionObject", nullGameObject);
					EmmiterGameObject.SendMessage("SetHoleMap", nullMap);
					tuchVisible = false;
				}
			}
				
			// capsulationSpeedTuch comes from InteractiveLogic's slider mapping, so the grade
			// rises at 0.5 per unit with slider 100 and falls at 0.5 with slider 0, clamped to
			// 0..1.
			capsulationGradeTuch  += (capsulationSpeedTuch  * deltaTime) ;
			capsulationGradeTuch	= Mathf.Clamp(capsulationGradeTuch	, 0.0f, 1.0f) ;
			UpdateTuch1Hole(capsulationGradeTuch ) ;
			
			
			isZoomButtonPressed = IsZoomMarkerPressed();				
			if(isZoomButtonPressed)
			{
				DisplayMarker(false);
				SetNextState(sm,SMSTATE.ZOOM_TO_INTERMEZZO) ;	
			}
			
			SetNextState(sm,SMSTATE.EMMIT_PACMANS_TO_CAPILARE) ;
			
			break ;	
			
		case SMSTATE.EMMIT_PACMANS_TO_CAPILARE:
			if (OnEnterState(sm))
			{
				if (intermezzoAlreadyShown == false)
				{
				
					// This state times itself in trueTime: 12 units the first time, and 2 units
					// once the intermezzo has been shown.
					sm.startActionTime	= trueTime	;
					sm.endActionTime	= trueTime	+ 12.0f ;
					sm.endStateTime		= sm.endActionTime ;
					
					EmmiterGameObject.SendMessage("SetCollisionObject", nullGameObject);
					EmmiterGameObject.SendMessage("SetHoleMap", nullMap);
					EmmiterGameObject.SendMessage("SetSpawnAngle", 45.0f);
					
					UpdateEmitter(Stay1_Time) ;
					
					ToKapillareEmitter.SendMessage("SetDoSpawn",true);
					ToKapillareEmitter.SendMessage("SetDoSpawnLysin",true);		
				}
				else
				{
					sm.startActionTime	= trueTime	;
					sm.endActionTime	= trueTime	+ 2.0f ;
					sm.endStateTime		= sm.endActionTime ;					
				}
			}
			if (intermezzoAlreadyShown == false)
			{
				val = 1.0f - Mathf.Clamp01((trueTime	- sm.startActionTime) / 2.0f) ;			// Ausstiegsstopp bei Rot, wird auch beim 2. Timeout so ausgeführt.	
				EmmiterGameObject.SendMessage("SetNumSimultanousPacmans", Mathf.RoundToInt(val * 10));
			}
			
			
			// microNutrient is 0 or 1, so lysin spawns are either none or maxSpawnLysin.
			ToKapillareEmitter.SendMessage("SetNumSimultanousSpawnsLysin", Mathf.RoundToInt(maxSpawnLysin * microNutrient)) ;
			
			
			if (intermezzoAlreadyShown)
				DisplayMarker(false) ;
			else
				DisplayMarker(true) ;
			
			
			isZoomButtonPressed = IsZoomMarkerPressed();
	
			
			// The state ends only after its timer runs out and the cloth grade is back below 0.01,
			// so a high slider holds it here.
			if (OnExitState(sm, trueTime) && capsulationGradeTuch < 0.01f)				// Hack wander zelle/marker 101
			{
				
				ToKapillareEmitter.SendMessage("SetDoSpawn",false);
				ToKapillareEmitter.SendMessage("SetDoSpawnLysin",false);
				
				DisplayMarker(false);
				
				if (death)
				{
					SetNextState(sm,SMSTATE.LEERLAUF) ;
					ToKapillareEmitter.SendMessage("KillAll");
				}
				else
				{
					SetNextState(sm,SMSTATE.ENTER_CAPILLARY) ;
				}
			}
			break ;	
			

			
		case SMSTATE.ENTER_CAPILLARY:
			if (OnEnterState(sm))
			{
				// With speed 1 the timeScale is 1.5, so animation time from 8.1 to 17 takes
				// 8.9/1.5 ≈ 5.93 clock units.
				timeScale = 1.5f /speed;
				
				sm.startActionTime	= time	;
				
				sm.endActionTime	= sm.startActionTime	+ ((Stay2_Time - Stay1_Time) / timeScale) ;
				
				sm.endStateTime		= sm.endActionTime ;	
				animTime = Stay1_Time;

				setAnimTime(animTime,cells,false);
				CapillareLochGameObject.renderer.material.SetFloat("_fade",0.0f);
			}
				
			if (time < sm.endActionTime)
			{
				animTime = ((time - sm.startActionTime) * timeScale)  + Stay1_Time;
								
				
				setAnimTime(animTime,cells,true);
				
				// Pacman spawning stops from animation time 10 on, and the capillary hole then
				// fades in between animation times 10 and 11.
				if (animTime >= 10.0f)
				{
					SpawnPacmans(false);
				}
				
				val = Calc_t_ParameterOfTimeWindow(animTime,10.00f,11.00f) ;
				if (val != -1 )
					CapillareLochGameObject.renderer.material.SetFloat("_fade",val);
			}	
			else
			{
				animTime = Stay2_Time ;
			
				setAnimTime(animTime,cells,true);
				
				SpawnPacmans(false);
			}
			if (OnExitState(sm, time))
			{
				SetNextState(sm,SMSTATE.FINAL_EXIT_CAPILLARY) ;
			}
			break ;	
			
			
		case SMSTATE.LEERLAUF:
			// Terminal state reached only on death; only Escape or Reset leave it.
			break;		// DO NOTHING ANYMORE
			
		
			
		case SMSTATE.FINAL_EXIT_CAPILLARY:
			if (OnEnterState(sm))
			{
				// With speed 1 the timeScale is 0.45, so animation time from 17 to 23.5 takes
				// about 14.44 units, plus a 0.75 hold.
				timeScale = 0.45f /speed;

				sm.startActionTime	= time	;
				sm.endActionTime	= sm.startActionTime	+ ((Stay3_Time - Stay2_Time) / timeScale) ;
				sm.endStateTime		= sm.endActionTime + 0.75f ;	
				
				animTime = Stay2_Time;

				setAnimTime(animTime,cells,false);
				pacmansKilled = false ;
			}
				
			if (time < sm.endActionTime)
			{
				animTime = ((time - sm.startActionTime) * timeScale)  + Stay2_Time;
				
				
				setAnimTime(animTime,cells,true);
				
				// Blood particles pause between animation times 18 and 20; at 20 they resume and
				// the capillary emitter is cleared once, guarded by pacmansKilled.
				if (animTime >= 18f && animTime < 20.0f)
				{
					EnableBloodParticles(false);
				}
				
				if (animTime >= 20f)
				{
					EnableBloodParticles(true);
					if (!pacmansKilled)
					{
						ToKapillareEmitter.SendMessage("KillAll");
						pacmansKilled = true ;
					}
				}
			
				

				// Fades the capillary hole back out between animation times 17.09 and 19.59.
				val = Calc_t_ParameterOfTimeWindow(animTime,17.09f,19.59f) ;

				if (val != -1 )
				{
					CapillareLochGameObject.renderer.material.SetFloat("_fade", 1.0f - val);
				}

				
				
				
				if (animTime >= 22.50f)				
				{									

					
					// From 22.5 on, the solid material is swapped for the transparent one if its
					// _texLerp is 0. Only a material without _texLerp is faded, going from 1 to 0
					// over 22.5 to 23.5.
					if (wanderZelleGameObject.renderer.material.HasProperty("_texLerp"))
					{
						if (wanderZelleGameObject.renderer.material.GetFloat("_texLerp")  == 0.0f)
						{
							wanderZelleGameObject.renderer.material = materialWanderzelleTransparent ;
						}
					}


					
					val = Calc_t_ParameterOfTimeWindow(animTime,22.50f,23.50f) ;
					if (val != -1 )
					{
						
						if (!wanderZelleGameObject.renderer.material.HasProperty("_texLerp"))
							wanderZelleGameObject.renderer.material.SetFloat("_fade",Mathf.Clamp01(1.0f - val)) ;


					}
						
				}					
					
			}	
			else
			{
				animTime = Stay3_Time ;
			
				setAnimTime(animTime,cells,true);
				
				SpawnPacmans(false);
				
			}
			// Loops the whole sequence back to START unless death is set; zeroing both clocks
			// makes START measure from 0.
			if (OnExitState(sm, time) && death == false)
			{
				SetNextState(sm,SMSTATE.START) ;
				animTime = 0;
				pausableTime = 0;
			}
			break ;	
			
		// Keeps the wander cell at frame 0 and replays the division using the times stored when
		// START was entered.
		case SMSTATE.ENCAPSULATE_CANCERBLOCK:
			setAnimTime(0.0f,cells,true);
			if (time < zellteilungEndTime)
			{
				setAnimTimeZellteiler((time	- zellteilungStartTime) / 0.33f ,true);		
			}
			else
			{
				setAnimTimeZellteiler(zellteilungTime1,true);
				
			}
			break;
		case SMSTATE.CHEMO_PAUSE_MODE:
			// Stops the wander cell's animation where it is, while the division caches keep
			// playing.
			setAnimTime(animTime,cells,false);
			if (time < zellteilungEndTime)
			{
				setAnimTimeZellteiler((time	- zellteilungStartTime) / 0.33f ,true);		
			}
			else
			{
				setAnimTimeZellteiler(zellteilungTime1,true);
				
			}
			break;
		}
	}
	
	/// <summary>
	/// Reacts to the slider according to the current state, then moves the collagen and hole grades
	/// toward slider/100 and updates the emitter spawn amounts from the buffer.
	/// </summary>
	void InteractiveLogic(float time, float deltaTime)
	{
		switch(smMain.state)								// Hack wander zelle/marker 101
		{
		case SMSTATE.ENCAPSULATE_CANCERBLOCK:
			capsulationSpeedMain = CalcCapsulationSpeedFromSlider();
			
			UpdateMainHole(capsulationGradeMainHole) ;
			if (capsulationGradeMainHole <= 0.99f)
			{
				SpawnPacmans(true);
			}
			else
			{
				SpawnPacmans(false);
			}
			val = ((100 - slider) * 0.01f) ;
			EmmiterGameObject.SendMessage("SetNumSimultanousPacmans",Mathf.RoundToInt(20.0f * val));
	

			// With a binary slider, this fires only at slider 0 (speed -0.5) once the collagen
			// grade is within 0.01 of its minimum, and sends the machine back through
			// AFTER_ZELLTEILUNG.
			if (capsulationGradeMainCollagen < minCapsulationGradeMainCollagen + 0.01f	 &&  capsulationSpeedMain < -0.01f)			// 07.07
			{
				capsulationGradeMainCollagen = 0.0f ;
				SetNextState(smMain,SMSTATE.AFTER_ZELLTEILUNG);
			}
			break ;		
			
		case SMSTATE.START:
		case SMSTATE.AFTER_ZELLTEILUNG:
		case SMSTATE.EMMIT_PACMANS:
		case SMSTATE.OPEN_HOLE:
		case SMSTATE.STOP_EMITTING_PACMANS:

			capsulationSpeedMain = CalcCapsulationSpeedFromSlider();
			canEncapsulate = true;
			
			// During START, encapsulation is blocked until the division animation has reached
			// zellteilungTime1.
			if (smMain.state == SMSTATE.START)
			{
				if (animTime < zellteilungTime1 - 0.001f)
					canEncapsulate = false;
			}
			
			
			// Slider 100 gives a speed of +0.5, which enters encapsulation; any pacmans still
			// alive get a lifetime of 0.1 to 2.
			if (canEncapsulate && capsulationSpeedMain > 0.01f)																// Verkapselung ist vorgesehen
			{
				SetNextState(smMain,SMSTATE.ENCAPSULATE_CANCERBLOCK) ;																// 06.07
				if (capsulationGradeMainHole > 0.0f)
				{
					SpawnPacmans(false);
					SetPacmanMinMaxLiveTime(0.1f,2.0f);
				}					
			}		
			break ;	
			
			
		case SMSTATE.FADEIN_ZELLTUCH1:
		case SMSTATE.EMMIT_PACMANS_TO_CAPILARE:
			capsulationSpeedTuch = CalcCapsulationSpeedFromSlider();
			break ;							
		}
		
		// This fixed rate replaces the slider-derived speed for the stepping below; the state
		// branches above have already used the slider value.
		capsulationSpeedMain = 0.25f;
		
		// The two checks run one after the other, so a step that passes the target is taken back
		// in the same call. For example, grade 0.99 with target 1 and step 0.025 reaches 1.015 and
		// returns to 0.99.
		if (capsulationGradeMainCollagen < slider * 0.01f)				// 07.07
		{
			capsulationGradeMainCollagen  += (capsulationSpeedMain * deltaTime);
		}
		if (capsulationGradeMainCollagen > slider * 0.01f)				// 07.07
		{
			capsulationGradeMainCollagen  -= (capsulationSpeedMain * deltaTime);
		}
			
		capsulationGradeMainCollagen	= Mathf.Clamp(capsulationGradeMainCollagen	, minCapsulationGradeMainCollagen, 1.0f) ;
		if (capsulationGradeMainCollagen <= minCapsulationGradeMainCollagen)
		{
			capsulationGradeMainCollagen	= minCapsulationGradeMainCollagen ;
		}
		
		UpdateMainCollagen(capsulationGradeMainCollagen ) ;
		
		
		// The hole grade only ever rises here, toward slider/100, once MOVE_TO_POS1 is past
		// animation time 4.3 or a later enum member is current.
		if ((smMain.state == SMSTATE.MOVE_TO_POS1 && animTime > 4.30f) ||  (int)smMain.state > (int)SMSTATE.MOVE_TO_POS1)
		{
			
			if (capsulationGradeMainHole < slider * 0.01f)			// 07.07
			{
				capsulationGradeMainHole  += (capsulationSpeedMain * deltaTime);
			}
			capsulationGradeMainHole = Mathf.Clamp01(capsulationGradeMainHole);
			UpdateMainCollagenHole(capsulationGradeMainHole  );
		}
		
		
		microNutrient    =(slider * 0.01f) ;
		
		// maxSpawnMicronutrient×buffer/100; with the defaults a buffer of 8 gives 8.
		EmmiterNurtientGameObject.SendMessage("SetNumSimultanousSpawnsMicronutrient", Mathf.RoundToInt(maxSpawnMicronutrient * buffer.buffer / 100f));
		EmmiterRegulatedGameObject.SendMessage("EnablePacmansOnSurfaceControl", true);
		// Moves from pacmanSpawnActive to pacmanSpawnPassive as the buffer goes from 0 to 100,
		// then multiplies by pacmanSpawnMultiplier. For example, buffer 8 gives Lerp(40, 1, 0.08)
		// = 36.88, which times 40 is 1475. With death set the amount is 0.
		EmmiterRegulatedGameObject.SendMessage("SetOnSurfaceControlAmount",Mathf.RoundToInt((death)? 0f : Mathf.Lerp(pacmanSpawnActive,pacmanSpawnPassive,buffer.buffer / 100f) * pacmanSpawnMultiplier));
		EmmiterRegulatedGameObject.SendMessage("SetNumSimultanousSpawnsLysin", Mathf.RoundToInt(maxSpawnLysin * buffer.buffer / 100f));
	
	}
	
	/// <summary>
	/// With isAnimated false only the animated flag is cleared and each cache keeps its last time;
	/// with true every cache is set to the given time. The cells parameter hides the field of the
	/// same name.
	/// </summary>
	private void setAnimTime(float time, MegaPointCache[] cells, bool isAnimated) 
	{
		if (isAnimated == false)
		{
			foreach (MegaPointCache point in cells)
			{
				point.animated = false ;
			}	
		}
		
		else
		{
			foreach (MegaPointCache point in cells)
			{
			
				point.animated = true ;
				point.time 	= time ;
			}
		}
	}
	
	/// <summary>
	/// Returns 0 to 1 inside the inclusive window and -1 outside it, and callers test for -1. For
	/// example, 10.5 in the window 10 to 11 gives 0.5.
	/// </summary>
	private float Calc_t_ParameterOfTimeWindow(float time ,float timeStart, float timeEnd)
	{
		if ((time < timeStart) || (time > timeEnd))
		{
			return -1.0f ;
		}	
		else
		{
			return 	(time - timeStart) / (timeEnd - timeStart) ;
		}	
	} 
	
	/// <summary>
	/// Affects only the main emitter, not the regulated or capillary emitters.
	/// </summary>
	private void SpawnPacmans(bool doSpawn)
	{
		EmmiterGameObject.SendMessage("SetDoSpawn",doSpawn);
	}
	
	private float CalcCapsulationSpeedFromSlider()
	{
		// Maps slider 0, 50 and 100 to -0.5, 0 and +0.5 when the factor is 0.5.
		return CapsulationSpeedFactor * ((slider - 50.0f) / 50.0f)	;
	}
	
	/// <summary>
	/// Play and Stop are called only on an actual change. The flag starts true, assuming the
	/// particle system is already playing.
	/// </summary>
	private void EnableBloodParticles(bool enable)
	{
		if (enable)
		{
			if (!bloodParticlesEnabled)
			{
				bloodCellsEmmiter.Play();
			}
			
			bloodParticlesEnabled = true;
		}
		else
		{
			if (bloodParticlesEnabled)
			{
				bloodCellsEmmiter.Stop();
			}
			
			bloodParticlesEnabled = false;
		}
	}

	public bool isZoomButtonPressed;
	public bool showMarkerEnabled;
	private bool pacmansKilled;
	private bool canEncapsulate;
	
	/// <summary>
	/// Uses the same lifeTime scratch field that the state machine fills before its own lifetime
	/// messages.
	/// </summary>
	void SetPacmanMinMaxLiveTime(float minLiveTime, float maxLiveTime)
	{
				lifeTime.x = minLiveTime;
				lifeTime.y = maxLiveTime ;
				EmmiterGameObject.SendMessage("SetCurrentLifeTimeRange", lifeTime);
	}
	
	/// <summary>
	/// The three division objects always share one animation time and one animated flag.
	/// </summary>
	void setAnimTimeZellteiler(float animTime,bool isAnimated)
	{
		
		setAnimTime (animTime, cellsTeilung0, isAnimated);
		setAnimTime (animTime, cellsTeilung1, isAnimated);
		setAnimTime (animTime, cellsTeilung2, isAnimated);
	}
	
	
	
	/// <summary>
	/// Places the emitter on the path and its target one unit along the path direction at that
	/// animation time.
	/// </summary>
	void UpdateEmitter(float animTime)
	{
		EmmiterGameObject.transform.position	=	GetPathPosition(animTime);
		EmmiterTargetGameObject.transform.position	=	 EmmiterGameObject.transform.position + GetPathDirection(animTime) * 1.0f;
	}
	
	/// <summary>
	/// Grade 1 gives an alpha reference of 0 and grade 0.5 gives 0.375. Grade 0 reaches 0.75, which
	/// passes the threshold and becomes 1.
	/// </summary>
	void 	UpdateMainHole(float capsulationGradeMainHole)
	{
		UpdateMainCollagenHole(capsulationGradeMainHole);
		

		val  = 	Mathf.Clamp01(capsulationGradeMainHole) ;
		collagenAlphaRef			= Mathf.Clamp01((1.0f - val) * gmhScale ) ;		// 06.02
		if (collagenAlphaRef >= gmhScale - 0.001f)
		{
			collagenAlphaRef = 1.0f;
		}
		
		EmmiterGameObject.SendMessage("SetCollagenAlphaRef", collagenAlphaRef);
	}
	
	
	void 	UpdateMainCollagenHole(float capsulationGradeMainHole)
	{
		// Maps grade 0..1 to _fade 0.5..1 on both collagen layers; the grade is not clamped here.
		val  =	0.5f + (capsulationGradeMainHole * 0.5f ) ;
		CollagenMainGameObject1.renderer.material.SetFloat("_fade",val) ;
		CollagenMainGameObject2.renderer.material.SetFloat("_fade",val) ;
	}	
	
	
	void	UpdateMainCollagen(float capsulationGradeMainCollagen)
	{
		// Switches the regulated emitter's collision object only when collagenBlend crosses zero:
		// to the inner capsule when it becomes positive, and back to the outer one when it returns
		// to 0.
		if (lastCollagenBlend == 0.0f && collagenBlend > 0.0f) 
		{	
			EmmiterRegulatedGameObject.SendMessage("SetCollisionObject",CollagenMainGameObject2);			// 07.07
		}
		
		else if (lastCollagenBlend > 0.0f && collagenBlend == 0.0f) 
		{	
			EmmiterRegulatedGameObject.SendMessage("SetCollisionObject",CollagenMainGameObject1);			// 07.07
		}
		lastCollagenBlend = collagenBlend ;
	}
	
	
	void	UpdateTuch1Hole(float capsulationGradeTuch)
	{
		val  =	capsulationGradeTuch	;
		CollagenTuch1GameObject.renderer.material.SetFloat("_fade", val) ;	
		
		// Grade 0 gives an alpha reference of 1, grade 0.2 gives 0.3, and grades of 0.5 and above
		// give 0.
		val  = 1.0f - Mathf.Clamp01(capsulationGradeTuch) ;	
		collagenAlphaRef			= Mathf.Clamp01(val - 0.5f) ;	
		
		if (val > 0.99f)
		{
			collagenAlphaRef = 1.0f ;
		}
		EmmiterGameObject.SendMessage("SetCollagenAlphaRef", collagenAlphaRef);
		// At high cloth grades the emitter is moved back to the cell centre and aimed straight up.
		if (capsulationGradeTuch >= 0.75f)
		{
			EmmiterGameObject.transform.position = GetWanderZellePostion() ;
			EmmiterTargetGameObject.transform.position	=	EmmiterGameObject.transform.position + new Vector3(0,1,0);
		}
	}

	void DisplayMarker(bool showIt)
	{
		// Messages are sent only when the requested visibility differs from the last one sent; the
		// ZoomMarker object is looked up by name on every change.
		if (showIt != showMarkerEnabled)
		{
			zoomMarkerGameObject.SendMessage("ShowMarker",showIt) ;
			GameObject.Find("ZoomMarker").SendMessage("ForceDisplay",true);
			showMarkerEnabled = showIt;
		}
	}
	
	Vector3 posWZ;
	
	/// <summary>
	/// Recomputes the mesh bounds so that the centre follows the current vertices. The centre is
	/// scaled per axis and offset by the position stored in Start; rotation is not applied.
	/// </summary>
	Vector3 GetWanderZellePostion()
	{
		wanderZelleMesh.RecalculateBounds();
		posWZ = wanderZelleMesh.bounds.center;
		posWZ.x *= wanderZelleScale.x;
		posWZ.y *= wanderZelleScale.y;
		posWZ.z *= wanderZelleScale.z;
		posWZ.x += wanderZelleOffset.x;
		posWZ.y += wanderZelleOffset.y;
		posWZ.z += wanderZelleOffset.z;
		return posWZ;
	}
	
	float delta;			// patchline
	int pathIdx;			
	Vector3 resVector;
	Quaternion resQuaternion;

	/// <summary>
	/// Flat list of x,y,z triples, one triple per pathStep of animation time.
	/// </summary>
	float [] path =		  new float[]
		{
		-2.380488f,4.902153f,-2.728484f,-2.380488f,4.823631f,-2.728484f,-2.380911f,4.184235f,-2.728484f,-2.435339f,3.831871f,-2.728484f,-2.527547f,3.570438f,-2.728484f,-2.559931f,3.475769f,-2.728484f,-2.586198f,3.465251f,-2.728484f,-2.612465f,3.496809f,-2.728484f,-2.638732f,3.538884f,-2.728484f,-2.787339f,3.601999f,-2.728484f,-2.832403f,3.623806f,-2.728484f,-2.877468f,3.645614f,-2.728484f,-2.907511f,3.678325f,-2.728484f,-2.904261f,3.732844f,-2.728484f,-2.934304f,3.732844f,-2.728484f,-2.949326f,3.754651f,-2.728484f,-2.964348f,3.776458f,-2.728484f,-2.994391f,3.787362f,-2.728484f,-3.009413f,3.798265f,-2.728484f,-3.051228f,3.820073f,-2.728484f,-3.108064f,3.831125f,-2.728484f,-3.317725f,3.88638f,-2.728484f,-3.422555f,3.853227f,-2.728484f,-3.521509f,3.786805f,-2.728484f,-3.417456f,3.687454f,-2.728484f,-3.417456f,3.205788f,-2.728484f,-3.417456f,3.09725f,-2.728484f,-3.417456f,2.967006f,-2.728484f,-3.417456f,2.901883f,-2.728484f,-3.417456f,2.739077f,-2.728484f,-3.417456f,2.652246f,-2.728484f,-3.417456f,2.619686f,-2.728484f,-3.417456f,2.619686f,-2.769894f,-3.417456f,2.619686f,-2.873681f,-3.417456f,2.619686f,-2.915091f,-2.890383f,2.71737f,-3.085239f,-2.890383f,2.71737f,-3.193009f,-2.890383f,2.71737f,-3.329712f,-2.890383f,2.71737f,-3.563827f,-2.890383f,2.71737f,-4.001269f,-2.890383f,2.71737f,-4.752835f,-2.890383f,2.71737f,-5.722718f,-3.162516f,2.71737f,-7.054485f,-3.162516f,2.71737f,-8.431102f,-3.162516f,2.71737f,-9.778661f,-3.162516f,2.632494f,-11.1281f,-3.336535f,2.411815f,-12.84858f,-3.361639f,1.985637f,-14.40186f,-3.389021f,1.365738f,-16.34794f,-3.348282f,0.5169048f,-18.47347f,-3.348282f,-0.847831f,-21.4186f,-3.348282f,-2.338015f,-24.79553f,-3.348282f,-2.338015f,-25.20335f,-3.348282f,-2.338015f,-25.9021f,-3.348282f,-2.338015f,-26.54266f,-3.348282f,-2.338015f,-26.97891f,-3.348282f,-2.338015f,-27.24062f,-3.348282f,-2.338015f,-27.70662f,-3.348282f,-2.338015f,-28.1721f,-3.348282f,-2.338015f,-28.78344f,-3.348282f,-2.338015f,-30.12276f,-3.348282f,-2.338015f,-30.12276f,-3.348282f,-2.338015f,-30.12276f,-3.348282f,-2.338015f,-30.12276f
		} ;
		
	private float pathStep = 0.5f;
	
	/// <summary>
	/// Linearly interpolates between neighbouring triples. For example, time 1.25 gives step 2.5,
	/// so the result lies halfway between triple 2 and triple 3 (float indices 6 and 9).
	/// </summary>
	Vector3 GetPathPosition(float time)
	{
		
		pathIdx = Mathf.FloorToInt (time / pathStep);
		delta = time / pathStep - pathIdx;
		
		pathIdx *= 3;
		
		if (pathIdx < 0) pathIdx = 0;
		if (pathIdx >= path.Length - 3) pathIdx = path.Length - 3;
		

		resVector.x = path [pathIdx] + delta * (path [pathIdx + 3] - path [pathIdx]);
		resVector.y = path [pathIdx + 1] + delta * (path [pathIdx + 3 + 1] - path [pathIdx + 1]);
		resVector.z = path [pathIdx + 2] + delta * (path [pathIdx + 3 + 2] - path [pathIdx + 2]);
		
		return resVector;
	}
	
	
	Vector3 GetPathDirection(float time)
	{
		// The direction is roughly unit length (0.71² × 2 ≈ 1.01). Its y component flips from
		// negative to positive after animation time 4.
		if (time <= 4.0f)
		{
			resVector.x = -0.71f;
			resVector.y = -0.71f;
			resVector.z = 0.0f;
		}
		else
		{
			resVector.x = -0.71f;
			resVector.y = 0.71f;
			resVector.z = 0.0f;
		}
		
		return resVector;
	}
	
	void SwitchToScene(SCENESELECT scene)
	{
		// lastScene starts at MAIN, its default value, so the first call collects the eleven GUI
		// objects and their active flags. Objects that are inactive or missing are not found by
		// GameObject.Find and are skipped.
		if (lastScene == SCENESELECT.MAIN)
		{
			GuiElements = new GameObject[11];
			GuiElementsActiveState	= new bool[GuiElements.Length];
			GuiElements[0] = GameObject.Find("pfeil_Li");
			GuiElements[1] = GameObject.Find("pfeil_RE");
			GuiElements[2] = GameObject.Find("PositionIndicator");
			GuiElements[3] = GameObject.Find("wischSelektor");
			GuiElements[4] = GameObject.Find("Slider_Betablocker");
			GuiElements[5] = GameObject.Find("Slider_Chemotherapy");
			GuiElements[6] = GameObject.Find("Slider_Diuretica");
			GuiElements[7] = GameObject.Find("Slider_Micro_Nutrients");
			GuiElements[8] = GameObject.Find("Switcher_Arteriosclerosis");
			GuiElements[9] = GameObject.Find("ValueBox_VitamineSaturation");
			GuiElements[10]= GameObject.Find("ValueBox_Water_Economy");
			
			for (int i = 0; i < GuiElements.Length; i++)
			{
				if (GuiElements[i])
				{
					GuiElementsActiveState[i] = GuiElements[i].active;
				}
			}

		}
		
		if (scene == SCENESELECT.MAIN)
		{
			MainCamera.cullingMask  = MainCameraCullingMask ;
		}
		lastScene = scene;
	}
	bool zoomMarkerPressedReceived;
	/// <summary>
	/// The flag is consumed: a press reported by ZoomMarkerPressed makes exactly one call return
	/// true.
	/// </summary>
	bool IsZoomMarkerPressed()
	{
		if(zoomMarkerPressedReceived)
		{
			zoomMarkerPressedReceived = false;
			return true ;
		}
		zoomMarkerPressedReceived = false;
		return false ;
	}
	
	/// <summary>
	/// A SendMessage receiver; any call sets the flag, whatever argument is passed.
	/// </summary>
	void ZoomMarkerPressed(bool pressed)
	{
		zoomMarkerPressedReceived = true;
	}
	
	/// <summary>
	/// A SendMessage receiver that stops all spawning, zeroes the regulated and micronutrient
	/// amounts and moves the machine to CHEMO_PAUSE_MODE.
	/// </summary>
	void ControlWanderzelleSetChemoMode(bool enable)
	{
		ToKapillareEmitter.SendMessage("SetDoSpawn", false);
		ToKapillareEmitter.SendMessage("SetDoSpawnLysin", false);
		
		EmmiterGameObject.SendMessage("SetDoSpawn", false);
		EmmiterRegulatedGameObject.SendMessage("SetOnSurfaceControlAmount", 0);
		EmmiterRegulatedGameObject.SendMessage("EnablePacmansOnSurfaceControl", true);
		EmmiterNurtientGameObject.SendMessage("SetNumSimultanousSpawnsMicronutrient", 0);
		
		SetNextState(smMain, SMSTATE.CHEMO_PAUSE_MODE);
	}
	
	
	/// <summary>
	/// Looks up the text object every frame; the alpha reference is shown scaled to 0..255.
	/// </summary>
	void ShowDebug()
	{
		string sText = string.Empty ;
		GameObject textGameObject;
		textGameObject	= GameObject.Find("DebugText") ;
		if (textGameObject)
		{
			sText = sText + "\n Slider = " + slider ;
			sText = sText + "\n Pausable Time = " + pausableTime ;
			sText = sText + "\n Time.time = " + (Time.time );
			sText = sText + "\n State = " + smMain.state.ToString() ;
			sText = sText + "\n AlphaRef = " + collagenAlphaRef * 255 ;
			sText = sText + "\n capsulationGradeMainHole = " + capsulationGradeMainHole;
			sText = sText + "\n capsulationGradeMainCollagen = " + capsulationGradeMainCollagen ;
			sText = sText + "\n capsulationGradeTuch = " + capsulationGradeTuch;
			sText = sText + "\n animTime = " + animTime;
			
			textGameObject.guiText.text = sText;
		}
	}
}
