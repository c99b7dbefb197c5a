/*
 * Slider from 0 to 100, starting at 10, whose current value is published statically as
 * actualValue, together with a delayed copy, delayedValue. FixedUpdate writes the value into a
 * 200-entry ring buffer while not paused. Update reads the oldest entry and moves delayedValue
 * toward it by at most 10 units per second, so delayedValue follows the value from 200 fixed steps
 * earlier. The static fields make the last awakened instance the one that drives them.
 */
using UnityEngine;

public class MicroNutrientSlider : LimitedValueSlider
{
	public static float actualValue;
	public static float delayedValue;
	
	private static float valueStart;
	private static float[] valueStore;
	private static int valueStoreLength = 200;
	private static int valueStoreIndex;
	
	private static float maxDelaySpeed = 10;
	public static MicroNutrientSlider instance;

    private bool closeReset;
	
	public override void Awake ()
	{
		instance = this;

		xmlID = string.Empty;
		labelXMLID = minMaxLabelXMLID = "micronutrient_supply";
		
		base.Awake ();

		sliderValueMin = 0;
		sliderValueMax = 100;
		valueStart = 10;
		
		sliderValue = valueStart;

		// These marker positions are fractions of the range.
		percentMarkers = new float[]{0.5f, 0.7f, 0.85f};
		
		valueStore = new float[valueStoreLength];
		
		relativeBackgroundHeight = 0.75f;

        show = false;
	}
	
	public void FixedUpdate ()
	{
		if(!GlobalControl.isPaused)
		{
			// The index advances before writing, so the next slot holds the oldest sample.
			valueStoreIndex++;
			if(valueStoreIndex == valueStoreLength)
			{
				valueStoreIndex = 0;
			}
			valueStore[valueStoreIndex] = sliderValue;
		}
		
	}
	
	public void ResetSlider()
	{
		sliderValue = valueStart;
		actualValue = valueStart;
		// The buffer is filled with the start value so delayedValue does not drift toward zeros
		// afterwards.
		valueStore = new float[valueStoreLength];
		for(int n = 0; n < valueStoreLength; n++)
		{
			valueStore[n] = actualValue;
		}
		delayedValue = actualValue;
		disabled = false;
	}
	
	protected override GUIStyle GetBackgoundStyle ()
	{
		return Layout.widgets_style_micronutrientslider_background;
	}
	
	public override void Update ()
	{
        if(!show && !isVisible)
        {
            if(!closeReset)
            {
                // Resets once per hide: closeReset stops the reset repeating until the slider is
                // shown again.
                sliderValue = valueStart;
                closeReset = true;
            }
        }
        else
            closeReset = false;

		// Assigned before base.Update, so it holds the value before this frame's limit clamp.
		actualValue = sliderValue;
		
		
		base.Update ();

		if(!GlobalControl.isPaused)
		{
			
			// At 50 fixed steps per second this sample is about four seconds old.
			float diff = valueStore[(valueStoreIndex + 1) % valueStoreLength] - delayedValue;
			if(diff >= 0)
			{
				// Step size is limited: with diff 30 and deltaTime 0.02, delayedValue rises by
				// 0.2.
				delayedValue += Mathf.Min(diff, maxDelaySpeed * Time.deltaTime);
			}
			else
			{
				delayedValue += Mathf.Max(diff, -maxDelaySpeed * Time.deltaTime);
			}
		}
	}
}
