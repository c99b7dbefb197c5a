using UnityEngine;

/// <summary>
/// Plain data holder with no logic; anything that reads or writes buffer applies its own limits.
/// </summary>
public class ValueBuffer : MonoBehaviour {
	//the buffered value (micronutrients) the scene scripts take their supply from
	public int buffer;
	
	//the scene's pseudo pause, polled by the scene scripts
	public static bool doPause;
}
