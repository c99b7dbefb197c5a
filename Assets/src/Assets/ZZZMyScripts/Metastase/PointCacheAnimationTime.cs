/*
 * Keeps a time clamped to a start–end range that is advanced or rewound by deltaTime, with a 0–1
 * percent and optional quad easing for readers; paused frames do not move it.
 */
using UnityEngine;

public class PointCacheAnimationTime
{
    public float startTime;
    public float endTime;
    public float actualTime;    // actualPercent = (actualTime-startTime)/(endTime-startTime)
    public float actualPercent; // Oberer Rand begrenzung bei animation, unt.:0, o.:1
    private bool softenAnimation;

    public PointCacheAnimationTime(float startTime, float endTime, bool softenAnimation)
    {
        this.startTime = startTime;
        this.endTime = endTime;
        this.softenAnimation = softenAnimation;
        actualTime = startTime;
    }

    public void Update(float speed)
    {
        if (GlobalControl.isPaused)
        {
            return;
        }
        // Example: a range of 0–9 at actualTime 4.5 gives actualPercent 0.5.
        actualTime = Mathf.Min(actualTime + Time.deltaTime * speed, endTime);
        actualPercent = (actualTime - startTime) / (endTime - startTime);
    }

    public bool ReverseUpdate(float speed)
    {
        if (GlobalControl.isPaused)
        {
            return (actualTime == startTime);
        }
        // Max clamps to exactly startTime, so the equality check below reports the finish
        // reliably.
        actualTime = Mathf.Max(actualTime - Time.deltaTime * speed, startTime);
        actualPercent = (actualTime - startTime) / (endTime - startTime);
        return (actualTime == startTime);
    }

    public float GetTime()
    {
        // With easing off this equals actualTime; with it on, the eased percent is mapped back
        // onto the range.
        return Convert(actualPercent) * (endTime - startTime) + startTime;
    }

    public float GetPercent()
    {
        return Convert(actualPercent);
    }

    private float Convert(float percent)
    {
        return softenAnimation ? TransitionCS.Calc(TransitionCS.TYPES.quad, 2, percent) : percent;
    }

    public void Reset()
    {
        actualTime = startTime;
        actualPercent = 0.0f;
    }
}
