/*
 * Shows a number in a box tinted by thresholds. It is green inside the range and red at or beyond
 * lowTreshold or highTreshold. A blink box at or beyond its blink thresholds alternates between
 * red and yellow. Update rounds val into displayedValue. DrawContent draws the value alone, or the
 * value above the unit text that RefreshText loads into unitTerm.
 */
using UnityEngine;

public class ValueBox : Widget {
    public bool isBlinkBox = false;
    public bool isBlinking = false;

    public string unitXMLID;
    public int unitTermParagraphIndex = 0;
    LanguageTerm unitTerm = LanguageTerm.emptyTerm;

    public float lowTreshold;
    public float highTreshold;
    public float lowBlinkTreshold;
    public float highBlinkTreshold;

    public int decimalPlaces = 0;

    public float val;
    protected float displayedValue;

    public float lineSpacing = -2;

    public override void RefreshText() {
        unitTerm = Language.GetLanguageTerm(unitXMLID);
        base.RefreshText();
    }

    public override void Update() {
        base.Update();
        // Rounds to decimalPlaces. For example, 2 gives mult 100, and 3.14159 becomes 314.159,
        // then 314, then 3.14. Negative values round to tens: -1 turns 37 into 3.7, then 4, then
        // 40.
        float mult = Mathf.Pow(10, decimalPlaces);
        displayedValue = Mathf.Round(val * mult) / mult;
    }

    protected override void DrawContent() {
        // The blink thresholds are checked first and override the normal coloring; both bounds are
        // inclusive.
        if (isBlinkBox && (val <= lowBlinkTreshold || val >= highBlinkTreshold)) {
            isBlinking = true;
            // (Time.time*6)%2 stays below 1 for 1/6 s, then above it for the next 1/6 s, so the
            // color swaps six times a second.
            Layout.SetGUIColorWithoutTransperency((((Time.time * 6) % 2) < 1) ? Layout.valuebox_red : Layout.valuebox_yellow);
        } else {
            isBlinking = false;
            Layout.SetGUIColorWithoutTransperency((val <= lowTreshold || val >= highTreshold) ? Layout.valuebox_red : Layout.valuebox_green);
        }
        GUI.Label(rect, string.Empty, Layout.widgets_style_background);
        // The color is reset before the border so the border is not tinted.
        Layout.SetGUIColorWithoutTransperency(Layout.defaultColor);
        GUI.Label(rect, string.Empty, Layout.widgets_style_background_border);
        // Only an exactly empty unitXMLID takes the single-line path; any other value, including
        // null, draws value and unit.
        if (unitXMLID == string.Empty) GUI.Label(rect, displayedValue.ToString(), Layout.widgets_style_valuebox_text);
        else {
            CoreModules.AddDisplayTermEdit(new Vector2(rect.xMin, rect.yMax), unitTerm, true, true);
            // The value takes the top half and the unit the bottom half. Default lineSpacing -2
            // moves the value down 2 px and the unit up 2 px, pulling them together.
            GUI.Label(new Rect(rect.x, rect.y - lineSpacing, rect.width, rect.height * 0.5f), displayedValue.ToString(), Layout.widgets_style_valuebox_text);
            GUI.Label(new Rect(rect.x, rect.center.y + lineSpacing, rect.width, rect.height * 0.5f), unitTerm.GetParagraphText(unitTermParagraphIndex), Layout.widgets_style_valuebox_text_unit);
        }
    }
}
