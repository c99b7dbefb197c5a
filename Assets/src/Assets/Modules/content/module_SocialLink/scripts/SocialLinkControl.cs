using System;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

/**
 * Class representing FacebookData to share.
 */
public class FacebookData
{
    /// <summary>
    /// These fields serialise as attributes of the element, not as child elements.
    /// </summary>
    [XmlAttribute("name")]
    public string name;
    [XmlAttribute("description")]
    public string description;
    [XmlAttribute("caption")]
    public string caption;
}

public class SocialLinkControl : MonoBehaviour
{
    public static SocialLinkControl instance;
    
	public static string moduleName = "Social Link";
	/**
	 * Module version.
	 */
	public static string moduleVersion = "2.0";
	/**
	 * Relative resources path.
	 */
	public static string resourcesPath = "core/modules/socialLink/";

    public Texture2D[] logos;
	
	private static bool useFacebook = true;
	
    /// <summary>
    /// XML-representation of the meta data for the Facebook API
    /// </summary>
    private static WWW facebookXmlData;

    /**
     * Awake method.
     */
    public void Awake()
    {	
		instance = this;
        
        // Indexed by the enum's values, so the three networks must map to 0 to 2. Another network
        // needs a larger array.
        logos = new Texture2D[3];
        logos[(int) SocialNetworkType.FACEBOOK]     = ResourceSupplier.LoadTexture2D(resourcesPath + "graphics/FacebookImage");
		logos[(int) SocialNetworkType.TWITTER]      = ResourceSupplier.LoadTexture2D(resourcesPath + "graphics/TwitterImage");
		logos[(int) SocialNetworkType.GOOGLE_PLUS]  = ResourceSupplier.LoadTexture2D(resourcesPath + "graphics/GooglePlusImage");
    }

    private static string GetPlatformName(SocialNetworkType networkType)
    {
    	// Any type not listed below yields "_missing_".
    	string name = "_missing_";
    	switch (networkType)
    	{
    		case SocialNetworkType.FACEBOOK:
    			name = "Facebook";
    		break;
    		case SocialNetworkType.TWITTER:
    			name = "Twitter";
    		break;
    		case SocialNetworkType.GOOGLE_PLUS:
    			name = "Google+";
    		break;
    	}
        return name;
    }

    private static Texture2D GetLogo(SocialNetworkType networkType)
    {
        // The logos exist only once an instance has woken; a destroyed instance also tests false.
        if (instance)
        {
            return instance.logos[(int) networkType];
        }
        else
        {
            return null;
        }
    }
	
	private static void CreateFacebookShareDialog (System.Object obj)
	{		
	}

    /// <summary>
    /// Creates the Facebook meta data as XML.
    /// </summary>
    private static void CreateFacebookData()
    {	
    	string xmlString = XMLSupplier.SerializeObject(new FacebookData() {name = "Title", description = "Description", caption = "Caption"});
    }
	
	/**
	 * Get title string of current info box.
	 * @returns Title string of current info box.
	 */
	private static string GetInfoBoxTitle()
	{
		string infoBoxTitle = string.Empty;
		// Needs MainInfoBox.instance. A null title gives an empty string.
		LanguageTerm languageTerm = MainInfoBox.instance.languageTerm;
		if (languageTerm.title !=null)
		{
			infoBoxTitle = languageTerm.title;
		}
		
		return infoBoxTitle;
	}
	
	/**
	 * Get first text paragraph string of current info box.
	 * @returns First text paragraph string of current info box.
	 */
	private static string GetInfoBoxFirstParagraph()
	{
		LanguageTerm languageTerm = MainInfoBox.instance.languageTerm;
		string infoBoxFirstParagraph = string.Empty;

		// Missing or empty paragraphs give an empty string.
		if (languageTerm.sceneRelatedContent.paragraphs != null && languageTerm.sceneRelatedContent.paragraphs.Length > 0)
		{
			infoBoxFirstParagraph = languageTerm.sceneRelatedContent.paragraphs[0].text;
		}
		
		return infoBoxFirstParagraph;
	}
	
	/**
	 * Get text content string of current info box.
	 * @returns Text content string of current info box.
	 */
	private static string GetInfoBoxContent()
	{
		LanguageTerm languageTerm = MainInfoBox.instance.languageTerm;
		string infoBoxContent = string.Empty;
		
		if (languageTerm.sceneRelatedContent.paragraphs != null)
		{
			// Each paragraph starts with a newline, so any content begins with one. Types not
			// listed are skipped. Example: list item "a" and link u with text t give "\n- a\n   u
			// (t)".
			for (int index = 0; index < languageTerm.sceneRelatedContent.paragraphs.Length; index++)
			{
				switch (languageTerm.GetParagraphType(index))
				{
					case ParagraphType.TEXT:
						infoBoxContent += "\n" + languageTerm.GetParagraphText(index);
						break;
					case ParagraphType.LIST_ELEMENT:
						infoBoxContent += "\n- " + languageTerm.GetParagraphText(index);
						break;
					case ParagraphType.HEADLINE:
						infoBoxContent += "\n" + languageTerm.GetParagraphText(index);
						break;
					case ParagraphType.PICTURE:
						infoBoxContent += "\n- (pic) " + languageTerm.GetParagraphText(index);
						break;
					case ParagraphType.WEB_LINK:
						infoBoxContent += "\n   " + languageTerm.GetParagraphUrl(index) + " (" +
								languageTerm.GetParagraphText(index) + ")";
						break;
				}
			}
		}
		
		return infoBoxContent;
	} 

	/**
	 * Coroutine to load data from URL.
	 * @returns IEnumerator for a coroutine.
	 * @param url Url to get data from.
	 */
	private static IEnumerator LoadFacebookDataFromURL(string url)
	{
		facebookXmlData = new WWW(url);
		// Waits until the request finishes; its result is read from the static field.
		yield return facebookXmlData; 
	}
}
