/*
 * Runs the scene as a per-frame state machine driven by a pause flag and a slider's current and
 * delayed values. Each Update first derives the collagen fade ceiling, the particle count and
 * ramped animation speeds from the slider, then advances the main state. After a reset and a
 * pre-delay, six cell-growth rounds each scrub one cancer-cell group and the collagen net's shared
 * timeline, with a short net alignment between rounds. Capillary growth runs after the main switch
 * on every frame, and round 2 starts the second capillary. When both slider values reach 85, an
 * apoptosis phase collapses cells and net, rewinds the capillaries and ends the scene.
 */
using UnityEngine;

public class AngioSceneControl : SceneController {
	/// <summary>
	/// Main phases in the order Update runs them: RESET, DEACTIVATE_MODIFIER, PRE_DELAY, then
	/// ZELL_WACHSTUM alternating with ALIGN_NET; APOPTOSE and SZENENENDE are entered from the
	/// slider check. LEERLAUF and CAPPILAREN_WACHSTUM have no case in Update's switch, so in those
	/// states only the code before and after the switch runs.
	/// </summary>
	public enum STATES{
		RESET,
		DEACTIVATE_MODIFIER,
		PRE_DELAY,
		CAPPILAREN_WACHSTUM,
		ZELL_WACHSTUM,
		ALIGN_NET,
		APOPTOSE,
		SZENENENDE,
		LEERLAUF
	}
	
	/// <summary>
	/// Sub-states stepped by ZellWachstum: RESET once, then PREPARE, ACTIVATE_RENDERER, GROW and
	/// DELAY for each round, and LEERLAUF after round 5.
	/// </summary>
	public enum CELL_GROWTH_STATES{
		RESET,
		PREPARE,
		ACTIVATE_RENDERER,
		GROW,
		DELAY,
		LEERLAUF
	}
	
	public enum CAPPILARY_GROWTH_STATES{
		RESET,
		PREPARE,
		ACTIVATE_RENDERER,
		GROW,
		LEERLAUF
	}
	
	public enum COLLAGEN_STATES{
		RESET,
		PREPARE,
		BLEND,
		LEERLAUF
	}
	
	private bool pauseScene;
	
	/// <summary>
	/// microNutrient is the slider's current value and delayedMicroNutrient its lagged value;
	/// lastDelayerMicroNutrient keeps the previous frame's delayed value so crossings of 50 can be
	/// detected.
	/// </summary>
	private float microNutrient;
	private float delayedMicroNutrient;
	private float lastDelayerMicroNutrient;
	
	public GameObject collagenNetObject;
	private Collagen collagenNet;
	/// <summary>
	/// Ceiling passed to the collagen net's fade on every frame outside apoptosis and scene end; it
	/// is CFG.kollagenMinPercent below 50 and rises linearly to 1 at 70.
	/// </summary>
	private float actualMaxCollagen;
	
	public GameObject cancerCellsFixRootObject, cancerCellsAni1RootObject, cancerCellsAni2RootObject, cancerCellsAni3RootObject,
	                  cancerCellsTransTo1RootObject, cancerCellsTransTo2RootObject, cancerCellsTransTo3RootObject;
	/// <summary>
	/// Objects whose renderers are switched off when the matching animated group is shown.
	/// </summary>
	public GameObject[] ani1CellsToHide, ani2CellsToHide, ani3CellsToHide, transTo1CellsToHide, transTo2CellsToHide, transTo3CellsToHide;
	private CancerCell[] cancerCellsFix, cancerCellsAni1, cancerCellsAni2, cancerCellsAni3, cancerCellsTransTo1, cancerCellsTransTo2, cancerCellsTransTo3;
	/// <summary>
	/// Starts each run at -1; during growth it runs 0 to 5, indexes actualPointCacheAnimationTimes
	/// and picks the cell group, and apoptosis uses it to tell which groups have been shown.
	/// </summary>
	public int cellGrowthRound;
	/// <summary>
	/// Multiplier between 0 and 1 that ramps at 0.5 per second, so a full stop or restart of cell
	/// growth takes two seconds.
	/// </summary>
	private float cellAnimationSpeed;
	
	public GameObject cappilary1RootObject;
	public GameObject cappilary2RootObject;
	public Animation cappilary1CenterAnimation;
	public Animation cappilary2CenterAnimation;
	private AnimationState cappilary1CenterAnimationState;
	private AnimationState cappilary2CenterAnimationState;
	/// <summary>
	/// Countdown restarted to 3 seconds whenever the delayed slider crosses 50;
	/// cappilaryAnimationSpeed only ramps after it reaches zero.
	/// </summary>
	private float actualCappilaryAnimationStopStartPreDelay;
	private float cappilaryAnimationSpeed;
	/// <summary>
	/// Rewind ramp for apoptosis, set to 0 on entry and raised by 1 per second up to 1.
	/// </summary>
	private float cappilaryReverseAnimationSpeed;
	public Marker cappilaryMarker, bioMarker;
	public Marker cancerCellMarker, collagenMarker, pacmanMarker;
	public Vector3 bioMarker1stPosition, bioMarker2ndPosition;
	/// <summary>
	/// Grow marks a capillary advancing this frame; Active marks that its renderer and timeline
	/// were already set up, so that setup happens once per reset.
	/// </summary>
	private bool cappilary1Grow, cappilary2Grow;
	private bool cappilary1Active, cappilary2Active;
	private Cappilary[] cappilary1, cappilary2;
	private float cappilaryGrowthSpeed = 0.3f;
	private float cappilaryReverseSpeed = 0.3f;
	private float cappilaryAnimationStopStartPreDelay = 3;

	private MessageBox messageBox;		
	public int cappilaryGrowthRound;

	/// <summary>
	/// Scratch reference reassigned from one of the timeline arrays before every use; it carries
	/// nothing from one step to the next.
	/// </summary>
	private PointCacheAnimationTime actualPointCacheAnimationTime;
	private PointCacheAnimationTime[] actualPointCacheAnimationTimes, actualCappilaryPointCacheAnimationTimes;
	private float actualPointCacheTime;
	public STATES state;
	private float preDelay = 10, actualPreDelay;
	public CELL_GROWTH_STATES cellGrowthState;
	public float growthDelay;
	private float actualgrowthDelay;
	public CAPPILARY_GROWTH_STATES cappilaryGrowthState;
	public COLLAGEN_STATES collagenState;
	public GameObject pacmanAndLysinEmitter;
	/// <summary>
	/// Particle count is 100 * (1 + round) * slider multiplier; in round 2 with the delayed slider
	/// at 60 the multiplier is 0.55, giving 100 * 3 * 0.55 = 165.
	/// </summary>
	private int startNumPacmans = 100;
	private float numPacmansMultiplierByAnimation;
	private float numPacmansMultiplierBySlider;
	private int i;
	private float normalSpeed = 1, actualSpeed;
	public KollagenaseAnim kollagenaseLittle;
	
	/// <summary>
	/// Latch so the apoptosis entry block runs once; only RESET clears it.
	/// </summary>
	private bool apoptosis;
	
	/// <summary>
	/// Net alignment tween: alignNetTime counts seconds up to |alignNetEnd - alignNetStart|, so the
	/// net's timeline moves one timeline second per real second.
	/// </summary>
	private float alignNetTime;
	private float alignNetStart;
	private float alignNetEnd;

	/// <summary>
	/// Builds the seven cell groups, the net wrapper, both capillaries, six cell-round timelines
	/// and two capillary timelines, and starts with markers and emitters off.
	/// </summary>
	public void Start () {
		numPacmansMultiplierByAnimation = 1;
		
		cancerCellsFix = CancerCell.InitCancerCells(cancerCellsFixRootObject);
		cancerCellsAni1 = CancerCell.InitCancerCells(cancerCellsAni1RootObject);
		cancerCellsAni2 = CancerCell.InitCancerCells(cancerCellsAni2RootObject);
		cancerCellsAni3 = CancerCell.InitCancerCells(cancerCellsAni3RootObject);
		cancerCellsTransTo1 = CancerCell.InitCancerCells(cancerCellsTransTo1RootObject);
		cancerCellsTransTo2 = CancerCell.InitCancerCells(cancerCellsTransTo2RootObject);
		cancerCellsTransTo3 = CancerCell.InitCancerCells(cancerCellsTransTo3RootObject);

		collagenNet = new Collagen(collagenNetObject);

		cappilary1 = InitCappilaries(cappilary1RootObject);
		cappilary2 = InitCappilaries(cappilary2RootObject);

		// Keeps each clip's AnimationState so its time can be set directly to scrub the center
		// animation in step with the capillary timeline.
		cappilary1CenterAnimationState = cappilary1CenterAnimation[cappilary1CenterAnimation.clip.name];
		cappilary2CenterAnimationState = cappilary2CenterAnimation[cappilary2CenterAnimation.clip.name];

		actualPointCacheAnimationTimes = new PointCacheAnimationTime[6];
		actualPointCacheAnimationTimes[0] = new PointCacheAnimationTime(0, 6.66f, false);
		actualPointCacheAnimationTimes[1] = new PointCacheAnimationTime(0.4f, 19f, false);
		actualPointCacheAnimationTimes[2] = new PointCacheAnimationTime(0, 6.66f, false);
		actualPointCacheAnimationTimes[3] = new PointCacheAnimationTime(0, 19f, false);
		actualPointCacheAnimationTimes[4] = new PointCacheAnimationTime(0, 6.66f, false);
		actualPointCacheAnimationTimes[5] = new PointCacheAnimationTime(0, 20f, false);

		actualCappilaryPointCacheAnimationTimes = new PointCacheAnimationTime[2];
		actualCappilaryPointCacheAnimationTimes[0] = new PointCacheAnimationTime(0, 9f, false);
		actualCappilaryPointCacheAnimationTimes[1] = new PointCacheAnimationTime(0, 13f, false);
		
		bioMarker.close = true;
		cappilaryMarker.close = true;
		
		NaehrstoffeZuKappilaren.emittersActive = false;
		ChemicalMessanger.emitter1Active = false;
		ChemicalMessanger.emitter2Active = false;
	}
	
	/// <summary>
	/// Wraps each MegaModifyObject found under the root in a Cappilary, in GetComponentsInChildren
	/// order; a root with none yields an empty array. It uses the shared field i as its loop
	/// counter.
	/// </summary>
	private Cappilary[] InitCappilaries(GameObject rootObject){
		MegaModifyObject[] megaModifyObjects = rootObject.GetComponentsInChildren<MegaModifyObject>();
		
		int num = megaModifyObjects.Length;
		Cappilary[] cappilaries = new Cappilary[num];
		
		for(i=0;i<num;i++){
			cappilaries[i] = new Cappilary(megaModifyObjects[i].gameObject);
		}
		
		return cappilaries;
	}
	
	/// <summary>
	/// Only switches to RESET; the actual re-initialisation happens in the RESET case on the next
	/// Update.
	/// </summary>
	public override void ResetScene(CoreEvent coreEvent){
		base.ResetScene(coreEvent);

		state = STATES.RESET;
	}

	public void Update () {
		// Captured before delayedMicroNutrient is overwritten so this frame can compare old and
		// new values against 50.
		lastDelayerMicroNutrient = delayedMicroNutrient;
		
		pauseScene = GlobalControl.isPaused;
		
		microNutrient = MicroNutrientSlider.actualValue;
		delayedMicroNutrient = MicroNutrientSlider.delayedValue;

		// actualSpeed multiplies every growth timeline update, so pausing freezes growth while
		// Update keeps running.
		actualSpeed = pauseScene ? 0 : normalSpeed;

		// Bands of the delayed value: below 50 minimum collagen and full particles; from 50 to 70
		// linear, e.g. 60 gives f = 0.5 and a particle multiplier of 0.55; between 70 and 85
		// nothing here changes, so the last values hold.
		if(delayedMicroNutrient < 50f){
			actualMaxCollagen = CFG.kollagenMinPercent;
			numPacmansMultiplierBySlider = 1;
		}else if(delayedMicroNutrient < 70f){
			float f = (delayedMicroNutrient-50)/(70-50);
			actualMaxCollagen = CFG.kollagenMinPercent + (1-CFG.kollagenMinPercent)*f;
			numPacmansMultiplierBySlider = 1-0.9f*f;
		}else if((delayedMicroNutrient >= 85f) && (microNutrient >= 85f)){
			numPacmansMultiplierBySlider = 0;
			if(!apoptosis){
				apoptosis = true;
				state = STATES.APOPTOSE;
				
				MicroNutrientSlider.instance.disabled = true;
				MicroNutrientSwitcher.instance.disabled = true;
				
				NaehrstoffeZuKappilaren.emittersActive = true;
				// Rewind speed restarts at 0 so the capillary rewind eases in.
				cappilaryReverseAnimationSpeed = 0;
				
				ChemicalMessanger.emitter1Active = false;
				ChemicalMessanger.emitter2Active = false;
			}
		}

		if(delayedMicroNutrient < 50f){
			cellAnimationSpeed = Mathf.Min(cellAnimationSpeed+Time.deltaTime*0.5f, 1f);
		}else{
			cellAnimationSpeed = Mathf.Max(cellAnimationSpeed-Time.deltaTime*0.5f, 0f);
		}
		
		pacmanMarker.close = delayedMicroNutrient >= 85f;
		
		// On a crossing of 50 in either direction the countdown restarts; after 3 seconds the
		// speed ramps toward 1 below 50 or toward 0 above, e.g. from 1 it reaches 0 five seconds
		// after the slider rises past 50.
		if(delayedMicroNutrient < 50f){
			if(lastDelayerMicroNutrient >= 50f){
				actualCappilaryAnimationStopStartPreDelay = cappilaryAnimationStopStartPreDelay;
			}
			if(actualCappilaryAnimationStopStartPreDelay > 0){
				actualCappilaryAnimationStopStartPreDelay -= Time.deltaTime;
			}else{
				cappilaryAnimationSpeed = Mathf.Min(cappilaryAnimationSpeed+Time.deltaTime*0.5f, 1f);
			}
		}else{
			if(lastDelayerMicroNutrient < 50f){
				actualCappilaryAnimationStopStartPreDelay = cappilaryAnimationStopStartPreDelay;
			}
			if(actualCappilaryAnimationStopStartPreDelay > 0){
				actualCappilaryAnimationStopStartPreDelay -= Time.deltaTime;
			}else{
				cappilaryAnimationSpeed = Mathf.Max(cappilaryAnimationSpeed-Time.deltaTime*0.5f, 0f);
			}
		}

		// During apoptosis and at scene end the net's fade is left to Collapse.
		if((state != STATES.APOPTOSE) && (state != STATES.SZENENENDE))
			collagenNet.SetFade(actualMaxCollagen);

		ParticleBillboardStarEmitter.numPacmans = Mathf.RoundToInt(startNumPacmans*numPacmansMultiplierByAnimation*numPacmansMultiplierBySlider);

		switch(state){
			// Hides every animated group but keeps the fixed group visible, resets both
			// capillaries with the first set to grow at once and the second held back, and resets
			// the slider and switcher when their instances exist.
			case STATES.RESET:{
				CancerCell.ResetCancerCells(cancerCellsFix);
				CancerCell.ResetCancerCells(cancerCellsAni1);
				CancerCell.ResetCancerCells(cancerCellsAni2);
				CancerCell.ResetCancerCells(cancerCellsAni3);
				CancerCell.ResetCancerCells(cancerCellsTransTo1);
				CancerCell.ResetCancerCells(cancerCellsTransTo2);
				CancerCell.ResetCancerCells(cancerCellsTransTo3);
		
				CancerCell.DeActivateCancerCellsRenderer(cancerCellsAni1);
				CancerCell.DeActivateCancerCellsRenderer(cancerCellsAni2);
				CancerCell.DeActivateCancerCellsRenderer(cancerCellsAni3);
				CancerCell.DeActivateCancerCellsRenderer(cancerCellsTransTo1);
				CancerCell.DeActivateCancerCellsRenderer(cancerCellsTransTo2);
				CancerCell.DeActivateCancerCellsRenderer(cancerCellsTransTo3);
				
				Cappilary.ResetCappilaries(cappilary1);
				Cappilary.ResetCappilaries(cappilary2);
				cappilary1Grow = true;
				cappilary2Grow = false;
				cappilary1Active = false;
				cappilary2Active = false;
				Cappilary.DeActivateCappilariesRenderer(cappilary1);
				Cappilary.DeActivateCappilariesRenderer(cappilary2);
		
				bioMarker.transform.position = bioMarker1stPosition;
				bioMarker.close = true;
				
				collagenNet.Reset();
				collagenNet.ActivateRenderer();
		
				state = STATES.DEACTIVATE_MODIFIER;
				actualPreDelay = preDelay;
				
				cellGrowthState = CELL_GROWTH_STATES.RESET;
				cappilaryGrowthState = CAPPILARY_GROWTH_STATES.RESET;
				collagenState = COLLAGEN_STATES.RESET;
				// Points the emitter's collisions at the collagen net's object.
				pacmanAndLysinEmitter.SendMessage("SetCollisionObject", collagenNet.gameObject);
				
				apoptosis = false;

				if(MicroNutrientSlider.instance)
					MicroNutrientSlider.instance.ResetSlider();
				if(MicroNutrientSwitcher.instance)
					MicroNutrientSwitcher.instance.disabled = false;
					
				NaehrstoffeZuKappilaren.emittersActive = false;

				cappilaryGrowthRound = -1;
				
				cellAnimationSpeed = 1f;
				
				ChemicalMessanger.emitter1Active = false;
				ChemicalMessanger.emitter2Active = false;
				
				CancerCell.ActivateCancerCellsRenderer(cancerCellsFix);
				
				kollagenaseLittle.noCancer = false;
				
				cancerCellMarker.close = false;
				collagenMarker.close = false;
				
				break;
			}case STATES.DEACTIVATE_MODIFIER:{
				CancerCell.DeActivateCancerCellsModifier(cancerCellsAni1);
				CancerCell.DeActivateCancerCellsModifier(cancerCellsAni2);
				CancerCell.DeActivateCancerCellsModifier(cancerCellsAni3);
				CancerCell.DeActivateCancerCellsModifier(cancerCellsTransTo1);
				CancerCell.DeActivateCancerCellsModifier(cancerCellsTransTo2);
				CancerCell.DeActivateCancerCellsModifier(cancerCellsTransTo3);
				
				state = STATES.PRE_DELAY;
				break;
			}case STATES.PRE_DELAY:
				if(actualPreDelay > 0)
					actualPreDelay -= Time.deltaTime;
				else
					state = STATES.ZELL_WACHSTUM;
				break;
	    	case STATES.ZELL_WACHSTUM:
				ZellWachstum();
				break;
			// Moves the net's timeline from alignNetStart to alignNetEnd; e.g. round 1 goes from
			// 22.07 toward 20.46685, so after 0.8 s it sits at 21.27. Min clamps the time to
			// exactly dif, which makes the equality check reachable.
			case STATES.ALIGN_NET:
				if (pauseScene)
				{
					break;
				}
				float dif = Mathf.Abs(alignNetEnd-alignNetStart);
				alignNetTime = Mathf.Min(alignNetTime+Time.deltaTime, dif);
				// Back in ZELL_WACHSTUM the sub-state is already DELAY or LEERLAUF, set when GROW
				// finished.
				if(alignNetTime == dif)
					state = STATES.ZELL_WACHSTUM;
				collagenNet.SetPointCacheTime(alignNetStart + (alignNetEnd-alignNetStart)*alignNetTime/dif);
				break;
			case STATES.APOPTOSE:
				// Set even while paused; everything below waits for unpause.
				kollagenaseLittle.noCancer = true;
				if (pauseScene)
				{
					break;
				}
				// Any part still reported as unfinished keeps the scene in APOPTOSE. The fixed
				// group and the round 0 group are always collapsed; each later group only once its
				// round index has been reached.
				bool apoptosisFinished = true;
				if (!CancerCell.CollapseCancerCells(cancerCellsFix)){
					apoptosisFinished = false;
				}
				if(!CancerCell.CollapseCancerCells(cancerCellsTransTo1)){
					apoptosisFinished = false;
				}
				if((cellGrowthRound > 0) && !CancerCell.CollapseCancerCells(cancerCellsAni1)){
					apoptosisFinished = false;
				}
				if((cellGrowthRound > 1) && !CancerCell.CollapseCancerCells(cancerCellsTransTo2)){
					apoptosisFinished = false;
				}
				if((cellGrowthRound > 2) && !CancerCell.CollapseCancerCells(cancerCellsAni2)){
					apoptosisFinished = false;
				}
				if((cellGrowthRound > 3) && !CancerCell.CollapseCancerCells(cancerCellsTransTo3)){
					apoptosisFinished = false;
				}
				if((cellGrowthRound > 4) && !CancerCell.CollapseCancerCells(cancerCellsAni3)){
					apoptosisFinished = false;
				}
				if(!collagenNet.Collapse()){
					apoptosisFinished = false;
				}
				
				////////////// fading out markers //////////
				if(apoptosisFinished && !cancerCellMarker.close){
					cancerCellMarker.close = true;
					collagenMarker.close = true;
				}
				//////////////////////////////////////////////

				cappilaryReverseAnimationSpeed = Mathf.Min(cappilaryReverseAnimationSpeed+Time.deltaTime, 1f);
				actualPointCacheAnimationTime = actualCappilaryPointCacheAnimationTimes[0];
				if(!actualPointCacheAnimationTime.ReverseUpdate(cappilaryReverseSpeed*cappilaryReverseAnimationSpeed))
					apoptosisFinished = false;
				Cappilary.SetCappilariesPointCacheTime(cappilary1, actualPointCacheAnimationTime.actualTime);
				cappilary1CenterAnimationState.time = actualPointCacheAnimationTime.actualTime;
				cappilary1CenterAnimation.Play();
				
				//////////////// cappilaryMarker.close ////////////////
				if(!cappilaryMarker.close && actualPointCacheAnimationTime.actualTime < 1.5f)
				{
					cappilaryMarker.close = true;
				}
				//////////////////////////////////////////////
				
				actualPointCacheAnimationTime = actualCappilaryPointCacheAnimationTimes[1];
				if(!actualPointCacheAnimationTime.ReverseUpdate(cappilaryReverseSpeed*cappilaryReverseAnimationSpeed*1.5f))
					apoptosisFinished = false;
				Cappilary.SetCappilariesPointCacheTime(cappilary2, actualPointCacheAnimationTime.actualTime);
				cappilary2CenterAnimationState.time = actualPointCacheAnimationTime.actualTime;
				cappilary2CenterAnimation.Play();
				// Ends only when cells, net and both capillaries all report done; then the center
				// animations stop and the reset button is highlighted.
				if(apoptosisFinished){
					state = STATES.SZENENENDE;
					cappilary1CenterAnimation.Stop();
					cappilary2CenterAnimation.Stop();
					MainInfoBox.instance.highlightResetButton = true;
					NaehrstoffeZuKappilaren.emittersActive = false;
				}
				break;
			case STATES.SZENENENDE:
				break;
		}
		KappilarenWachtum();
	}
	
	/// <summary>
	/// Advances the cell growth sub-state by one step per call; Update calls it only in
	/// ZELL_WACHSTUM.
	/// </summary>
	private void ZellWachstum(){
		switch(cellGrowthState){
			case CELL_GROWTH_STATES.RESET:
				cellGrowthRound = -1;
				cellGrowthState = CELL_GROWTH_STATES.PREPARE;
				break;
	    	case CELL_GROWTH_STATES.PREPARE:
				// Rounds show the groups in the order TransTo1, Ani1, TransTo2, Ani2, TransTo3,
				// Ani3. The timeline is reset and its start time applied before the modifier is
				// switched on.
				cellGrowthRound ++;
				actualPointCacheAnimationTime = actualPointCacheAnimationTimes[cellGrowthRound];
				actualPointCacheAnimationTime.Reset();
				
				cellGrowthState = CELL_GROWTH_STATES.ACTIVATE_RENDERER;
				
				actualgrowthDelay = growthDelay;
				
				numPacmansMultiplierByAnimation = 1+cellGrowthRound;
				
				actualPointCacheTime = actualPointCacheAnimationTime.GetTime();
		
				switch(cellGrowthRound){
					case 0:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsTransTo1, actualPointCacheTime);
						CancerCell.ActivateCancerCellsModifier(cancerCellsTransTo1);
						break;
					case 1:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsAni1, actualPointCacheTime);
						CancerCell.ActivateCancerCellsModifier(cancerCellsAni1);
						break;
					case 2:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsTransTo2, actualPointCacheTime);
						CancerCell.ActivateCancerCellsModifier(cancerCellsTransTo2);
						break;
					case 3:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsAni2, actualPointCacheTime);
						CancerCell.ActivateCancerCellsModifier(cancerCellsAni2);
						break;
					case 4:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsTransTo3, actualPointCacheTime);
						CancerCell.ActivateCancerCellsModifier(cancerCellsTransTo3);
						break;
					case 5:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsAni3, actualPointCacheTime);
						CancerCell.ActivateCancerCellsModifier(cancerCellsAni3);
						break;
				}
				break;
	    	// Runs one frame after PREPARE: shows the round's group and hides its matching listed
	    	// objects.
	    	case CELL_GROWTH_STATES.ACTIVATE_RENDERER:
				switch(cellGrowthRound){
					case 0:
						CancerCell.ActivateCancerCellsRenderer(cancerCellsTransTo1);
						foreach(GameObject g in transTo1CellsToHide){
							g.renderer.enabled = false;
						}
						break;
					case 1:
						CancerCell.ActivateCancerCellsRenderer(cancerCellsAni1);
						foreach(GameObject g in ani1CellsToHide){
							g.renderer.enabled = false;
						}
						break;
					case 2:
						CancerCell.ActivateCancerCellsRenderer(cancerCellsTransTo2);
						foreach(GameObject g in transTo2CellsToHide){
							g.renderer.enabled = false;
						}
						break;
					case 3:
						CancerCell.ActivateCancerCellsRenderer(cancerCellsAni2);
						foreach(GameObject g in ani2CellsToHide){
							g.renderer.enabled = false;
						}
						break;
					case 4:
						CancerCell.ActivateCancerCellsRenderer(cancerCellsTransTo3);
						foreach(GameObject g in transTo3CellsToHide){
							g.renderer.enabled = false;
						}
						break;
					case 5:
						CancerCell.ActivateCancerCellsRenderer(cancerCellsAni3);
						foreach(GameObject g in ani3CellsToHide){
							g.renderer.enabled = false;
						}
						break;
				}
				cellGrowthState = CELL_GROWTH_STATES.GROW;
				break;
	    	// Advances the round's timeline at pause speed times cellAnimationSpeed; on reaching
	    	// 100 percent it switches off the modifier, sets the alignment range and enters
	    	// ALIGN_NET, except round 5, which enters LEERLAUF.
	    	case CELL_GROWTH_STATES.GROW:
				actualPointCacheAnimationTime = actualPointCacheAnimationTimes[cellGrowthRound];
				actualPointCacheAnimationTime.Update(actualSpeed*cellAnimationSpeed);
				actualPointCacheTime = actualPointCacheAnimationTime.GetTime();

				if(actualPointCacheAnimationTime.actualPercent == 1){
					cellGrowthState = cellGrowthRound < 5 ? CELL_GROWTH_STATES.DELAY : CELL_GROWTH_STATES.LEERLAUF;
					switch(cellGrowthRound){
						case 0:
							CancerCell.DeActivateCancerCellsModifier(cancerCellsTransTo1);
							alignNetStart = 3.19f;
							alignNetEnd = 3.486849f;
							state = STATES.ALIGN_NET;
							break;
						case 1:
							CancerCell.DeActivateCancerCellsModifier(cancerCellsAni1);
							alignNetStart = 22.07f;
							alignNetEnd = 20.46685f;
							state = STATES.ALIGN_NET;
							break;
						case 2:
							CancerCell.DeActivateCancerCellsModifier(cancerCellsTransTo2);
							alignNetStart = 27.11f;
							alignNetEnd = 27.11685f;
							// Finishing round 2 starts the second capillary.
							cappilary2Grow = true;
							state = STATES.ALIGN_NET;
							break;
						case 3:
							CancerCell.DeActivateCancerCellsModifier(cancerCellsAni2);
							alignNetStart = 46.1f;
							alignNetEnd = 51.92685f;
							state = STATES.ALIGN_NET;
							break;
						case 4:
							CancerCell.DeActivateCancerCellsModifier(cancerCellsTransTo3);
							alignNetStart = 58.57f;
							alignNetEnd = 58.07685f;
							state = STATES.ALIGN_NET;
							break;
						case 5:
							CancerCell.DeActivateCancerCellsModifier(cancerCellsAni3);
							state = STATES.LEERLAUF;
							break;
					}
					alignNetTime = 0;
				}

				// Maps cell time onto the net's timeline with a fixed offset per round, e.g. round
				// 2 at cell time 2 sets the net to 22.45; round 0 moves the net only past 3.47, so
				// 5 gives 1.53. This still runs on the frame a round completes.
				switch(cellGrowthRound){
					case 0:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsTransTo1, actualPointCacheTime);
						if(actualPointCacheTime > 3.47f){
							collagenNet.SetPointCacheTime(actualPointCacheTime-3.47f);
						}
						break;
					case 1:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsAni1, actualPointCacheTime);
						collagenNet.SetPointCacheTime(actualPointCacheTime+3.47f-0.4f);
						break;
					case 2:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsTransTo2, actualPointCacheTime);
						collagenNet.SetPointCacheTime(actualPointCacheTime+20.45f);
						break;
					case 3:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsAni2, actualPointCacheTime);
						collagenNet.SetPointCacheTime(actualPointCacheTime+27.10f);
						break;
					case 4:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsTransTo3, actualPointCacheTime);
						collagenNet.SetPointCacheTime(actualPointCacheTime+51.91f);
						break;
					case 5:
						CancerCell.SetCancerCellsPointCacheTime(cancerCellsAni3, actualPointCacheTime);
						collagenNet.SetPointCacheTime(actualPointCacheTime+58.06f);
						break;
				}
				break;
	    	// Waits growthDelay seconds and also needs the delayed slider below 50, so a high
	    	// slider holds growth between rounds for as long as it stays high.
	    	case CELL_GROWTH_STATES.DELAY:
				actualgrowthDelay-= Time.deltaTime;
				
				if((actualgrowthDelay <= 0) && (delayedMicroNutrient < 50f)){
					cellGrowthState = CELL_GROWTH_STATES.PREPARE;
				}
				break;
	    	case CELL_GROWTH_STATES.LEERLAUF:
				break;
		}
	}

	/// <summary>
	/// Called after the main switch on every Update, whatever the state, so capillaries grow
	/// alongside cell growth.
	/// </summary>
	private void KappilarenWachtum(){
		if(cappilary1Grow){
			actualPointCacheAnimationTime = actualCappilaryPointCacheAnimationTimes[0];
			
			// First-frame setup for capillary 1: renderer on, timeline reset, center animation
			// started, biomarker opened at its first position.
			if(!cappilary1Active){
				cappilary1Active = true;
				Cappilary.ActivateCappilariesRenderer(cappilary1);
				actualPointCacheAnimationTime.Reset();
				cappilary1CenterAnimation.Play();
				bioMarker.close = false;
				bioMarker.transform.position = bioMarker1stPosition;
			}
			// Growth rate is pause speed * 0.3 * the stop-start ramp, so the capillary keeps
			// moving until the ramp reaches 0.
			actualPointCacheAnimationTime.Update(actualSpeed*cappilaryGrowthSpeed*cappilaryAnimationSpeed);
			actualPointCacheTime = actualPointCacheAnimationTime.GetTime();

			// The emitter runs and the biomarker is open only while the delayed slider is below
			// 50.
			ChemicalMessanger.emitter1Active = delayedMicroNutrient < 50f;
			bioMarker.close = delayedMicroNutrient >= 50f;
	
			Cappilary.SetCappilariesPointCacheTime(cappilary1, actualPointCacheTime);
			cappilary1CenterAnimationState.time = actualPointCacheTime;

			////////////// cappilaryMarker.close /////////////////////////////
			if(cappilaryMarker.close && actualPointCacheTime > 1.5f)
			{
				cappilaryMarker.close = false;
			}
			//////////////////////////////////////////////////////////////////
			
			if(actualPointCacheAnimationTime.actualPercent == 1){
				cappilary1CenterAnimation.Stop();
				ChemicalMessanger.emitter1Active = false;
				cappilary1Grow = false;
				bioMarker.close = true;
			}
		}
		
		// Mirrors capillary 1 with the second timeline and moves the biomarker to its second
		// position; it has no capillary marker logic.
		if(cappilary2Grow){
			actualPointCacheAnimationTime = actualCappilaryPointCacheAnimationTimes[1];
			
			if(!cappilary2Active){
				cappilary2Active = true;
				Cappilary.ActivateCappilariesRenderer(cappilary2);
				actualPointCacheAnimationTime.Reset();
				cappilary2CenterAnimation.Play();
				bioMarker.close = false;
				bioMarker.transform.position = bioMarker2ndPosition;
			}
			
			actualPointCacheAnimationTime.Update(actualSpeed*cappilaryGrowthSpeed*cappilaryAnimationSpeed);
			actualPointCacheTime = actualPointCacheAnimationTime.GetTime();

			ChemicalMessanger.emitter2Active = delayedMicroNutrient < 50f;
			bioMarker.close = delayedMicroNutrient >= 50f;

			Cappilary.SetCappilariesPointCacheTime(cappilary2, actualPointCacheTime);
			cappilary2CenterAnimationState.time = actualPointCacheTime;

			if(actualPointCacheAnimationTime.actualPercent == 1){
				cappilary2CenterAnimation.Stop();
				ChemicalMessanger.emitter2Active = false;
				cappilary2Grow = false;
				bioMarker.close = true;
			}
		}
	}
}
