/*
 * One variant of a term: a title, ordered paragraphs and a list of diorama and scene appearances
 * that decides where the variant is used. Paragraph getters take an id or an index. An id resolves
 * to an index through GetIndexByID, and a missing id gives -1, which CheckIfParagraphExists
 * rejects. Every lookup miss therefore falls back to empty text, type TEXT or a 1x1 texture
 * instead of throwing. Paragraph order is kept in the saved ind attribute: PrepareForSaving writes
 * it and SortParagraphsByIndex reads it back.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class LanguageTermContent
{
	private static LanguageTermContent _emptyContent;
	/// <summary>
	/// Shared empty content, compared by reference in LanguageTerm.
	/// </summary>
	public static LanguageTermContent emptyContent{
		get{ 
			if(_emptyContent == null) _emptyContent = new LanguageTermContent();
			return _emptyContent;
		}
	}

	/// <summary>
	/// In English, a content needs editing when any paragraph text starts with '#', when it is
	/// unpublished, or when its title starts with '#'. In other languages, it needs editing when
	/// any paragraph or the title carries a needsEditing flag. It reads Language.actualLanguage.
	/// </summary>
	public bool RecalculateNeedsEditing(){
		needsEditing = false;

		if(paragraphs != null){
			if(Language.actualLanguage.name == Language.ENGLISH){
				foreach (LanguageParagraph paragraph in paragraphs) {
					if(paragraph.text != null && paragraph.text.StartsWith("#")) needsEditing = true;
				}
				if(!published) needsEditing = true;
			}else foreach (LanguageParagraph paragraph in paragraphs) {
				if(paragraph.needsEditing) needsEditing = true;
			}
		}else{ // paragraphs == null
			if(Language.actualLanguage.name == Language.ENGLISH && !published)needsEditing = true;
		}

		if (Language.actualLanguage.name == Language.ENGLISH) {
			if(!string.IsNullOrEmpty(title) && title.StartsWith("#"))
				needsEditing = true;
		} else {
			if(titleNeedsEditing)
				needsEditing = true;
		}

		return needsEditing;
	}

	/// <summary>
	/// With a null scene, any appearance for the diorama matches.
	/// </summary>
	public bool ContainsAppearance(string diorama, string scene = null){
		if(appearances == null)return false;
		foreach(LanguageTermAppearance appearance in appearances){
			if(appearance.diorama == diorama){
				if(scene == null) return true;
				if(appearance.ContainsScene(scene)) return true;
			}
		}
		return false;
	}

	public LanguageTermAppearance GetFirstApperiance (string diorama){
		if(appearances == null)return null;
		foreach(LanguageTermAppearance appearance in appearances){
			if(appearance.diorama == diorama){
				return appearance;
			}
		}
		return null;
	}

	/// <summary>
	/// Adds the current scene to every appearance of the current diorama. If there is none, it
	/// appends a new appearance holding just that scene.
	/// </summary>
	public void AddCurrentSceneToAppereances () {
		bool added = false;
		if(appearances == null) appearances = new LanguageTermAppearance[0];
		foreach (LanguageTermAppearance appearance in appearances) {
			if(appearance.diorama == DioramaInfo.dioramaName){
				added = true;
				appearance.AddScene(SceneManager.actualScene);
			}
		}
		if(!added){
			Array.Resize(ref appearances, appearances.Length + 1);
			appearances[appearances.Length - 1] = new LanguageTermAppearance(){diorama = DioramaInfo.dioramaName, scenes = new string[]{SceneManager.actualScene}};
		}
	}

	/// <summary>
	/// Places each paragraph at its index slot. Example: [A ind 2, B ind 0, C ind 1] becomes [B, C,
	/// A]. An index of -1, or one at least the length, logs an error and keeps the old order. Two
	/// paragraphs with the same index leave the later one in that slot and another slot null.
	/// </summary>
	public void SortParagraphsByIndex(){
		if(paragraphs != null){
			LanguageParagraph[] sortedParagraphs = new LanguageParagraph[paragraphs.Length];
			foreach (LanguageParagraph paragraph in paragraphs) {
				if(paragraph.index != -1 && paragraph.index < paragraphs.Length){
					sortedParagraphs[paragraph.index] = paragraph;
				}else{
					Debugger.LogError("Paragraph has wrong index (" + paragraph.index + "). sorting cancled.)");
					return;
				}
			}
			paragraphs = sortedParagraphs;
		}
	}

	/// <summary>
	/// Returns the position of the first paragraph with that id, or -1.
	/// </summary>
	public int GetIndexByID (string id) {
		if(paragraphs != null){
			for (int i = 0; i < paragraphs.Length; i++) {
				if(paragraphs[i].id == id){
					return i;
				}
			}
		}
		Debugger.LogLow("no entry found with id = '" + id + "' in languageContent '" + name + "'.");
		return -1;
	}

	/// <summary>
	/// The valid range is 0 to Length - 1. A null paragraphs array counts as missing without a log.
	/// </summary>
	private bool CheckIfParagraphExists (int paragraphIndex) {
		if(paragraphs == null)return false;
		if(paragraphIndex < paragraphs.Length && paragraphIndex > -1)return true;
		Debugger.LogLow("LanguageTerm " + name + ", paragraphIndex " + paragraphIndex + " not found, paragraphs.Length = " + paragraphs.Length);
		return false;
	}

	public LanguageParagraph GetParagraphAt (int paragraphIndex) {
		if(CheckIfParagraphExists(paragraphIndex)){
			return paragraphs[paragraphIndex];
		}
		return LanguageParagraph.emptyParagraph;
	}

	public LanguageParagraph GetParagraphByID (string id) {
		return GetParagraphAt(GetIndexByID(id));
	}

	public ParagraphType GetParagraphType (string id) {
		return GetParagraphType(GetIndexByID(id));
	}

	public ParagraphType GetParagraphType (int paragraphIndex) {
		if(CheckIfParagraphExists(paragraphIndex)){
			return paragraphs[paragraphIndex].type;
		}
		Debugger.LogLow("No paragraph found, returning type: TEXT");
		return ParagraphType.TEXT;
	}

	public string GetParagraphText (string id) {
		return GetParagraphText(GetIndexByID(id));
	}

	/// <summary>
	/// A null text becomes '' so callers never get null.
	/// </summary>
	public string GetParagraphText (int paragraphIndex) {
		if(CheckIfParagraphExists(paragraphIndex)){
			tmpText = paragraphs[paragraphIndex].text;
			if(tmpText == null){
				Debugger.LogMedium("Paragraph-type is null, returning ''");
				return string.Empty;
			}
			return tmpText;
		}
		Debugger.LogLow("No paragraph found, returning text: ''");
		return string.Empty;
	}

	public string GetParagraphUrl(string id) {
		return GetParagraphUrl(GetIndexByID(id));
	}

	public string GetParagraphUrl(int paragraphIndex) {
		if(CheckIfParagraphExists(paragraphIndex)){
			tmpText = paragraphs[paragraphIndex].url;
			if(tmpText == null){
				Debugger.LogMedium("Paragraph-url is null, returning ''");
				return string.Empty;
			}
			return tmpText;
		}
		Debugger.LogLow("No paragraph found, returning url: ''");
		return string.Empty;
	}

	public string GetParagraphPath(string id) {
		return GetParagraphPath(GetIndexByID(id));
	}

	public string GetParagraphPath(int paragraphIndex) {
		if(CheckIfParagraphExists(paragraphIndex)){
			tmpText = paragraphs[paragraphIndex].path;
			if(tmpText == null){
				Debugger.LogMedium("Paragraph-path is null, returning ''");
				return string.Empty;
			}
			return tmpText;
		}
		Debugger.LogLow("No paragraph found, returning path: ''");
		return string.Empty;
	}

	public string GetParagraphEvent(string id) {
		return GetParagraphEvent(GetIndexByID(id));
	}

	public string GetParagraphEvent(int paragraphIndex) {
		if(CheckIfParagraphExists(paragraphIndex)){
			tmpText = paragraphs[paragraphIndex].eventName;
			if(tmpText == null){
				Debugger.LogMedium("Paragraph-eventName is null, returning ''");
				return string.Empty;
			}
			return tmpText;
		}
		Debugger.LogLow("No paragraph found, returning eventName: ''");
		return string.Empty;
	}

	public Texture2D GetParagraphPicture(string id) {
		return GetParagraphPicture(GetIndexByID(id));
	}

	/// <summary>
	/// A missing paragraph yields a fresh 1x1 texture. An existing paragraph that isn't PICTURE
	/// yields null from GetPicture.
	/// </summary>
	public Texture2D GetParagraphPicture(int paragraphIndex) {
		if(CheckIfParagraphExists(paragraphIndex)){
			return paragraphs[paragraphIndex].GetPicture();
		}
		Debugger.LogLow("No paragraph found, returning empty picutre");
		return new Texture2D(1,1);
	}

	/// <summary>
	/// Writes each paragraph's array position into index, so SortParagraphsByIndex restores this
	/// order after loading.
	/// </summary>
	public void PrepareForSaving(){
		if(paragraphs != null){
			for (int i = 0; i < paragraphs.Length; i++) {
				paragraphs[i].index = i;
			}
		}
	}

	/// <summary>
	/// Deep copy of paragraphs and appearances. The shared emptyParagraph stays shared, null
	/// appearances become an empty array, and isCoreContent is not copied.
	/// </summary>
	public LanguageTermContent CreateClone(){
		LanguageTermContent clone = new LanguageTermContent();
		clone.name = name;
		clone.title = title;
		clone.titleNeedsEditing = titleNeedsEditing;
		clone.needsEditing = needsEditing;
		clone.modified = modified;
		clone.published = published;
		if(paragraphs != null){
			clone.paragraphs = new LanguageParagraph[paragraphs.Length];
			for (int i = 0; i < paragraphs.Length; i++) {
				clone.paragraphs[i] = paragraphs[i] == LanguageParagraph.emptyParagraph ? LanguageParagraph.emptyParagraph : paragraphs[i].CreateClone();
			}
		}

		int length = appearances == null ? 0 : appearances.Length;
		clone.appearances = new LanguageTermAppearance[length];
		for (int i = 0; i < length; i++) {
			clone.appearances[i] = appearances[i].CreateClone();
		}

		return clone;
	}

	/// <summary>
	/// Static scratch value for the string getters, shared by all instances.
	/// </summary>
	private static string tmpText;

	[XmlAttribute("name")]
	public string name;
	[XmlAttribute("title")]
	public string title;
	[XmlElement("Appearance")]
	public LanguageTermAppearance[] appearances = new LanguageTermAppearance[0];
	[XmlElement("Paragraph")]
	public LanguageParagraph[] paragraphs = new LanguageParagraph[0];

	[XmlIgnoreAttribute]
	public bool isCoreContent;
	[XmlIgnoreAttribute]
	public bool needsEditing;

	[XmlAttribute("titleNeedsEditing")]
	public bool titleNeedsEditing;

	[XmlAttribute("modified")]
	public string modified;
	/// <summary>
	/// Read by the English needs-editing check, where unpublished content needs editing.
	/// </summary>
	[XmlAttribute("published")]
	public bool published;
}
