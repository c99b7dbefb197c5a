/// <summary>
/// Colour channels in RGBA order; Red is zero and the default.
/// </summary>
public enum MegaChannel { Red, Green, Blue, Alpha}
