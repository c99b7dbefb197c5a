/*
 * Relays settings to the ParticleBillboardStarEmitter and LysinEmitter on the same object. The
 * setters only store values; SetMissleCount starts spawning and pushes the stored amounts to both
 * emitters. MakePause sets doPause on both.
 */
using UnityEngine;

public class SetPacman : MonoBehaviour {

	private int onSurfaceControlAmount;
	private int numSimultanousSpawnsLysin;
	
	
	public void SetOnSurfaceControlAmount(int onSurfaceControlAmount){
		this.onSurfaceControlAmount = onSurfaceControlAmount;
	}
	
	public void SetNumSimultanousSpawnsLysin(int numSimultanousSpawnsLysin){
		this.numSimultanousSpawnsLysin = numSimultanousSpawnsLysin;
	}
	
	public void SetCollagen(GameObject collagen){
		this.GetComponent<ParticleBillboardStarEmitter>().collisionObject = collagen;
	}
	
	int i;
	GameObject gO;
	ParticleBillboardStarEmitter bilbo;
	
	/// <summary>
	/// Values stored before this call are pushed to the emitters; setter calls made afterwards
	/// don't reach them.
	/// </summary>
	public void SetMissleCount(float missleCount){
		
		gO = this.gameObject;
		bilbo = (ParticleBillboardStarEmitter)gO.GetComponent("ParticleBillboardStarEmitter");
		// The lysin count is passed on only if the star emitter is present.
		if(bilbo){
			bilbo.StartSpawn();
			bilbo.EnablePacmansOnSurfaceControl(true);

			bilbo.SetOnSurfaceControlAmount(onSurfaceControlAmount);
			
			((LysinEmitter)gO.GetComponent("LysinEmitter")).SetNumSimultanousSpawnsLysin(numSimultanousSpawnsLysin);
		}
	}
	
	public void MakePause (bool pause)
	{
		((ParticleBillboardStarEmitter)GetComponent("ParticleBillboardStarEmitter")).doPause = pause;
		((LysinEmitter)GetComponent("LysinEmitter")).doPause = pause;
	}
}
