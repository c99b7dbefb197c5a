/*
 * Plays a timed collapse on one object as a state machine, advanced one step per call to Collapse.
 * It waits a random pre-delay, then turns on the noise modifier. Over one second it ramps the
 * noise strength, the noise frequency and the material's _texLerp, waits one more second, then
 * fades the material's _fade from 1 to 0 over half a second and reports that it is done. Reset
 * puts the point cache, noise, material and state back to their start values and draws a new
 * random delay.
 */
using UnityEngine;

public class ApoptoseMegaAnimationObject {

	public GameObject gameObject;
	public MegaPointCache pointCache;
	public MegaModifyObject modifyObject;
	public MegaNoise noise;
	public Renderer renderer;
	/// <summary>
	/// Used twice: first as the random wait counted down in PRE_DELAY, then as the fixed one-second
	/// wait in DELAY_FOR_COLLAPSE.
	/// </summary>
	public float collapsePreDelay = 0f;
	private float extraDelay = 0f;
	public enum COLLAPSE_STATES {
		PRE_DELAY,
		NOISE_START,
		DEFORM,
		DELAY_FOR_COLLAPSE,
		COLLAPSE,
		LEERLAUF
	}
	public COLLAPSE_STATES state = COLLAPSE_STATES.PRE_DELAY;
	private float deformTime = 0f;
	private float collapseTime = 0f;
	private float noiseStrength = 0f;
	private float noiseFreq = 0f;

	public ApoptoseMegaAnimationObject(GameObject gameObject, float extraDelay) {
		this.gameObject = gameObject;
		this.pointCache = gameObject.GetComponent("MegaPointCache") as MegaPointCache;
		this.modifyObject = gameObject.GetComponent("MegaModifyObject") as MegaModifyObject;
		this.noise = gameObject.GetComponent("MegaNoise") as MegaNoise;
		this.renderer = gameObject.renderer;

		this.extraDelay = extraDelay;
		// For example, an extraDelay of 1 gives a wait of between 1 and 3 seconds.
		this.collapsePreDelay = extraDelay + Random.Range(0f, 2f);
	}

	public void Reset() {
		if (pointCache) {
			pointCache.animated = false;
			pointCache.time = 0f;
		}
		this.collapsePreDelay = extraDelay + Random.Range(0f, 2f);		
		noise.ModEnabled = false;
		ResetMaterial();
		this.state = COLLAPSE_STATES.PRE_DELAY;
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
	public void SetTime(float time) {
		if (pointCache) {
			pointCache.time = time;
		}
	}
	public void DeActivateNoise() {
		noise.ModEnabled = false;
	}
	public void ResetMaterial(){
		renderer.material.SetFloat("_texLerp", 0f);
		renderer.material.SetFloat("_fade", 1f);
	}
	/// <summary>
	/// Advances by Time.deltaTime, so it should be called once per frame. NOISE_START uses one call
	/// and no time. Returns true only in LEERLAUF, and keeps returning true until Reset.
	/// </summary>
	public bool Collapse() {
		bool collapsed = false;
		switch (state) {
		case COLLAPSE_STATES.PRE_DELAY:
			collapsePreDelay -= Time.deltaTime;
			if (collapsePreDelay <= 0f) {
				state = COLLAPSE_STATES.NOISE_START;
			}
			break;
		case COLLAPSE_STATES.NOISE_START:
			modifyObject.enabled = true;
			noise.ModEnabled = true;
			noise.Animate = true;
			// Strength starts at zero so the noise grows in smoothly from the first DEFORM frame.
			noise.Strength = Vector3.zero;
			noise.Fractal = true;
			state = COLLAPSE_STATES.DEFORM;
			deformTime = 0f;
			break;
		case COLLAPSE_STATES.DEFORM:
			deformTime += Time.deltaTime;
			if (deformTime >= 1f) {
				// Clamped so the final values are exactly strength 0.05 and frequency 20.
				deformTime = 1f;
				state = COLLAPSE_STATES.DELAY_FOR_COLLAPSE;
				collapsePreDelay = 1f;
				collapseTime = 0f;
			}
			// For example, after 0.5 s deformTime is 0.5, which gives a strength of 0.025 on each
			// axis and a frequency of 10.
			noiseStrength = deformTime * 0.05f;
			noiseFreq = deformTime * 20f;
			noise.Strength = new Vector3(noiseStrength, noiseStrength, noiseStrength);
			noise.Freq = noiseFreq;
			renderer.material.SetFloat("_texLerp", deformTime);

			break;
		case COLLAPSE_STATES.DELAY_FOR_COLLAPSE:
			if (collapsePreDelay > 0f) {
				collapsePreDelay -= Time.deltaTime;
			}
			else {
				state = COLLAPSE_STATES.COLLAPSE;
			}
			break;
		case COLLAPSE_STATES.COLLAPSE:
			// Runs at double rate, so the fade takes 0.5 s. After 0.25 s collapseTime is 0.5 and
			// _fade is 0.5.
			collapseTime += Time.deltaTime * 2f;
			if (collapseTime >= 1f) {
				collapseTime = 1f;
				state = COLLAPSE_STATES.LEERLAUF;
	
				// Only the noise is turned off here; modifyObject stays enabled.
				noise.ModEnabled = false;
			}
			renderer.material.SetFloat("_fade", 1 - collapseTime);
			break;
		case COLLAPSE_STATES.LEERLAUF:
			collapsed = true;
			break;
		}
		return collapsed;
	}
}
