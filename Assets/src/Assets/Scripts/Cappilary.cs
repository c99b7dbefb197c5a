/*
 * Wraps a capillary object's point cache, modifier and renderer so scene code can set its
 * animation time directly. The static helpers apply reset, time and visibility to whole arrays.
 */
using UnityEngine;

public class Cappilary {
	
	/*
	 * PROPERTIES
	 * 
	 */
	
	public GameObject gameObject;
	
	public MegaPointCache pointCache;
	public MegaModifyObject modifyObject;
	public Renderer renderer;
	
	/*
	 * GLOBALS
	 * 
	 */
	
	private static int i;
	
	public Cappilary (GameObject gameObject) {
		this.gameObject = gameObject;
		
		pointCache = gameObject.GetComponent<MegaPointCache>();
		modifyObject = gameObject.GetComponent<MegaModifyObject>();
		renderer = gameObject.renderer;		
		
		// The point cache is not checked for null here, unlike in Reset and SetPointCacheTime.
		pointCache.animated = false;
	}
	
	
	/// <summary>
	/// Only rewinds the point cache to time 0. Renderer and modifier are left as they are.
	/// </summary>
	public void Reset() {
		if(pointCache) {
			pointCache.animated = false;
			pointCache.time = 0;	
		}
		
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
	
	
	
	/// <summary>
	/// Does nothing when the object has no point cache.
	/// </summary>
	public void SetPointCacheTime(float time) {
		if(pointCache) {
			pointCache.time = time;
		}
	}


	//static
	public static void ResetCappilaries(Cappilary[] cappilaryObjects) {
		foreach(Cappilary cappilaryObject in cappilaryObjects) { cappilaryObject.Reset(); }
	}
	
	public static void SetCappilariesPointCacheTime(Cappilary[] cappilaryObjects, float pointCacheTime) {
		foreach(Cappilary cappilaryObject in cappilaryObjects) { cappilaryObject.SetPointCacheTime(pointCacheTime); }	
	}
	
	public static void DeActivateCappilariesRenderer(Cappilary[] cappilaryObjects) {
		foreach(Cappilary cappilaryObject in cappilaryObjects) { cappilaryObject.DeActivateRenderer(); }
	}
	
	public static void ActivateCappilariesRenderer(Cappilary[] cappilaryObjects) {
		foreach(Cappilary cappilaryObject in cappilaryObjects) { cappilaryObject.ActivateRenderer(); }
	}


}
