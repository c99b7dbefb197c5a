/*
 * One news item whose comma-separated relevance decides whether it shows for the current diorama.
 */
using System;
using System.Xml.Serialization;

public class News {
	[XmlAttribute("date")]
	public string date;
	[XmlAttribute("relevance")]
	public string relevance;
	[XmlElement("Paragraph")]
	public LanguageParagraph[] paragraphs = new LanguageParagraph[0];

	/// <summary>
	/// True when an entry is "all" or equals DioramaInfo.dioramaName. Entries are not trimmed, so a
	/// space after a comma stops a match. Null relevance gives false.
	/// </summary>
	public bool IsRelevant(){
		if(relevance != null){
			string[] relevantScenes = relevance.Split(',');
			foreach(string scene in relevantScenes){
				if(scene == "all" || scene == DioramaInfo.dioramaName){
					return true;
				}
			}
		}
		return false;
	}
}
