using UnityEngine;

/// <summary>
/// None sits last, so inserting a member before it renumbers None.
/// </summary>
public enum MegaAffect { X, Y, Z, XY, XZ, YZ, XYZ, None}	// which plane/axes to affect
