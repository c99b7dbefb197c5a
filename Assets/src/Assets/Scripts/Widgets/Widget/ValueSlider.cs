/*
 * A horizontal slider whose value is read back from the thumb position every frame. It has
 * optional "-"/"+" step buttons at the ends, a min/max caption and marker dots. base.Update ends
 * in UpdateBounds, which lays out sliderRect and grows it from the left, the right or the center
 * as fadingPercent rises. Update then places the thumb from sliderValue and lets the dragger move
 * it. It converts the thumb x back into a value that is rounded to three decimals and clamped. The
 * step buttons change sliderValue directly, and the next Update moves the thumb to match.
 */
using UnityEngine;

public class ValueSlider:Widget {
    public enum OPENING_TYPES { NONE, LEFT, CENTER, RIGHT}

    public OPENING_TYPES openingType = OPENING_TYPES.CENTER;
    public float sliderValue = 0.0f;
    public float sliderValueMin = 0.0f;
    public float sliderValueMax = 100.0f;
    public float relativeBackgroundHeight = 0.4f;
    private Rect sliderRect = new Rect(), thumbRect = new Rect(), markerRect = new Rect();
    public string minMaxLabelXMLID;
    LanguageTerm minMaxLabel = LanguageTerm.emptyTerm;
    public float[] percentMarkers = null;
    private DraggingSupplier dragger = new DraggingSupplier(true);
    public bool showPlusMinus = true;
    public float plusMinusStepSize = 1.0f;
    GUIStyle minMaxGuiStyle;
    float plusMinusWidth = 0;
    bool buttonBlocker = false;

    protected Rect sliderBackgroundRect;

    public Rect GetThumbRect() {
        return thumbRect;
    }

    /// <summary>
    /// The style copy is made before base.Awake. The label is then forced above the slider, with
    /// the term-edit icon top-right.
    /// </summary>
    public override void Awake() {
        minMaxGuiStyle = new GUIStyle(Layout.widgets_style_description);
        base.Awake();
        labelPosition = LABEL_POSITION.TOP;
        termEditIconAlignTop = true;
        termEditIconAlignLeft = false;
    }

    public override void RefreshText() {
        if (minMaxLabelXMLID != string.Empty) {
            minMaxLabel = Language.GetLanguageTerm(minMaxLabelXMLID);
            // Right-to-left text is re-laid out for the current rect width.
            if (Language.isRightToLeft) Language.CheckForRightToLeftText(ref minMaxLabel, rect.width);
        }
        base.RefreshText();
    }

    public override void Update () {
        // Released before base.Update, so each click on "-" or "+" steps once.
        if(Input.GetMouseButtonUp(0)) buttonBlocker = false;
        base.Update();
        // This is set after base.Update has already run UpdateBounds, so the layout uses the
        // plusMinusWidth from the previous frame.
        plusMinusWidth = (showPlusMinus)?rect.height:0;
        // The thumb grows at half the rate of the font multiplier; for example, a multiplier of
        // 1.4 gives 0.2 + 1 = 1.2.
        float scaleMod = (Layout.userFontSizeExtraMultiplicator - 1.0f) * 0.5f + 1.0f;
        // The travel range is the track width minus the thumb width. For example, with x 100,
        // width 300, height 20, scale 1 and a range of 0–100, a value of 50 gives 100 + 280*0.5 =
        // 240.
        thumbRect = new Rect(sliderRect.x + ((sliderRect.width - (sliderRect.height * scaleMod)) * (sliderValue - sliderValueMin) / (sliderValueMax - sliderValueMin)), sliderRect.y, sliderRect.height * scaleMod, sliderRect.height * scaleMod);
        // Centers the enlarged thumb vertically on the track.
        thumbRect.y -= (thumbRect.height - sliderRect.height) * 0.5f;
        // Dragging works only when enabled and fully faded in (exactly 1). Movement is limited to
        // the horizontal span of the background band.
        if (!disabled && fadingPercent == 1.0f) {
            if (!UserInteraction.areTherePrivileges || privilegeOverride) thumbRect.x = dragger.UpdatePosition(thumbRect, new Rect(sliderBackgroundRect.x, thumbRect.y, sliderBackgroundRect.width, thumbRect.height)).x;
        }
        // This is the inverse of the mapping above: 240 gives (140/280)*100 = 50. A zero offset
        // maps straight to the minimum.
        if (thumbRect.x - sliderRect.x == 0) sliderValue = sliderValueMin; else sliderValue = (thumbRect.x - sliderRect.x) / (sliderRect.width - thumbRect.width) * (sliderValueMax - sliderValueMin) + sliderValueMin;
        minMaxGuiStyle = new GUIStyle(Layout.widgets_style_description);
        // Rounding to 0.001 and then clamping keeps a drag past either end inside the range.
        sliderValue = Mathf.Round(sliderValue * 1000) / 1000.0f;
        sliderValue = Mathf.Clamp(sliderValue, sliderValueMin, sliderValueMax);
    }

    /// <summary>
    /// Lays out sliderRect, then bounds. For example, CENTER with a rect at x 0, width 400 and
    /// plusMinusWidth 20 leaves 360; at a fade of 0.5 the slider is 180 wide at x = 200 - 90 = 110.
    /// </summary>
    public override void UpdateBounds () {
        float widthWithoutPlusMinus = rect.width - plusMinusWidth * 2;
        float minX = rect.x + plusMinusWidth;
        switch (openingType) {
            case OPENING_TYPES.NONE:
                sliderRect = new Rect(minX, rect.y, widthWithoutPlusMinus, rect.height);
                break;
            case OPENING_TYPES.LEFT:
                sliderRect = new Rect(minX, rect.y, widthWithoutPlusMinus * fadingPercent, rect.height);
                break;
            case OPENING_TYPES.RIGHT:
                sliderRect = new Rect(minX + widthWithoutPlusMinus * (1.0f - fadingPercent), rect.y, widthWithoutPlusMinus * fadingPercent, rect.height);
                break;
            case OPENING_TYPES.CENTER:
                sliderRect = new Rect(rect.x + rect.width * 0.5f - widthWithoutPlusMinus * fadingPercent * 0.5f, rect.y, widthWithoutPlusMinus * fadingPercent, rect.height);
                break;
        }
        // The bounds add room for the step buttons on both sides of the slider.
        bounds = sliderRect;
        bounds.x -= plusMinusWidth;
        bounds.width += plusMinusWidth * 2;
        // The track is a band relativeBackgroundHeight tall, centered vertically; 0.4 of a height
        // of 20 gives an 8 px band.
        sliderBackgroundRect = new Rect(sliderRect.x, sliderRect.center.y - relativeBackgroundHeight * sliderRect.height * 0.5f, sliderRect.width, sliderRect.height * relativeBackgroundHeight);
    }

    /// <summary>
    /// Subclasses override this to change the track style.
    /// </summary>
    protected virtual GUIStyle GetBackgoundStyle() {
        return Layout.widgets_style_slider_background;
    }

    protected override void DrawContent() {
        GUI.Label(sliderBackgroundRect, string.Empty, GetBackgoundStyle());
        GUI.Label(new Rect(thumbRect.x, thumbRect.y, thumbRect.width, thumbRect.height), string.Empty, Layout.widgets_style_slider_thumb);
        // Paragraphs 0 and 1 share one row below the rect, aligned left and right.
        if (minMaxLabel != LanguageTerm.emptyTerm) {
            CoreModules.AddDisplayTermEdit(new Vector2(rect.center.x, rect.yMax), minMaxLabel, true, false);
            minMaxGuiStyle.alignment = TextAnchor.MiddleLeft;
            GUI.Label(new Rect(rect.xMin, rect.yMax, rect.width, labelHeight), minMaxLabel.GetParagraphText(0), minMaxGuiStyle);
            minMaxGuiStyle.alignment = TextAnchor.MiddleRight;
            GUI.Label(new Rect(rect.xMin, rect.yMax, rect.width, labelHeight), minMaxLabel.GetParagraphText(1), minMaxGuiStyle);
        }
        float markerSize = 5;
        // Each entry is used as a fraction of the travel. For example, 0.5 on a track from 100 to
        // 400 with a 20 px thumb lands at 100 + 10 + 140 - 2.5 = 247.5, under the thumb's center
        // at half.
        if(percentMarkers != null) foreach(float m in percentMarkers) {
            markerRect = new Rect(sliderRect.x + thumbRect.width * 0.5f + (sliderRect.width - thumbRect.width) * m - markerSize * 0.5f, sliderRect.yMax + 5, markerSize, markerSize);
            GUI.Label(markerRect, string.Empty, Layout.widgets_style_slider_marker);
        }
        if (showPlusMinus) {
            minMaxGuiStyle.alignment = TextAnchor.MiddleLeft;
            // The same blocker serves both buttons, so a held button steps only once until
            // mouse-up.
            if (GUI.RepeatButton(new Rect(sliderRect.xMin - plusMinusWidth, thumbRect.y, plusMinusWidth, thumbRect.height), "-", minMaxGuiStyle) && !buttonBlocker) {
                buttonBlocker = true;
                sliderValue = Mathf.Max(sliderValueMin, sliderValue - plusMinusStepSize);
                WidgetPressed();
            }
            minMaxGuiStyle.alignment = TextAnchor.MiddleRight;
            if (GUI.RepeatButton(new Rect(sliderRect.xMax, thumbRect.y, plusMinusWidth, thumbRect.height), "+", minMaxGuiStyle) && !buttonBlocker) {
                buttonBlocker = true;
                sliderValue = Mathf.Min(sliderValueMax, sliderValue + plusMinusStepSize);
                WidgetPressed();
            }
        }
    }
}
