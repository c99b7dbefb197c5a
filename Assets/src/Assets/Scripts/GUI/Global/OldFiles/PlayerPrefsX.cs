using UnityEngine;

/// <summary>
/// Stores the types PlayerPrefs lacks: a bool as a float (1 or 0), a Rect as four floats (key.x, key.y, key.width, key.height)
/// </summary>
public class PlayerPrefsX
{
	/// <summary>
	/// Gets the bool stored under <paramref name="key"/>, false if there is none
	/// </summary>
	public static bool GetBool(string key)
	{
		return GetBool(key, false);
	}
	
	/// <summary>
	/// Gets the bool stored under <paramref name="key"/>, <paramref name="defaultValue"/> if there is none
	/// </summary>
	public static bool GetBool(string key, bool defaultValue)
	{
		// Any nonzero float reads as true.
		if(PlayerPrefs.HasKey(key)) return PlayerPrefs.GetFloat(key) != 0; else return defaultValue;
	}
	
	/// <summary>
	/// Stores the bool <paramref name="value"/> under <paramref name="key"/>
	/// </summary>
	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetFloat(key, value ? 1 : 0);
	}
	
	/// <summary>
	/// Gets the Rect stored under <paramref name="key"/>, <paramref name="defaultValue"/> if there is none
	/// </summary>
	public static Rect GetRect(string key, Rect defaultValue)
	{
		// All four keys are needed; a partial set gives the default.
		if(!PlayerPrefs.HasKey(key + ".x") || !PlayerPrefs.HasKey(key + ".y") || !PlayerPrefs.HasKey(key + ".width") || !PlayerPrefs.HasKey(key + ".height")) return defaultValue;
		
		return new Rect(PlayerPrefs.GetFloat(key + ".x"), PlayerPrefs.GetFloat(key + ".y"), PlayerPrefs.GetFloat(key + ".width"), PlayerPrefs.GetFloat(key + ".height"));
	}
	
	/// <summary>
	/// Stores the Rect <paramref name="value"/> under <paramref name="key"/>
	/// </summary>
	public static void SetRect(string key, Rect value)
	{
		// Four separate keys. PlayerPrefs writes them to disk on Save or on quit, not here.
		PlayerPrefs.SetFloat(key + ".x", value.x);
		PlayerPrefs.SetFloat(key + ".y", value.y);
		PlayerPrefs.SetFloat(key + ".width", value.width);
		PlayerPrefs.SetFloat(key + ".height", value.height);
	}
}
