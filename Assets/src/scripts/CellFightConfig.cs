/// <summary>
/// Static tuning values read elsewhere: spawn caps, pacman spawn counts for passive and active
/// states, a collagen percentage range and an optimal level.
/// </summary>
public static class CFG {

	public static int micronutrientSpawnMax = 150;
	public static int lysinSpawnMax = 15;
	
	public static int pacmanSpawnPassive = 0;
	public static int pacmanSpawnActive = 40;
	
	public static float kollagenMinPercent = 0.2f;
	public static float kollagenMaxPercent = 0.4f;
	public static float optimalLevel = 0.85f;
	
	public static int pacmanOnSurfaceMax = 1000;
}
