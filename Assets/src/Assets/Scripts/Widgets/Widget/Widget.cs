/*
 * The base for GUI widgets. Update advances the fade, releases the press blockers on mouse-up,
 * truncates the label to fit, and ends with UpdateBounds. OnGUI draws the label, then the
 * subclass's DrawContent, then a transparent full-rect RepeatButton that calls WidgetPressed on
 * the first frame of a press. show is the requested visibility, while showing changes only when a
 * fade completes, so a widget being hidden keeps drawing until it has faded out. wasPressed is a
 * read-once flag for code that polls.
 */
using UnityEngine;

public class Widget : GUITextObject {
    public enum LABEL_POSITION { TOP, BOTTOM }

    public bool show = true;
    public bool fade = true;
    float fadeDuration = 0.4f;
    float actualFadeTime = 0.0f;
    protected float fadingPercent = 0.0f;
    public Rect rect;
    public LABEL_POSITION labelPosition = LABEL_POSITION.BOTTOM;
    public bool disabled = false;
    public string labelXMLID;
    protected LanguageTerm labelTerm = LanguageTerm.emptyTerm;
    public float relativeLabelExtraWidth = 0.1f;
    float labelExtraWidth = 100;
    bool showing = false;
    protected float labelHeight = 0;
    public bool currentlyInUse = false;
    protected bool pressBlocker = false;
    public bool privilegeOverride = false;

    protected bool termEditIconAlignTop = false;
    protected bool termEditIconAlignLeft = true;
    protected int guiLayer = 0;

    protected bool isVisible { get { return showing || show; } }
    bool _wasPressed = false;
    /// <summary>
    /// Reading clears the flag, so each press is seen by only one reader.
    /// </summary>
    public bool wasPressed { get {
            if (_wasPressed) {
                _wasPressed = false;
                return true;
            } else return false;
        } }
    string resultingLabel = string.Empty;
    float lastWidth = -1;
    string lastLable = string.Empty;
    float lastExtraWidth = -1;

    public override void Awake() {
        // A fraction of the screen width; 0.1 on a screen 1920 wide gives 192 px.
        labelExtraWidth = relativeLabelExtraWidth * Screen.width;
        base.Awake();
    }

    void UpdateSizes() {
        if (labelTerm != LanguageTerm.emptyTerm) {
			// Recomputes only when the width, the title or the extra width has changed.
			if (lastWidth != rect.width || labelTerm.title != lastLable || lastExtraWidth != labelExtraWidth) {
				resultingLabel = lastLable = labelTerm.title;
				lastWidth = rect.width;
				lastExtraWidth = labelExtraWidth;
				// Each loop drops one more character and adds "...". For "Temperature", it tries
				// "Temperatur...", then "Temperatu...". It stops when the text fits or only "..."
				// is left.
				int cutElements = resultingLabel.Length + 3;
				float guiSize = Layout.widgets_style_description.CalcSize(new GUIContent(resultingLabel)).x;
				while (guiSize > rect.width + labelExtraWidth && cutElements > 3) {
					resultingLabel = resultingLabel.Substring(0, cutElements - 4) + "...";
					guiSize = Layout.widgets_style_description.CalcSize(new GUIContent(resultingLabel)).x;
					cutElements--;
				}
			}
		}
    }


    public void SetGUILayer(int layer) {
        guiLayer = layer;
    }

    public float GetLabelHeight() {
        // The height of the full title wrapped to the label width; zero without a label term.
        return (labelTerm != LanguageTerm.emptyTerm) ? Layout.widgets_style_description.CalcHeight(new GUIContent(labelTerm.title), rect.width + labelExtraWidth - 1) : 0;
    }

    public override void RefreshText() {
        base.RefreshText();
        if (labelXMLID != string.Empty) {
            labelTerm = Language.GetLanguageTerm(labelXMLID);
            if (Language.isRightToLeft) Language.CheckForRightToLeftTitleAsText(ref labelTerm, rect.width + labelExtraWidth, Layout.widgets_style_description);
        }
        UpdateSizes();
    }

    Rect oldContentRect = new Rect();

    public virtual void Update() {
        labelExtraWidth = relativeLabelExtraWidth * Screen.width;
        rect = rect;
        UpdateSizes();
        // With right-to-left text, a changed rect needs the text wrapped again for the new width.
        if (Language.isRightToLeft && !RectSupplier.Compare(oldContentRect, rect)) {
            RefreshText();
            oldContentRect = rect;
        }
        if (Input.GetMouseButtonUp(0)) {
            pressBlocker = false;
            currentlyInUse = false;
        }
        labelHeight = Layout.widgets_style_description_height;
        if (fade) {
            if (show && actualFadeTime < fadeDuration) {
                // Dividing by timeScale turns scaled time back into real time, so the 0.4 s fade
                // is not affected by slow motion.
                actualFadeTime = Mathf.Min(actualFadeTime + Time.deltaTime / Time.timeScale, fadeDuration);
                fadingPercent = TransitionCS.Calc(TransitionCS.TYPES.linear, 0, actualFadeTime / fadeDuration);
                // showing becomes true only once the fade-in is complete.
                if (actualFadeTime == fadeDuration) showing = true;
            } else if (!show && actualFadeTime > 0) {
                actualFadeTime = Mathf.Max(actualFadeTime - Time.deltaTime / Time.timeScale, 0);
                fadingPercent = TransitionCS.Calc(TransitionCS.TYPES.linear, 0, actualFadeTime / fadeDuration);
                if (actualFadeTime == 0) showing = false;
            }
        } else {
            // Without fading, the widget appears and disappears at once.
            fadingPercent = 1;
            showing = show;
        }
        UpdateBounds();
    }

    public override void UpdateBounds() {
        bounds = rect;
    }

    public override Rect GetBounds() {
        // A hidden widget reports empty bounds, even while it is still fading out.
        return show ? bounds : new Rect(0, 0, 0, 0);
    }

    protected virtual void DrawLabel() {
        switch (labelPosition) {
            case LABEL_POSITION.TOP:
                GUI.Label(new Rect(rect.x - labelExtraWidth * 0.5f, rect.yMin - labelHeight, rect.width + labelExtraWidth, labelHeight), resultingLabel, Layout.widgets_style_description);
                break;
            case LABEL_POSITION.BOTTOM:
                GUI.Label(new Rect(rect.x - labelExtraWidth * 0.5f, rect.yMax, rect.width + labelExtraWidth, labelHeight), resultingLabel, Layout.widgets_style_description);
                break;
        }
    }

    public virtual void OnGUI() {
        if (guiLayer != 0) GUI.depth = guiLayer;
        // A widget still fading out (showing still true) keeps drawing.
        if (!show && !showing) return;
        if (languageTerm != LanguageTerm.emptyTerm) CoreModules.AddDisplayTermEdit(new Vector2(rect.x, rect.y), languageTerm, termEditIconAlignLeft, termEditIconAlignTop);
        GUI.enabled = !disabled;
        // Disabled halves the alpha only while a fade is in progress.
        if (fade && fadingPercent < 1) Layout.SetGUITransparency((fadingPercent) * (disabled ? 0.5f : 1f));

        if (labelTerm != LanguageTerm.emptyTerm) {
            DrawLabel();
            // The label gets its own term-edit icon at the bottom right, unless it is the same
            // term as the main one.
            if (labelTerm.name != languageTerm.name) CoreModules.AddDisplayTermEdit(new Vector2(rect.xMax, rect.yMax), labelTerm, false, true);
        }
        DrawContent();
        // Drawn after the content, so it covers the whole rect. RepeatButton is true on every
        // frame the mouse is held, and pressBlocker keeps only the first.
        if (GUI.RepeatButton(rect, string.Empty, new GUIStyle()) && !pressBlocker) {
            pressBlocker = true;
            if (!UserInteraction.areTherePrivileges || privilegeOverride)  WidgetPressed();
        }
    }

    protected virtual void WidgetPressed() {
		Debug.Log ("hu");
        // Passes the widget's term to the main info box when one exists.
        if (languageTerm != LanguageTerm.emptyTerm && MainInfoBox.instance != null) MainInfoBox.instance.languageTermRequest = languageTerm;
        currentlyInUse = true;
        _wasPressed = true;
    }

    protected virtual void DrawContent() {
    }
}
