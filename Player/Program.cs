// The Player: does the Unity player's part. It builds the scene "scene_loading", runs frames and reads a script of host
// commands (a file, or standard input), one a line:
//   frames N              run N frames
//   click X Y             mouse button down at X,Y (GUI pixels: y from the top) for a frame, then up for a frame
//   drag X1 Y1 X2 Y2 [N]  press at the first point, move to the second over N frames (default 10), release
//   mouse X Y             move the mouse
//   scroll D              the mouse wheel turns by D for a frame
//   press TEXT            press the button or toggle whose text or style name is TEXT (one frame; the mouse button goes up in it, as in a click)
//   hold TEXT | release   hold a repeat button down until release
//   type [#N] TEXT        type TEXT into the first (or N-th) text field of the next frame
//   slider N VALUE        set the N-th layout slider of the next frame
//   key NAME [N]          hold a key (KeyCode name) for N frames (default 1), then release it
//   text STRING           STRING (spaces kept) is typed (Input.inputString) during the next frame
//   screen                print the controls drawn in the last frame
//   log                   print what Debug.Log wrote since the last "log"
//   quit                  end
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	static int logShown;

	public static int Main(string[] args)
	{
		TextReader script = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Host.onLog = line => { if (line.StartsWith("ERROR")) Console.WriteLine("! " + line); };
		Host.sceneBuilder = Scenes.Build;
		Host.LoadScene("scene_loading");
		string line;
		while (!Host.quit && (line = script.ReadLine()) != null)
		{
			string raw = line.TrimStart();
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			Console.WriteLine("> " + line);
			try { Run(line, raw); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("? " + e.Message);
			}
		}
		if (Host.quit) Console.WriteLine("the program ended (Application.Quit)");
		return 0;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void MouseAt(float x, float y) { Host.SetMousePosition(x, UnityEngine.Screen.height - y); }

	static void Run(string line, string raw)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(w[0].Length).Trim();
		switch (w[0])
		{
			case "frames":
				Host.RunFrames(int.Parse(w[1]));
				break;
			case "click":
				MouseAt(F(w[1]), F(w[2]));
				Host.SetMouseButton(0, true);
				Host.Frame();
				Host.SetMouseButton(0, false);
				Host.Frame();
				break;
			case "drag":
				int steps = w.Length > 5 ? int.Parse(w[5]) : 10;
				MouseAt(F(w[1]), F(w[2]));
				Host.SetMouseButton(0, true);
				Host.Frame();
				for (int i = 1; i <= steps; i++)
				{
					MouseAt(Mathf.Lerp(F(w[1]), F(w[3]), i / (float)steps), Mathf.Lerp(F(w[2]), F(w[4]), i / (float)steps));
					Host.Frame();
				}
				Host.SetMouseButton(0, false);
				Host.Frame();
				break;
			case "mouse":
				MouseAt(F(w[1]), F(w[2]));
				Host.Frame();
				break;
			case "scroll":
				Host.SetAxis("Mouse ScrollWheel", F(w[1]));
				Host.Frame();
				break;
			case "press":
				if (!Host.Press(rest)) Console.WriteLine("? no enabled control \"" + rest + "\" was drawn");
				break;
			case "hold":
				Host.Hold(rest);
				Host.Frame();
				break;
			case "release":
				Host.Release();
				Host.Frame();
				break;
			case "type":
				int field = 0;
				if (rest.StartsWith("#"))
				{
					field = int.Parse(w[1].Substring(1));
					rest = rest.Substring(w[1].Length).Trim();
				}
				Host.Type(field, rest);
				Host.Frame();
				break;
			case "slider":
				Host.SetSlider(int.Parse(w[1]), F(w[2]));
				Host.Frame();
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
				Host.SetKey(key, true);
				Host.RunFrames(w.Length > 2 ? int.Parse(w[2]) : 1);
				Host.SetKey(key, false);
				Host.Frame();
				break;
			case "text":
				Host.TypeString(raw.Length > 5 ? raw.Substring(5) : string.Empty);
				Host.Frame();
				break;
			case "screen":
				Console.WriteLine("scene " + Application.loadedLevelName + ", frame " + Host.frameCount);
				foreach (GUIRecord r in Host.Controls) Console.WriteLine("  " + r);
				break;
			case "log":
				for (; logShown < Host.log.Count; logShown++) Console.WriteLine("  " + Host.log[logShown]);
				break;
			case "quit":
				Host.quit = true;
				break;
			default:
				Console.WriteLine("? unknown command " + w[0]);
				break;
		}
	}
}
