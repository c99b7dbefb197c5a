using UnityEngine;

public class StringSupplier
{
	public const string empty = "";
	/// <summary>
	/// Checks if a and b are both the same. taking null into account.
	/// </summary>
	public static bool CheckStringsEqual( string a, string b ) {
		if( a == null && b == null ) {
			return true;
		}
		else if( a == null || b == null ) {
			return false;
		}
		// Ordinal, case-sensitive comparison.
		return a.Equals( b );
	}
}
