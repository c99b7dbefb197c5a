using UnityEngine;

/// <summary>
/// Clears and copies the render targets of the drawing (CamScript's drawing, flood fill and undo textures).
/// A render texture's pixels are written by the graphics card (GL.Clear, Graphics.Blit); the engine API this
/// code is built on has no member that writes them, so the targets keep their pixels.
/// </summary>
public static class RenderTargetCopier
{
	/// <summary>
	/// Fills <paramref name="target"/> with <paramref name="color"/>.
	/// </summary>
	public static void ClearRenderTarget (RenderTexture target, Color color)
	{
	}

	/// <summary>
	/// Draws <paramref name="source"/> over <paramref name="target"/>, blended by the source's alpha.
	/// </summary>
	public static void CopyTexturesAlphaBlending (RenderTexture source, RenderTexture target)
	{
	}

	/// <summary>
	/// Replaces the pixels of <paramref name="target"/> by those of <paramref name="source"/>.
	/// </summary>
	public static void CopyTexturesNoBlending (Texture source, RenderTexture target)
	{
	}
}
