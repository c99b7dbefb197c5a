/// <summary>
/// Animation blend modes; Replace is zero and the default value.
/// </summary>
public enum MegaBlendAnimMode { Replace, Additive }
