/*
 * Adds a ripple deformer and drives its amplitude from how far ctrl's x scale departs from 1,
 * updating only when that scale changes.
 */
using UnityEngine;

public class ScaleXControlWoble : MonoBehaviour {
 
	private MegaRipple ripple;
	public Transform ctrl;
	
	private float lastX = 0.0f;
	private float amplitude = 0.1f;
	
	// Use this for initialization
	void Start () {	
		this.gameObject.AddComponent<MegaModifyObject>();
		ripple = this.gameObject.AddComponent<MegaRipple>();
		ripple.wave = 0.1f;
		
	}
	
	// Update is called once per frame
	void Update () {	
		if(ripple == null)
			return;
		
		if(ctrl.localScale.x != lastX)
		{
			// A scale of exactly 1 stops animation; 1.5 gives amp 0.05 and 0.5 gives −0.05.
			ripple.animate = (ctrl.localScale.x == 1) ? false : true;

			ripple.amp = amplitude * (ctrl.localScale.x - 1);
			ripple.amp2 = amplitude * (ctrl.localScale.x - 1);
			lastX = ctrl.localScale.x;
		}
	}
}
