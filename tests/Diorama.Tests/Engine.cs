using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the program afresh for a test, as a new process of the player would: the engine stand-in's settings point at
// a new temp folder, the engine is reset and the game's static state returns to its initial values.
public static class Engine
{
	/// <summary>
	/// Every test gets a folder of its own under a new GUID, so player prefs and data written by
	/// one test are never read by another.
	/// </summary>
	public static string Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "diorama-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(dir, "playerprefs.json"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(dir, "Diorama_Data"));
		// Cleared so that a value set by an earlier test does not carry over into this start.
		Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", null);
		Environment.SetEnvironmentVariable("UNITY_SCREEN_DPI", null);
		Restart();
		return dir;
	}

	// A new start over the same settings folder: what was persisted survives, nothing else.
	public static void Restart()
	{
		Host.Reset();
		// The snapshot is taken once, at the first start, and then reused by every later start.
		if (initial == null)
		{
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(GlobalControl).Assembly.GetTypes())
			{
				// Open generic types have no class constructor that can run and no static values
				// that can be read.
				if (type.ContainsGenericParameters) continue;
				// Class constructors run before the values are read, so the snapshot holds the
				// values after the static initialisers.
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				// Constants and readonly statics are not snapshotted, so they are never restored
				// and keep whatever a test left in them.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = Copy(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
			}
		}
		// Each start gets a fresh copy of the snapshot, so changes a test makes to a restored
		// object never reach the snapshot itself.
		foreach (KeyValuePair<FieldInfo, object> field in initial)
			field.Key.SetValue(null, Copy(field.Value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
		// This overwrites any builder set before, so a test that needs its own builder sets it
		// after Fresh or Restart.
		Host.sceneBuilder = Scenes.Build;
	}

	static Dictionary<FieldInfo, object> initial;

	// A deep copy of a static's initial value, so that every start begins from the same state.
	static object Copy(object value, Dictionary<object, object> copies)
	{
		// Strings, reflection objects, delegates, primitives and enums are shared as they are
		// instead of copied.
		if (value == null || value is string || value is Type || value is Delegate || value is MemberInfo || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
		// The copies are keyed by reference, so an object reached twice is copied once and a cycle
		// ends here instead of recursing without end.
		if (copies.TryGetValue(value, out object done)) return done;
		Type type = value.GetType();
		if (value is Array array)
		{
			Array arrayCopy = (Array)array.Clone();
			// The copy is registered before its elements are copied, so an element that refers
			// back to this array gets the copy.
			copies[value] = arrayCopy;
			if (!type.GetElementType().IsPrimitive)
				for (int i = 0; i < array.Length; i++)
				{
					int[] index = new int[array.Rank];
					// This turns the flat index into one index per dimension, with the last
					// dimension varying fastest. For a 2×3 array, i = 4 gives 4 % 3 = 1, then 4 /
					// 3 = 1 and 1 % 2 = 1, which is [1, 1].
					for (int d = array.Rank - 1, rest = i; d >= 0; rest /= array.GetLength(d), d--) index[d] = rest % array.GetLength(d);
					arrayCopy.SetValue(Copy(array.GetValue(index), copies), index);
				}
			return arrayCopy;
		}
		// The constructor is skipped, so copying runs no code of the type. All fields are then
		// copied by hand.
		object copy = RuntimeHelpers.GetUninitializedObject(type);
		copies[value] = copy;
		// DeclaredOnly returns only a type's own fields, so the loop walks up the base types to
		// reach the inherited private ones.
		for (Type t = type; t != null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				f.SetValue(copy, Copy(f.GetValue(value), copies));
		return copy;
	}

	// Starts the player (the loading scene) and runs frames until the start scene has loaded and settled.
	public static void Boot()
	{
		Host.LoadScene(SceneManager.loadingSceneName);
		// This waits at most 600 frames to leave the loading scene and goes on even if it is never
		// left. The 30 frames that follow let the start scene settle.
		for (int i = 0; i < 600 && Application.loadedLevelName == SceneManager.loadingSceneName; i++) Host.Frame();
		Host.RunFrames(30);
	}

	// Closes what a start shows over the scene, as a user does first: the sketch palette (opened by the sketch module
	// in every scene), then the welcome screen, the update notice and the news.
	public static void CloseDialogs()
	{
		CloseSketch();
		// At most six dialogs are closed. A dialog with no "Close" button is dismissed with
		// "Ignore".
		for (int i = 0; i < 6 && InfoBox.highestUsedLayer > 0; i++)
		{
			if (!Host.Press("Close")) Host.Press("Ignore");
			Host.RunFrames(40);
		}
	}

	// Closes the sketch palette: in paint mode it lies over the other dialogs.
	public static void CloseSketch()
	{
		if (SketchPaletteInfoBox.instance == null) return;
		Host.Press("close");
		Host.RunFrames(40);
	}

	// A mouse click at the centre of a GUI rect (GUI pixels, y from the top): down for a frame, then up for a frame.
	public static void Click(Rect r)
	{
		// GUI y runs from the top and mouse y from the bottom, so y is flipped against the screen
		// height.
		Host.SetMousePosition(r.center.x, Screen.height - r.center.y);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	// A drag with the left mouse button (GUI pixels, y from the top): down at from, held over ten frames to to, up there.
	public static void Drag(Vector2 from, Vector2 to)
	{
		Host.SetMouseButton(0, true);
		for (int i = 0; i <= 10; i++)
		{
			Vector2 at = Vector2.Lerp(from, to, i / 10f);
			Host.SetMousePosition(at.x, Screen.height - at.y);
			Host.Frame();
		}
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	// A key held for a frame, then released for a frame.
	public static void Key(KeyCode key)
	{
		Host.SetKey(key, true);
		Host.Frame();
		Host.SetKey(key, false);
		Host.Frame();
	}

	/// <summary>
	/// The text must match exactly, and any recorded control counts.
	/// </summary>
	public static bool Shows(string text)
	{
		foreach (GUIRecord r in Host.Controls) if (r.text == text) return true;
		return false;
	}
}
