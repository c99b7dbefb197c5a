/*
 * Drives the start dialogs and info boxes with simulated clicks, button presses and keys. It then
 * checks what the GUI shows, which URLs the log records as opened, what was persisted and which
 * dialog components remain on the global object. The helpers wrap the start sequence. FreshWithWeb
 * copies the web stub tree into the test's temp folder and points UNITY_WEB_ROOT at it before a
 * restart, so files the mail dialog posts land there. Several tests restart over the same settings
 * folder to check that a user's choice survives.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DialogTests
{
	// A first start with the update and mail servers served from a copy of stubs/web (so posts land in the temp folder).
	static string FreshWithWeb()
	{
		// Fresh returns the test's own temp folder, and the web copy goes under it so that each
		// test gets its own files.
		string web = Path.Combine(Engine.Fresh(), "web");
		foreach (string file in Directory.GetFiles(Host.webRoot, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(web, Path.GetRelativePath(Host.webRoot, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		// Fresh cleared this variable, so it is set again here before the Restart that the next
		// start reads from.
		Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", web);
		Engine.Restart();
		return web;
	}

	// Boots and closes the start dialogs (sketch palette, welcome screen, update notice, news) as a user does.
	static void BootToScene()
	{
		Engine.Boot();
		Engine.CloseDialogs();
	}

	// A mouse click on the GUI control with that style (down for a frame, then up for a frame).
	static void Click(string style)
	{
		// Takes the first drawn control with that style that has a rect. First throws when no such
		// control is drawn, which fails the test.
		Engine.Click(Host.Controls.First(c => c.style == style && c.rect.HasValue).rect.Value);
	}

	static void PressAll(params string[] buttons)
	{
		foreach (string button in buttons)
		{
			// The button name is the assertion message, so a button that could not be pressed
			// names itself in the failure. Two frames follow so that the press takes effect.
			Assert.True(Host.Press(button), button);
			Host.RunFrames(2);
		}
	}

	static void Keys(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys) Engine.Key(key);
	}

	[Fact]
	public void OptionsSwitchLanguageAndBackOpenTheAboutLinkAndResetTheSettings()
	{
		Engine.Fresh();
		BootToScene();
		Click("options");
		// Language names appear in their own language. After the switch to German, the labels of
		// the next dialog are looked up by their German text.
		PressAll("Language", "Deutsch");
		Assert.True(Engine.Shows("Tumorwachstum"));
		Click("options");
		Assert.True(Engine.Shows("Optionen"));
		PressAll("Sprache", "English");
		Assert.True(Engine.Shows("Tumour growth"));

		Click("options");
		PressAll("About", "http://www.product-site.example/");
		Assert.Contains("Application.OpenURL http://www.product-site.example/", Host.log);

		// The key exists after boot. Reset settings must remove it, and the return of the welcome
		// screen shows that the reset reached the start flow.
		Assert.True(PlayerPrefs.HasKey("UpdateNotification.x"));
		PressAll("< Back", "System", "Settings", "Reset settings");
		Host.RunFrames(30);
		Assert.False(PlayerPrefs.HasKey("UpdateNotification.x"));
		Assert.True(Engine.Shows("Welcome"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void WelcomeScreenSizesTheTextStartsTheTutorialAndStaysOffAfterARestart()
	{
		Engine.Fresh();
		Engine.Boot();
		Engine.CloseSketch();
		Assert.True(Engine.Shows("Welcome"));
		int text = Layout.global_style_text.fontSize;
		// Moving slider 0 to the multiplier maximum must enlarge the text style's font size within
		// two frames.
		Host.SetSlider(0, Layout.userFontSizeMultiplicatorMax);
		Host.RunFrames(2);
		Assert.True(Layout.global_style_text.fontSize > text);

		// Unticking the startup option before Get started is what keeps the welcome screen away
		// after the restart below.
		PressAll("Show this screen on startup", "Get started");
		// Loading the tutorial takes several frames. The loop is bounded at 300 so that a failed
		// load ends it instead of hanging.
		for (int i = 0; i < 300 && Application.loadedLevelName != Tutorial.sceneName; i++) Host.Frame();
		Assert.Equal(Tutorial.sceneName, Application.loadedLevelName);

		Engine.Restart();
		Engine.Boot();
		Engine.CloseSketch();
		Assert.False(Engine.Shows("Welcome"));
		// With the welcome screen switched off, the update notice is the next dialog to appear
		// once the sketch palette is closed.
		Assert.True(Engine.Shows("Update available"));
	}

	[Fact]
	public void AdjustLayoutSetsTheInteractionSizeAndOkClosesIt()
	{
		Engine.Fresh();
		BootToScene();
		Click("options");
		PressAll("Layout");
		Host.RunFrames(30);
		Assert.True(Engine.Shows("Adjust layout"));

		// In the layout dialog, slider 1 drives Settings.layout_interactionSize, so its maximum is
		// stored unchanged.
		Host.SetSlider(1, Layout.userFontSizeExtraMultiplicatorMax);
		Host.RunFrames(2);
		Assert.Equal(Layout.userFontSizeExtraMultiplicatorMax, Settings.layout_interactionSize);
		PressAll("OK");
		Host.RunFrames(30);
		// The dialog lives as a component on the global object. OK must remove it within the fade
		// frames.
		Assert.Null(GlobalControl.instanceGameObject.GetComponent<AdjustLayout>());
	}

	[Fact]
	public void NewsPageThroughAndDontShowAgainKeepsThemAwayAfterARestart()
	{
		Engine.Fresh();
		Engine.Boot();
		Engine.CloseSketch();
		// Close dismisses the welcome screen and Ignore dismisses the update notice, which leaves
		// the news on top.
		PressAll("Close", "Ignore");
		Host.RunFrames(30);
		Assert.True(Engine.Shows("Version 2.4 is available"));
		// Older pages to the next entry. Newer returns to the first one, and Don't show again then
		// stores that entry's date in the settings.
		PressAll("Older");
		Assert.True(Engine.Shows("German texts"));
		PressAll("Newer", "Don't show again", "Close");
		Assert.Equal("2015-03-02", Settings.newsNotification_lastNewsDateSeen);

		Engine.Restart();
		BootToScene();
		// The stored date makes the next start skip the news, so the news dialog stays inactive
		// without any user action.
		Assert.False(NewsNotification.isActive);
		Assert.False(Engine.Shows("Version 2.4 is available"));
	}

	[Fact]
	public void UpdateNotificationDownloadOpensTheEntrysLinkAndIgnoreCloses()
	{
		Engine.Fresh();
		Engine.Boot();
		Engine.CloseSketch();
		// Only Close is pressed here: it dismisses the welcome screen so that the update notice
		// comes up.
		PressAll("Close");
		Host.RunFrames(30);
		Assert.True(Engine.Shows("New version: 2.4"));
		PressAll("Download");
		// Download opens the link given in the version entry, which is recorded in the log, and
		// then closes the notice.
		Assert.Contains("Application.OpenURL https://updates.example/downloads/cancer-2.4.zip", Host.log);
		Host.RunFrames(30);
		Assert.False(UpdateNotification.isActive);

		Engine.Restart();
		Engine.Boot();
		Engine.CloseSketch();
		PressAll("Close");
		Host.RunFrames(30);
		PressAll("Ignore");
		Assert.False(UpdateNotification.isActive);
		// Ignore closes the notice without opening any URL.
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Application.OpenURL"));
	}

	[Fact]
	public void SendMailRefusesAnInvalidAddressThenPostsTheScreenshotAndTheMailWithTheSubjectTyped()
	{
		// Requests from the mail dialog are written under the copied web root, one numbered
		// subfolder per request.
		string posted = Path.Combine(FreshWithWeb(), "mailer.example", "posted");
		BootToScene();
		Click("options");
		PressAll("Share", "Send by mail");
		Host.RunFrames(30);

		// Field 0 is the recipient. With only an invalid recipient typed, both address checks fail
		// and no request is posted.
		Host.Type(0, "nobody");
		Host.Frame();
		PressAll("Send");
		Assert.True(Engine.Shows("Please enter a valid recipient address."));
		Assert.True(Engine.Shows("Please enter a valid sender address."));
		Assert.False(Directory.Exists(posted));

		Host.Type(0, "friend@example.org");
		Host.Type(1, "me@example.org");
		Host.Type(2, "Look at this");
		Host.Frame();
		PressAll("Send");
		Host.RunFrames(30);
		// The first request uploads the screenshot, which the PNG signature bytes confirm. The
		// second request posts the mail fields.
		byte[] png = File.ReadAllBytes(Directory.GetFiles(Path.Combine(posted, "001_img.php"), "*.png").Single());
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
		string mail = File.ReadAllText(Path.Combine(posted, "002_mail.php", "fields.txt"));
		Assert.Contains("titel=Look at this", mail);
		// The body's first line break is sent as a literal backslash-n, followed by the body text.
		Assert.Contains("text=\\nHow a tumour grows", mail);
		Assert.Contains("adr=friend@example.org", mail);
		Assert.Contains("from=me@example.org", mail);
		// After a successful send the mail dialog removes its own component.
		Assert.Null(GlobalControl.instanceGameObject.GetComponent<SendMail>());
	}

	[Fact]
	public void EscapeOpensTheQuitBoxNoClosesItYesSavesAndQuits()
	{
		Engine.Fresh();
		BootToScene();
		Keys(KeyCode.Escape);
		Assert.True(Engine.Shows("Do you really want to quit?"));
		PressAll("No");
		Host.RunFrames(30);
		Assert.Null(GlobalControl.instanceGameObject.GetComponent<MessageBoxQuit>());
		// A second Escape while the quit box is open closes it again, so after the pair no box
		// remains.
		Keys(KeyCode.Escape, KeyCode.Escape);
		Host.RunFrames(30);
		Assert.Null(GlobalControl.instanceGameObject.GetComponent<MessageBoxQuit>());

		Keys(KeyCode.Escape);
		// The volume changes just before Yes, so finding the new value in PlayerPrefs shows that
		// Yes saves the settings before it quits.
		Settings.sound_volume = 0.2f;
		PressAll("Yes");
		Assert.True(Host.quit);
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("sound_volume"));
	}

	[Fact]
	public void MessageErrorAndGenericBoxesCloseAndTheFileDialogHandsOnThePickedFile()
	{
		string dir = Directory.CreateDirectory(Path.Combine(Engine.Fresh(), "files")).FullName;
		BootToScene();
		GameObject global = GlobalControl.instanceGameObject;
		// Each box is added straight onto the global object. Its fields are set right after
		// AddComponent, before the frames that draw it.
		global.AddComponent<MessageBox>().xmlID = "core_quit";
		Host.RunFrames(30);
		Assert.True(Engine.Shows("Quit"));
		PressAll("OK");
		Host.RunFrames(30);

		ErrorMessage error = global.AddComponent<ErrorMessage>();
		error.errorMessage = "The file could not be read.";
		error.mail = "mailto:support@example.org";
		Host.RunFrames(30);
		Assert.True(Engine.Shows("Error"));
		// Mail us opens the given mailto link, and OK then closes the error box.
		PressAll("Mail us", "OK");
		Assert.Contains("Application.OpenURL mailto:support@example.org", Host.log);
		Host.RunFrames(30);

		GenericInfoBox generic = global.AddComponent<GenericInfoBox>();
		// SetMethods takes the title, the body and the buttons as callbacks. The button callback
		// closes the box itself.
		generic.SetMethods(() => "Generic", () => InfoBoxLayout.DrawText("Some text"), () => { if (InfoBoxLayout.DrawButton("Done")) generic.Close(); });
		Host.RunFrames(30);
		Assert.True(Engine.Shows("Some text"));
		PressAll("Done");
		Host.RunFrames(30);
		Assert.Null(global.GetComponent<MessageBox>());
		Assert.Null(global.GetComponent<ErrorMessage>());
		Assert.Null(global.GetComponent<GenericInfoBox>());

		Directory.CreateDirectory(Path.Combine(dir, "pictures"));
		File.WriteAllText(Path.Combine(dir, "pictures", "notes.txt"), "notes");
		// The folder holds an empty png and a txt file; the .txt filter lists only the latter.
		File.WriteAllText(Path.Combine(dir, "pictures", "cell.png"), string.Empty);
		FileInfo picked = null;
		FileDialog.CreateOpenFileDialog(dir, file => picked = file, ".txt");
		Host.RunFrames(30);
		Assert.True(Engine.Shows("Open (*.txt)"));
		// The first selection plus Open enters the pictures folder, which is the only entry. The
		// second selection picks notes.txt and hands it to the callback.
		PressAll("fileSelection", "Open");
		Assert.True(Engine.Shows("notes.txt"));
		Assert.False(Engine.Shows("cell.png"));
		PressAll("fileSelection", "Open");
		Assert.Equal(Path.Combine(dir, "pictures", "notes.txt"), picked.FullName);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TypingDebugInTheEditorOpensTheDebugWindowAndShowLogsAddsTheDebugger()
	{
		Engine.Fresh();
		// The platform is read at start, so a Restart follows. The finally clears the variable so
		// that later tests start without it.
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "WindowsEditor");
		try
		{
			Engine.Restart();
			BootToScene();
			// The letters of debug are typed one key at a time, each held for a frame and released
			// for a frame.
			Keys(KeyCode.D, KeyCode.E, KeyCode.B, KeyCode.U, KeyCode.G);
			Host.RunFrames(30);
			Assert.True(Engine.Shows("Debug"));
			PressAll("show logs");
			Assert.NotNull(Debugger.instance);
			// Show logs creates the debugger, whose controls list the logged lines with an INFO
			// prefix.
			Assert.Contains(Host.Controls, r => r.owner == "Debugger" && r.text.StartsWith("INFO: "));
		}
		finally { Environment.SetEnvironmentVariable("UNITY_PLATFORM", null); }
	}

	[Fact]
	public void NoHigherLevelMessageFadesOut()
	{
		Engine.Fresh();
		BootToScene();
		// Up arrow asks for a higher level. None exists, so a fading message appears.
		Keys(KeyCode.UpArrow);
		Host.RunFrames(30);
		Assert.True(Engine.Shows("There is no higher level."));
		Host.RunFrames(40);
		Assert.False(Engine.Shows("There is no higher level."));
		// Once it has faded, the message's game object is destroyed, not just hidden.
		Assert.Null(GameObject.Find("BlendingTextMessage"));
	}

	[Fact]
	public void VersionInfoListsTheCoreTheDioramaAndTheSocialLinkModule()
	{
		Engine.Fresh();
		BootToScene();
		Click("options");
		PressAll("System", "Version info");
		foreach (string text in new[] { "Application", "v2.3", "Core System", "v1.0.6f", "Social Link", "v2.0" })
			Assert.True(Engine.Shows(text), text);
	}

	[Fact]
	public void UpdateIsOfferedOnlyForANewerCancerVersionAndNotWithoutAVersionList()
	{
		// Each case starts fresh with its own web copy: the same version, a lower one, 2.10, and
		// no versions file at all.
		foreach (string versions in new[] { "2.3", "2.2.9", "2.10", null })
		{
			string web = FreshWithWeb();
			string file = Path.Combine(web, "updates.example", "data", "versions.xml");
			if (versions == null) File.Delete(file);
			else File.WriteAllText(file, File.ReadAllText(file).Replace("\"2.4\"", "\"" + versions + "\""));
			Engine.Boot();
			Engine.CloseSketch();
			PressAll("Close");
			Host.RunFrames(30);
			// Only 2.10 is newer than the running v2.3: compared part by part, 10 > 3, whereas as
			// plain text 2.10 would sort below 2.3.
			Assert.Equal(versions == "2.10", Engine.Shows("Update available"));
			// Even without a versions file, the start scene loads and no error is logged.
			Assert.Equal(DioramaInfo.SCENE_GROWTH, Application.loadedLevelName);
			Assert.Empty(Host.errors);
		}
	}

	[Fact]
	public void NewsOfOtherDioramasAndAnAlreadySeenDateAreNotShown()
	{
		string file = Path.Combine(FreshWithWeb(), "updates.example", "data", "news.xml");
		// The entries meant for this diorama are relabelled as another's, and a seen date is
		// stored. That leaves a single entry, which must not pop up at start.
		File.WriteAllText(file, File.ReadAllText(file).Replace("relevance=\"cancer\"", "relevance=\"heart\""));
		Settings.newsNotification_lastNewsDateSeen = "2014-11-17";
		// The settings are saved before Restart because Restart resets the statics, and only
		// persisted settings survive it.
		Settings.SaveSettings();
		Engine.Restart();
		BootToScene();
		Assert.Single(NewsNotification.news);
		Assert.False(NewsNotification.isActive);

		Click("options");
		PressAll("News");
		Host.RunFrames(30);
		Assert.True(Engine.Shows("German texts"));
		// Opening the news from the options still shows the remaining entry, counted as 1 of 1.
		Assert.True(Engine.Shows("1 / 1"));
	}

	[Fact]
	public void NewsReopenedAfterPagingShowsTheEntryItsCounterNames()
	{
		Engine.Fresh();
		Engine.Boot();
		Engine.CloseSketch();
		PressAll("Close", "Ignore");
		Host.RunFrames(30);
		// Paging to the older entry before closing means reopening must show the entry its counter
		// names, here the second of two.
		PressAll("Older", "close");
		Host.RunFrames(30);
		Click("options");
		PressAll("News");
		Host.RunFrames(30);
		Assert.True(Engine.Shows("1 / 2"));
		Assert.True(Engine.Shows("German texts"));
	}

	[Fact]
	public void FileDialogSelectsSeveralFilesWithControlAndOpensNothingWhileNothingIsSelected()
	{
		string dir = Directory.CreateDirectory(Path.Combine(Engine.Fresh(), "docs")).FullName;
		BootToScene();
		File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
		File.WriteAllText(Path.Combine(dir, "b.txt"), "b");
		FileInfo[] picked = null;
		FileDialog.CreateOpenMultipleFileDialog(dir, files => picked = files);
		Host.RunFrames(30);
		// Open is drawn disabled while nothing is selected, so pressing it could pick nothing.
		Assert.Contains(Host.Controls, r => r.text == "Open" && !r.enabled);
		// Holding Control makes the second selection add to the first instead of replacing it.
		Host.SetKey(KeyCode.LeftControl, true);
		PressAll("fileSelection", "fileSelection");
		Host.SetKey(KeyCode.LeftControl, false);
		PressAll("Open");
		Assert.Equal(new[] { "a.txt", "b.txt" }, picked.Select(f => f.Name).OrderBy(n => n));

		// A start folder that does not exist falls back to the data folder, which Fresh named
		// Diorama_Data.
		FileDialog.CreateOpenFileDialog(Path.Combine(dir, "missing"), file => { });
		Host.RunFrames(30);
		Assert.True(Engine.Shows("Diorama_Data"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void DebugWindowNeedsTheWholeWordAndTheEditor()
	{
		Engine.Fresh();
		BootToScene();
		// Outside the editor the typed word opens nothing.
		Keys(KeyCode.D, KeyCode.E, KeyCode.B, KeyCode.U, KeyCode.G);
		Host.RunFrames(30);
		Assert.Null(GlobalControl.instanceGameObject.GetComponent<CoreDebug>());

		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "OSXEditor");
		try
		{
			Engine.Restart();
			BootToScene();
			// In the editor, a sequence with an extra letter opens nothing either, so the letters
			// must come exactly in order.
			Keys(KeyCode.D, KeyCode.E, KeyCode.A, KeyCode.B, KeyCode.U, KeyCode.G);
			Host.RunFrames(30);
			Assert.Null(GlobalControl.instanceGameObject.GetComponent<CoreDebug>());
		}
		finally { Environment.SetEnvironmentVariable("UNITY_PLATFORM", null); }
	}
}
