/*
 * Holds the entries and the selection of a combo box control, built from plain strings, enum names
 * or paragraph IDs of a language term. Entries tied to a term look up their display text through
 * Language, and the accessors return the current entry's text, data or the entry itself, with
 * fallbacks when nothing valid is selected.
 */
using System;
using UnityEngine;

/// <summary>
/// One selectable item. data is the value it stands for, and text is what gets shown.
/// </summary>
public class ComboBoxEntry
{
	public string text;
	public Texture2D icon;
	public int index;
	public string data;
	public string termName;
	
	public ComboBoxEntry( string text, Texture2D icon, int index, string data )
	{
		this.text = text;
		this.icon = icon;
		this.index = index;
		this.data = data;
	}
	
	public void RefreshText() 
	{
		// Only entries tied to a language term are refreshed. For those, data is the paragraph ID,
		// and if the term or paragraph is missing the text becomes "#" plus data, e.g. "#opt1".
		if( !System.String.IsNullOrEmpty( termName ) )
		{
			LanguageTerm languageTerm = Language.GetLanguageTerm( termName );
			bool textNotFound = true;
			
			if( languageTerm != LanguageTerm.emptyTerm && languageTerm.sceneRelatedContent != LanguageTermContent.emptyContent )
			{
				LanguageParagraph paragraph = languageTerm.sceneRelatedContent.GetParagraphByID( data );
				
				if( paragraph != LanguageParagraph.emptyParagraph )
				{
					textNotFound = false;
					text = paragraph.text;
				}
			}
			
			if( textNotFound )
				text = "#" + data;
		}
	}
}

public class ComboBoxInfo
{
	public ComboBoxEntry[] comboBoxEntries;
	public int currentIndex;
	public Rect rect = new Rect();
	public int guiDepth;
	public bool drawAbove = false;
	public bool drawLeft = false;
	public Rect contentRect = new Rect();
	/// <summary>
	/// State fields that the drawing code is expected to read and set; nothing in this class
	/// changes them.
	/// </summary>
	public bool valueChanged = false;
	public bool drawRequest = false;
	public bool open = false;
	public GUILayoutOption[] layoutOptions;
	
	public ComboBoxInfo( ComboBoxEntry[] comboBoxEntries, int currentIndex )
	{
		this.comboBoxEntries = comboBoxEntries;
		this.currentIndex = currentIndex;
	}
	
	public ComboBoxInfo( string[] data, int currentIndex )
	{
		comboBoxEntries = new ComboBoxEntry[data.Length];
		for( int i = 0; i < data.Length; i++ )
		{
			comboBoxEntries[i] = new ComboBoxEntry( data[i], null, i, data[i] );
		}
		this.currentIndex = currentIndex;
	}
	
	public ComboBoxInfo( string[] data, string activeData )
	{
		comboBoxEntries = new ComboBoxEntry[data.Length];
		for( int i = 0; i < data.Length; i++ )
		{
			comboBoxEntries[i] = new ComboBoxEntry( data[i], null, i, data[i] );
		}
		// An unknown activeData falls back to the first entry. For example, data {"a","b"} with
		// "c" gives index 0.
		currentIndex = Array.IndexOf( data, activeData );
		
		if( currentIndex == -1 )
			currentIndex = 0;
	}
	
	public ComboBoxInfo( System.Enum enumValue, int currentIndex )
	{
		string[] data = System.Enum.GetNames( enumValue.GetType() );
		
		comboBoxEntries = new ComboBoxEntry[data.Length];
		for( int i = 0; i < data.Length; i++ )
		{
			comboBoxEntries[i] = new ComboBoxEntry( data[i], null, i, data[i] );
		}
		this.currentIndex = currentIndex;
	}
	
	public ComboBoxInfo( System.Type enumType, int currentIndex )
	{
		// Only types whose direct base is System.Enum fill the entries; any other type leaves
		// comboBoxEntries null, so the accessors return null.
		if( enumType.BaseType == typeof( System.Enum ) )
		{
			string[] data = System.Enum.GetNames( enumType );
			
			comboBoxEntries = new ComboBoxEntry[data.Length];
			for( int i = 0; i < data.Length; i++ )
			{
				comboBoxEntries[i] = new ComboBoxEntry( data[i], null, i, data[i] );
			}
			this.currentIndex = currentIndex;
		}
	}
	
	public ComboBoxInfo( string languageTermName, string[] paragraphIDs, int currentIndex )
	{
		comboBoxEntries = new ComboBoxEntry[paragraphIDs.Length];
		for( int i = 0; i < paragraphIDs.Length; i++ )
		{
			// Text starts null and is filled by the RefreshText call at the end of this
			// constructor.
			comboBoxEntries[i] = new ComboBoxEntry( null, null, i, paragraphIDs[i] );
			comboBoxEntries[i].termName = languageTermName;
		}
		this.currentIndex = currentIndex;
		
		RefreshText();
	}
	
	public void RefreshText()
	{
		for( int i = 0; i < comboBoxEntries.Length; i++ )
		{
			comboBoxEntries[i].RefreshText();
		}
	}
	
	public string GetActualString()
	{
		if( comboBoxEntries == null )
			return null;
		
		// Out-of-range indexes, including -1, yield the placeholder "select" here and in
		// GetActualData, but null in GetActualEntry.
		if( currentIndex < 0 || currentIndex >= comboBoxEntries.Length )
			return "select";

		return comboBoxEntries[currentIndex].text;
	}
	
	public string GetActualData()
	{
		if( comboBoxEntries == null )
			return null;
		
		if( currentIndex < 0 || currentIndex >= comboBoxEntries.Length )
			return "select";
			
		return comboBoxEntries[currentIndex].data;
	}
	
	public ComboBoxEntry GetActualEntry()
	{
		if( comboBoxEntries == null )
			return null;
		
		if( currentIndex < 0 || currentIndex >= comboBoxEntries.Length )
			return null;
		
		return comboBoxEntries[currentIndex];
	}
}
