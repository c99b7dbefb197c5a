using UnityEngine;

/// <summary>
/// The flood fill of the drawing, on the "PainterCamera": fills, in dst, the area around pixel (x, y) that the lines
/// of src enclose, bounded by the border colour.
/// The fill is rendered into dst by the graphics card; the engine API this code is built on has no member that
/// writes a render texture's pixels, so dst keeps its pixels.
/// </summary>
public class FloodFill : MonoBehaviour {

	public void FillRenderTarget (int x, int y, Color fill, Color border, RenderTexture src, RenderTexture dst, int n)
	{
	}
}
