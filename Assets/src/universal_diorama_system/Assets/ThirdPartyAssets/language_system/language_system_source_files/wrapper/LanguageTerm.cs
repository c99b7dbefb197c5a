/*
 * One named, translatable term with a title and several contents, one of which is chosen per
 * diorama and scene as sceneRelatedContent. The paragraph getters all read that chosen content, so
 * IdentifySceneRelatedContent, which Language.GetTerm runs, must come before them. Core terms
 * always use their first content. Clone and restore let a term be edited on a copy and written
 * back.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class LanguageTerm
{
	[XmlAttribute("name")]
	public string name;
	[XmlAttribute("title")]
	public string title;
	[XmlElement("Content")]
	public LanguageTermContent[] contents = new LanguageTermContent[0];
	
	/// <summary>
	/// Set by Language while loading; it decides how the scene content is picked.
	/// </summary>
	[XmlIgnoreAttribute]
	public bool isCoreTerm;
	[XmlIgnoreAttribute]
	public bool needsEditing;
	/// <summary>
	/// Back reference set by Language and never saved.
	/// </summary>
	[XmlIgnoreAttribute]
	public Language language;

	[XmlIgnoreAttribute]
	public LanguageTermContent sceneRelatedContent = LanguageTermContent.emptyContent;

	[XmlAttribute("titleNeedsEditing")]
	public bool titleNeedsEditing;

	/// <summary>
	/// A flagged title, or in English a title starting with '#', marks the term and all its
	/// contents without recomputing them. Otherwise the term is flagged if any content's own check
	/// says so. It reads Language.actualLanguage, which must be set.
	/// </summary>
	public bool RecalculateNeedsEditing(){
		needsEditing = false;

		if(titleNeedsEditing || (Language.actualLanguage.name == Language.ENGLISH && !string.IsNullOrEmpty(title) && title.StartsWith("#"))){
			needsEditing = true;
			foreach (LanguageTermContent content in contents) {
				content.needsEditing = true;
			}
		}else foreach (LanguageTermContent content in contents) {
			if(content.RecalculateNeedsEditing()) needsEditing = true;
		}

		return needsEditing;
	}

	/// <summary>
	/// Core terms take contents[0] and mark it as core content. Other terms search by
	/// DioramaInfo.dioramaName and SceneManager.actualScene. Either way, emptyContent is the result
	/// when nothing fits.
	/// </summary>
	public void IdentifySceneRelatedContent(){
		if(isCoreTerm){
			if(contents.Length > 0){
				sceneRelatedContent = contents[0];
				sceneRelatedContent.isCoreContent = true;
			}else{
				sceneRelatedContent = LanguageTermContent.emptyContent;
				Debugger.LogMedium("Core-term has no content; sceneRelatedContent set to emptyContent");
			}
		}else{
			sceneRelatedContent = GetContent(DioramaInfo.dioramaName, SceneManager.actualScene);
			if(sceneRelatedContent == LanguageTermContent.emptyContent){
				Debugger.LogMedium("sceneRelatedContent set to emptyContent");// because there are not in every scene the same contents
			}
		}
	}
	
	/// <summary>
	/// Returns null, not emptyContent, when no content has that name.
	/// </summary>
	public LanguageTermContent GetContent(string name){
		foreach (LanguageTermContent content in contents) {
			if(content.name == name) return content;
		}
		return null;
	}

	/// <summary>
	/// Search order is the first content listing this diorama and scene, then the content named
	/// "default", then emptyContent.
	/// </summary>
	public LanguageTermContent GetContent (string diorama, string scene){
		foreach (LanguageTermContent content in contents) {
			if(content.ContainsAppearance(diorama, scene)) return content;
		}
		foreach (LanguageTermContent content in contents) {
			if(content.name == "default") {
				Debugger.LogHigh("No content found of term '" + name + "' for diorama '" + diorama + "', scene '" + scene + "'; returning default Content");
				return content;
			}
		}
		Debugger.LogMedium("No content found of term '" + name + "' for diorama '" + diorama + "', scene '" + scene + "'; returning emptyContent");
		return LanguageTermContent.emptyContent;
	}

	public void SortParagraphsByIndex(){
		foreach (LanguageTermContent content in contents) {
			content.SortParagraphsByIndex();
		}
	}

	/// <summary>
	/// These getters read sceneRelatedContent. On emptyContent they return '', TEXT or a 1x1
	/// texture.
	/// </summary>
	public ParagraphType GetParagraphType (string id) {
		return sceneRelatedContent.GetParagraphType(id);
	}

	public ParagraphType GetParagraphType (int paragraphIndex) {
		return sceneRelatedContent.GetParagraphType(paragraphIndex);
	}

	public string GetParagraphText (string id) {
		return sceneRelatedContent.GetParagraphText(id);
	}

	public string GetParagraphText (int paragraphIndex) {
		return sceneRelatedContent.GetParagraphText(paragraphIndex);
	}

	public string GetParagraphUrl(string id) {
		return sceneRelatedContent.GetParagraphUrl(id);
	}

	public string GetParagraphUrl(int paragraphIndex) {
		return sceneRelatedContent.GetParagraphUrl(paragraphIndex);
	}

	public string GetParagraphPath(string id) {
		return sceneRelatedContent.GetParagraphPath(id);
	}

	public string GetParagraphPath(int paragraphIndex) {
		return sceneRelatedContent.GetParagraphPath(paragraphIndex);
	}

	public string GetParagraphEvent(string id) {
		return sceneRelatedContent.GetParagraphEvent(id);
	}
	
	public string GetParagraphEvent(int paragraphIndex) {
		return sceneRelatedContent.GetParagraphEvent(paragraphIndex);
	}

	public Texture2D GetParagraphPicture(string id) {
		return sceneRelatedContent.GetParagraphPicture(id);
	}

	public Texture2D GetParagraphPicture(int paragraphIndex) {
		return sceneRelatedContent.GetParagraphPicture(paragraphIndex);
	}

	public string[] GetContentNames(){
		int length = contents.Length;
		string[] contentNames = new string[length];
		for (int i = 0; i < length; i++) {
			contentNames[i] = contents[i].name;
		}
		return contentNames;
	}

	public void PrepareForSaving(){
		if(contents != null){
			for (int i = 0; i < contents.Length; i++) {
				contents[i].PrepareForSaving();
			}
		}
	}

	/// <summary>
	/// Deep copy of the contents, where the shared emptyContent stays shared. sceneRelatedContent
	/// is mapped by position, so the clone points at its own copy; for example, scene content at
	/// index 2 gives clone.sceneRelatedContent = clone.contents[2]. The language back reference is
	/// not copied.
	/// </summary>
	public LanguageTerm CreateClone(){
		Debugger.LogLow("creating clone");
		LanguageTerm clone = new LanguageTerm();
		clone.name = name;
		clone.title = title;
		clone.isCoreTerm = isCoreTerm;
		clone.needsEditing = needsEditing;
		clone.titleNeedsEditing = titleNeedsEditing;

		int length = contents.Length;
		clone.contents = new LanguageTermContent[length];
		for (int i = 0; i < length; i++) {
			clone.contents[i] = contents[i] == LanguageTermContent.emptyContent ? LanguageTermContent.emptyContent : contents[i].CreateClone();
		}

		if(sceneRelatedContent != LanguageTermContent.emptyContent){
			int sceneIndex = Array.IndexOf(contents, sceneRelatedContent);
			if(sceneIndex != -1) clone.sceneRelatedContent = clone.contents[sceneIndex];
		}

		return clone;
	}
	
	/// <summary>
	/// Takes the clone's contents array itself rather than a copy, then picks the scene content
	/// again.
	/// </summary>
	public void RestoreFromClone(LanguageTerm clone){
		Debugger.LogLow("restoring from clone");
		name = clone.name;
		title = clone.title;
		isCoreTerm = clone.isCoreTerm;
		needsEditing = clone.needsEditing;
		titleNeedsEditing = clone.titleNeedsEditing;
		contents = clone.contents;
		IdentifySceneRelatedContent();
	}

	private static LanguageTerm _emptyTerm;
	/// <summary>
	/// Shared empty term returned by failed lookups and compared by reference.
	/// </summary>
	public static LanguageTerm emptyTerm{
		get{ 
			if(_emptyTerm == null) _emptyTerm = new LanguageTerm();
			return _emptyTerm;
		}
	}

}
