/*
 * Static immediate-mode GUI helpers that wrap Unity's GUI and GUILayout calls with the shared
 * styles from Layout, meant to be called from OnGUI code on every event pass. Several widgets keep
 * interaction state between passes in private static fields: the plus/minus slider step blocker,
 * the size-changer drag, the single open combo box, and the focus and drag state of vector fields.
 * Combo boxes work in two phases: DrawComboBox records the button rect and raises drawRequest, and
 * LateOnGUI, called afterwards at the same GUI depth, draws the dropdown on top and closes it when
 * no request arrived. Link and event controls act on a click only while
 * UserInputInfo.scrollingContentClickable is true.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class InfoBoxLayout : MonoBehaviour {
	/// <summary>
	/// Switches text, headline, link and title styles to their fullscreen variants; set by
	/// BeginFullScreenStyle and cleared by EndFullScreenStyle and ResetGUI.
	/// </summary>
	public static bool fullscreenStyle = false;

	/// <summary>
	/// Default-constructed style used for the invisible fold-out hit area in
	/// DrawSelectableOptionsFoldOutButton.
	/// </summary>
	public static GUIStyle emptyStyle = new GUIStyle ();

	/// <summary>
	/// Set when a plus/minus RepeatButton applies a step, so holding the button changes the value
	/// once per press instead of once per event; cleared on a Repaint with mouse button 0 up. It is
	/// shared by every plus/minus slider.
	/// </summary>
	private static bool sliderButtonBlocker = false;
	/// <summary>
	/// Object whose size changer is being dragged; compared by reference so only that box follows
	/// the mouse.
	/// </summary>
	private static object referencedSizeChangerObjectInUse = null;
	private static bool sizeChangerInUse = false;
	/// <summary>
	/// Offset between the mouse and the bottom-right corner at the moment of the press, in GUI
	/// coordinates, so the corner keeps its grab distance while dragging.
	/// </summary>
	private static Vector2 sizeChangerStartDiff = Vector2.zero;
	/// <summary>
	/// The one combo box whose dropdown is open; opening another replaces it.
	/// </summary>
	private static ComboBoxInfo currentlyOpenComboBox = null;
	/// <summary>
	/// Edit buffer of the focused vector text field and the name it belongs to, so half-typed text
	/// survives across passes instead of being rebuilt from the float.
	/// </summary>
	private static string focusedTextFieldContent = null;
	private static string lastNameOfFocusedControl = null;
	/// <summary>
	/// Mouse position, starting value and control name of the vector component being dragged by its
	/// label; null ID means no drag.
	/// </summary>
	private static Vector2 vectorFieldMouseStartPosition = Vector2.zero;
	private static float vectorFieldMouseDragStartValue;
	private static string vectorFieldMouseDragID = null;
	/// <summary>
	/// Backing field for whiteDot, created on first use.
	/// </summary>
	private static Texture2D _whiteDot;
	private static Color colorWhite = Color.white;
	private static Color colorBlack = Color.black;

	/// <summary>
	/// Clears the fullscreen flag, the size-changer drag and the open combo box; the slider blocker
	/// and the vector field focus and drag fields are left as they are.
	/// </summary>
	public static void ResetGUI() {
		fullscreenStyle = false;
		referencedSizeChangerObjectInUse = null;
		sizeChangerInUse = false;
		sizeChangerStartDiff = Vector2.zero;
		currentlyOpenComboBox = null;
	}


	// --- full screen
	public static void BeginFullScreenStyle() {
		// Nesting is not supported: a second Begin without End logs an error, and the flag stays
		// set either way.
		if (fullscreenStyle)
			Debug.LogError( "missing EndFullScreenStyle()" );
		fullscreenStyle = true;
	}

	public static void EndFullScreenStyle() {
		fullscreenStyle = false;
	}


	/// <summary>
	/// Dispatches on the paragraph type; width is only used for pictures, and a type without a case
	/// draws nothing.
	/// </summary>
	public static void DrawParagraph (LanguageParagraph languageParagraph, float width = -1) {
		switch (languageParagraph.type) {
		case ParagraphType.TEXT:
			DrawText (languageParagraph.text);
			break;
		case ParagraphType.HEADLINE:
			DrawHeadline (languageParagraph.text);
			break;
		case ParagraphType.LIST_ELEMENT:
			DrawListElement (languageParagraph.text);
			break;
		case ParagraphType.PICTURE:
			DrawPicture (languageParagraph.GetPicture (), languageParagraph.text, width);
			break;

		case ParagraphType.WEB_LINK:
			DrawLink (languageParagraph.text, languageParagraph.url);
			break;
		case ParagraphType.EVENT_LINK:
			DrawEventLink (languageParagraph.text, languageParagraph.eventName);
			break;
		case ParagraphType.EVENT_BUTTON:
			DrawEventButton (languageParagraph.text, languageParagraph.eventName);
			break;
		case ParagraphType.EVENT_ICON:
			DrawEventIcon (languageParagraph.GetPicture (), languageParagraph.text, languageParagraph.eventName);
			break;
		}
	}

	// --- text drawing ---

	public static void DrawSpace() {
		// An empty label in the current text style, so the gap height follows that style and the
		// fullscreen flag.
		DrawText( string.Empty );
	}

	public static void DrawText( string text ) {
		DrawText( text, null );
	}

	public static void DrawText( string text, params GUILayoutOption[] options ) {
		// Picks the fullscreen or normal text style on every call, so the flag applies to whatever
		// is drawn while it is set.
		GUILayout.Label( text, fullscreenStyle ? Layout.global_style_text_fullscreen : Layout.global_style_text, options );
	}


	public static void DrawWarning( string text ) {
		DrawWarning( text, null );
	}

	public static void DrawWarning( string text, params GUILayoutOption[] options ) {
		// Tints only this label and restores the previous GUI color, so later controls are not
		// drawn in the warning color.
		Color previousColor = GUI.color;
		GUI.color = Layout.warningColor;
		GUILayout.Label( text, fullscreenStyle ? Layout.global_style_text_fullscreen : Layout.global_style_text, options );
		GUI.color = previousColor;
	}

	public static void DrawDescription( string text ) {
		DrawDescription( text, null );
	}

	public static void DrawDescription( string text, params GUILayoutOption[] options ) {
		// Uses the description style in both normal and fullscreen mode.
		GUILayout.Label( text, Layout.global_style_description, options );
	}

	public static void DrawHeadline( string text ) {
		DrawHeadline( text, null );
	}

	public static void DrawHeadline( string text, params GUILayoutOption[] options ) {
		GUILayout.Label( text, fullscreenStyle ? Layout.global_style_headline_fullscreen : Layout.global_style_headline, options );
	}

	public static void DrawListElement() {
		// The bullet uses the headline style and ExpandWidth(false) so it takes only its own width
		// at the left of the row.
		GUILayout.Label( UniversalCoreLanguageData.listElementIcon, fullscreenStyle ? Layout.global_style_headline_fullscreen : Layout.global_style_headline, GUILayout.ExpandWidth(false) );
	}

	public static void DrawListElement( string text ) {
		DrawListElement( text, null );
	}

	public static void DrawListElement( string text, params GUILayoutOption[] options ) {
		// Row layout: bullet, a 10 px empty label as spacer, then the text; options apply to the
		// row, not the text.
		GUILayout.BeginHorizontal( options );
		DrawListElement();
		GUILayout.Label( string.Empty, GUILayout.Width(10) );
		GUILayout.Label( text, fullscreenStyle ? Layout.global_style_text_fullscreen : Layout.global_style_text );
		GUILayout.EndHorizontal();
	}

	//#################### PICTURES ##################################

	public static void DrawPicture( Texture2D picture ) {
		// All picture overloads end in the four-argument version; a width of -1 means draw at the
		// texture's own size.
		DrawPicture( picture, string.Empty, null );
	}

	public static void DrawPicture( Texture2D picture, params GUILayoutOption[] options ) {
		DrawPicture( picture, string.Empty, options );
	}

	public static void DrawPicture( Texture2D picture, string describingText ) {
		DrawPicture( picture, describingText, -1, null );
	}

	public static void DrawPicture( Texture2D picture, string describingText, float width ) {
		DrawPicture( picture, describingText, width, null );
	}

	public static void DrawPicture( Texture2D picture, string describingText, params GUILayoutOption[] options ) {
		DrawPicture( picture, describingText, -1, options );
	}

	public static void DrawPicture( Texture2D picture, string describingText, float width, params GUILayoutOption[] options ) {
		// A null picture is replaced by the placeholder, so the caller always gets a visible box.
		if (picture == null) {
			picture = Layout.image_not_found_picture;
		}

		// With width -1 the picture is shown at its pixel size, whatever space is available.
		if (width == -1) {
			GUILayout.Label
			(
				picture,
				Layout.global_style_picture,
				GUILayout.Width( picture.width ),
				GUILayout.Height( picture.height )
			);
  		} else {
				// The available width is reduced by the picture style's horizontal margin plus 20,
				// and the picture is only ever scaled down. Example: width 400 and a margin of 10
				// leave 370; a 500x250 picture is drawn at 370x185 (370/500*250), while a 300 px
				// wide one keeps its size.
				width -= Layout.global_style_picture.margin.horizontal + 20;
				if (width < picture.width) {
					GUILayout.Label
					(
						picture,
						Layout.global_style_picture,
						GUILayout.Width( width ),
						GUILayout.Height( width / picture.width * picture.height )
					);
				} else {
					GUILayout.Label
					(
						picture,
						Layout.global_style_picture,
						GUILayout.Width( picture.width ),
						GUILayout.Height( picture.height )
					);
				}
			}

		// The caption label is skipped only for an empty string.
		if (describingText != string.Empty) {
			GUILayout.Label( describingText, fullscreenStyle ? Layout.global_style_text_fullscreen : Layout.global_style_text, options );
		}

		// A fixed 10 px gap follows every picture, with or without caption.
		GUILayout.Space( 10 );
	}

	//#################### LINKS ##################################

	public static void DrawLink( string displayedText, string url ) {
		DrawLink( displayedText, url, null );
	}

	public static void DrawLink( string displayedText , string url, params GUILayoutOption[] options ) {
		// The button is drawn and reacts visually in any case, but the URL opens only while
		// scrolling content is clickable.
		if (GUILayout.Button( displayedText , fullscreenStyle ? Layout.global_style_link_fullscreen : Layout.global_style_link, options )) {
			if (UserInputInfo.scrollingContentClickable) {
				Application.OpenURL( url );
			}
		}
	}

	public static void DrawEventLink( string displayedText, string eventName ) {
		DrawEventLink( displayedText, eventName, null );
	}

	public static void DrawEventLink( string displayedText , string eventName, params GUILayoutOption[] options ) {
		// Same as DrawLink, but the click dispatches the named event through EventDispatcher
		// instead of opening a URL.
		if (GUILayout.Button( displayedText , fullscreenStyle ? Layout.global_style_link_fullscreen : Layout.global_style_link, options )) {
			if (UserInputInfo.scrollingContentClickable) {
				EventDispatcher.DispatchEvent( eventName );
			}
		}
	}

	public static void DrawEventButton( string displayedText, string eventName ) {
		DrawEventButton( displayedText, eventName, null );
	}

	public static void DrawEventButton( string displayedText , string eventName, params GUILayoutOption[] options ) {
		// Button look instead of link look; this style does not change with the fullscreen flag.
		if (GUILayout.Button( displayedText, Layout.global_style_button, options )) {
			if (UserInputInfo.scrollingContentClickable) {
				EventDispatcher.DispatchEvent( eventName );
			}
		}
	}

	//#################### ICONS ##################################

	public static void DrawEventIcon( Texture2D icon, string describingText, string eventName ) {
		DrawEventIcon( icon, describingText, eventName, null );
	}

	public static void DrawEventIcon( Texture2D icon, string describingText, string eventName, params GUILayoutOption[] options ) {
		// A null icon falls back to the icon placeholder before its size is used for the button.
		if (icon == null) {
			icon = Layout.icon_not_found_picture;
		}

		GUILayout.BeginHorizontal( options );

		// The icon and the caption are two separate buttons in one row, each dispatching the same
		// event on click.
		if (GUILayout.Button
		    (
			icon,
			Layout.global_style_picture,
			GUILayout.Width( icon.width ),
			GUILayout.Height( icon.height )
			)
		) {
			if (UserInputInfo.scrollingContentClickable) {
				EventDispatcher.DispatchEvent( eventName );
			}
		}

		// The caption button is left out when the text is empty, leaving just the icon.
		if (describingText != string.Empty) {
			if (GUILayout.Button ( describingText, fullscreenStyle ? Layout.global_style_link_fullscreen : Layout.global_style_link )) {
				if (UserInputInfo.scrollingContentClickable) {
					EventDispatcher.DispatchEvent( eventName );
				}
			}
		}

		GUILayout.EndHorizontal();

		GUILayout.Space( 10 );
	}

	// --- slider ---

	public static float DrawSlider( float value, float leftValue, float rightValue ) {
		return DrawSlider( value, leftValue, rightValue, null );
	}

	/// <summary>
	/// Layout slider with the shared track and thumb styles; returns the new value, which the
	/// caller must store.
	/// </summary>
	public static float DrawSlider( float value, float leftValue, float rightValue, params GUILayoutOption[] options ) {
		return GUILayout.HorizontalSlider( value, leftValue, rightValue, Layout.global_style_slider_background, Layout.global_style_slider_thumb, options );
	}

	public static float DrawSlider( Rect rect, float value, float leftValue, float rightValue ) {
		// Fixed-rect variant for code that places controls without GUILayout.
		return GUI.HorizontalSlider( rect, value, leftValue, rightValue, Layout.global_style_slider_background, Layout.global_style_slider_thumb );
	}

	public static float DrawPlusMinusSlider( float value, float leftValue, float rightValue, float stepPercent ) {
		return DrawPlusMinusSlider( value, leftValue, rightValue, stepPercent, null );
	}

	/// <summary>
	/// The step is added or subtracted as is, in the slider's own units, and clamped to the range.
	/// Example: value 0.5 with step 0.1 and range 0..1 becomes 0.4 on minus; value 0.05 becomes 0.
	/// </summary>
	public static float DrawPlusMinusSlider( float value, float leftValue, float rightValue, float stepPercent, params GUILayoutOption[] options ) {
		GUILayout.BeginHorizontal( options );

		// RepeatButton reports true on every event while held; the blocker limits this to one step
		// per press.
		if (GUILayout.RepeatButton( "-" , Layout.global_style_slider_plus_minus)
		    && !sliderButtonBlocker
		    ) {	
			sliderButtonBlocker = true;
			value = Mathf.Max( value - stepPercent, leftValue );
		}

		// The slider between the buttons can still move the value freely after a step in the same
		// pass.
		value = GUILayout.HorizontalSlider
		(
			value,
			leftValue,
			rightValue,
			Layout.global_style_slider_background,
			Layout.global_style_slider_thumb
		);

		if (GUILayout.RepeatButton( "+", Layout.global_style_slider_plus_minus )
		    && !sliderButtonBlocker
		    ) {
			sliderButtonBlocker = true;
			value = Mathf.Min( value + stepPercent, rightValue );
		}

		GUILayout.EndHorizontal();

		// The blocker is cleared only on a Repaint with the mouse up, so a held button cannot step
		// again until released.
		if (!Input.GetMouseButton( 0 ) && Event.current.type == EventType.Repaint)
			sliderButtonBlocker = false;

		return value;
	}

	// --- size changer

	public static Rect AddSizeChanger( object referenceObject, Rect bounds, Vector2 minSize ) {
		// Works on a copy and returns it; the caller must store the result as its new bounds,
		// otherwise the resize is lost.
		Rect newBounds = RectSupplier.Clone( bounds );

		// The handle is a square in the bottom-right corner whose side is the size-changer style's
		// fixedHeight.
		float sizeChangerDimension = Layout.infobox_style_size_changer.fixedHeight;

		// A press starts a drag only when none is running, so a second handle under the mouse
		// cannot take over.
		if (GUI.RepeatButton(
			new Rect
			(
				bounds.xMax - sizeChangerDimension,
				bounds.yMax - sizeChangerDimension,
				sizeChangerDimension,
				sizeChangerDimension
			),
			string.Empty,
			Layout.infobox_style_size_changer
		) && !sizeChangerInUse) {
			referencedSizeChangerObjectInUse = referenceObject;
			sizeChangerInUse = true;
			// Input.mousePosition counts y from the bottom of the screen, so Screen.height minus y
			// converts it to GUI coordinates before taking the offset.
			sizeChangerStartDiff = new Vector2
			(
				Input.mousePosition.x - bounds.xMax,
				Screen.height - Input.mousePosition.y - bounds.yMax
			);
		} else if (sizeChangerInUse && referenceObject == referencedSizeChangerObjectInUse) {
			// Size follows the mouse minus the start offset. Example: x 100, width 200 (xMax 300),
			// press at mouse x 295 gives offset -5; with the mouse at 400 the width becomes
			// 400-100+5 = 305.
			newBounds.width = Input.mousePosition.x - bounds.x - sizeChangerStartDiff.x;
			newBounds.height = Screen.height - Input.mousePosition.y - bounds.y - sizeChangerStartDiff.y;

			// The corner is kept at least minSize away from the top-left corner and inside the
			// screen.
			newBounds.xMax = Mathf.Clamp( newBounds.xMax, bounds.xMin + minSize.x, Screen.width );
			newBounds.yMax = Mathf.Clamp( newBounds.yMax, bounds.yMin + minSize.y, Screen.height );
		}

		// The drag ends on the first Repaint after mouse button 0 is released.
		if (!Input.GetMouseButton( 0 ) && Event.current.type == EventType.Repaint) {
			sizeChangerInUse = false;
			referencedSizeChangerObjectInUse = null;
		}

		return newBounds;
	}

	// --- combo box

	public static void DrawComboBox( ComboBoxInfo comboBoxInfo ) {
		DrawComboBox( comboBoxInfo, null );
	}

	public static void DrawComboBox( ComboBoxInfo comboBoxInfo, params GUILayoutOption[] options ) {
		// The depth is stored so LateOnGUI draws this dropdown only in the pass with the same
		// GUI.depth.
		comboBoxInfo.guiDepth = GUI.depth;
		// The options are reused for the dropdown entries so they match the closed box's width and
		// height.
		comboBoxInfo.layoutOptions = options;	// needed because will be used later when drawing the close combobox (to have the same width and height)

		ComboBoxEntry actualEntry = comboBoxInfo.GetActualEntry();

		// The button shows "#" with no current entry, otherwise the entry's icon if it has one,
		// else its text; a click toggles this box open, closing any other, or closes it.
		if (actualEntry == null ) {
			if (GUILayout.Button( "#", Layout.global_style_button, options )) {
				currentlyOpenComboBox = currentlyOpenComboBox == comboBoxInfo ? null : comboBoxInfo;
			}
		} else if (actualEntry.icon != null) {		// display icon for current entry
			if (GUILayout.Button( actualEntry.icon, Layout.global_style_button, options ) ) {
				currentlyOpenComboBox = currentlyOpenComboBox == comboBoxInfo ? null : comboBoxInfo;
			}
		} else {
			if (GUILayout.Button( actualEntry.text, Layout.global_style_button, options )) {
				currentlyOpenComboBox = currentlyOpenComboBox == comboBoxInfo ? null : comboBoxInfo;
			}
		}

		// Layout rects are only valid on Repaint; the absolute rect anchors the dropdown drawn
		// later by LateOnGUI.
		if (Event.current.type == EventType.Repaint && comboBoxInfo == currentlyOpenComboBox) {
			comboBoxInfo.rect = RectSupplier.GetAbsoluteLastRect();
		}

		// Tells LateOnGUI the open box was drawn in this pass; if the box stops being drawn,
		// LateOnGUI closes it.
		if (currentlyOpenComboBox == comboBoxInfo)
			comboBoxInfo.drawRequest = true;

		comboBoxInfo.open = (comboBoxInfo == currentlyOpenComboBox);
	}

	// --- user input ---

	public static string DrawUserEntry( string userEntry ) {
		// Passes an empty options array, which also avoids resolving to the label overloads.
		return DrawUserEntry( userEntry, new GUILayoutOption[] {} );
	}

	public static string DrawUserEntry( string userEntry, params GUILayoutOption[] options ) {
		return GUILayout.TextField( userEntry, Layout.global_style_textfield, options );
	}

	public static string DrawUserEntry( string label, string userEntry ) {
		// Label overloads all route to DrawCheckingUserEntry with no error state; labelWidth -1
		// means the label takes its natural width and entryLines 1 means a single-line field.
		return DrawCheckingUserEntry( label, userEntry, -1, 1, false, string.Empty, null );
	}

	public static string DrawUserEntry( string label, string userEntry, string restrict ) {
		return DrawCheckingUserEntry( label, userEntry, -1, 1, false, string.Empty, restrict );
	}

	public static string DrawUserEntry( string label, string userEntry, int entryLines ) {
		return DrawCheckingUserEntry( label, userEntry, -1, entryLines, false, string.Empty, null );
	}

	public static string DrawUserEntry( string label, string userEntry, int entryLines, string restrict ) {
		return DrawCheckingUserEntry( label, userEntry, -1, entryLines, false, string.Empty, restrict );
	}

	public static string DrawUserEntry( string label, string userEntry, float labelWidth, int entryLines ) {
		return DrawCheckingUserEntry( label, userEntry, labelWidth, entryLines, false, string.Empty, null );
	}

	public static string DrawUserEntry( string label, string userEntry, float labelWidth, int entryLines, string restrict ) {
		return DrawCheckingUserEntry( label, userEntry, labelWidth, entryLines, false, string.Empty, restrict );
	}

	public static string DrawCheckingUserEntry( string label, string userEntry, float labelWidth, int entryLines, bool falseEntry, string falseEntryMessage, string restrict ) {
		return DrawCheckingUserEntry( label, userEntry, labelWidth, entryLines, falseEntry, falseEntryMessage, false, restrict );
	}

	public static string DrawCheckingUserEntry( string label, string userEntry, float labelWidth, int entryLines, bool falseEntry, string falseEntryMessage, bool isPassword ) {
		return DrawCheckingUserEntry( label, userEntry, labelWidth, entryLines, falseEntry, falseEntryMessage, isPassword, null );
	}

	public static string DrawCheckingUserEntry( string label, string userEntry, float labelWidth, int entryLines, bool falseEntry, string falseEntryMessage, bool isPassword, string restrict ) {
		// A null entry becomes empty so the text field always gets a string.
		if (userEntry == null)
			userEntry = string.Empty;

		GUILayout.BeginHorizontal();

		// The label is tinted with the warning color when the entry is marked false, then the
		// default color is restored.
		Layout.SetGUIColorWithoutTransperency( falseEntry ? Layout.warningColor : Layout.defaultColor );
    	// draw label if label is set
		if (label != string.Empty && label != null) {
			if (labelWidth == -1) {
				GUILayout.Label( label, Layout.global_style_describing_textfield, GUILayout.ExpandWidth(false) );
			} else {
				GUILayout.Label( label, Layout.global_style_describing_textfield, GUILayout.Width( labelWidth ) );
			}
			GUILayout.Label( string.Empty, GUILayout.Width( 10 ) );
		}
		Layout.SetGUIColorWithoutTransperency( Layout.defaultColor );

    	// draw text field
		if (entryLines > 1) {
			userEntry = GUILayout.TextArea( userEntry, Layout.global_style_textfield, GUILayout.Height( Layout.global_style_textfield_height * entryLines ) );
		} else {
			if (isPassword) {
				// Password input is masked with '*'.
				userEntry = GUILayout.PasswordField( userEntry, '*', Layout.global_style_textfield );
			} else {
				userEntry = GUILayout.TextField( userEntry, Layout.global_style_textfield );
			}
		}

		GUILayout.EndHorizontal();

    	// draw error label when entry is wrong
		if (falseEntry && falseEntryMessage != null && falseEntryMessage != string.Empty) {
			GUILayout.BeginHorizontal();

			Layout.SetGUIColorWithoutTransperency( Layout.warningColor );
			GUILayout.Label( string.Empty, Layout.global_style_text, GUILayout.Width( labelWidth + 10 ) );
			GUILayout.Label( falseEntryMessage, Layout.global_style_text );
			Layout.SetGUIColorWithoutTransperency( Layout.defaultColor );

			GUILayout.EndHorizontal();
		}

		// A 10 px gap follows every entry, with or without error row.
		GUILayout.Space( 10 );

    	// block all unwanted characters
		if (restrict != string.Empty && restrict != null) {
			userEntry = System.Text.RegularExpressions.Regex.Replace( userEntry, restrict, string.Empty );
		}

		return userEntry;
	}

	// --- switch ---

	public static bool DrawSwitch( string label, bool switched ) {
		return DrawSwitch( label, switched, null );
	}

	/// <summary>
	/// Returns the flipped value on click and the given value otherwise; the caller must store it.
	/// </summary>
	public static bool DrawSwitch( string label, bool switched, params GUILayoutOption[] options ) {
		GUIStyle style;

		if (switched) {
			// The on state copies the button style and uses its pressed background as the normal
			// one, so the shared style stays unchanged.
			style = new GUIStyle( Layout.global_style_button );
			style.normal.background = style.active.background;	// swith normal state to active/pressed state picture
		} else {
			style = Layout.global_style_button;
		}

		if (GUILayout.Button( label, style, options ) ) {
			return !switched;
		} else {
			return switched;
		}
	}

	// --- tab ---

	public static void BeginTab() {
		GUILayout.BeginHorizontal();
		GUILayout.Space( 20 );
		GUILayout.BeginVertical();
	}

	public static void EndTab() {
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}

	public static bool DrawTab( string label, bool active ) {
		return DrawTab( label, active, null );
	}

	public static bool DrawTab( string label, bool active, params GUILayoutOption[] options ) {
		// A RepeatButton, so this returns true on every event while the tab is held, not only on
		// the click.
		if (GUILayout.RepeatButton( label, active ? Layout.infobox_style_tab_active : Layout.infobox_style_tab_normal, options)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// One vector component: the label works as a drag handle and the text field shows or edits the
	/// value; the returned float is the value for this pass.
	/// </summary>
	private static float DrawVectorEntry( string uniqueName, string label, float actualValue, float charWidth, float textFieldWidth, System.Action dragStart ) {
		GUILayout.Space( charWidth * 0.5f );
		// Pressing the label starts a drag unless this component is already dragging: it records
		// the start value and mouse position, removes keyboard focus so the field shows the
		// dragged value, and calls dragStart.
		if (GUILayout.RepeatButton( label, Layout.global_style_text, GUILayout.Width( 1.5f * charWidth ) ) && vectorFieldMouseDragID != uniqueName) {
			vectorFieldMouseDragID = uniqueName;
			vectorFieldMouseDragStartValue = actualValue;
			vectorFieldMouseStartPosition = Input.mousePosition;
			GUI.FocusControl( null );
			if (dragStart != null) dragStart();
		}

		// Names the text field so its focus can be checked by name.
		GUI.SetNextControlName( uniqueName );
		string text;
		// On gaining focus the buffer is filled once from the value; afterwards the field edits
		// the buffer, so text like "-" or "1." stays while typing.
		if (GUI.GetNameOfFocusedControl() == uniqueName) {
			if (lastNameOfFocusedControl != uniqueName) {
				lastNameOfFocusedControl = uniqueName;
				focusedTextFieldContent = string.Empty + actualValue;
			}

			text = focusedTextFieldContent = GUILayout.TextField( focusedTextFieldContent, Layout.global_style_textfield, GUILayout.Width( textFieldWidth ) );
		} else {
			// When focus leaves this field, its buffer is dropped so the field shows the value
			// again.
			if (lastNameOfFocusedControl == uniqueName) {
				lastNameOfFocusedControl = null;
				focusedTextFieldContent = null;
			}
			text = GUILayout.TextField( string.Empty + actualValue, Layout.global_style_textfield, GUILayout.Width( textFieldWidth ) );
		}

		// During a drag the text is replaced by the start value plus 0.1 per pixel of combined x
		// and y movement. Example: start 2, mouse moved 10 px right and 20 px up gives 2 + 30*0.1
		// = 5.
		if (vectorFieldMouseDragID == uniqueName) {
			text = string.Empty + (vectorFieldMouseDragStartValue + (Input.mousePosition.x - vectorFieldMouseStartPosition.x + Input.mousePosition.y - vectorFieldMouseStartPosition.y) * 0.1f);
		}

		// Text that does not parse yields 0, so an empty or half-typed entry returns 0 in that
		// pass; formatting and parsing both use the current culture.
		float result;
		float.TryParse( text, out result );
		return result;
	}

	public static Vector2 DrawVector2Field( string uniqueID, string label, Vector2 vector, float width ) {
		return DrawVector2Field( uniqueID, label, vector, width, null, null );
	}

	/// <summary>
	/// Drags up/down and left/right
	/// </summary>
	public static Vector2 DrawVector2Field( string uniqueID, string label, Vector2 vector, float width, System.Action dragStart, System.Action dragStop ) {
		// The drag ends when mouse button 0 is up, but only for this field's own component IDs,
		// and dragStop is called once at that moment.
		if (!Input.GetMouseButton( 0 )) {
			if (vectorFieldMouseDragID == uniqueID + "x" || vectorFieldMouseDragID == uniqueID + "y") {
				vectorFieldMouseDragID = null;
				if (dragStop != null) dragStop();
			}
		}

		DrawText( label, GUILayout.Width( width ) );

		// Each component spends two character widths (0.5 space plus 1.5 label), so the fields
		// share the rest. Example: width 200 and "X" 10 px wide give (200-40)/2 = 80 px per field.
		float charWidth = Layout.global_style_text.CalcSize( new GUIContent( "X" ) ).x;
		float textFieldWidth = (width - 4 * charWidth) / 2;

		GUILayout.BeginHorizontal();

		// The component IDs are uniqueID plus "x" or "y", so uniqueID must differ between fields
		// or they share focus and drag state.
		float newX = DrawVectorEntry( uniqueID + "x", "X", vector.x, charWidth, textFieldWidth, dragStart );
		float newY = DrawVectorEntry( uniqueID + "y", "Y", vector.y, charWidth, textFieldWidth, dragStart );

		GUILayout.EndHorizontal();

		return new Vector2( newX, newY );
	}

	public static Vector3 DrawVector3Field( string uniqueID, string label, Vector3 vector, float width ) {
		return DrawVector3Field( uniqueID, label, vector, width, null, null );
	}

	public static Vector3 DrawVector3Field( string uniqueID, string label, Vector3 vector, float width, System.Action dragStart, System.Action dragStop ) {
		// Same as the 2D version, with a third component ID ending in "z".
		if (!Input.GetMouseButton( 0 )) {
			if (vectorFieldMouseDragID == uniqueID + "x" || vectorFieldMouseDragID == uniqueID + "y" || vectorFieldMouseDragID == uniqueID + "z") {
				vectorFieldMouseDragID = null;
				if (dragStop != null) dragStop();
			}
		}

		DrawText( label, GUILayout.Width( width ) );

		float charWidth = Layout.global_style_text.CalcSize( new GUIContent( "X" ) ).x;
		// Three components use six character widths, and the rest is split in three.
		float textFieldWidth = (width - 6 * charWidth) / 3;

		GUILayout.BeginHorizontal();

		float newX = DrawVectorEntry( uniqueID + "x", "X", vector.x, charWidth, textFieldWidth, dragStart );
		float newY = DrawVectorEntry( uniqueID + "y", "Y", vector.y, charWidth, textFieldWidth, dragStart );
		float newZ = DrawVectorEntry( uniqueID + "z", "Z", vector.z, charWidth, textFieldWidth, dragStart );

		GUILayout.EndHorizontal();

		return new Vector3( newX, newY, newZ );
	}

	// --- fold out button ---

	public static bool DrawFoldOut( string text, bool foldOutOpen ) {
		// Both the arrow button and the text button flip the state; the caller must store the
		// returned value.
		GUILayout.BeginHorizontal();

		if (GUILayout.Button( string.Empty, foldOutOpen ? Layout.global_style_foldout_open : Layout.global_style_foldout_closed )) {
			foldOutOpen = !foldOutOpen;
		}

		if (GUILayout.Button( text, fullscreenStyle ? Layout.global_style_text_fullscreen : Layout.global_style_text ) ) {
			foldOutOpen = !foldOutOpen;
		}

		GUILayout.EndHorizontal();

		return foldOutOpen;
	}

	// --- options button ---

	public static bool DrawOptionsButton( string text ) {
		return DrawOptionsButton( text, null, false );
	}

	/// <summary>
	/// Shows the true or false icon and returns the flipped value on a click.
	/// </summary>
	public static bool DrawOptionsToggle( string text, bool toggleValue ) {
		Texture2D optionsIcon;

		if (toggleValue) {
			optionsIcon = Layout.icon_toggleTrue;
		} else {
			optionsIcon = Layout.icon_toggleFalse;
		}

		return DrawOptionsButton( text, optionsIcon ) ? !toggleValue : toggleValue;
	}

	/// <summary>
	/// Returns true only on frame the button has been pressed
	/// </summary>
	public static bool DrawOptionsButton( string text, Texture2D icon, bool highlightText = false ) {
		float iconHeight = Layout.global_style_options_button_height;

		// Writes the right padding of the shared options-button style to leave room for the icon
		// (iconHeight 30 gives 40); the change stays on the shared style for later users.
		Layout.global_style_options_button.padding.right = (int) (iconHeight + 10);

		bool result = GUILayout.Button( text, highlightText ? Layout.global_style_options_button_highlighted : Layout.global_style_options_button );

		if (icon != null) {
			// The icon is fitted, keeping its aspect ratio, into a box iconHeight wide at the
			// button's right end, 10 px from the edge and inset 5 px top and bottom.
			Rect lastRect = GUILayoutUtility.GetLastRect();

			Rect iconRect = RectSupplier.FittingInsideWithoutRatioLost
			(
				icon.width,
				icon.height,
				new Rect( lastRect.xMax - iconHeight - 10, lastRect.yMin + 5, iconHeight, lastRect.height - 10 )
			);

			GUI.DrawTexture( iconRect, icon );
		}

		return result;
	}

	/// <summary>
	/// While the button is held the result is MOUSE_DOWN; on the release frame it becomes a state
	/// built from the previous selection and the modifiers, for the caller to interpret.
	/// </summary>
	public static SelectState DrawOptionsButton( string text, Texture2D icon, SelectState selectState ) {
		float iconHeight = Layout.global_style_options_button_height;

		Layout.global_style_options_button.padding.right = (int) (iconHeight + 10);

		SelectState result = selectState;

		if (GUILayout.RepeatButton( text, selectState == SelectState.SELECTED ? Layout.global_style_options_button_highlighted : Layout.global_style_options_button )) {
			if (Input.GetMouseButtonUp( 0 )) {
				// Previously selected: Ctrl gives SELECTING_SELECTED, otherwise
				// SELECTING_NOT_SELECTED; Shift gives the MULTI_ variant of either.
				if (selectState == SelectState.SELECTED) {
					if (Event.current.control) {
						result = Event.current.shift ? SelectState.MULTI_SELECTING_SELECTED : SelectState.SELECTING_SELECTED;
					} else {
						result = Event.current.shift ? SelectState.MULTI_SELECTING_NOT_SELECTED : SelectState.SELECTING_NOT_SELECTED;
					}
				} else {
					// Not selected: Ctrl gives TOGGLING_NOT_SELECTED, otherwise
					// SELECTING_NOT_SELECTED; Shift again picks the MULTI_ variant.
					if (Event.current.control) {
						result = Event.current.shift ? SelectState.MULTI_TOGGLING_NOT_SELECTED : SelectState.TOGGLING_NOT_SELECTED;
					} else {
						result = Event.current.shift ? SelectState.MULTI_SELECTING_NOT_SELECTED : SelectState.SELECTING_NOT_SELECTED;
					}
				}
			} else {
				result = SelectState.MOUSE_DOWN;
			}
		}

		if (icon != null) {
			Rect lastRect = GUILayoutUtility.GetLastRect();

			Rect iconRect = RectSupplier.FittingInsideWithoutRatioLost
			(
				icon.width,
				icon.height,
				new Rect( lastRect.xMax - iconHeight - 10, lastRect.yMin + 5, iconHeight, lastRect.height - 10 )
			);

			GUI.DrawTexture( iconRect, icon );
		}

		return result;
	}

	public static bool DrawOptionsFoldOutButton( string text, Texture2D icon, bool foldOutOpen, bool highlightText = false ) {
		float iconHeight = Layout.global_style_options_button_height;

		Layout.global_style_options_button.padding.right = (int) (iconHeight + 10);

		// Two leading spaces leave room for the fold arrow drawn over the left end; a click
		// anywhere on the button flips the fold state.
		if (GUILayout.Button( "  " + text, highlightText ? Layout.global_style_options_button_highlighted : Layout.global_style_options_button )) {
			foldOutOpen = !foldOutOpen;
		}

		// Taken outside the icon check because the arrow is positioned from it too.
		Rect lastRect = GUILayoutUtility.GetLastRect();

		if (icon != null) {
			Rect iconRect = RectSupplier.FittingInsideWithoutRatioLost
			(
				icon.width,
				icon.height,
				new Rect( lastRect.xMax - iconHeight - 10, lastRect.yMin + 5, iconHeight, lastRect.height - 10 )
			);

			GUI.DrawTexture( iconRect, icon );
		}

		// The arrow is a 10x10 label at the button's left edge, centered vertically.
		GUI.Label( new Rect( lastRect.xMin, lastRect.center.y - 5, 10, 10 ), string.Empty, foldOutOpen ? Layout.global_style_foldout_open : Layout.global_style_foldout_closed );

		return foldOutOpen;
	}

	/// <summary>
	/// The selection state is updated through ref as in DrawOptionsButton; the fold state changes
	/// only through the invisible hit area drawn over the left edge.
	/// </summary>
	public static bool DrawSelectableOptionsFoldOutButton( string text, Texture2D icon, bool foldOutOpen, ref SelectState selectState ) {
		float iconHeight = Layout.global_style_options_button_height;

		Layout.global_style_options_button.padding.right = (int) (iconHeight + 10);

		GUILayout.BeginHorizontal();
		// Indents the button by 10 px inside its own row.
		GUILayout.Space( 10 );
		if (GUILayout.RepeatButton( text, selectState == SelectState.SELECTED ? Layout.global_style_options_button_highlighted : Layout.global_style_options_button)) {
			if (Input.GetMouseButtonUp( 0 )) {
				if (selectState == SelectState.SELECTED) {
					if (Event.current.control) {
						selectState = Event.current.shift ? SelectState.MULTI_SELECTING_SELECTED : SelectState.SELECTING_SELECTED;
					} else {
						selectState = Event.current.shift ? SelectState.MULTI_SELECTING_NOT_SELECTED : SelectState.SELECTING_NOT_SELECTED;
					}
				} else {
					if (Event.current.control) {
						selectState = Event.current.shift ? SelectState.MULTI_TOGGLING_NOT_SELECTED : SelectState.TOGGLING_NOT_SELECTED;
					} else {
						selectState = Event.current.shift ? SelectState.MULTI_SELECTING_NOT_SELECTED : SelectState.SELECTING_NOT_SELECTED;
					}
				}
			} else {
				selectState = SelectState.MOUSE_DOWN;
			}
		}
		GUILayout.EndHorizontal();

		// Read after EndHorizontal, so the rect is that of the whole row including the 10 px
		// space.
		Rect lastRect = GUILayoutUtility.GetLastRect();

		if (icon != null) {
			Rect iconRect = RectSupplier.FittingInsideWithoutRatioLost
				(
					icon.width,
					icon.height,
					new Rect( lastRect.xMax - iconHeight - 10, lastRect.yMin + 5, iconHeight, lastRect.height - 10 )
				);

			GUI.DrawTexture( iconRect, icon );
		}

		GUI.Label( new Rect( lastRect.xMin, lastRect.center.y - 5, 10, 10 ), string.Empty, foldOutOpen ? Layout.global_style_foldout_open : Layout.global_style_foldout_closed );

		// An invisible 20 px wide button over the arrow flips the fold state.
		if (GUI.Button( new Rect( lastRect.xMin, lastRect.yMin, 20, lastRect.height ), string.Empty, emptyStyle ))
			foldOutOpen = !foldOutOpen;

		return foldOutOpen;
	}

	// --- line ---

	public static void DrawLine() {
		GUILayout.Label( string.Empty, Layout.global_style_line );
	}

	public static void DrawLine( int marginTop, int marginBottom ) {
		// Works on a copy so the shared line style keeps its margins.
		GUIStyle styleLine = new GUIStyle( Layout.global_style_line );

		styleLine.margin.top = marginTop;
		styleLine.margin.bottom = marginBottom;

		GUILayout.Label( string.Empty, styleLine );
	}

	// --- button ---

	public static bool DrawButton( string text ) {
		return GUILayout.Button( text, Layout.global_style_button );
	}

	public static bool DrawButton( string text, params GUILayoutOption[] options ) {
		return GUILayout.Button( text, Layout.global_style_button, options );
	}

	public static bool DrawHighlightedButton( string text ) {
		return GUILayout.Button( text, Layout.global_style_highlighted_button );
	}

	public static bool DrawHighlightedButton( string text, params GUILayoutOption[] options ) {
		return GUILayout.Button( text, Layout.global_style_highlighted_button, options );
	}

	/// <summary>
	/// A square button of the maximum info-box icon size whose look comes entirely from the given
	/// style.
	/// </summary>
	public static bool DrawIconButton( GUIStyle guiStyle ) {
		return GUILayout.Button
		(
			string.Empty,
			guiStyle,
			GUILayout.Width( Layout.infobox_max_icon_size ),
			GUILayout.Height( Layout.infobox_max_icon_size )
		);
	}

	/// <summary>
	/// A 1x1 white texture, created on first use and recreated if destroyed, tinted through GUI
	/// color to fill rects with any color.
	/// </summary>
	private static Texture2D whiteDot {
		get {
			if (_whiteDot == null) {
				_whiteDot = new Texture2D( 1, 1 );
				_whiteDot.SetPixel( 0, 0, Color.white );
				_whiteDot.Apply();
			}
			return _whiteDot;
		} 
	}

	public static bool DrawColorButton( Color color ) {
		return DrawColorButton( color, null );
	}

	public static bool DrawColorButton( Color color, params GUILayoutOption[] options ) {
		// The button supplies the click and the rect; the color is painted over it only on
		// Repaint, when the last rect is valid.
		bool result = GUILayout.Button( string.Empty, Layout.global_style_text, options );
		if (Event.current.type == EventType.Repaint) {
			Rect lastRect = GUILayoutUtility.GetLastRect();
			Layout.SetGUIColorWithoutTransperency( color );
			GUI.DrawTexture( lastRect, whiteDot );
			// For a color that is not fully opaque, a 3 px strip along the bottom is painted black
			// and then white in proportion to alpha; for example width 60 and alpha 0.5 give 30 px
			// of white.
			if (color.a < 1) {
				Layout.SetGUIColorWithoutTransperency( colorBlack );
				GUI.DrawTexture( new Rect(lastRect.x, lastRect.yMax - 3, lastRect.width, 3), whiteDot );
			}
			Layout.SetGUIColorWithoutTransperency( colorWhite );
			GUI.DrawTexture( new Rect(lastRect.x, lastRect.yMax - 3, lastRect.width * color.a, 3), whiteDot );
		}
		return result;
	}

	/// <summary>
	/// Must run after the DrawComboBox calls of the same OnGUI pass at the same GUI.depth, so the
	/// dropdown is drawn on top of them.
	/// </summary>
	public static void LateOnGUI() {
		if (currentlyOpenComboBox != null && currentlyOpenComboBox.guiDepth == GUI.depth) {
			// No draw request since the last call means the box was not drawn in this pass, so it
			// is closed.
			if (!currentlyOpenComboBox.drawRequest) {
				currentlyOpenComboBox = null;
				return;
			}

			// The request is consumed, so the box must be drawn again in every pass to stay open.
			currentlyOpenComboBox.drawRequest = false;

			// The list starts under the button; the large area keeps the layout from being
			// clipped.
			Rect drawArea = new Rect( currentlyOpenComboBox.rect.x, currentlyOpenComboBox.rect.yMax, 2000, 2000 );

			// contentRect comes from the previous Repaint; once the list would leave the bottom of
			// the screen it is placed above, and drawAbove is not reset here.
			if (currentlyOpenComboBox.contentRect.yMax > Screen.height) {
				currentlyOpenComboBox.drawAbove = true;
			}

			if (currentlyOpenComboBox.drawAbove) {
				// Placed above, the list ends at the button's top edge: y = button top minus list
				// height.
				drawArea.y = currentlyOpenComboBox.rect.yMin - currentlyOpenComboBox.contentRect.height;
			}

			// With drawLeft the list is shifted left by its own width.
			if (currentlyOpenComboBox.drawLeft) {
				drawArea.x -= currentlyOpenComboBox.contentRect.width;
			}

			GUI.BeginGroup( drawArea );

			int entryCount = currentlyOpenComboBox.comboBoxEntries.Length;
			bool guiChanged = false;

			GUILayout.BeginVertical();

			// Each entry row holds an icon button and/or a text button; either one selects index
			// i.
			for (int i = 0; i < entryCount; i++) {
				ComboBoxEntry comboBoxEntry = currentlyOpenComboBox.comboBoxEntries[i];

				GUILayout.BeginHorizontal();

				if (comboBoxEntry.icon != null) {
					if (GUILayout.Button( comboBoxEntry.icon, Layout.global_style_options_button_small, currentlyOpenComboBox.layoutOptions )) {
						currentlyOpenComboBox.currentIndex = i;
						currentlyOpenComboBox.valueChanged = true;

						guiChanged = true;
					}
				}

				if (!string.IsNullOrEmpty( comboBoxEntry.text )) {
					if (GUILayout.Button( currentlyOpenComboBox.comboBoxEntries[i].text, Layout.global_style_options_button_small, currentlyOpenComboBox.layoutOptions )) {
						currentlyOpenComboBox.currentIndex = i;
						currentlyOpenComboBox.valueChanged = true;

						guiChanged = true;
					}
				}

				GUILayout.EndHorizontal();

				// Press-and-drag selection: on Repaint, with mouse button 0 held over a row, that
				// row is chosen; the row rect is offset by the draw area because it is
				// group-relative. guiChanged stops later rows from taking it.
				if (Event.current.type == EventType.Repaint && !guiChanged && Input.GetMouseButton(0) && RectSupplier.MouseInside( RectSupplier.Offset( GUILayoutUtility.GetLastRect(), new Vector2( drawArea.x, drawArea.y ) ) )) {
					currentlyOpenComboBox.currentIndex = i;
					currentlyOpenComboBox.valueChanged = true;

					guiChanged = true;
				}

			}

			GUILayout.EndVertical();

			// The list's absolute rect is stored for the next pass's placement and outside-click
			// test.
			if (Event.current.type == EventType.Repaint) {
				currentlyOpenComboBox.contentRect = RectSupplier.GetAbsoluteLastRect();
			}

			// Any selection closes the dropdown.
			if (guiChanged) {
				currentlyOpenComboBox = null;
			}

			// A press outside both the list and the button closes the dropdown without changing
			// the value.
			if (currentlyOpenComboBox != null && Input.GetMouseButtonDown( 0 ) && !RectSupplier.MouseInside( RectSupplier.Combine( currentlyOpenComboBox.contentRect, currentlyOpenComboBox.rect ) )) {
				currentlyOpenComboBox = null;
			}

			GUI.EndGroup();
		}
	}
	// --------------------------------------------------

	public static void DrawTitledBox( ref TiteledBoxInfo titeledBoxInfo ) {
		// The info is taken by ref and its rects, titleClicked and result are written back for the
		// caller. Order: background, title row with icons at the right, optional bottom panel,
		// then the content area between them.
		List<TiteledBoxIcon> visableIcons = new List<TiteledBoxIcon>();
		int iconCount = titeledBoxInfo.icons.Count;
		int visableIconsCount = 0;

		// Only visible icons take space in the title row.
		for (int i = 0; i < iconCount; i++) {
			TiteledBoxIcon icon = titeledBoxInfo.icons[i];
			if (icon.visable) {
				visableIconsCount++;
				visableIcons.Add( icon );
			}
		}

		GUIStyle headlineStyle = fullscreenStyle ? Layout.infobox_style_headline_fullscreen : Layout.infobox_style_headline;

		#region BACKGROUND
		GUI.Box( titeledBoxInfo.bounds, string.Empty, Layout.infobox_style_background );

		// Title rects start with zero height and stay so without a title, so content then starts
		// at the top of the bounds.
		titeledBoxInfo.titleBackgroundRect = new Rect
		(
			titeledBoxInfo.bounds.x,
			titeledBoxInfo.bounds.y,
			titeledBoxInfo.bounds.width,
			0
		);

		titeledBoxInfo.titleRect = new Rect
		(
			titeledBoxInfo.bounds.x,
			titeledBoxInfo.bounds.y,
			titeledBoxInfo.bounds.width,
			0
		);

		if (visableIconsCount > 0) {
			// The title width gives up (icon size + 5) per visible icon plus the right padding.
			// Example: width 400, icon 24, two icons, padding 10 give 400 - 58 - 10 = 332.
			titeledBoxInfo.titleRect.width -= (Layout.infobox_max_icon_size + 5) * visableIconsCount + titeledBoxInfo.contentPadding.right;
		}
		#endregion

		#region TITLE
		// Reset every call; being a RepeatButton, the title reports a click on every event while
		// held.
		titeledBoxInfo.titleClicked = false;
		if (titeledBoxInfo.title != string.Empty && titeledBoxInfo.title != null) {
			// The title height is the wrapped headline height at the title width, but at least the
			// icon size plus 10, so icons always fit.
			titeledBoxInfo.titleRect.height = headlineStyle.CalcHeight( new GUIContent( titeledBoxInfo.title ), titeledBoxInfo.titleRect.width );
			titeledBoxInfo.titleRect.height = Mathf.Max( titeledBoxInfo.titleRect.height, Layout.infobox_max_icon_size + 10 );

			titeledBoxInfo.titleBackgroundRect.height = titeledBoxInfo.titleRect.height;

			GUI.Label( titeledBoxInfo.titleBackgroundRect, string.Empty, Layout.infobox_style_headline_background );
			if (GUI.RepeatButton( titeledBoxInfo.titleRect, titeledBoxInfo.title, headlineStyle )) {
				titeledBoxInfo.titleClicked = true;
			}
		}

		for (int i = 0; i < visableIconsCount; i++) {
			// Icons are laid out to the right of the title, each (size + 5) apart and 5 px below
			// the top; they are drawn even when there is no title.
			visableIcons[i].Draw( new Rect
					(
					titeledBoxInfo.titleRect.xMax + i * (Layout.infobox_max_icon_size + 5),
					titeledBoxInfo.titleBackgroundRect.y + 5,
					Layout.infobox_max_icon_size,
					Layout.infobox_max_icon_size
					)
				);
		}
		#endregion

		#region PANEL
		if (titeledBoxInfo.drawPanel) {
			// The panel sits at the bottom with height panel_height times panelHeightMulti;
			// flexible spaces center the callback's row vertically.
			titeledBoxInfo.panelRect = new Rect
			(
				titeledBoxInfo.bounds.x,
				titeledBoxInfo.bounds.yMax - Layout.infobox_panel_height * titeledBoxInfo.panelHeightMulti,
				titeledBoxInfo.bounds.width,
				Layout.infobox_panel_height * titeledBoxInfo.panelHeightMulti
			);

			GUILayout.BeginArea( titeledBoxInfo.panelRect, string.Empty, Layout.infobox_style_panel );
			GUILayout.FlexibleSpace();

			GUILayout.BeginHorizontal();
			if (titeledBoxInfo.DrawPanelContent != null) titeledBoxInfo.DrawPanelContent();
			GUILayout.EndHorizontal();

			GUILayout.FlexibleSpace();
			GUILayout.EndArea();
		} else {
			// Without a panel a zero-height rect at the bottom lets the content reach the bottom
			// of the bounds.
			titeledBoxInfo.panelRect = new Rect
			(
				titeledBoxInfo.bounds.x,
				titeledBoxInfo.bounds.yMax,
				titeledBoxInfo.bounds.width,
				0
			);
		}
		#endregion

		#region CONTENT
		// Content fills the space between title and panel, inset by the padding. Example: bounds y
		// 0, title 40 high, panel at 260, padding 5 all round give y 45 and height 260 - 40 - 10 =
		// 210.
		titeledBoxInfo.contentRect = new Rect
		(
			titeledBoxInfo.bounds.x + titeledBoxInfo.contentPadding.left,
			titeledBoxInfo.titleBackgroundRect.yMax + titeledBoxInfo.contentPadding.top,
			titeledBoxInfo.bounds.width - titeledBoxInfo.contentPadding.horizontal,
			titeledBoxInfo.panelRect.y - titeledBoxInfo.titleBackgroundRect.yMax - titeledBoxInfo.contentPadding.vertical
		);

		GUILayout.BeginArea( titeledBoxInfo.contentRect );
		// Scrollable content wraps the main callback in the scroll view, with the above and below
		// callbacks drawn outside it but inside the content area.
		if (titeledBoxInfo.contentScrollable) {
			if (titeledBoxInfo.DrawAboveScrollableContent != null) titeledBoxInfo.DrawAboveScrollableContent();
			titeledBoxInfo.scrollView.BeginScrollView( titeledBoxInfo.contentRect, titeledBoxInfo.drawScrollableContentBorder );
		}

		if (titeledBoxInfo.DrawMainContent != null) titeledBoxInfo.DrawMainContent();

		if (titeledBoxInfo.contentScrollable) {
			titeledBoxInfo.scrollView.EndScrollView();
			if (titeledBoxInfo.DrawBelowScrollableContent != null) titeledBoxInfo.DrawBelowScrollableContent();
		}
		GUILayout.EndArea();

		// The resulting content rect is computed only on Repaint, when layout rects are valid.
		if (Event.current.type == EventType.Repaint) {
			titeledBoxInfo.ComputeResultingContentRect();
		}
		#endregion
	}
}
