using UnityEngine;

public class MathSupplier : MonoBehaviour {
    /// <summary>
    /// The percent between the value between a start and an end.
    /// </summary>
    /// <param name="value">Value.</param>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    /// <param name="clamp">If set to <c>true</c> clamp the percent.</param>
    public static float GetPercentBetween(float value, float start, float end, bool clamp = false)
    {
        // Equal start and end divides by zero, giving infinity or NaN.
        float percent = (value - start) / (end - start);
        if (clamp)
            return Mathf.Clamp01(percent);
        // Out-of-range results become -1; e.g. value 15, start 0, end 10 gives 1.5, so -1.
        return percent < 0 || percent > 1 ? -1 : percent;
    }

    /// <summary>
    /// The percent between the value between a start and an end.
    /// </summary>
    /// <param name="value">Value.</param>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    /// <param name="percent">The deciaml percentage of where value rests between start and end</param>
    public static bool GetPercentBetween(float value, float start, float end, out float percent, bool clamp = false)
    {
        percent = (value - start) / (end - start);
        if (clamp)
            percent = Mathf.Clamp01(percent);
        // With clamp set, out-of-range values are pulled into 0..1 and report true.
        return percent >= 0 && percent <= 1;
    }
}
