/*
 * Rewinds a point cache one frame before time zero and forces one evaluation with animation on,
 * then restores its animated flag.
 */
using UnityEngine;

public class ResetMegaFiers : MonoBehaviour {

	public static void ResetMegaPointCache(MegaPointCache megaPointCache)
	{
		megaPointCache.time = -megaPointCache.speed*Time.deltaTime;
		
		MegaModContext modContext = megaPointCache.gameObject.GetComponent<MegaModifyObject>().modContext;
		bool animated = megaPointCache.animated;
		megaPointCache.animated = true;
		megaPointCache.ModLateUpdate(modContext);
		megaPointCache.animated = animated;
	}
	
}
