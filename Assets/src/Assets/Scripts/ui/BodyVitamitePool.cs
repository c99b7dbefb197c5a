/*
 * Shows a coloured tile whose icon, tint and caption follow MicroNutrientSlider.actualValue on a 0
 * to 100 scale. Update picks one of three bands and stores the style, colour and caption;
 * DrawContent then paints them. RefreshText supplies the caption strings used by Update.
 */
using UnityEngine;

public class BodyVitamitePool : Widget
{
	private GUIStyle iconStyle;
	private Color iconColor;
	private float textHeight;
	
	private string lowString;
	private string mediumString;
	private string optimalString;

	private string stateString = string.Empty;

	public override void Awake ()
	{
		xmlID = "vitamine_saturation";
		labelXMLID = xmlID;
		iconStyle = Layout.widgets_style_vitamine_icon_high;
		base.Awake ();
	}
    public override void RefreshText()
    {
        base.RefreshText();

        lowString = SystemTerm._low;
        mediumString = SystemTerm._medium;
        optimalString = SystemTerm._optimal;
    }
    public override void Update ()
	{
		base.Update ();

		float val = MicroNutrientSlider.actualValue;

		// Below 50 the tint runs from red to yellow; at 25 the lerp factor is 0.5.
		if(val < 50)
		{
			stateString = lowString;
			iconStyle = Layout.widgets_style_vitamine_icon_low;
			iconColor = Color.Lerp(Layout.valuebox_red, Layout.valuebox_yellow, val / 50f);
		}
		else if(val < 85)
		{
			stateString = mediumString;
			iconStyle = Layout.widgets_style_vitamine_icon_medium;
			// From 50 to 85 the tint runs yellow to green over a 35-unit span; at 67.5 the factor
			// is 0.5.
			iconColor = Color.Lerp(Layout.valuebox_yellow, Layout.valuebox_green, (val - 50) / 35f);
		}
		else
		{
			stateString = optimalString;
			iconStyle = Layout.widgets_style_vitamine_icon_high;
			iconColor = Layout.valuebox_green;
		}
		
		textHeight = Layout.widgets_style_description_height;
	}
	
	protected override void DrawContent ()
	{
		Layout.SetGUIColorWithoutTransperency(iconColor);
		GUI.Label(rect, "", Layout.widgets_style_background);
		
		Layout.SetGUIColorWithoutTransperency(Layout.defaultColor);
		GUI.Label(rect, "", Layout.widgets_style_background_border);
		
		float iconFactor = 0.9f;
		// The icon fills 90% of the height above the caption; with height 100 and caption 20 it is
		// 72 square.
		float iconSize = (rect.height - textHeight) * iconFactor;
		// Centred horizontally and in the space above the caption, shifted 3 down: with the
		// numbers above, y is rect.y plus 7.
		GUI.Label(new Rect(rect.center.x - iconSize * 0.5f, rect.y + 3 + (rect.height - textHeight - iconSize) * 0.5f, iconSize, iconSize), string.Empty, iconStyle);
		GUI.Label(new Rect(rect.x, rect.yMax - textHeight, rect.width, textHeight), stateString, Layout.widgets_style_description);;
	}
}
