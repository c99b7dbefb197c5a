/// <summary>
/// Mesh shape type.
/// </summary>
public enum MeshShapeType
{
  /// <summary>
  /// Fill is ordinal zero, the value of an unassigned field.
  /// </summary>
  Fill, Tube, Line, Lathe
}
