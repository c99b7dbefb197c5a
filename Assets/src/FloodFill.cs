using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The flood fill of the drawing, on the "PainterCamera": fills, in dst, the area around pixel (x, y) that the lines
/// of src enclose: the pixels of src more opaque than the border colour bound the fill.
/// </summary>
public class FloodFill : MonoBehaviour {

	/// <summary>
	/// Stack fill over four neighbours; index = y * src.width + x, and src's size is used for both
	/// textures.
	/// </summary>
	public void FillRenderTarget (int x, int y, Color fill, Color border, RenderTexture src, RenderTexture dst, int n)
	{
		Texture2D lines = new Texture2D (src.width, src.height, TextureFormat.RGBA32, false);
		RenderTexture.active = src;
		lines.ReadPixels (new Rect (0, 0, src.width, src.height), 0, 0);

		Texture2D fills = new Texture2D (dst.width, dst.height, TextureFormat.RGBA32, false);
		RenderTexture.active = dst;
		fills.ReadPixels (new Rect (0, 0, dst.width, dst.height), 0, 0);
		RenderTexture.active = null;

		bool[] done = new bool[src.width * src.height];
		Stack<int> open = new Stack<int> ();
		// A start past the right or top edge leaves dst unchanged.
		if (x < src.width && y < src.height)
			open.Push (y * src.width + x);
		while (open.Count > 0)
		{
			int i = open.Pop ();
			int px = i % src.width;
			int py = i / src.width;
			// Repeated pushes are skipped by done; alpha equal to border.a still fills.
			if (done [i] || lines.GetPixel (px, py).a > border.a)
				continue;
			done [i] = true;
			fills.SetPixel (px, py, fill);

			if (px > 0)
				open.Push (i - 1);
			if (px < src.width - 1)
				open.Push (i + 1);
			if (py > 0)
				open.Push (i - src.width);
			if (py < src.height - 1)
				open.Push (i + src.width);
		}

		// Uploads the SetPixel changes before the copy.
		fills.Apply ();
		RenderTargetCopier.CopyTexturesNoBlending (fills, dst);
		Destroy (lines);
		Destroy (fills);
	}
}
