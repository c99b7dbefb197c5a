/*
 * Holds the core framework's version string as a constant.
 */
using UnityEngine;

public class CoreInfo : MonoBehaviour {

	public const string coreVersion = "1.0.6f";
	
}
