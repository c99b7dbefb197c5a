using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Points the engine stand-in's settings at a fresh temp folder and resets it, as a new start of the player.
public static class Engine
{
	public static string Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "diorama-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(dir, "playerprefs.json"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(dir, "Diorama_Data"));
		Host.Reset();
		return dir;
	}

	// Restarts the engine over the same settings folder: what was persisted survives, nothing else.
	public static void Restart() { Host.Reset(); }
}
