using UnityEngine;

/// <summary>
/// Moves a rect (GUI coordinates) with the mouse while the left button is held after pressing it on the rect.
/// </summary>
public class DraggingSupplier
{
	/// <summary>
	/// If a press anywhere inside the limits also grabs the rect (its center jumps under the mouse)
	/// </summary>
	private bool grabInsideLimits;
	private bool dragging;
	/// <summary>
	/// Mouse position minus the rect's top-left at the press, so the rect keeps its place under the
	/// mouse.
	/// </summary>
	private Vector2 grabOffset;
	
	/// <summary>
	/// Static, so all info boxes share one drag and pressing another handle takes it over.
	/// </summary>
	private static InfoBox draggedInfoBox;
	private static Vector2 infoBoxGrabOffset;
	
	public DraggingSupplier(bool grabInsideLimits)
	{
		this.grabInsideLimits = grabInsideLimits;
	}
	
	/// <summary>
	/// Returns <paramref name="dragged"/> moved to follow the mouse while it is dragged, kept inside <paramref name="limits"/>.
	/// </summary>
	public Rect UpdatePosition(Rect dragged, Rect limits)
	{
		Vector2 mousePosition = GetMousePosition();
		
		// Only the press itself starts a drag; moving onto the rect with the button held does not.
		if(Input.GetMouseButtonDown(0))
		{
			if(dragged.Contains(mousePosition))
			{
				dragging = true;
				grabOffset = mousePosition - new Vector2(dragged.x, dragged.y);
			}
			else if(grabInsideLimits && limits.Contains(mousePosition))
			{
				dragging = true;
				// Half the size puts the rect's center under the mouse.
				grabOffset = new Vector2(dragged.width * 0.5f, dragged.height * 0.5f);
			}
		}
		
		if(dragging && !Input.GetMouseButton(0))
			dragging = false;
		
		if(dragging)
		{
			// Max keeps the upper bound at least xMin, so a rect wider than the limits is pinned
			// there. Example: limits 0..100 and width 150 give Clamp(x, 0, 0) = 0.
			dragged.x = Mathf.Clamp(mousePosition.x - grabOffset.x, limits.xMin, Mathf.Max(limits.xMin, limits.xMax - dragged.width));
			dragged.y = Mathf.Clamp(mousePosition.y - grabOffset.y, limits.yMin, Mathf.Max(limits.yMin, limits.yMax - dragged.height));
		}
		
		return dragged;
	}
	
	/// <summary>
	/// Returns <paramref name="bounds"/> of <paramref name="owner"/> moved with the mouse while it is dragged by its <paramref name="handle"/>.
	/// One info box is dragged at a time.
	/// </summary>
	public static Rect Drag(InfoBox owner, Rect bounds, Rect handle)
	{
		Vector2 mousePosition = GetMousePosition();
		
		if(Input.GetMouseButtonDown(0) && handle.Contains(mousePosition))
		{
			draggedInfoBox = owner;
			infoBoxGrabOffset = mousePosition - new Vector2(bounds.x, bounds.y);
		}
		
		// Boxes other than the dragged one keep their bounds.
		if(draggedInfoBox != owner)
			return bounds;
		
		if(!Input.GetMouseButton(0))
		{
			draggedInfoBox = null;
			return bounds;
		}
		
		// Info boxes are not clamped to any limits.
		bounds.x = mousePosition.x - infoBoxGrabOffset.x;
		bounds.y = mousePosition.y - infoBoxGrabOffset.y;
		return bounds;
	}
	
	/// <summary>
	/// The mouse position in GUI coordinates (y downwards)
	/// </summary>
	private static Vector2 GetMousePosition()
	{
		// Input.mousePosition counts y upwards from the bottom.
		return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	}
}
