/*
 * Screenshot mailer dialog: it captures the screen, shows that picture with the main info box's
 * current title and paragraphs, and asks for recipient, sender, subject and comment. Update counts
 * down a short delay before starting the capture coroutine, and OnGUI draws nothing until then. A
 * second delay keeps fadeIn off. Pressing send checks both addresses, then SendMailWithPic posts
 * the PNG and afterwards a mail request that names the uploaded file. SendingFailed returns the
 * dialog to its editable state.
 */
using System.Collections;
using UnityEngine;

public class SendMail : InfoBox
{
	private Texture2D tex;
	private bool sending;
	private bool noTo;
	private bool noFrom;
	private float sendingStringPoints;
	/// <summary>
	/// Delay before capturing, counted in unscaled seconds by Update; both platform branches use
	/// the same value.
	/// </summary>
	private float secondsToWait = GlobalControl.isMobile ? 0.1f : 0.1f;
	/// <summary>
	/// Further delay after the capture before fadeIn is switched on.
	/// </summary>
	private float secondsToShow = GlobalControl.isMobile ? 0.1f : 0.1f;
	private string salt = "SALT_PLACEHOLDER";
	private int pepper = 42;

	private string subjectInputText = string.Empty;
	private string addtionInputText = string.Empty;
	private string errorMessage = string.Empty;
	/// <summary>
	/// Static, so the entered addresses carry over to the next instance of this dialog.
	/// </summary>
	private static string fromInputText = string.Empty;
	private static string toInputText = string.Empty;

	public IEnumerator MakeScreenshot ()
	{
		// ReadPixels reads the frame buffer, so it has to run after rendering has finished for
		// this frame.
		yield return new WaitForEndOfFrame ();
		tex = new Texture2D (Screen.width,Screen.height,TextureFormat.RGB24,false);
		tex.ReadPixels (new Rect (0,0, Screen.width, Screen.height),0,0);
		tex.Apply ();
	}

	public override void Awake ()
	{
		xmlID = "core_send_mail";
		SetOptions (0);
		base.Awake ();
		fadeIn = false;
		AddMaximizeIcon ();
		AddCloseIcon ();
		SetScrollable (true);
	}

	public override void Update ()
	{
		// Cycles through 0 to under 4 at two units per second; DrawPanelContent turns it into the
		// animated dots.
		sendingStringPoints = (sendingStringPoints + Time.deltaTime * 2) % 4;
		SetCenteredBounds (Screen.width / 8f,Screen.height / 14f);
		if (secondsToWait > 0) {
			// Dividing by timeScale turns the scaled deltaTime back into real seconds, so the
			// delay still elapses when game time runs slow.
			secondsToWait = Mathf.Max (0,secondsToWait - Time.deltaTime / Time.timeScale);
			// Runs only once, on the frame the countdown reaches exactly zero, because Mathf.Max
			// clamps it there.
			if (secondsToWait == 0) {
				StartCoroutine (MakeScreenshot ());
				SetLayer (1);
				subjectInputText = MainInfoBox.instance.languageTerm.title;
			}
		} else if (secondsToShow > 0) {
			secondsToShow = Mathf.Max (0,secondsToShow - Time.deltaTime / Time.timeScale);
			if (secondsToShow == 0) {
				fadeIn = true;
			}
		}
		base.Update ();
	}

	public override void OnGUI ()
	{
		if (secondsToWait > 0) {
			return;
		}
		base.OnGUI ();
	}

	protected override void DrawAboveScrollableContent ()
	{
		GUILayout.BeginVertical ();
		InfoBoxLayout.DrawHeadline (languageTerm.GetParagraphText ("enter_email_adress"));

		float labelSize = 120 * Layout.userFontSizeMultiplicator;
		toInputText = InfoBoxLayout.DrawCheckingUserEntry (languageTerm.GetParagraphText ("to"), toInputText, labelSize, 0, noTo, languageTerm.GetParagraphText ("valid_to_email"), false);
		fromInputText = InfoBoxLayout.DrawCheckingUserEntry (languageTerm.GetParagraphText ("from"), fromInputText, labelSize, 0, noFrom, languageTerm.GetParagraphText ("valid_from_email"), false);
		subjectInputText = InfoBoxLayout.DrawUserEntry (languageTerm.GetParagraphText ("subject"), subjectInputText, labelSize, 0);
		addtionInputText = InfoBoxLayout.DrawUserEntry (languageTerm.GetParagraphText ("comment"), addtionInputText, labelSize, 3);

		GUILayout.EndVertical ();
	}

	protected override void DrawMainContent ()
	{
		if (tex) {
			// Keeps the screen's aspect ratio: with a content width of 545 on a 1920x1080 screen
			// the height is 500*1080/1920 = 281.25.
			GUILayout.Label (tex, GUILayout.Width (contentRect.width - 47), GUILayout.Height ((contentRect.width - 45) * Screen.height / Screen.width));
		}
		string title = MainInfoBox.instance.languageTerm.title;
		GUILayout.Label (title, Layout.global_style_headline);
		LanguageTermContent content = MainInfoBox.instance.languageTerm.sceneRelatedContent;
		if (content.paragraphs != null) {
			foreach (LanguageParagraph paragraph in content.paragraphs) {
				switch (paragraph.type) {
				case ParagraphType.HEADLINE:
					GUILayout.Label (paragraph.text, Layout.global_style_headline);
					break;
				default:
					GUILayout.Label (paragraph.text, Layout.global_style_text);
					break;
				}
			}
		}
	}

	protected override void DrawPanelContent ()
	{
		if (sending) {
			closeIcon.visable = false;
			string sendingString = "  " + languageTerm.GetParagraphText ("sending");
			// Appends one dot for each whole step below the value, so 2.5 gives three dots and 0
			// gives none.
			for (float i = 0; i < sendingStringPoints; i++) {
				sendingString += ".";
			}
			InfoBoxLayout.DrawHeadline (sendingString);
			return;
		}
		GUILayout.FlexibleSpace ();
		GUILayout.Label (errorMessage, Layout.global_style_text);
		if (InfoBoxLayout.DrawButton (SystemTerm._cancel, GUILayout.Width (panelRect.width * 0.25f))) {
			Close ();
		}
		if (InfoBoxLayout.DrawHighlightedButton (languageTerm.GetParagraphText ("send"), GUILayout.Width (panelRect.width * 0.25f))) {
			bool valid = true;
			noFrom = false;
			noTo = false;
			// An address counts as valid when it is non-empty and contains both "@" and "."; the
			// noFrom and noTo flags are passed to the entry fields on the next draw.
			if (!(fromInputText.Contains ("@") && fromInputText.Contains (".") && fromInputText != string.Empty)) {
				valid = false;
				noFrom = true;
			}
			if (!(toInputText.Contains ("@") && toInputText.Contains (".") && toInputText != string.Empty)) {
				noTo = true;
				valid = false;
			}
			errorMessage = valid ? string.Empty : languageTerm.GetParagraphText ("correct_red");
			if (valid) {
				sending = true;
				StartCoroutine (SendMailWithPic ());
			}
		}
	}

	public IEnumerator SendMailWithPic ()
	{
		// tex is filled by MakeScreenshot.
		byte[] bytes = tex.EncodeToPNG ();
		LanguageTerm term = MainInfoBox.instance.languageTerm;
		// sending image
		WWWForm form = new WWWForm ();
		form.AddField ("salt", salt);
		form.AddField ("pepper", pepper);

		// Random.Range with int arguments excludes the maximum, so the name is 1 to 9998 plus
		// ".png". The same name is sent again as "img" in the second request.
		string imageName = UnityEngine.Random.Range (1,9999) + ".png";
		form.AddField ("action", "Upload Image"); 
		form.AddBinaryData ("fileUpload", bytes, imageName, "image/png");

		Debug.Log ("creating pic");
		WWW w = new WWW ("http://mailer.example/bodyxqmailer/img.php", form);
		yield return w;
		// Any transport error stops the sequence before the mail request is built.
		if (w.error != null) {
			SendingFailed (w.error);
			yield break;
		}
		try {
			Debug.Log (w.text);
		} catch (System.Exception e) {
			Debug.Log (e);
			yield break;
		}
		Debug.Log ("pic created");
		Debug.Log (w.text);
		// sending text
		WWWForm form2 = new WWWForm ();
		const string mail = "http://mailer.example/bodyxqmailer/mail.php";
		form2.AddField ("salt", salt);
		form2.AddField ("pepper", pepper);

		form2.AddField ("titel", this.subjectInputText);
		form2.AddField ("add", this.addtionInputText);
		string content = string.Empty;
		if (term.sceneRelatedContent.paragraphs != null) {
			for (int i = 0; i < term.sceneRelatedContent.paragraphs.Length; i++) {
				// Paragraph types not listed here add nothing to the mail text.
				switch (term.GetParagraphType (i)) {
				case ParagraphType.TEXT:
				case ParagraphType.HEADLINE:
					content += "\n" + term.GetParagraphText (i);
					break;
				case ParagraphType.LIST_ELEMENT:
					content += "\n- " + term.GetParagraphText (i);
					break;
				case ParagraphType.PICTURE:
					content += "\n- (pic) " + term.GetParagraphText (i);
					break;
				case ParagraphType.WEB_LINK:
					content += "\n" + "   " + term.GetParagraphUrl (i) + " (" + term.GetParagraphText (i) + ")";
					break;
				}
			}
		}
		form2.AddField ("text", content);
		form2.AddField ("img", imageName);
		form2.AddField ("adr", SendMail.toInputText);
		form2.AddField ("from", SendMail.fromInputText);
		form2.AddField ("fromInfo", languageTerm.GetParagraphText ("sent_from_info"));
		form2.AddField ("mlink", languageTerm.GetParagraphText ("bxq_available_here"));

		WWW mailing = new WWW (mail, form2);
		yield return mailing;
		if (mailing.error != null) {
			SendingFailed (mailing.error);
			yield break;
		}
		// The screenshot is cleared only after the mail request has succeeded.
		tex = null;
		Debug.Log (mailing.text);
		Close ();
	}

	private void SendingFailed (string error)
	{
		Debug.Log (error);
		// Clears the sending state and shows the close icon again, so the user can retry or close.
		sending = false;
		closeIcon.visable = true;
		errorMessage = SystemTerm._error;
	}
}
