/*
 * Shows a side box docked at the bottom right of the screen, with a panel of six control buttons.
 * The box shows either the current language term's content or, while
 * OptionsMenu.currentOptionsEntry is set, the options page for that entry. Update applies any
 * queued languageTermRequest, slides the box in or out to follow GlobalControl.presentationMode,
 * recomputes its bounds and lays out the buttons. OnGUI then draws the base box followed by the
 * panel. The buttons are RepeatButtons, so buttonBlocker, cleared on left mouse release in Update,
 * turns a held press into one action.
 */
using UnityEngine;

public class MainInfoBox : InfoBox
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened box.
    /// </summary>
    public static MainInfoBox instance;
    /// <summary>
    /// Queued term; Update applies it through the languageTerm setter on the next frame and then
    /// clears it.
    /// </summary>
    public LanguageTerm languageTermRequest;
    /// <summary>
    /// When true, the restart, play/pause, fast-forward and marker buttons and the
    /// maximize/minimize icons are hidden, and outside the options view CalcMinimize pins the box
    /// to minimizeRect.
    /// </summary>
    public bool dontShowContent = false;
    /// <summary>
    /// Base time scale restored whenever fast-forward is not held; holding fast-forward uses four
    /// times this value.
    /// </summary>
    public float timeScale = 1f;
    public static bool showLanguageSelection = true;
    public bool restartButtonEnabled = true;

    private LayoutScrollView mainScrollView = new LayoutScrollView();
    /// <summary>
    /// Set when a panel button acts and cleared on mouse release, because RepeatButton reports true
    /// on every GUI event while held.
    /// </summary>
    private bool buttonBlocker = false;

    private Rect buttonRectMinimize;
    private Rect buttonRectRestart;
    private Rect buttonRectPlayPause;
    private Rect buttonRectFastForward;
    private Rect buttonRectMarker;
    private Rect buttonRectSceneSelection;
    private Rect buttonRectOptions;

    public static Vector2 buttonPositionLastScene;
    public static Vector2 buttonPositionPlayPause;
    public static Vector2 buttonPositionFastForward;
    public static Vector2 buttonPositionOptions;

    private LanguageTerm optionsTerm;
    public bool highlightResetButton = false;
    /// <summary>
    /// Real-time phase for colorPump, which oscillates between 0 and 1 to pulse the restart button
    /// while highlightResetButton is set.
    /// </summary>
    private float highlightColorPumpTime = 0f;
    private float colorPump = 0f;

    private Rect minimizeRect;

    /// <summary>
    /// 0 is fully on screen and 1 fully slid past the right edge; Update moves it toward the
    /// presentationMode target.
    /// </summary>
    private float hidingPercent = 0f;

    /// <summary>
    /// Assigning a term resets the main scroll position, leaves the options view and reloads the
    /// text for the active language.
    /// </summary>
    public override LanguageTerm languageTerm
    {
        get
        {
            return this._languageTerm;
        }
        set
        {
            this._languageTerm = value;
            this.mainScrollView.Reset();
            OptionsMenu.currentOptionsEntry = null;
            this.RefreshText();
        }
    }

    public override void Awake()
    {
        MainInfoBox.instance = this;

        this.SetOptions(0, false, false);
        this.SetOptions(0, false, false, false, false, true, true, true, true, true);

        base.Awake();

        this.SetScrollable(true, false);
        // Binds the scroll view that matches the current options state before anything is drawn.
        this.OptionsViewChanged();

        // In presentation mode the box starts hidden instead of animating out.
        this.hidingPercent = GlobalControl.presentationMode ? 1f : 0f;
    }

    public override void RefreshText()
    {
        // Looks the term up again by name so it reflects the active language; the empty term is
        // looked up with an empty string.
        this._languageTerm = Language.GetLanguageTerm(this.languageTerm == LanguageTerm.emptyTerm ? string.Empty : this.languageTerm.name);
        if (Language.isRightToLeft)
        {
            this.Hook_CheckForRightToLeftText();
        }
        this.optionsTerm = Language.GetLanguageTerm("core_options");
    }

    protected override string GetTitle()
    {
        // Title follows the view: the term title (a single space when null), the options title at
        // the root, or the selected entry's button text.
        if (OptionsMenu.currentOptionsEntry == null)
        {
            return this.languageTerm.title != null ? this.languageTerm.title : " ";
        }
        else if (OptionsMenu.currentOptionsEntry == OptionsMenu.root)
        {
            return this.optionsTerm.title;
        }
        else
        {
            return OptionsMenu.currentOptionsEntry.GetButtonText();
        }
    }

    /// <summary>
    /// Options pages use each entry's own scrollView, so every page keeps its own scroll position;
    /// the main view gets its minimize and maximize icons back.
    /// </summary>
    public void OptionsViewChanged()
    {
        if (OptionsMenu.currentOptionsEntry == null)
        {
            this.SetScrollView(this.mainScrollView);
            this.minimizeIcon.clickable = true;
            this.maximizeIcon.clickable = true;
        }
        else
        {
            this.SetScrollView(OptionsMenu.currentOptionsEntry.scrollView);
            this.closeIcon.clickable = true;
        }
    }

    protected override void DrawTermEdit()
    {
        if (OptionsMenu.currentOptionsEntry == null)
        {
            // No term editor in tutorial scenes or for the empty term.
            if (!Tutorial.isTutorialScene && this.languageTerm != LanguageTerm.emptyTerm)
            {
                base.DrawTermEdit();
            }
        }
        else
        {
            CoreModules.AddDisplayTermEdit(new Vector2(this.bounds.x, this.bounds.y), this.optionsTerm, true, false);
        }
    }

    /// <summary>
    /// Only leaves the options view; base.Close is not called.
    /// </summary>
    public override void Close()
    {
        OptionsMenu.currentOptionsEntry = null;
    }

    public override void Destroy()
    {

    }

    public override void OnGUI()
    {
        base.OnGUI();

        // Drawn after base.OnGUI, so the panel buttons come after the box in the same GUI pass.
        this.DrawPanel();
    }

    protected override void DrawMainContent()
    {
        if (OptionsMenu.currentOptionsEntry == null)
        {
            base.DrawMainContent();
        }
        else
        {
            OptionsMenu.currentOptionsEntry.DrawContent();
        }

        GUILayout.Space(1f);
    }

    protected override void DrawBelowScrollableContent()
    {
        // The back button appears only below the root and steps up one level to the parent entry.
        if (OptionsMenu.currentOptionsEntry != null && OptionsMenu.currentOptionsEntry.GetParent() != null)
        {
            GUILayout.Space(10f);

            if (InfoBoxLayout.DrawOptionsButton("< " + this.optionsTerm.GetParagraphText("back")))
            {
                OptionsMenu.currentOptionsEntry = OptionsMenu.currentOptionsEntry.GetParent();
            }
        }
    }

    private void DrawPanel()
    {
        if (!this.dontShowContent && !this.maximize && this.restartButtonEnabled)
        {
            // Pulses the tint between black and white; the default colour is restored after the
            // button so later controls are not tinted.
            if (this.highlightResetButton)
            {
                Layout.SetGUIColorWithoutTransperency(new Color(this.colorPump, this.colorPump, this.colorPump, 1f));
            }
            if (GUI.RepeatButton(this.buttonRectRestart, string.Empty, Layout.control_style_restart))
            {
                // Acts once per press and not while UserInteraction.areTherePrivileges is set; a
                // press also ends the highlight.
                if (!this.buttonBlocker && !UserInteraction.areTherePrivileges)
                {
                    this.buttonBlocker = true;
                    this.highlightResetButton = false;
                    if (Tutorial.isTutorialScene)
                    {
                        Tutorial.ResetScene();
                    }
                    else
                    {
                        EventDispatcher.DispatchEvent(SceneEvent.RESTART_SCENE);
                    }
                }
            }
            if (this.highlightResetButton)
            {
                Layout.SetGUIColorWithoutTransperency(Layout.defaultColor);
            }
        }

        if (!this.dontShowContent && !this.maximize)
        {
            if (GUI.RepeatButton(this.buttonRectPlayPause, string.Empty, GlobalControl.isPaused ? Layout.control_style_play : Layout.control_style_pause))
            {
                if (!this.buttonBlocker && !UserInteraction.areTherePrivileges)
                {
                    this.buttonBlocker = true;
                    // Flips the global pause flag and announces it with the playPause event.
                    GlobalControl.isPaused = !GlobalControl.isPaused;
                    EventDispatcher.DispatchEvent("playPause");
                }
            }
        }
        if (!this.dontShowContent && !this.maximize)
        {
            // No buttonBlocker here on purpose: while held, this sets four times the base scale on
            // every GUI event (timeScale 1 gives 4), and the first event after release restores
            // the base value.
            if (GUI.RepeatButton(this.buttonRectFastForward, string.Empty, Layout.control_style_fastforward) && !UserInteraction.areTherePrivileges)
            {
                Time.timeScale = this.timeScale * 4f;
            }
            else
            {
                Time.timeScale = this.timeScale;
            }
        }
        if (!this.dontShowContent && !this.maximize)
        {
            GUIStyle guiStyle = null;
            // The icon shows the current marker mode; a press toggles between NONE and ALL.
            switch (Marker.displayMarkers)
            {
                case MarkerDisplayType.NONE:
                    guiStyle = Layout.control_style_marker_none;
                    break;
                case MarkerDisplayType.ALL:
                    guiStyle = Layout.control_style_marker_all;
                    break;
            }
            if (GUI.RepeatButton(this.buttonRectMarker, string.Empty, guiStyle))
            {
                if (!this.buttonBlocker && !UserInteraction.areTherePrivileges)
                {
                    this.buttonBlocker = true;
                    switch (Marker.displayMarkers)
                    {
                        case MarkerDisplayType.NONE:
                            Marker.displayMarkers = MarkerDisplayType.ALL;
                            break;
                        case MarkerDisplayType.ALL:
                            Marker.displayMarkers = MarkerDisplayType.NONE;
                            break;
                    }
                }
            }
        }
        // Scene selection and options stay available even when content is hidden or maximized;
        // they check InfoBox.highestUsedLayer == 0 instead of privileges.
        if (GUI.RepeatButton(this.buttonRectSceneSelection, string.Empty, Layout.control_style_scene_selection))
        {
            if (!this.buttonBlocker && InfoBox.highestUsedLayer == 0)
            {
                this.buttonBlocker = true;
                // Adds a SceneSelection only if the GlobalControl object has none yet, so repeated
                // presses do not stack boxes.
                if (GlobalControl.instance.gameObject.GetComponent<SceneSelection>() == null)
                {
                    GlobalControl.instance.gameObject.AddComponent<SceneSelection>();
                }
            }
        }
        if (GUI.RepeatButton(this.buttonRectOptions, string.Empty, Layout.control_style_options))
        {
            if (!this.buttonBlocker && InfoBox.highestUsedLayer == 0)
            {
                this.buttonBlocker = true;
                // Opening options restores the box from its minimized or maximized state and shows
                // the root page; pressing again returns to the main content.
                if (OptionsMenu.currentOptionsEntry == null)
                {
                    this.minimize = false;
                    this.maximize = false;
                    OptionsMenu.currentOptionsEntry = OptionsMenu.root;
                }
                else
                {
                    OptionsMenu.currentOptionsEntry = null;
                }
            }
        }
    }

    protected override Rect CalcMaximize(Rect bounds, float maximizePercent)
    {
        if (maximizePercent > 0f)
        {
            // Interpolates from bounds made one pixel shorter toward the whole screen, 4 pixels
            // taller than the screen; at 0 the bounds are returned unchanged.
            Rect fromRect = RectSupplier.Clone(bounds);
            fromRect.height--;
            return RectSupplier.Lerp(fromRect, new Rect(0f, 0f, Screen.width, Screen.height + 4), maximizePercent);
        }
        else
        {
            return bounds;
        }
    }

    protected override Rect CalcMinimize(Rect bounds, float minimizePercent)
    {
        // With content hidden and no options page, the box stays at minimizeRect whatever
        // minimizePercent is.
        if (this.dontShowContent && OptionsMenu.currentOptionsEntry == null)
        {
            return this.minimizeRect;
        }
        if (minimizePercent > 0f)
        {
            return RectSupplier.Lerp(bounds, this.minimizeRect, minimizePercent);
        }
        else
        {
            return bounds;
        }
    }

    public override void Update()
    {
        // Moves 2 units per second toward 1 in presentation mode, else toward 0. Dividing the
        // scaled deltaTime by Time.timeScale keeps the 0.5 s slide equally fast during
        // fast-forward.
        this.hidingPercent = GlobalControl.presentationMode ? Mathf.Min(1f, this.hidingPercent + Time.deltaTime * 2f / Time.timeScale) : Mathf.Max(0f, this.hidingPercent - Time.deltaTime * 2f / Time.timeScale);

        if (this.languageTermRequest != null)
        {
            this.languageTerm = this.languageTermRequest;
            this.languageTermRequest = null;
        }

        // The close icon appears only in the options view; maximize and minimize appear only in
        // the main view with content shown.
        this.closeIcon.visable = OptionsMenu.currentOptionsEntry != null;
        this.maximizeIcon.visable = OptionsMenu.currentOptionsEntry == null && !this.dontShowContent;
        this.minimizeIcon.visable = OptionsMenu.currentOptionsEntry == null && !this.dontShowContent;

        // On a 1920x1080 screen w = 633.6 and h = 918. The eased factor from 1 - hidingPercent
        // sets how far the box reaches in from the right: 1 puts x at 1286.4, 0 puts it at 1920.
        float w = Screen.width * 0.33f;
        float h = Screen.height * 0.85f;
        this.standardBounds = new Rect(Screen.width - w * TransitionCS.SimpleEaseInOutQuad(1f - this.hidingPercent), Screen.height - h, w, h + 4f);
        // Spans from the top of the title bar down to 4 pixels past the screen bottom. It uses
        // panelRect and titleRect as they stand before base.Update runs this frame.
        this.minimizeRect = new Rect(this.standardBounds.x, this.panelRect.yMin - this.titleRect.height, this.standardBounds.width, Screen.height - this.panelRect.yMin + this.titleRect.height + 4f);

        base.Update();

        if (Input.GetMouseButtonUp(0))
        {
            this.buttonBlocker = false;
        }

        this.highlightColorPumpTime += Time.deltaTime / Time.timeScale;
        // A sine of real time at 5 rad/s mapped from -1..1 to 0..1.
        this.colorPump = (Mathf.Sin(this.highlightColorPumpTime * 5f) + 1f) * 0.5f;

        float buttonOffset = 5f;
        // Example: a 600x60 panel with multiplier 1 gives min(100, 60) * 0.5 = 30, and offsetLeft
        // = (600 - (5 + 500 + 30)) * 0.5 = 32.5.
        float buttonSize = Mathf.Min(this.panelRect.width / 6f, this.panelRect.height) * 0.5f * Layout.userFontSizeExtraMultiplicator;
        float buttonOffsetLeft = (this.panelRect.width - (buttonOffset + this.panelRect.width / 6f * 5f + buttonSize)) * 0.5f;

        // Each button takes one sixth-width slot, 0 to 5, and is centred vertically. In the
        // example the slots start at x + 32.5, x + 132.5 and so on, at y + 15.
        this.buttonRectRestart = new Rect(buttonOffsetLeft + this.panelRect.x + this.panelRect.width / 6f * 0f, panelRect.y + (this.panelRect.height - buttonSize) * 0.5f, buttonSize, buttonSize);
        this.buttonRectPlayPause = new Rect(buttonOffsetLeft + this.panelRect.x + this.panelRect.width / 6f * 1f, panelRect.y + (this.panelRect.height - buttonSize) * 0.5f, buttonSize, buttonSize);
        this.buttonRectFastForward = new Rect(buttonOffsetLeft + this.panelRect.x + this.panelRect.width / 6f * 2f, panelRect.y + (this.panelRect.height - buttonSize) * 0.5f, buttonSize, buttonSize);
        this.buttonRectMarker = new Rect(buttonOffsetLeft + this.panelRect.x + this.panelRect.width / 6f * 3f, panelRect.y + (this.panelRect.height - buttonSize) * 0.5f, buttonSize, buttonSize);
        this.buttonRectSceneSelection = new Rect(buttonOffsetLeft + this.panelRect.x + this.panelRect.width / 6f * 4f, panelRect.y + (this.panelRect.height - buttonSize) * 0.5f, buttonSize, buttonSize);
        this.buttonRectOptions = new Rect(buttonOffsetLeft + this.panelRect.x + this.panelRect.width / 6f * 5f, panelRect.y + (this.panelRect.height - buttonSize) * 0.5f, buttonSize, buttonSize);
    }
}
