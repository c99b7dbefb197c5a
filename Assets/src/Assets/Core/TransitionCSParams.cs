/*
 * Parameter objects for transitions: an empty base type with subclasses carrying elastic period
 * and amplitude, or back overshoot, set through their constructors.
 */
using UnityEngine;

public class TransitionCSParams {}

public class ElasticTransitionCSParams : TransitionCSParams {
	public float period;
	public float amplitude;
	
	public ElasticTransitionCSParams( float period, float amplitude ) {
		this.period = period;
		this.amplitude = amplitude;
	}
}
public class BackTransitionCSParams : TransitionCSParams {
	public float overshoot;
	
	public BackTransitionCSParams( float overshoot ) {
		this.overshoot = overshoot;
	}
}
