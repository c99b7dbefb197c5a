/*
 * Records the scenes of one diorama in which a content appears. The scene list may be null and
 * grows by one per new scene.
 */
using System;
using System.Xml.Serialization;

public class LanguageTermAppearance {

	public bool ContainsScene (string scene){
		return scenes == null ? false : Array.IndexOf(scenes, scene) != -1;
	}

	/// <summary>
	/// Duplicates are ignored, and a null list starts empty.
	/// </summary>
	public void AddScene (string scene){
		if(!ContainsScene(scene)){
			if(scenes == null)scenes = new string[0];
			Array.Resize(ref scenes, scenes.Length + 1);
			scenes[scenes.Length - 1] = scene;
		}
	}

	/// <summary>
	/// Copies the scene strings into a new array; null stays null.
	/// </summary>
	public LanguageTermAppearance CreateClone(){
		LanguageTermAppearance clone = new LanguageTermAppearance();
		clone.diorama = diorama;
		if(scenes != null){
			int length = scenes.Length;
			clone.scenes = new string[length];
			for (int i = 0; i < length; i++) {
				clone.scenes[i] = scenes[i];
			}
		}
		return clone;
	}

	[XmlAttribute("diorama")]
	public string diorama;

	[XmlElement("Scene")]
	public string[] scenes;
}
