using UnityEngine;

/// <summary>
/// Holds the pen object of the sketch module.
/// </summary>
public class NetworkManager
{
	/// <summary>
	/// The pen's GameObject (destroyed with the module when the palette closes)
	/// </summary>
	public static GameObject penGO;
}
