// Stand-in for the Unity player loop: the host (the console Player or a test) builds scenes, feeds input and runs frames here.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static bool buildingAsset, loadingScene;
		static string levelToLoad;

		// Builds the named scene's GameObjects; set by the host. Called by Application.LoadLevel (at the end of the frame) and LoadScene.
		public static Action<string> sceneBuilder;
		// Everything Debug.Log/LogError wrote, in order; errors and exceptions also in errors.
		public static readonly List<string> log = new List<string>();
		public static readonly List<string> errors = new List<string>();
		public static Action<string> onLog;
		public static bool quit;
		public static int frameCount;

		// Settings (UNITY_* environment variables), read by Reset.
		public static string resourcesRoot;
		public static string webRoot;
		public static string playerPrefsPath;
		public static string dataPath;

		static Host() { Reset(); }

		// Clears the scene, the log, input, time and the GUI record, and reads the settings again.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) go.DestroyNow();
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			levelToLoad = null;
			log.Clear();
			errors.Clear();
			quit = false;
			frameCount = 0;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			resourcesRoot = Setting("UNITY_RESOURCES", FindUp("Assets/Resources"));
			webRoot = Setting("UNITY_WEB_ROOT", FindUp("stubs/web"));
			string home = Path.Combine(Path.GetTempPath(), "diorama-player");
			playerPrefsPath = Setting("UNITY_PLAYERPREFS", Path.Combine(home, "playerprefs.json"));
			dataPath = Setting("UNITY_DATA_PATH", Path.Combine(home, "Diorama_Data")).Replace('\\', '/');
			Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Setting("UNITY_PLATFORM", "WindowsPlayer"));
			Screen.width = int.Parse(Setting("UNITY_SCREEN_WIDTH", "1280"));
			Screen.height = int.Parse(Setting("UNITY_SCREEN_HEIGHT", "720"));
			Screen.dpi = float.Parse(Setting("UNITY_SCREEN_DPI", "96"), System.Globalization.CultureInfo.InvariantCulture);
			Random.InitState(int.Parse(Setting("UNITY_RANDOM_SEED", "1")));
			Application.loadedLevelName = string.Empty;
			PlayerPrefs.Load();
			Resources.cache.Clear();
			GUIUtility.systemCopyBuffer = string.Empty;
		}

		static string Setting(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}

		static string FindUp(string relative)
		{
			foreach (string start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, relative))) return Path.Combine(d.FullName, relative);
			return Path.Combine(Environment.CurrentDirectory, relative);
		}

		// Destroys the current scene at once and builds the named one; as in Unity, Awake runs once all its objects exist.
		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray()) go.DestroyNow();
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.Clear();
			Application.loadedLevelName = name;
			loadingScene = true;
			try { if (sceneBuilder != null) sceneBuilder(name); }
			finally { loadingScene = false; }
			foreach (GameObject go in objects.ToArray()) go.AwakeAll();
		}

		internal static void RequestLevel(string name) { levelToLoad = name; }

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !quit; i++) Frame();
		}

		// One frame: Start, FixedUpdate, Update, LateUpdate, coroutines, destroys, OnGUI, end-of-frame coroutines, destroys, level load.
		public static void Frame()
		{
			Input.BeginFrame();
			// as in Unity, a script added during another's Start starts in the same frame, before the Updates
			for (int i = 0; i < behaviours.Count; i++)
				if (!behaviours[i].started && behaviours[i].isActiveAndEnabled) { behaviours[i].started = true; Messages.Call(behaviours[i], "Start"); }
			while (Time.FixedStep()) Each("FixedUpdate");
			Each("Update");
			Each("LateUpdate");
			// Coroutines waiting on yield null resume here, after LateUpdate; in Unity they resume
			// after Update and before LateUpdate.
			Resume(false);
			DestroyPending();
			GUI.Frame(behaviours);
			Resume(true);
			DestroyPending();
			if (levelToLoad != null)
			{
				string name = levelToLoad;
				levelToLoad = null;
				LoadScene(name);
			}
			Time.Advance();
			frameCount++;
		}

		// As in Unity, what is destroyed during the updates is gone before the GUI is drawn; what OnGUI destroys, at the frame's end.
		static void DestroyPending()
		{
			foreach (Object o in pendingDestroy.ToArray()) Object.DestroyImmediate(o);
			pendingDestroy.Clear();
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				Action handler = b.Handler(message);
				if (handler == null || !b.started || !b.isActiveAndEnabled) continue;
				try { handler(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.atEndOfFrame == endOfFrame && co.Ready()) co.Step();
			coroutines.RemoveAll(c => c.done);
		}

		// Registers a GameObject built by the host as a loaded asset (a prefab): it takes no part in the loop until instantiated.
		public static GameObject NewAsset(string name)
		{
			buildingAsset = true;
			try { return new GameObject(name); }
			finally { buildingAsset = false; }
		}

		// Finds a scene object by name, active or not (the host's view of the scene).
		public static GameObject FindAny(string name)
		{
			return objects.Find(o => o.name == name && !o.destroyed);
		}

		public static void SetTag(GameObject go, string tag) { go.tag = tag; }
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }
		public static bool IsActive(GameObject go) { return go.activeInHierarchy; }
	}
}
