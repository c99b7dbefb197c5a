/*
 * Value-type bundle of a bounding box, an offset, a MegaModifiers reference and a game object.
 */
using UnityEngine;

public struct MegaModContext
{
	public MegaBox3 bbox;
	public Vector3 Offset;
	public MegaModifiers mod;
	public GameObject go;
}
