/**
 * Debug type enumeration.
 */
public enum DebugType
{
	/**
	 * Debug type info.
	 */
	INFO = 0,

	/**
	 * Debug type warning.
	 */
	WARNING = 1,
	
	/**
	 * Debug type error.
	 */
	ERROR = 2,

	/**
	 * Debug type fatal.
	 */
	FATAL = 3,
}
