using UnityEngine;
using Term = LanguageTerm;

/// <summary>
/// This is a static persistent class where stores information of the general 
/// </summary>
public class Settings
{
	/// <summary>
	/// The frequency in seconds there is for autosaving the preferences
	/// </summary>
	private static float saveFrequencyInSeconds = 10f;
	/// <summary>
	/// The time left until the next autosave
	/// </summary>
	private static float timeLeftUntilNextSave = saveFrequencyInSeconds;
	/// <summary>
	/// What is the max delay distance to determine a double click
	/// </summary>
	public static float maxDoubleClickTimeDistance = MouseSupplier.maxDoubleClickDelay;
	
	
	/// <summary>
	/// Only these two flags, the file dialog paths, the news date, the layout sizes and the volume
	/// are read by Init and written by SaveSettings. The other fields take their initial values on
	/// each run.
	/// </summary>
	public static bool termSelector_showOnlyUneditedTerms;
	public static bool termContentAssigner_showScenesNotRelatedToDiorama;
	
	//TERMEDITOR
	/// <summary>
	/// How much delay has to be used to automatically refresh the pictures through the fileEXplorer
	/// </summary>
	public static float termEditor_refreshPectures_Delay = 1;
	
	
	//DEBUGGER
	/// <summary>
	/// It states if the logs has to be stored in the indexedDB to be sent to the server
	/// </summary>
	public static bool debugger_storeLogs = true;
	/// <summary>
	/// What level of debug is used
	/// </summary>
	public static DebugLevel debugger_debugLevel = DebugLevel.MEDIUM;
	
	//Common features
	/// <summary>
	/// It states if it is necessary to get the related assets properties of a diorama asset
	/// </summary>
	public static bool autoAddAppereancesToTerms = false;
	
	
	/// <summary>
	/// What is the last date seen for the news of new releases
	/// </summary>
	public static string newsNotification_lastNewsDateSeen = string.Empty;
	
	
	//FileDialog Usage
	/// <summary>
	/// Where was the latest opening path
	/// </summary>
	public static string fileDialog_openPath;
	/// <summary>
	/// Where was the latest saving path
	/// </summary>
	public static string fileDialog_savePath;
	
	/// <summary>
	/// It stores the text size in the layout
	/// </summary>
	public static float layout_textSize;
	/// <summary>
	/// It stores the interaction size in the layout
	/// </summary>
	public static float layout_interactionSize;
	
	
	/// <summary>
	/// It stores the volume of the music
	/// </summary>
	public static float sound_volume;

	/// <summary>
	/// Initialises all the preferences if their key is in the playerprefs
	/// </summary>
	public static void Init()
	{
		termSelector_showOnlyUneditedTerms = PlayerPrefsX.GetBool("termSelector_showOnlyUneditedTerms", false);		
		termContentAssigner_showScenesNotRelatedToDiorama = PlayerPrefsX.GetBool("termContentAssigner_showScenesNotRelatedToDiorama", false);
		
		
		// Without a stored key the dialogs start in Application.dataPath.
		if(PlayerPrefs.HasKey("fileDialog_openPath")) fileDialog_openPath = PlayerPrefs.GetString("fileDialog_openPath"); else fileDialog_openPath = Application.dataPath;
		if(PlayerPrefs.HasKey("fileDialog_savePath")) fileDialog_savePath = PlayerPrefs.GetString("fileDialog_savePath"); else fileDialog_savePath = Application.dataPath;
		if(PlayerPrefs.HasKey("newsNotification_lastNewsDateSeen")) newsNotification_lastNewsDateSeen = PlayerPrefs.GetString("newsNotification_lastNewsDateSeen"); else newsNotification_lastNewsDateSeen = string.Empty;
		
		// 0 is the size used when none has been stored yet.
		if(PlayerPrefs.HasKey("layout_textSize")) layout_textSize = PlayerPrefs.GetFloat("layout_textSize"); else layout_textSize = 0;
		if(PlayerPrefs.HasKey("layout_interactionSize")) layout_interactionSize = PlayerPrefs.GetFloat("layout_interactionSize"); else layout_interactionSize = 0;
		
		// A missing key gives half volume.
		if(PlayerPrefs.HasKey("sound_volume")) sound_volume = PlayerPrefs.GetFloat("sound_volume"); else sound_volume = 0.5f;
		
	}

	/// <summary>
	/// Saves the settings in playerprefs
	/// </summary>
	public static void SaveSettings()
	{
		Debugger.LogHigh("saving settings to playerprefs");
		// Resetting the countdown here means any explicit save also postpones the next autosave by
		// a full ten seconds.
		timeLeftUntilNextSave = saveFrequencyInSeconds;
		
		PlayerPrefsX.SetBool("termSelector_showOnlyUneditedTerms", termSelector_showOnlyUneditedTerms);
		PlayerPrefsX.SetBool("termContentAssigner_showScenesNotRelatedToDiorama", termContentAssigner_showScenesNotRelatedToDiorama);
		
		PlayerPrefs.SetString("fileDialog_openPath", fileDialog_openPath);
		PlayerPrefs.SetString("fileDialog_savePath", fileDialog_savePath);
		
		PlayerPrefs.SetString("newsNotification_lastNewsDateSeen", newsNotification_lastNewsDateSeen);
		
		PlayerPrefs.SetFloat("layout_textSize", layout_textSize);
		PlayerPrefs.SetFloat("layout_interactionSize", layout_interactionSize);
		
		PlayerPrefs.SetFloat("sound_volume", sound_volume);
	}
	
	/// <summary>
	/// Checks if it is necessary to save the preferences
	/// </summary>
	public static void Update()
	{
		// Dividing by timeScale undoes game-time scaling so the countdown follows real time. A
		// deltaTime of 0.05 at timeScale 0.5 counts as 0.1 seconds.
		timeLeftUntilNextSave -= Time.deltaTime/Time.timeScale;
		// Saves whenever the countdown drops below zero, whether or not a setting changed, so
		// PlayerPrefs are rewritten about every ten seconds.
		if(timeLeftUntilNextSave<0) SaveSettings();
	}
}
