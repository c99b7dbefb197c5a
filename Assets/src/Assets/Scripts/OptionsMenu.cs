/*
 * Builds and runs a static tree of options-menu entries. Init clears optionEntries and creates the
 * entries, each naming its parent by uniqueId. Root holds sound, layout, share, language,
 * tutorial, news, system and about; share holds mail, system holds settings and version_info, and
 * settings holds reset. Entries get callbacks for clicks, dynamic icons or drawn content. Most
 * click actions close the menu by setting currentOptionsEntry to null before adding another
 * component.
 */
using UnityEngine;

using System.Collections.Generic;


using System.Xml.Serialization;


public class OptionsMenu
{
	/// <summary>
	/// Kept as a field because the sound callbacks read its last drawn rectangle and click
	/// position.
	/// </summary>
	private static OptionsEntry soundEntry;

	public static OptionsEntry root;
	public static List<OptionsEntry> optionEntries = new List<OptionsEntry>();

	private static OptionsEntry _currentOptionsEntry = null;
	/// <summary>
	/// Setting this notifies MainInfoBox, when an instance exists, so the view follows the change.
	/// </summary>
	public static OptionsEntry currentOptionsEntry
	{
		get
		{
			return _currentOptionsEntry;
		}
		set
		{
			_currentOptionsEntry = value;
			if(MainInfoBox.instance)
				MainInfoBox.instance.OptionsViewChanged();
		}
	}

	public static void Init()
	{
		optionEntries.Clear();
		root =  new OptionsEntry("root",null,null);

		soundEntry = new OptionsEntry("sound","root",null);
		soundEntry.coreTermId = "core_options";
		soundEntry.paragraphId = "sound";
		soundEntry.callFunction = SoundCallFunction;
		soundEntry.getIconFunction = GetSoundIcon;
		
		OptionsEntry layoutEntry = new OptionsEntry("layout","root",null);
		layoutEntry.coreTermId = "core_options";
		layoutEntry.paragraphId = "layout";
		layoutEntry.callFunction = LayoutCallFunction;
		layoutEntry.icon = Layout.icon_changeLayout;

		OptionsEntry shareEntry = new OptionsEntry("share","root",null);
		shareEntry.coreTermId = "core_options";
		shareEntry.paragraphId = "share";
		shareEntry.icon = Layout.icon_share;
		
		OptionsEntry languageEntry = new OptionsEntry("language","root",null);
		languageEntry.coreTermId = "core_options";
		languageEntry.paragraphId = "language";
		languageEntry.getIconFunction = GetLanguageIcon;
		languageEntry.drawContentFunction = LanguageDrawContentFunction;

		OptionsEntry tutorialEntry = new OptionsEntry("tutorial","root",null);
		tutorialEntry.coreTermId = "core_options";
		tutorialEntry.paragraphId = "tutorial";
		tutorialEntry.callFunction = TutorialCallFunction;
		tutorialEntry.icon = Layout.icon_tutorial;

		OptionsEntry newsEntry = new OptionsEntry("news","root",null);
		newsEntry.coreTermId = "core_options";
		newsEntry.paragraphId = "news";
		newsEntry.callFunction = NewsCallFunction;
		newsEntry.icon = Layout.icon_news;

		OptionsEntry systemEntry = new OptionsEntry("system","root",null);
		systemEntry.coreTermId = "core_options";
		systemEntry.paragraphId = "system";
		systemEntry.icon = Layout.icon_gear;

		OptionsEntry aboutEntry = new OptionsEntry("about","root",null);
		aboutEntry.coreTermId = "core_options";
		aboutEntry.paragraphId = "about";
		aboutEntry.drawContentFunction = AboutDrawContentFunction;
		aboutEntry.icon = Layout.icon_info;

		OptionsEntry mailEntry = new OptionsEntry("mail","share",null);
		mailEntry.coreTermId = "core_options";
		mailEntry.paragraphId = "mail";
		mailEntry.icon = Layout.icon_email;
		mailEntry.callFunction = MailCallFunction;
		
		OptionsEntry settingsEntry = new OptionsEntry("settings","system",null);
		settingsEntry.coreTermId = "core_options";
		settingsEntry.paragraphId = "settings";
		settingsEntry.icon = Layout.icon_gear;

		OptionsEntry versionInfoEntry = new OptionsEntry("version_info","system",null);
		versionInfoEntry.coreTermId = "core_options";
		versionInfoEntry.paragraphId = "version_info";
		versionInfoEntry.drawContentFunction = VersionInfoDrawContentFunction;
		versionInfoEntry.icon = Layout.icon_info;

		OptionsEntry resetEntry = new OptionsEntry("reset","settings",null);
		resetEntry.coreTermId = "core_options";
		resetEntry.paragraphId = "reset";
		resetEntry.callFunction = ResetSettingsCallFunction;
		resetEntry.icon = Layout.icon_reset;
		
		soundEntry.additionalDraw = SoundEntryAdditionalDraw;
	}

	/// <summary>
	/// Linear search by uniqueId with StringSupplier.CheckStringsEqual; it returns the first match,
	/// or null.
	/// </summary>
	public static OptionsEntry GetOptionsEntry(string uniqueId)
	{
		if(optionEntries != null)
		{
			foreach(OptionsEntry optionsEntry in optionEntries)
			{
				if(StringSupplier.CheckStringsEqual(uniqueId,optionsEntry.uniqueId))
					return optionsEntry;
			}
		}
		return null;
	}

	public static void RemoveOptionsEntry(string uniqueId)
	{
		// Only the first match is finalized and removed. The break right after Remove is required,
		// since continuing a foreach over a modified List throws InvalidOperationException.
		foreach(OptionsEntry optionsEntry in optionEntries)
		{
			if(StringSupplier.CheckStringsEqual(uniqueId,optionsEntry.uniqueId))
			{
				optionsEntry.Finalize();
				optionEntries.Remove(optionsEntry);
				break;
			}
		}
	}

	private static Rect lastSoundSliderRect;
	private static bool soundSliderMouseDown = false;

	private static void SoundEntryAdditionalDraw()
	{
		// Draws over the sound entry's last rectangle. The slider starts at half its width, and a
		// space of 1.5 times its height is kept on the right, the strip that SoundCallFunction
		// treats as the mute toggle.
		Rect originalRect = soundEntry.GetAbsoluteLastRect();
		Rect localRect = originalRect;
		localRect.x = localRect.y = 0.0f;
		GUILayout.BeginArea(localRect);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(originalRect.width*0.5f);
		// When muted, the slider shows 0 without changing the stored volume.
		InfoBoxLayout.DrawSlider(GlobalControl.sound ? Settings.sound_volume : 0.0f, 0.0f, 1.0f);
		
		RectSupplier.GetAbsoluteLastRect(ref lastSoundSliderRect);
		
		// Pressing inside the slider unmutes and locks the root scroll view, so the drag does not
		// scroll it, until the button is released.
		if(Input.GetMouseButtonDown(0) && RectSupplier.MouseInside(lastSoundSliderRect))
		{
			soundSliderMouseDown = true;
			OptionsMenu.root.scrollView.locked = true;
			GlobalControl.sound = true;
		}
		if(soundSliderMouseDown)
		{
			if(Input.GetMouseButtonUp(0))
			{
				soundSliderMouseDown = false;
				OptionsMenu.root.scrollView.locked = false;
			}
			
			// Volume tracks the pointer: with the slider at x 100 and width 200, a pointer at 150
			// gives 0.25; positions outside clamp to 0 or 1.
			Settings.sound_volume = Mathf.Clamp01((Input.mousePosition.x - lastSoundSliderRect.x)/lastSoundSliderRect.width);
		}
		
		GUILayout.Space(originalRect.height*1.5f);
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	private static Texture2D GetSoundIcon()
	{
		if(GlobalControl.sound)
		{
			// A volume of 0.6 gives soundOn2, and exactly 0.25 gives soundOn0, since each test is
			// strict.
			if(Settings.sound_volume > 0.75f)
				return Layout.icon_soundOn3;
			else if(Settings.sound_volume > 0.5f)
				return Layout.icon_soundOn2;
			else if(Settings.sound_volume > 0.25f)
				return Layout.icon_soundOn1;
			return Layout.icon_soundOn0;
		}
		return Layout.icon_soundOff;
	}

	private static void SoundCallFunction(object o)
	{	
		// Toggles mute only for clicks in the right strip: a width of 400 and height of 40 give a
		// threshold of 1 - 60/400 = 0.85, so the rightmost 15% toggles.
		if(soundEntry.GetRelativeClickPosition().x > 1 - (soundEntry.GetAbsoluteLastRect().height*1.5f)/soundEntry.GetAbsoluteLastRect().width)
			GlobalControl.sound = !GlobalControl.sound;
	}

	private static void LayoutCallFunction(object o)
	{
		OptionsMenu.currentOptionsEntry = null;
		GlobalControl.instance.gameObject.AddComponent<AdjustLayout>();
	}

	private static Texture2D GetLanguageIcon()
	{
		return Layout.GetFlagIcon(Language.actualLanguage.name);
	}

	private static void LanguageDrawContentFunction()
	{
		Layout.SetGUIColorWithoutTransperency(Color.yellow);
		InfoBoxLayout.DrawText("Notice: System-Texts are currently only available in english and will be translated in following updates.");
		Layout.SetGUIColorWithoutTransperency(Layout.defaultColor);
		
		foreach(Language language in Language.languages)
		{
			// A language is applied only when scrolling content is clickable, and choosing one
			// closes the menu.
			if(InfoBoxLayout.DrawOptionsButton(language.nativeName,language.flagIcon, false) && UserInputInfo.scrollingContentClickable)
			{
				Language.SetActualLanguage(language.name);
				OptionsMenu.currentOptionsEntry = null;
			}
		}
		
		GUILayout.Space(1);
	}

	private static void TutorialCallFunction(object o)
	{
		OptionsMenu.currentOptionsEntry = null;
		
		// The origin scene is recorded only when entering from outside the tutorial, so restarting
		// it keeps the first return target.
		if(!Tutorial.isTutorialScene)
		{
			Tutorial.originSceneName = Application.loadedLevelName;
			SceneManager.LoadNewScene(Tutorial.sceneName);
		}
		else
			SceneManager.LoadNewScene(Tutorial.sceneName);
	}

	private static void NewsCallFunction(object o)
	{
		OptionsMenu.currentOptionsEntry = null;
		GlobalControl.instance.gameObject.AddComponent<NewsNotification>();
	}

	private static void AboutDrawContentFunction()
	{
		InfoBoxLayout.DrawText(SystemTerm._visit_us_at);
		InfoBoxLayout.DrawLink("http://www.product-site.example/","http://www.product-site.example/");
	}

	private static void VersionInfoDrawContentFunction()
	{
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		InfoBoxLayout.DrawText("Application");
		InfoBoxLayout.DrawText("Core System");
		GUILayout.EndVertical();
		
		GUILayout.BeginVertical();
		InfoBoxLayout.DrawText("v" + DioramaInfo.version);
		InfoBoxLayout.DrawText("v" + CoreInfo.coreVersion);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		// The modules block and its divider are drawn only when a module is listed; names and
		// versions go in parallel columns.
		if(CoreModules.moduleInfos.Count > 0)
		{
			InfoBoxLayout.DrawLine();
			
			InfoBoxLayout.DrawText("Modules:");
			
			InfoBoxLayout.BeginTab();
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			foreach(CoreModuleInfo moduleInfo in CoreModules.moduleInfos)
				InfoBoxLayout.DrawText(moduleInfo.name);
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical();
			foreach(CoreModuleInfo moduleInfo in CoreModules.moduleInfos)
				InfoBoxLayout.DrawText("v" + moduleInfo.version);
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			InfoBoxLayout.EndTab();
		}
	}

	private static void MailCallFunction(object o)
	{
		OptionsMenu.currentOptionsEntry = null;
		GlobalControl.instance.gameObject.AddComponent<SendMail>();
	}

	private static void ResetSettingsCallFunction(object o)
	{
		// Wipes all stored preferences, rebuilds settings and layout from their defaults, and
		// shows the welcome screen.
		PlayerPrefs.DeleteAll();
		Settings.Init();
		Layout.Reset();
		GlobalControl.instanceGameObject.AddComponent<WelcomeScreen>();
		currentOptionsEntry = null;
	}

	/// <summary>
	/// Snapshots the current state with presentationMode forced on and copies it to the clipboard
	/// as a JavaScript assignment of the XML string. It then applies the deserialized copy, so the
	/// app runs exactly what was exported.
	/// </summary>
	private static void CreateStartOptions(object o)
	{
		StartOptionsContainer startOptionsContainer = StartOptions.GetStartOptionsByCurrentState();
		startOptionsContainer.startOptions.presentationMode = true;
		
		string startOptionsString = XMLSupplier.SerializeObject(startOptionsContainer);
		ClipboardSupplier.CopyToClipboard("var startOptions = '" + startOptionsString + "';");	
		
		// create appliable version for direct use
		startOptionsContainer = XMLSupplier.DeserializeObject(startOptionsString,typeof(StartOptionsContainer)) as StartOptionsContainer;
		StartOptions.SetStartOptions(startOptionsContainer.startOptions);
	}
}
