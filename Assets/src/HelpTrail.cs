/*
 * Animates one short-lived trail. Awake registers it in HelpTrails.trails and picks a random
 * lifetime of 2 to 6 seconds and one of two motions. Update moves the trail child and spins its
 * pivot until the lifetime ends, then removes and destroys it once the trail has faded.
 */
using UnityEngine;

public class HelpTrail : MonoBehaviour
{
    private float actualTime = 0;
    private float duration;
    public Transform trail;
    private Vector3 rotationVector;
    private TrailRenderer trailRenderer;
    private bool outside;
    private float radius;

    public void Awake()
    {
        trail.renderer.enabled = HelpTrails.showTrails;

        HelpTrails.trails.Add(this);
        duration = Random.Range(2f, 6f);
        outside = Random.value < 0.5f ? true : false;

        if (outside)
        {
            float angle = Random.Range(-20f, 20f);
            // The random sign puts the pivot on the left or right of the origin, since a negative
            // radius flips both coordinates below.
            radius = Mathf.Lerp(0.9f, 1.1f, TransitionCS.Calc(TransitionCS.TYPES.quad, 1, Mathf.Abs(angle) / 20)) * (Random.value < 0.5f ? 1f : -1);
            trail.localPosition = new Vector3(radius, 0, 0);
            transform.position = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * radius, Mathf.Sin(angle * Mathf.Deg2Rad) * radius);
            rotationVector = Vector3.up * 500;
            transform.eulerAngles = new Vector3(0, 0, angle);
        }
        else
        {
            transform.position = Vector3.zero;
            // Each spin component is uniform between -500 and 500 degrees per second.
            rotationVector = new Vector3(Random.value, Random.value, Random.value) * 2 * 500 - Vector3.one * 500;
            transform.eulerAngles = new Vector3(Random.value, Random.value, Random.value) * 360;
        }
        trailRenderer = trail.GetComponent<TrailRenderer>();
    }

    public void Update()
    {
        if (GlobalControl.isPaused)
        {
            // An infinite trail time keeps the drawn trail from fading during a pause.
            trailRenderer.time = Mathf.Infinity;
            return;
        }
        trailRenderer.time = 0.5f;

        actualTime += Time.deltaTime;

        if (actualTime <= duration)
        {
            if (!outside)
            {
                // The trail arcs outward and back along local up, reaching 0.6 at half its
                // lifetime, with jitter of up to 0.02 times the slider value per axis.
                trail.localPosition = Vector3.up * Mathf.Sin(actualTime / duration * Mathf.PI) * 0.6f + (new Vector3(Random.value, Random.value, Random.value) * 2 - Vector3.one) * 0.02f * TutorialSceneAnimation.sliderValue;
            }
            else
            {
                trail.localPosition = new Vector3(radius, 0, 0) + (new Vector3(Random.value, Random.value, Random.value) * 2 - Vector3.one) * 0.02f * TutorialSceneAnimation.sliderValue;
            }
            transform.Rotate(rotationVector * Time.deltaTime);
        }
        else if (actualTime >= duration + trailRenderer.time)
        {
            // Removal waits the extra trail time, 0.5 seconds, so the trail fades out before the
            // object goes.
            HelpTrails.trails.Remove(this);
            Destroy(gameObject);
        }
    }
}
