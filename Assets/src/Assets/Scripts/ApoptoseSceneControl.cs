/*
 * Plays a two-round growth of cancer cells and then collapses them. Start builds two cell groups
 * from their root objects and defines two point-cache time ranges, one per round. ZellWachstum
 * steps a per-frame state machine: PREPARE picks the round's range and poses its cells,
 * ACTIVATE_RENDERER shows those cells and hides the matching listed objects, GROW advances time
 * and moves the collagen net along, and DELAY waits between rounds. ApoptoseHook advances the
 * collapse of whichever groups have started. Reset restores the cells, the hidden objects and the
 * growth state.
 */
using UnityEngine;


public class ApoptoseSceneControl : MetastaseSceneControl {
	
	public enum CELL_GROWTH_STATES {
		RESET,
		PREPARE,
		ACTIVATE_RENDERER,
		GROW,
		DELAY,
		LEERLAUF
	}
	
	public GameObject cancerCellsAni3RootObject;
	public GameObject cancerCellsTransTo3RootObject;

	public GameObject[] ani3CellsToHide;
	public GameObject[] transTo3CellsToHide;

	/// <summary>
	/// Filled in Start with one CancerCell for each object under the root that carries a modifier
	/// component.
	/// </summary>
	CancerCell[] cancerCellsAni3;
	CancerCell[] cancerCellsTransTo3;
	

	/// <summary>
	/// It is -1 after RESET, 0 while the transTo3 group grows and 1 while the ani3 group grows. It
	/// indexes actualPointCacheAnimationTimes, so it must stay at 0 or 1 inside PREPARE.
	/// </summary>
	public int cellGrowthRound = 0;
	public CELL_GROWTH_STATES cellGrowthState = CELL_GROWTH_STATES.RESET;
	public float growthDelay;
	float actualgrowthDelay;
	
	/// <summary>
	/// A factor from 0 to 1 applied to the growth speed in GROW. Update moves it toward 1 or 0 at
	/// 0.5 per second, so a full swing takes 2 seconds.
	/// </summary>
	float cellAnimationSpeed;
	
	PointCacheAnimationTime actualPointCacheAnimationTime;
	PointCacheAnimationTime[] actualPointCacheAnimationTimes;

	PointCacheAnimationTime[] actualCappilaryPointCacheAnimationTimes;

	public override void Start () {

		cancerCellsAni3 = CancerCell.InitCancerCells(cancerCellsAni3RootObject);
		Debug.Log("uuu " + cancerCellsAni3.Length);
		cancerCellsTransTo3 = CancerCell.InitCancerCells(cancerCellsTransTo3RootObject);

		base.Start();

		// There are only two entries. A finished round 1 goes to LEERLAUF, not DELAY, so PREPARE
		// never increments past index 1.
		actualPointCacheAnimationTimes = new PointCacheAnimationTime[2];

		// Round 0 runs point-cache time from 0 to 6.66, and round 1 runs it from 0 to 20.
		actualPointCacheAnimationTimes[0] = new PointCacheAnimationTime(0	, 6.66f, false	);
		actualPointCacheAnimationTimes[1] = new PointCacheAnimationTime(0	, 20, false	);


		collagenNet.noiseMaxStrengthMultiplier = 1f;

	}


	public override void Update () {
		base.Update();

		// For example, from 0 it takes 2 seconds of delayedMicroNutrient below 50 to reach full
		// speed. At 50 or more, growth in GROW slows until it freezes at 0.
		if(delayedMicroNutrient < 50) {
			cellAnimationSpeed = Mathf.Min(cellAnimationSpeed + Time.deltaTime * .5f, 1);
		}
		else {
			cellAnimationSpeed = Mathf.Max(cellAnimationSpeed - Time.deltaTime * .5f, 0);
		}
	}
	
	protected override void Reset() {
		base.Reset();
		
		// ResetCancerCells turns every renderer back on. So only the ani3 group is hidden again,
		// and the transTo3 cells stay visible from the start.
		CancerCell.ResetCancerCells(cancerCellsAni3);
		CancerCell.ResetCancerCells(cancerCellsTransTo3);
		
		CancerCell.DeActivateCancerCellsRenderer(cancerCellsAni3);
		// Re-shows every object that ACTIVATE_RENDERER hid in earlier runs.
		foreach (GameObject go in transTo3CellsToHide)
		{
			go.renderer.enabled = true;
		}
		foreach (GameObject go in ani3CellsToHide)
		{
			go.renderer.enabled = true;
		}
		
		cellGrowthState = CELL_GROWTH_STATES.RESET;
		// Resets to full speed so the first round does not have to ramp up.
		cellAnimationSpeed = 1;

		collagenNetObject.renderer.material.SetTextureScale("_MainTex", new Vector2(3 , 3 ));
		collagenNetObject.renderer.material.SetTextureScale("_BumpMap", new Vector2(3 , 3 ));

	}
	
	protected override void ZellWachstum() {
		switch(cellGrowthState) {
			// -1 makes PREPARE's increment land on round 0.
			case CELL_GROWTH_STATES.RESET: cellGrowthRound = -1; cellGrowthState = CELL_GROWTH_STATES.PREPARE; break;
			case CELL_GROWTH_STATES.PREPARE:

				cellGrowthRound++;
				// The range is reset and its start time is written to the cells here.
				// ACTIVATE_RENDERER, one frame later, therefore reveals cells already in their
				// first pose.
				actualPointCacheAnimationTime = actualPointCacheAnimationTimes[cellGrowthRound];
				actualPointCacheAnimationTime.Reset();

				cellGrowthState = CELL_GROWTH_STATES.ACTIVATE_RENDERER;
				actualgrowthDelay = growthDelay;

				actualPointCacheTime = actualPointCacheAnimationTime.GetTime();

				switch(cellGrowthRound) {
					case 0: 
						CancerCell.SetCancerCellsPointCacheTime(
							cancerCellsTransTo3, 
							actualPointCacheTime
						);

						CancerCell.ActivateCancerCellsModifier(cancerCellsTransTo3);
					break;
					case 1: 

						CancerCell.SetCancerCellsPointCacheTime(
							cancerCellsAni3, 
							actualPointCacheTime
						);
						CancerCell.ActivateCancerCellsModifier(cancerCellsAni3);



					break;
				}



            break;
            // Each state here lasts one Update call, so the cells appear one frame after they were
            // posed.
            case CELL_GROWTH_STATES.ACTIVATE_RENDERER:
                switch (cellGrowthRound)
                {
                    case 0:
                        CancerCell.ActivateCancerCellsRenderer(cancerCellsTransTo3);
                        foreach (GameObject go in transTo3CellsToHide)
                        {
                            // The animated group takes over from these objects, which stay hidden
                            // until Reset.
                            go.renderer.enabled = false;
                        }
                        break;

                    case 1:
                        CancerCell.ActivateCancerCellsRenderer(cancerCellsAni3);
                        foreach (GameObject go in ani3CellsToHide)
                        {
                            go.renderer.enabled = false;
                        }
                        break;
                }



                cellGrowthState = CELL_GROWTH_STATES.GROW;
                break;
			case CELL_GROWTH_STATES.GROW:
				
				// The time only advances by actualSpeed times cellAnimationSpeed. With
				// cellAnimationSpeed at 0 the round stays where it is.
				actualPointCacheAnimationTime.Update(actualSpeed * cellAnimationSpeed);
				
               
			 	actualPointCacheTime = actualPointCacheAnimationTime.GetTime();
           
				// A finished round 0 waits in DELAY. A finished round 1 idles in LEERLAUF and also
				// sets the scene's state to STATES.LEERLAUF. Either way, that round's modifiers
				// are switched off.
				if(actualPointCacheAnimationTime.actualPercent == 1) {
					cellGrowthState = (cellGrowthRound >= 1) ? CELL_GROWTH_STATES.LEERLAUF : CELL_GROWTH_STATES.DELAY;


					switch(cellGrowthRound) {
						case 0: CancerCell.DeActivateCancerCellsModifier(cancerCellsTransTo3); break;
						case 1: 
							CancerCell.DeActivateCancerCellsModifier(cancerCellsAni3);
							state = STATES.LEERLAUF;
						break;
					}

				}

				
				// This still runs on the frame the round finishes, so the final time is written as
				// well.
				switch(cellGrowthRound) {
					case 0: 
						CancerCell.SetCancerCellsPointCacheTime(
							cancerCellsTransTo3, 
							actualPointCacheTime
						);
						// Keeps the collagen net in step with the cells at a fixed offset that
						// differs per round.
						collagenNet.SetPointCacheTime(actualPointCacheTime + 51.91f );	

					break;
					case 1: 

						CancerCell.SetCancerCellsPointCacheTime(
							cancerCellsAni3, 
							actualPointCacheTime
						);



						collagenNet.SetPointCacheTime(actualPointCacheTime + 58.06f);	

					break;
				}



			break;
			case CELL_GROWTH_STATES.DELAY:
				// After growthDelay has run out, the state stays in DELAY until
				// delayedMicroNutrient drops below 50.
				actualgrowthDelay -= Time.deltaTime;
				if(actualgrowthDelay <= 0) {
					if(delayedMicroNutrient < 50) {
						cellGrowthState = CELL_GROWTH_STATES.PREPARE;	
					}
				
				}
			break;
			case CELL_GROWTH_STATES.LEERLAUF:

			break;
		}
		
	}
	
	
	
	/// <summary>
	/// CollapseCancerCells steps every cell each call. The ani3 group only joins once round 1 has
	/// started. This hook only ever clears allDead and never sets it.
	/// </summary>
	protected override void ApoptoseHook() {

		if(!CancerCell.CollapseCancerCells(cancerCellsTransTo3)) {
			allDead = false;
		}

		if(cellGrowthRound > 0) {
			if(!CancerCell.CollapseCancerCells(cancerCellsAni3)) {
				allDead = false;
			}
		}

	}
	
}
