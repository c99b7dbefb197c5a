using System;

/// <summary>
/// Mega Normal Type.
/// </summary>
public enum MegaNormType
{
  /// <summary>
  /// Normals is ordinal zero, the value of an unassigned field.
  /// </summary>
  Normals,
  Vertices,
  Average
}
