/*
 * Tests that drive the app frame by frame through the Engine and Host helpers. Each test first
 * calls Engine.Fresh to reset state, then boots or loads scenes and advances frames with
 * Host.Frame or RunFrames. It then checks the GUI controls recorded in Host.Controls together with
 * static engine state. Engine.Fresh also returns a directory that the file test writes into.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootShowsLoadingThenTheGrowthSceneWithItsInfoBoxNavigatorAndWidgets()
	{
		Engine.Fresh();
		// A single frame in the loading scene is enough for the "Loading..." text to be drawn
		// before Engine.Boot moves on to the growth scene.
		Host.LoadScene(SceneManager.loadingSceneName);
		Host.Frame();
		Assert.True(Engine.Shows("Loading..."));

		Engine.Boot();

		Assert.Equal(DioramaInfo.SCENE_GROWTH, Application.loadedLevelName);
		Assert.Contains(Host.Controls, r => r.kind == "RepeatButton" && r.style == "headline" && r.text == "Tumour growth");
		Assert.True(Engine.Shows("How a tumour grows"));
		Assert.Contains(Host.Controls, r => r.kind == "Label" && r.style == "text" && r.text == "Tumour growth");
		Assert.True(Engine.Shows("Micronutrient level"));
		Assert.True(Engine.Shows("Cellular medicine"));
		foreach (string button in new[] { "restart", "play", "fastForward", "markerAll", "sceneSelection", "options" })
			Assert.Contains(Host.Controls, r => r.style == button);
		Assert.NotNull(Camera.main);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ExternalStartLoadsTheCoreWithoutTheFrameworkUI()
	{
		Engine.Fresh();
		// The scene builder is replaced so the loaded scene holds only an ExternalCoreStarter. The
		// three frames give it time to load languages, layout styles and modules.
		Host.sceneBuilder = name => new GameObject("Core").AddComponent<ExternalCoreStarter>();
		Host.LoadScene("external_exhibit");
		Host.RunFrames(3);

		Assert.True(Language.languagesLoaded);
		Assert.Equal("english", Language.actualLanguage.name);
		Assert.NotNull(Layout.global_style_text);
		Assert.Contains(CoreModules.moduleInfos, m => m.name == SocialLinkControl.moduleName);
		// With no info box and no recorded controls, the framework UI was never created.
		Assert.Null(MainInfoBox.instance);
		Assert.Empty(Host.Controls);
	}

	[Fact]
	public void LanguageSwitchRefreshesEveryTextAndAnUnknownNameChangesNothing()
	{
		Engine.Fresh();
		Engine.Boot();

		// SetActualLanguage returns the language it switched to. Two frames are needed before the
		// drawn headline and SystemTerm texts show the new language.
		Assert.Equal("german", Language.SetActualLanguage("german").name);
		Host.RunFrames(2);
		Assert.Equal("Laden", SystemTerm._loading);
		Assert.Contains(Host.Controls, r => r.style == "headline" && r.text == "Tumorwachstum");

		// An unknown name returns null and leaves the current language active.
		Assert.Null(Language.SetActualLanguage("klingon"));
		Assert.Equal("german", Language.actualLanguage.name);

		// This inline language defines only the growth scene term, which is enough for the title
		// lookup below.
		Language.LoadExternalLanguage("<Language name=\"dutch\" nativeName=\"Nederlands\"><Term name=\"scene_cancer_growth\" title=\"Tumorgroei\"><Content name=\"default\" /></Term></Language>", false);
		Language.SetActualLanguage("dutch");
		Assert.Equal("Tumorgroei", Language.GetLanguageTerm(DioramaInfo.SCENE_GROWTH).title);

		// The dump goes to the system copy buffer and contains the titles of every loaded
		// language, here both Dutch and German.
		Language.CreateDioramaDump();
		Assert.Contains("Tumorgroei", GUIUtility.systemCopyBuffer);
		Assert.Contains("Tumorwachstum", GUIUtility.systemCopyBuffer);
	}

	[Fact]
	public void LayoutFontSizesFollowTheScreenDpiAndTheUserSize()
	{
		Engine.Fresh();
		Layout.Init();
		Layout.UpdateSizes();
		int at96 = Layout.global_style_text.fontSize;
		Assert.True(at96 > 0);

		Engine.Fresh();
		// 192 DPI is twice 96, so the font size should double within one point of rounding. For
		// example, 14 at 96 DPI allows 27 to 29.
		System.Environment.SetEnvironmentVariable("UNITY_SCREEN_DPI", "192");
		Engine.Restart();
		Layout.Init();
		Layout.UpdateSizes();
		Assert.InRange(Layout.global_style_text.fontSize, 2 * at96 - 1, 2 * at96 + 1);

		// The largest user multiplier is saved and read back after a restart, so the size must
		// exceed the doubled DPI size.
		Settings.layout_textSize = Layout.userFontSizeMultiplicatorMax;
		Settings.SaveSettings();
		Engine.Restart();
		Settings.Init();
		Layout.Init();
		Layout.UpdateSizes();
		Assert.True(Layout.global_style_text.fontSize > 2 * at96);
		System.Environment.SetEnvironmentVariable("UNITY_SCREEN_DPI", null);
	}

	[Fact]
	public void SavedTextFileLoadsBackThroughTheFileLoader()
	{
		string dir = Engine.Fresh();
		VersionEntries entries = new VersionEntries();
		entries.entries = new[] { new VersionEntry { id = "cancer", version = "2.4" } };
		string path = Path.Combine(dir, "versions.xml");
		IOSupplier.SaveLocalTextFile(path, XMLSupplier.SerializeObject(entries));

		VersionEntries loaded = null;
		// Loading is asynchronous: the callback fills loaded only after the two frames that
		// follow.
		IOSupplier.LoadLocalFile(path, www => loaded = XMLSupplier.DeserializeObject(www.text, typeof(VersionEntries)) as VersionEntries);
		Host.RunFrames(2);

		Assert.Equal("2.4", loaded.entries[0].version);
		// After loading, the temporary loader object, named after the file URL, no longer exists.
		Assert.Null(GameObject.Find("file loader: file://" + path));
	}

	[Fact]
	public void ModulesAreFoundByNameAndInstantiated()
	{
		Engine.Fresh();
		Engine.Boot();

		Assert.Contains(CoreModules.moduleInfos, m => m.name == "Social Link" && m.version == "2.0");
		Assert.NotNull(SocialLinkControl.instance);
		// Module instances are placed under a parent object named "_modules".
		Assert.Equal("_modules", SocialLinkControl.instance.transform.parent.name);
		Assert.Equal(3, SocialLinkControl.instance.logos.Length);
	}
}
