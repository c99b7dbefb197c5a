/*
 * Loads localized term data from XML text assets into two static arrays, diorama languages and
 * core languages, picks the active pair and answers term lookups against it. LoadLanguages runs
 * once: it deserializes the data, links each term back to its language, sorts languages and
 * paragraphs, and then calls SetActualLanguage. Later lookups through GetLanguageTerm read
 * actualLanguage first and fall back to actualCoreLanguage. Switching language refreshes system
 * strings, text objects, scene term links and layout alignments. The CheckForRightToLeft helpers
 * hand back reshaped clones so the stored terms keep their source text, and the dump methods
 * renumber paragraphs before serializing to the clipboard.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;

public class Language
{
	public const string ENGLISH = "english";
	public const string GERMAN = "german";
	public const string GREEK = "greek";
	public const string ITALIAN = "italian";
	public const string SPANISH = "spanish";
	public const string FRENCH = "french";
	public const string DUTCH = "dutch";
	public const string UKRAINIAN = "ukrainian";
	public const string POLISH = "polish";
	public const string HUNGARIAN = "hungarian";
	public const string ROMANIAN = "romanian";
	public const string ARABIC = "arabic";
	public const string RUSSIAN = "russian";
	public const string TURKISH = "turkish";
	public const string UNIVERSAL = "universal";

	public static Language[] languages;
	public static Language[] coreLanguages;

	public static Language actualLanguage;
	public static Language actualCoreLanguage;

	/// <summary>
	/// Display order for languages. SortLanguages keeps only the names listed here, so a loaded
	/// language whose name is missing from this array, UNIVERSAL included, is removed from
	/// languages.
	/// </summary>
	public static readonly string[] universalLanguageOrder = {
		ENGLISH, 
		ARABIC,
		GERMAN,
		GREEK,
		SPANISH,
		FRENCH,
		ITALIAN,
		HUNGARIAN,
		DUTCH,
		POLISH,
		RUSSIAN,
		UKRAINIAN,
		ROMANIAN,
		TURKISH
	};

	/// <summary>
	/// Set at the end of LoadLanguages, so later calls return at once.
	/// </summary>
	public static bool languagesLoaded = false;
	/// <summary>
	/// True only when the active diorama language is named ARABIC. It dereferences actualLanguage,
	/// so it throws if read before a language is set.
	/// </summary>
	public static bool isRightToLeft{
		get{ return actualLanguage.name == ARABIC;}
	}
	public static LanguageTerm[] universalCoreTerms;
	/// <summary>
	/// Raw XML text of the three loaded assets, kept after LoadLanguages.
	/// </summary>
	public static string xmlContent_core_data_universal, xmlContent_core_data, xmlContent_diorama;

	/// <summary>
	/// Rebuilds languages in universalLanguageOrder. It collects the loaded names, walks the order
	/// list keeping names that are present, then matches each kept name back to its Language
	/// object. Only the diorama array is reordered. Example: loaded [french, english, latin]
	/// becomes [english, french].
	/// </summary>
	private static void SortLanguages(){
		List<string> orderedLanguagesTmp = new List<string>();
		string[] actualLanguagesString = new string[languages.Length];
		for (int i = 0; i < languages.Length; i++) {
			actualLanguagesString[i] = languages[i].name;
		}
		foreach (string language in universalLanguageOrder) {
			if((Array.IndexOf(actualLanguagesString, language) != -1))orderedLanguagesTmp.Add(language);
		}
		Language[] orderedLanguages = new Language[orderedLanguagesTmp.Count];
		for (int i = 0; i < orderedLanguagesTmp.Count; i++) {
			// If two languages share a name, the last one in the old array fills the slot.
			foreach (Language l in Language.languages) {
				if(l.name == orderedLanguagesTmp[i])orderedLanguages[i] = l;
			}
		}
		Language.languages = orderedLanguages;
	}
	public static void LoadLanguages(){
		if(languagesLoaded)return;
		Debugger.LogMedium("loading languages...");
		// The "as" cast yields null for a missing asset, and reading .text then throws.
		xmlContent_core_data_universal = (ResourceSupplier.LoadResource("core/language/core_data_universal", typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset).text;
		xmlContent_core_data = (ResourceSupplier.LoadResource("core/language/core_data", typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset).text;
		xmlContent_diorama = (ResourceSupplier.LoadResource("language/cancer", typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset).text;

		// The universal core asset holds a single Language, whose terms go straight to
		// UniversalCoreLanguageData. The other two assets each hold a LanguageContainer.
		UniversalCoreLanguageData.SetData((XMLSupplier.DeserializeObject(xmlContent_core_data_universal, typeof(Language)) as Language).terms);
		coreLanguages = (XMLSupplier.DeserializeObject(xmlContent_core_data, typeof(LanguageContainer)) as LanguageContainer).languages;
		languages = (XMLSupplier.DeserializeObject(xmlContent_diorama, typeof(LanguageContainer)) as LanguageContainer).languages;

		// Empty arrays replace a missing list so the loops and Length logs below can run.
		if(coreLanguages == null)coreLanguages = new Language[0];
		if(Language.languages == null)Language.languages = new Language[0];
		Debugger.LogMedium(coreLanguages.Length + " core-languages loaded");
		Debugger.LogMedium(Language.languages.Length + " diorama-languages loaded");

		// isCoreTerm must be set before IdentifySceneRelatedContent, because that flag makes a
		// core term take its first content instead of searching by diorama and scene.
		foreach (Language language in coreLanguages)	{
			foreach (LanguageTerm term in language.terms){
				term.isCoreTerm = true;
				term.IdentifySceneRelatedContent();
			}
		}
		// set language reference for core terms only
		foreach (Language lang in coreLanguages){
			foreach (LanguageTerm term in lang.terms){
				term.language = lang;
			}
		}

		// Diorama terms only get their back reference here. Their scene content is resolved on
		// each GetTerm call.
		foreach (Language lang in Language.languages){
			if(lang.terms != null)
			{
				foreach (LanguageTerm term in lang.terms){
					term.language = lang;
				}
			}
		}



		// Sorting only reorders the languages array, so the term back references set above stay
		// valid.
		SortLanguages();
		 		
		foreach (Language language in coreLanguages){
			language.SortParagraphsByIndex();
		}



		foreach (Language language in Language.languages){
			language.SortParagraphsByIndex();
		}
		
		// DioramaInfo.startLanguage is read by reflection. When it is absent, the first language
		// after sorting becomes active, so at least one diorama language must exist here.
		object startLanguage = ClassSupplier.GetStaticFieldOfClass("DioramaInfo", "startLanguage");
		if(startLanguage != null){
			Language.SetActualLanguage(startLanguage.ToString());
		}else{
			Language.SetActualLanguage(Language.languages[0].name);
		}
		languagesLoaded = true;
	}

	/// <summary>
	/// Merges one Language from XML into the core or diorama set. A language with the same name
	/// replaces the old entry in place. A new name grows the array by one and writes it back to the
	/// static field, since Array.Resize makes a new array. The terms are then flagged, given their
	/// scene content and linked to the loaded object.
	/// </summary>
	public static void LoadExternalLanguage (string languageString, bool isCoreLanguage){
		Language loadedLanguage = XMLSupplier.DeserializeObject(languageString, typeof(Language)) as Language;
		bool existing = false;
		Language[] languageSet = isCoreLanguage ? coreLanguages : Language.languages;
		for (int i = 0; i < languageSet.Length; i++) {
			if(languageSet[i].name.Equals(loadedLanguage.name)){
				existing = true;	
				languageSet[i] = loadedLanguage;
				break;
			}
		}
		if(!existing){
			Array.Resize(ref languageSet, languageSet.Length + 1);
			languageSet[languageSet.Length - 1] = loadedLanguage;
			if(isCoreLanguage){
				coreLanguages = languageSet;
			}else{
				Language.languages = languageSet;
			}
			SortLanguages();
		}

		// Guards against a null terms array before the loop below.
		if(loadedLanguage.terms == null)loadedLanguage.terms = new LanguageTerm[0];

		loadedLanguage.SortParagraphsByIndex();

		foreach (LanguageTerm term in loadedLanguage.terms){
			term.isCoreTerm = isCoreLanguage;
			term.IdentifySceneRelatedContent();
			term.language = loadedLanguage;
		}
	}

	/// <summary>
	/// Finds the diorama language by exact name. The core language of the same name becomes
	/// actualCoreLanguage, or else coreLanguages[0], so coreLanguages must not be empty. When no
	/// diorama language matches, it returns null and changes nothing. Example: "german" with core
	/// data only in english pairs the german diorama terms with the english core terms.
	/// </summary>
	public static Language SetActualLanguage(string languageName){
		foreach (Language l in Language.languages) {
			if(l.name == languageName){
				actualLanguage = l;
				actualCoreLanguage = coreLanguages[0];
				foreach (Language cl in coreLanguages) {
					if(cl.name == languageName) actualCoreLanguage = cl;
				}
				// In term-editor mode the needs-editing flags are recomputed. Those checks read
				// actualLanguage.name, which is why actualLanguage is assigned first.
				if(CoreModules.termEditor){
					actualCoreLanguage.RecalculateNeedsEditing();
					actualLanguage.RecalculateNeedsEditing();
				}
				RefreshAllTexts();
				Layout.UpdateAlignments();
				return l;
			}
		}
		return null;
	}

	/// <summary>
	/// System strings come from the core_system term, then all text objects refresh, then scene
	/// term links.
	/// </summary>
	public static void RefreshAllTexts(){
		SystemTerm.UpdateStrings(GetLanguageTerm("core_system"));
		TextObject.RefreshAllTexts();
		UpdateSceneTermLinks();
	}

	/// <summary>
	/// Dimension 0 of sceneStructure is the outer index and dimension 1 the inner one. Empty cells
	/// are null and are skipped.
	/// </summary>
	public static void UpdateSceneTermLinks(){
		SceneTermLink[,] links = DioramaInfo.sceneStructure;
		int rows = links.GetLength(1);
		for (int c = links.GetLength(0), i = 0; i < c; i++) {
			for (int r = 0; r < rows; r++) {
				if(links[i,r] != null) links[i,r].UptateTerm();
			}
		}
	}

	/// <summary>
	/// Search order is the active diorama language, then the active core language. A miss returns
	/// the shared emptyTerm, which callers compare by reference. A null or empty id returns
	/// emptyTerm without any search.
	/// </summary>
	public static LanguageTerm GetLanguageTerm (string xmlID){
		if(xmlID == null || xmlID == string.Empty){
			Debugger.LogHigh("cant find LanguageTerm because xmlID is " + (xmlID == null ? "null" : "''") + "; returning empty term");
			return LanguageTerm.emptyTerm;
		}
		LanguageTerm languageTerm = actualLanguage.GetTerm(xmlID);
		if(languageTerm == LanguageTerm.emptyTerm){
			languageTerm = actualCoreLanguage.GetTerm(xmlID);
			if(languageTerm == LanguageTerm.emptyTerm){
				Debugger.LogLow("LanguageTerm '" + xmlID + "' not found");
			}
		}

		// With Settings.autoAddAppereancesToTerms on, a found non-core term records the current
		// scene in its scene-related content in every diorama language.
		if(Settings.autoAddAppereancesToTerms && !languageTerm.isCoreTerm && languageTerm != LanguageTerm.emptyTerm){
			foreach (Language language in languages) {
				LanguageTerm lt = language.GetTerm(xmlID);
				lt.IdentifySceneRelatedContent();
				lt.sceneRelatedContent.AddCurrentSceneToAppereances();
			}
			Debugger.LogMedium("Added Apperance 'cancer', '" + SceneManager.actualScene + "' to term '" + languageTerm.name + "'.");
		}

		return languageTerm;
	}

	/// <summary>
	/// Renumbers each paragraph index to its array position in both sets, so the saved ind
	/// attributes match the current order.
	/// </summary>
	public static void PrepareLanguagesForSaving(){
		foreach (Language l in coreLanguages)
			l.PrepareForSaving();
		
		foreach (Language l in languages)
			l.PrepareForSaving();
	}

	public static void CreateDioramaDump(){
		PrepareLanguagesForSaving();
		ClipboardSupplier.CopyToClipboard(XMLSupplier.SerializeObject(new LanguageContainer(){languages = Language.languages}));
	}

	public static void CreateCoreDump(){
		PrepareLanguagesForSaving();
		ClipboardSupplier.CopyToClipboard(XMLSupplier.SerializeObject(new LanguageContainer(){languages = coreLanguages}));
	}

	/// <summary>
	/// Fetched from Layout on first read and cached per language. As a read-only property, it is
	/// left out by XmlSerializer.
	/// </summary>
	public UnityEngine.Texture2D flagIcon{
		get{
			if(_flagIcon == null){ 
                _flagIcon = Layout.GetFlagIcon(name);
			}
			return _flagIcon;
		}
	}
	UnityEngine.Texture2D _flagIcon; 

	/// <summary>
	/// Replaces the caller's reference with a reshaped clone and leaves the stored term intact;
	/// emptyTerm is left as is. The width argument is an approximate character count, titleWidth /
	/// (fontSize * 0.6). For example, 300 / (20 * 0.6) = 25.
	/// </summary>
	public static void CheckForRightToLeftTitleAsText(ref LanguageTerm languageTerm, float titleWidth, UnityEngine.GUIStyle style){
		if(languageTerm != LanguageTerm.emptyTerm){
			languageTerm = languageTerm.CreateClone();
			languageTerm.title = RTL.GetText(languageTerm.title, true, false, (int) (titleWidth / (style.fontSize * 0.6f)), true);	
		}
	}

	/// <summary>
	/// Same as above, with int.MaxValue as the width argument.
	/// </summary>
	public static void CheckForRightToLeftTitleAsText(ref LanguageTerm languageTerm){
		if(languageTerm != LanguageTerm.emptyTerm){
			languageTerm = languageTerm.CreateClone();
			languageTerm.title = RTL.GetText(languageTerm.title, true, false, int.MaxValue, true);	
		}
	}

	/// <summary>
	/// -1 marks both widths as unset, which gives int.MaxValue widths.
	/// </summary>
	public static void CheckForRightToLeftText (ref LanguageTerm languageTerm){
		CheckForRightToLeftText(ref languageTerm, -1, -1, false);
	}

	public static void CheckForRightToLeftText (ref LanguageTerm languageTerm, float textFieldWidth){
		CheckForRightToLeftText(ref languageTerm, textFieldWidth, textFieldWidth, false);
	}

	/// <summary>
	/// Clones the term, then reshapes its title and every paragraph text in every content. A width
	/// of -1 means no width. For a positive textFieldWidth, each paragraph's width comes from the
	/// font size of its type (headline, link or other text), in the fullscreen or normal style.
	/// Example: textFieldWidth 400 with a text fontSize of 20, not fullscreen, gives 400 / (20 *
	/// 0.6) = 33. A textFieldWidth that is neither -1 nor positive keeps width 1.
	/// </summary>
	public static void CheckForRightToLeftText(ref LanguageTerm languageTerm, float titleWidth, float textFieldWidth, bool fullScreen){
		if(languageTerm != LanguageTerm.emptyTerm){
			languageTerm = languageTerm.CreateClone();
			int width = textFieldWidth == -1 ? int.MaxValue : 1;//set to 1, because else inner aschii-code(from RTL-Lib) crashes, because it needs more then one characterised text
			float font_rtl_multiplier = 0.6f;//RTL-Tool replaces characters not like they are drawn, so a little correction is needed

			languageTerm.title = RTL.GetText(languageTerm.title, true, false, titleWidth == -1 ? int.MaxValue : (int) (titleWidth / (Layout.infobox_style_headline.fontSize * font_rtl_multiplier)), true);
			foreach (LanguageTermContent content in languageTerm.contents) {
				if(content != LanguageTermContent.emptyContent){
					foreach (LanguageParagraph paragraph in content.paragraphs) {
						if(paragraph != LanguageParagraph.emptyParagraph){
							
							//ATTENTION: At line breaks some Characters are missing, so you should give some extra space in the width parameter
							if(textFieldWidth > 0){
								switch (paragraph.type) {
								default:
									width = (int) (textFieldWidth / (fullScreen ? Layout.global_style_text_fullscreen.fontSize * font_rtl_multiplier : Layout.global_style_text.fontSize * font_rtl_multiplier));
									break;
								case ParagraphType.HEADLINE:
									width = (int) (textFieldWidth / (fullScreen ? Layout.global_style_headline_fullscreen.fontSize * font_rtl_multiplier : Layout.global_style_headline.fontSize * font_rtl_multiplier));
									break;
								case ParagraphType.WEB_LINK:
								case ParagraphType.EVENT_LINK:
									width = (int) (textFieldWidth / (fullScreen ? Layout.global_style_link_fullscreen.fontSize * font_rtl_multiplier : Layout.global_style_link.fontSize * font_rtl_multiplier));
									break;
								}
							}
							paragraph.text = RTL.GetText(paragraph.text, true, false, width, true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Every term is recomputed with no early exit, so all flags are fresh. The result is true if
	/// any term needs editing.
	/// </summary>
	public bool RecalculateNeedsEditing(){
		needsEditing = false;

		if(terms != null)	foreach (LanguageTerm term in terms) {
			if(term.RecalculateNeedsEditing()) needsEditing = true;
		}

		return needsEditing;
	}

	[XmlAttribute("name")]
	public string name;
	[XmlAttribute("nativeName")]
	public string nativeName;
	[XmlElement("Term")]
	public LanguageTerm[] terms = new LanguageTerm[0];
	
	/// <summary>
	/// Computed by RecalculateNeedsEditing and never saved.
	/// </summary>
	[XmlIgnore]
	public bool needsEditing;

	/// <summary>
	/// Linear search by term name. Each hit re-runs IdentifySceneRelatedContent, so the returned
	/// term's scene content follows the current diorama and scene. A miss, or a null terms array,
	/// returns emptyTerm.
	/// </summary>
	public LanguageTerm GetTerm(string xmlID){
		if(terms != null){
			foreach(LanguageTerm term in terms){
				if(term.name == xmlID) {
					term.IdentifySceneRelatedContent();
					return term;
				}
			}
		}
		return LanguageTerm.emptyTerm;
	}

	public void PrepareForSaving(){
		if(terms != null){
			for (int terms_i = 0; terms_i < terms.Length; terms_i++) {
				terms[terms_i].PrepareForSaving();
			}
		}
	}

	/// <summary>
	/// A null terms array is skipped. Each term sorts its contents' paragraphs by their saved
	/// index.
	/// </summary>
	public void SortParagraphsByIndex(){
		if(terms != null){
			foreach (LanguageTerm term in terms) {
				term.SortParagraphsByIndex();
			}
		}
	}
}
