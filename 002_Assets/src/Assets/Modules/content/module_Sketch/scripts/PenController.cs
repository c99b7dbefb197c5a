/// <summary>
/// The pen that draws on the screen.
/// </summary>
public class PenController
{
	/// <summary>
	/// True while the pen must not draw (no palette open, or the palette in camera mode)
	/// </summary>
	public static bool noDrawing = true;
}
