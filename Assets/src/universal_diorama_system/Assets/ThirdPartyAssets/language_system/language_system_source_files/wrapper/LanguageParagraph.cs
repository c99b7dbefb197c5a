/*
 * One XML paragraph of a term's content, holding text, link, path or event data, with a lazily
 * loaded picture and copy helpers for a clone-and-restore round trip.
 */
using System.Xml.Serialization;
using UnityEngine;

public class LanguageParagraph
{
	/// <summary>
	/// Only PICTURE paragraphs return a texture, loaded from path on first request. Other types get
	/// null.
	/// </summary>
	public Texture2D GetPicture() {
		if(type == ParagraphType.PICTURE){
			if(picture == null) ReloadPicture();
			return picture;
		}
		return null;
	}

	/// <summary>
	/// With reloadPicture true, the given texture is replaced by one loaded from path, but only for
	/// the PICTURE and EVENT_ICON types.
	/// </summary>
	public void SetExternalPicture (string path, Texture2D picture, bool reloadPicture) {
		this.path = path;
		this.picture = picture;
		if(reloadPicture) ReloadPicture();
	}

	public void ReloadPicture(){
		if(type == ParagraphType.PICTURE || type == ParagraphType.EVENT_ICON){
			this.picture = (ResourceSupplier.LoadResource(path, typeof(Texture2D)) as Texture2D);
		}
	}

	/// <summary>
	/// The cached picture is not copied, so the clone loads its own on first GetPicture.
	/// referenceObject is shared.
	/// </summary>
	public LanguageParagraph CreateClone(){
		return new LanguageParagraph(){
			id = this.id,
			type = this.type,
			text = this.text,
			url = this.url,
			path = this.path,
			eventName = this.eventName,
			referenceObject = this.referenceObject,
			needsEditing = this.needsEditing,
			index = this.index
		};
	}

	public void RestoreFromClone(LanguageParagraph clone){
		this.id = clone.id;
		this.type = clone.type;
		this.text = clone.text;
		this.url = clone.url;
		this.path = clone.path;
		this.eventName = clone.eventName;
		this.referenceObject = clone.referenceObject;
		this.needsEditing = clone.needsEditing;
		this.index = clone.index;
	}

	[XmlAttribute("uid")]
	public string id;

	[XmlAttribute("type")]
	public ParagraphType type;

	[XmlAttribute("text")]
	public string text;

	[XmlAttribute("path")]
	public string path;

	[XmlAttribute("url")]
	public string url;

	[XmlAttribute("event")]
	public string eventName;

	[XmlAttribute("needsEditing")]
	public bool needsEditing;

	[XmlIgnoreAttribute]
	public object referenceObject;

	/// <summary>
	/// -1 means no saved position, and SortParagraphsByIndex rejects it.
	/// </summary>
	[XmlAttribute("ind")]
	public int index = -1;

	private Texture2D picture;

	private static LanguageParagraph _emptyParagraph;
	/// <summary>
	/// Shared instance, tested for by reference.
	/// </summary>
	public static LanguageParagraph emptyParagraph{
		get{ 
			if(_emptyParagraph == null) _emptyParagraph = new LanguageParagraph();
			return _emptyParagraph;
		}
	}
}
