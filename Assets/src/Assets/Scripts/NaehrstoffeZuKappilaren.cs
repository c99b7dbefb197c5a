using UnityEngine;

/// <summary>
/// The static flag switches all child spline emitters on or off together each frame.
/// </summary>
public class NaehrstoffeZuKappilaren : MonoBehaviour {

	public static bool emittersActive = false;

	ParticleSplineMissileEmitter[] missleEmitters;

	// Use this for initialization
	public void Start () {

		// Children are collected once; emitters added later are not switched.
		missleEmitters = GetComponentsInChildren<ParticleSplineMissileEmitter>();

	}
	
	// Update is called once per frame
	public void Update () {

		foreach(ParticleSplineMissileEmitter e in missleEmitters) {
			e.doSpawn = emittersActive;
		}

	}
}
