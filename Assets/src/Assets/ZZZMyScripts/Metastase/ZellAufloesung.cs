/*
 * Turns a cell's point cache time into a dissolve cutoff and loops that cache. It also pauses and
 * resumes every point cache under this object when the global pause flag changes.
 */
using UnityEngine;

public class ZellAufloesung : MonoBehaviour
{
    public GameObject zelle;
    private MegaPointCache pointCache;
    private MegaPointCache[] allPointCaches;
    private Material mat;
    private float perc;
    private bool oldPause;
    public float dissolveStart = 4.5f;
    public float dissolveEnd = 5.0f;

	private void Start()
	{
        pointCache = zelle.GetComponent<MegaPointCache>();
        mat = zelle.renderer.material;
        allPointCaches = GetComponentsInChildren<MegaPointCache>();
	}

	private void Update()
	{
        // Caches are touched only on a change of the pause flag.
        if (oldPause != GlobalControl.isPaused)
        {
            oldPause = GlobalControl.isPaused;
            foreach (MegaPointCache pointCacheC in allPointCaches)
            {
                pointCacheC.animated = !oldPause;
            }
        }
        if (pointCache.time < dissolveStart)
        {
            perc = 0.0f;
        }
        else if (pointCache.time < dissolveEnd)
        {
            // Eased between 4.5 and 5 by default, so time 4.75 feeds 0.5 into the circ transition.
            perc = TransitionCS.Calc(TransitionCS.TYPES.circ, 1, (pointCache.time - dissolveStart) / (dissolveEnd - dissolveStart));
        }
        else
        {
            perc = 1.0f;
        }
        if (pointCache.time >= pointCache.maxtime)
        {
            // Subtracting keeps the overshoot, e.g. 5.2 with maxtime 5 becomes 0.2.
            pointCache.time -= pointCache.maxtime;
        }
        mat.SetFloat("_Cutoff", perc);
    }
}
