using UnityEngine;

/**
 * Interface for users of text.
 */
public interface ITextObject
{			
	/**
	 * Language term.
	 */
	LanguageTerm languageTerm
	{
		// Implementers must allow the language term to be both read and replaced.
		get; 
		set;
	}
	
	/**
	 * Refresh text.
	 */
	void RefreshText();
}
