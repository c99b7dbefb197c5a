/// <summary>
/// The drawing tool set in the sketch palette.
/// </summary>
public static class DrawingOptions
{
	/// <summary>
	/// Size of the stroke (pen, marker or rubber)
	/// </summary>
	public static float size;
	
	/// <summary>
	/// True when the tool paints (pen, marker), false when it rubs out
	/// </summary>
	public static bool isBrush;
}
