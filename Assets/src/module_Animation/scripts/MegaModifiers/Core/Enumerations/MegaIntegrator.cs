/// <summary>
/// Integration methods numbered 0 to 3 in order; Euler is the default.
/// </summary>
public enum MegaIntegrator { Euler, Verlet, VerletTimeCorrected, MidPoint }
