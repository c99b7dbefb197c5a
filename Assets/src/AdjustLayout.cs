/*
 * Lets the user change the text size and interaction size multipliers with two plus/minus sliders
 * and applies them live. DrawMainContent writes changed slider values straight into Layout and
 * raises sliderInUse. Update then copies both values into Settings, saves them and recomputes
 * layout sizes every frame. Texts are refreshed once per drag, when the mouse is released, and
 * only for right-to-left languages.
 */
using UnityEngine;

public class AdjustLayout : InfoBox {
	
	private bool sliderInUse = false;
	
	private LanguageTerm descriptionTerm;
	
	public override void Awake () {
		xmlID = "core_adjust_layout";
		
		SetOptions(1, true, true, true, true, true, false, false, true, true);
		
		base.Awake();
		
		SetCenteredBounds(Screen.width*0.25f, Screen.height*0.25f);
	}
	
	public override void Update() {
		// This runs every frame, not only when a value changed, so the saved settings and computed
		// sizes always match the current multipliers.
		Settings.layout_textSize = Layout.userFontSizeMultiplicator;
		Settings.layout_interactionSize = Layout.userFontSizeExtraMultiplicator;
		Settings.SaveSettings();
		
		// Refresh the size values
		Layout.UpdateSizes();
		
		// If the mouse button is released, refresh all texts in case of rtl languages
		if(sliderInUse && Input.GetMouseButtonUp(0)){
			sliderInUse = false;
			if(Language.isRightToLeft){
				TextObject.RefreshAllTexts();
			}
		}
		
		base.Update();
	}
	
	public override void RefreshText() {
		base.RefreshText();
		
		descriptionTerm = Language.GetLanguageTerm("core_welcome_screen");
	}
	
	protected override void DrawMainContent() {
		// descriptionTerm is loaded in RefreshText, and both headline labels read their paragraphs
		// from it.
		GUILayout.Label(descriptionTerm.GetParagraphText("text_size"), Layout.global_style_headline);
		float newValue = InfoBoxLayout.DrawPlusMinusSlider(Layout.userFontSizeMultiplicator, Layout.userFontSizeMultiplicatorMin, Layout.userFontSizeMultiplicatorMax, 0.1f);

		// A return value that differs from the stored multiplier marks the slider as in use, so
		// Update can refresh the texts on mouse release.
		if(newValue != Layout.userFontSizeMultiplicator){
			sliderInUse = true;
			Layout.userFontSizeMultiplicator = newValue;
		}
		
		
		GUILayout.Label(descriptionTerm.GetParagraphText("interaction_size"), Layout.global_style_headline);
		newValue = InfoBoxLayout.DrawPlusMinusSlider(Layout.userFontSizeExtraMultiplicator, Layout.userFontSizeExtraMultiplicatorMin, Layout.userFontSizeExtraMultiplicatorMax, 0.1f);

		if(newValue != Layout.userFontSizeExtraMultiplicator){
			sliderInUse = true;
			Layout.userFontSizeExtraMultiplicator = newValue;
		}
		
	}
	
	protected override void DrawPanelContent() {
		GUILayout.FlexibleSpace();
		if(InfoBoxLayout.DrawHighlightedButton(SystemTerm._ok, GUILayout.Width(panelRect.width*0.25f))){
			Close();
		}
		GUILayout.FlexibleSpace();
	}
	
}
