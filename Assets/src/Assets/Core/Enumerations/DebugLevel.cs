/**
 * Debug level enumeration.
 */
public enum DebugLevel
{
	/**
	 * Debug level low.
	 */
	LOW = 0,

	/**
	 * Debug level medium.
	 */
	MEDIUM = 1,

	/**
	 * Debug level high.
	 */
	HIGH = 2,

	/**
	 * Debug level extreme.
	 */
	EXTREME = 3
}
