/*
 * Builds and shows a horizontal grayscale gradient strip on the GUI at a fraction of the screen
 * size. While visible it tracks the hovered column's gray value and takes it as the clicked value
 * when the left button is held. The red channel of the chosen gray serves as the alpha value.
 */
using UnityEngine;

public class ColorAlphaPicker : MonoBehaviour {
	
	public Texture2D drawTexture;
	public int textureLUTwidth = 128;
	public int textureLUTheight = 16;
	public float x,y;
	
	Color[] colors;
	Rect r;
	public Color currentHoveredColor;
	public Color currentClickedColor;
	Vector2 mousePosition;
	
	public bool visible;
	
	public void Start ()
	{
		r = new Rect (Screen.width*x, Screen.height*y, textureLUTwidth, textureLUTheight);
		CreateColorPicker();
		currentClickedColor = Color.white;
	}
	
	void CreateColorPicker ()
	{
		// create a gradient texture
		if (drawTexture)
			Destroy(drawTexture);
		drawTexture = new Texture2D (textureLUTwidth, textureLUTheight, TextureFormat.ARGB32, false);
		
		// Steps x from 0 to 1 across width - 1 intervals. The 1.0001 limit lets x = 1 through
		// despite float drift.
		float invWidth = 1.0f / (textureLUTwidth-1);
		float invHeight = 1.0f / (textureLUTheight-1);
		colors = (new Color[textureLUTwidth * textureLUTheight]);
		float x, y, val;
		int line, col;
		line=0;
		x = 0f;
		while (x < 1.0001f)
		{
			// Gamma-like curve. At width 128, column 64 gives x ≈ 0.504 and a value of about
			// 0.291.
			val = Mathf.Pow(x, 1.8f);
			colors[line++] = new Color(val, val, val, 1.0f);
			x += invWidth;
		}
		// Each further row copies the first, so the strip is the same at every height.
		line=textureLUTwidth;
		y = invHeight;
		while (y < 1.0001f)
		{
			col = 0;
			x = 0.0f;
			while (x < 1.0001f)
			{
				colors[line++] = colors[col++];
				x += invWidth;
			}
			y += invHeight;
		}
		drawTexture.SetPixels (colors, 0);
		drawTexture.Apply (false, false);
	}
	
	void OnGUI ()
	{	
		if (!visible)
			return;
		
		GUI.DrawTexture (r, drawTexture);
		
		mousePosition = Input.mousePosition;
		// Flips y, because Input.mousePosition counts from the bottom and GUI rects count from the
		// top.
		mousePosition.y = Screen.height - mousePosition.y;
		Vector2 relMousePos, coords;
		if (r.Contains(mousePosition))
		{
			relMousePos.x = mousePosition.x - r.x;
			relMousePos.y = mousePosition.y - r.y;
			coords.x = relMousePos.x * textureLUTwidth / r.width;
			// Reads from the first row only, since all rows are equal.
			currentHoveredColor = colors[Mathf.FloorToInt(coords.x)];
			if (Input.GetMouseButton(0))
			{
				currentClickedColor = currentHoveredColor;
			}
		}
	}

	public float GetCurrentHoveredAlphaColor ()
	{
		return currentHoveredColor.r;
	}

	public float GetCurrentClickedAlphaColor ()
	{
		return currentClickedColor.r;
	}
}
