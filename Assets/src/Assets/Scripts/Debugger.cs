using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Writes the messages of the framework to the log, filtered by Settings.debugger_debugLevel
/// (LOW messages are always written, HIGH ones only when the level is HIGH or EXTREME; errors always).
/// An instance in the scene shows the last stored messages on screen.
/// </summary>
public class Debugger : MonoBehaviour {
	/// <summary>
	/// The instance that shows the logs on screen (null if none)
	/// </summary>
	public static Debugger instance;

	/// <summary>
	/// How many of the latest messages are stored to be shown
	/// </summary>
	private const int storedLogsCount = 30;

	/// <summary>
	/// The latest messages, oldest first
	/// </summary>
	private static List<string> storedLogs = new List<string>();

	public static void LogLow(string message) {
		Log(DebugLevel.LOW, DebugType.INFO, message);
	}

	public static void LogMedium(string message) {
		Log(DebugLevel.MEDIUM, DebugType.INFO, message);
	}

	public static void LogHigh(string message) {
		Log(DebugLevel.HIGH, DebugType.INFO, message);
	}

	public static void LogWarningLow(string message) {
		Log(DebugLevel.LOW, DebugType.WARNING, message);
	}

	public static void LogWarningMedium(string message) {
		Log(DebugLevel.MEDIUM, DebugType.WARNING, message);
	}

	public static void LogError(string message) {
		Log(DebugLevel.LOW, DebugType.ERROR, message);
	}

	private static void Log(DebugLevel level, DebugType type, string message) {
		// Errors always pass. Other messages pass when their level is at most the setting: with
		// MEDIUM, LOW and MEDIUM are written and HIGH is dropped.
		if (type != DebugType.ERROR && level > Settings.debugger_debugLevel) return;

		switch (type) {
			case DebugType.ERROR:
				Debug.LogError(message);
				break;
			case DebugType.WARNING:
				// Warnings go to the normal log, marked only by the prefix.
				Debug.Log("Warning: " + message);
				break;
			default:
				Debug.Log(message);
				break;
		}

		if (Settings.debugger_storeLogs) {
			storedLogs.Add(type + ": " + message);
			// Only messages that passed the filter are kept, capped at 30 by dropping the oldest.
			if (storedLogs.Count > storedLogsCount) storedLogs.RemoveAt(0);
		}
	}

	public void Awake() {
		// The last instance to wake is the one referenced.
		instance = this;
	}

	public void OnGUI() {
		// The right half of the screen.
		GUILayout.BeginArea(new Rect(Screen.width * 0.5f, 0, Screen.width * 0.5f, Screen.height));
		foreach (string log in storedLogs) GUILayout.Label(log);
		GUILayout.EndArea();
	}
}
