/// <summary>
/// Both is ordinal 2; Offset, being 0, is what an unset field holds.
/// </summary>
public enum MegaAlter { Offset, Scale, Both }		// Type of attribute: Offset, Scale or both
