using UnityEngine;
using System.Collections.Generic;
using Obj = GUIObject;

/// <summary>
/// A base class for all the interactive GUI objects
/// </summary>
public class GUIObject : EventDispatcher, IGUIObject
{
	/// <summary>
	/// The bounds of the object
	/// </summary>
	[HideInInspector] protected Rect bounds;
	
	/// <summary>
	/// The depth of the object
	/// </summary>
	protected int depth;
	
	/// <summary>
	/// A list containing al the GUIObjects in the scene
	/// </summary>
	private static List<IGUIObject> gUIObjects = new List<IGUIObject>();
	
	/// <summary>
	/// Gets the GUIObjectList
	/// </summary>
	public static IGUIObject[] GetGUIObjectList() { return gUIObjects.ToArray(); }
	
	/// <summary>
	/// Updates All the Bounds of all the GUIObjects
	/// </summary>
	public static void UpdateAllBounds()
	{
		// Each object's UpdateBounds runs while the list is being enumerated, so an override that
		// adds or removes entries here makes the foreach throw.
		foreach(IGUIObject iGUIObject in gUIObjects) iGUIObject.UpdateBounds();
	}
	
	/// <summary>
	/// Resets the GUIObjectList (but just this class not all the GUIObjects, cause it is not our responsability to Destroy it).
	/// </summary>
	public static void Reset() { gUIObjects.Clear(); }
	
	/// <summary>
	/// Adds the <paramref name="iGUIObject"/> to the GUIObjectList and doesnt add it if it is null.
	/// </summary>
	public static void Add(IGUIObject iGUIObject) { if(iGUIObject!=null) gUIObjects.Add(iGUIObject); }
	/// <summary>
	/// Removes the <paramref name="iGUIObject"/> to the GUIObjectList.
	/// </summary>
	public static void Remove(IGUIObject iGUIObject) { gUIObjects.Remove(iGUIObject); }
	
	/// <summary>
	/// Calculates if the mouse is over a GUIObject
	/// </summary>
	public static bool IsMouseOverGUIObject()
	{
		Rect bounds;
		
		// Input.mousePosition has its origin at the bottom left and GUI rects have theirs at the
		// top left, so y is flipped. With Screen.height 800, a mouse y of 700 becomes 100.
		// Contains reads only x and y.
		Vector3 mousePosition = new Vector3(Input.mousePosition.x, Screen.height-Input.mousePosition.y, Input.mousePosition.z);
		
		foreach(IGUIObject gUIObject in gUIObjects)
		{
			bounds = gUIObject.GetBounds();
			// Stops at the first hit, so list order does not change the result.
			if(bounds.Contains( mousePosition )) return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Gets the GUIObjects that are under the mouse
	/// </summary>
	public static IGUIObject[] GetGUIObjectsUnderMouse()
	{
		List<IGUIObject> gUIObjectsArray = new List<IGUIObject>();
		Rect bounds;
		
		Vector3 mousePosition = new Vector3(Input.mousePosition.x, Screen.height-Input.mousePosition.y, Input.mousePosition.z);
		
		foreach(IGUIObject gUIObject in gUIObjects)
		{
			bounds = gUIObject.GetBounds();
			// Results come back in registration order, not sorted by depth.
			if(bounds.Contains( mousePosition )) gUIObjectsArray.Add(gUIObject);
		}
		
		return gUIObjectsArray.ToArray();
	}
	
	/// <summary>
	/// Gets the GUIObjects that are under the given <paramref name="position"/>
	/// </summary>
	public static IGUIObject[] GetGUIObjectsUnderPosition(Vector2 position)
	{
		List<IGUIObject> gUIObjectsArray = new List<IGUIObject>();
		Rect bounds;
		
		// The position is tested as given, so it must already be in GUI coordinates with y
		// measured from the top.
		foreach(IGUIObject gUIObject in gUIObjects)
		{
			bounds = gUIObject.GetBounds();
			if(bounds.Contains(position)) gUIObjectsArray.Add(gUIObject);
		}
		
		return gUIObjectsArray.ToArray();
	}
	
	/// <summary>
	/// Gets the lowest depth of the GUIObjects that are under the mouse
	/// </summary>
	public static int GetLowestGUIDepthUnderMouse()
	{
		// Stays int.MaxValue when no object is under the mouse, so callers get that value when
		// nothing is hit.
		int lowestDepth = int.MaxValue;
		
		Rect bounds;
		int actualDepth;
		
		Vector3 mousePosition = new Vector3(Input.mousePosition.x, Screen.height-Input.mousePosition.y, Input.mousePosition.z);
		
		foreach(IGUIObject obj in gUIObjects)
		{
			bounds = obj.GetBounds();
			if(bounds.Contains(mousePosition))
			{
				actualDepth = obj.GetDepth();
				if(actualDepth<lowestDepth) lowestDepth = actualDepth;
			}
		}
		
		return lowestDepth;
	}
	
	/// <summary>
	/// Draws the GUIRect bounds of all the GUIObjects
	/// </summary>
	public static void DrawBounds()
	{
		// GUI.Box only draws when called from OnGUI.
		foreach(IGUIObject gUIObject in gUIObjects) GUI.Box(gUIObject.GetBounds(), string.Empty, Layout.global_style_button);
	}
	
	/// <summary>
	/// Called to avoid not destroying the list
	/// </summary>
	public virtual void Awake()
	{
	}
	
	/// <summary>
	/// Updates its bounds (the implementation of the method must remember to call for completeness)
	/// </summary>
	public virtual void UpdateBounds()
	{
		// Without an override the bounds keep their default empty rect, which contains no point,
		// so the object is never hit.
		Debug.Log(this+" doesn't update its bounds");
	}
	
	/// <summary>
	/// A given list for objects to use that want to be able to remove themselves from it
	/// </summary>
	public virtual void RemoveFromList()
	{
		gUIObjects.Remove(this);
	}
	
	/// <summary>
	/// Adds itself to the GUIObjects List
	/// </summary>
	public virtual void Start()
	{
		// There is no duplicate check. Calling Start twice registers the object twice, and one
		// Remove drops only one entry.
		gUIObjects.Add(this);
		// Bounds are computed right after registration so the object can be hit from its first
		// frame.
		UpdateBounds();
	}
	
	/// <summary>
	/// Gets the bounds of the GUIObject
	/// </summary>
	public virtual Rect GetBounds() { return bounds; }
	
	/// <summary>
	/// Gets the depth of the GUIObject
	/// </summary>
	public virtual int GetDepth() { return depth; }
}

/// <summary>
/// A base class for all the GUIObjects that have texts.
/// </summary>
public class GUITextObject : GUIObject, ITextObject
{
	/// <summary>
	/// The xmlID of the text object, this one is used to get the term
	/// </summary>
	public string xmlID;
	
	/// <summary>
	/// Stores its LanguageTerm (not lazy created)
	/// </summary>
	protected LanguageTerm _languageTerm = LanguageTerm.emptyTerm;
	/// <summary>
	/// Gets and sets the languageTerm of the GUITextObject
	/// </summary>
	public virtual LanguageTerm languageTerm { get { return _languageTerm; } set{} }
	
	/// <summary>
	/// Gets and caches the term for the GUITextObject depending on its xmlID
	/// </summary>
	public virtual void RefreshText()
	{
		_languageTerm = Language.GetLanguageTerm(xmlID);
	}
	
	/// <summary>
	/// Adds itself to the GUIObjects List and to the TexObjects List
	/// </summary>
	public override void Start()
	{
		// RefreshText runs before base.Start so that the UpdateBounds called there already sees
		// the current term.
		TextObject.Add(this);
		RefreshText();
		base.Start();
	}
	
	/// <summary>
	/// Remove itself to the GUIObjects List and to the TexObjects List
	/// </summary>
	public override void RemoveFromList()
	{
		base.RemoveFromList();
		TextObject.Remove(this);
	}
}
