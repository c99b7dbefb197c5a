using UnityEngine;

/// <summary>
/// The light settings of the actual scene: every scene starts with shadows of the main light enabled,
/// a scene may switch them off (the tutorial does).
/// </summary>
public static class GlobalLightSettings
{
	static bool shadowEnabled = true;
	/// <summary>
	/// Scene in which SetShadowEnabled was last called; null means the defaults apply. Init keeps
	/// the setting only when the same scene is loaded again.
	/// </summary>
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
		ApplyToMainLight();
	}
	
	public static void SetShadowEnabled(bool enabled)
	{
		shadowEnabled = enabled;
		shadowSettingScene = Application.loadedLevelName;
		Debugger.LogMedium("light settings: shadows " + (shadowEnabled ? "enabled" : "disabled"));
		ApplyToMainLight();
	}
	
	/// <summary>
	/// Switches the shadows of the scene's main light (MainLight.instance) as the settings say.
	/// </summary>
	public static void ApplyToMainLight()
	{
		// Without a main light the setting is only stored and is applied at the next Init.
		if(MainLight.instance) MainLight.instance.GetComponent<Light>().shadows = shadowEnabled ? LightShadows.Soft : LightShadows.None;
	}
}
