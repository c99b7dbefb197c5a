/// <summary>
/// Link source quantities, from Position at 0 to Angle at 6.
/// </summary>
public enum MegaLinkSrc { Position, LocalPosition, Rotation, LocalRotation, Scale, DotRotation, Angle }
