/// <summary>
/// Job kinds: modifier work or face and vertex normal or tangent calculations.
/// </summary>
public enum MegaJobType { Modifier, FaceNormalCalc, VertexNormalCalc, FaceTangentCalc, VertexTangentCalc }
