/*
 * Builds a dynamic mesh of antialiased 2D lines. SetDrawlineProperties bakes a grayscale falloff
 * texture and assigns it to the material. DrawLine, or DrawLineStart followed by DrawLineTo,
 * appends one textured quad per segment to the shared vertex, uv, color and index lists, plus an
 * overlap quad at each joint after the first. EndDrawLine adds caps built from the saved first and
 * last segments. LateUpdate uploads everything to the mesh and empties the lists, so lines must be
 * submitted again every frame before LateUpdate runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class AntialiasedLines : MonoBehaviour {
	/// <summary>
	/// Endpoints, thickness and one color of a segment, kept so that EndDrawLine can build the
	/// caps.
	/// </summary>
	struct cPoint {
		public float x0;
		public float y0;
		public float x1;
		public float y1;
		public float thickness;
		public Color color;
	}

	public float zValue;
	public float thickness = 1.3f; // line thickness in pixels
	/// <summary>
	/// Width of the soft falloff band outside the solid core, counted before scaling into the
	/// texture.
	/// </summary>
	public int edgePixels = 7;
	public Color drawColor;
	public int textureLUTheight = 16; // height of the antialiased texture
	public int textureLUTwidth = 8; // width of the antialiased texture

	/// <summary>
	/// When true, the next DrawLine skips the joint quad and records its segment as the start for
	/// the start cap.
	/// </summary>
	bool isFirstSegment = true;
	Mesh mesh;
	
	List<Vector3> vertices;
	List<Vector2> uv;
	List<Color> colors;
	List<int> triangles;

	/// <summary>
	/// Index of the next vertex to be added. It must match vertices.Count because triangle indices
	/// are built from it.
	/// </summary>
	int pointIdx;
	int triIdx;

	cPoint firstSegment;
	cPoint lastSegment;

	public Texture2D drawTexture;
	/// <summary>
	/// With repeat wrapping, a u of minus half a texel samples the centre of the last texel column,
	/// which holds the zero-horizontal-distance profile.
	/// </summary>
	float midHalfPixel;
	float scaleToPow2;

	float r, rx, ry;
	float xn, yn;
	float drawLineStartX, drawLineStartY;
	Color drawLineStartColor;

	/// <summary>
	/// Must run before any DrawLine call, because the lists are created here.
	/// </summary>
	public void Start () {
		mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();

		vertices = new List<Vector3>();
		uv = new List<Vector2>();
		colors = new List<Color>();
		triangles = new List<int>();
	}

	/// <summary>
	/// Must be called before drawing, because midHalfPixel and the texture are set only here.
	/// Negative edgePixels are clamped to 0 and thickness to at least 0.01.
	/// </summary>
	public void SetDrawlineProperties (float _thickness, int _edgePixels)
	{
		if (_edgePixels < 0)
			_edgePixels = 0;
		if (_thickness < 0.01f)
			_thickness = 0.01f;

		// create a texture LUT
		if (drawTexture)
			Destroy(drawTexture);
		// Example: thickness 1.3 and 7 edge pixels give ceil 2 + 7 = 9, then NextPowerOfTwo 16,
		// raised to 32, so the texture is 32x64.
		textureLUTwidth = Mathf.NextPowerOfTwo(Mathf.CeilToInt(_thickness) + _edgePixels);
		if (textureLUTwidth < 32)
			textureLUTwidth = 32;
		textureLUTheight = 2 * textureLUTwidth;
		drawTexture = new Texture2D (textureLUTwidth, textureLUTheight, TextureFormat.ARGB32, false);

		// line draw LUT
		int num = textureLUTwidth * textureLUTheight;
		float[] dat = new float[num];
		int x, y, i;
		int w = textureLUTwidth;
		float val,d;
		float tmpThickness = _thickness;
		float tmpThickPlus = _thickness + _edgePixels;
		// Maps thickness plus edge onto the texture's width - 1 texels. With 1.3 and 7 that is 31
		// / 8.3 ≈ 3.73, giving a core of about 4.86 texels and a falloff ending at 31.
		scaleToPow2 = (textureLUTwidth - 1) / tmpThickPlus;
		tmpThickness *= scaleToPow2;
		tmpThickPlus *= scaleToPow2;
		// Column w-1 is horizontal distance 0, and rows centre+y and centre-y are mirrored, so
		// each texel stores the falloff for its radial distance from the right-middle point.
		for (y=w-1;y>=0;y--)
		{
			int idx1 = (textureLUTheight/2 - y) * textureLUTwidth + w - 1;
			int idx2 = (textureLUTheight/2 + y) * textureLUTwidth + w - 1;
			for (x=w-1;x>=0;x--)
			{
				d = Mathf.Sqrt(x*x + y*y);
				if (d > tmpThickPlus)
					d = tmpThickPlus;
				// Inside the core the value is 1. Beyond it, the value falls quadratically to 0 at
				// thickness plus edge.
				val = d - tmpThickness;
				if (val < 0.0f)
					val = 1.0f;
				else
					val = Mathf.Pow(1.0f - val/(tmpThickPlus - tmpThickness), 2.0f);
				dat[idx1 - x] = val;
				dat[idx2 - x] = val;
			}
		}
		Color[] col = new Color[num];
		for (i=num-1;i>=0;i--)
		{
			col[i] = new Color (dat[i],dat[i],dat[i],1);
		}
		drawTexture.SetPixels (col, 0);
		drawTexture.Apply (false, false);
		renderer.material.mainTexture = drawTexture;
		midHalfPixel = -0.5f/textureLUTwidth;

		thickness = _thickness;
		edgePixels = _edgePixels;
	}

	/// <summary>
	/// Works out a perpendicular of half the thickness: for (0,0)→(10,0) with thickness 2 it is
	/// (0,-1), giving corners (0,±1) and (10,±1). v runs 1 to 0 across the width.
	/// </summary>
	public void DrawLine (float x0, float y0, float x1, float y1, Color startColor, Color endColor) {
		// compute triangle width
		ry = x0-x1;
		rx = y1-y0;
		r = Mathf.Sqrt(rx * rx + ry * ry);
		// A zero-length segment leaves the offset at zero and produces a degenerate quad.
		if (r > 0) {
			r = 0.5f * thickness / r;
			rx*=r;
			ry*=r;
		}

		// build quad
		vertices.Add(new Vector3(x0+rx, y0+ry, zValue));
		vertices.Add(new Vector3(x0-rx, y0-ry, zValue));
		vertices.Add(new Vector3(x1+rx, y1+ry, zValue));
		vertices.Add(new Vector3(x1-rx, y1-ry, zValue));

		colors.Add(startColor);
		colors.Add(startColor);
		colors.Add(endColor);
		colors.Add(endColor);

		uv.Add(new Vector2(midHalfPixel, 1.0f));
		uv.Add(new Vector2(midHalfPixel, 0.0f));
		uv.Add(new Vector2(midHalfPixel, 1.0f));
		uv.Add(new Vector2(midHalfPixel, 0.0f));

		if (isFirstSegment)
		{
			triangles.Add(pointIdx);
			triangles.Add(pointIdx+1);
			triangles.Add(pointIdx+2);
			triangles.Add(pointIdx+1);
			triangles.Add(pointIdx+3);
			triangles.Add(pointIdx+2);
			firstSegment.x0 = x0;
			firstSegment.y0 = y0;
			firstSegment.x1 = x1;
			firstSegment.y1 = y1;
			firstSegment.thickness = thickness;
			firstSegment.color = startColor;
		}
		else
		{
			triangles.Add(pointIdx);
			triangles.Add(pointIdx+1);
			triangles.Add(pointIdx+2);
			triangles.Add(pointIdx+1);
			triangles.Add(pointIdx+3);
			triangles.Add(pointIdx+2);

			// Steps half a thickness back along the segment from its start. The two extra vertices
			// form a quad that overlaps the previous segment so the joint shows no gap. This adds
			// 6 vertices per segment instead of 4.
			xn = x0 + ry;
			yn = y0 - rx;
			vertices.Add(new Vector3(xn + rx, yn+ry, zValue));
			vertices.Add(new Vector3(xn - rx, yn-ry, zValue));
			colors.Add(startColor);
			colors.Add(startColor);
			uv.Add(new Vector2(-1.0f - midHalfPixel, 1.0f));
			uv.Add(new Vector2(-1.0f - midHalfPixel, 0.0f));
			triangles.Add(pointIdx);
			triangles.Add(pointIdx+1);
			triangles.Add(pointIdx+5);
			triangles.Add(pointIdx);
			triangles.Add(pointIdx+5);
			triangles.Add(pointIdx+4);
			pointIdx += 2;
		}
		lastSegment.x0 = x0;
		lastSegment.y0 = y0;
		lastSegment.x1 = x1;
		lastSegment.y1 = y1;
		lastSegment.thickness = thickness;
		lastSegment.color = endColor;

		pointIdx += 4;
		triIdx += 6;

		isFirstSegment = false;
	}

	/// <summary>
	/// Intersects the line through (x1,y1)-(x2,y2) with the line through (x3,y3)-(x4,y4) using 2x2
	/// determinants. When the lines are near parallel it returns the midpoint of the second and
	/// third points.
	/// </summary>
	Vector3 IntersectLines (float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
	{
		float denominator;
		float ax = (x1-x2);
		float ay = (y3-y4);
		float bx = (y1-y2);
		float by = (x3-x4);
		denominator = ax * ay - bx * by;
		if (Mathf.Abs(denominator) < 0.001f) // parallel lines: no intersection
			return new Vector3((x2+x3) * 0.5f, (y2+y3) * 0.5f, zValue);

		float c = x1*y2 - y1*x2;
		float d = x3*y4 - y3*x4;
		float idenom = 1.0f / denominator;
		float Px = (c * (x3-x4) - ax * d) * idenom;
		float Py = (c * (y3-y4) - bx * d) * idenom;

		return new Vector3(Px, Py, zValue);
	}

	public void BeginDrawLine ()
	{
		isFirstSegment = true;
	}

	/// <summary>
	/// Adds one cap quad before the first segment and one after the last. Along the cap, u runs
	/// between the texture's far column and its centre column, so each end fades out over half a
	/// thickness.
	/// </summary>
	public void EndDrawLine ()
	{
		float x0,y0, x1,y1, thickness;
		Color color;

		// start cap
		x0 = firstSegment.x0;
		y0 = firstSegment.y0;
		x1 = firstSegment.x1;
		y1 = firstSegment.y1;
		thickness = firstSegment.thickness;
		color = firstSegment.color;

		rx = x1-x0;
		ry = y1-y0;
		r = Mathf.Sqrt(rx * rx + ry * ry);
		if (r > 0) {
			r = 0.5f * thickness / r;
			rx*=r;
			ry*=r;
		}
		// Puts the cap's outer end half a thickness behind the start point. The perpendicular here
		// is the negative of DrawLine's, so the index order below is swapped to keep the same
		// winding.
		x1 = x0 - rx;
		y1 = y0 - ry;
		ry = x0-x1;
		rx = y1-y0;
		r = Mathf.Sqrt(rx * rx + ry * ry);
		if (r > 0) {
			r = 0.5f * thickness / r;
			rx*=r;
			ry*=r;
		}

		// build quad
		vertices.Add(new Vector3(x1+rx, y1+ry, zValue));
		vertices.Add(new Vector3(x1-rx, y1-ry, zValue));
		vertices.Add(new Vector3(x0+rx, y0+ry, zValue));
		vertices.Add(new Vector3(x0-rx, y0-ry, zValue));
		colors.Add(color);
		colors.Add(color);
		colors.Add(color);
		colors.Add(color);
		uv.Add(new Vector2(-midHalfPixel, 0.0f));	uv.Add(new Vector2(-midHalfPixel, 1.0f));
		uv.Add(new Vector2(1.0f+midHalfPixel, 0.0f)); uv.Add(new Vector2(1.0f+midHalfPixel, 1.0f));
		triangles.Add(pointIdx);
		triangles.Add(pointIdx + 2);
		triangles.Add(pointIdx + 1);
		triangles.Add(pointIdx + 1);
		triangles.Add(pointIdx + 2);
		triangles.Add(pointIdx + 3);
		pointIdx += 4;
		triIdx += 6;

		// end cap
		x0 = lastSegment.x0;
		y0 = lastSegment.y0;
		x1 = lastSegment.x1;
		y1 = lastSegment.y1;
		thickness = lastSegment.thickness;
		color = lastSegment.color;
		
		rx = x1-x0;
		ry = y1-y0;
		r = Mathf.Sqrt(rx * rx + ry * ry);
		if (r > 0) {
			r = 0.5f * thickness / r;
			rx*=r;
			ry*=r;
		}
		// The end cap extends half a thickness beyond the last end point. Its perpendicular has
		// the same sign as DrawLine's, so it uses the normal index order.
		x0 = x1;
		y0 = y1;
		x1 = x0 + rx;
		y1 = y0 + ry;
		ry = x0-x1;
		rx = y1-y0;
		r = Mathf.Sqrt(rx * rx + ry * ry);
		if (r > 0) {
			r = 0.5f * thickness / r;
			rx*=r;
			ry*=r;
		}
		// build quad
		vertices.Add(new Vector3(x0+rx, y0+ry, zValue));
		vertices.Add(new Vector3(x0-rx, y0-ry, zValue));
		vertices.Add(new Vector3(x1+rx, y1+ry, zValue));
		vertices.Add(new Vector3(x1-rx, y1-ry, zValue));
		colors.Add(color);
		colors.Add(color);
		colors.Add(color);
		colors.Add(color);
		uv.Add(new Vector2(1.0f+midHalfPixel, 1.0f)); uv.Add(new Vector2(1.0f+midHalfPixel, 0.0f));
		uv.Add(new Vector2(-midHalfPixel, 1.0f));	uv.Add(new Vector2(-midHalfPixel, 0.0f));
		triangles.Add(pointIdx);
		triangles.Add(pointIdx + 1);
		triangles.Add(pointIdx + 2);
		triangles.Add(pointIdx + 1);
		triangles.Add(pointIdx + 3);
		triangles.Add(pointIdx + 2);
		
		pointIdx += 4;
		triIdx += 6;
	}

	/// <summary>
	/// Begins a single-color polyline. The first DrawLineTo draws without a joint quad.
	/// </summary>
	public void DrawLineStart (float x, float y, Color color)
	{
		isFirstSegment = true;
		drawLineStartX = x;
		drawLineStartY = y;
		drawLineStartColor = color;
	}
	
	/// <summary>
	/// Each call draws from the previous point and then makes the new point the next start.
	/// </summary>
	public void DrawLineTo (float x, float y)
	{
		DrawLine(drawLineStartX, drawLineStartY, x, y, drawLineStartColor, drawLineStartColor);
		drawLineStartX = x;
		drawLineStartY = y;
	}

	/// <summary>
	/// Clearing first keeps old triangle indices from pointing past a smaller vertex array.
	/// isFirstSegment is not reset here.
	/// </summary>
	public void LateUpdate () {
		mesh.Clear();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();

		vertices.Clear();
		uv.Clear();
		colors.Clear();
		triangles.Clear();

		pointIdx = 0;
		triIdx = 0;
	}
}
