/// <summary>
/// The language independent data of the core (core/language/core_data_universal). Its term 'core_system'
/// holds one paragraph per value, found by the paragraph's id.
/// </summary>
public static class UniversalCoreLanguageData
{
	private const string defaultListElementIcon = "\u2022";

	/// <summary>
	/// The bullet in front of a list element (paragraph 'list_element_icon')
	/// </summary>
	public static string listElementIcon = defaultListElementIcon;

	public static void SetData(LanguageTerm[] terms){
		// A null array is stored as empty so that the loop in GetParagraphText never meets a null
		// array.
		Language.universalCoreTerms = terms == null ? new LanguageTerm[0] : terms;
		listElementIcon = GetParagraphText("core_system", "list_element_icon", defaultListElementIcon);
	}

	private static string GetParagraphText(string termName, string paragraphID, string defaultText){
		foreach (LanguageTerm term in Language.universalCoreTerms) {
			if(term.name == termName && term.contents != null){
				foreach (LanguageTermContent content in term.contents) {
					if(content.paragraphs == null) continue;
					foreach (LanguageParagraph paragraph in content.paragraphs) {
						// An empty text does not count: the search goes on, and the default is
						// returned if no other paragraph matches.
						if(paragraph.id == paragraphID && !string.IsNullOrEmpty(paragraph.text)) return paragraph.text;
					}
				}
			}
		}
		return defaultText;
	}
}
