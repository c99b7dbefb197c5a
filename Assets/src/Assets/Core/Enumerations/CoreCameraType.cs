/// <summary>
/// Enumerates the camera types
/// </summary>
public enum CoreCameraType
{
    /// <summary>
    /// Values are implicit ordinals, so reordering them changes any stored integer.
    /// </summary>
    AROUND_CENTER_LIMITED, 
    AROUND_CENTER_FREE,
    NO_CENTER_FREE
}
