using UnityEngine;

/// <summary>
/// The light settings of the actual scene: every scene starts with shadows of the main light enabled,
/// a scene may switch them off (the tutorial does).
/// </summary>
public static class GlobalLightSettings
{
	static bool shadowEnabled = true;
	static string shadowSettingScene;
	
	/// <summary>
	/// Called on loading a scene: settings made for another scene are reset to the defaults.
	/// </summary>
	public static void Init()
	{
		if(shadowSettingScene != Application.loadedLevelName)
		{
			shadowEnabled = true;
			shadowSettingScene = null;
		}
		Debugger.LogMedium("light settings: shadows " + (shadowEnabled ? "enabled" : "disabled"));
	}
	
	public static void SetShadowEnabled(bool enabled)
	{
		shadowEnabled = enabled;
		shadowSettingScene = Application.loadedLevelName;
		Debugger.LogMedium("light settings: shadows " + (shadowEnabled ? "enabled" : "disabled"));
	}
}
