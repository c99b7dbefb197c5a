// Stand-in for Unity's Application, Screen, Time, Debug, PlayerPrefs, Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, OSXEditor, WindowsEditor }

	public sealed class Application
	{
		public static RuntimePlatform platform { get; internal set; }
		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor; } }
		public static bool isWebPlayer { get { return false; } }
		/// <summary>
		/// Creates the folder on every read; Unity's dataPath only returns the path.
		/// </summary>
		public static string dataPath { get { Directory.CreateDirectory(Host.dataPath); return Host.dataPath; } }
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name) { Host.RequestLevel(name); }
		/// <summary>
		/// Only sets Host.quit and logs; Unity closes the player.
		/// </summary>
		public static void Quit() { Host.quit = true; Debug.Log("Application.Quit"); }
		/// <summary>
		/// Only logs; Unity opens the address in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void ExternalCall(string functionName, params object[] args) { Debug.Log("Application.ExternalCall " + functionName + "(" + string.Join(", ", args) + ")"); }
	}

	public sealed class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static float dpi { get; internal set; }
		public static bool lockCursor { get; set; }
	}

	public sealed class Time
	{
		const float frameTime = 1f / 60f;
		const float fixedDeltaTime = 0.02f;
		static float _timeScale = 1f;
		static int frames;
		static float scaledTime;
		static int fixedSteps;

		/// <summary>
		/// Every frame lasts exactly 1/60 s times timeScale; Unity measures the real frame time.
		/// </summary>
		public static float deltaTime { get { return frameTime * _timeScale; } }
		public static float time { get { return scaledTime; } }
		public static float realtimeSinceStartup { get { return frames * frameTime; } }
		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }

		internal static void Advance()
		{
			frames++;
			scaledTime += deltaTime;
		}

		// As in Unity, FixedUpdate runs at every fixed step (0.02 s of scaled time) up to the frame's time: true while one is due.
		internal static bool FixedStep()
		{
			if (fixedSteps * fixedDeltaTime > scaledTime) return false;
			fixedSteps++;
			return true;
		}

		internal static void Reset()
		{
			_timeScale = 1f;
			frames = 0;
			scaledTime = 0f;
			fixedSteps = 0;
		}
	}

	public sealed class Debug
	{
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }

		public static void LogError(object message)
		{
			string text = "ERROR: " + (message == null ? "Null" : message.ToString());
			Host.errors.Add(text);
			Write(text);
		}

		internal static void LogException(Exception e) { LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		static void Write(string text)
		{
			Host.log.Add(text);
			if (Host.onLog != null) Host.onLog(text);
		}
	}

	// Persisted to a JSON file (setting UNITY_PLAYERPREFS) at every change, so the values survive a restart.
	public sealed class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

		internal static void Load()
		{
			values = File.Exists(Host.playerPrefsPath)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Host.playerPrefsPath))
				: new Dictionary<string, JsonElement>();
		}

		static void Set(string key, object value)
		{
			// The whole file is rewritten at every set; Unity keeps changes in memory until
			// PlayerPrefs.Save or quitting.
			values[key] = JsonSerializer.SerializeToElement(value);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Host.playerPrefsPath)));
			File.WriteAllText(Host.playerPrefsPath, JsonSerializer.Serialize(values));
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static float GetFloat(string key) { return values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0f; }
		public static string GetString(string key) { return values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty; }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static void DeleteAll()
		{
			values.Clear();
			if (File.Exists(Host.playerPrefsPath)) File.Delete(Host.playerPrefsPath);
		}
	}

	public class TextAsset : Object
	{
		internal string content;
		public string text { get { return content; } }
	}

	public struct LayerMask
	{
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName)
		{
			int i = layers.IndexOf(layerName);
			// An unknown name is appended and gets a new index; Unity returns -1 for a layer that
			// is not defined.
			if (i < 0) { layers.Add(layerName); i = layers.Count - 1; }
			return i;
		}
	}

	// Reads the project's Resources folder (setting UNITY_RESOURCES): .xml/.txt text, .png textures, .guiskin skins, .prefab objects.
	public sealed class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.Name;
			if (cache.TryGetValue(key, out Object cached)) return cached;
			Object asset = null;
			foreach (string ext in Extensions(systemTypeInstance))
			{
				string file = Path.Combine(Host.resourcesRoot, path + ext);
				if (!File.Exists(file)) continue;
				asset = Read(file, ext);
				break;
			}
			if (asset != null)
			{
				asset.name = Path.GetFileName(path);
				cache[key] = asset;
			}
			return asset;
		}

		static string[] Extensions(Type type)
		{
			if (type == typeof(TextAsset)) return new[] { ".xml", ".txt" };
			if (typeof(Texture).IsAssignableFrom(type)) return new[] { ".png" };
			if (type == typeof(GUISkin)) return new[] { ".guiskin" };
			if (type == typeof(GameObject)) return new[] { ".prefab" };
			return new[] { ".prefab", ".png", ".guiskin", ".xml", ".txt" };
		}

		static Object Read(string file, string ext)
		{
			switch (ext)
			{
				case ".png":
					byte[] bytes = File.ReadAllBytes(file);
					Texture2D tex = new Texture2D(Texture2D.placeholderSize, Texture2D.placeholderSize);
					if (bytes.Length > 0) tex.LoadImage(bytes);
					return tex;
				case ".guiskin":
					// The file's content is ignored and an empty GUISkin comes back, unlike Unity,
					// which loads the saved skin.
					return new GUISkin();
				case ".prefab":
					return ReadPrefab(File.ReadAllLines(file));
				default:
					return new TextAsset { content = File.ReadAllText(file) };
			}
		}

		// One line per object, "Name: Component Component #Tag", children indented under their parent.
		static GameObject ReadPrefab(string[] lines)
		{
			GameObject root = null;
			List<(int, GameObject)> stack = new List<(int, GameObject)>();
			foreach (string raw in lines)
			{
				if (raw.Trim().Length == 0) continue;
				int indent = raw.Length - raw.TrimStart().Length;
				string line = raw.Trim();
				int colon = line.IndexOf(':');
				string name = colon < 0 ? line : line.Substring(0, colon).Trim();
				GameObject go = Host.NewAsset(name);
				if (colon >= 0)
					foreach (string token in line.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (token.StartsWith("#")) go.tag = token.Substring(1);
						else go.AddComponentInternal(FindType(token));
					}
				while (stack.Count > 0 && stack[stack.Count - 1].Item1 >= indent) stack.RemoveAt(stack.Count - 1);
				if (stack.Count > 0) go.transform.SetParentKeepLocal(stack[stack.Count - 1].Item2.transform);
				else root = go;
				stack.Add((indent, go));
			}
			return root;
		}

		internal static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in a.GetTypes())
					if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			throw new ArgumentException("no component type " + name);
		}
	}
}
