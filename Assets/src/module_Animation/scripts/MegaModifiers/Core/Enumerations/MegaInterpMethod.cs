/// <summary>
/// Interpolation choices None, Linear or Bez, numbered 0 to 2.
/// </summary>
public enum MegaInterpMethod { None, Linear, Bez }
