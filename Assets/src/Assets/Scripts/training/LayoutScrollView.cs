/*
 * Hosts a GUILayout scroll view inside an area sized by whatever space the surrounding layout
 * leaves free, and reports both the viewport and the measured content size. Call BeginScrollView
 * and EndScrollView as a pair in the same GUI pass, with the caller's content drawn between them.
 * The viewport rect and content height are only taken on Repaint events and reused on the other
 * events of later passes. EndScrollView also scrolls by drag while a press began inside the
 * viewport on the topmost GUI depth. The static list gathers views for debugging while
 * debugScrollAreas is on.
 */
using UnityEngine;
using System.Collections.Generic;

public class LayoutScrollView
{
	public bool locked = false;
	
	private Rect contentRect;
	private bool freeScrolling = false;
	private bool outline = false;
	
	public static List<LayoutScrollView> scrollViews = new List<LayoutScrollView>();
	public static bool debugScrollAreas = false;
	
	public void Reset()
	{
		freeScrolling = false;
		scrollPosition = Vector2.zero;
	}
	
	public void SetScrollPosition(Vector2 newScrollPosition)
	{
		scrollPosition = newScrollPosition;
	}
	
	public Vector2 GetScrollPosition()
	{
		return new Vector2(scrollPosition.x, scrollPosition.y);
	}
		
	public Rect rect = new Rect();
	
	private Vector2 scrollPosition = Vector2.zero;
	private Rect lastRect = new Rect();
	public Rect resultingRect = new Rect();

	public Rect BeginScrollView(Rect contentRect, bool outline)
	{
		this.outline = outline;
		this.contentRect = contentRect;
		
		// An empty label that expands vertically reserves all remaining height, so its rect
		// becomes the viewport.
		GUILayout.Label(string.Empty, GUILayout.ExpandHeight(true));
		// Layout-pass rects are not final, so lastRect is only refreshed on Repaint and the
		// previous value is used otherwise.
		if (Event.current.type == EventType.Repaint)
		{
			lastRect = GUILayoutUtility.GetLastRect();
		}
		
		GUILayout.BeginArea(lastRect);
		if (outline)
		{
			GUILayout.BeginVertical(Layout.global_scroll_view_outline, GUILayout.ExpandHeight(true));
		}
		if (!locked)
		{
			scrollPosition = GUILayout.BeginScrollView((scrollPosition), new GUILayoutOption[] { });
		}
		else
		{
			// When locked, the returned position is discarded, so scrollbar input cannot move the
			// view.
			GUILayout.BeginScrollView(scrollPosition, new GUILayoutOption[] { });
		}
		return lastRect;
	}

	public void EndScrollView()
	{
		
		// A zero-height marker after the content; on Repaint its yMin equals the total content
		// height.
		GUILayout.Label(GUIContent.none, GUIStyle.none, GUILayout.MaxHeight(0), GUILayout.ExpandWidth(true));
		if(Event.current.type == EventType.Repaint)
		{
			Rect endMarker = GUILayoutUtility.GetLastRect();
			resultingRect.x = resultingRect.y = 0;
			resultingRect.width = lastRect.width;
			resultingRect.height = endMarker.yMin;
			// Content taller than the viewport makes the vertical scrollbar appear; for example a
			// 300-wide viewport leaves 300 minus the scrollbar's fixedWidth for content.
			if(resultingRect.height > lastRect.height) // Need to account with the vertical scrollbar, this will change the real width available within the scrollview
				resultingRect.width -= GUI.skin.verticalScrollbar.fixedWidth;
		}
		GUILayout.EndScrollView();
		
		if (outline)
		{
			GUILayout.EndVertical();
		}
		GUILayout.EndArea();
		
		if (Input.GetMouseButtonDown(0))
		{
			lastRect.width -= GUI.skin.verticalScrollbar.fixedWidth; // taking into account the place where the scrollbar is, thus allowing dragging the scrollbar handler
			if (GUI.enabled)
			{
				// Input.mousePosition has its origin at the bottom left, so y is flipped with
				// Screen.height and both axes are shifted by contentRect into area coordinates.
				if (lastRect.Contains(new Vector2(Input.mousePosition.x - contentRect.x, Screen.height - Input.mousePosition.y - contentRect.y)) && GUIObject.GetLowestGUIDepthUnderMouse() == GUI.depth)
				{
					freeScrolling = true;
				}
				else
				{
					freeScrolling = false;
				}
			}
			else
			{
				freeScrolling = false;
			}
			
			lastRect.width += GUI.skin.verticalScrollbar.fixedWidth; // Back to normal
		}
		
		if (freeScrolling && !locked)
		{
			// Drag delta is scaled down: a 40-pixel drag moves the scroll position by 10.
			scrollPosition -= UserInputInfo.scrollDelta * 0.25f;
		}
		// Screen-space viewport: the area-local rect offset by contentRect.
		rect = new Rect(lastRect.x + contentRect.x, lastRect.y + contentRect.y, lastRect.width, lastRect.height);
		
		if(debugScrollAreas && Input.GetMouseButton(0) && !scrollViews.Contains(this))
			scrollViews.Add(this);
	}
}
