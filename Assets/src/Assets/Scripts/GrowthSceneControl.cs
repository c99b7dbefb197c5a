/*
 * Runs the growth scene. Each frame Update reads the pause flag and the nutrient slider, then
 * derives the collagen fade and the number of pacmans. It then steps a scene state machine: RESET
 * restores cells, collagen and UI, PRE_DELAY waits, and ZellWachstum grows cells and collagen net
 * through five time ranges. Once the slider reaches 85, apoptosis is latched and the UI is locked.
 * The growth then switches to APOPTOSE at the next DELAY or after the last round. There, every
 * cell and the net collapse until all report done, which leads to SZENENENDE. ResetScene sends the
 * scene back to RESET.
 */
using UnityEngine;

public class GrowthSceneControl : SceneController {
	
	public enum GROWTH_STATES {
		RESET,
		PREPARE,
		GROW,
		DELAY,
		LEERLAUF
	}
	
	public enum STATES {
		RESET,
		DEACTIVATE_MODIFIER,
		PRE_DELAY,
		ZELL_WACHSTUM,
		APOPTOSE,
		SZENENENDE,
		LEERLAUF
	}
	
	bool pauseScene;
	float microNutrient;
	/// <summary>
	/// Growth and collagen use the delayed value. Apoptosis needs both the delayed and the current
	/// value at 85 or more.
	/// </summary>
	float delayedMicroNutrient;

	
	/*
	 * CANCER CELLS
	 * 
	 */
	
	public float preDelay = 2;
	public float growthDelay = 2;
	
	private int startNumPacmans = 100;
	private float normalSpeed = .2f;	 // 1/5 s
	
	public GameObject collagenNetObject;
	Collagen collagenNet;
	float actualMaxCollagen; 
	
	public GameObject cancerCellsRootObject;
	CancerCell[] cancerCells;
	int cancerCellCount;
	
	// EXTRA
	public Renderer healthyCell;
	
	PointCacheAnimationTime actualPointCacheAnimationTime;
	PointCacheAnimationTime[] actualPointCacheAnimationTimes;
	float actualPointCacheTime;
	
	public STATES state;
	float actualPreDelay;
	
	public GROWTH_STATES growthState; 
	float actualgrowthDelay;
	
	public int growthRound = 0;

	public GameObject pacmanAndLysinEmitter;
	/// <summary>
	/// Set to 1 plus growthRound, so it ranges from 1 to 5 across the rounds.
	/// </summary>
	float numPacmansMultiplierByAnimation = 1f;
	float numPacmansMultiplierBySlider;
	
	int i;
	float actualSpeed;

	public KollagenaseAnim kollagenaseLittle;

	public Marker cancerCellMarker;
	public Marker collagenMarker;
	public Marker pacmanMarker;
	
	bool pacmanMarkerShown = false;
	
	bool apoptosis = false;

	// Use this for initialization
	public void Start () {

		// Builds one CancerCell per modifier component under the root, the same way
		// CancerCell.InitCancerCells does.
		MegaModifyObject[] mods = cancerCellsRootObject.GetComponentsInChildren<MegaModifyObject>();



		cancerCellCount = mods.Length;
		
		cancerCells = new CancerCell[cancerCellCount];

		for(i = 0; i < cancerCellCount; i++) {
			cancerCells[i] = new CancerCell(
				mods[i].gameObject,
				0
			);

		}

		// INIT COLLAGEN
		collagenNet = new Collagen(collagenNetObject); 
		collagenNet.noiseMaxStrengthMultiplier = 5f;	// multiplier for noise at kollagen stronger then for tumors
		
		// init pointcacheanimationstimes for growing needs
		// divide complete time into growth rounds
		actualPointCacheAnimationTimes = new PointCacheAnimationTime[5];
		
		// The five ranges follow each other from 0.8 to 15.01. RESET poses the cells at 0.8 so
		// round 0 starts without a jump.
		actualPointCacheAnimationTimes[0] = new PointCacheAnimationTime(	.8f, 	3, true ) ;
		actualPointCacheAnimationTimes[1] = new PointCacheAnimationTime(	3, 	5, true  ) ;
		actualPointCacheAnimationTimes[2] = new PointCacheAnimationTime(	5, 	7.67f, true  ) ;
		actualPointCacheAnimationTimes[3] = new PointCacheAnimationTime(	7.67f, 10.01f, true  ) ;
		actualPointCacheAnimationTimes[4] = new PointCacheAnimationTime(	10.01f, 15.01f, true  ) ;
		
		// stopp and hide healthy cell
		healthyCell.enabled = false;
	}
	
	
	public override void ResetScene(CoreEvent coreEvent) {
		base.ResetScene(coreEvent);
		state = STATES.RESET;
	}	
	
	
	public void Update () {

		pauseScene = GlobalControl.isPaused;
		microNutrient = MicroNutrientSlider.actualValue;
		delayedMicroNutrient = MicroNutrientSlider.delayedValue;

		// While paused, the method returns here, so delays, growth and collapse all stand still.
		if(pauseScene) { return; }
		
		actualSpeed = (pauseScene) ? 0 : normalSpeed;

		// For example, at 60: p = 0.5, so actualMaxCollagen sits halfway between
		// CFG.kollagenMinPercent and 1, and the slider multiplier is 0.55. In round 0 that gives
		// 100 × 1 × 0.55 = 55 pacmans. Between 70 and 85 nothing is changed, so the last values
		// stay.
		if(delayedMicroNutrient < 50) {
			// reset for normal growing
			actualMaxCollagen = CFG.kollagenMinPercent;
			numPacmansMultiplierBySlider = 1;
		}
		else if(delayedMicroNutrient < 70) {
			float p = (delayedMicroNutrient - 50) / 20f;
			actualMaxCollagen = CFG.kollagenMinPercent + (1f - CFG.kollagenMinPercent) * p;
			numPacmansMultiplierBySlider =  (1 - .9f * p);
		}
		else if(delayedMicroNutrient < 85) {

		}
		else {
			if(microNutrient >= 85) {
				numPacmansMultiplierBySlider = 0;		

				// The flag latches once and is only cleared in RESET, so moving the slider back
				// does not cancel apoptosis.
				if(!apoptosis) {
					apoptosis = true;
					MicroNutrientSwitcher.instance.disabled = true;
					MicroNutrientSlider.instance.disabled = true;
				}
			}
		}

		// The flag makes the marker change only when crossing 85, not on every frame.
		if(pacmanMarkerShown && delayedMicroNutrient >= 85) {
			pacmanMarkerShown = false;
			pacmanMarker.close = true;
		}
		else if(!pacmanMarkerShown && delayedMicroNutrient < 85) {
			pacmanMarkerShown = true; 
			pacmanMarker.close = false;
		}
		
		// During collapse and at scene end the fade is no longer overwritten here.
		if(state != STATES.APOPTOSE && state != STATES.SZENENENDE) {
			collagenNet.SetFade(actualMaxCollagen);
		}
		
		// modify start value
		ParticleBillboardStarEmitter.numPacmans = Mathf.RoundToInt(startNumPacmans 
			* numPacmansMultiplierByAnimation 
			* numPacmansMultiplierBySlider);
		
		
		switch(state) {
		case STATES.RESET:

			healthyCell.enabled = false;
			
			// RESET does all of its work in one frame and then moves on.
			for(i = 0; i < cancerCellCount; i++) { cancerCells[i].Reset(); }
			
			// collagen
			collagenNet.Reset();
			collagenNet.ActivateRenderer();
			

			// env
			state = STATES.DEACTIVATE_MODIFIER;

			actualPreDelay = preDelay;
			
			growthState = GROWTH_STATES.RESET;

			apoptosis = false;

			// UI
			if(MicroNutrientSlider.instance) {
				MicroNutrientSlider.instance.ResetSlider();
			}
			
			if(MicroNutrientSwitcher.instance) {
				MicroNutrientSwitcher.instance.disabled = false;	
			}

			kollagenaseLittle.noCancer = false;
			
			numPacmansMultiplierByAnimation = 1;

			cancerCellMarker.close = false;
			collagenMarker.close = false;

			collagenNet.SetPointCacheTime(0.96000004f );
			collagenNet.SetTiling(0.5f*1.19187206f );

			// Poses the cells at 0.8, the start of round 0.
			for(i = 0; i < cancerCellCount; i++) { cancerCells[i].SetPointCacheTime(.8f); }
			
			break;
		case STATES.DEACTIVATE_MODIFIER:
			
			state = STATES.PRE_DELAY;
			break;
		case STATES.PRE_DELAY:
			
			// The frame on which the delay reaches 0 still stays here. ZELL_WACHSTUM begins on the
			// next frame.
			if(actualPreDelay > 0) {
				actualPreDelay -= Time.deltaTime;
			}
			else {
				state = STATES.ZELL_WACHSTUM;
			}
			
			break;
		case STATES.ZELL_WACHSTUM:
			
			ZellWachstum();
			
			break;
		case STATES.APOPTOSE:
			
			// has to do them all --> dont abort apoptose after on fail
			kollagenaseLittle.noCancer = true;


			bool allDead = true;
			
			foreach(CancerCell cancerCell in cancerCells) {
				if(!cancerCell.Collapse()) {
					allDead = false;
				}
			}
			
			if(!collagenNet.Collapse()) {
				allDead = false;
			}
			
			// Only when every cell and the net have finished does the scene end. It then
			// highlights the reset button and closes both markers.
			if(allDead) {
				state = STATES.SZENENENDE;
				MainInfoBox.instance.highlightResetButton = true;
				cancerCellMarker.close = true;
				collagenMarker.close = true;
			}
			
			break;
		case STATES.SZENENENDE: break;
		}
		
	}
	
	
	public void ZellWachstum() {
		switch(growthState) {
		// -1 makes PREPARE's increment land on round 0.
		case GROWTH_STATES.RESET: growthRound = -1; growthState = GROWTH_STATES.PREPARE; break;
		case GROWTH_STATES.PREPARE:
			
			growthRound++;
			actualPointCacheAnimationTime = actualPointCacheAnimationTimes[growthRound];
			actualPointCacheAnimationTime.Reset();
			
			growthState = GROWTH_STATES.GROW;
			actualgrowthDelay = growthDelay;

			// For example, round 2 gives a multiplier of 3: 300 pacmans while the slider
			// multiplier is 1.
			numPacmansMultiplierByAnimation = 1 + growthRound;
			
			
			break;
		case GROWTH_STATES.GROW:
			
			
			actualPointCacheAnimationTime.Update (actualSpeed);
			actualPointCacheTime = actualPointCacheAnimationTime.GetTime();
			
			// Round 0 finishing shows the healthy cell. Round 4 ends the growth in LEERLAUF, and
			// the others wait in DELAY.
			if(actualPointCacheAnimationTime.actualPercent == 1) {
				if(growthRound == 0) {

					healthyCell.enabled = true;
				}
				growthState = (growthRound >= 4) ? GROWTH_STATES.LEERLAUF : GROWTH_STATES.DELAY;
			}

			
			// set animation of all cancer cells
			for(i = 0; i < cancerCellCount; i++) {
				cancerCells[i].SetPointCacheTime(
				actualPointCacheTime
				);
			}
			
			collagenNet.SetPointCacheTime(
				actualPointCacheTime + .16f
			);
			
			// Tiling grows with time. For example, at 0.8 it is 0.8 / 15.01 × 1.5 + 0.5 ≈ 0.58,
			// and at 15.01 it is 2.0.
			collagenNet.SetTiling(actualPointCacheTime / (15.01f) * 1.5f + .5f);
			
			break;
		case GROWTH_STATES.DELAY:

			// abort growth
			if(apoptosis) {
				state = STATES.APOPTOSE;
			}

			actualgrowthDelay -= Time.deltaTime;
			if(actualgrowthDelay <= 0) {
				// After the delay has run out, the next round waits until the delayed nutrient
				// drops below 50.
				if(delayedMicroNutrient < 50) {
					growthState = GROWTH_STATES.PREPARE;
				}
			}
			
			break;
			
		case GROWTH_STATES.LEERLAUF: 

			// trigger apopotse
			if(apoptosis) {

				state = STATES.APOPTOSE;
				// The controls were already disabled when apoptosis latched. Here they are set
				// again as growth ends.
				MicroNutrientSlider.instance.disabled = true;
				MicroNutrientSwitcher.instance.disabled = true;
			}
			break;
		}
	}
	
}
