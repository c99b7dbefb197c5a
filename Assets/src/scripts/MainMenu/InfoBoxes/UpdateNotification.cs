/*
 * Update dialog: it shows the version number from the static versionEntry next to
 * DioramaInfo.version, followed by the what's-new text. Ignore just closes it. Download opens
 * versionEntry.download and then closes. versionEntry has to be set before the dialog draws.
 * isActive is true from Awake until Close, and Awake clears notificationRequest.
 */
using UnityEngine;

public class UpdateNotification : InfoBox
{
	public static VersionEntry versionEntry = null;
	public static bool notificationRequest;
	public static bool isActive;

	public override void Awake ()
	{
		notificationRequest = false;
		isActive = true;
		xmlID = "core_update_notification";
		SetOptions (1, true, true, false, false, true, false, false, true, true);
		base.Awake ();
	}

	public override void Update ()
	{
		SetCenteredRelativeBounds (0.1f,0.1f);
		base.Update ();
	}

	protected override void DrawAboveScrollableContent ()
	{
		InfoBoxLayout.DrawHeadline (languageTerm.GetParagraphText ("description"));
		InfoBoxLayout.DrawLine ();
	}

	protected override void DrawMainContent ()
	{
		GUILayout.BeginHorizontal ();
		InfoBoxLayout.DrawText (languageTerm.GetParagraphText ("new_ver") + ": " + versionEntry.version);
		GUILayout.FlexibleSpace ();
		InfoBoxLayout.DrawText (languageTerm.GetParagraphText ("curr_ver") + ": " + DioramaInfo.version);
		GUILayout.EndHorizontal ();
		InfoBoxLayout.DrawLine ();
		InfoBoxLayout.DrawHeadline (languageTerm.GetParagraphText ("whats_new") + ":");
		InfoBoxLayout.DrawText (versionEntry.whatsNew);
	}

	public override void Close ()
	{
		// Cleared before base.Close so that both buttons, which go through this override, reset
		// the flag.
		isActive = false;
		base.Close ();
	}

	protected override void DrawPanelContent ()
	{
		if (InfoBoxLayout.DrawButton (SystemTerm._ignore, GUILayout.Width (panelRect.width * 0.25f))) {
			Close ();
		}
		GUILayout.FlexibleSpace ();
		if (InfoBoxLayout.DrawHighlightedButton (SystemTerm._download, GUILayout.Width (panelRect.width * 0.25f))) {
			Application.OpenURL (versionEntry.download);
			Close ();
		}
	}
}
