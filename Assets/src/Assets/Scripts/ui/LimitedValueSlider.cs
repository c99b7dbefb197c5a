/*
 * Slider that keeps its value within an inner range limitMin to limitMax. Update clamps the limits
 * into the slider range and then the value into the limits. UpdateBounds trims the background to
 * the permitted span, and DrawContent adds a warning-coloured line when the limits are narrower
 * than the full range.
 */
using UnityEngine;

public class LimitedValueSlider : ValueSlider
{
	public float limitMin;
	public float limitMax = float.MaxValue;
	
	public override void Update ()
	{
		base.Update ();

		limitMin = Mathf.Clamp(limitMin, sliderValueMin, sliderValueMax);
		limitMax = Mathf.Clamp(limitMax, sliderValueMin, sliderValueMax);

		sliderValue = Mathf.Clamp(sliderValue, limitMin, limitMax);
	}
	
	public override void UpdateBounds()
	{
		base.UpdateBounds ();
		// Maps limits to pixels over a track of width minus height; with range 0 to 100, width
		// 110, height 10 and limitMin 20, xMin moves right by 20.
		float limitMinX = sliderBackgroundRect.xMin + (limitMin - sliderValueMin) / (sliderValueMax - sliderValueMin) * (rect.width - rect.height);
		float limitMaxX = sliderBackgroundRect.xMax - (sliderValueMax - limitMax) / (sliderValueMax - sliderValueMin) * (rect.width - rect.height);
		sliderBackgroundRect.xMin = limitMinX;
		sliderBackgroundRect.xMax = limitMaxX;
	}
	
	protected override void DrawContent ()
	{
		if(limitMin > sliderValueMin || limitMax < sliderValueMax)
		{
			Layout.SetGUIColorWithoutTransperency(Layout.warningColor);
			// A 4-pixel line centred vertically across the full width.
			GUI.Label(new Rect(rect.xMin, rect.center.y - 2, rect.width, 4), string.Empty, Layout.widgets_style_outline);
			Layout.SetGUIColorWithoutTransperency(Layout.defaultColor);
		}
		base.DrawContent ();
	}
}
