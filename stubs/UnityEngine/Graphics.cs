// Stand-in for Unity's drawing into render textures (GL, Graphics): works on the pixels the render textures hold;
// what is drawn on the screen (no active render texture) is not kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GL
	{
		// the loaded coordinates of the target's left, right, bottom and top edges (x, y, z, w); LoadOrtho's at first
		static Vector4 matrix = new Vector4(0f, 1f, 0f, 1f);
		static readonly Stack<Vector4> matrices = new Stack<Vector4>();

		public static void PushMatrix() { matrices.Push(matrix); }
		public static void PopMatrix() { matrix = matrices.Pop(); }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { matrix = new Vector4(left, right, bottom, top); }

		// A point in the loaded coordinates as pixels of the target (y from its bottom row).
		internal static Vector2 ToPixels(float x, float y, Texture target)
		{
			return new Vector2((x - matrix.x) / (matrix.y - matrix.x) * target.width, (y - matrix.z) / (matrix.w - matrix.z) * target.height);
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			if (clearColor && RenderTexture.active != null)
				System.Array.Fill(RenderTexture.active.pixels, backgroundColor);
		}
	}

	public static class Graphics
	{
		// Copies source onto dest, scaled to its size; dest is then the active render texture, as in Unity.
		public static void Blit(Texture source, RenderTexture dest)
		{
			RenderTexture.active = dest;
			for (int y = 0; y < dest.height; y++)
				for (int x = 0; x < dest.width; x++)
					dest.pixels[y * dest.width + x] = source.pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
		}

		// Draws the texture into the rect (in the loaded GL coordinates, the texture's top row at the rect's yMin) of the
		// active render texture, blended by the texture's alpha (SrcAlpha OneMinusSrcAlpha).
		public static void DrawTexture(Rect screenRect, Texture texture)
		{
			RenderTexture target = RenderTexture.active;
			if (target == null) return;
			Vector2 p0 = GL.ToPixels(screenRect.xMin, screenRect.yMax, target), p1 = GL.ToPixels(screenRect.xMax, screenRect.yMin, target);
			for (int y = 0; y < target.height; y++)
				for (int x = 0; x < target.width; x++)
				{
					float u = (x + 0.5f - p0.x) / (p1.x - p0.x), v = (y + 0.5f - p0.y) / (p1.y - p0.y);
					if (u < 0f || u >= 1f || v < 0f || v >= 1f) continue;
					Color c = texture.pixels[(int)(v * texture.height) * texture.width + (int)(u * texture.width)];
					target.pixels[y * target.width + x] = Color.Lerp(target.pixels[y * target.width + x], c, c.a);
				}
		}
	}
}
