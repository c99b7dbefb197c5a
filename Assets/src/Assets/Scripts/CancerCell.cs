/*
 * Wraps one animated cell: its point cache, modifier, noise component and renderer, plus a
 * collapse state machine. Collapse is called once per frame. It enables noise, waits a random
 * pre-delay, then over 2 seconds raises noise strength and _texLerp. It waits 5 seconds, fades
 * _fade to 0 over 2 seconds, hides the cell and from then on returns true. Reset puts the cell
 * back in PREPARE with a fresh delay and material values. The static helpers apply each operation
 * to a whole array, and InitCancerCells builds the array from a root object.
 */
using UnityEngine;

public class CancerCell {
	
	public enum COLLAPSE_STATES {
		PREPARE,
		PRE_DELAY,
		NOISE_START,
		DEFORM,
		DELAY_FOR_COLLAPSE,
		COLLAPSE,
		LEERLAUF
	}
	
	
	/*
	 * PROPERTIES
	 * 
	 */
	
	public GameObject gameObject;
	
	public MegaPointCache pointCache;
	public MegaModifyObject modifyObject;
	public MegaNoise noise;
	public Renderer renderer;
	
	/// <summary>
	/// This field is used twice: first as the random wait before noise starts, then reset to 5 for
	/// the wait before the fade.
	/// </summary>
	public float collapsePreDelay;
	
	private float extraCollapseDelay;
	
	
	/*
	 * GLOBALS
	 * 
	 */
	
	private static int i;
	
	public COLLAPSE_STATES state = COLLAPSE_STATES.PREPARE;
	
	private float noiseFreq = 5f;
	private float noiseMaxStrength = .005f;
	
	private float deformTime;
	private float collapseTime;
	
	private float noiseStrength;
	
	/// <summary>
	/// The first pre-delay is the argument plus 0 to 4 seconds. The stored extraCollapseDelay,
	/// which Reset uses later, is always 3. For example, InitCancerCells passes 0, giving a first
	/// delay of 0 to 4 seconds and 3 to 5 seconds after each Reset.
	/// </summary>
	public CancerCell (GameObject gameObject, float extraCollapseDelay) {
		this.gameObject = gameObject;
		
		pointCache = gameObject.GetComponent<MegaPointCache>();
		modifyObject = gameObject.GetComponent<MegaModifyObject>();
		noise = gameObject.GetComponent<MegaNoise>();
		renderer = gameObject.renderer;
		
		this.extraCollapseDelay = 3;
		collapsePreDelay = extraCollapseDelay + Random.Range(0f, 4f); 
		
				
		// The point cache is optional. Its time is written from outside through SetPointCacheTime.
		if(pointCache) {
			pointCache.animated = false;
		}
		
	}
	
	
	public void Reset() {
		if(pointCache) {
			pointCache.animated = false;
			pointCache.time = 0;	
		}

		// After a Reset the delay is 3 plus 0 to 2 seconds, so cells start collapsing at staggered
		// moments.
		collapsePreDelay = extraCollapseDelay + Random.Range(0f, 2f); 

		// Undoes the end state of Collapse (noise off, modifier off, renderer hidden), so a
		// collapsed cell can collapse again.
		noise.ModEnabled = false;
		modifyObject.enabled = true;

		renderer.enabled = true;	
		
		ResetMaterial();
		
		state = COLLAPSE_STATES.PREPARE;
	}

	
	public void ActivateRenderer() {
		renderer.enabled = true;
	}
	
	public void DeActivateRenderer() {
		renderer.enabled = false;
	}
	
	public void ActivateModifier() {
		modifyObject.enabled = true;
	}
	
	public void DeActivateModifier() {
		modifyObject.enabled = false;
	}

	public void ActivatePointCache() {

		if(pointCache) {
			pointCache.ModEnabled = true;
		}
	}

	public void DeActivatePointCache() {
		if(pointCache) {
			pointCache.ModEnabled = false;
		}
	}
	

	
	public void SetPointCacheTime(float time) {
		if(pointCache) {
			pointCache.time = time;
		}
	}
	
	public void SetNoiseStrength(float strength) {
 		if(noise) {
			noise.Strength = new Vector3(strength, strength, strength);
		}
	}
	
	public void DeActivateNoise() {
		noise.ModEnabled = false;
	}
	public void ResetMaterial() {
		// These are the start values that Collapse ramps: _texLerp goes up from 0 and _fade goes
		// down from 1.
		renderer.material.SetFloat("_texLerp", 0);
		renderer.material.SetFloat("_fade", 1);
	}
	
	
	/// <summary>
	/// Each call advances one step. It returns true only in LEERLAUF, so the frame that finishes
	/// the fade still returns false and the next call returns true.
	/// </summary>
	public bool Collapse() {
		switch(state) {
			case COLLAPSE_STATES.PREPARE:
				

				ActivatePointCache();

				ActivateModifier();
				noise.ModEnabled = true;
				state = COLLAPSE_STATES.PRE_DELAY;
				break;

			case COLLAPSE_STATES.PRE_DELAY:
				
				collapsePreDelay -= Time.deltaTime;
				// This state is left on the first frame the delay reaches 0 or below.
				if(collapsePreDelay <= 0) { state = COLLAPSE_STATES.NOISE_START; }
				
				break;
			case COLLAPSE_STATES.NOISE_START:
				
				modifyObject.enabled = true;
				noise.ModEnabled = true;
				noise.Animate = true;
				// Strength starts at zero so the DEFORM ramp begins without a jump.
				noise.Strength = Vector3.zero;
				noise.Fractal = false;
				
				state = COLLAPSE_STATES.DEFORM;
				deformTime = 0;
				
				break;
			case COLLAPSE_STATES.DEFORM:
				
				
				// Scaled by 0.5, deformTime reaches 1 after 2 seconds. At that point noise
				// strength equals noiseMaxStrength, 0.005, and _texLerp is 1.
				deformTime += Time.deltaTime * .5f;
				
				if(deformTime >= 1) {
					deformTime = 1;
					state = COLLAPSE_STATES.DELAY_FOR_COLLAPSE;
					collapsePreDelay = 5;
					collapseTime = 0;
				} 
				
				noiseStrength = deformTime * noiseMaxStrength;
				
				noise.Strength = new Vector3(noiseStrength, noiseStrength, noiseStrength);
				noise.Freq = noiseFreq;
				renderer.material.SetFloat		 ("_texLerp", deformTime);
				
				break;
			case COLLAPSE_STATES.DELAY_FOR_COLLAPSE:
				// The delay is only decremented while positive, so the switch to COLLAPSE happens
				// one frame after it runs out.
				if(collapsePreDelay > 0) {
					collapsePreDelay -= Time.deltaTime;
				}
				else {
					state = COLLAPSE_STATES.COLLAPSE;	
				}
				break;
			case COLLAPSE_STATES.COLLAPSE:
				
				// The fade also takes 2 seconds. On the last frame _fade is written as 0 after the
				// renderer has already been hidden.
				collapseTime += Time.deltaTime * .5f;
				
				if(collapseTime >= 1) {
					collapseTime = 1;
					state = COLLAPSE_STATES.LEERLAUF;
					noise.ModEnabled = false;
					DeActivateModifier();
					renderer.enabled = false;
				} 
				
				renderer.material.SetFloat		 ("_fade", 1 - collapseTime);
				
				break;
			
			case COLLAPSE_STATES.LEERLAUF: return true;
		}
		
		return false;
	}
	
	
	
	
	//static functions
	
	public static CancerCell[] InitCancerCells(GameObject rootObject) {
		// GetComponentsInChildren includes the root itself, and each modifier component found
		// becomes one cell. A root without any gives an empty array.
		MegaModifyObject[] mods = rootObject.GetComponentsInChildren<MegaModifyObject>();
		
		int cancerCellCount = mods.Length;
		
		CancerCell[] cancerCells = new CancerCell[cancerCellCount];
		
		for(i = 0; i < cancerCellCount; i++) {
			cancerCells[i] = new CancerCell(
				mods[i].gameObject,
				0
				);
		}
		
		return cancerCells;
	}
	
	public static void ResetCancerCells(CancerCell[] cancerCells) {
		foreach(CancerCell cancerCell in cancerCells) { cancerCell.Reset(); }
	}
	
	/// <summary>
	/// Every cell is called even after one returns false, so all cells advance each frame. An empty
	/// array returns true.
	/// </summary>
	public static bool CollapseCancerCells(CancerCell[] cancerCells) {
		bool allCollapsed = true;
		
		foreach(CancerCell cc in cancerCells) {
			if(!cc.Collapse()) {
				allCollapsed = false;
			}
		}
		
		return allCollapsed;
	}
	
	public static void SetCancerCellsPointCacheTime(CancerCell[] cancerCells, float pointCacheTime) {
		foreach(CancerCell cancerCell in cancerCells) { cancerCell.SetPointCacheTime(pointCacheTime); }	
	}
	
	public static void DeActivateCancerCellsRenderer(CancerCell[] cancerCells) {
		foreach(CancerCell cancerCell in cancerCells) { cancerCell.DeActivateRenderer(); }
	}

	public static void ActivateCancerCellsModifier(CancerCell[] cancerCells) {
		foreach(CancerCell cancerCell in cancerCells) { cancerCell.ActivateModifier(); }
	}

	public static void DeActivateCancerCellsModifier(CancerCell[] cancerCells) {
		foreach(CancerCell cancerCell in cancerCells) { cancerCell.DeActivateModifier(); }
	}

	public static void ActivateCancerCellsRenderer(CancerCell[] cancerCells) {
		foreach(CancerCell cancerCell in cancerCells) { cancerCell.ActivateRenderer(); }
	}


}
