/// <summary>
/// Effect axis choice of X, Y or both, numbered 0 to 2.
/// </summary>
public enum MegaEffectAxis { X, Y, XY, }
