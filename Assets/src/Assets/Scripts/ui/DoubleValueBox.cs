/*
 * Value box showing two stacked numbers, each rounded to its own decimal places. The background is
 * coloured by checking both values: blinking red and yellow if blinking is enabled and either
 * passes its blink thresholds, otherwise red when either reaches a normal threshold and green when
 * both are inside.
 */
using UnityEngine;

// Special valuebox for two values
public class DoubleValueBox : ValueBox
{
	public float secondLowTreshold;
	public float secondHighTreshold;


	public float secondLowBlinkTreshold;
	public float secondHighBlinkTreshold;
	
	public int secondDecimalPlaces;
	
	public float secondVal;
	
	protected float secondDisplayedValue;
	
	public override void Update ()
	{
		base.Update ();
		
		float temp = Mathf.Pow(10f, secondDecimalPlaces);
		// Rounds to secondDecimalPlaces; with 2 places, 3.14159 becomes round(314.159) / 100 =
		// 3.14.
		secondDisplayedValue = Mathf.Round(secondVal * temp) / temp;
	}
	
	protected override void DrawContent ()
	{

		if(isBlinkBox && (val <= lowBlinkTreshold || val >= highBlinkTreshold || secondVal <= secondLowBlinkTreshold || secondVal >= secondHighBlinkTreshold))
		{
			// Alternates colours every sixth of a second: Time.time * 6 modulo 2 is below 1 for
			// the first half of each third of a second.
			if(Time.time * 6 % 2 < 1)
			{
				Layout.SetGUIColorWithoutTransperency(Layout.valuebox_red);
			}
			else
			{
				Layout.SetGUIColorWithoutTransperency(Layout.valuebox_yellow);
			}
		}
		else
		{
			// Thresholds are inclusive: a value equal to either limit counts as out of range.
			if (val <= lowTreshold || val >= highTreshold || secondVal <= secondLowTreshold || secondVal >= secondHighTreshold)
			{
				Layout.SetGUIColorWithoutTransperency(Layout.valuebox_red);
			}
			else
			{
				Layout.SetGUIColorWithoutTransperency(Layout.valuebox_green);
			}
		}
		
		GUI.Label(rect, "", Layout.widgets_style_background);
		
		Layout.SetGUIColorWithoutTransperency(Layout.defaultColor);
		GUI.Label(rect, "", Layout.widgets_style_background_border);
		
		GUI.Label(new Rect(rect.x, rect.y - lineSpacing, rect.width, rect.height * 0.5f), displayedValue.ToString(), Layout.widgets_style_valuebox_text);
		// The first value sits in the top half and the second in the bottom half, each shifted by
		// lineSpacing away from the centre.
		GUI.Label(new Rect(rect.x, rect.center.y + lineSpacing, rect.width, rect.height * 0.5f), secondDisplayedValue.ToString(), Layout.widgets_style_valuebox_text);
	}
}
