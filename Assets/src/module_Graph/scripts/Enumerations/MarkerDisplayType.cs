/// <summary>
/// Marker display type a graph.
/// </summary>
public enum MarkerDisplayType
{
    /// <summary>
    /// NONE is ordinal zero, so an unassigned field shows no markers.
    /// </summary>
    NONE,
    ALL
}
