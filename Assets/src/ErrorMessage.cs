/*
 * Shows errorMessage in a draggable, resizable box titled with the localized error term. An OK
 * button closes the box. When mail is non-empty, a second button passes mail to
 * Application.OpenURL.
 */
using UnityEngine;

public class ErrorMessage : InfoBox {
	
	public string errorMessage = string.Empty;
	public string mail = string.Empty;
	
	public override void Awake () {
		SetOptions(9, true, true, true, true, true, false, true, true, true);
		base.Awake();
		
		SetCenteredBounds(Screen.width/8.0f, Screen.height/4.0f);
		
		dragable = true;
		sizeChangable = true;
	}
	
	protected override string GetTitle () {
		return SystemTerm._error;
	}
	
	protected override void DrawMainContent () {
		InfoBoxLayout.DrawText(errorMessage);
	}
	
	protected override void DrawPanelContent () {
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(InfoBoxLayout.DrawHighlightedButton(SystemTerm._ok, GUILayout.Width(panelRect.width*0.25f))){
			Close();
		}
		Layout.SetGUIColorWithoutTransperency(Layout.defaultColor);
		// With an empty mail the second button is not drawn, leaving only OK centered between the
		// flexible spaces.
		if(mail != string.Empty){
			if(InfoBoxLayout.DrawButton(SystemTerm._mail_us, GUILayout.Width(panelRect.width*0.25f))){
				Application.OpenURL(mail);
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
}
