/*
 * Builds a color-picker texture: a hue cycle runs across the width, blending from white at the
 * bottom row through pure hue in the middle to black at the top row. While visible it draws the
 * texture with GUI and samples the hovered texel. Holding the left button copies that texel into a
 * static clicked color that every instance shares.
 */
using UnityEngine;

public class ColorPicker : MonoBehaviour {
	
	public Texture2D drawTexture;
	public int textureLUTwidth = 128;
	public int textureLUTheight = 128;
	public float x,y;
	
	Color[] colors;
	Rect r;
	public Color currentHoveredColor;
	public static Color currentClickedColor;
	Vector2 mousePosition;
	
	public bool visible;
	
	public void Awake ()
	{
		// Default clicked color, set in Awake so it holds before any picker is shown.
		currentClickedColor = new Color (22f / 255f, 35f / 255f, 193f / 255f, 1.0f);
	}

	public void Start ()
	{
		r = new Rect (Screen.width*x, Screen.height*y, textureLUTwidth, textureLUTheight);
		CreateColorPicker();
	}
	
	void CreateColorPicker ()
	{
		// create the color picker texture
		if (drawTexture)
			Destroy(drawTexture);
		drawTexture = new Texture2D (textureLUTwidth, textureLUTheight, TextureFormat.ARGB32, false);
		
		float invWidth = 1.0f / (textureLUTwidth-1);
		float invHeight = 1.0f / (textureLUTheight-1);
		
		float x, y, red, green, blue, vertOnly, horOnly, vertInv;
		int posx, colPos;
		
		Color[] line = new Color[textureLUTwidth];
		posx = 0;
		float PI_2 = 2.0f * Mathf.PI;
		x = 0.0f;
		while (x < 1.0001f)
		{
			// Phase-shifted sines: x = 0 gives (0.5, 0, 0.5), x = 0.25 gives (1, 0.5, 0), and x =
			// 0.5 gives (0.5, 1, 0.5).
			float t = Mathf.Sin(PI_2 * x) * 0.5f;
			red = 0.5f + t;
			green = 0.5f - Mathf.Cos(PI_2 * x) * 0.5f;
			blue = 0.5f - t;
			line[posx++] = new Color(red, green, blue, 1.0f);
			x += invWidth;
		}
		
		colors = new Color[textureLUTwidth * textureLUTheight];
		posx = 0;
		y = 0.0f;
		while (y < 1.0001f)
		{
			colPos = 0;
			// In the lower half the color is hue * 2y + (1 - 2y), going from white to the hue. In
			// the upper half it is hue * (2 - 2y), going from the hue to black.
			if (y <= 0.5f)
			{
				vertOnly = 1.0f - 2.0f * y;
				horOnly = vertOnly;
			}
			else
			{
				vertOnly = 2.0f * y - 1.0f;
				horOnly = 0.0f;
			}
			vertInv = 1.0f - vertOnly;
			x = 0.0f;
			while (x < 1.0001f)
			{
				red = line[colPos].r;
				green = line[colPos].g;
				blue = line[colPos].b;
				colPos++;
				red = red * vertInv + horOnly;
				green = green * vertInv + horOnly;
				blue = blue * vertInv + horOnly;
				colors[posx++] = new Color(red, green, blue, 1.0f);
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
		mousePosition.y = Screen.height - mousePosition.y;
		if (r.Contains(mousePosition))
		{
			Vector2 relMousePos, coords;
			relMousePos.x = mousePosition.x - r.x;
			relMousePos.y = mousePosition.y - r.y;
			coords.x = relMousePos.x * textureLUTwidth / r.width;
			// Texture rows start at the bottom while GUI y starts at the top, so y is inverted. At
			// the top edge it reaches the height, and the Min clamps that to the last row.
			coords.y = r.height - relMousePos.y * textureLUTheight / r.height;
			
			currentHoveredColor = colors[Mathf.FloorToInt(coords.x) + Mathf.Min(Mathf.FloorToInt(coords.y), textureLUTheight - 1)*textureLUTwidth];
			if (Input.GetMouseButton(0))
			{
				currentClickedColor = currentHoveredColor;
			}
		}
	}

	public Color GetCurrentHoveredColor ()
	{
		return currentHoveredColor;
	}
	
	public Color GetCurrentClickedColor ()
	{
		return currentClickedColor;
	}
}
