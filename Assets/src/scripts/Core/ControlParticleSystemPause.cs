/*
 * Pauses or resumes this object's particle system whenever the global pause flag changes.
 */
using UnityEngine;

public class ControlParticleSystemPause : MonoBehaviour {
	
	/// <summary>
	/// Starts opposite to the flag so the first Update applies the current state.
	/// </summary>
	bool oldPause = !GlobalControl.isPaused;
	
	void Update () {
		if( oldPause != GlobalControl.isPaused )
		{
			oldPause = GlobalControl.isPaused;
			if( oldPause )
				this.particleSystem.Pause();
			else
				this.particleSystem.Play();
		}
	}
}
