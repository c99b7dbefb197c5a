/*
 * Startup welcome dialog with sliders for text size and interaction size, a language button, a
 * button that opens the tutorial, three localized paragraphs, and a show-on-startup toggle stored
 * in PlayerPrefsX. Update copies the current layout sizes into Settings and saves them on every
 * frame. While a language is being chosen, Update watches OptionsMenu.currentOptionsEntry and
 * restores the layer and focus once that entry is no longer the language one. An "openTutorial"
 * listener is registered in Awake and removed in Close.
 */
using UnityEngine;

public class WelcomeScreen : InfoBox
{
	public static bool requestToShow;
	public static bool isActive;
	public static bool wasShown = false;
	private bool languageSelection;
	private bool dontShowWelcomeScreen;
	private bool newDontShowWelcomeScreen;
	private bool sliderInUse;

	public override void Awake ()
	{
		isActive = true;
		EventDispatcher.AddEventListener ("openTutorial", OpenTutorial);
		wasShown = true;
		WelcomeScreen.requestToShow = false;
		xmlID = "core_welcome_screen";
		SetOptions (1, true, true, false, false, true, false, false, true, true);
		base.Awake ();
		// Both copies start from the stored preference, so the toggle only writes when the user
		// actually changes it.
		dontShowWelcomeScreen = newDontShowWelcomeScreen = PlayerPrefsX.GetBool ("dontShowWelcomeScreenV2");
		SetCenteredRelativeBounds (0.1f,0.1f);
	}

	public override void Update ()
	{
		Settings.layout_textSize = Layout.userFontSizeMultiplicator;
		Settings.layout_interactionSize = Layout.userFontSizeExtraMultiplicator;
		Settings.SaveSettings ();

		if (languageSelection) {
			// Language selection counts as finished once no options entry is open or the open one
			// is not "language".
			if (OptionsMenu.currentOptionsEntry == null || (OptionsMenu.currentOptionsEntry != null && OptionsMenu.currentOptionsEntry.uniqueId != "language")) {
				languageSelection = false;
				MainInfoBox.instance.SetLayer (0);
				SetFocus ();
				OptionsMenu.currentOptionsEntry = null;
			}
		}
		Layout.UpdateSizes ();

		// The change is applied only when the mouse button is released. Right-to-left texts are
		// then refreshed once rather than on every slider step.
		if (sliderInUse && Input.GetMouseButtonUp (0)) {
			sliderInUse = false;
			if (Language.isRightToLeft) {
				TextObject.RefreshAllTexts ();
			}
		}
		base.Update ();
	}

	protected override void DrawMainContent ()
	{
		GUILayout.BeginHorizontal ();
		GUILayout.BeginVertical (GUILayout.Width (contentRect.width * 0.45f));

		GUILayout.Label (languageTerm.GetParagraphText ("text_size"), Layout.global_style_headline);
		float textSize = InfoBoxLayout.DrawPlusMinusSlider (Layout.userFontSizeMultiplicator, Layout.userFontSizeMultiplicatorMin, Layout.userFontSizeMultiplicatorMax, 0.1f);
		if (textSize != Layout.userFontSizeMultiplicator) {
			sliderInUse = true;
			Layout.userFontSizeMultiplicator = textSize;
		}
		GUILayout.Label (languageTerm.GetParagraphText ("interaction_size"), Layout.global_style_headline);
		float interactionSize = InfoBoxLayout.DrawPlusMinusSlider (Layout.userFontSizeExtraMultiplicator, Layout.userFontSizeExtraMultiplicatorMin, Layout.userFontSizeExtraMultiplicatorMax, 0.1f);
		if (interactionSize != Layout.userFontSizeExtraMultiplicator) {
			sliderInUse = true;
			Layout.userFontSizeExtraMultiplicator = interactionSize;
		}
		if (InfoBoxLayout.DrawOptionsButton (Language.GetLanguageTerm ("core_options").GetParagraphText ("language"), Language.actualLanguage.flagIcon, false)) {
			OptionsMenu.currentOptionsEntry = OptionsMenu.GetOptionsEntry ("language");
			// Puts the main info box on this dialog's layer while the language options are shown.
			// Update later sets it back to 0.
			MainInfoBox.instance.SetLayer (layerIndex);
			languageSelection = true;
		}

		if (InfoBoxLayout.DrawOptionsButton (SystemTerm._get_started, Layout.icon_tutorial, false)) {
			// Goes through the event system, so OpenTutorial closes and destroys this dialog and
			// then loads the tutorial scene.
			EventDispatcher.DispatchEvent ("openTutorial");
		}

		GUILayout.EndVertical ();
		GUILayout.Space (20);
		GUILayout.BeginVertical ();
		GUILayout.Label (string.Empty, GUILayout.Width (contentRect.width * 0.05f));
		InfoBoxLayout.DrawParagraph (languageTerm.sceneRelatedContent.GetParagraphAt (0));
		// Shows paragraph 2 on mobile and paragraph 1 otherwise, between paragraphs 0 and 3.
		InfoBoxLayout.DrawParagraph (languageTerm.sceneRelatedContent.GetParagraphAt (GlobalControl.isMobile ? 2 : 1));
		InfoBoxLayout.DrawParagraph (languageTerm.sceneRelatedContent.GetParagraphAt (3));
		GUILayout.EndVertical ();
		GUILayout.EndHorizontal ();
	}

	protected override void DrawBelowScrollableContent ()
	{
		// The toggle shows "show on startup", which is the inverse of the stored flag, so the
		// value is negated on the way in and on the way out.
		newDontShowWelcomeScreen = !InfoBoxLayout.DrawOptionsToggle (SystemTerm._show_screen_on_startup, !dontShowWelcomeScreen);
		if (newDontShowWelcomeScreen != dontShowWelcomeScreen) {
			dontShowWelcomeScreen = newDontShowWelcomeScreen;
			PlayerPrefsX.SetBool ("dontShowWelcomeScreenV2", dontShowWelcomeScreen);
		}
	}

	private void OpenTutorial (CoreEvent coreEvent)
	{
		Close ();
		Destroy ();
		SceneManager.LoadNewScene (Tutorial.sceneName);
	}

	public override void Close ()
	{
		EventDispatcher.RemoveEventListener ("openTutorial", OpenTutorial);
		isActive = false;
		base.Close ();
	}

	protected override void DrawPanelContent ()
	{
		GUILayout.FlexibleSpace ();
		if (InfoBoxLayout.DrawHighlightedButton (SystemTerm._close, GUILayout.Width (panelRect.width * 0.25f))) {
			Close ();
		}
		GUILayout.FlexibleSpace ();
	}
}
