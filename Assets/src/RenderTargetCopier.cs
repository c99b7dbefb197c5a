using UnityEngine;

/// <summary>
/// Clears and copies the render targets of the drawing (CamScript's drawing, flood fill and undo textures).
/// </summary>
public static class RenderTargetCopier
{
	/// <summary>
	/// Fills <paramref name="target"/> with <paramref name="color"/>.
	/// </summary>
	public static void ClearRenderTarget (RenderTexture target, Color color)
	{
		// GL.Clear acts on the active render texture, so the target is made active first; null
		// afterwards returns drawing to the screen.
		RenderTexture.active = target;
		GL.Clear (true, true, color);
		RenderTexture.active = null;
	}

	/// <summary>
	/// Draws <paramref name="source"/> over <paramref name="target"/>, blended by the source's alpha.
	/// </summary>
	public static void CopyTexturesAlphaBlending (RenderTexture source, RenderTexture target)
	{
		RenderTexture.active = target;
		GL.PushMatrix ();
		// Top 0 and bottom target.height put the origin at the top-left, so the rect covers the
		// target in pixels.
		GL.LoadPixelMatrix (0, target.width, target.height, 0);
		Graphics.DrawTexture (new Rect (0, 0, target.width, target.height), source);
		GL.PopMatrix ();
		RenderTexture.active = null;
	}

	/// <summary>
	/// Replaces the pixels of <paramref name="target"/> by those of <paramref name="source"/>.
	/// </summary>
	public static void CopyTexturesNoBlending (Texture source, RenderTexture target)
	{
		// Blit leaves the target active.
		Graphics.Blit (source, target);
		RenderTexture.active = null;
	}
}
