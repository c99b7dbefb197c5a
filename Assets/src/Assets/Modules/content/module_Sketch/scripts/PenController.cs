using UnityEngine;

/// <summary>
/// The pen that draws on the screen.
/// The sketch module creates it on an object of its own (NetworkManager.penGO). A press of the left mouse button
/// outside the palette starts a stroke of the palette's tool (DrawingOptions, GUIControl.pickedColor) in the drawing
/// (CamScript.actualRenderTexture: screen-sized, y from the bottom, as Input.mousePosition).
/// </summary>
public class PenController : MonoBehaviour
{
	/// <summary>
	/// True while the pen must not draw (no palette open, or the palette in camera mode)
	/// </summary>
	public static bool noDrawing = true;
	
	// the drawing during the stroke, its pixels the stroke has covered, and the mouse position of the last frame
	private Texture2D stroke;
	private bool[] covered;
	private Vector3 lastPosition;
	
	public void Update()
	{
		// Releasing the button ends the stroke, so the next press has to start a new one.
		if(!Input.GetMouseButton(0))
		{
			stroke = null;
			return;
		}
		Vector3 position = Input.mousePosition;
		if(Input.GetMouseButtonDown(0))
		{
			// GetBounds uses GUI coordinates with y from the top, so the mouse y is flipped. A
			// press refused here leaves stroke null, and the whole drag then draws nothing.
			if(noDrawing || SketchPaletteInfoBox.instance.GetBounds().Contains(new Vector2(position.x, Screen.height - position.y)))
				return;
			
			CamScript.PrepareLineDraw();
			stroke = CamScript.GetActualLinePainting();
			// One flag per pixel means each pixel takes the tool only once per stroke, so the
			// marker's half alpha doesn't build up where segments overlap.
			covered = new bool[stroke.width * stroke.height];
			lastPosition = position;
		}
		if(stroke == null)
			return;
		
		// On the press frame both ends are the same point, which draws a dot.
		DrawSegment(lastPosition, position);
		stroke.Apply();
		RenderTargetCopier.CopyTexturesNoBlending(stroke, CamScript.actualRenderTexture);
		lastPosition = position;
	}
	
	// Lays the tool on the pixels within half the stroke's width of the segment (each pixel once a stroke).
	private void DrawSegment(Vector3 from, Vector3 to)
	{
		// Half the stroke width, scaled by screen height: the pen's size 1.3 at 720 px gives 1.3 *
		// 720 / 240 / 2 = 1.95 px.
		float radius = DrawingOptions.size * Screen.height / 240f / 2f;
		Vector3 direction = to - from;
		for(int y = (int) (Mathf.Min(from.y, to.y) - radius); y <= Mathf.Max(from.y, to.y) + radius; y++)
		{
			for(int x = (int) (Mathf.Min(from.x, to.x) - radius); x <= Mathf.Max(from.x, to.x) + radius; x++)
			{
				if(x < 0 || y < 0 || x >= stroke.width || y >= stroke.height || covered[y * stroke.width + x])
					continue;
				
				Vector3 pixel = new Vector3(x, y, 0);
				// The pixel's projection is clamped onto the segment; a zero-length segment
				// measures from its start.
				float t = direction.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(pixel - from, direction) / direction.sqrMagnitude) : 0;
				if(Vector3.Distance(pixel, from + direction * t) > radius)
					continue;
				
				covered[y * stroke.width + x] = true;
				stroke.SetPixel(x, y, DrawingOptions.isBrush ? Over(GUIControl.pickedColor, stroke.GetPixel(x, y)) : new Color(1, 1, 1, 0));
			}
		}
	}
	
	// The colour laid over another, blended by its alpha.
	private static Color Over(Color color, Color under)
	{
		// Example: a colour at alpha 0.5 over a transparent pixel keeps its own colour at alpha
		// 0.5; over an opaque one it gives the halfway colour at alpha 1.
		float alpha = color.a + under.a * (1 - color.a);
		Color blended = Color.Lerp(under, color, alpha > 0 ? color.a / alpha : 1);
		blended.a = alpha;
		return blended;
	}
}
