// Stands in for the MegaFiers mesh-modifier package (Asset Store): the point cache (vertex animation) modifier.
// No cache data is loaded; the modifier keeps its playback clock, which is what the code drives and reads.
using UnityEngine;

public class MegaPointCache : MegaModifier
{
	public float time = 0.0f;
	public bool animated = false;
	public float speed = 1.0f;
	public float maxtime = 1.0f;

	// Called by MegaModifyObject each LateUpdate (and directly by ResetMegaFiers): an animated cache plays on
	// by speed per second and loops at maxtime; otherwise it stays at the time the code set.
	public override void ModLateUpdate(MegaModContext mc)
	{
		if (animated)
		{
			time += Time.deltaTime * speed;
			if (maxtime > 0.0f && time >= maxtime)
			{
				time -= Mathf.Floor(time / maxtime) * maxtime;
			}
		}
	}
}
