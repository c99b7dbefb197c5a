/// <summary>
/// Format of a screenshot.
/// </summary>
public enum IMGFormat
{
    /// <summary>
    /// Pick Tga when the alpha channel must be kept in the file.
    /// </summary>
    Tga, //32 Bit (includes alpha channel)
    Jpg  //24 Bit (no alpha channel)
}
