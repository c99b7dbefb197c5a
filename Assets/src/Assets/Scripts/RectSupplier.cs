/*
 * Static rectangle helpers for Unity's immediate-mode GUI, covering geometry on Rect values
 * (union, overlap, interpolation, padding, aspect-preserving fits) and GUI-specific lookups. The
 * mouse tests flip Input.mousePosition from its bottom-left origin to the top-left GUI origin. The
 * last-rect lookups read GUILayoutUtility and only produce data while the current event is
 * Repaint. No state is stored between calls.
 */
using UnityEngine;

public class RectSupplier : MonoBehaviour {

	/// <summary>
	/// Returns the smallest rect enclosing both inputs, built from the lower of the two minimum
	/// corners and the higher of the two maximum corners.
	/// </summary>
	public static Rect Combine (Rect rect1, Rect rect2) {
		var min = new Vector2 (Mathf.Min(rect1.xMin, rect2.xMin), Mathf.Min(rect1.yMin, rect2.yMin));
		var max = new Vector2 (Mathf.Max(rect1.xMax, rect2.xMax), Mathf.Max(rect1.yMax, rect2.yMax));
		return new Rect (min.x, min.y, max.x - min.x, max.y - min.y);
	}

	/// <summary>
	/// Edges are compared inclusively, so rects that only touch along a side or at a corner count
	/// as overlapping.
	/// </summary>
	public static bool Overlap (Rect rect1, Rect rect2) {
		return rect1.xMin <= rect2.xMax && rect1.xMax >= rect2.xMin && rect1.yMin <= rect2.yMax && rect1.yMax >= rect2.yMin;
	}
	
	/// <summary>
	/// Fits a box with the given aspect ratio into outerRect. If the width needed at full outer
	/// height fits, it uses the full height and centres horizontally; otherwise it uses the full
	/// width and centres vertically. Example: 200x100 into a 100x100 rect gives ratio 2, and the
	/// needed width of 200 exceeds 100, so the result is 100x50 starting 25 below the top.
	/// </summary>
	public static Rect FittingInsideWithoutRatioLost (float origWidth, float origHeight, Rect outerRect) {
		var ratio = origWidth / origHeight;
		var goalHeight = ratio * outerRect.height;
		if (goalHeight <= outerRect.width) {
			var newRect = new Rect(outerRect.center.x, outerRect.y, ratio * outerRect.height, outerRect.height);
			newRect.x -= newRect.width * 0.5f;
			return newRect; 
		} else {
			var newRect = new Rect(outerRect.x, outerRect.center.y, outerRect.width, 1f / ratio * outerRect.width);
			newRect.y -= newRect.height * 0.5f;
			return newRect;
		}
	}
	
	/// <summary>
	/// Each edge is interpolated separately, and Mathf.Lerp clamps percent to the range 0 to 1.
	/// </summary>
	public static Rect Lerp (Rect rect1, Rect rect2, float percent) {
		return new Rect {
			xMin = Mathf.Lerp (rect1.xMin, rect2.xMin, percent),
			yMin = Mathf.Lerp (rect1.yMin, rect2.yMin, percent),
			xMax = Mathf.Lerp (rect1.xMax, rect2.xMax, percent),
			yMax = Mathf.Lerp (rect1.yMax, rect2.yMax, percent)
		};
	}
	
	public static Rect Clone (Rect rect) {
		return new Rect (rect.x, rect.y, rect.width, rect.height);
	}
	
	/// <summary>
	/// Exact float equality on all four components, with no tolerance.
	/// </summary>
	public static bool Compare (Rect rect1, Rect rect2) {
		return rect1.x == rect2.x && rect1.y == rect2.y && rect1.width == rect2.width && rect1.height == rect2.height;
	}
	
	
	
	/// <summary>
	/// Input.mousePosition has its origin at the bottom-left, so y is flipped against Screen.height
	/// to match GUI coordinates.
	/// </summary>
	public static bool MouseInside (Rect rect) {
		return rect.Contains (new Vector3 (Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f));
	}
	/// <summary>
	/// The offset is subtracted from the mouse point, so rect is tested in a space whose origin
	/// sits at offset.
	/// </summary>
	public static bool MouseInside (Rect rect, Vector2 offset) {
		return rect.Contains (new Vector3 (Input.mousePosition.x - offset.x, Screen.height - Input.mousePosition.y - offset.y, 0f));
	}
	/// <summary>
	/// Only the offset rect's x and y are used; its size is ignored.
	/// </summary>
	public static bool MouseInside (Rect rect, Rect offset) {
		return rect.Contains (new Vector3 (Input.mousePosition.x - offset.x, Screen.height - Input.mousePosition.y - offset.y, 0f));
	}
	
	public static Rect Offset (Rect rect, Vector2 offset) {
		return new Rect (rect.x + offset.x, rect.y + offset.y, rect.width, rect.height);
	}
	
	public static Rect Border (Rect rect, float borderSize) {
		return new Rect (rect.x - borderSize, rect.y - borderSize, rect.width + borderSize * 2f, rect.height + borderSize * 2f);
	}
	public static Rect Border (Rect rect, Vector2 borderSize) {
		return new Rect (rect.x - borderSize.x, rect.y - borderSize.y, rect.width + borderSize.x * 2f, rect.height + borderSize.y * 2f);
	}
	public static Rect Border (Rect rect, RectOffset borderSize) {
		return new Rect (rect.x - borderSize.left, rect.y - borderSize.top, rect.width + borderSize.right + borderSize.left, rect.height + borderSize.bottom + borderSize.top);
	}
	/// <summary>
	/// Grows the rect by the style's border on each side, plus one extra unit per side.
	/// </summary>
	public static Rect Border (Rect rect, GUIStyle guiStyle) {
		return new Rect(rect.x - guiStyle.border.left - 1f, rect.y - guiStyle.border.top - 1f, rect.width + guiStyle.border.right + guiStyle.border.left + 2f, rect.height + guiStyle.border.bottom + guiStyle.border.top + 2f);
	}
	
	/// <summary>
	/// Copies only during Repaint; on other events the caller's rect keeps its previous value.
	/// </summary>
	public static void GetLastRect (ref Rect rect) {
		if (Event.current.type == EventType.Repaint) {
			var lastRect = GUILayoutUtility.GetLastRect ();
			rect.x = lastRect.x;
			rect.y = lastRect.y;
			rect.width = lastRect.width;
			rect.height = lastRect.height;
		}
	}
	public static void GetAbsoluteLastRect (ref Rect rect) {
		if (Event.current.type == EventType.Repaint) {
			var lastRect = GetAbsoluteLastRect ();
			rect.x = lastRect.x;
			rect.y = lastRect.y;
			rect.width = lastRect.width;
			rect.height = lastRect.height;
		}
	}
	/// <summary>
	/// Converts the last layout rect's top-left corner to screen space with GUIToScreenPoint,
	/// leaving its size unchanged. Outside Repaint it reports an error through Debugger.LogError
	/// and returns a zero rect.
	/// </summary>
	public static Rect GetAbsoluteLastRect () {
		if (Event.current.type == EventType.Repaint) {
			var lastRect = GUILayoutUtility.GetLastRect ();
			var dlUL = GUIUtility.GUIToScreenPoint (new Vector2 (lastRect.x, lastRect.y));
			lastRect.x = dlUL.x;
			lastRect.y = dlUL.y;
			return lastRect;
		} else {
			Debugger.LogError ("AbsoluteLastRect can only be calculated during Repaint event (Event.current.type == EventType.Repaint)");
			return new Rect (0f, 0f, 0f, 0f);
		}
	}
	/// <summary>
	/// Does the same conversion without the Repaint check, for a rect the caller already holds.
	/// </summary>
	public static Rect GetAbsoluteLastRect (Rect guiRect) {
		var dlUL = GUIUtility.GUIToScreenPoint (new Vector2 (guiRect.x, guiRect.y));
		guiRect.x = dlUL.x;
		guiRect.y = dlUL.y;
		return guiRect;
	}
	
	/// <summary>
	/// Tries the full goal width first and falls back to the full goal height if the resulting
	/// height overflows. Example: orig 100x200 into goal 100x100 gives ratio 0.5, and the height of
	/// 200 overflows, so the width becomes 50, centred horizontally.
	/// </summary>
	public static Rect ScaleToGoalSizeWithoutRatioChange(Rect orig, Rect goal)
	{
		var origRatio = orig.width / orig.height;
		
		// Ractangle is lower
		var goalHeight = goal.width / origRatio;
		if (goalHeight <= goal.height) {
			return new Rect (goal.x, goal.center.y - goalHeight * 0.5f, goal.width, goalHeight); 
		}

		// Rectangle is higher
		var goalWidth = goal.height * origRatio;
		return new Rect (goal.center.x - goalWidth * 0.5f, goal.y, goalWidth, goal.height); 
	}
}
