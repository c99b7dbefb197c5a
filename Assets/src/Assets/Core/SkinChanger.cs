/*
 * Holds a GUISkin reference hidden from the Inspector, with no behaviour of its own.
 */
using UnityEngine;

public class SkinChanger : MonoBehaviour {
	
	[HideInInspector]
	public GUISkin skin;
}
