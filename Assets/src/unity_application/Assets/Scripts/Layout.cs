/*
 * Acts as the shared static store of GUI styles, textures, colours and size values for the
 * immediate-mode interface. Init runs once: it picks the text and interaction size multipliers
 * from saved Settings or from the midpoint of their ranges, loads each skin with a fallback, loads
 * the icons, and caches named styles into static fields. UpdateSizes then derives a DPI-based
 * screenFontRatio and writes font sizes, fixed sizes and measured line heights into those cached
 * styles, then dispatches a LayoutEvent. UpdateAlignments mirrors the horizontal anchors of the
 * text styles for right-to-left languages. Both UpdateSizes and UpdateAlignments dereference
 * styles that only Init assigns, so Init must come first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Everything here is static, so a change to one of these style objects is seen by every piece of
/// GUI code that reads it afterwards.
/// </summary>
public class Layout {
	/// <summary>
	/// These are compile-time constants, unlike the static fields further down, which Init and
	/// UpdateSizes overwrite at run time.
	/// </summary>
	public const float maininfobox_relative_width = 0.33f;
	public const float maininfobox_relative_height = 0.85f;
	public const float marker_fade_duration = 0.2f;
	public const float marker_close_duration = 0.5f;
	public const float global_fading_duration = 0.4f;
	public const float scroll_smoothness = 8;
	public const float pointer_fade_duration = 0.5f;

	public const float gui_inactive_transparency = 0.75f;

	public static Color defaultColor = Color.white;

	public static Color warningColor = Color.red;

	/// <summary>
	/// Amounts used by AddStandardPadding; because they are mutable statics, changing one affects
	/// every rectangle padded after the change.
	/// </summary>
	public static float leftPadding = 10;
	public static float rightPadding = 10;
	public static float topPadding = 10;
	public static float bottomPadding = 10;

	/// <summary>
	/// Set from GlobalControl.isMobile at the start of each Init; until then it is false, so
	/// infobox_iconSize reports the non-mobile value.
	/// </summary>
	public static bool mobileLayout;

	/// <summary>
	/// These initial ranges stay in effect on the non-mobile path; on mobile, Init replaces them.
	/// Init clamps the user multipliers into them, and UpdateSizes caps several compact styles at
	/// Lerp(min, max, 0.2), which gives 1.5 + 0.2 * (2.5 - 1.5) = 1.7 here.
	/// </summary>
	public static float userFontSizeMultiplicatorMin = 1.5f;
	public static float userFontSizeMultiplicatorMax = 2.5f;
	public static float userFontSizeExtraMultiplicatorMin = 1f;
	public static float userFontSizeExtraMultiplicatorMax = 1.5f;

	/// <summary>
	/// Loaded by Init through Resources.Load, with no ResourceSupplier fallback, so they are null
	/// before Init or when the resource is absent.
	/// </summary>
	public static Texture2D image_not_found_picture;
	public static Texture2D icon_not_found_picture;

	public static Color highlighted_button_color = new Color(37f/255f, 236f/255f, 115f/255f);
	public static Color valuebox_green  = new Color(44f/255f,149f/255f,82f/255f);
	public static Color valuebox_yellow = Color.yellow;
	public static Color valuebox_red = new Color(202f/255f,30f/255f,28f/255f);

	// infobox
	public static GUIStyle infobox_style_headline;
	/// <summary>
	/// All style fields are null until Init assigns them. UpdateSizes and UpdateAlignments write
	/// into these objects and would fail if run earlier.
	/// </summary>
	public static GUIStyle infobox_style_headline_fullscreen;
	public static GUIStyle infobox_style_headline_background;
	public static GUIStyle infobox_style_panel;
	public static GUIStyle infobox_style_background;
	public static GUIStyle infobox_style_size_changer;
	public static GUIStyle infobox_style_tab_normal;
	public static GUIStyle infobox_style_tab_active;
	
	/// <summary>
	/// Both hold 1 until UpdateSizes computes them from screenFontRatio and both multipliers.
	/// </summary>
	public static int infobox_panel_height = 1;
	public static int infobox_max_icon_size = 1;
	/// <summary>
	/// Fixed pixel value that does not follow the user size settings: 50 when mobileLayout is set
	/// and 30 otherwise.
	/// </summary>
	public static float infobox_iconSize{
		get{
			return mobileLayout ? 50 : 30;
		}
	}

	// buttons
	public static GUIStyle control_style_delete;
	public static GUIStyle control_style_new;
	public static GUIStyle control_style_maximize;
	public static GUIStyle control_style_maximize_active;
	public static GUIStyle control_style_minimize;
	public static GUIStyle control_style_minimize_active;
	public static GUIStyle control_style_close;
	public static GUIStyle control_style_restart;
	public static GUIStyle control_style_next;
	public static GUIStyle control_style_play;
	public static GUIStyle control_style_pause;
	public static GUIStyle control_style_fastforward;
	public static GUIStyle control_style_marker_none;
	public static GUIStyle control_style_marker_all;
	public static GUIStyle control_style_scene_selection;
	public static GUIStyle control_style_options;
	public static GUIStyle control_style_refresh;
	public static GUIStyle control_style_arrow_left;
	public static GUIStyle control_style_arrow_right;
	public static GUIStyle control_style_dot;
	public static GUIStyle control_style_sound_on;
	public static GUIStyle control_style_sound_off;


	// global
	public static GUIStyle global_style_button;
	public static GUIStyle global_style_highlighted_button;
	/// <summary>
	/// This and the other *_height fields are line heights measured by UpdateSizes after it sets
	/// font sizes, so they are 0 before the first UpdateSizes call.
	/// </summary>
	public static float global_style_button_height;
	public static GUIStyle global_style_line;
	public static GUIStyle global_style_options_button;
	public static GUIStyle global_style_options_button_highlighted;
	public static GUIStyle global_style_options_button_small;
	public static float global_style_options_button_height;
	public static float global_style_options_button_small_height;
	public static GUIStyle global_style_file_selection;
	public static GUIStyle global_style_file_selection_selected;
	public static GUIStyle global_style_foldout_open;
	public static GUIStyle global_style_foldout_closed;
	public static GUIStyle global_style_foldout_margin;
	public static GUIStyle global_style_headline;
	public static GUIStyle global_style_text;
	public static GUIStyle global_style_picture;
	public static GUIStyle global_style_link;
	public static GUIStyle global_style_headline_fullscreen;
	public static GUIStyle global_style_text_fullscreen;
	public static GUIStyle global_style_link_fullscreen;
	public static GUIStyle global_style_copyright;
	public static GUIStyle global_style_description;
	public static float global_style_headline_height;
	public static float global_style_text_height;
	public static float global_style_link_height;
	public static float global_style_description_height;
	public static GUIStyle global_style_slider_background;
	public static GUIStyle global_style_slider_thumb;
	public static GUIStyle global_style_slider_plus_minus;
	public static GUIStyle global_style_textfield;
	public static GUIStyle global_style_headline_textfield;
	public static float global_style_textfield_height;
	public static GUIStyle global_style_describing_textfield;
	public static GUIStyle global_style_list_item;
	public static GUIStyle global_scroll_view_outline;
	public static GUIStyle global_loading;
	public static GUIStyle global_debug;

	// navigator
	public static GUIStyle navigator_style_text;
	public static GUIStyle navigator_style_arrow_left;
	public static GUIStyle navigator_style_arrow_right;
	public static GUIStyle navigator_style_arrow_up;
	public static GUIStyle navigator_style_arrow_down;
	/// <summary>
	/// UpdateSizes truncates this to a whole number before storing it, even though the field is a
	/// float.
	/// </summary>
	public static float navigator_arrow_size;
	public static float navigator_style_text_height;

	public static GUIStyle sceneSelection_style_button;
	public static GUIStyle sceneSelection_style_button_highlighted;

	// markers
	public static GUIStyle marker_style_icon_normal;
	public static GUIStyle marker_style_icon_head;
	public static GUIStyle marker_style_text;

	// widgets
	public static GUIStyle widgets_style_outline;
	public static GUIStyle widgets_style_background;
	public static GUIStyle widgets_style_background_border;
	public static GUIStyle widgets_style_switcher_background;
	public static GUIStyle widgets_style_switcher_background_active;
	public static GUIStyle widgets_style_slider_background;
	public static GUIStyle widgets_style_slider_thumb;
	public static GUIStyle widgets_style_slider_marker;
	public static GUIStyle widgets_style_micronutrientslider_background;
	public static GUIStyle widgets_style_vitamine_icon_low;
	public static GUIStyle widgets_style_vitamine_icon_medium;
	public static GUIStyle widgets_style_vitamine_icon_high;
	public static GUIStyle widgets_style_description;
	public static GUIStyle widgets_style_valuebox_text;
	public static GUIStyle widgets_style_valuebox_text_unit;
	public static GUIStyle widgets_style_message;
	public static GUIStyle widgets_style_warning;
	public static float widgets_style_description_height;

	// tutorial
	public static GUIStyle tutorial_style_keyboard_up;
	public static GUIStyle tutorial_style_keyboard_down;
	public static GUIStyle tutorial_style_mouse_up;
	public static GUIStyle tutorial_style_mouse_down;
	public static GUIStyle tutorial_style_touch_up;
	public static GUIStyle tutorial_style_touch_down;

	// options page icons
	public static Texture2D icon_email;
	public static Texture2D icon_reset;
	public static Texture2D icon_info;
	public static Texture2D icon_share;
	public static Texture2D icon_news;
	/// <summary>
	/// GetToggleIcon picks between this texture and icon_toggleFalse.
	/// </summary>
	public static Texture2D icon_toggleTrue;
	public static Texture2D icon_toggleFalse;
	public static Texture2D icon_soundOn0;
	public static Texture2D icon_soundOn1;
	public static Texture2D icon_soundOn2;
	public static Texture2D icon_soundOn3;
	/// <summary>
	/// Not loaded on its own; Init points it at the icon_soundOn3 texture.
	/// </summary>
	public static Texture2D icon_soundOn;
	public static Texture2D icon_soundOff;
	public static Texture2D icon_changeLayout;
	public static Texture2D icon_tutorial;
	public static Texture2D icon_marker_camera;
	public static Texture2D icon_gear;
	public static Texture2D icon_fileDialog_folder;
	public static Texture2D icon_fileDialog_file;

	// menue + interactables
 	private static GUISkin globalSkin;
	/// <summary>
	/// Each skin is loaded in Init as an override first, with a default as fallback. The skins are
	/// kept private; only globalSkin is exposed, through GetGlobalSkin.
	/// </summary>
	private static GUISkin buttonSkin;
	private static GUISkin infoBoxSkin;
	private static GUISkin markerSkin;
	private static GUISkin widgetsSkin;
	private static GUISkin tutorialSkin;
	private static GUISkin navigatorSkin;
	private static GUISkin sceneSelectionSkin;
	private static GUISkin fileDialogSkin;
	/// <summary>
	/// Guard that makes Init return immediately once it has finished; Reset clears it to force a
	/// full reload.
	/// </summary>
	private static bool init;
	/// <summary>
	/// Returned by GetPointer.
	/// </summary>
	private static Texture2D pointer;
	/// <summary>
	/// Reachable only through GetFlagIcon, which maps lowercase language names onto these fields.
	/// </summary>
	private static Texture2D flag_english;
	private static Texture2D flag_german;
	private static Texture2D flag_greek;
	private static Texture2D flag_dutch;
	private static Texture2D flag_italian;
	private static Texture2D flag_spanish;
	private static Texture2D flag_french;
	private static Texture2D flag_romanian;
	private static Texture2D flag_polish;
	private static Texture2D flag_russian;
	private static Texture2D flag_arabic;
	private static Texture2D flag_hungarian;
	private static Texture2D flag_turkish;
	/// <summary>
	/// Drawn across the whole screen by DrawShading.
	/// </summary>
	public static Texture2D shadeTexture;

	//sizes and paddings
	public static float screenFontRatio = 1;
	/// <summary>
	/// User text-size factor, mirrored in Settings.layout_textSize and kept by Init within
	/// userFontSizeMultiplicatorMin..Max.
	/// </summary>
	public static float userFontSizeMultiplicator = 1;
	/// <summary>
	/// User interaction-size factor, mirrored in Settings.layout_interactionSize. It additionally
	/// scales buttons, slider controls, scrollbars, panel height and icon size, and is kept within
	/// userFontSizeExtraMultiplicatorMin..Max.
	/// </summary>
	public static float userFontSizeExtraMultiplicator = 1;

	private static Dictionary<string, int> bd;

	/// <summary>
	/// Shorthand that pads all four sides.
	/// </summary>
	public static Rect AddStandardPadding(Rect rect){
		return AddStandardPadding(rect, true, true, true, true);
	}

	/// <summary>
	/// Insets the rect by the chosen paddings, shifting its origin and shrinking its size. With all
	/// sides on, (0, 0, 100, 50) becomes (10, 10, 80, 30). No clamping is applied, so a rect
	/// narrower than both side paddings comes out with a negative width, for example 15 wide
	/// becomes -5.
	/// </summary>
	public static Rect AddStandardPadding(Rect rect, bool left, bool right, bool top, bool bottom){
		float leftP = left ? leftPadding : 0;
		float rightP = right ? rightPadding : 0;
		float topP = top ? topPadding : 0;
		float bottomP =  bottom ? bottomPadding : 0;
		return new Rect(rect.x + leftP, rect.y + topP, rect.width - leftP - rightP, rect.height - topP - bottomP);
	}

	public static void SetGUITransparency(float percent){
		// Keeps the current RGB and sets alpha to percent, divided by 0.5 while GUI.enabled is
		// false. Example: percent 0.4 gives alpha 0.4 when enabled and 0.8 when disabled.
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, percent / (GUI.enabled ? 1f : 0.5f));
	}

	public static void SetGUIColorWithoutTransperency(Color color){
		// Replaces only the RGB, so a transparency set earlier with SetGUITransparency survives a
		// colour change.
		GUI.color = new Color(color.r, color.g, color.b, GUI.color.a);
	}

	public static void DrawShading(){
		// Covers the full screen with shadeTexture. Like any GUI.DrawTexture call, it only has an
		// effect during an OnGUI pass.
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), shadeTexture);
	}

	/// <summary>
	/// Recomputes every size-dependent style value from screen DPI and the two user multipliers.
	/// Font sizes are set first, then fixed sizes, and the measured heights come last because
	/// CalcHeight depends on the font sizes just assigned. Call it after Init, and again whenever
	/// DPI or the user multipliers change.
	/// </summary>
	public static void UpdateSizes(){
		// calculate screenFontRatio
		if (Screen.dpi == 0){
			screenFontRatio = 9.6f;
		} else {
			screenFontRatio = 0.1f * Screen.dpi; // this in combination with all other normalizations leads to a font size of about 12 pt on a 1920 x 1080 monitor
		}

		// infobox
		infobox_style_headline.fontSize = (int) (screenFontRatio * 1.5f * userFontSizeMultiplicator);					// roughly 18pt
		// The fullscreen headline is a separate copy made in Init, so this larger size leaves
		// infobox_style_headline untouched.
		infobox_style_headline_fullscreen.fontSize = (int) (screenFontRatio * 2.5f * userFontSizeMultiplicator);		// roughly 30pt

		// marker text
		widgets_style_valuebox_text.fontSize = (int) (screenFontRatio * 1.1f * Mathf.Min(userFontSizeMultiplicator, Mathf.Lerp(userFontSizeMultiplicatorMin, userFontSizeMultiplicatorMax, 0.2f)));
		widgets_style_valuebox_text_unit.fontSize = (int) (screenFontRatio * 0.9f * Mathf.Min(userFontSizeMultiplicator, Mathf.Lerp(userFontSizeMultiplicatorMin, userFontSizeMultiplicatorMax, 0.2f)));
		widgets_style_description.fontSize = (int) (screenFontRatio * 0.9f * Mathf.Min(userFontSizeMultiplicator, Mathf.Lerp(userFontSizeMultiplicatorMin, userFontSizeMultiplicatorMax, 0.2f)));
		widgets_style_message.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator);
		// Chained assignment gives the normal and active switcher the same size. That size also
		// scales with the interaction factor, on top of the capped text factor.
		widgets_style_switcher_background_active.fontSize = widgets_style_switcher_background.fontSize = (int)(screenFontRatio * 1f * userFontSizeExtraMultiplicator * Mathf.Min(userFontSizeMultiplicator, Mathf.Lerp(userFontSizeMultiplicatorMin, userFontSizeMultiplicatorMax, 0.2f)));

		// Both keyboard tutorial styles share one size, derived from the text factor only.
		tutorial_style_keyboard_up.fontSize = tutorial_style_keyboard_down.fontSize = (int)(screenFontRatio * 2f * userFontSizeMultiplicator);

		// global text
		global_style_headline.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator);							//12pt
		global_style_text.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator);								//12pt
		global_style_link.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);	//12pt
		global_style_headline_fullscreen.fontSize = (int) (screenFontRatio * 1.7f * userFontSizeMultiplicator); 	//17pt
		global_style_text_fullscreen.fontSize = (int) (screenFontRatio * 1.7f * userFontSizeMultiplicator); 		//17pt
		global_style_link_fullscreen.fontSize = (int) (screenFontRatio * 1.7f * userFontSizeMultiplicator);			//17pt
		global_style_textfield.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator); 			//12pt
		global_style_headline_textfield.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator); 	//12pt
		global_style_describing_textfield.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator); 	//12pt
		global_style_copyright.fontSize = (int) (screenFontRatio * 1f * userFontSizeMultiplicator);					//10pt
		global_loading.fontSize = (int) (screenFontRatio * 4.0f * userFontSizeMultiplicator);
		// Uses the same capped factor as the widget description, so both description styles grow
		// identically up to the 20% cap.
		global_style_description.fontSize = (int) (screenFontRatio * 0.9f * Mathf.Min(userFontSizeMultiplicator, Mathf.Lerp(userFontSizeMultiplicatorMin, userFontSizeMultiplicatorMax, 0.2f)));

		// Buttons also multiply by the interaction factor, so raising the interaction size
		// enlarges button text as well as the button itself.
		global_style_button.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);			//12pt
		global_style_highlighted_button.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);	//12pt

		global_style_options_button.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator);				//12pt
		global_style_options_button_small.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator);		//12pt
		global_style_slider_plus_minus.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);	//12pt

		marker_style_text.fontSize = (int) (screenFontRatio * 0.9f * userFontSizeMultiplicator);
		
		navigator_style_text.fontSize = (int) (screenFontRatio * 2.5f * userFontSizeMultiplicator);
		// Uses the same base as navigator_style_text but adds the interaction factor, so arrows
		// and text scale apart once that factor leaves 1.
		navigator_arrow_size = (int) (screenFontRatio * 2.5f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);
		
		// Example on desktop midpoints (text 2, interaction 1.25) at 9.6: 9.6 * 3 * 2 * 1.25 = 72
		// for the panel, and 9.6 * 2 * 2 * 1.25 = 48 for the maximum icon size.
		infobox_panel_height = (int) (screenFontRatio * 3.0f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);
		infobox_max_icon_size = (int) (screenFontRatio * 2.0f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);
		// The size changer is square at three quarters of the panel height, for example 72 * 0.75
		// = 54.
		infobox_style_size_changer.fixedHeight = infobox_style_size_changer.fixedWidth = infobox_panel_height * 0.75f;

		infobox_style_tab_normal.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);	//12pt
		infobox_style_tab_active.fontSize = (int) (screenFontRatio * 1.2f * userFontSizeMultiplicator * userFontSizeExtraMultiplicator);	//12pt

		// Reads GlobalControl.isMobile directly instead of mobileLayout. It ignores the text
		// factor, so only the interaction size changes it. Example: 9.6 * 2.5 * 1.25 = 30.
		global_style_slider_plus_minus.fixedHeight = global_style_slider_plus_minus.fixedWidth = (int) (screenFontRatio * (GlobalControl.isMobile ? 1.5f : 2.5f) * userFontSizeExtraMultiplicator);
		// The thumb copies the plus/minus width, and the track height copies its height, so all
		// three stay the same size.
		global_style_slider_thumb.fixedHeight = global_style_slider_thumb.fixedWidth = global_style_slider_plus_minus.fixedWidth;
		global_style_slider_background.fixedHeight = global_style_slider_plus_minus.fixedHeight;
		// Negative overflow pulls the drawn background in from top and bottom, so the track draws
		// thinner than the control. At height 30: -(int)(9.0) = -9 on each side.
		global_style_slider_background.overflow.top = global_style_slider_background.overflow.bottom = -(int)( global_style_slider_background.fixedHeight * 0.3f);

		// This style is an empty one created in Init and carries only this left margin, which
		// grows with the text factor.
		global_style_foldout_margin.margin.left = (int) (screenFontRatio * 1.5f * userFontSizeMultiplicator);

		// Sets both scrollbar and thumb width on the global skin itself; for example, 9.6 * 2 *
		// 1.25 = 24.
		globalSkin.verticalScrollbar.fixedWidth = globalSkin.verticalScrollbarThumb.fixedWidth = screenFontRatio * 2.0f * userFontSizeExtraMultiplicator;	// roughly 24pt
		// One screenFontRatio unit, 9.6 at the 96 dpi fallback, is handed to the input code as its
		// clickable distance.
		UserInputInfo.scrollingContentClickableDistance = screenFontRatio;	//roughly 12 pt

		// Measures one line of each style with a single glyph and a 1000-pixel width, wide enough
		// that one character never wraps. These must follow the fontSize assignments above or they
		// would report old heights.
		global_style_headline_height = global_style_headline.CalcHeight(new GUIContent("O"), 1000);
		global_style_text_height = global_style_text.CalcHeight(new GUIContent("O"), 1000);
		global_style_link_height = global_style_link.CalcHeight(new GUIContent("O"), 1000);
		global_style_description_height = global_style_description.CalcHeight(new GUIContent("O"), 1000);
		global_style_button_height = global_style_button.CalcHeight(new GUIContent("O"), 1000);
		global_style_options_button_height = global_style_options_button.CalcHeight(new GUIContent("O"), 1000);
		global_style_options_button_small_height = global_style_options_button_small.CalcHeight(new GUIContent("O"), 1000);
		global_style_textfield_height = global_style_textfield.CalcHeight(new GUIContent("O"), 1000);

		widgets_style_description_height = widgets_style_description.CalcHeight(new GUIContent("O"), 1000);

		navigator_style_text_height = navigator_style_text.CalcHeight(new GUIContent("O"), 1000);

		// Dispatched last so listeners read the finished sizes and heights.
		EventDispatcher.DispatchEvent(new LayoutEvent(LayoutEvent.UPDATE_SIZES));
	}

	/// <summary>
	/// Only the nine styles listed below are mirrored; every other style keeps the alignment from
	/// its skin. Run it after Init and whenever Language.isRightToLeft may have changed.
	/// </summary>
	public static void UpdateAlignments(){
		// update pictures and text alignment scheme for right to left or left to right writing

		// infoBox
		UpdateSingleAlignment(infobox_style_headline);
		UpdateSingleAlignment(infobox_style_headline_fullscreen);

		// global
		UpdateSingleAlignment(global_style_headline);
		UpdateSingleAlignment(global_style_text);
		UpdateSingleAlignment(global_style_picture);
		UpdateSingleAlignment(global_style_link);
		UpdateSingleAlignment(global_style_headline_fullscreen);
		UpdateSingleAlignment(global_style_text_fullscreen);
		UpdateSingleAlignment(global_style_link_fullscreen);
	}

	/// <summary>
	/// Swaps only the three left anchors for their right counterparts under right-to-left, and the
	/// reverse otherwise. Centre anchors never change, and repeated calls with the same language
	/// leave the style as it is.
	/// </summary>
	private static void UpdateSingleAlignment(GUIStyle style){
		if (Language.isRightToLeft){
			switch (style.alignment){
				case TextAnchor.LowerLeft:  style.alignment = TextAnchor.LowerRight; break;
				case TextAnchor.MiddleLeft: style.alignment = TextAnchor.MiddleRight; break;
				case TextAnchor.UpperLeft:	style.alignment = TextAnchor.UpperRight; break;
			}
		} else {
			switch (style.alignment){
				case TextAnchor.LowerRight:  style.alignment = TextAnchor.LowerLeft; 	 break;
				case TextAnchor.MiddleRight: style.alignment = TextAnchor.MiddleLeft;  break;
				case TextAnchor.UpperRight:	 style.alignment = TextAnchor.UpperLeft; 	 break;
			}
		}
	}

	/// <summary>
	/// Returns null before Init has run.
	/// </summary>
	public static GUISkin GetGlobalSkin(){
		return globalSkin;
	}

	/// <summary>
	/// Matching is exact and case-sensitive. A null, unknown or differently cased name matches no
	/// case and yields null, as does any name before Init has loaded the flags.
	/// </summary>
	public static Texture2D GetFlagIcon(string name){
		Texture2D image = null;
		switch (name){
			case "english": image = flag_english; break;
			case "german": image = flag_german; break;
			case "italian": image = flag_italian; break;
			case "spanish": image = flag_spanish; break;
			case "dutch": image = flag_dutch; break;
			case "greek": image = flag_greek; break;
			case "french": image = flag_french; break;
			case "romanian": image = flag_romanian; break;
			case "polish": image = flag_polish; break;
			case "russian": image = flag_russian; break;
			case "arabic": image = flag_arabic; break;
			case "hungarian": image = flag_hungarian; break;
			case "turkish": image = flag_turkish; break;
		} 
		return image;
	}

	/// <summary>
	/// Returns null before Init has loaded the two toggle textures.
	/// </summary>
	public static Texture2D GetToggleIcon(bool toggleValue){
		return toggleValue ? icon_toggleTrue : icon_toggleFalse;
	}

	/// <summary>
	/// Clearing the flag makes Init redo everything: mobile ranges, multipliers read back from
	/// Settings, skins, textures and style references. UpdateSizes is not called here.
	/// </summary>
	public static void Reset(){
		init = false;
		Init ();
	}

	/// <summary>
	/// Order matters: the size ranges are fixed first, then the multipliers are chosen and clamped
	/// into them, then skins load before styles are pulled from them. The init flag is set only at
	/// the very end.
	/// </summary>
	public static void Init(){
		if (init){ return; }
		mobileLayout = GlobalControl.isMobile;

		// adjust fod fontsize for mobile device
		if (mobileLayout) {
			// Reassigning the mobile ranges on each call keeps repeated Reset calls from
			// compounding the downscaling below.
			userFontSizeMultiplicatorMin = 1f;
			userFontSizeMultiplicatorMax = 2f;
			userFontSizeExtraMultiplicatorMin = 1f;
			userFontSizeExtraMultiplicatorMax = 1.5f;

			// Skipped when DPI is unknown, which also avoids dividing by zero.
			if (Screen.dpi != 0){
				float screenHeightInch = Screen.height / Screen.dpi;
				// Screen height in pixels divided by dots per inch gives inches. Example: 1280 /
				// 320 = 4 inches, and 4 / 4.5 is about 0.889.
				float downScaling = screenHeightInch / 4.5f;

				// downScale for very small devices
				if (downScaling < 1){
					userFontSizeMultiplicatorMin *= downScaling;
					userFontSizeMultiplicatorMax *= downScaling;
				}
			}
		}

		// When the stored layoutInit flag is not true, the midpoints become the user's sizes and
		// are persisted, so later runs read them back from Settings.
		if (!PlayerPrefsX.GetBool("layoutInit")){
			// Midpoint of each range: 2 for text and 1.25 for interaction on desktop, and 1.5 and
			// 1.25 on a full-size mobile screen.
			userFontSizeMultiplicator = Mathf.Lerp (userFontSizeMultiplicatorMin, userFontSizeMultiplicatorMax, 0.5f);
			userFontSizeExtraMultiplicator = Mathf.Lerp (userFontSizeExtraMultiplicatorMin, userFontSizeExtraMultiplicatorMax, 0.5f);
			Settings.layout_textSize = userFontSizeMultiplicator;
			Settings.layout_interactionSize = userFontSizeExtraMultiplicator;
			Settings.SaveSettings();
			PlayerPrefsX.SetBool("layoutInit", true);
		} else {
			// Values saved earlier may lie outside the current ranges, for example after the
			// mobile downscaling changes; the clamp below handles that.
			userFontSizeMultiplicator = Settings.layout_textSize;
			userFontSizeExtraMultiplicator = Settings.layout_interactionSize;
		}

		// make sure that the user defined sizes are in the correct interval
		userFontSizeMultiplicator = Mathf.Clamp(userFontSizeMultiplicator, userFontSizeMultiplicatorMin, userFontSizeMultiplicatorMax);
		userFontSizeExtraMultiplicator = Mathf.Clamp(userFontSizeExtraMultiplicator, userFontSizeExtraMultiplicatorMin, userFontSizeExtraMultiplicatorMax);

		// load skins, sounds and icons
		globalSkin = Resources.Load ("core/skins/globalOverrideSkin", typeof(GUISkin)) as GUISkin;
		buttonSkin = Resources.Load ("core/skins/buttonsOverrideSkin", typeof(GUISkin)) as GUISkin;
		infoBoxSkin = Resources.Load ("core/skins/infoboxOverrideSkin", typeof(GUISkin)) as GUISkin;
		markerSkin = Resources.Load ("core/skins/markerOverrideSkin", typeof(GUISkin)) as GUISkin;
		widgetsSkin = Resources.Load ("core/skins/widgetsOverrideSkin", typeof(GUISkin)) as GUISkin;
		tutorialSkin = Resources.Load ("core/skins/tutorialOverrideSkin", typeof(GUISkin)) as GUISkin;
		navigatorSkin = Resources.Load ("core/skins/navigatorOverrideSkin", typeof(GUISkin)) as GUISkin;
		sceneSelectionSkin = Resources.Load ("core/skins/sceneSelectionOverrideSkin", typeof(GUISkin)) as GUISkin;
		
		//if no skins were found, load default skins
		if (globalSkin == null)
			globalSkin = ResourceSupplier.LoadResource("core/skins/globalSkin", typeof(GUISkin)) as GUISkin;
		
		// Each skin falls back on its own, so overrides and defaults can be mixed.
		if (buttonSkin == null)
			buttonSkin = ResourceSupplier.LoadResource("core/skins/buttonsSkin", typeof(GUISkin)) as GUISkin;

		if (infoBoxSkin == null)
			infoBoxSkin = ResourceSupplier.LoadResource("core/skins/infoboxSkin", typeof(GUISkin)) as GUISkin; 
		
		if (markerSkin == null)
			markerSkin = ResourceSupplier.LoadResource("core/skins/markerSkin", typeof(GUISkin)) as GUISkin;

		if (widgetsSkin == null)
			widgetsSkin = ResourceSupplier.LoadResource("core/skins/widgetsSkin", typeof(GUISkin)) as GUISkin;

		if (tutorialSkin == null)
			tutorialSkin = ResourceSupplier.LoadResource("core/skins/tutorialSkin", typeof(GUISkin)) as GUISkin;

		if (navigatorSkin == null)
			navigatorSkin = ResourceSupplier.LoadResource("core/skins/navigatorSkin", typeof(GUISkin)) as GUISkin;
		
		if (sceneSelectionSkin == null)
			sceneSelectionSkin = ResourceSupplier.LoadResource("core/skins/sceneSelectionSkin", typeof(GUISkin)) as GUISkin;

		pointer = ResourceSupplier.LoadResource("core/layout/pointer", typeof(Texture2D)) as Texture2D;

		//load images
		flag_english = ResourceSupplier.LoadResource("core/icons/flags/flag_english", typeof(Texture2D)) as Texture2D;
		flag_german = ResourceSupplier.LoadResource("core/icons/flags/flag_german", typeof(Texture2D)) as Texture2D;
		flag_greek = ResourceSupplier.LoadResource("core/icons/flags/flag_greek", typeof(Texture2D)) as Texture2D;
		flag_dutch = ResourceSupplier.LoadResource("core/icons/flags/flag_dutch", typeof(Texture2D)) as Texture2D;
		flag_italian = ResourceSupplier.LoadResource("core/icons/flags/flag_italian", typeof(Texture2D)) as Texture2D;
		flag_spanish = ResourceSupplier.LoadResource("core/icons/flags/flag_spanish", typeof(Texture2D)) as Texture2D;
		flag_french = ResourceSupplier.LoadResource("core/icons/flags/flag_french", typeof(Texture2D)) as Texture2D;
		flag_romanian = ResourceSupplier.LoadResource("core/icons/flags/flag_romanian", typeof(Texture2D)) as Texture2D;
		flag_polish = ResourceSupplier.LoadResource("core/icons/flags/flag_polish", typeof(Texture2D)) as Texture2D;
		flag_russian = ResourceSupplier.LoadResource("core/icons/flags/flag_russian", typeof(Texture2D)) as Texture2D;
		flag_arabic = ResourceSupplier.LoadResource("core/icons/flags/flag_arabic", typeof(Texture2D)) as Texture2D;
		flag_hungarian = ResourceSupplier.LoadResource("core/icons/flags/flag_hungarian", typeof(Texture2D)) as Texture2D;
		flag_turkish = ResourceSupplier.LoadResource("core/icons/flags/flag_turkish", typeof(Texture2D)) as Texture2D;

		icon_toggleTrue = ResourceSupplier.LoadResource("core/icons/options/icon_toggleTrue", typeof(Texture2D)) as Texture2D;
		icon_toggleFalse = ResourceSupplier.LoadResource("core/icons/options/icon_toggleFalse", typeof(Texture2D)) as Texture2D;
		icon_email = ResourceSupplier.LoadResource("core/icons/options/icon_email", typeof(Texture2D)) as Texture2D;
		icon_reset = ResourceSupplier.LoadResource("core/icons/options/icon_reset", typeof(Texture2D)) as Texture2D;
		icon_info = ResourceSupplier.LoadResource("core/icons/options/icon_info", typeof(Texture2D)) as Texture2D;
		icon_share = ResourceSupplier.LoadResource("core/icons/options/icon_share", typeof(Texture2D)) as Texture2D;
		icon_news = ResourceSupplier.LoadResource("core/icons/options/icon_news", typeof(Texture2D)) as Texture2D;
		// icon_gear is loaded from the control icon folder under the name icon_options, not from
		// the options folder.
		icon_gear = ResourceSupplier.LoadResource("core/icons/control/icon_options", typeof(Texture2D)) as Texture2D;
		icon_soundOn0 = ResourceSupplier.LoadResource("core/icons/options/icon_soundOn0", typeof(Texture2D)) as Texture2D;
		icon_soundOn1 = ResourceSupplier.LoadResource("core/icons/options/icon_soundOn1", typeof(Texture2D)) as Texture2D;
		icon_soundOn2 = ResourceSupplier.LoadResource("core/icons/options/icon_soundOn2", typeof(Texture2D)) as Texture2D;
		icon_soundOn3 = ResourceSupplier.LoadResource("core/icons/options/icon_soundOn3", typeof(Texture2D)) as Texture2D;
		// icon_soundOn starts out as the same texture object as icon_soundOn3.
		icon_soundOn = icon_soundOn3;
		icon_soundOff = ResourceSupplier.LoadResource("core/icons/options/icon_soundOff", typeof(Texture2D)) as Texture2D;
		icon_changeLayout = ResourceSupplier.LoadResource("core/icons/options/icon_changeLayout", typeof(Texture2D)) as Texture2D;
		icon_tutorial = ResourceSupplier.LoadResource("core/icons/options/icon_tutorial", typeof(Texture2D)) as Texture2D;
		icon_marker_camera = ResourceSupplier.LoadResource("core/icons/marker/icon_marker_camera", typeof(Texture2D)) as Texture2D;
		// These file dialog icons use Resources.Load without the ResourceSupplier path, so they
		// are null if the resource is absent.
		icon_fileDialog_folder = Resources.Load("core/icons/fileDialog/icon_folder", typeof(Texture2D)) as Texture2D;
		icon_fileDialog_file = Resources.Load("core/icons/fileDialog/icon_file", typeof(Texture2D)) as Texture2D;

		image_not_found_picture = Resources.Load("core/pictures/image_not_found", typeof(Texture2D)) as Texture2D;
		icon_not_found_picture = Resources.Load("core/pictures/icon_not_found", typeof(Texture2D)) as Texture2D;

		shadeTexture = ResourceSupplier.LoadResource("core/shade", typeof(Texture2D)) as Texture2D;

		//load styles
		//infobox
		infobox_style_headline = infoBoxSkin.GetStyle("headline");
		// A copy rather than the skin's style, so its larger font size in UpdateSizes leaves the
		// normal headline unchanged.
		infobox_style_headline_fullscreen = new GUIStyle (infobox_style_headline);
		infobox_style_headline_background = infoBoxSkin.GetStyle("headlineBackground");
		infobox_style_panel = infoBoxSkin.GetStyle ("panel");
		infobox_style_background = infoBoxSkin.GetStyle ("background");
		infobox_style_size_changer = infoBoxSkin.GetStyle ("sizeChanger");
		infobox_style_tab_normal = infoBoxSkin.GetStyle ("tab_normal");
		infobox_style_tab_active = infoBoxSkin.GetStyle ("tab_active");
		
		//buttons
		control_style_new = buttonSkin.GetStyle ("newFile");
		control_style_delete = buttonSkin.GetStyle ("deleteFile");
		control_style_maximize = buttonSkin.GetStyle ("maximize");
		control_style_maximize_active = buttonSkin.GetStyle ("maximizeActive");
		control_style_minimize = buttonSkin.GetStyle ("minimize");
		control_style_minimize_active = buttonSkin.GetStyle ("minimizeActive");
		control_style_close = buttonSkin.GetStyle ("close");
		control_style_restart = buttonSkin.GetStyle ("restart");
		control_style_next = buttonSkin.GetStyle ("next");
		control_style_play = buttonSkin.GetStyle ("play");
		control_style_pause = buttonSkin.GetStyle ("pause");
		control_style_fastforward = buttonSkin.GetStyle ("fastForward");
		control_style_marker_none = buttonSkin.GetStyle ("markerNone");
		control_style_marker_all = buttonSkin.GetStyle ("markerAll");
		control_style_scene_selection = buttonSkin.GetStyle ("sceneSelection");
		control_style_options = buttonSkin.GetStyle ("options");
		control_style_refresh = buttonSkin.GetStyle ("refresh");
		control_style_arrow_left = buttonSkin.GetStyle ("arrowLeft");
		control_style_arrow_right = buttonSkin.GetStyle ("arrowRight");
		control_style_dot = buttonSkin.GetStyle ("dot");
		control_style_sound_on = buttonSkin.GetStyle ("soundOn");
		control_style_sound_off = buttonSkin.GetStyle ("soundOff");

		//global
		global_style_button = globalSkin.GetStyle ("normalButton"); 
		global_style_highlighted_button = globalSkin.GetStyle ("highlightedButton"); 
		global_style_options_button = globalSkin.GetStyle ("optionsButton");
		global_style_options_button_highlighted = globalSkin.GetStyle ("optionsButtonHighLighted");
		global_style_options_button_small = globalSkin.GetStyle("optionsButtonSmall");
		global_style_line = globalSkin.GetStyle ("line");
		global_style_foldout_open = globalSkin.GetStyle ("foldoutOpen");
		global_style_foldout_closed = globalSkin.GetStyle ("foldoutClosed");
		// A fresh, empty style, used only for the left margin that UpdateSizes assigns.
		global_style_foldout_margin = new GUIStyle();
		global_style_headline = globalSkin.GetStyle ("headline");
		global_style_text = globalSkin.GetStyle ("text");
		global_style_picture = globalSkin.GetStyle ("picture");
		global_style_link = globalSkin.GetStyle ("link");
		// Fullscreen variants are copies with 10-pixel horizontal padding, so the base headline,
		// text and link styles keep their skin padding.
		global_style_headline_fullscreen = new GUIStyle (global_style_headline);
		global_style_headline_fullscreen.padding.left = 10;
		global_style_headline_fullscreen.padding.right = 10;
		global_style_text_fullscreen = new GUIStyle (global_style_text);
		global_style_text_fullscreen.padding.left = 10;
		global_style_text_fullscreen.padding.right = 10;
		global_style_link_fullscreen = new GUIStyle (global_style_link);
		global_style_link_fullscreen.padding.left = 10;
		global_style_link_fullscreen.padding.right = 10;
		global_style_textfield = globalSkin.GetStyle ("textField"); 
		global_style_headline_textfield = globalSkin.GetStyle("headlineTextField");
		global_style_describing_textfield = globalSkin.GetStyle("describingTextField");
		// The fixed sizes and overflow of these three slider styles are set in UpdateSizes, not in
		// the skin.
		global_style_slider_background = globalSkin.GetStyle ("sliderBackground");
		global_style_slider_thumb = globalSkin.GetStyle ("sliderThumb");
		global_style_slider_plus_minus = globalSkin.GetStyle ("sliderPlusMinus");
		global_style_file_selection = globalSkin.GetStyle ("fileSelection");
		global_style_file_selection_selected = globalSkin.GetStyle ("fileSelectionSelected");
		global_style_description = globalSkin.GetStyle ("description");
		global_scroll_view_outline = globalSkin.GetStyle ("scrollViewOutline");
		global_style_copyright = globalSkin.GetStyle ("copyright");
		global_debug = globalSkin.GetStyle("debug");
		global_loading = globalSkin.GetStyle("loading");

		//markers
		marker_style_icon_normal = markerSkin.GetStyle ("iconNormal");
		marker_style_icon_head = markerSkin.GetStyle ("iconHead");
		marker_style_text = markerSkin.GetStyle("text");

		//widgets
		widgets_style_outline = widgetsSkin.GetStyle ("outline");
		widgets_style_background = widgetsSkin.GetStyle ("background");
		widgets_style_background_border = widgetsSkin.GetStyle ("backgroundBorder");
		widgets_style_slider_background = widgetsSkin.GetStyle ("sliderBackground");
		widgets_style_switcher_background = widgetsSkin.GetStyle ("switcherBackground");
		widgets_style_switcher_background_active = widgetsSkin.GetStyle ("switcherBackgroundActive");
		widgets_style_micronutrientslider_background = widgetsSkin.GetStyle ("micronutrientSliderBackground");
		widgets_style_slider_thumb = widgetsSkin.GetStyle ("sliderThumb");
		widgets_style_slider_marker = widgetsSkin.GetStyle("sliderMarker");
		widgets_style_description = widgetsSkin.GetStyle ("description");
		widgets_style_vitamine_icon_low = widgetsSkin.GetStyle ("vitamineIconLow");
		widgets_style_vitamine_icon_medium = widgetsSkin.GetStyle ("vitamineIconMedium");
		widgets_style_vitamine_icon_high = widgetsSkin.GetStyle ("vitamineIconHigh");
		widgets_style_valuebox_text = widgetsSkin.GetStyle ("valueBoxText");
		widgets_style_valuebox_text_unit = widgetsSkin.GetStyle("valueBoxTextUnit");
		widgets_style_message = widgetsSkin.GetStyle ("message");
		widgets_style_warning = widgetsSkin.GetStyle ("warning");

		//tutorial icons
		tutorial_style_keyboard_up = tutorialSkin.GetStyle("keyboardUp");
		tutorial_style_keyboard_down = tutorialSkin.GetStyle("keyboardDown");
		tutorial_style_mouse_up = tutorialSkin.GetStyle("mouseUp");
		tutorial_style_mouse_down = tutorialSkin.GetStyle("mouseDown");
		tutorial_style_touch_up = tutorialSkin.GetStyle("touchUp");
		tutorial_style_touch_down = tutorialSkin.GetStyle("touchDown");

		// navigator
		navigator_style_text = navigatorSkin.GetStyle("text");
		navigator_style_arrow_left = navigatorSkin.GetStyle("arrowLeft");
		navigator_style_arrow_right = navigatorSkin.GetStyle("arrowRight");
		navigator_style_arrow_up = navigatorSkin.GetStyle("arrowUp");
		navigator_style_arrow_down = navigatorSkin.GetStyle("arrowDown");

		// scene selection
		sceneSelection_style_button = sceneSelectionSkin.GetStyle("button");
		sceneSelection_style_button_highlighted = sceneSelectionSkin.GetStyle("buttonHighlighted");

		// Set only after every load and lookup has finished. If anything earlier throws, the flag
		// stays false and the next Init starts over.
		init = true;
	}

	/// <summary>
	/// Returns the pointer texture from Init, or null before Init has run.
	/// </summary>
	public static Texture2D GetPointer(){
		return pointer;
	}
}
