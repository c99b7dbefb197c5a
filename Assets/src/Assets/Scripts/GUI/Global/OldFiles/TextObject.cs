using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A base class for the objects with texts, and the list of all the ITextObjects in the scene
/// </summary>
public class TextObject : MonoBehaviour
{
	/// <summary>
	/// A list containing al the TextObjects in the scene
	/// </summary>
	private static List<ITextObject> textObjects = new List<ITextObject>();
	
	/// <summary>
	/// Gets the TextObjectList
	/// </summary>
	public static ITextObject[] GetTextObjectList() { return textObjects.ToArray(); }
	
	/// <summary>
	/// Refreshes the texts of all the TextObjects
	/// </summary>
	public static void RefreshAllTexts()
	{
		// Loops over a copy so RefreshText may add or remove objects without breaking the loop.
		// Add allows duplicates, so an object added twice refreshes twice, and Remove drops only
		// its first entry.
		foreach(ITextObject iTextObject in textObjects.ToArray()) iTextObject.RefreshText();
	}
	
	/// <summary>
	/// Resets the TextObjectList (but just this class not all the TextObjects, cause it is not our responsability to Destroy it).
	/// </summary>
	public static void Reset() { textObjects.Clear(); }
	
	/// <summary>
	/// Adds the <paramref name="iTextObject"/> to the TextObjectList and doesnt add it if it is null.
	/// </summary>
	public static void Add(ITextObject iTextObject) { if(iTextObject!=null) textObjects.Add(iTextObject); }
	/// <summary>
	/// Removes the <paramref name="iTextObject"/> to the TextObjectList.
	/// </summary>
	public static void Remove(ITextObject iTextObject) { textObjects.Remove(iTextObject); }
	
	/// <summary>
	/// Called to avoid not destroying the list
	/// </summary>
	public virtual void Awake()
	{
	}
	
	/// <summary>
	/// Called to be overridden by the text objects
	/// </summary>
	public virtual void Start()
	{
	}
}
