/// <summary>
/// Normal calculation method: Unity (0, the default) or Mega (1).
/// </summary>
public enum MegaNormalMethod { Unity, Mega }
