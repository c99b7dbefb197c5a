using UnityEngine;

/// <summary>
/// The colour chosen in the sketch palette.
/// </summary>
public class GUIControl
{
	/// <summary>
	/// Colour the pen draws with (alpha: 1 for the pen, 0.5 for the marker)
	/// </summary>
	public static Color pickedColor;
}
