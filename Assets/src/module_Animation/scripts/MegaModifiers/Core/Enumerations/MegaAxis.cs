/// <summary>
/// X, Y and Z take ordinals 0, 1 and 2 in that order.
/// </summary>
public enum MegaAxis { X, Y, Z }	// Axis to align to
