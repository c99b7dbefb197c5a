/// <summary>
/// Mega Modifier Fall-Off.
/// </summary>
public enum MegaFallOff
{
    /// <summary>
    /// Gauss is ordinal zero, so an unassigned field falls off as Gauss.
    /// </summary>
    Gauss,
    Linear,
    Point,
}
